namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// A field of a custom option: one value to pick for a select option, else the option's input.
    /// </summary>
    public class MgtProductOptionField
    {
        public MgtProductOptionField(bool isSelect)
        {
            IsSelect = isSelect;
        }

        public bool IsSelect { get; private set; }
        public int? ValueId { get; set; }
        public string Title { get; set; }
        public double Price { get; set; }
        public MgtPriceType PriceType { get; set; }
        public string Sku { get; set; }
        public int? MaxCharacters { get; set; }
        public int? SortOrder { get; set; }
        public string FileExtension { get; set; }
        public int? ImageSizeX { get; set; }
        public int? ImageSizeY { get; set; }
    }
}
