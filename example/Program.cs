/*
 * Creates a fresh SQLite shop database by running the shipped Schema.sql script, then writes
 * sample data through the website, category and product DALs and prints what they read back. The
 * schema has to be in place before any DAL call, because each DAL is handed only the shop, whose
 * connection string names the file. One website with two stores, a four-node category tree and one
 * product with a tier price and an image are saved, then read back through GetList, GetTree,
 * GetSummaryList and GetFullInfo.
 */
namespace JSON.GTA.Magento.Example
{
    using System;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using JSON.GTA.Entity;
    using JSON.GTA.Magento.DAL;
    using JSON.GTA.Magento.Entity;

    /// <summary>
    /// Makes a new shop database from the shipped schema, saves a website, a category tree and a
    /// product through the DALs, and prints what they read back.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The database file is the first argument when one is given, else shop.db relative to
            // the working directory.
            string path = args.Length > 0 ? args[0] : "shop.db";
            // Deleting the file first means each run starts from an empty database instead of
            // adding to the last run's rows; File.Delete does nothing when the file does not
            // exist.
            File.Delete(path);
            var shop = new OnlineShop { ProductConnectionString = "Data Source=" + path };
            using (var connection = new SQLiteConnection(shop.ProductConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The script is read from a Sqlite folder beside the program's binaries, not
                    // from the working directory, and is run as one command text holding all its
                    // statements.
                    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sqlite", "Schema.sql"));
                    command.ExecuteNonQuery();
                }
            }

            // One factory builds all three DALs, each bound to the same shop and so to the same
            // file.
            var factory = DALFactory.EnsureInstance();
            var websiteDal = factory.CreateWebsiteDAL(shop);
            websiteDal.Save(new MgtWebsite
            {
                WebsiteId = 1,
                Name = "Main Website",
                Stores = new[]
                {
                    new MgtStore { StoreId = 1, Code = "en", GroupId = 1, Name = "English", SortOrder = 0, IsActive = true },
                    new MgtStore { StoreId = 2, Code = "fr", GroupId = 1, Name = "French", SortOrder = 1, IsActive = true }
                }
            });

            var categoryDal = factory.CreateCategoryDAL(shop);
            // Setting Children links each child's Parent, so this one call hands over the whole
            // tree: Root at level 0, Clothes and Shoes at level 1 (Shoes with Postion 1), and
            // Shirts at level 2 under Clothes.
            categoryDal.Save(new MgtCategory
            {
                CategoryId = 1, Name = "Root", IsActive = true, Level = 0,
                Children = new[]
                {
                    new MgtCategory
                    {
                        CategoryId = 2, Name = "Clothes", IsActive = true, Level = 1,
                        Children = new[] { new MgtCategory { CategoryId = 4, Name = "Shirts", IsActive = true, Level = 2 } }
                    },
                    new MgtCategory { CategoryId = 3, Name = "Shoes", IsActive = true, Level = 1, Postion = 1 }
                }
            });

            var productDal = factory.CreateProductDAL(shop);
            // CategoryIds puts the product under Shirts (4) and WebsiteIds under the website saved
            // above (1); Id is still 0 here.
            var product = new MgtProduct
            {
                Sku = "SHIRT-1", Subject = "Blue shirt", Price = 19.9, Quantity = 5, Stock = MgtProductStock.InStock,
                Status = MgtProductStatus.Enabled, Visibility = MgtProductVisibility.CatalogSearch,
                LocalStatus = MgtProductLocalStatus.New, CategoryIds = new[] { 4 }, WebsiteIds = new[] { 1 },
                TierPrice = new[] { new MgtProductTierPrice { Quantity = 3, Price = 17.5, CustomerGroup = MgtProductCustomerGroup.General } },
                Images = new[] { new MgtProductAttributeMedia { File = "/b/l/blue.jpg", Title = "Front", Types = new[] { "image", "thumbnail" } } }
            };
            // GetFullInfo below is called with product.Id, so it relies on Save filling the local
            // id in on this object.
            productDal.Save(product);

            foreach (var website in websiteDal.GetList())
            {
                Console.WriteLine("Website {0} {1}", website.WebsiteId, website.Name);
                foreach (var store in website.Stores)
                    Console.WriteLine("  Store {0} {1} {2}", store.StoreId, store.Code, store.Name);
            }
            PrintTree(categoryDal.GetTree(), "");
            foreach (var summary in productDal.GetSummaryList())
                Console.WriteLine("Product {0} {1} {2} price {3} in categories {4}",
                    summary.Id, summary.Sku, summary.Name, summary.Price, string.Join(",", summary.CategoryIds));
            // The test for an empty database expects GetFullInfo to give null for an id with no
            // product.
            var full = productDal.GetFullInfo(product.Id);
            foreach (var tier in full.TierPrice)
                Console.WriteLine("  Tier price {0} from {1} for {2}", tier.Price, tier.Quantity, tier.CustomerGroup);
            foreach (var image in full.Images)
                Console.WriteLine("  Image {0} {1} ({2})", image.File, image.Title, string.Join(",", image.Types));
        }

        /// <summary>
        /// Prints a node and then recurses into its children, adding two spaces of indent per
        /// level; for the sample tree Shirts is printed with four spaces.
        /// </summary>
        private static void PrintTree(MgtCategory node, string indent)
        {
            Console.WriteLine("{0}Category {1} {2}", indent, node.CategoryId, node.Name);
            // A leaf can come back from GetTree with null Children, so null is treated as no
            // children.
            foreach (var child in node.Children ?? Enumerable.Empty<MgtCategory>())
                PrintTree(child, indent + "  ");
        }
    }
}
