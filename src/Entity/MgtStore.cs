/*
 * One store of a website: its code, group id, name, sort order and active flag.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtStore
    {
        public int StoreId { get; set; }
        public string Code { get; set; }
        public int GroupId { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
