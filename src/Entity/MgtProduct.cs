/*
 * Holds the full local record of one product as the product DAL's Save takes it and GetFullInfo
 * returns it. Besides scalar fields it carries arrays of related rows (tier and group prices,
 * images, options, sources) and id lists for websites, categories and linked products. Id is the
 * local key and ProductId the online one, so the two are set at different times.
 */
namespace JSON.GTA.Magento.Entity
{
    using System;

    public class MgtProduct
    {
        /// <summary>
        /// Local SeqId; 0 until the product is first saved.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Online product id; null until the product is linked to the shop.
        /// </summary>
        public int? ProductId { get; set; }
        public string Sku { get; set; }
        /// <summary>
        /// The product's name, stored in the column Name.
        /// </summary>
        public string Subject { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Left unset, ProductType is Simple, the enum's first member with value 0.
        /// </summary>
        public MgtProductType ProductType { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public double? Weight { get; set; }
        public MgtProductStatus Status { get; set; }
        public string UriKey { get; set; }
        public MgtProductVisibility Visibility { get; set; }
        public double? Price { get; set; }
        public double? SpecialPrice { get; set; }
        public DateTime? SpecialFromDate { get; set; }
        public DateTime? SpecialToDate { get; set; }
        public MgtProductTaxClass TaxClassId { get; set; }
        public string MetaTitle { get; set; }
        public string MetaKeyword { get; set; }
        public string MetaDescription { get; set; }
        public int? Quantity { get; set; }
        public MgtProductStock Stock { get; set; }
        /// <summary>
        /// These id lists can come back null when none were stored; the tests read UpSells as null
        /// after a save that set none.
        /// </summary>
        public int[] WebsiteIds { get; set; }
        public int[] CategoryIds { get; set; }
        public int[] Relateds { get; set; }
        public int[] UpSells { get; set; }
        public int[] CrossSells { get; set; }
        /// <summary>
        /// A newly built product carries New in the tests, and UpdateOnlineIdBySku moves it to
        /// Normal.
        /// </summary>
        public MgtProductLocalStatus LocalStatus { get; set; }
        public string ErrorMessage { get; set; }
        public MgtProductTierPrice[] TierPrice { get; set; }
        public MgtProductGroupPrice[] GroupPrice { get; set; }
        public MgtProductAttributeMedia[] Images { get; set; }
        public MgtProductOption[] Options { get; set; }
        public MgtProductSource[] Sources { get; set; }
    }
}
