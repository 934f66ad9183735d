namespace JSON.GTA.Magento.Entity
{
    public enum MgtProductType
    {
        Simple,
        Grouped,
        Configurable,
        Virtual,
        Bundle,
        Downloadable
    }

    public enum MgtProductStatus
    {
        Enabled = 1,
        Disabled = 2
    }

    public enum MgtProductVisibility
    {
        NotVisibleIndividually = 1,
        Catalog = 2,
        Search = 3,
        CatalogSearch = 4
    }

    public enum MgtProductTaxClass
    {
        None = 0,
        TaxableGoods = 2,
        Shipping = 4
    }

    public enum MgtProductStock
    {
        OutOfStock = 0,
        InStock = 1
    }

    /// <summary>
    /// How the local copy of a product stands against the shop. Normal is not 0: a constant 0
    /// passed as a SQLiteParameter's value would bind as a DbType instead.
    /// </summary>
    public enum MgtProductLocalStatus
    {
        New,
        Normal,
        Modified,
        Error
    }

    public enum MgtProductCustomerGroup
    {
        NotLoggedIn = 0,
        General = 1,
        Wholesale = 2,
        Retailer = 3
    }

    public enum MgtProductOptionType
    {
        Field,
        Area,
        File,
        DropDown,
        Radio,
        Checkbox,
        Multiple,
        Date,
        DateTime,
        Time
    }

    public enum MgtPriceType
    {
        Fixed,
        Percent
    }
}
