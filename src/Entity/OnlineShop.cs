namespace JSON.GTA.Entity
{
    /// <summary>
    /// One online shop; the DALs open its local product database on every call.
    /// </summary>
    public class OnlineShop
    {
        public string ProductConnectionString { get; set; }
    }
}
