/*
 * A customer group's price at a given quantity; both may be null.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtProductTierPrice
    {
        public int? Quantity { get; set; }
        public double? Price { get; set; }
        public MgtProductCustomerGroup CustomerGroup { get; set; }
    }
}
