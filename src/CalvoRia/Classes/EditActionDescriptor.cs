
/*
 * Describes an edit of an action: the descriptor adds ActionId, ActionModule, ActionIdSig and
 * ActionTempl to the shared edit settings. EditActionRet carries only ActionId, ActionModule and
 * ActionIdSig, with no page and no behaviour.
 */
namespace CalvoRia.Classes
{

    public class EditActionDescriptor : EditBaseDescriptor
    {
        public EditActionDescriptor(Page page) : base(page)
        {
        }
        public EditActionDescriptor(Page page, ActivityIndicator activityIndicator) : base(page, activityIndicator)
        {
        }

        public string ActionId { get; set; }
        public Enums.SigEnum ActionModule { get; set; }
        public string ActionIdSig { get; set; }
        public string ActionTempl { get; set; }
    }
    public class EditActionRet
    {
        public EditActionRet()
        {
        }
        public string ActionId { get; set; }
        public Enums.SigEnum ActionModule { get; set; }
        public string ActionIdSig { get; set; }
    }
}
