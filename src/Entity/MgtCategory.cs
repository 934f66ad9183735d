/*
 * A category tree node: the Children setter points each child's Parent back at this node, so a
 * tree built in one initializer is linked both ways.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtCategory
    {
        public int CategoryId { get; set; }
        public MgtCategory Parent { get; set; }
        /// <summary>
        /// Backing field for Children; it may be null, which readers treat as a node with no
        /// children.
        /// </summary>
        private MgtCategory[] children;

        /// <summary>
        /// Setting the children links each child's Parent to this node.
        /// </summary>
        public MgtCategory[] Children
        {
            get { return children; }
            set
            {
                children = value;
                if (value != null)
                {
                    foreach (var child in value)
                        child.Parent = this;
                }
            }
        }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int Postion { get; set; }
        public int Level { get; set; }
    }
}
