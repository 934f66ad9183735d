/*
 * Stores websites and their stores in the shop's SQLite product database. Save upserts the website
 * row and, only when that statement reports affected rows, replaces the website's store rows
 * inside the same transaction. Remove deletes the stores first and then the website. GetList reads
 * both tables in one batch and groups store rows under each website by WebsiteId. Each public
 * method opens its own connection from CurrentShop.ProductConnectionString, so CurrentShop must be
 * set first.
 */
namespace JSON.GTA.Magento.DAL.Sqlite
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.DAL;
    using JSON.GTA.Entity;
    using JSON.GTA.Magento.Entity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;

    /// <summary>
    /// 网站和商店视图
    /// </summary>
    public class MgtWebsiteDAL : IMgtWebsiteDAL, IDALBase
    {
        #region IMgtWebsiteDAL 成员

        /// <summary>
        /// 保存网站信以及旗下的商店息
        /// </summary>
        /// <param name="value">网站信息</param>
        public bool Save(MgtWebsite value)
        {
            using (var conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Replace into updates the name of an existing website instead of failing
                        // on a duplicate key.
                        string insert_cmd = "Replace into MgtWebsite(WebsiteId,Name) values (@WebsiteId,@Name)";
                        SQLiteParameter[] parameters = {
                              new SQLiteParameter("@WebsiteId",  DbType.Int32){Value=value.WebsiteId},
                              new SQLiteParameter("@Name", DbType.String,200){Value=value.Name}
                          };
                        // When no row is affected, the transaction is rolled back, false is
                        // returned and the stores are left untouched.
                        if (SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, insert_cmd, parameters) > 0)
                        {
                            // Stores are written on the same open connection before the commit, so
                            // a failure while inserting them rolls back the website row too.
                            AddMgtStore(value.Stores, value.WebsiteId, conn);
                            transaction.Commit();
                            return true;
                        }
                        else
                        {
                            transaction.Rollback();
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The website's stores are replaced wholesale: every stored row for webId is deleted and
        /// each array element is inserted. A null or empty array, or a null first element, returns
        /// before the delete, so saving a website without stores keeps the rows already stored.
        /// </summary>
        private void AddMgtStore(MgtStore[] store, int webId, SQLiteConnection conn)
        {
            if (store == null || store.Length == 0)
                return;
            if (store.FirstOrDefault() == null)
                return;

            string delete_cmd = "delete from MgtStore where WebsiteId={0}";
            System.Text.StringBuilder value_sb = new System.Text.StringBuilder();
            // webId is an int formatted into the SQL; for webId 3 this runs: delete from MgtStore
            // where WebsiteId=3.
            value_sb.AppendFormat(delete_cmd, webId);
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, value_sb.ToString());
            System.Text.StringBuilder insert_cmd = new System.Text.StringBuilder();
            insert_cmd.Append("insert into MgtStore (");
            insert_cmd.Append("StoreId,WebsiteId,Code,GroupId,Name,SortOrder,IsActive");
            insert_cmd.Append(")values(");
            insert_cmd.Append("@StoreId,@WebsiteId,@Code,@GroupId,@Name,@SortOrder,@IsActive");
            insert_cmd.Append("); ");

            // One insert per store, each reusing the same SQL text. WebsiteId comes from webId,
            // not from the store object.
            foreach (var item in store)
            {
                SQLiteParameter[] parameters = {
                  new SQLiteParameter("@StoreId",  DbType.Int32){Value=item.StoreId},
                  new SQLiteParameter("@WebsiteId", DbType.Int32){Value=webId},
                  new SQLiteParameter("@Code",  DbType.String,200){Value=item.Code},
                  new SQLiteParameter("@GroupId", DbType.Int32){Value=item.GroupId},
                  new SQLiteParameter("@Name", DbType.String,200){Value=item.Name},
                  new SQLiteParameter("@SortOrder", DbType.Int32){Value=item.SortOrder},
                  new SQLiteParameter("@IsActive", DbType.Boolean){Value=item.IsActive}
                  };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, insert_cmd.ToString(), parameters);
            }
        }

        /// <summary>
        /// Runs on its own connection through the connection string and returns true when at least
        /// one website row has this id.
        /// </summary>
        private bool ExistWebsite(int websiteId)
        {
            string cmd_text = "select count(1) from MgtWebsite where WebsiteId=@WebsiteId";
            SQLiteParameter[] parameters = {
                                                    new SQLiteParameter("@WebsiteId",  DbType.Int32){Value=websiteId}
                                                    };
            return Convert.ToInt32(SqliteHelper.ExecuteScalar(CurrentShop.ProductConnectionString, CommandType.Text, cmd_text, parameters)) > 0;
        }

        /// <summary>
        /// 删除网站配置:包含其旗下的商店
        /// </summary>
        /// <param name="value">网站的信息</param>
        public bool Remove(MgtWebsite value)
        {
            using (var conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Stores are deleted before their website, and both deletes run through
                        // the transaction, so either both rows sets go or neither does.
                        string remove_cmd = "delete from MgtStore where WebsiteId=@WebsiteId";
                        SQLiteParameter[] parameters = {
                                                              new SQLiteParameter("@WebsiteId",  DbType.Int32){Value=value.WebsiteId}
                                                          };
                        SqliteHelper.ExecuteNonQuery(transaction, CommandType.Text, remove_cmd, parameters);

                        remove_cmd = "delete from MgtWebsite where WebsiteId=@WebsiteId";
                        parameters = new SQLiteParameter[]{
                                                              new SQLiteParameter("@WebsiteId",  DbType.Int32){Value=value.WebsiteId}
                                                          };
                        SqliteHelper.ExecuteNonQuery(transaction, CommandType.Text, remove_cmd, parameters);
                        transaction.Commit();
                        // Returns true even when no row matched the id.
                        return true;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前商铺的网站设置情况,包含网站下的所有商店
        /// </summary>
        /// <returns>当前所有网站的信息</returns>
        public MgtWebsite[] GetList()
        {
            // A single batch yields two result tables: Tables[0] holds the websites and Tables[1]
            // holds every store of every website.
            string select_cmd = "select WebsiteId, Name from MgtWebsite;select * from MgtStore;";
            using (var ds = SqliteHelper.ExecuteDataSet(CurrentShop.ProductConnectionString, CommandType.Text, select_cmd))
            {
                // When there are no websites, the method returns null instead of an empty array.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    List<MgtWebsite> website = new List<MgtWebsite>();

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        MgtWebsite item = new MgtWebsite();
                        item.WebsiteId = dr.ToInt32("WebsiteId").Value;
                        item.Name = dr.GetString("Name");
                        // For WebsiteId 1 this selects the store rows with WebsiteId=1.
                        // DataTable.Select returns an empty array when nothing matches, so a
                        // website without stores gets an empty Stores array, not null.
                        DataRow[] drs_store = ds.Tables[1].Select("WebsiteId=" + item.WebsiteId);
                        if (drs_store != null)
                        {
                            item.Stores = new MgtStore[drs_store.Length];
                            for (int n = 0; n < drs_store.Length; n++)
                            {
                                item.Stores[n] = GetMgtStore(drs_store[n]);
                            }
                        }
                        website.Add(item);
                    }
                    return website.ToArray();
                }
            }
            return null;
        }

        private MgtStore GetMgtStore(DataRow dr)
        {
            if (dr == null)
                throw new ArgumentNullException("dr");

            // Defaults passed to the readers here are 0 for the ids, 99 for SortOrder and true for
            // IsActive; WebsiteId is not read back into the store object.
            MgtStore item = new MgtStore()
            {
                StoreId = dr.ToInt32("StoreId", 0),
                Code = dr.GetString("Code"),
                GroupId = dr.ToInt32("GroupId", 0),
                Name = dr.GetString("Name"),
                SortOrder = dr.ToInt32("SortOrder", 99),
                IsActive = dr.ToBoolean("IsActive", true)
            };
            return item;
        }
        #endregion

        #region IDALBase 成员

        public OnlineShop CurrentShop { get; set; }

        #endregion
    }
}
