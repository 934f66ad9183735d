namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// A custom option of a product.
    /// </summary>
    public class MgtProductOption
    {
        /// <summary>
        /// Local SeqId of the option row.
        /// </summary>
        public int Id { get; set; }
        public int? OptionId { get; set; }
        public string Title { get; set; }
        public MgtProductOptionType Type { get; set; }
        public bool IsRequire { get; set; }
        public MgtProductOptionField[] Fields { get; set; }

        /// <summary>
        /// True for the kinds of option whose fields are values to pick from.
        /// </summary>
        public bool IsSelect
        {
            get
            {
                return Type == MgtProductOptionType.DropDown || Type == MgtProductOptionType.Radio
                    || Type == MgtProductOptionType.Checkbox || Type == MgtProductOptionType.Multiple;
            }
        }
    }
}
