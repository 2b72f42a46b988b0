/*
 * Wraps the mail client's automation objects in disposable classes that reach every member by late
 * binding, calling Type.InvokeMember with the member's name as a string. OutlookApplication starts
 * the client and lazily hands out one NameSpace. NameSpace opens, picks or lists Folder objects
 * and fetches Item objects by entry ID, while Folder and Item create items, contacts, links and
 * recipients. Each wrapper keeps a list of the child wrappers it tracks, and its Dispose releases
 * those children before its own handle, so disposing the OutlookApplication walks down the tracked
 * tree. Methods catch failures, clear their handle and report the message through Api.Stop in the
 * language held in OutlookApplication.Langue, while property accessors let exceptions pass to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ZenvaVia
{
    /// <summary>
    /// Holds one folder handle and reaches its Items collection for creating and finding items; the
    /// read-only properties return null or -1 once the handle is gone, without calling out.
    /// </summary>
    public class Folder : IDisposable
    {
        // Internal object to work with binding and releasing

        private object internalObject = null;
        /// <summary>
        /// Wrappers created by Add, released before the folder's own handle. Contacts from
        /// AddContact and FindContact and folders from Parent are not listed here, so their release
        /// is up to whoever receives them.
        /// </summary>
        private List<IDisposable> childrenToDispose = new List<IDisposable>();

        // Constructor
        public Folder(object _internalObject)
        {
            // Any object is accepted as given, and it becomes the handle that Dispose releases; a
            // wrong kind of object only shows when a member is called by name.
            internalObject = _internalObject;
        }

        // Frees the reference
        public void Dispose()
        {
            // Children are released first so no item wrapper outlives the folder it came from. The
            // list is not cleared, so a second Dispose calls each child again, and an Item child
            // then finds its handle already null and does nothing.
            foreach (IDisposable obj in childrenToDispose)
            {
                // Each child is guarded on its own, so one failing release does not stop the
                // others or the folder's own release.
                try
                {
                    obj.Dispose();
                }
                catch
                {
                    // empty
                }
            }

            if (internalObject != null)
            {
                // ReleaseComObject lowers the runtime wrapper's reference count on the COM object;
                // clearing the field afterwards makes the getters return their empty values and
                // makes Dispose safe to repeat.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
            }
        }


        // Create a new item in the folder

        public Item Add()
        {
            try
            {
                // InvokeMember on a COM object dispatches by name at run time, so a misspelled
                // member name shows only as an exception caught below.
                object _items = internalObject.GetType().InvokeMember("Items", BindingFlags.GetProperty, null, internalObject, null);
                // With no argument, Items.Add leaves the item type to the folder, whereas
                // AddContact passes a type explicitly.
                object _itemObject = _items.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, _items, null);
                if (_itemObject == null)
                    return (null);

                Item item = new Item(_itemObject);
                // Tracked so disposing the folder also releases the new item.
                childrenToDispose.Add(item);

                return (item);
            }
            catch (Exception e)
            {
                // After any failure the handle is cleared. Later property reads on this folder
                // then return null or -1, and a later method call throws a null reference that
                // lands in the same catch.
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                // Exceptions thrown inside a COM member reach InvokeMember's caller wrapped in
                // TargetInvocationException, so the inner message with the client's own text is
                // appended after the method label. For French, the report starts with "Liaison
                // avec Outlook : Folder.Add." and the two messages follow on separate lines.
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ")+"Folder.Add.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                // Failure is reported rather than thrown, so callers must check the result for
                // null.
                return (null);
            }
        }

        public Contact AddContact()
        {
            try
            {
                object _items = internalObject.GetType().InvokeMember("Items", BindingFlags.GetProperty, null, internalObject, null);
                // The item type is cast to int because the late-bound call passes enum arguments
                // as plain integers.
                object _itemObject = _items.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, _items, new object[] { (int)OlItemType.olContactItem });
                if (_itemObject == null)
                    return (null);

                // Returned untracked, so the caller disposes it or hands it to Item.LinksAdd,
                // which takes over its release.
                return (new Contact(_itemObject));
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Folder.AddContact.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                return (null);
            }
        }

        public Contact FindContact(string searchString)
        {
            try
            {
                object _items = internalObject.GetType().InvokeMember("Items", BindingFlags.GetProperty, null, internalObject, null);
                // Items.Find takes a filter string in the client's filter syntax and returns the
                // first matching item. No match gives null, which returns null below without an
                // error report.
                object _itemObject = _items.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, _items, new object[] { searchString });
                if (_itemObject == null)
                    return (null);

                // The match is wrapped as a Contact whatever its kind; only the search string
                // decides which item comes back.
                return (new Contact(_itemObject));
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Folder.FindContact.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                return (null);
            }
        }


        // Attributs

        // The name of the folder.

        public string Name
        {
            get
            {
                // The null guard only covers a disposed or failed wrapper. A failing call below is
                // not caught and reaches the caller as an exception.
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, internalObject, null);
                // ToString turns the returned variant into the string the caller receives.
                return (ret.ToString());
            }
        }

        // A unique, read only string that's used to access a folder.

        public string EntryID
        {
            get
            {
                if (internalObject == null)
                    return (null);

                // The value can later be passed to NameSpace.GetFolderFromId to reopen this
                // folder.
                object ret = internalObject.GetType().InvokeMember("EntryID", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }
        // A unique, read only string that's used to access the store in which the folder resides.

        public string StoreID
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("StoreID", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }

        // The type of Outlook item contained in a folder.

        public string DefaultMessageClass
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("DefaultMessageClass", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }

        // The text description of the folder in the Properties dialog box.

        public string Description
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Description", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }

        // The folder's fully qualified path relative to the root folder of its store.

        public string FolderPath
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("FolderPath", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }

        // The default Outlook item type for a folder.

        public int DefaultItemType
        {
            get
            {
                if (internalObject == null)
                    return (-1);

                object ret = internalObject.GetType().InvokeMember("DefaultItemType", BindingFlags.GetProperty, null, internalObject, null);
                // Convert.ToInt32 accepts whatever numeric variant type the call returns.
                return ((int)Convert.ToInt32(ret));
            }
        }

        // The folder's container folder.

        public Folder Parent
        {
            get
            {
                if (internalObject == null)
                    return (null);

                // Each read builds a new, untracked Folder wrapper, which the caller must dispose.
                object ret = internalObject.GetType().InvokeMember("Parent", BindingFlags.GetProperty, null, internalObject, null);
                if (ret == null)
                    return (null);

                return (new Folder(ret));
            }
        }
    }

    /// <summary>
    /// Wraps one item of any kind, such as a mail, an appointment or a task. The client decides
    /// which members exist, so reading or writing a property that the item's kind lacks fails at
    /// run time.
    /// </summary>
    public class Item : IDisposable
    {
        // Internal object to work with binding and releasing

        private object internalObject = null;
        /// <summary>
        /// Holds recipients added through RecipientsAdd and contacts passed to LinksAdd; all are
        /// released before the item's own handle.
        /// </summary>
        private List<IDisposable> childrenToDispose = new List<IDisposable>();

        // Constructor
        public Item(object _internalObject)
        {
            internalObject = _internalObject;
        }

        // Frees the reference
        public void Dispose()
        {
            // Same order as in Folder.Dispose: tracked children first, each guarded on its own,
            // then the item's own handle.
            foreach (IDisposable obj in childrenToDispose)
            {
                try
                {
                    obj.Dispose();
                }
                catch
                {
                    // empty
                }
            }

            if (internalObject != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
            }
        }


        // Displays an Inspector for this item.

        public void Display()
        {
            try
            {
                // A cleared handle turns Display into a silent no-op instead of an error report.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Display", BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.Display.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Creates an Outlook Link object to a Contact.

        public void LinksAdd(Contact contact)
        {
            try
            {
                // There is no null guard here. On a cleared handle the call throws a null
                // reference, which is caught and reported like a client error.
                object _links = internalObject.GetType().InvokeMember("Links", BindingFlags.GetProperty, null, internalObject, null);
                // The contact's underlying handle, not the wrapper, is passed to Links.Add as the
                // link target; a null contact ends in the catch below.
                _links.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, _links, new object[] { contact.internalObject});
                // Ownership of the contact moves to this item only after the link succeeded; on
                // failure the caller still owns it.
                childrenToDispose.Add(contact);
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.LinkAdd.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Saves the item.

        public void Save()
        {
            try
            {
                // Save, Send and Delete share one pattern: skip on a cleared handle, otherwise
                // call the member by name and report any failure.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.Save.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Sends the e-mail message.

        public void Send()
        {
            try
            {
                // Addresses are set beforehand through To, Cc, Bcc or RecipientsAdd, and
                // RecipientsResolveAll can check them before sending.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Send", BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.Send.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Deletes the item.
        
        public void Delete()
        {
            try
            {
                // The wrapper keeps its handle after a successful delete, so it must still be
                // disposed.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.Delete.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Attributs

        // A semicolon-delimited list of display names for the To recipients for this mail message.

        public string To
        {
            get
            {
                if (internalObject == null)
                    return (null);

                // Several recipients travel in the one string, separated by semicolons, in both
                // directions.
                object ret = internalObject.GetType().InvokeMember("To", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                // Setters do nothing once the handle is cleared, and a failing write is not
                // caught, so it reaches the caller as an exception.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("To", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // A semicolon-delimited list of display names for the Cc recipients for this mail message.

        public string Cc
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Cc", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Cc", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // A semicolon-delimited list of display names for the Bcc recipients for this mail message.

        public string Bcc
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Bcc", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Bcc", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The subject of the item.

        public string Subject
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Subject", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

         // The HTML body text of the item.

        public string HtmlBody
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("HtmlBody", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("HtmlBody", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The body text of the item.

        public string Body
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Body", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Body", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The billing information associated with the item.

        public string BillingInformation
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("BillingInformation", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("BillingInformation", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The format of the body text of the item.

        public int BodyFormat
        {
            get
            {
                // 0 is returned when the handle is gone. The format is read and written as a plain
                // integer.
                if (internalObject == null)
                    return (0);

                object ret = internalObject.GetType().InvokeMember("BodyFormat", BindingFlags.GetProperty, null, internalObject, null);
                return ((int)Convert.ToInt32(ret));
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("BodyFormat", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The collection of attachments to the Outlook item.

        public object Attachments
        {
            get
            {
                if (internalObject == null)
                    return (null);

                // The raw Attachments collection is returned untracked, so the caller works with
                // it by late binding and releases it.
                object ret = internalObject.GetType().InvokeMember("Attachments", BindingFlags.GetProperty, null, internalObject, null);
                return (ret);
            }
        }

        // The unique identifier of the item.

        public string EntryId
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("EntryId", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
        }

        // Represents the start date and time of a calendar appointment, a task request, or a calendar meeting request.

        public DateTime Start
        {
            get
            {
                // 1900-01-01 stands for a missing handle on all three date properties, so callers
                // compare against that value rather than against DateTime.MinValue.
                if (internalObject == null)
                    return (new DateTime(1900, 1, 1));

                object ret = internalObject.GetType().InvokeMember("Start", BindingFlags.GetProperty, null, internalObject, null);
                // Convert.ToDateTime turns the returned date variant into a DateTime; the setter
                // passes the DateTime back unchanged.
                return (Convert.ToDateTime(ret));
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Start", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The end time for an appointment, a meeting, or a task.

        public DateTime End
        {
            get
            {
                if (internalObject == null)
                    return (new DateTime(1900, 1, 1));

                object ret = internalObject.GetType().InvokeMember("End", BindingFlags.GetProperty, null, internalObject, null);
                return (Convert.ToDateTime(ret));
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("End", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The due date and time for a task.

        public DateTime DueDate
        {
            get
            {
                if (internalObject == null)
                    return (new DateTime(1900, 1, 1));

                object ret = internalObject.GetType().InvokeMember("DueDate", BindingFlags.GetProperty, null, internalObject, null);
                return (Convert.ToDateTime(ret));
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("DueDate", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }
        
         // The location for the appointment or meeting.

        public string Location
        {
            get
            {
                if (internalObject == null)
                    return (null);

                object ret = internalObject.GetType().InvokeMember("Location", BindingFlags.GetProperty, null, internalObject, null);
                return (ret.ToString());
            }
            set
            {
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("Location", BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        // The meeting status of a meeting request.

        private OlMeetingStatus meetingStatus;
        /// <summary>
        /// The getter returns the value last set through this wrapper, not the item's current
        /// state. Until the first set it is default(OlMeetingStatus).
        /// </summary>
        public OlMeetingStatus MeetingStatus
        {
            get
            {
                return meetingStatus;
            }
            set
            {
                // The value is cast to int for the late-bound call, and it is cached even when the
                // handle is gone, so the getter still reports it.
                if (internalObject != null)
                    internalObject.GetType().InvokeMember("MeetingStatus", BindingFlags.SetProperty, null, internalObject, new object[] { (int)value });
                meetingStatus = value;
            }
        }

        // Adds the recipient of the e-mail message to the Recipients collection.

        public Recipient RecipientsAdd(string name)
        {
            try
            {
                // There is no null guard here. A cleared handle throws a null reference that lands
                // in the catch below.
                object _recipients = internalObject.GetType().InvokeMember("Recipients", BindingFlags.GetProperty, null, internalObject, null);
                // Recipients.Add takes a display name or an address string and returns the new
                // recipient, which stays unresolved until resolution runs, for example through
                // RecipientsResolveAll.
                object recipient= _recipients.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, _recipients, new object[] { name});
                Recipient rec = new Recipient(recipient);
                // Tracked so the recipient is released together with the item.
                childrenToDispose.Add(rec);
                return rec;
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.RecipientsAdd.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                return null;
            }
        }

        // Attempts to resolve all unresolved Recipient objects.

        public bool RecipientsResolveAll()
        {
            try
            {
                object _recipients = internalObject.GetType().InvokeMember("Recipients", BindingFlags.GetProperty, null, internalObject, null);
                // ResolveAll reports true only when every recipient resolved. A failed call also
                // returns false, so false alone does not tell an error from an unresolved name.
                return Convert.ToBoolean(_recipients.GetType().InvokeMember("ResolveAll", BindingFlags.InvokeMethod, null, _recipients, null));
            }
            catch (Exception e)
            {
                if (internalObject != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Item.RecipientsResolveAll.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                return false;
            }
        }
    }
    /// <summary>
    /// Wraps the MAPI namespace: it opens default folders, looks up folders and items by entry ID,
    /// shows the folder picker and lists every folder. OutlookApplication creates it once and keeps
    /// it.
    /// </summary>
    public class NameSpace : IDisposable
    {
        // Internal object to work with binding and releasing

        private object internalObject = null;
        /// <summary>
        /// Holds the folders from GetFolderFromId, PickFolder and Folders and the items from both
        /// GetItemFromId methods; the result of GetDefaultFolder is not listed.
        /// </summary>
        private List<IDisposable> childrenToDispose = new List<IDisposable>();

        // Constructor
        public NameSpace(object internalOutlookApplication)
        {
            MercatorController.General.TestDll(0);

            try
            {
                // The argument "MAPI" selects the namespace that the client offers through
                // GetNamespace.
                internalObject = internalOutlookApplication.GetType().InvokeMember("GetNamespace", BindingFlags.GetProperty, null, internalOutlookApplication, new object[] { "MAPI" });
            }
            catch (Exception e)
            {
                // On failure the handle stays null, so every lookup below returns null without
                // calling out.
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "GetNamespace(\"MAPI\").\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Frees the reference
        public void Dispose()
        {
            foreach (IDisposable obj in childrenToDispose)
            {
                try
                {
                    obj.Dispose();
                }
                catch
                {
                    // empty
                }
            }

            if (internalObject != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
            }
        }


        // Returns a Folder object representing the default folder of the specified type for the current profile.

        public Folder GetDefaultFolder(DefaultFoldersEnum defaultFolder)
        {
            if (internalObject == null)
                return (null);

            object ret = null;
            try
            {
                // The enum is passed as int, and the client decides which folder each value opens.
                ret = internalObject.GetType().InvokeMember("GetDefaultFolder", BindingFlags.InvokeMethod, null, internalObject, new object[] { (int) defaultFolder});
            }
            catch(Exception e)
            {
                ret = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "GetDefaultFolder.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
            if (ret == null)
                return (null);

            // Returned untracked, so the caller disposes the default folder itself.
            return (new Folder(ret));
        }
         
        //  Returns the folder that has the specified entry identifier.

        public Folder GetFolderFromId(string entryId)
        {
            if (internalObject == null)
                return (null);

            object ret = null;
            try
            {
                // An unknown or malformed entry ID makes the client throw. The error is reported
                // and turns into a null result.
                ret = internalObject.GetType().InvokeMember("GetFolderFromId", BindingFlags.InvokeMethod, null, internalObject, new object[] { entryId });
            }
            catch (Exception e)
            {
                ret = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "GetFolderFromId.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
            if (ret == null)
                return (null);

            Folder folder = new Folder(ret);
            childrenToDispose.Add(folder);

            return (folder);
        }

        // Displays a dialog box that allows the user to select a folder.

        public Folder PickFolder()
        {
            if (internalObject == null)
                return (null);

            object ret = null;
            try
            {
                // PickFolder shows a modal dialog and blocks until the user closes it. Cancelling
                // gives null, which returns null without an error report.
                ret = internalObject.GetType().InvokeMember("PickFolder", BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                ret = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "PickFolder.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
            if (ret == null)
                return (null);

            Folder folder = new Folder(ret);
            childrenToDispose.Add(folder);

            return (folder);
        }

        //   Returns the Outlook item with the specified store address (identifier).

        public Item GetItemFromId(string entryId)
        {
            if (internalObject == null)
                return (null);

            object ret = null;
            try
            {
                ret = internalObject.GetType().InvokeMember("GetItemFromId", BindingFlags.InvokeMethod, null, internalObject, new object[] { entryId });
            }
            catch (Exception e)
            {
                ret = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "GetItemFromId.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
            if (ret == null)
                return (null);

            Item item = new Item(ret);
            childrenToDispose.Add(item);

            return (item);
        }

        //  Returns the Outlook item with the specified store address (identifier) on the specified folder.

        public Item GetItemFromIdWithFolder(string entryId, string folderId)
        {
            if (internalObject == null)
                return (null);

            object ret = null;
            try
            {
                // The second ID is passed through unchanged to narrow the lookup. The error label
                // is the same as for GetItemFromId, so reports do not tell the two methods apart.
                ret = internalObject.GetType().InvokeMember("GetItemFromId", BindingFlags.InvokeMethod, null, internalObject, new object[] { entryId, folderId });
            }
            catch (Exception e)
            {
                ret = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "GetItemFromId.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
            if (ret == null)
                return (null);

            Item item = new Item(ret);
            childrenToDispose.Add(item);

            return (item);
        }

        // Retrieves the top-level Folders collection for a specified profile.

        public List<Folder> Folders
        {
            // Every read walks the whole tree again and builds new wrappers, all of them tracked.
            // Repeated reads therefore add more wrappers, which are held until the namespace is
            // disposed.
            get
            {
                if (internalObject == null)
                    return (null);

                List<Folder> listRet = new List<Folder>();

                object folders = internalObject.GetType().InvokeMember("Folders", BindingFlags.GetProperty, null, internalObject, null);
                // The top-level collection is walked with GetFirst and then GetNext, which keep a
                // cursor on this collection object; a null result ends the walk.
                object folder = folders.GetType().InvokeMember("GetFirst", BindingFlags.InvokeMethod, null, folders, null);
                if (folder != null)
                {
                    listRet.Add(new Folder(folder));
                    // Subfolders are added right after their parent, giving depth-first order. For
                    // example, top-level folders A and B, with A holding Inbox (which holds X) and
                    // Sent, give the order A, Inbox, X, Sent, B.
                    addSubFolders(folder, listRet);
                    while (true)
                    {
                        object folderNext = folders.GetType().InvokeMember("GetNext", BindingFlags.InvokeMethod, null, folders, null);
                        if (folderNext == null)
                        {
                            break;
                        }
                        listRet.Add(new Folder(folderNext));
                        addSubFolders(folderNext, listRet);
                    }
                }
                // All collected folders are tracked at once, after the walk has completed.
                childrenToDispose.AddRange(listRet);

                return (listRet);
            }
        }

        // Add the subfolders

        private void addSubFolders(object ox_folder, List<Folder> ret)
        {
            // Each level fetches its own Folders collection, so the recursive calls do not move
            // the GetNext cursor of the caller's level.
            object folders = ox_folder.GetType().InvokeMember("Folders", BindingFlags.GetProperty, null, ox_folder, null);
            object folder = folders.GetType().InvokeMember("GetFirst", BindingFlags.InvokeMethod, null, folders, null);
            // An empty collection returns null from GetFirst, which ends this branch.
            if (folder == null)
                return;

            ret.Add(new Folder(folder));
            addSubFolders(folder, ret);
            while (true)
            {
                object ox_folderNext = folders.GetType().InvokeMember("GetNext", BindingFlags.InvokeMethod, null, folders, null);
                if (ox_folderNext == null)
                    return;

                ret.Add(new Folder(ox_folderNext));
                addSubFolders(ox_folderNext, ret);
            }
        }
    }
    /// <summary>
    /// Starts the client and is the root of the wrapper tree; disposing it releases the namespace
    /// and everything the namespace tracks, then the application handle.
    /// </summary>
    public class OutlookApplication : IDisposable
    {
        /// <summary>
        /// Static and shared by every wrapper for its error texts. Each new OutlookApplication
        /// overwrites it, so with two instances the last one constructed decides the language.
        /// </summary>
        internal static MercatorApi.ApiLangues Langue;

        // Internal object to work with binding and releasing

        private object internalObject = null;

        // Constructor
        public OutlookApplication(MercatorApi.ApiLangues langue)
        {
            MercatorController.General.TestDll(0);

            Langue = langue;

            try
            {
                // GetTypeFromProgID returns null when the ProgID is not registered, and
                // CreateInstance then throws. A machine without the client therefore reaches the
                // catch like any other start failure.
                internalObject = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
            }
            catch (Exception e)
            {
                // With a null handle the NameSpace property returns null, which is where callers
                // detect a failed start.
                internalObject = null;
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Outlook.Application.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        // Frees the reference
        public void Dispose()
        {
            // The namespace goes first because its folders and items come from the application.
            // Each level releases its children before itself.
            if (_nameSpace != null)
            {
                _nameSpace.Dispose();
                _nameSpace = null;
            }

            if (internalObject != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                internalObject = null;
            }
        }

        // Retrieves the namespace object.

        private NameSpace _nameSpace = null;
        public NameSpace NameSpace
        {
            get
            {
                if (internalObject == null)
                    return (null);
                // Cached so all callers share one namespace and its tracked children. A namespace
                // that failed to open is cached too, and its null handle makes its lookups return
                // null.
                if (_nameSpace != null)
                    return (_nameSpace);

                // Created on first use only, from the application handle, which the constructor
                // asks for the MAPI namespace.
                _nameSpace = new NameSpace(internalObject);
                return (_nameSpace);
            }
        }
    }
}
