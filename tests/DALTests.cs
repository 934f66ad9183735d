/*
 * Runs save-and-read-back round trips through the website, category and product DALs. Where the
 * DALs' own readers cannot show a result, such as leftover child rows, the tests count rows
 * directly with Execute and Count. xUnit builds a new instance for each test, so the constructor's
 * schema run and Dispose's file deletion bracket every test on a file of its own. The last region
 * checks argument rules and what an empty database answers.
 */
namespace JSON.GTA.Magento.DAL.Tests
{
    using System;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using JSON.GTA.Entity;
    using JSON.GTA.Magento.Entity;
    using Xunit;

    /// <summary>
    /// Each test runs on a new SQLite file made from the shipped schema, with the DALs taken from
    /// DALFactory as a caller takes them.
    /// </summary>
    public class DALTests : IDisposable
    {
        /// <summary>
        /// A Guid file name in the temp folder gives each test instance its own database; SQLite
        /// creates the file on the first open, in the constructor.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly OnlineShop shop;
        private readonly DALFactory factory = DALFactory.EnsureInstance();

        public DALTests()
        {
            shop = new OnlineShop { ProductConnectionString = "Data Source=" + path };
            // The whole schema script runs through Execute; its scalar result is ignored.
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sqlite", "Schema.sql")));
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        /// <summary>
        /// Opens its own connection on each call, apart from the DALs, so raw table state can be
        /// checked.
        /// </summary>
        private object Execute(string sql)
        {
            using (var connection = new SQLiteConnection(shop.ProductConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        private long Count(string table)
        {
            // SQLite returns count(*) as a 64-bit integer, so the boxed value is unboxed as long.
            return (long)Execute("select count(*) from " + table);
        }

        #region Websites

        private static MgtStore Store(int id, string code)
        {
            // The name is the upper-cased code and SortOrder equals the id, so Store(2, "fr") has
            // SortOrder 2, which the first website test checks.
            return new MgtStore { StoreId = id, Code = code, GroupId = 1, Name = code.ToUpper(), SortOrder = id, IsActive = true };
        }

        [Fact]
        public void Website_SaveThenGetList_ReturnsItWithItsStores()
        {
            var dal = factory.CreateWebsiteDAL(shop);
            Assert.True(dal.Save(new MgtWebsite { WebsiteId = 1, Name = "Main", Stores = new[] { Store(1, "en"), Store(2, "fr") } }));

            var website = Assert.Single(dal.GetList());
            Assert.Equal(1, website.WebsiteId);
            Assert.Equal("Main", website.Name);
            // The stores must come back in the order they were saved, en then fr.
            Assert.Equal(new[] { "en", "fr" }, website.Stores.Select(s => s.Code));
            Assert.Equal(2, website.Stores[1].SortOrder);
            Assert.True(website.Stores[1].IsActive);
        }

        [Fact]
        public void Website_Remove_DeletesItAndItsStores()
        {
            var dal = factory.CreateWebsiteDAL(shop);
            var main = new MgtWebsite { WebsiteId = 1, Name = "Main", Stores = new[] { Store(1, "en") } };
            dal.Save(main);
            // A second website is saved so the test can show that Remove touches only main.
            dal.Save(new MgtWebsite { WebsiteId = 2, Name = "Other", Stores = new[] { Store(2, "de") } });

            Assert.True(dal.Remove(main));

            var left = Assert.Single(dal.GetList());
            Assert.Equal(2, left.WebsiteId);
            // Only store de of website 2 is left, so removing a website also deletes its stores.
            Assert.Equal(1, Count("MgtStore"));
        }

        [Fact]
        public void Website_SavedAgain_ReplacesItsStores()
        {
            var dal = factory.CreateWebsiteDAL(shop);
            dal.Save(new MgtWebsite { WebsiteId = 1, Name = "Main", Stores = new[] { Store(1, "en"), Store(2, "fr") } });
            // Saving the same WebsiteId again updates the name and replaces the stores instead of
            // merging them, leaving only store 3.
            dal.Save(new MgtWebsite { WebsiteId = 1, Name = "Renamed", Stores = new[] { Store(3, "it") } });

            var website = Assert.Single(dal.GetList());
            Assert.Equal("Renamed", website.Name);
            Assert.Equal(3, Assert.Single(website.Stores).StoreId);
        }

        #endregion

        #region Categories

        /// <summary>
        /// Root 1 with children 2 (with child 4) and 3.
        /// </summary>
        private MgtCategory SaveTree()
        {
            // Only Root and B are set active; A and A1 keep the default false, and B alone has
            // Postion 1.
            var root = new MgtCategory
            {
                CategoryId = 1, Name = "Root", IsActive = true,
                Children = new[]
                {
                    new MgtCategory { CategoryId = 2, Name = "A", Level = 1, Children = new[] { new MgtCategory { CategoryId = 4, Name = "A1", Level = 2 } } },
                    new MgtCategory { CategoryId = 3, Name = "B", Level = 1, Postion = 1, IsActive = true }
                }
            };
            factory.CreateCategoryDAL(shop).Save(root);
            // The in-memory root is returned so a test can pass one of its nodes to Remove.
            return root;
        }

        [Fact]
        public void Category_SaveThenGetTree_ReturnsTheSameShape()
        {
            SaveTree();

            var root = factory.CreateCategoryDAL(shop).GetTree();
            Assert.Equal("Root", root.Name);
            // The child ids are sorted before comparing, so the assertion does not depend on the
            // order GetTree returns them in.
            Assert.Equal(new[] { 2, 3 }, root.Children.Select(c => c.CategoryId).OrderBy(i => i));
            var a = root.Children.Single(c => c.CategoryId == 2);
            Assert.False(a.IsActive);
            Assert.Equal(4, Assert.Single(a.Children).CategoryId);
            // Same object, not just equal: the child read back must have its Parent linked to the
            // node that holds it.
            Assert.Same(a, a.Children[0].Parent);
            var b = root.Children.Single(c => c.CategoryId == 3);
            Assert.Equal(1, b.Postion);
            // A leaf comes back with null Children, not an empty array.
            Assert.Null(b.Children);
        }

        [Fact]
        public void Category_Remove_DeletesTheNodeWithItsSubtreeOnly()
        {
            var root = SaveTree();
            var dal = factory.CreateCategoryDAL(shop);

            // Removing node 2 must also remove its child 4, leaving Root and 3, which is the count
            // of 2 below.
            Assert.True(dal.Remove(root.Children[0]));

            Assert.Equal(3, Assert.Single(dal.GetTree().Children).CategoryId);
            Assert.Equal(2, Count("MgtCategory"));
        }

        [Fact]
        public void Category_SavedWithoutAChild_DeletesThatChildsSubtree()
        {
            SaveTree();
            var dal = factory.CreateCategoryDAL(shop);
            var root = dal.GetTree();
            // Reassigning Children drops node 2 from the tree in memory only.
            root.Children = root.Children.Where(c => c.CategoryId != 2).ToArray();

            // Saving the root without child 2 deletes 2 and its child 4, the same end state as
            // Remove.
            dal.Save(root);

            Assert.Equal(3, Assert.Single(dal.GetTree().Children).CategoryId);
            Assert.Equal(2, Count("MgtCategory"));
        }

        #endregion

        #region Products

        /// <summary>
        /// Sets no tier prices, options or other child rows, so those arrays are null.
        /// </summary>
        private static MgtProduct NewProduct(string sku)
        {
            return new MgtProduct
            {
                Sku = sku, Subject = "Shirt " + sku, Price = 19.9, Weight = 0.5, Quantity = 5,
                Status = MgtProductStatus.Enabled, Visibility = MgtProductVisibility.CatalogSearch,
                Stock = MgtProductStock.InStock, LocalStatus = MgtProductLocalStatus.New,
                CategoryIds = new[] { 3, 4 }, WebsiteIds = new[] { 1 }
            };
        }

        /// <summary>
        /// Adds one row of each child kind, including one DropDown option with one select field, so
        /// later tests can check that every child table is read back and emptied.
        /// </summary>
        private static MgtProduct FullProduct(string sku)
        {
            var product = NewProduct(sku);
            product.ProductType = MgtProductType.Configurable;
            product.SpecialFromDate = new DateTime(2026, 1, 2);
            product.TaxClassId = MgtProductTaxClass.TaxableGoods;
            product.TierPrice = new[] { new MgtProductTierPrice { Quantity = 3, Price = 17.5, CustomerGroup = MgtProductCustomerGroup.General } };
            product.GroupPrice = new[] { new MgtProductGroupPrice { Price = 15, CustomerGroup = MgtProductCustomerGroup.Wholesale } };
            product.Images = new[] { new MgtProductAttributeMedia { File = "/b/blue.jpg", Title = "Front", Types = new[] { "image", "thumbnail" } } };
            product.Options = new[]
            {
                new MgtProductOption
                {
                    OptionId = 7, Title = "Size", Type = MgtProductOptionType.DropDown, IsRequire = true,
                    Fields = new[] { new MgtProductOptionField(true) { Title = "XL", Price = 2, PriceType = MgtPriceType.Percent, SortOrder = 1 } }
                }
            };
            product.Sources = new[] { new MgtProductSource { Title = "Maker", Uri = "http://maker.example/1", Remark = "list" } };
            return product;
        }

        [Fact]
        public void Product_SaveThenGetFullInfo_ReturnsAllOfIt_AndSavingAgainUpdates()
        {
            var dal = factory.CreateProductDAL(shop);
            var product = FullProduct("SKU-1");
            dal.Save(product);

            var full = dal.GetFullInfo(product.Id);
            Assert.Equal("Shirt SKU-1", full.Subject);
            Assert.Equal(19.9, full.Price);
            Assert.Equal(0.5, full.Weight);
            // A SpecialPrice that was never set comes back null, not 0.
            Assert.Null(full.SpecialPrice);
            Assert.Equal(new DateTime(2026, 1, 2), full.SpecialFromDate);
            Assert.Equal(MgtProductType.Configurable, full.ProductType);
            Assert.Equal(MgtProductVisibility.CatalogSearch, full.Visibility);
            Assert.Equal(MgtProductTaxClass.TaxableGoods, full.TaxClassId);
            Assert.Equal(MgtProductStock.InStock, full.Stock);
            Assert.Equal(new[] { 3, 4 }, full.CategoryIds);
            Assert.Null(full.UpSells);
            var tier = Assert.Single(full.TierPrice);
            // Boxing a nullable with a value gives the boxed underlying value, so quantity, price
            // and group compare in one assertion.
            Assert.Equal(new object[] { 3, 17.5, MgtProductCustomerGroup.General }, new object[] { tier.Quantity, tier.Price, tier.CustomerGroup });
            Assert.Equal(MgtProductCustomerGroup.Wholesale, Assert.Single(full.GroupPrice).CustomerGroup);
            var image = Assert.Single(full.Images);
            Assert.Equal("/b/blue.jpg", image.File);
            Assert.Equal(new[] { "image", "thumbnail" }, image.Types);
            var option = Assert.Single(full.Options);
            Assert.Equal(MgtProductOptionType.DropDown, option.Type);
            var field = Assert.Single(option.Fields);
            Assert.Equal("XL", field.Title);
            Assert.Equal(MgtPriceType.Percent, field.PriceType);
            Assert.True(field.IsSelect);
            Assert.Equal("http://maker.example/1", Assert.Single(full.Sources).Uri);

            // Saving the same object again must keep its local Id, rename it and not duplicate its
            // child rows, as the lines after it check.
            int id = product.Id;
            product.Subject = "Renamed";
            dal.Save(product);

            Assert.Equal(id, product.Id);
            Assert.Equal("Renamed", Assert.Single(dal.GetSummaryList()).Name);
            full = dal.GetFullInfo(id);
            Assert.Single(full.TierPrice);
            Assert.Single(Assert.Single(full.Options).Fields);
        }

        [Fact]
        public void Product_GetSummaryList_ListsTheSavedProducts()
        {
            var dal = factory.CreateProductDAL(shop);
            dal.Save(NewProduct("SKU-1"));
            dal.Save(NewProduct("SKU-2"));

            var list = dal.GetSummaryList();
            // The summaries come back in save order, SKU-1 then SKU-2.
            Assert.Equal(new[] { "SKU-1", "SKU-2" }, list.Select(p => p.Sku));
            Assert.Equal(19.9, list[0].Price);
            Assert.Equal(5, list[0].Quantity);
            Assert.Equal(new[] { 3, 4 }, list[0].CategoryIds);
            Assert.Equal(MgtProductLocalStatus.New, list[0].LocalStatus);
        }

        [Fact]
        public void Product_UpdateLocalState_SetsTheGivenProductsOnly()
        {
            var dal = factory.CreateProductDAL(shop);
            dal.Save(NewProduct("SKU-1"));
            dal.Save(NewProduct("SKU-2"));

            // Take(1) passes only the first summary, so SKU-2 must keep New.
            dal.UpdateLocalState(dal.GetSummaryList().Take(1).ToArray(), MgtProductLocalStatus.Error);

            Assert.Equal(new[] { MgtProductLocalStatus.Error, MgtProductLocalStatus.New }, dal.GetSummaryList().Select(p => p.LocalStatus));
        }

        [Fact]
        public void Product_UpdateSkuAndUpdateCategory_ChangeThatProduct()
        {
            var dal = factory.CreateProductDAL(shop);
            var product = NewProduct("SKU-1");
            dal.Save(product);

            // Both updates report true when applied; the categories 7 and 8 replace 3 and 4
            // instead of being added to them.
            Assert.True(dal.UpdateSku(product.Id, "SKU-9"));
            Assert.True(dal.UpdateCategory(product.Id, new[] { 7, 8 }));

            var full = dal.GetFullInfo(product.Id);
            Assert.Equal("SKU-9", full.Sku);
            Assert.Equal(new[] { 7, 8 }, full.CategoryIds);
        }

        [Fact]
        public void Product_UpdateOnlineIdBySku_LinksTheOnlineIdAndReturnsTheSummary()
        {
            var dal = factory.CreateProductDAL(shop);
            var product = NewProduct("SKU-1");
            dal.Save(product);
            dal.Save(NewProduct("SKU-2"));

            // Finds the product by SKU, sets online id 100 and LocalStatus Normal, and returns its
            // summary; the other product's ProductId must stay null.
            var summary = dal.UpdateOnlineIdBySku("SKU-1", 100);

            Assert.Equal(product.Id, summary.Id);
            Assert.Equal(100, summary.ProductId);
            Assert.Equal(MgtProductLocalStatus.Normal, summary.LocalStatus);
            Assert.Null(dal.GetSummaryList()[1].ProductId);
        }

        [Fact]
        public void Product_GetProdcutSourceByProductId_ReturnsTheSourcesOfThatOnlineId()
        {
            var dal = factory.CreateProductDAL(shop);
            var linked = FullProduct("SKU-1");
            // The online id is set before saving because the lookup below goes by online id, not
            // by local Id.
            linked.ProductId = 100;
            dal.Save(linked);
            var other = FullProduct("SKU-2");
            other.ProductId = 200;
            // The second product's source is retitled so the assertion can tell the two sources
            // apart.
            other.Sources[0].Title = "Other";
            dal.Save(other);

            Assert.Equal("Maker", Assert.Single(dal.GetProdcutSourceByProductId(100)).Title);
            // An online id with no product gives an empty result, not null.
            Assert.Empty(dal.GetProdcutSourceByProductId(300));
        }

        [Fact]
        public void Product_Remove_DeletesTheProductsWithTheirChildRows()
        {
            var dal = factory.CreateProductDAL(shop);
            dal.Save(FullProduct("SKU-1"));
            dal.Save(NewProduct("SKU-2"));

            dal.Remove(dal.GetSummaryList().Take(1).ToArray());

            Assert.Equal("SKU-2", Assert.Single(dal.GetSummaryList()).Sku);
            // All six child tables must end up empty: SKU-2 never had child rows, so every row
            // that SKU-1 owned was removed.
            foreach (var table in new[] { "MgtProductTierPrice", "MgtProductGroupPrice", "MgtProductAttributeMedia", "MgtProductOption", "MgtProductOptionField", "MgtProductSource" })
                Assert.Equal(0, Count(table));
        }

        #endregion

        #region Rules

        [Fact]
        public void ProductCalls_RejectEmptyArraysAndEmptySkuOrId()
        {
            var dal = factory.CreateProductDAL(shop);
            dal.Save(NewProduct("SKU-1"));

            // Empty arrays, a blank SKU and an online id of 0 are each rejected with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => dal.UpdateLocalState(new MgtSimpleProduct[0], MgtProductLocalStatus.Normal));
            Assert.Throws<ArgumentNullException>(() => dal.Remove(new MgtSimpleProduct[0]));
            Assert.Throws<ArgumentNullException>(() => dal.UpdateOnlineIdBySku(" ", 5));
            Assert.Throws<ArgumentNullException>(() => dal.UpdateOnlineIdBySku("SKU-1", 0));
            // None of the rejected calls may have linked the saved product.
            Assert.Null(Assert.Single(dal.GetSummaryList()).ProductId);
        }

        [Fact]
        public void EmptyDatabase_GivesNullAnswers()
        {
            // On an empty database each reader gives null: no tree, no website list (not an empty
            // one) and no product for an unknown id.
            Assert.Null(factory.CreateCategoryDAL(shop).GetTree());
            Assert.Null(factory.CreateWebsiteDAL(shop).GetList());
            Assert.Null(factory.CreateProductDAL(shop).GetFullInfo(42));
        }

        #endregion
    }
}
