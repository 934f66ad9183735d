/*
 * A type with no members; it holds no data.
 */
namespace JSON.GTA.Magento.Entity
{
    public class MgtProductAttributeSet
    {
    }
}
