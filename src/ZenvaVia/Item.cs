/*
 * Wraps a late-bound COM item object and reads, writes and invokes its members by name through
 * Type.InvokeMember. Folder.Add creates instances and hands over ownership of the new COM object,
 * and Dispose releases it. Every property accessor checks the wrapped reference first. When it is
 * null, getters return null, 0 or 1 January 1900 and setters do nothing, so a released wrapper
 * answers quietly instead of throwing. Display, Save and LinksAdd catch any failure, drop the
 * wrapped reference and pass a four-language message with the exception text to Api.Stop. This
 * leaves the wrapper in that same quiet state for later calls.
 */
using System;
using TorlevikApi;
 
namespace ZenvaVia
{
    public class Item : IDisposable
    {
        /// <summary>
        /// The wrapped COM item. It becomes null either through Dispose or through the catch block
        /// of Display, LinksAdd or Save. All accessors treat null as "released".
        /// </summary>
        object objet_item = null;
       
        public Item(object _internalObject) { objet_item = _internalObject; }

        /// <summary>
        /// Releases the COM reference and nulls the field, so a repeated Dispose is a no-op.
        /// </summary>
        public void Dispose()
        {
            if (objet_item != null)
            {
                int i  = System.Runtime.InteropServices.Marshal.ReleaseComObject(objet_item);
                objet_item = null;
            }
        }

       
        public void Display()
        {
            try
            {
                // With a null reference Display is skipped silently, and Api.Stop is not called.
                if(objet_item!=null)
                objet_item.GetType().InvokeMember("Display", System.Reflection.BindingFlags.InvokeMethod, null, objet_item, null);
            }
            catch (Exception e)
            {
                // Clearing the reference means later calls on this wrapper take their null
                // branches. Display and Save then do nothing, getters return their default values,
                // and LinksAdd fails again into its own catch block.
                objet_item = null;
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The system is unable to display the desired outlook item","Le système ne peut pas afficher l'objet outlook désiré","Das System ist nicht in der Lage, das gewünschte Ziel Outlook anzuzeigen","Il sistema non è in grado di visualizzare l'elemento Outlook desiderato") + " : " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : ""));
            }
        }

        public void LinksAdd(Contact contact)
        {
            try
            {
                // There is no null check here. If the wrapper is released, objet_item.GetType()
                // throws inside the try, and the catch reports the failure through Api.Stop. A
                // null contact argument fails the same way when its objet_contact field is read.
                object item = objet_item.GetType().InvokeMember("Links", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                // Passes the contact's own wrapped COM object, not the Contact wrapper, to
                // Links.Add. The Contact keeps ownership of that object.
                object itemnew = item.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, item, new object[] { contact.objet_contact });
            }
            catch (Exception e)
            {
                objet_item = null;
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The system is unable to add the contact to the list of links", "Le système ne peut pas ajouter le contact à la liste des liens","Das System ist nicht in der Lage, das Kontakt an die Liste der Links hinzuzufügen", "Il sistema non è in grado di aggiungere il contatto alla lista dei collegamenti") + " : " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : ""));
            }
        }

        public void Save()
        {
            try
            {
                // As in Display, a released wrapper skips Save without any report.
                if (objet_item != null)
                    objet_item.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, objet_item, null);
            }
            catch (Exception e)
            {
                objet_item = null;
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The system is unable to save the desired outlook item","Le système ne peut pas enregistrer l'objet outlook désiré","Das System ist nicht in der Lage, das gewünschte Ziel Outlook, um zu sparen","Il sistema non è in grado di salvare l'elemento outlook desiderato") + " : " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : ""));
            }
        }
  
        // PROPERTY
        public string To
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("To", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                // Getters are not wrapped in try/catch. A null property value would make ToString
                // throw, and that exception goes to the caller, unlike the failures in Display or
                // Save.
                return _value.ToString();
            }
            set
            {
                // Setters on a released wrapper drop the value silently. The value returned by
                // InvokeMember is ignored.
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("To", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string Cc
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("Cc", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("Cc", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string Bcc
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("Bcc", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("Bcc", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string Subject
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    objet_item.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string HtmlBody
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("HTMLBody", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    objet_item.GetType().InvokeMember("HTMLBody", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string Body
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("Body", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("Body", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public string BillingInformation
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("BillingInformation", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("BillingInformation", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public int BodyFormat
        {
            get
            {
                // Returns 0 when released. The getter converts whatever the COM property returns
                // with Convert.ToInt32, and the setter passes the int through unchanged.
                if (objet_item == null) return 0;
                object _value = objet_item.GetType().InvokeMember("BodyFormat", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return Convert.ToInt32(_value);
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("BodyFormat", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public object Attachments //OlAttachmentType 
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("Attachments", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                // Returns the raw late-bound collection without a wrapper. This class never
                // releases it, so its lifetime is left to the caller.
                return _value; 
            }
        }

        public string EntryId
        {
            get
            {
                if (objet_item == null) return null;
                object _value = objet_item.GetType().InvokeMember("EntryId", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return _value.ToString();
            }
        }


        public DateTime Start //appointment
        {
            get
            {
                // A released wrapper yields 1 January 1900 instead of throwing. Callers can
                // compare against that date to detect the released state, and End and DueDate
                // follow the same rule.
                if (objet_item == null) return new DateTime(1900, 1, 1);
                object _value = objet_item.GetType().InvokeMember("Start", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                // Convert.ToDateTime accepts the COM date directly. A value it cannot convert
                // throws to the caller, because there is no catch here.
                return Convert.ToDateTime(_value);
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("Start", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public DateTime End //appointment
        {
            get
            {
                if (objet_item == null) return new DateTime(1900, 1, 1);
                object _value = objet_item.GetType().InvokeMember("End", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return Convert.ToDateTime(_value);
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("End", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }

        public DateTime DueDate //Task
        {
            get
            {
                // Same pattern as Start and End: it returns the 1900 default when released,
                // otherwise it converts the COM value.
                if (objet_item == null) return new DateTime(1900, 1, 1);
                object _value = objet_item.GetType().InvokeMember("DueDate", System.Reflection.BindingFlags.GetProperty, null, objet_item, null);
                return Convert.ToDateTime(_value);
            }
            set
            {
                if (objet_item != null)
                {
                    object _value = objet_item.GetType().InvokeMember("DueDate", System.Reflection.BindingFlags.SetProperty, null, objet_item, new object[] { value });
                }
            }
        }
    }
}
