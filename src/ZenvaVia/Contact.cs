/*
 * Exposes one Outlook contact held as an untyped COM object, and forwards every property read,
 * property write and method call by name through Type.InvokeMember. The constructor stores the
 * object, each accessor first checks that it is still present, and Dispose releases it and clears
 * the reference. Getters turn the returned value into the declared .NET type: text through
 * ToString, dates, flags and counts through Convert, and sub-objects passed back untouched. While
 * the reference is null, getters return fixed defaults and setters do nothing. Save and Display
 * also clear the reference when their call fails, after passing a composed message to
 * MercatorApi.Api.Stop.
 */
using System;

namespace ZenvaVia
{
    //
    // Description résumée de ZenvaViaContact.
    //
    public class Contact : IDisposable
    {
        /// <summary>
        /// Holds the COM object that every member reads and writes. Null means detached, which
        /// happens when null was passed in, after Dispose, or after a failed Save or Display. The
        /// field is internal, so other types in the same assembly can reach or replace the
        /// underlying object directly.
        /// </summary>
        internal Object internalObject = null;

        /// <summary>
        /// Takes the object as given with no type check. An object that lacks one of the member
        /// names below fails only when that member is used, because every name is resolved at run
        /// time. Passing null builds a wrapper whose getters return their defaults and whose
        /// setters and methods do nothing.
        /// </summary>
        public Contact(Object _internalObject)
        {
            internalObject = _internalObject;
        }

        /// <summary>
        /// Releases the held COM object at most once and leaves the wrapper detached.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing. It also skips the release for
            // a wrapper built on null or already released by a failed Save or Display.
            if (internalObject != null)
            {
                // Marshal.ReleaseComObject decrements the reference count of the runtime callable
                // wrapper around the object. The sub-objects handed out by the Object-typed
                // getters below are not tracked by this class and are not released here.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(internalObject);
                // Clearing the field after the release keeps later accessor calls from reaching a
                // released object: they see null and return defaults instead of throwing.
                internalObject = null;
            }
        }

        /// <summary>
        /// Asks the contact to store itself by invoking its Save method with no arguments. Nothing
        /// is returned to the caller, and a detached wrapper skips the call entirely.
        /// </summary>
        public void Save()
        {
            try
            {
                // InvokeMember with InvokeMethod and a null argument array calls the named method
                // with no parameters, and its return value is discarded. The method name is
                // matched at run time, so a name the object lacks surfaces as an exception caught
                // below.
                if (internalObject != null) internalObject.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                // After a failed Save the wrapper is detached: every later getter returns its
                // default, and every setter, Save and Display call is skipped. Code that needs to
                // keep working with the contact must build a new Contact around a fresh reference.
                Dispose();
                // The text is a prefix chosen by Iif_langue from OutlookApplication.Langue and
                // four variants (German, English, Dutch, French), then "Contact.Save.", a CR LF,
                // the exception message, and, if there is one, a second CR LF with the inner
                // exception's message. With the English variant, message X and no inner exception,
                // the result is "Link with Outlook : Contact.Save.\r\nX". The inner message
                // matters because InvokeMember wraps an error raised by the invoked member in a
                // TargetInvocationException, whose own message is generic.
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Contact.Save.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Invokes the contact's Display method with no arguments, using the same guard, call shape
        /// and failure handling as Save.
        /// </summary>
        public void Display()
        {
            try
            {
                // The null guard and the run-time lookup of the method name work exactly as in
                // Save. The only difference is the member name passed to InvokeMember.
                if (internalObject != null) internalObject.GetType().InvokeMember("Display", System.Reflection.BindingFlags.InvokeMethod, null, internalObject, null);
            }
            catch (Exception e)
            {
                // A failure here detaches the wrapper in the same way as in Save. A Display error
                // therefore also blocks later reads, writes and Save calls on this instance.
                Dispose();
                // Same message layout as Save, but with "Contact.Display." as the member tag, so
                // the report shows which of the two calls failed.
                MercatorApi.Api.Stop(MercatorApi.Api.Iif_langue(OutlookApplication.Langue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ") + "Contact.Display.\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Read-write text forwarded under the COM property name Account. Every string property
        /// below follows this shape: the getter returns null when detached, and otherwise returns
        /// the ToString text of whatever the call produced.
        /// </summary>
        public string Account
        {
            get
            {
                // Returning early avoids calling GetType on a null reference, which would throw
                // NullReferenceException before any COM call is made.
                if (internalObject == null) return null;
                // GetProperty makes InvokeMember read the named property through the object's
                // dispatch interface. The name is matched only at run time, so a misspelt name
                // shows up as an exception when the getter runs, not at build time.
                Object OBJresult = internalObject.GetType().InvokeMember("Account", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // ToString is applied directly to the result, so the call must return a non-null
                // value for the getter to succeed. A string result comes back unchanged, and any
                // other type comes back in its text form; a boxed 42, for example, would read as
                // "42".
                return OBJresult.ToString();
            }
            set
            {
                // The setter boxes the value into a one-element argument array, the form
                // InvokeMember needs for SetProperty. Like every setter here, it does nothing when
                // detached, so a write to a detached wrapper is dropped with no error.
                if (internalObject != null) internalObject.GetType().InvokeMember("Account", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only. It returns the COM result exactly as received, without a wrapper class. That
        /// reference is separate from the one this wrapper holds, and Dispose does not release it.
        /// </summary>
        public Object Actions
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Actions", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write date. When detached, the getter returns 1 January 1900 without calling COM.
        /// Every DateTime getter in this class uses that same fallback.
        /// </summary>
        public DateTime Anniversary
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("Anniversary", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // Convert.ToDateTime returns a boxed DateTime unchanged and parses a string using
                // the current culture. It turns a null result into DateTime.MinValue, so an empty
                // value from COM reads as year 1, while a detached wrapper reads as 1900.
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                // The DateTime is boxed and handed to the COM call, which marshals it as an
                // automation date. No range or kind conversion is applied here.
                if (internalObject != null) internalObject.GetType().InvokeMember("Anniversary", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only handle returned by the property named Application, passed back raw and typed
        /// only as Object. Its own members must be reached late-bound, as this class does.
        /// </summary>
        public Object Application
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Application", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text, using the same null guard, ToString conversion and silent setter skip
        /// as Account.
        /// </summary>
        public string AssistantName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("AssistantName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("AssistantName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. The setter sends the caller's string unchanged, and the wrapper applies
        /// no formatting or validation to the number.
        /// </summary>
        public string AssistantTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("AssistantTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("AssistantTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only collection object, returned raw. Because it is typed as Object, its members
        /// must be called late-bound, for example through InvokeMember or dynamic, and it is not
        /// released by this wrapper's Dispose.
        /// </summary>
        public Object Attachments
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Attachments", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-only flag. A detached wrapper reports false, and Convert.ToBoolean also yields
        /// false for a null result, so the caller cannot tell those two cases apart from the value
        /// alone.
        /// </summary>
        public bool AutoResolvedWinner
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("AutoResolvedWinner", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // Convert.ToBoolean accepts a boxed bool, a number (any non-zero value is true, so
                // 1 gives true and 0 gives false) or the strings "True" and "False". Any other
                // string throws FormatException.
                return Convert.ToBoolean(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text with the same pattern as Account: null when detached, the ToString text
        /// otherwise.
        /// </summary>
        public string BillingInformation
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BillingInformation", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BillingInformation", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write date with the 1900-01-01 detached default. A caller testing for "no date" has
        /// to allow both that value and the DateTime.MinValue that Convert returns for a null
        /// result.
        /// </summary>
        public DateTime Birthday
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("Birthday", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // The result is converted here and not cached, so every read of Birthday makes a
                // fresh COM call.
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Birthday", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write free text. Each read marshals the whole string across the COM boundary into a
        /// new .NET string, so code that uses the body repeatedly should read it once into a local.
        /// </summary>
        public string Body
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Body", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Body", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under the name Business2TelephoneNumber, with the same pattern
        /// as Account.
        /// </summary>
        public string Business2TelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Business2TelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Business2TelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding a whole address in one string. The City, Country, PostalCode,
        /// PostOfficeBox, State and Street members that follow reach separate named properties, and
        /// this wrapper does nothing to keep them consistent with this one.
        /// </summary>
        public string BusinessAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for one part of the business address. The wrapper keeps no local copy,
        /// so a read after a write returns whatever the COM object then holds, not necessarily the
        /// exact string written.
        /// </summary>
        public string BusinessAddressCity
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressCity", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressCity", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. The country is sent and read as a plain string, with no code lookup or
        /// normalisation in the wrapper.
        /// </summary>
        public string BusinessAddressCountry
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressCountry", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressCountry", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. The wrapper passes the postal code as a string with no numeric
        /// conversion, so "01234" is sent with its leading zero.
        /// </summary>
        public string BusinessAddressPostalCode
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressPostalCode", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressPostalCode", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the business post office box, with the same guard and conversion as
        /// the other address parts.
        /// </summary>
        public string BusinessAddressPostOfficeBox
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressPostOfficeBox", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressPostOfficeBox", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the business state, with the same guard and conversion as the other
        /// address parts.
        /// </summary>
        public string BusinessAddressState
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressState", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressState", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the street line of the business address. Any line breaks inside the
        /// string are passed through unchanged in both directions.
        /// </summary>
        public string BusinessAddressStreet
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessAddressStreet", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessAddressStreet", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text carrying XML. The wrapper neither parses nor validates it, and a
        /// malformed string reaches COM as it is and fails or succeeds there.
        /// </summary>
        public string BusinessCardLayoutXml
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessCardLayoutXml", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessCardLayoutXml", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only value returned as received, with no conversion to an enum or number. A caller
        /// comparing it must first cast or convert the boxed result itself.
        /// </summary>
        public Object BusinessCardType
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessCardType", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under BusinessFaxNumber, with the same pattern as Account.
        /// </summary>
        public string BusinessFaxNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessFaxNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessFaxNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. The wrapper treats the page address as an opaque string and does not
        /// check its form.
        /// </summary>
        public string BusinessHomePage
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessHomePage", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessHomePage", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under BusinessTelephoneNumber, with the same pattern as
        /// Account.
        /// </summary>
        public string BusinessTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("BusinessTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("BusinessTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under CallbackTelephoneNumber; null when detached.
        /// </summary>
        public string CallbackTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CallbackTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("CallbackTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under CarTelephoneNumber; null when detached.
        /// </summary>
        public string CarTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CarTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("CarTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding all categories in one string. Splitting it into separate
        /// entries, and joining them again before a write, is left to the caller.
        /// </summary>
        public string Categories
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Categories", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Categories", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. Several values arrive as a single string, and the wrapper does not
        /// split them.
        /// </summary>
        public string Children
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Children", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Children", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only value returned raw. The C# member name Class is legal because only the
        /// lowercase class is a keyword.
        /// </summary>
        public Object Class
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Class", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text that holds all company names as one string, with the same pattern as
        /// Account.
        /// </summary>
        public string Companies
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Companies", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Companies", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only: there is no setter, so this combined text cannot be assigned through the
        /// wrapper. It is read with the same guard and ToString conversion as the other strings.
        /// </summary>
        public string CompanyAndFullName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CompanyAndFullName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name text, read with the same guard and ToString conversion as the
        /// other strings.
        /// </summary>
        public string CompanyLastFirstNoSpace
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CompanyLastFirstNoSpace", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name text. Like the other read-only strings, it returns null when
        /// detached.
        /// </summary>
        public string CompanyLastFirstSpaceOnly
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CompanyLastFirstSpaceOnly", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write text forwarded under CompanyMainTelephoneNumber, with the same pattern as
        /// Account.
        /// </summary>
        public string CompanyMainTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CompanyMainTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("CompanyMainTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text. An empty company name comes back as an empty string, not null, because
        /// ToString returns the string as it is; null is returned only when detached.
        /// </summary>
        public string CompanyName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CompanyName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("CompanyName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under ComputerNetworkName, with the same pattern as Account.
        /// </summary>
        public string ComputerNetworkName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ComputerNetworkName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ComputerNetworkName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw. Any counting or iteration over it must be done late-bound
        /// by the caller.
        /// </summary>
        public Object Conflicts
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Conflicts", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-only. Whatever form the COM value takes, the caller receives only its ToString
        /// text.
        /// </summary>
        public string ConversationIndex
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ConversationIndex", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only text, read with the same guard and conversion as the other strings.
        /// </summary>
        public string ConversationTopic
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ConversationTopic", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only date with no setter. It reads as 1900-01-01 when detached and as
        /// DateTime.MinValue if COM returns null.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("CreationTime", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text forwarded under CustomerID. The identifier is handled as an opaque
        /// string, with no format check.
        /// </summary>
        public string CustomerID
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("CustomerID", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("CustomerID", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Department, with the same pattern as Account.
        /// </summary>
        public string Department
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Department", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Department", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only value returned raw. The boxed result must be interpreted by the caller.
        /// </summary>
        public Object DownloadState
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("DownloadState", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text for the first address slot. The three Email slots are independent
        /// members, so writing one leaves the other two untouched as far as this wrapper is
        /// concerned.
        /// </summary>
        public string Email1Address
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email1Address", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email1Address", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the address type for slot 1, forwarded as a plain string.
        /// </summary>
        public string Email1AddressType
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email1AddressType", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email1AddressType", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the display name for slot 1, with the same pattern as Account.
        /// </summary>
        public string Email1DisplayName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email1DisplayName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email1DisplayName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only text for slot 1. There is no setter, so the value can only be read through
        /// this wrapper.
        /// </summary>
        public string Email1EntryID
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email1EntryID", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write text for the second address slot, with the same guard and conversion as slot
        /// 1.
        /// </summary>
        public string Email2Address
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email2Address", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email2Address", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the address type for slot 2.
        /// </summary>
        public string Email2AddressType
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email2AddressType", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email2AddressType", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the display name for slot 2.
        /// </summary>
        public string Email2DisplayName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email2DisplayName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email2DisplayName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only text for slot 2, with no setter.
        /// </summary>
        public string Email2EntryID
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email2EntryID", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write text for the third address slot, with the same guard and conversion as slots
        /// 1 and 2.
        /// </summary>
        public string Email3Address
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email3Address", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email3Address", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the address type for slot 3.
        /// </summary>
        public string Email3AddressType
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email3AddressType", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email3AddressType", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the display name for slot 3.
        /// </summary>
        public string Email3DisplayName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email3DisplayName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Email3DisplayName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only text for slot 3, with no setter.
        /// </summary>
        public string Email3EntryID
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Email3EntryID", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only text. It is returned through ToString like the other strings, so the caller
        /// receives a .NET string.
        /// </summary>
        public string EntryID
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("EntryID", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write text forwarded under FileAs, with the same pattern as Account.
        /// </summary>
        public string FileAs
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FileAs", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("FileAs", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under FirstName. The wrapper does nothing to update combined
        /// name members on a write; they are read back from COM each time.
        /// </summary>
        public string FirstName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FirstName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("FirstName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw and typed only as Object; it is not released by Dispose.
        /// </summary>
        public Object FormDescription
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FormDescription", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under FTPSite, treated as an opaque string.
        /// </summary>
        public string FTPSite
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FTPSite", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("FTPSite", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under FullName. Every later read asks COM again, so the result
        /// reflects any change made on the COM side since the write.
        /// </summary>
        public string FullName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FullName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("FullName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only combined text with no setter, read with the usual guard and ToString
        /// conversion.
        /// </summary>
        public string FullNameAndCompany
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("FullNameAndCompany", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write untyped value. The getter returns the COM result as received, and the setter
        /// forwards whatever object it is given, so the caller must supply a value the COM property
        /// accepts or the call throws at run time.
        /// </summary>
        public Object Gender
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Gender", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Gender", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only. The name is read through GetProperty, not invoked as a method, and the result
        /// is returned raw as Object.
        /// </summary>
        public Object GetInspector
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("GetInspector", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under GovernmentIDNumber, treated as an opaque string.
        /// </summary>
        public string GovernmentIDNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("GovernmentIDNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("GovernmentIDNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only flag, false when detached. A boxed bool result is returned as it is.
        /// </summary>
        public bool HasPicture
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("HasPicture", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // A numeric result is converted by value: 0 gives false and any other number gives
                // true.
                return Convert.ToBoolean(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text forwarded under Hobby, with the same pattern as Account.
        /// </summary>
        public string Hobby
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Hobby", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Hobby", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Home2TelephoneNumber; null when detached.
        /// </summary>
        public string Home2TelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Home2TelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Home2TelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding a whole home address in one string. It is independent of the
        /// separate HomeAddress parts below as far as this wrapper is concerned.
        /// </summary>
        public string HomeAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home city, one of the separately named address parts.
        /// </summary>
        public string HomeAddressCity
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressCity", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressCity", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home country, sent and read as a plain string.
        /// </summary>
        public string HomeAddressCountry
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressCountry", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressCountry", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home postal code. It is passed as text, so leading zeros are
        /// sent as written.
        /// </summary>
        public string HomeAddressPostalCode
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressPostalCode", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressPostalCode", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home post office box.
        /// </summary>
        public string HomeAddressPostOfficeBox
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressPostOfficeBox", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressPostOfficeBox", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home state.
        /// </summary>
        public string HomeAddressState
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressState", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressState", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the home street line. Embedded line breaks pass through unchanged.
        /// </summary>
        public string HomeAddressStreet
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeAddressStreet", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeAddressStreet", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under HomeFaxNumber.
        /// </summary>
        public string HomeFaxNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeFaxNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeFaxNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under HomeTelephoneNumber.
        /// </summary>
        public string HomeTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("HomeTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("HomeTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under IMAddress, treated as an opaque string.
        /// </summary>
        public string IMAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("IMAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("IMAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write untyped value. The setter does not convert its argument, so a caller passing
        /// an int or an enum value gets whatever the COM side makes of it.
        /// </summary>
        public Object Importance
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Importance", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Importance", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Initials, with the same pattern as Account.
        /// </summary>
        public string Initials
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Initials", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Initials", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under InternetFreeBusyAddress, treated as an opaque string.
        /// </summary>
        public string InternetFreeBusyAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("InternetFreeBusyAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("InternetFreeBusyAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only flag. It reads false both when detached and when COM returns null.
        /// </summary>
        public bool IsConflict
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("IsConflict", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text forwarded under ISDNNumber.
        /// </summary>
        public string ISDNNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ISDNNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ISDNNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only flag with no setter, so it cannot be changed through this wrapper.
        /// </summary>
        public bool IsMarkedAsTask
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("IsMarkedAsTask", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
        }

        /// <summary>
        /// Read-only collection object returned raw. Each read makes a new COM call and hands back
        /// the reference from that call.
        /// </summary>
        public Object ItemProperties
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ItemProperties", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under JobTitle, with the same pattern as Account.
        /// </summary>
        public string JobTitle
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("JobTitle", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("JobTitle", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag. The getter falls back to false when detached, and the setter sends the
        /// bool boxed in the argument array.
        /// </summary>
        public bool Journal
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("Journal", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                // A bool passed through InvokeMember is marshalled to the COM boolean type. A
                // detached wrapper drops the write.
                if (internalObject != null) internalObject.GetType().InvokeMember("Journal", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Language, as a plain string with no culture lookup.
        /// </summary>
        public string Language
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Language", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Language", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only combined name text, returned through ToString; null when detached.
        /// </summary>
        public string LastFirstAndSuffix
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstAndSuffix", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name text with no setter.
        /// </summary>
        public string LastFirstNoSpace
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstNoSpace", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name text with no setter.
        /// </summary>
        public string LastFirstNoSpaceAndSuffix
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstNoSpaceAndSuffix", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name-and-company text with no setter.
        /// </summary>
        public string LastFirstNoSpaceCompany
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstNoSpaceCompany", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name text with no setter.
        /// </summary>
        public string LastFirstSpaceOnly
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstSpaceOnly", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only combined name-and-company text with no setter.
        /// </summary>
        public string LastFirstSpaceOnlyCompany
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastFirstSpaceOnlyCompany", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only date. It reads 1900-01-01 when detached, and each read makes a fresh COM call,
        /// so two reads around a Save can differ.
        /// </summary>
        public DateTime LastModificationTime
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("LastModificationTime", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text forwarded under LastName, with the same pattern as FirstName.
        /// </summary>
        public string LastName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("LastName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only combined name text with no setter.
        /// </summary>
        public string LastNameAndFirstName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("LastNameAndFirstName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-only collection object returned raw and not released by Dispose.
        /// </summary>
        public Object Links
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Links", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text holding a whole mailing address in one string. The separately named
        /// MailingAddress parts below are reached by their own calls.
        /// </summary>
        public string MailingAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing city.
        /// </summary>
        public string MailingAddressCity
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressCity", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressCity", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing country.
        /// </summary>
        public string MailingAddressCountry
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressCountry", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressCountry", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing postal code, passed as a string with no numeric
        /// conversion.
        /// </summary>
        public string MailingAddressPostalCode
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressPostalCode", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressPostalCode", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing post office box.
        /// </summary>
        public string MailingAddressPostOfficeBox
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressPostOfficeBox", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressPostOfficeBox", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing state.
        /// </summary>
        public string MailingAddressState
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressState", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressState", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the mailing street line.
        /// </summary>
        public string MailingAddressStreet
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MailingAddressStreet", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MailingAddressStreet", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under ManagerName, with the same pattern as Account.
        /// </summary>
        public string ManagerName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ManagerName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ManagerName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw under the name MAPIOBJECT, typed only as Object.
        /// </summary>
        public Object MAPIOBJECT
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MAPIOBJECT", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write untyped value. The getter returns the raw result, and the setter forwards the
        /// caller's object unchanged.
        /// </summary>
        public Object MarkForDownload
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MarkForDownload", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MarkForDownload", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under MessageClass. The wrapper sends any string given, with
        /// no check of its form.
        /// </summary>
        public string MessageClass
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MessageClass", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MessageClass", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under MiddleName.
        /// </summary>
        public string MiddleName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MiddleName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MiddleName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write value typed here as a string. Whatever COM returns is turned into text by
        /// ToString, and the setter sends text.
        /// </summary>
        public string Mileage
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Mileage", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Mileage", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under MobileTelephoneNumber.
        /// </summary>
        public string MobileTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("MobileTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("MobileTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under NetMeetingAlias.
        /// </summary>
        public string NetMeetingAlias
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("NetMeetingAlias", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("NetMeetingAlias", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under NetMeetingServer.
        /// </summary>
        public string NetMeetingServer
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("NetMeetingServer", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("NetMeetingServer", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under NickName.
        /// </summary>
        public string NickName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("NickName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("NickName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag with a false default when detached. The setter sends the bool boxed.
        /// </summary>
        public bool NoAging
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("NoAging", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("NoAging", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under OfficeLocation.
        /// </summary>
        public string OfficeLocation
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OfficeLocation", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OfficeLocation", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under OrganizationalIDNumber, treated as an opaque string.
        /// </summary>
        public string OrganizationalIDNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OrganizationalIDNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OrganizationalIDNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding the whole other address in one string. The OtherAddress parts
        /// below are reached by separate calls.
        /// </summary>
        public string OtherAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other city.
        /// </summary>
        public string OtherAddressCity
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressCity", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressCity", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other country.
        /// </summary>
        public string OtherAddressCountry
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressCountry", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressCountry", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other postal code, passed as a string.
        /// </summary>
        public string OtherAddressPostalCode
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressPostalCode", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressPostalCode", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other post office box.
        /// </summary>
        public string OtherAddressPostOfficeBox
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressPostOfficeBox", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressPostOfficeBox", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other state.
        /// </summary>
        public string OtherAddressState
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressState", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressState", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text for the other street line.
        /// </summary>
        public string OtherAddressStreet
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherAddressStreet", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherAddressStreet", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under OtherFaxNumber.
        /// </summary>
        public string OtherFaxNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherFaxNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherFaxNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under OtherTelephoneNumber.
        /// </summary>
        public string OtherTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OtherTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("OtherTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only integer that returns 0 when detached.
        /// </summary>
        public int OutlookInternalVersion
        {
            get
            {
                if (internalObject == null) return 0;
                Object OBJresult = internalObject.GetType().InvokeMember("OutlookInternalVersion", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                // Convert.ToInt32 also returns 0 for a null result, the same as the detached
                // default. It throws OverflowException for a numeric value outside the Int32
                // range; a result of 2048, for example, comes back as 2048.
                return Convert.ToInt32(OBJresult);
            }
        }

        /// <summary>
        /// Read-only text, returned through ToString. No parsing into numeric parts is done here.
        /// </summary>
        public string OutlookVersion
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("OutlookVersion", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
        }

        /// <summary>
        /// Read-write text forwarded under PagerNumber.
        /// </summary>
        public string PagerNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("PagerNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("PagerNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw. It is a separate COM reference that this wrapper's
        /// Dispose does not release.
        /// </summary>
        public Object Parent
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Parent", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under PersonalHomePage, treated as an opaque string.
        /// </summary>
        public string PersonalHomePage
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("PersonalHomePage", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("PersonalHomePage", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under PrimaryTelephoneNumber.
        /// </summary>
        public string PrimaryTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("PrimaryTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("PrimaryTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Profession.
        /// </summary>
        public string Profession
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Profession", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Profession", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw. Its methods must be called late-bound by the caller.
        /// </summary>
        public Object PropertyAccessor
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("PropertyAccessor", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under RadioTelephoneNumber.
        /// </summary>
        public string RadioTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("RadioTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("RadioTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under ReferredBy.
        /// </summary>
        public string ReferredBy
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ReferredBy", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReferredBy", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag, false when detached. The reminder members are separate calls, and the
        /// wrapper does not tie one to another.
        /// </summary>
        public bool ReminderOverrideDefault
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("ReminderOverrideDefault", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReminderOverrideDefault", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag forwarded under ReminderPlaySound, false when detached.
        /// </summary>
        public bool ReminderPlaySound
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("ReminderPlaySound", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReminderPlaySound", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag. Setting it does not also set ReminderTime, so each value must be
        /// written by its own call.
        /// </summary>
        public bool ReminderSet
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("ReminderSet", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReminderSet", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text holding a sound file path, passed through as a string with no check that
        /// the file exists.
        /// </summary>
        public string ReminderSoundFile
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("ReminderSoundFile", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReminderSoundFile", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write date. The getter uses the 1900-01-01 detached default, and the setter sends
        /// the DateTime boxed as given, with no time-zone conversion in the wrapper.
        /// </summary>
        public DateTime ReminderTime
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("ReminderTime", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ReminderTime", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only flag. After a failed Save or Display it reads false because the wrapper is
        /// detached, not because of the item's own state.
        /// </summary>
        public bool Saved
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("Saved", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
        }

        /// <summary>
        /// Read-write untyped value. The setter forwards the caller's object unchanged.
        /// </summary>
        public Object SelectedMailingAddress
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("SelectedMailingAddress", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("SelectedMailingAddress", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write untyped value, forwarded without conversion in both directions.
        /// </summary>
        public Object Sensitivity
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Sensitivity", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Sensitivity", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only object returned raw; it is not released by this wrapper's Dispose.
        /// </summary>
        public Object Session
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Session", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-only integer, 0 when detached. A null result also converts to 0, and a result of
        /// 15360 comes back as 15360.
        /// </summary>
        public int Size
        {
            get
            {
                if (internalObject == null) return 0;
                Object OBJresult = internalObject.GetType().InvokeMember("Size", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToInt32(OBJresult);
            }
        }

        /// <summary>
        /// Read-write text forwarded under Spouse.
        /// </summary>
        public string Spouse
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Spouse", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Spouse", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Subject, with the same pattern as Account.
        /// </summary>
        public string Subject
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Suffix.
        /// </summary>
        public string Suffix
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Suffix", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Suffix", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write date. The three task dates are written by independent calls, and the wrapper
        /// does not check their order against each other.
        /// </summary>
        public DateTime TaskCompletedDate
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("TaskCompletedDate", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TaskCompletedDate", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write date forwarded under TaskDueDate, with the 1900-01-01 detached default.
        /// </summary>
        public DateTime TaskDueDate
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("TaskDueDate", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TaskDueDate", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write date forwarded under TaskStartDate. Nothing here checks that it precedes
        /// TaskDueDate.
        /// </summary>
        public DateTime TaskStartDate
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("TaskStartDate", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TaskStartDate", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under TaskSubject. It is separate from Subject as far as this
        /// wrapper is concerned.
        /// </summary>
        public string TaskSubject
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("TaskSubject", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TaskSubject", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under TelexNumber.
        /// </summary>
        public string TelexNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("TelexNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TelexNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under Title.
        /// </summary>
        public string Title
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("Title", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("Title", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write value typed as DateTime. The getter converts the result through
        /// Convert.ToDateTime, and the setter sends a boxed DateTime.
        /// </summary>
        public DateTime ToDoTaskOrdinal
        {
            get
            {
                if (internalObject == null) return new DateTime(1900, 1, 1);
                Object OBJresult = internalObject.GetType().InvokeMember("ToDoTaskOrdinal", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToDateTime(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("ToDoTaskOrdinal", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under TTYTDDTelephoneNumber.
        /// </summary>
        public string TTYTDDTelephoneNumber
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("TTYTDDTelephoneNumber", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("TTYTDDTelephoneNumber", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write flag forwarded under UnRead, false when detached.
        /// </summary>
        public bool UnRead
        {
            get
            {
                if (internalObject == null) return false;
                Object OBJresult = internalObject.GetType().InvokeMember("UnRead", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return Convert.ToBoolean(OBJresult);
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("UnRead", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under User1. The four User members are independent, and the
        /// wrapper gives them no meaning.
        /// </summary>
        public string User1
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("User1", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("User1", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under User2.
        /// </summary>
        public string User2
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("User2", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("User2", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under User3.
        /// </summary>
        public string User3
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("User3", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("User3", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under User4.
        /// </summary>
        public string User4
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("User4", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("User4", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under UserCertificate. The content is passed as a string and
        /// not decoded here.
        /// </summary>
        public string UserCertificate
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("UserCertificate", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("UserCertificate", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-only collection object returned raw. Adding or reading entries through it has to be
        /// done late-bound by the caller.
        /// </summary>
        public Object UserProperties
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("UserProperties", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult;
            }
        }

        /// <summary>
        /// Read-write text forwarded under WebPage, treated as an opaque string.
        /// </summary>
        public string WebPage
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("WebPage", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("WebPage", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under YomiCompanyName, with the same pattern as Account.
        /// </summary>
        public string YomiCompanyName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("YomiCompanyName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("YomiCompanyName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under YomiFirstName.
        /// </summary>
        public string YomiFirstName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("YomiFirstName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("YomiFirstName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }

        /// <summary>
        /// Read-write text forwarded under YomiLastName. Like every setter in this class, it is
        /// skipped when the wrapper is detached.
        /// </summary>
        public string YomiLastName
        {
            get
            {
                if (internalObject == null) return null;
                Object OBJresult = internalObject.GetType().InvokeMember("YomiLastName", System.Reflection.BindingFlags.GetProperty, null, internalObject, null);
                return OBJresult.ToString();
            }
            set
            {
                if (internalObject != null) internalObject.GetType().InvokeMember("YomiLastName", System.Reflection.BindingFlags.SetProperty, null, internalObject, new object[] { value });
            }
        }
    }
}
