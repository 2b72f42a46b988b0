
/*
 * Adds an inventory identifier, piece number and type code, which the base copy passes to
 * same-named button properties.
 */
namespace CalvoRia.Classes
{

    public class EditInventoryDescriptor : EditBaseDescriptor
    {
        public EditInventoryDescriptor(Page page) : base(page)
        {
        }
        public EditInventoryDescriptor(Page page, ActivityIndicator activityIndicator) : base(page, activityIndicator)
        {
        }

        public string InventoryId { get; set; }

        public long InventoryPiece { get; set; }

        public int InventoryType { get; set; }

    }
}
