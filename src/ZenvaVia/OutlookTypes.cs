/*
 * An Outlook recipient added to an item (Item.RecipientsAdd), the Outlook meeting states that
 * Item.MeetingStatus passes on and the item types that Folder.Add creates. The recipient holds its late-bound COM object and releases it on
 * Dispose, as Folder and Item do.
 */
namespace ZenvaVia
{
    public class Recipient : System.IDisposable
    {
        private object internalObject = null;

        public Recipient(object _internalObject)
        {
            internalObject = _internalObject;
        }

        public void Dispose()
        {
            if (internalObject != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
            }
        }
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3
    }

    public enum OlMeetingStatus
    {
        olNonMeeting = 0,
        olMeeting = 1,
        olMeetingReceived = 3,
        olMeetingCanceled = 5,
        olMeetingReceivedAndCanceled = 7
    }
}

namespace ZenvaVia
{
    public partial class Contact365
    {
        /// <summary>
        /// Hook run by the constructor, for a part of the class that has something to set up.
        /// </summary>
        partial void OnCreate();
    }
}
