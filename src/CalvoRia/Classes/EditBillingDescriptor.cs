
/*
 * Adds billing identification to the shared edit settings: identifier, journal, piece number, type
 * code, a TypeVA value, a prompt flag and a target sequence. The base copy passes each of these to
 * a same-named button property.
 */
namespace CalvoRia.Classes
{

    public class EditBillingDescriptor : EditBaseDescriptor
    {
        public EditBillingDescriptor(Page page) : base(page)
        {
        }
        public EditBillingDescriptor(Page page, ActivityIndicator activityIndicator) : base(page, activityIndicator)
        {
        }
        public Enums.TypeVAEnum BillingTypeVA { get; set; }

        public string BillingId { get; set; }

        public string BillingJournal { get; set; }

        public long BillingPiece { get; set; }

        public int BillingType { get; set; }

        public bool AskUser { get; set; }

        public string BillingTargetSequence { get; set; }

    }
}
