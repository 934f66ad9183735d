/*
 * Stores product records in a per-shop SQLite database and reads them back. Each product is one
 * MgtProduct row plus child rows in tier price, group price, media, option, option field and
 * source tables, all keyed by the product's SeqId. Save writes the product row first inside one
 * transaction, then passes the resulting SeqId to a private saver for each child table; each saver
 * deletes that product's old rows and inserts the new ones, and options also get their row id back
 * so their fields can be keyed to it. GetFullInfo reverses this on one open connection, loading
 * the product row and then each child table by the same SeqId. Id lists such as categories and
 * website ids are stored as comma-separated text and split again on read. Each data method reaches
 * the database through CurrentShop.ProductConnectionString, so that property must be set before
 * any of them is called.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using JSON.GTA.BasicLibrary;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;

#endregion

namespace JSON.GTA.Magento.DAL.Sqlite
{
    /// <summary>
    /// 类MgtProductDAL。
    /// </summary>
    public class MgtProductDAL : IMgtProductDAL, IDALBase
    {
        /// <summary>
        /// 保存指定的商品资料。
        /// </summary>
        /// <param name="value">一个 <see cref="MgtProduct"/> 实例，它代表商品资料。</param>
        public void Save(MgtProduct value)
        {
            // Every call opens its own connection, and the using blocks dispose the transaction
            // and the connection even when an exception escapes the try block.
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                // A SQLite transaction covers every statement run on its connection. The product
                // row and all child-table writes below therefore commit or roll back together,
                // even though the helper calls are never handed the transaction object.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        int productSeqId;
                        // A positive Id marks a row that already exists locally, so it is updated
                        // in place; zero or a negative Id means a new product. For example, Id 15
                        // runs the update with SeqId=15, and the child tables are then rewritten
                        // under 15.
                        if (value.Id > 0)
                        {
                            StringBuilder strSql = new StringBuilder();
                            strSql.Append("update MgtProduct set ");
                            strSql.Append("ProductId=@ProductId,LocalStatus=@LocalStatus,ErrorMessage=@ErrorMessage,");
                            strSql.Append("Sku=@Sku, Name=@Name,Image=@Image,ProductType=@ProductType, Description=@Description,");
                            strSql.Append("ShortDescription=@ShortDescription, Weight=@Weight, Status=@Status,");
                            strSql.Append("UriKey=@UriKey, Visibility=@Visibility,Price=@Price,");
                            strSql.Append("SpecialPrice=@SpecialPrice,SpecialFromDate=@SpecialFromDate, SpecialToDate=@SpecialToDate,");
                            strSql.Append("TaxClassId=@TaxClassId,MetaTitle=@MetaTitle,MetaKeyword=@MetaKeyword,");
                            strSql.Append("MetaDescription=@MetaDescription,Quantity=@Quantity,Stock=@Stock,WebsiteIds=@WebsiteIds,CategoryIds=@CategoryIds,Relateds=@Relateds,UpSells=@UpSells,CrossSells=@CrossSells ");
                            strSql.Append("where SeqId=@SeqId");
                            // CreateParameter supplies every column parameter plus @SeqId. The
                            // insert branch reuses the same array, and its SQL text never
                            // references @SeqId.
                            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), CreateParameter(value));
                            productSeqId = value.Id;
                        }
                        else
                        {
                            StringBuilder strSql = new StringBuilder();
                            strSql.Append("insert into MgtProduct( ProductId,Sku,Name,Image,ProductType,LocalStatus,ErrorMessage,");
                            strSql.Append("Description,ShortDescription,Weight,Status,UriKey,Visibility,");
                            strSql.Append("Price,SpecialPrice,SpecialFromDate,SpecialToDate,TaxClassId,MetaTitle,");
                            strSql.Append("MetaKeyword,MetaDescription,Quantity, Stock,WebsiteIds,CategoryIds,Relateds,UpSells,CrossSells");
                            strSql.Append(") values(");
                            strSql.Append("@ProductId,@Sku,@Name,@Image,@ProductType,@LocalStatus,@ErrorMessage,@Description,@ShortDescription,@Weight,");
                            strSql.Append("@Status,@UriKey,@Visibility,@Price,@SpecialPrice,@SpecialFromDate,");
                            strSql.Append("@SpecialToDate,@TaxClassId,@MetaTitle,@MetaKeyword,@MetaDescription,@Quantity,@Stock,@WebsiteIds,@CategoryIds,@Relateds,@UpSells,@CrossSells);");
                            // The insert and the select are sent as one batch so that
                            // ExecuteScalar returns the new row id. last_insert_rowid() is tracked
                            // per connection, and the row just inserted guarantees that MgtProduct
                            // has at least one row to project the value over.
                            strSql.Append("select last_insert_rowid() from MgtProduct");
                            productSeqId = Convert.ToInt32(SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql.ToString(), CreateParameter(value)));
                            // The generated id is written back onto the caller's object, so saving
                            // the same object again takes the update branch. For example, a new
                            // product that receives row id 15 leaves value.Id at 15, and its
                            // children are stored with ProductSeqId 15.
                            value.Id = productSeqId;
                        }
                        // The child savers must run after the product row because they are keyed
                        // by productSeqId, which for a new product is only known after the insert.
                        // Each saver returns at once for a null or empty array, so an empty
                        // collection keeps that table's existing rows for the product rather than
                        // clearing them.
                        SaveTierPrice(value.TierPrice, connection, productSeqId);
                        SaveGroupPrice(value.GroupPrice, connection, productSeqId);
                        SaveImages(value.Images, connection, productSeqId);
                        SaveOption(value.Options, connection, productSeqId);
                        SaveSource(value.Sources, connection, productSeqId);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        // Rolling back discards the product row and any child rows already written
                        // on this connection. The bare throw then passes the original exception on
                        // unchanged.
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the product's source rows. A null or empty array changes nothing; otherwise
        /// every existing source row for seqId is deleted and one row is inserted per element, in
        /// array order.
        /// </summary>
        private void SaveSource(MgtProductSource[] sources, SQLiteConnection connection, int seqId)
        {
            if (sources == null || sources.Length == 0)
                return;
            RemoveSaveSource(seqId, connection);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductSource( ");
            builder.Append("ProductSeqId,Title,Uri,Remark");
            builder.Append(" ) values( ");
            builder.Append("@ProductSeqId,@Title,@Uri,@Remark);");

            foreach (var tmp in sources)
            {
                // A new parameter array is built for each element because the values differ per
                // source, while the insert text in builder stays the same for every row.
                var paramer = new []
                                 {
                                     new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = seqId},
                                     new SQLiteParameter("@Title", DbType.String, 500) {Value = tmp.Title},
                                     new SQLiteParameter("@Uri", DbType.String, 1000) {Value = tmp.Uri},
                                     new SQLiteParameter("@Remark", DbType.String, 2000) {Value = tmp.Remark}
                                 };
                
                // The statement contains no select, so the value returned by ExecuteScalar is
                // ignored and only the insert has an effect.
                SqliteHelper.ExecuteScalar(connection, CommandType.Text, builder.ToString(), paramer);
            }
        }

        /// <summary>
        /// 创建Parameter。
        /// </summary>
        /// <param name="value">实体。</param>
        /// <returns>Parameter。</returns>
        private static SQLiteParameter[] CreateParameter(MgtProduct value)
        {
            // Builds one parameter per MgtProduct column for both the update and the insert. Enum
            // fields are cast to byte, and the Name column is filled from Subject, which
            // GetFullInfo maps back to Subject. The five id arrays are written with ToString(',')
            // and read back with GetArray and the same separator.
            SQLiteParameter[] paramer =
                                {
                                    new SQLiteParameter("@SeqId",SqlDbType.Int){Value=value.Id},
                                    new SQLiteParameter("@ProductId", DbType.Int32){Value=value.ProductId},
                                    new SQLiteParameter("@Sku", DbType.String, 64){Value=value.Sku},
                                    new SQLiteParameter("@Name", DbType.String, 300){Value=value.Subject},
                                    new SQLiteParameter("@Image", DbType.String, 500){Value=value.Image},
                                    new SQLiteParameter("@ProductType", DbType.Byte){Value=(byte)value.ProductType},
                                    new SQLiteParameter("@Description", DbType.String){Value=value.Description},
                                    new SQLiteParameter("@ShortDescription", DbType.String){Value=value.ShortDescription},
                                    new SQLiteParameter("@Weight", DbType.Single){Value=value.Weight},
                                    new SQLiteParameter("@Status", DbType.Byte){Value=(byte)value.Status},
                                    new SQLiteParameter("@UriKey", DbType.String, 300){Value=value.UriKey},
                                    new SQLiteParameter("@Visibility", DbType.Byte){Value=(byte)value.Visibility},
                                    new SQLiteParameter("@Price", DbType.Single){Value=value.Price},
                                    new SQLiteParameter("@SpecialPrice", DbType.Single){Value=value.SpecialPrice},
                                    new SQLiteParameter("@SpecialFromDate", DbType.DateTime){Value=value.SpecialFromDate},
                                    new SQLiteParameter("@SpecialToDate", DbType.DateTime){Value=value.SpecialToDate},
                                    new SQLiteParameter("@TaxClassId", DbType.Byte){Value=(byte)value.TaxClassId},
                                    new SQLiteParameter("@MetaTitle", DbType.String, 255){Value=value.MetaTitle},
                                    new SQLiteParameter("@MetaKeyword", DbType.String){Value=value.MetaKeyword},
                                    new SQLiteParameter("@MetaDescription", DbType.String, 255){Value=value.MetaDescription},
                                    new SQLiteParameter("@Quantity", DbType.Int32){Value=value.Quantity},
                                    new SQLiteParameter("@Stock", DbType.Byte){Value=value.Stock},
                                    new SQLiteParameter("@WebsiteIds", DbType.String){Value=value.WebsiteIds.ToString(',')},
                                    new SQLiteParameter("@CategoryIds", DbType.String){Value=value.CategoryIds.ToString(',')},
                                    new SQLiteParameter("@Relateds", DbType.String){Value=value.Relateds.ToString(',')},
                                    new SQLiteParameter("@UpSells", DbType.String){Value=value.UpSells.ToString(',')},
                                    new SQLiteParameter("@CrossSells", DbType.String){Value=value.CrossSells.ToString(',')},
                                    new SQLiteParameter("@ErrorMessage",DbType.String,1000){Value=value.ErrorMessage},
                                    new SQLiteParameter("@LocalStatus",DbType.Byte){Value=(byte)value.LocalStatus},
                                };
            return paramer;
        }
        /// <summary>
        /// Replaces the product's tier prices, but only when the array is non-empty. All old rows
        /// for seqId are deleted, and each element becomes one row with its quantity, its price and
        /// its customer group cast to byte.
        /// </summary>
        private void SaveTierPrice(MgtProductTierPrice[] price, SQLiteConnection conn, int seqId)
        {
            if (price == null || price.Length == 0)
                return;
            // seqId is an int, so the concatenation always yields a plain numeric literal.
            string sql = "delete from MgtProductTierPrice where ProductSeqId=" + seqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductTierPrice( ");
            builder.Append("ProductSeqId,Quantity,Price,CustomerGroup");
            builder.Append(" ) values( ");
            builder.Append("@ProductSeqId,@Quantity,@Price,@CustomerGroup);");
            foreach (var t in price)
            {
                SQLiteParameter[] paramer =
                                  {
                                      new SQLiteParameter("@ProductSeqId", DbType.Int32){Value=seqId},
                                      new SQLiteParameter("@Quantity", DbType.Int32){Value=t.Quantity},
                                      new SQLiteParameter("@Price",DbType.Double){Value=t.Price},
                                      new SQLiteParameter("@CustomerGroup",DbType.Byte){Value=(byte)t.CustomerGroup}
                                  };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, builder.ToString(), paramer);
            }
        }
        /// <summary>
        /// Uses the same delete-then-insert replacement as SaveTierPrice, but without a quantity
        /// column. A null or empty array leaves the existing group prices untouched.
        /// </summary>
        private void SaveGroupPrice(MgtProductGroupPrice[] price, SQLiteConnection conn, int seqId)
        {
            if (price == null || price.Length == 0)
                return;
            string sql = "delete from MgtProductGroupPrice where ProductSeqId=" + seqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductGroupPrice( ");
            builder.Append("ProductSeqId,Price,CustomerGroup");
            builder.Append(" ) values( ");
            builder.Append("@ProductSeqId,@Price,@CustomerGroup);");
            foreach (var t in price)
            {
                SQLiteParameter[] paramer =
                                  {
                                      new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = seqId},                                   
                                      new SQLiteParameter("@Price",DbType.Double){Value=t.Price},
                                      new SQLiteParameter("@CustomerGroup",DbType.Byte){Value=(byte)t.CustomerGroup}
                                  };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, builder.ToString(), paramer);
            }

        }
        /// <summary>
        /// Replaces the product's media rows. IsExclude and IsRemove are stored as booleans, and
        /// Types is joined with commas so that GetImages can split it back with the same separator.
        /// </summary>
        private void SaveImages(MgtProductAttributeMedia[] media, SQLiteConnection conn, int seqId)
        {
            if (media == null || media.Length == 0)
                return;
            string sql = "delete from MgtProductAttributeMedia where ProductSeqId=" + seqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductAttributeMedia( ");
            builder.Append("ProductSeqId,File,Uri,Title,IsExclude,IsRemove,Types");
            builder.Append(" ) values( ");
            builder.Append("@ProductSeqId,@File,@Uri,@Title,@IsExclude,@IsRemove,@Types );");
            foreach (var t in media)
            {
                SQLiteParameter[] paramer =
                                  {
                                      new SQLiteParameter("@ProductSeqId", DbType.Int32){Value=seqId},
                                      new SQLiteParameter("@File", DbType.String,255){Value=t.File},
                                      new SQLiteParameter("@Uri", DbType.String, 500){Value=t.Uri},
                                      new SQLiteParameter("@Title", DbType.String, 255){Value=t.Title},
                                      new SQLiteParameter("@IsExclude", DbType.Boolean){Value=t.IsExclude},
                                      new SQLiteParameter("@IsRemove", DbType.Boolean){Value=t.IsRemove},
                                      new SQLiteParameter("@Types", DbType.String,500){Value=t.Types.ToString(',')}
                                  };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, builder.ToString(), paramer);
            }
        }
        /// <summary>
        /// Replaces all options of the product. RemoveMgtProductOption first deletes the old
        /// options together with their fields; then each option is inserted, and its new row id is
        /// used to key its fields.
        /// </summary>
        private void SaveOption(MgtProductOption[] option, SQLiteConnection conn, int seqId)
        {
            if (option == null || option.Length == 0)
                return;
            RemoveMgtProductOption(seqId, conn);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductOption( ");
            builder.Append("ProductSeqId,OptionId,Title,Type,IsRequire");
            builder.Append(" ) values( ");
            builder.Append("@ProductSeqId,@OptionId,@Title,@Type,@IsRequire);");
            // The appended last_insert_rowid() makes each ExecuteScalar return the id of the
            // option row just inserted. The function is per connection, so reading it through
            // MgtProduct, which holds at least the current product, still yields the option's id.
            builder.Append("select last_insert_rowid() from MgtProduct");
            foreach (var t in option)
            {
                SQLiteParameter[] paramer =
                                  {
                                      new SQLiteParameter("@ProductSeqId", DbType.Int32){Value=seqId},
                                      new SQLiteParameter("@OptionId", DbType.Int32){Value=t.OptionId},
                                      new SQLiteParameter("@Title", DbType.String, 255){Value=t.Title},
                                      new SQLiteParameter("@Type", DbType.Byte){Value=t.Type},
                                      new SQLiteParameter("@IsRequire", DbType.Boolean){Value=t.IsRequire}
                                  };
                object result = SqliteHelper.ExecuteScalar(conn, CommandType.Text, builder.ToString(), paramer);
                // A null result ends the whole method, so any options after this element, and all
                // of their fields, are not saved.
                if (result == null)
                    return;
                int optionSeqId = Convert.ToInt32(result);
                // The generated id is written back onto the caller's option object. For example,
                // an option stored as row 42 gets Id 42, and its fields are stored under
                // OptionSeqId 42.
                t.Id = optionSeqId;
                SaveOptionField(t.Fields, conn, optionSeqId);
            }
        }
        /// <summary>
        /// Writes the fields of one freshly inserted option. Any rows already stored under
        /// optionSeqId are deleted first, and then one row is inserted per field; a null or empty
        /// array writes nothing.
        /// </summary>
        private void SaveOptionField(MgtProductOptionField[] field, SQLiteConnection conn, int optionSeqId)
        {
            if (field == null || field.Length == 0)
                return;
            string sql = "delete from MgtProductOptionField where OptionSeqId=" + optionSeqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
            var builder = new StringBuilder();
            builder.Append("insert into MgtProductOptionField (");
            builder.Append("OptionSeqId,Title,Price,PriceType,Sku,MaxCharacters,SortOrder,");
            builder.Append("FileExtension,ImageSizeX,ImageSizeY,ValueId");
            builder.Append(" )values( ");
            builder.Append("@OptionSeqId,@Title,@Price,@PriceType,@Sku,@MaxCharacters,@SortOrder,");
            builder.Append("@FileExtension,@ImageSizeX,@ImageSizeY,@ValueId)");
            foreach (var t in field)
            {
                SQLiteParameter[] paramer =
                                  {
                                      new SQLiteParameter("@OptionSeqId", DbType.Int32){Value=optionSeqId},
                                      new SQLiteParameter("@Title", DbType.String, 255){Value=t.Title},
                                      new SQLiteParameter("@Price", DbType.Double){Value=t.Price},
                                      new SQLiteParameter("@PriceType", DbType.Byte){Value=t.PriceType},
                                      new SQLiteParameter("@Sku", DbType.String,64){Value=t.Sku},
                                      new SQLiteParameter("@MaxCharacters", DbType.Int32){Value=t.MaxCharacters},
                                      new SQLiteParameter("@SortOrder", DbType.Int32){Value=t.SortOrder},
                                      new SQLiteParameter("@FileExtension", DbType.String, 255){Value=t.FileExtension},
                                      new SQLiteParameter("@ImageSizeX", DbType.Int32){Value=t.ImageSizeX},
                                      new SQLiteParameter("@ImageSizeY",DbType.Int32){Value=t.ImageSizeY},
                                      new SQLiteParameter("@ValueId",DbType.Int32){Value=t.ValueId}
                                  };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, builder.ToString(), paramer);
            }
        }
        /// <summary>
        /// Deletes every source row of the product. SaveSource calls it only when a non-empty set
        /// of sources is about to be inserted.
        /// </summary>
        private void RemoveSaveSource(int productSeqId, SQLiteConnection connection)
        {
            string sql = "delete from MgtProductSource where ProductSeqId=" + productSeqId;
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, sql);
        }
        /// <summary>
        /// Fields are deleted first because their delete finds them through the MgtProductOption
        /// rows. If the options were deleted first, the subquery would match nothing and the fields
        /// would remain.
        /// </summary>
        private void RemoveMgtProductOption(int productSeqId, SQLiteConnection conn)
        {
            string sql = string.Format("delete from MgtProductOptionField where OptionSeqId In (select SeqId from MgtProductOption where ProductSeqId={0})", productSeqId);
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
            sql = "delete from MgtProductOption where ProductSeqId=" + productSeqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
        }
        /// <summary>
        /// 获取商品列表。
        /// </summary>
        /// <returns>商品。</returns>
        public MgtSimpleProduct[] GetSummaryList()
        {
            // Loads the summary columns of every MgtProduct row, with no filter, and maps them
            // through the DataTable overload below.
            using (DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.ProductConnectionString, CommandType.Text, "select SeqId,ProductId,Sku,Name,Image,Weight,Status,Visibility,Price,Quantity,Stock,CategoryIds,LocalStatus,ErrorMessage from MgtProduct"))
                return GetSummaryList(dataSet.Tables[0]);
        }
        /// <summary>
        /// 获取商品列表。
        /// </summary>
        /// <param name="dataTable">数据源。</param>
        /// <returns>商品。</returns>
        static MgtSimpleProduct[] GetSummaryList(DataTable dataTable)
        {
            // An empty table yields an empty array rather than null, so callers can enumerate the
            // result directly.
            if (dataTable.Rows.Count > 0)
            {
                var result = new List<MgtSimpleProduct>(dataTable.Rows.Count);
                foreach (DataRow row in dataTable.Rows)
                {
                    // Status, Visibility, Quantity, Stock and LocalStatus are unwrapped with
                    // .Value, so those columns must hold values for the mapping to succeed.
                    // ProductId, Weight and Price are passed on as the helpers return them, and
                    // CategoryIds is split on commas into ints.
                    result.Add(new MgtSimpleProduct(
                        row.ToInt32("SeqId", 0),
                        row.ToInt32("ProductId"),
                        row.GetString("Sku"),
                        row.GetString("Name"),
                        row.GetString("Image"),
                        row.ToDouble("Weight"),
                        (MgtProductStatus)row.ToInt32("Status").Value,
                        (MgtProductVisibility)row.ToInt32("Visibility").Value,
                        row.ToDouble("Price"),
                        row.ToInt32("Quantity").Value,
                        (MgtProductStock)row.ToByte("Stock").Value,
                        row.GetArray("CategoryIds", ',').ToInt32(),
                        (MgtProductLocalStatus)row.ToByte("LocalStatus").Value,
                        row.GetString("ErrorMessage")
                        ));
                }
                return result.ToArray();
            }
            return new MgtSimpleProduct[] { };
        }
        /// <summary>
        /// 获取指定商品完整信息。
        /// </summary>
        /// <param name="productSeqId">商品SeqId。</param>
        /// <returns>商品实体。</returns>
        public MgtProduct GetFullInfo(int productSeqId)
        {
            // One connection serves the product query and every child load below. The child loads
            // run inside the object initializer, while the connection is still open.
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    string sql = "select * from MgtProduct where SeqId=" + productSeqId;
                    using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
                    {
                        // Returns null when no row has this SeqId; a result with more than one row
                        // also returns null.
                        if (dataTable.Rows.Count != 1) return null;

                        // The Name column fills Subject, and the comma-separated id columns are
                        // split back into int arrays. The child collections come from their own
                        // tables, keyed by the same productSeqId, and each option brings its
                        // fields along.
                        return new MgtProduct
                                   {
                                       Id = dataTable.Rows[0].ToInt32("SeqId").Value,
                                       ProductId = dataTable.Rows[0].ToInt32("ProductId"),
                                       Sku = dataTable.Rows[0].GetString("Sku"),
                                       Subject = dataTable.Rows[0].GetString("Name"),
                                       Image = dataTable.Rows[0].GetString("Image"),
                                       ProductType =(MgtProductType) dataTable.Rows[0].ToInt32("ProductType").Value,
                                       Description = dataTable.Rows[0].GetString("Description"),
                                       ShortDescription = dataTable.Rows[0].GetString("ShortDescription"),
                                       Weight = dataTable.Rows[0].ToDouble("Weight"),
                                       Status = (MgtProductStatus)dataTable.Rows[0].ToInt32("Status").Value,
                                       UriKey = dataTable.Rows[0].GetString("UriKey"),
                                       Visibility = (MgtProductVisibility)dataTable.Rows[0].ToByte("Visibility").Value,
                                       Price = dataTable.Rows[0].ToDouble("Price"),
                                       SpecialPrice = dataTable.Rows[0].ToDouble("SpecialPrice"),
                                       SpecialFromDate = dataTable.Rows[0].ToDateTime("SpecialFromDate"),
                                       SpecialToDate = dataTable.Rows[0].ToDateTime("SpecialToDate"),
                                       TaxClassId = (MgtProductTaxClass)dataTable.Rows[0].ToByte("TaxClassId").Value,
                                       MetaTitle = dataTable.Rows[0].GetString("MetaTitle"),
                                       MetaKeyword = dataTable.Rows[0].GetString("MetaKeyword"),
                                       MetaDescription = dataTable.Rows[0].GetString("MetaDescription"),
                                       Quantity = dataTable.Rows[0].ToInt32("Quantity"),
                                       Stock = (MgtProductStock)dataTable.Rows[0].ToInt32("Stock").Value,
                                       WebsiteIds = dataTable.Rows[0].GetArray("WebsiteIds", ',').ToInt32(),
                                       CategoryIds = dataTable.Rows[0].GetArray("CategoryIds", ',').ToInt32(),
                                       Relateds = dataTable.Rows[0].GetArray("Relateds", ',').ToInt32(),
                                       UpSells = dataTable.Rows[0].GetArray("UpSells", ',').ToInt32(),
                                       CrossSells = dataTable.Rows[0].GetArray("CrossSells", ',').ToInt32(),
                                       LocalStatus = (MgtProductLocalStatus)dataTable.Rows[0].ToByte("LocalStatus").Value,
                                       ErrorMessage = dataTable.Rows[0].GetString("ErrorMessage"),
                                       TierPrice = GetTierPrice(productSeqId, connection),
                                       GroupPrice = GetGroupPrice(productSeqId, connection),
                                       Options = GetOption(productSeqId, connection),
                                       Images = GetImages(productSeqId, connection),
                                       Sources = GetSources(productSeqId,connection)
                                   };
                    }
                }
                catch (Exception)
                {
                    // The catch only rethrows. The finally closes the connection whether the read
                    // succeeds or fails.
                    throw;
                }
                finally
                {
                    connection.Close();
                }

            }

        }

        /// <summary>
        /// Reads the sources for GetFullInfo on its already-open connection. The row mapping is
        /// shared with GetProdcutSourceByProductId through the IEnumerable&lt;DataRow&gt; overload.
        /// </summary>
        private MgtProductSource[] GetSources(int productSeqId, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductSource where ProductSeqId=" + productSeqId;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
                return GetSources(dataTable.Rows.OfType<DataRow>());
        }
        /// <summary>
        /// Looks sources up through the ProductId column rather than SeqId. It therefore gathers
        /// the source rows of every local product row that carries this ProductId, and it returns
        /// an empty array when none match.
        /// </summary>
        public MgtProductSource[] GetProdcutSourceByProductId(int productId)
        {
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    string sql = string.Format("select * from MgtProductSource where ProductSeqId in (select SeqId from MgtProduct where ProductId={0})", productId);
                    using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
                        return GetSources(dataTable.Rows.OfType<DataRow>());
                }
                catch (Exception)
                {

                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Maps only Title, Uri and Remark from each row; the ProductSeqId link is not copied onto
        /// the returned objects.
        /// </summary>
        private static MgtProductSource[] GetSources(IEnumerable<DataRow> rows)
        {
            var result = new List<MgtProductSource>();
            foreach (DataRow dr in rows)
            {
                var tmp = new MgtProductSource();
                tmp.Title = dr.GetString("Title");
                tmp.Uri = dr.GetString("Uri");
                tmp.Remark = dr.GetString("Remark");
                result.Add(tmp);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Loads the tier prices stored under productSeqId. CustomerGroup is unwrapped with .Value
        /// before the enum cast, so that column must hold a value, while Quantity and Price keep
        /// whatever the helpers return.
        /// </summary>
        private MgtProductTierPrice[] GetTierPrice(int productSeqId, SQLiteConnection connection)
        {
            const string sql = "select * from MgtProductTierPrice where ProductSeqId=";
            var result = new List<MgtProductTierPrice>();
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql + productSeqId))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    var tmp = new MgtProductTierPrice();
                    tmp.Quantity = dr.ToInt32("Quantity");
                    tmp.Price = dr.ToDouble("Price");
                    tmp.CustomerGroup = (MgtProductCustomerGroup)dr.ToByte("CustomerGroup").Value;
                    result.Add(tmp);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Follows the same pattern as GetTierPrice, reading Price and CustomerGroup per row. A
        /// product without group prices gets an empty array.
        /// </summary>
        private MgtProductGroupPrice[] GetGroupPrice(int productSeqId, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductGroupPrice where ProductSeqId=";
            var result = new List<MgtProductGroupPrice>();
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql + productSeqId))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    var tmp = new MgtProductGroupPrice();
                    tmp.Price = dr.ToDouble("Price");
                    tmp.CustomerGroup = (MgtProductCustomerGroup)dr.ToByte("CustomerGroup").Value;
                    result.Add(tmp);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Rebuilds the media entries from their rows, splitting Types back out of the comma-joined
        /// text that SaveImages wrote.
        /// </summary>
        private MgtProductAttributeMedia[] GetImages(int productSeqId, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductAttributeMedia where ProductSeqId=";
            var result = new List<MgtProductAttributeMedia>();
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql + productSeqId))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    var tmp = new MgtProductAttributeMedia();
                    tmp.IsExclude = dr.ToBoolean("IsExclude", true);
                    tmp.Uri = dr.GetString("Uri");
                    tmp.File = dr.GetString("File");
                    tmp.Title = dr.GetString("Title");
                    tmp.Types = dr.GetArray("Types", ',');
                    result.Add(tmp);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Each option's SeqId becomes its Id before GetField runs, because fields are looked up by
        /// that id. This costs one extra query per option on the shared connection.
        /// </summary>
        private MgtProductOption[] GetOption(int productSeqId, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductOption where ProductSeqId=";
            var result = new List<MgtProductOption>();
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql + productSeqId))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    var tmp = new MgtProductOption();
                    tmp.Id = dr.ToInt32("SeqId").Value;
                    tmp.OptionId = dr.ToInt32("OptionId");
                    tmp.Title = dr.GetString("Title");
                    tmp.Type = (MgtProductOptionType) dr.ToByte("Type").Value;
                    tmp.IsRequire = dr.ToBoolean("IsRequire", true);
                    tmp.Fields = GetField(tmp, connection);
                    result.Add(tmp);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Each field is constructed with the owning option's IsSelect value and looked up by
        /// option.Id. Price is unwrapped with .Value, so every field row must have a price.
        /// </summary>
        private MgtProductOptionField[] GetField(MgtProductOption option, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductOptionField where OptionSeqId=";
            var result = new List<MgtProductOptionField>();
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql + option.Id))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    var tmp = new MgtProductOptionField(option.IsSelect);
                    tmp.ValueId = dr.ToInt32("ValueId");
                    tmp.Title = dr.GetString("Title");
                    tmp.Price = dr.ToDouble("Price").Value;
                    tmp.PriceType = (MgtPriceType)dr.ToByte("PriceType").Value;
                    tmp.Sku = dr.GetString("Sku");
                    tmp.MaxCharacters = dr.ToInt32("MaxCharacters");
                    tmp.SortOrder = dr.ToInt32("SortOrder");
                    tmp.FileExtension = dr.GetString("FileExtension");
                    tmp.ImageSizeX = dr.ToInt32("ImageSizeX");
                    tmp.ImageSizeY = dr.ToInt32("ImageSizeY");
                    result.Add(tmp);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// CurrentShop
        /// </summary>
        public OnlineShop CurrentShop { get; set; }

        #region IMgtProductDAL 成员

        /// <summary>
        /// UpdateLocalState
        /// </summary>
        /// <param name="products"></param>
        /// <param name="localStatus"></param>
        public void UpdateLocalState(MgtSimpleProduct[] products, MgtProductLocalStatus localStatus)
        {
            // An empty array is rejected just like null; otherwise joining no ids would produce an
            // empty IN list.
            if (products == null || products.Length == 0)
                throw new ArgumentNullException("products");
            // The ids and the byte status are numbers, so they are formatted straight into the
            // SQL. For example, ids 3 and 7 with a status whose byte value is 2 give "update
            // MgtProduct set LocalStatus=2 Where SeqId in (3,7)". Ids that are not in the table
            // simply match nothing.
            string sql = string.Format("update MgtProduct set LocalStatus={0} Where SeqId in ({1})", (byte)localStatus, string.Join(",", products.Select(tmp => tmp.Id)));
            // Runs through the connection-string overload as a single statement, without an
            // explicit transaction.
            SqliteHelper.ExecuteNonQuery(CurrentShop.ProductConnectionString, CommandType.Text, sql);
        }
        #endregion

        /// <summary>
        /// 移除产品
        /// </summary>
        /// <param name="products">产品列表</param>
        public void Remove(MgtSimpleProduct[] products)
        {
            // Uses the same null-or-empty guard as UpdateLocalState, checked before any connection
            // is opened.
            if (products == null || products.Length == 0)
                throw new ArgumentNullException("products");
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // All child deletes below must run before the final MgtProduct delete, and
                        // option fields must go before options because they are found through
                        // MgtProductOption. For products with ids 3 and 7, seqIds is "3,7".
                        string seqIds = string.Join(",", products.Select(tmp => tmp.Id));
                        //MgtProductAttributeMedia
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, string.Format("delete from MgtProductAttributeMedia where ProductSeqId in ({0})", seqIds));
                        //MgtProductTierPrice
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, string.Format("delete from MgtProductTierPrice where ProductSeqId in ({0})", seqIds));
                        //MgtProductGroupPrice
                        foreach (var product in products)
                            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, "delete from MgtProductGroupPrice where ProductSeqId=@ProductSeqId",
                                                         new SQLiteParameter("@ProductSeqId", DbType.Int32) { Value = product.Id });
                        // MgtProductOptionField
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, string.Format("delete from MgtProductOptionField where OptionSeqId In (select SeqId from MgtProductOption where ProductSeqId in ({0}))", seqIds));
                        //MgtProductOption
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, string.Format("delete from MgtProductOption where ProductSeqId in ({0})", seqIds));
                        //MgtProductSource
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, string.Format("delete from MgtProductSource where ProductSeqId in ({0})", seqIds));
                        //MgtProduct
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text,string.Format("delete from MgtProduct where SeqId in ({0})",seqIds));
                        // Commit runs only after every table has been cleared. A failure part-way
                        // through rolls back, leaving all rows of all listed products in place.
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 保存sku
        /// </summary>
        /// <param name="seqId"></param>
        /// <param name="sku"></param>
        public bool UpdateSku(int seqId, string sku)
        {
            // Changes only the Sku of the row with this SeqId. Returns true when a row was updated
            // and false when no row has that SeqId.
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    return SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, "update MgtProduct set Sku=@Sku where SeqId=@SeqId",
                                                 new SQLiteParameter("@SeqId", DbType.Int32) { Value = seqId },
                                                 new SQLiteParameter("@Sku", DbType.String) { Value = sku }) > 0;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// 更新类别
        /// </summary>
        /// <param name="seqId"></param>
        /// <param name="categoryIds"></param>
        public bool UpdateCategory(int seqId, int[] categoryIds)
        {
            // Replaces CategoryIds with the new list joined by commas, the same format that
            // GetSummaryList and GetFullInfo split. The result tells whether a row with seqId
            // existed.
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    return SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, "update MgtProduct set CategoryIds = @CategoryIds where SeqId=@SeqId",
                                                 new SQLiteParameter("@SeqId", DbType.Int32) { Value = seqId },
                                                 new SQLiteParameter("@CategoryIds", DbType.String) { Value =categoryIds.ToString(',') }) > 0;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        public MgtSimpleProduct UpdateOnlineIdBySku(string sku, int productId)
        {
            // Both arguments are checked before any database work. A non-positive productId is
            // also reported with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(sku))
                throw new ArgumentNullException("sku");
            if (productId<=0)
                throw new ArgumentNullException("productId");
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    // Every row with this Sku receives the ProductId and has its LocalStatus reset
                    // to Normal. Several local rows that share a Sku are therefore all linked to
                    // the same ProductId.
                    SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, "update MgtProduct set ProductId=@ProductId,LocalStatus=@LocalStatus where Sku=@Sku", new SQLiteParameter("@Sku", sku), new SQLiteParameter("@ProductId", productId), new SQLiteParameter("@LocalStatus", (byte)MgtProductLocalStatus.Normal));
                    // The products are then re-read by ProductId, and the first summary is
                    // returned. The result is the first row now carrying this ProductId, or null
                    // when no row does.
                    using (DataSet dataSet = SqliteHelper.ExecuteDataSet(connection, CommandType.Text, string.Format("select SeqId,ProductId,Sku,Name,Image,Weight,Status,Visibility,Price,Quantity,Stock,CategoryIds,LocalStatus,ErrorMessage from MgtProduct where ProductId = {0}", productId)))
                        return GetSummaryList(dataSet.Tables[0]).FirstOrDefault();
                }
                catch 
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
