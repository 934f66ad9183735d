/*
 * Declares the persistence contracts for categories, product attribute sets, products and websites
 * of an online shop. All four extend IDALBase, so every implementation carries a CurrentShop that
 * must be set before its other members are called. The SQLite implementations of the category and
 * website contracts read their connection string from that shop on each call.
 */
namespace JSON.GTA.Magento.DAL
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Magento.Entity;
    using System.Collections.Generic;
    public interface IDALBase
    {
        /// <summary>
        /// Shop whose data the implementation works on; the SQLite classes read
        /// ProductConnectionString from it on every call, so a null value fails at the first
        /// database access.
        /// </summary>
        OnlineShop CurrentShop { get; set; }
    }

    public interface IMgtCategoryDAL : IDALBase
    {
        void Save(MgtCategory value);

        bool Remove(MgtCategory value);

        /// <summary>
        /// Returns the tree as one root node; the SQLite version returns null when no rows exist or
        /// when more than one row has ParentId 0.
        /// </summary>
        MgtCategory GetTree();
    }
    public interface IMgtProductAttributeSetDAL : IDALBase
    {
        /// <summary>
        /// Unlike the category contract, Save and Remove here report success as a bool.
        /// </summary>
        bool Save(MgtProductAttributeSet value);
        bool Remove(MgtProductAttributeSet value);
        IEnumerable<MgtProductAttributeSet> GetList();
    }

    /// <summary>
    /// 商品数据持久化接口
    /// 注：前台产品若要实现CRUD功能，必须以这些功能为基础
    /// </summary>
    public interface IMgtProductDAL : IDALBase
    {
        void Save(MgtProduct value);

        MgtSimpleProduct[] GetSummaryList();

        MgtProduct GetFullInfo(int seqId);

        void UpdateLocalState(MgtSimpleProduct[] products, MgtProductLocalStatus localStatus);

        void Remove(MgtSimpleProduct[] products);

        bool UpdateSku(int seqId, string sku);

        bool UpdateCategory(int seqId, int[] categoryIds);

        MgtSimpleProduct UpdateOnlineIdBySku(string sku, int productId);
        MgtProductSource[] GetProdcutSourceByProductId(int productId);
    }

    /// <summary>
    /// Saving writes a website together with its stores, and removing deletes both.
    /// </summary>
    public interface IMgtWebsiteDAL : IDALBase
    {
        /// <summary>
        /// 保存网站及以下的商店的实际状态
        /// </summary>
        /// <param name="value">网站状态</param>
        /// <returns>成功标识</returns>
        bool Save(MgtWebsite value);

        /// <summary>
        /// 移除指定的网站及商店
        /// 注意:非版本动态数据
        /// </summary>
        /// <param name="value">网站信息</param>
        /// <returns>成功标识</returns>
        bool Remove(MgtWebsite value);

        /// <summary>
        /// 获取当前商铺的网站商店基础信息
        /// </summary>
        /// <returns>网站及商店信息</returns>
        MgtWebsite[] GetList();
    }
}
