namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// One image of a product.
    /// </summary>
    public class MgtProductAttributeMedia
    {
        public string File { get; set; }
        public string Uri { get; set; }
        public string Title { get; set; }
        public bool IsExclude { get; set; }
        public bool IsRemove { get; set; }
        /// <summary>
        /// The image roles, such as image, small_image and thumbnail.
        /// </summary>
        public string[] Types { get; set; }
    }
}
