/*
 * Hands out product, category and website data-access objects through one shared factory instance,
 * each bound to the shop passed in. Every call builds a new object, and the factory holds no
 * per-shop state.
 */
using JSON.GTA.Magento.DAL.Sqlite;
using JSON.GTA.Entity;
namespace JSON.GTA.Magento.DAL
{
    public class DALFactory
    {
        /// <summary>
        /// Private, so the field below is the only instance.
        /// </summary>
        private DALFactory()
        { }
        private static DALFactory instance = new DALFactory();
        public static DALFactory EnsureInstance()
        {
            return DALFactory.instance;
        }
        public IMgtProductDAL CreateProductDAL(OnlineShop shop)
        {
            IMgtProductDAL dal = new MgtProductDAL();
            // The shop is assigned unchecked, so a null shop passes straight through.
            dal.CurrentShop = shop;
            return dal;
        }
        public IMgtCategoryDAL CreateCategoryDAL(OnlineShop shop)
        {
            IMgtCategoryDAL dal = new MgtCategoryDAL();
            dal.CurrentShop = shop;
            return dal;
        }
        public IMgtWebsiteDAL CreateWebsiteDAL(OnlineShop shop)
        {
            IMgtWebsiteDAL dal = new MgtWebsiteDAL();
            dal.CurrentShop = shop;
            return dal;
        }
    }
}
