/*
 * A website with the stores saved and read back along with it.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtWebsite
    {
        public int WebsiteId { get; set; }
        public string Name { get; set; }
        public MgtStore[] Stores { get; set; }
    }
}
