
/*
 * Adds a transfer identifier, piece number and type code, which the base copy passes to same-named
 * button properties.
 */
namespace CalvoRia.Classes
{

    public class EditTransferDescriptor : EditBaseDescriptor
    {
        public EditTransferDescriptor(Page page) : base(page)
        {
        }
        public EditTransferDescriptor(Page page, ActivityIndicator activityIndicator) : base(page, activityIndicator)
        {
        }

        public string TransferId { get; set; }

        public long TransferPiece { get; set; }

        public int TransferType { get; set; }

    }
}
