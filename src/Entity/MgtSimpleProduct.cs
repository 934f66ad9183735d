/*
 * A summary of one product whose properties can only be set by the constructor, which copies each
 * argument into the property of the same meaning. The name arrives as name and is exposed as Name,
 * while MgtProduct calls the same value Subject. Quantity is a plain int here, whereas
 * MgtProduct's is nullable.
 */
namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// The summary of a product as the product list shows it.
    /// </summary>
    public class MgtSimpleProduct
    {
        public MgtSimpleProduct(int id, int? productId, string sku, string name, string image, double? weight,
            MgtProductStatus status, MgtProductVisibility visibility, double? price, int quantity, MgtProductStock stock,
            int[] categoryIds, MgtProductLocalStatus localStatus, string errorMessage)
        {
            Id = id;
            ProductId = productId;
            Sku = sku;
            Name = name;
            Image = image;
            Weight = weight;
            Status = status;
            Visibility = visibility;
            Price = price;
            Quantity = quantity;
            Stock = stock;
            CategoryIds = categoryIds;
            LocalStatus = localStatus;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Id is the local key; ProductId stays null until UpdateOnlineIdBySku links the online id,
        /// as the tests check.
        /// </summary>
        public int Id { get; private set; }
        public int? ProductId { get; private set; }
        public string Sku { get; private set; }
        public string Name { get; private set; }
        public string Image { get; private set; }
        public double? Weight { get; private set; }
        public MgtProductStatus Status { get; private set; }
        public MgtProductVisibility Visibility { get; private set; }
        public double? Price { get; private set; }
        public int Quantity { get; private set; }
        public MgtProductStock Stock { get; private set; }
        public int[] CategoryIds { get; private set; }
        public MgtProductLocalStatus LocalStatus { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
