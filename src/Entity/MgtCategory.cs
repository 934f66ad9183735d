namespace JSON.GTA.Magento.Entity
{
    public class MgtCategory
    {
        public int CategoryId { get; set; }
        public MgtCategory Parent { get; set; }
        public MgtCategory[] Children { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int Postion { get; set; }
        public int Level { get; set; }
    }
}
