
/*
 * Adds a module and an IdSig value, which the base copy passes to same-named button properties.
 */
namespace CalvoRia.Classes
{

    public class EditSigDescriptor : EditBaseDescriptor
    {

        public EditSigDescriptor(Page page) : base(page)
        {
        }
        public EditSigDescriptor(Page page, ActivityIndicator activityIndicator) : base(page, activityIndicator)
        {
        }

        public Enums.SigEnum Module { get; set; }

        public string IdSig { get; set; }

    }
}
