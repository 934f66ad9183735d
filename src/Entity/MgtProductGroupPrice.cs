/*
 * One customer group's price for a product; Price may be null.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtProductGroupPrice
    {
        public double? Price { get; set; }
        public MgtProductCustomerGroup CustomerGroup { get; set; }
    }
}
