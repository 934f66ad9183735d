namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// Where a product was taken from.
    /// </summary>
    public class MgtProductSource
    {
        public string Title { get; set; }
        public string Uri { get; set; }
        public string Remark { get; set; }
    }
}
