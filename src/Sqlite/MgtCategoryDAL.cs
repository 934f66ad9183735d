/*
 * Stores a category tree in the shop's SQLite product database and rebuilds it from there. Save
 * and Remove each open their own connection and transaction and hand the work to recursive
 * helpers. SaveItem first deletes stored children that the incoming node no longer lists, then
 * writes the node and recurses into its children. RemoveItem deletes depth-first, so children go
 * before their parent. GetTree reads every row in one query, and GetChildren assembles nodes by
 * ParentId, starting at 0.
 */
namespace JSON.GTA.Magento.DAL.Sqlite
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.DAL;
    using JSON.GTA.Entity;
    using JSON.GTA.Magento.Entity;
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;

    public class MgtCategoryDAL : IMgtCategoryDAL, IDALBase
    {
        #region IMgtCategoryDAL 成员
        public void Save(MgtCategory value)
        {
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                // The whole recursive save shares this connection, so any exception inside it
                // reaches the catch below, which rolls back and rethrows.
                var transaction = connection.BeginTransaction();
                try
                {
                    SaveItem(value, connection);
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

        public bool Remove(MgtCategory value)
        {
            using (var connection = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Only CategoryId is read from value; RemoveItem deletes that row and
                        // every descendant row.
                        RemoveItem(value.CategoryId, connection);
                        transaction.Commit();
                        // Success is always true; failures surface as exceptions, not false.
                        return true;
                    }
                    catch (Exception)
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

        public MgtCategory GetTree()
        {
            string cmdText = "select * from MgtCategory Order By ParentId";
            using (var dataTable = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, cmdText))
            {
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Roots are rows with ParentId 0. For example, rows (1, parent 0), (2, parent
                    // 1) and (3, parent 1) give root 1 with children 2 and 3.
                    var tempNode = GetChildren(dataTable, 0);
                    // Two or more top-level rows fall through to the null return, just as an empty
                    // table does.
                    if (tempNode != null && tempNode.Length == 1)
                    {
                        return tempNode[0];
                    }
                }
                return null;
            }
        }
        #endregion
        #region IDALBase 成员
        public OnlineShop CurrentShop { get; set; }
        #endregion


        /// <summary>
        /// Saving a node makes its stored subtree match the object graph, deleting children that no
        /// longer appear and then upserting itself and each child in turn.
        /// </summary>
        private static void SaveItem(MgtCategory value, SQLiteConnection connection)
        {
            StringBuilder sb = new StringBuilder();
            //Non-existent child category
            // When Children is null or empty, the Not In clause is left out, so every stored
            // child of this category and its whole subtree is deleted.
            sb.Append("select CategoryId from MgtCategory Where ParentId=");
            sb.Append(value.CategoryId);
            // For CategoryId 5 with children 7 and 9, the query becomes: select CategoryId from
            // MgtCategory Where ParentId=5 And CategoryId Not In (7,9).
            if (value.Children != null && value.Children.Length > 0)
                sb.AppendFormat(" And CategoryId Not In ({0})",
                    string.Join(",", value.Children.Select(i => i.CategoryId)));
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sb.ToString()))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Going through RemoveItem also deletes the descendants of each dropped child,
                    // not only the child row itself.
                    RemoveItem(int.Parse(dr["CategoryId"].ToString()), connection);
                }
            }
            sb.Clear();
            // Replace into overwrites any row that conflicts on a unique key, so saving an
            // existing category again updates it instead of adding a duplicate.
            sb.Append("Replace into MgtCategory(");
            sb.Append("CategoryId,ParentId, IsActive, Name,Postion, Level");
            sb.Append(")values(");
            sb.Append("@CategoryId,@ParentId,@IsActive,@Name,@Postion,@Level)");
            // A missing Parent is stored as ParentId 0, the same value GetTree uses to find the
            // root.
            SQLiteParameter[] parms = new SQLiteParameter[]{
                   new SQLiteParameter("@CategoryId",DbType.Int32){Value=value.CategoryId},
                   new SQLiteParameter("@ParentId",DbType.Int32){Value=value.Parent==null?0:value.Parent.CategoryId},
                   new SQLiteParameter("@IsActive",DbType.Boolean){Value=value.IsActive},
                   new SQLiteParameter("@Name",DbType.String,200){Value=value.Name},
                   new SQLiteParameter("@Postion",DbType.Int32){Value=value.Postion},
                   new SQLiteParameter("@Level",DbType.Int32){Value=value.Level}
               };
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, sb.ToString(), parms);

            // Children are saved after their parent row, and each recursive call prunes that
            // child's own stale descendants.
            if (value.Children != null)
            {
                foreach (MgtCategory item in value.Children)
                {
                    SaveItem(item, connection);
                }
            }
        }

        /// <summary>
        /// Recursion stops at rows with no children; the id is an int, so concatenating it into the
        /// SQL needs no quoting.
        /// </summary>
        private static void RemoveItem(int categoryId, SQLiteConnection connection)
        {
            using (var dataTable = SqliteHelper.ExecuteDataTable(connection,
                CommandType.Text, "select CategoryId from MgtCategory where ParentId=" + categoryId))
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    RemoveItem(int.Parse(dr["CategoryId"].ToString()), connection);
                }
            }
            string cmdText = "delete from MgtCategory where CategoryId=" + categoryId;
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, cmdText);
        }

        /// <summary>
        /// Leaves get null rather than an empty array as Children, so saving a tree read here
        /// without changes deletes nothing under its leaves.
        /// </summary>
        private MgtCategory[] GetChildren(DataTable dataSource, int parentId)
        {
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            var dataRows = dataSource.Select("ParentId = " + parentId);
            if (dataRows != null && dataRows.Length > 0)
            {
                var nodes = new MgtCategory[dataRows.Length];
                for (int i = 0; i < dataRows.Length; i++)
                {
                    nodes[i] = GetInfo(dataRows[i]);
                    nodes[i].Children = GetChildren(dataSource, nodes[i].CategoryId);
                }
                return nodes;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Parent is not set here; GetChildren links it when it sets the parent node's Children.
        /// </summary>
        private MgtCategory GetInfo(DataRow dr)
        {
            if (dr == null)
                throw new ArgumentNullException("dr");
            return new MgtCategory()
            {
                CategoryId = dr.ToInt32("CategoryId", 0),
                IsActive = dr.ToBoolean("IsActive", true),
                Name = dr.GetString("Name"),
                Postion = dr.ToInt32("Postion", 0),
                Level = dr.ToInt32("Level", 0)
            };
        }
    }
}
