/*
 * Wraps a late-bound COM object and exposes its members as typed .NET properties and methods,
 * dispatching each access by name through Type.InvokeMember. All members share one piece of state,
 * the wrapped object reference. Every member checks that reference for null first, so once Dispose
 * releases and clears it, getters return fixed defaults (null, false, 0 or 1 January 1900) and
 * setters and methods do nothing. String getters turn the result into text with ToString,
 * value-type getters go through Convert, and object-typed getters hand back the raw result. Save
 * and Display are the only members that catch errors; they release the wrapped object and then
 * pass a composed message to TorlevikApi.Api.Stop.
 */
namespace ZenvaVia
{
	using System;
	
	using System.Reflection;
	
	/// <summary>
	/// Implements IDisposable so a caller can release the wrapped COM reference at a known point,
	/// with a using block or an explicit Dispose call. The class has no finalizer, so if Dispose is
	/// never called nothing here releases the reference.
	/// </summary>
	public class Contact : IDisposable
	{
		
		/// <summary>
		/// The wrapped COM object that every member dispatches to by name. It is internal, so other
		/// code in the same assembly can read or replace it. A null value puts the whole wrapper
		/// into its inert state, and Dispose sets it to null after releasing it.
		/// </summary>
		internal object InnerObject;

		
		/// <summary>
		/// Stores the reference exactly as given, with no type check. A null argument yields a
		/// wrapper whose members all return defaults. A non-COM object is dispatched through
		/// ordinary reflection on its own type, and Dispose would then throw ArgumentException from
		/// ReleaseComObject.
		/// </summary>
		public Contact(object _internalObject)
		{
			InnerObject = _internalObject;
		}

		/// <summary>
		/// Releases this wrapper's hold on the COM object once. A second call finds the field
		/// already null and returns without doing anything, so repeated Dispose calls are harmless.
		/// </summary>
		public void Dispose()
		{
			// This check is what makes Dispose idempotent, and it also covers a wrapper that was
			// constructed with null.
			if (InnerObject != null)
			{
				// ReleaseComObject decrements the runtime callable wrapper's reference count and
				// returns the count that remains. The COM object is detached only when that count
				// reaches zero, and from then on any other managed reference to the same object
				// throws when it is used.
				int refcount = System.Runtime.InteropServices.Marshal.ReleaseComObject(InnerObject);
				// Clearing the field after the release switches every other member to its null
				// branch, so no member can dispatch into an object that has already been released.
				InnerObject = null;
			}

			
		}

		/// <summary>
		/// Calls the wrapped object's parameterless Save method by name. Whatever the call returns
		/// is ignored.
		/// </summary>
		public void Save()
		{
			try
			{ 
				// With no wrapped object, either never set or already disposed, Save is a silent
				// no-op and does not report anything.
				if (this.InnerObject != null)
				{
					// BindingFlags.InvokeMethod with a null argument array calls the member with
					// no arguments. On a COM object the call goes through IDispatch, so a member
					// that does not exist is only detected here, at run time.
					object returnItem = this.InnerObject.GetType().InvokeMember(("Save"), BindingFlags.InvokeMethod, null, this.InnerObject, null);
				
				}
			}
			catch(Exception ex)
			{
				// Disposing before reporting leaves this wrapper inert after a failed save: later
				// property reads return defaults, and further Save or Display calls do nothing.
				this.Dispose();
				// Worked example: if Iif_langue yields "Contact", ex.Message is "A" and the inner
				// message is "B", Stop receives "Contact.Save : A : B". Without an inner exception
				// the text ends at "A". The inner message matters because a failure inside a
				// member called through InvokeMember usually arrives wrapped in
				// TargetInvocationException.
				TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(OutlookApplication.LANGUE, "Contact", "Contact", "Contact list", "Contact list") +
					"." +
					"Save" + " : " +
					ex.Message +
					(ex.InnerException != null ? " : " + ex.InnerException.Message : "") +
					"");
			}

		}

		/// <summary>
		/// Follows the same pattern as Save, but calls the wrapped object's parameterless Display
		/// method by name and discards its return value.
		/// </summary>
		public void Display()
		{
			try
			{ 
				// A null field makes Display do nothing, so calling it on a disposed wrapper shows
				// nothing and raises nothing.
				if (this.InnerObject != null)
				{
					// The method is resolved by name at call time, exactly as in Save. Any failure
					// inside it, including an unknown member name, lands in the catch block below.
					object returnItem = this.InnerObject.GetType().InvokeMember(("Display"), BindingFlags.InvokeMethod, null, this.InnerObject, null);
				
				}
			}
			catch(Exception ex)
			{
				// A failure disposes the wrapper before reporting, so a failed display also
				// releases the COM object and leaves every later member returning its default.
				this.Dispose();
				// The text differs from Save's only in the method segment. For example, it reads
				// "Contact.Display : A" when there is no inner exception and the chosen label is
				// "Contact".
				TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(OutlookApplication.LANGUE, "Contact", "Contact", "Contact list", "Contact list") +
					"." +
					"Display" + " : " +
					ex.Message +
					(ex.InnerException != null ? " : " + ex.InnerException.Message : "") +
					"");
			}

		}

		/// <summary>
		/// A read-write string. The getter returns null when no object is wrapped; otherwise it
		/// returns the ToString text of whatever the COM member returns.
		/// </summary>
		public String Account { 
			get {
				// This null check guards against both a wrapper built with null and one that has
				// already been disposed.
				if (this.InnerObject == null)
					return null;
				
				// BindingFlags.GetProperty reads the member by name. Getters have no try block, so
				// any exception raised on the COM side propagates straight to the caller.
				object returnObj = this.InnerObject.GetType().InvokeMember(("Account"), BindingFlags.GetProperty, null, this.InnerObject, null);
				// The getter expects a non-null result. A null returned by the member would raise
				// NullReferenceException here instead of producing null, and a non-string result
				// becomes whatever its own ToString yields.
				return returnObj.ToString();
			}
			// The setter does nothing when nothing is wrapped. Otherwise it passes the value as
			// the single element of the argument array that SetProperty requires.
			set {
				if (this.InnerObject == null)
					return;

				// A null string is passed through unchanged, and how the COM member handles it
				// depends on that object. The invoke result is stored but never read.
				object returnObj = this.InnerObject.GetType().InvokeMember(("Account"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// An object-typed, read-only property that returns the member's raw result with no
		/// conversion. If that result is itself a COM object, this wrapper does not track or
		/// release it; Dispose only releases the object held in the field.
		/// </summary>
		public object Actions { 
			get {
				if (this.InnerObject == null)
					return null;
				
				// The result is returned directly, so a null from the member reaches the caller as
				// null, unlike the string getters.
				return this.InnerObject.GetType().InvokeMember(("Actions"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A DateTime property whose getter returns 1 January 1900 when nothing is wrapped. That
		/// fallback differs from a null COM result, which Convert.ToDateTime turns into
		/// DateTime.MinValue.
		/// </summary>
		public System.DateTime Anniversary { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Anniversary"), BindingFlags.GetProperty, null, this.InnerObject, null);
				// Convert.ToDateTime takes a boxed DateTime directly and parses a string result
				// using the current culture. A result that is neither throws, for example a boxed
				// integer gives InvalidCastException.
				return Convert.ToDateTime(returnObj);
			}
			// The DateTime goes out boxed in the argument array. COM interop marshals it as a date
			// variant, and the setter does nothing when the field is null.
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Anniversary"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Passes through the raw result of the wrapped object's Application member. The caller
		/// gets an untyped object and must use reflection or a cast to go further.
		/// </summary>
		public object Application { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Application"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string that follows the same get and set path as Account, including null
		/// when unwrapped and a throw if the member returns null.
		/// </summary>
		public String AssistantName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("AssistantName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("AssistantName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string that returns the member's ToString text. Assigning to it while
		/// unwrapped is silently ignored.
		/// </summary>
		public String AssistantTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("AssistantTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("AssistantTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only, untyped passthrough of the Attachments member. Anything it returns is not
		/// released by this wrapper's Dispose.
		/// </summary>
		public object Attachments { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Attachments"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-only Boolean. It is false both when no object is wrapped and, through
		/// Convert.ToBoolean, when the member returns null, so the two cases cannot be told apart.
		/// </summary>
		public Boolean AutoResolvedWinner { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("AutoResolvedWinner"), BindingFlags.GetProperty, null, this.InnerObject, null);
				// Convert.ToBoolean maps a boxed bool directly, maps nonzero numbers to true, and
				// parses "True" or "False" strings case-insensitively. Any other string throws
				// FormatException.
				return Convert.ToBoolean(returnObj);
			}
		}
		/// <summary>
		/// A read-write string. Like every string getter here, it yields null only when nothing is
		/// wrapped.
		/// </summary>
		public String BillingInformation { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BillingInformation"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BillingInformation"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// The same DateTime handling as Anniversary. Reading Birthday after Dispose gives
		/// 1900-01-01, not DateTime.MinValue.
		/// </summary>
		public System.DateTime Birthday { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Birthday"), BindingFlags.GetProperty, null, this.InnerObject, null);
				// A string result such as "2001-02-03" would be parsed into a DateTime. A boxed
				// DateTime passes through as it is.
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Birthday"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string holding the Body member's text. Large values are copied in full on
		/// each read, because every access goes through a fresh InvokeMember call.
		/// </summary>
		public String Body { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Body"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Body"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. No value is cached, so every read and write crosses into the COM
		/// object.
		/// </summary>
		public String Business2TelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Business2TelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Business2TelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for the combined business address. It is read and written
		/// independently of the BusinessAddress part properties that follow.
		/// </summary>
		public String BusinessAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// One of the business address parts. It is a read-write string with the standard null
		/// fallback.
		/// </summary>
		public String BusinessAddressCity { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressCity"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressCity"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string that uses the same reflection get and set pair as the other address
		/// parts.
		/// </summary>
		public String BusinessAddressCountry { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressCountry"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressCountry"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The value is passed as text and is not checked here for format.
		/// </summary>
		public String BusinessAddressPostalCode { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressPostalCode"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressPostalCode"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Setting it on a disposed wrapper has no effect and raises no error.
		/// </summary>
		public String BusinessAddressPostOfficeBox { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressPostOfficeBox"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressPostOfficeBox"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for this address part. Its getter throws if the member returns null.
		/// </summary>
		public String BusinessAddressState { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressState"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressState"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last of the business address parts. The same pattern applies.
		/// </summary>
		public String BusinessAddressStreet { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressStreet"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessAddressStreet"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Any text is passed through unchanged, and no parsing or validation
		/// happens in this wrapper.
		/// </summary>
		public String BusinessCardLayoutXml { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessCardLayoutXml"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessCardLayoutXml"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped: the member's raw result is returned, so an enumeration-like value
		/// arrives boxed as whatever COM interop produced.
		/// </summary>
		public object BusinessCardType { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("BusinessCardType"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string. Like the other numbers here, it is stored and returned as text, not
		/// as a numeric type.
		/// </summary>
		public String BusinessFaxNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessFaxNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessFaxNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Nothing here validates the value's format before passing it on.
		/// </summary>
		public String BusinessHomePage { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessHomePage"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessHomePage"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, read through GetProperty and written through SetProperty by name.
		/// </summary>
		public String BusinessTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("BusinessTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string with the standard null-when-unwrapped getter.
		/// </summary>
		public String CallbackTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CallbackTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("CallbackTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. A write while unwrapped is dropped silently.
		/// </summary>
		public String CarTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CarTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("CarTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Whatever single string the member returns is passed through, with
		/// no splitting done here.
		/// </summary>
		public String Categories { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Categories"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Categories"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The result is converted with ToString, so a non-string value from
		/// the member is flattened to its text form.
		/// </summary>
		public String Children { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Children"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Children"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. Class is a legal C# identifier in this casing, and the raw result
		/// is returned without conversion.
		/// </summary>
		public object Class { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Class"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Companies { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Companies"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Companies"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string with no setter, so this wrapper can only read it. The getter throws
		/// if the member returns null.
		/// </summary>
		public String CompanyAndFullName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyAndFullName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string read by name. It returns null only when nothing is wrapped.
		/// </summary>
		public String CompanyLastFirstNoSpace { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyLastFirstNoSpace"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string with the same shape as CompanyLastFirstNoSpace.
		/// </summary>
		public String CompanyLastFirstSpaceOnly { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyLastFirstSpaceOnly"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write string, dispatched by name on every access.
		/// </summary>
		public String CompanyMainTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyMainTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyMainTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Each read or write reaches the COM object directly, with no
		/// caching.
		/// </summary>
		public String CompanyName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("CompanyName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String ComputerNetworkName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ComputerNetworkName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ComputerNetworkName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. A collection-like result is returned as it is and is not released
		/// by Dispose.
		/// </summary>
		public object Conflicts { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Conflicts"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-only string. Whatever the member returns is rendered through ToString, so a
		/// non-string value comes back as that type's text form.
		/// </summary>
		public String ConversationIndex { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ConversationIndex"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string with no setter in this wrapper.
		/// </summary>
		public String ConversationTopic { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ConversationTopic"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only DateTime that gives 1 January 1900 when unwrapped and DateTime.MinValue when
		/// the member returns null.
		/// </summary>
		public System.DateTime CreationTime { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CreationTime"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
		}
		/// <summary>
		/// A read-write string. Assigning null passes null on to the COM member.
		/// </summary>
		public String CustomerID { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("CustomerID"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("CustomerID"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Department { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Department"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Department"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped, returned raw. Callers compare the boxed value themselves.
		/// </summary>
		public object DownloadState { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("DownloadState"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string. It is independent of the Email2 and Email3 properties, each of
		/// which is dispatched by its own member name.
		/// </summary>
		public String Email1Address { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1Address"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1Address"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Email1AddressType { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1AddressType"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1AddressType"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The getter throws if the member returns null.
		/// </summary>
		public String Email1DisplayName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1DisplayName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1DisplayName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string with no setter, so it cannot be changed through this wrapper.
		/// </summary>
		public String Email1EntryID { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email1EntryID"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write string dispatched to the Email2Address member. It mirrors Email1Address.
		/// </summary>
		public String Email2Address { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2Address"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2Address"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Email2AddressType { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2AddressType"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2AddressType"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. A write is ignored once the wrapper has been disposed.
		/// </summary>
		public String Email2DisplayName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2DisplayName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2DisplayName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string, the counterpart of Email1EntryID.
		/// </summary>
		public String Email2EntryID { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email2EntryID"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write string dispatched to the Email3Address member.
		/// </summary>
		public String Email3Address { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3Address"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3Address"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Email3AddressType { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3AddressType"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3AddressType"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, with null returned when nothing is wrapped.
		/// </summary>
		public String Email3DisplayName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3DisplayName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3DisplayName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string. Together with Email1EntryID and Email2EntryID, these are the only
		/// email members without a setter here.
		/// </summary>
		public String Email3EntryID { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Email3EntryID"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string. Each read asks the COM object again, so the value is never cached by
		/// the wrapper.
		/// </summary>
		public String EntryID { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("EntryID"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String FileAs { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("FileAs"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("FileAs"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Setting it changes only the COM member of that name; any derived
		/// name properties are recomputed by the COM object, not here.
		/// </summary>
		public String FirstName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("FirstName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("FirstName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped, returned raw, and not released by this wrapper's Dispose.
		/// </summary>
		public object FormDescription { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("FormDescription"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String FTPSite { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("FTPSite"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("FTPSite"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. It is a separate member from FirstName and LastName, and each is
		/// written by its own SetProperty call.
		/// </summary>
		public String FullName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("FullName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("FullName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string with no setter here, read fresh on every access.
		/// </summary>
		public String FullNameAndCompany { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("FullNameAndCompany"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write untyped property. The value is passed through unchanged in both directions,
		/// so the caller must supply something the COM member accepts, or the set throws.
		/// </summary>
		public object Gender { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Gender"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
			set {
				if (this.InnerObject == null)
					return;

				// No conversion is applied to the assigned object before dispatch. COM interop
				// marshals it as a variant.
				object returnObj = this.InnerObject.GetType().InvokeMember(("Gender"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Fetched with GetProperty rather than InvokeMethod, so the name is treated as a property
		/// read and its raw result is returned.
		/// </summary>
		public object GetInspector { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("GetInspector"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String GovernmentIDNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("GovernmentIDNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("GovernmentIDNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only Boolean that is false when unwrapped. A null result also reads as false
		/// through Convert.ToBoolean.
		/// </summary>
		public Boolean HasPicture { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HasPicture"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Hobby { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Hobby"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Hobby"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Its name and member are separate from HomeTelephoneNumber.
		/// </summary>
		public String Home2TelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Home2TelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Home2TelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for the combined home address, handled independently of the home
		/// address parts below.
		/// </summary>
		public String HomeAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for one home address part.
		/// </summary>
		public String HomeAddressCity { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressCity"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressCity"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String HomeAddressCountry { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressCountry"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressCountry"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Text is passed through with no format check.
		/// </summary>
		public String HomeAddressPostalCode { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressPostalCode"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressPostalCode"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Writes are dropped when nothing is wrapped.
		/// </summary>
		public String HomeAddressPostOfficeBox { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressPostOfficeBox"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressPostOfficeBox"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String HomeAddressState { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressState"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressState"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last home address part.
		/// </summary>
		public String HomeAddressStreet { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressStreet"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeAddressStreet"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String HomeFaxNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeFaxNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeFaxNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, dispatched by name on each access.
		/// </summary>
		public String HomeTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("HomeTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String IMAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("IMAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("IMAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write untyped property. The getter returns the boxed result as it is, and the
		/// setter forwards whatever object is assigned.
		/// </summary>
		public object Importance { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Importance"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Importance"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Initials { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Initials"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Initials"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The getter throws if the member returns null.
		/// </summary>
		public String InternetFreeBusyAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("InternetFreeBusyAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("InternetFreeBusyAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only Boolean. It reads false when unwrapped, so a disposed wrapper always reports
		/// false.
		/// </summary>
		public Boolean IsConflict { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("IsConflict"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String ISDNNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ISDNNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ISDNNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only Boolean converted with Convert.ToBoolean, so a numeric result such as 1
		/// reads as true.
		/// </summary>
		public Boolean IsMarkedAsTask { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("IsMarkedAsTask"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
		}
		/// <summary>
		/// Read-only and untyped. The result is passed back raw and is not tracked for release.
		/// </summary>
		public object ItemProperties { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("ItemProperties"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String JobTitle { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("JobTitle"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("JobTitle"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean. The getter defaults to false when unwrapped, and the setter boxes
		/// the bool into the argument array.
		/// </summary>
		public Boolean Journal { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Journal"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Journal"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. A non-string result from the member is turned into text by
		/// ToString.
		/// </summary>
		public String Language { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Language"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Language"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string with no setter in this wrapper.
		/// </summary>
		public String LastFirstAndSuffix { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstAndSuffix"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string following the standard getter pattern.
		/// </summary>
		public String LastFirstNoSpace { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstNoSpace"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string that returns null only when nothing is wrapped.
		/// </summary>
		public String LastFirstNoSpaceAndSuffix { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstNoSpaceAndSuffix"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string, read fresh from the COM object on each access.
		/// </summary>
		public String LastFirstNoSpaceCompany { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstNoSpaceCompany"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string following the standard getter pattern.
		/// </summary>
		public String LastFirstSpaceOnly { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstSpaceOnly"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only string, the last of the name-and-company variants here.
		/// </summary>
		public String LastFirstSpaceOnlyCompany { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastFirstSpaceOnlyCompany"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-only DateTime. When unwrapped it gives 1900-01-01; otherwise it gives whatever
		/// Convert.ToDateTime produces from the result.
		/// </summary>
		public System.DateTime LastModificationTime { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastModificationTime"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
		}
		/// <summary>
		/// A read-write string. Writing it goes through SetProperty by name like every other
		/// setter.
		/// </summary>
		public String LastName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("LastName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only string following the standard getter pattern.
		/// </summary>
		public String LastNameAndFirstName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("LastNameAndFirstName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// Read-only and untyped. The raw result is returned, and any COM object in it stays the
		/// caller's to release.
		/// </summary>
		public object Links { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Links"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string for the combined mailing address, independent of the part properties
		/// below.
		/// </summary>
		public String MailingAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for one mailing address part.
		/// </summary>
		public String MailingAddressCity { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressCity"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressCity"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String MailingAddressCountry { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressCountry"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressCountry"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, passed through with no format check.
		/// </summary>
		public String MailingAddressPostalCode { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressPostalCode"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressPostalCode"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. A write is ignored when nothing is wrapped.
		/// </summary>
		public String MailingAddressPostOfficeBox { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressPostOfficeBox"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressPostOfficeBox"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String MailingAddressState { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressState"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressState"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last mailing address part.
		/// </summary>
		public String MailingAddressStreet { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressStreet"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MailingAddressStreet"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String ManagerName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ManagerName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ManagerName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. The result is held in a local before returning, which behaves the
		/// same as returning it directly.
		/// </summary>
		public object MAPIOBJECT { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MAPIOBJECT"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj;
			}
		}
		/// <summary>
		/// A read-write untyped property whose getter returns the raw boxed result.
		/// </summary>
		public object MarkForDownload { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("MarkForDownload"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
			set {
				if (this.InnerObject == null)
					return;
				
				// Unlike most setters, this one does not keep the invoke result in a local; the
				// effect on the COM member is the same.
				this.InnerObject.GetType().InvokeMember(("MarkForDownload"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Assigning it writes the text to the COM member named MessageClass
		/// with no check here.
		/// </summary>
		public String MessageClass { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MessageClass"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MessageClass"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String MiddleName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MiddleName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MiddleName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, even though the name suggests a number: the value is neither parsed
		/// nor validated.
		/// </summary>
		public String Mileage { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Mileage"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Mileage"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String MobileTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("MobileTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("MobileTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, dispatched by name on every access.
		/// </summary>
		public String NetMeetingAlias { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("NetMeetingAlias"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("NetMeetingAlias"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String NetMeetingServer { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("NetMeetingServer"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("NetMeetingServer"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Its getter throws if the member returns null.
		/// </summary>
		public String NickName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("NickName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("NickName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean. It reads false when unwrapped, and assigning it boxes the bool for
		/// SetProperty.
		/// </summary>
		public Boolean NoAging { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("NoAging"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("NoAging"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String OfficeLocation { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OfficeLocation"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OfficeLocation"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The value is passed on as text.
		/// </summary>
		public String OrganizationalIDNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OrganizationalIDNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OrganizationalIDNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for the combined other address, handled independently of its parts
		/// below.
		/// </summary>
		public String OtherAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string for one other-address part.
		/// </summary>
		public String OtherAddressCity { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressCity"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressCity"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String OtherAddressCountry { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressCountry"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressCountry"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, passed through unchanged.
		/// </summary>
		public String OtherAddressPostalCode { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressPostalCode"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressPostalCode"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String OtherAddressPostOfficeBox { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressPostOfficeBox"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressPostOfficeBox"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Writes while unwrapped are dropped.
		/// </summary>
		public String OtherAddressState { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressState"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressState"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last other-address part.
		/// </summary>
		public String OtherAddressStreet { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressStreet"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherAddressStreet"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String OtherFaxNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherFaxNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherFaxNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, dispatched by name on each access.
		/// </summary>
		public String OtherTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("OtherTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only int. It is 0 when unwrapped, and Convert.ToInt32 also maps a null result to
		/// 0, so the two cases look alike.
		/// </summary>
		public int OutlookInternalVersion { 
			get {
				if (this.InnerObject == null)
					return 0;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OutlookInternalVersion"), BindingFlags.GetProperty, null, this.InnerObject, null);
				// Convert.ToInt32 accepts any numeric result that fits, for example a boxed long 5
				// becomes 5. A value outside the Int32 range throws OverflowException.
				return Convert.ToInt32(returnObj);
			}
		}
		/// <summary>
		/// A read-only string that returns null only when nothing is wrapped.
		/// </summary>
		public String OutlookVersion { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("OutlookVersion"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String PagerNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("PagerNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("PagerNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. The raw result is held in a local and returned, and this wrapper
		/// does not release it.
		/// </summary>
		public object Parent { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Parent"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj;
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String PersonalHomePage { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("PersonalHomePage"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("PersonalHomePage"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, read and written by name.
		/// </summary>
		public String PrimaryTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("PrimaryTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("PrimaryTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Profession { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Profession"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Profession"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. The returned object is used through late binding by the caller
		/// and is not released by Dispose.
		/// </summary>
		public object PropertyAccessor { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("PropertyAccessor"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String RadioTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("RadioTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("RadioTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Its getter throws if the member returns null.
		/// </summary>
		public String ReferredBy { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReferredBy"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReferredBy"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean. False is returned both when unwrapped and when the member yields
		/// null.
		/// </summary>
		public Boolean ReminderOverrideDefault { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderOverrideDefault"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderOverrideDefault"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean converted through Convert.ToBoolean on read and boxed on write.
		/// </summary>
		public Boolean ReminderPlaySound { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderPlaySound"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderPlaySound"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean following the same pattern as the other reminder flags.
		/// </summary>
		public Boolean ReminderSet { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderSet"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderSet"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The text is passed on without any check that it names an existing
		/// file.
		/// </summary>
		public String ReminderSoundFile { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderSoundFile"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderSoundFile"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write DateTime with the 1900-01-01 fallback when unwrapped. A date assigned while
		/// unwrapped is discarded.
		/// </summary>
		public System.DateTime ReminderTime { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderTime"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ReminderTime"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-only Boolean. After Dispose it reads false, whatever the last Save did, because
		/// the null branch answers without asking the COM object.
		/// </summary>
		public Boolean Saved { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Saved"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
		}
		/// <summary>
		/// A read-write untyped property that passes the raw value both ways. The setter discards
		/// the invoke result.
		/// </summary>
		public object SelectedMailingAddress { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("SelectedMailingAddress"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
			set {
				if (this.InnerObject == null)
					return;
				
				this.InnerObject.GetType().InvokeMember(("SelectedMailingAddress"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write untyped property. The assigned object reaches the COM member unchanged and
		/// must be a value it accepts.
		/// </summary>
		public object Sensitivity { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Sensitivity"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
			set {
				if (this.InnerObject == null)
					return;
				
				this.InnerObject.GetType().InvokeMember(("Sensitivity"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. The raw result is returned and not tracked for release.
		/// </summary>
		public object Session { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("Session"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-only int that is 0 when unwrapped or when the member returns null. Values beyond
		/// Int32 throw OverflowException.
		/// </summary>
		public int Size { 
			get {
				if (this.InnerObject == null)
					return 0;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Size"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToInt32(returnObj);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Spouse { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Spouse"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Spouse"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. It is separate from TaskSubject, which is dispatched to its own
		/// member name.
		/// </summary>
		public String Subject { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Subject"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Subject"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Suffix { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Suffix"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Suffix"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write DateTime. When unwrapped it reads 1900-01-01, and when the member returns
		/// null it reads DateTime.MinValue.
		/// </summary>
		public System.DateTime TaskCompletedDate { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskCompletedDate"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskCompletedDate"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write DateTime with the same fallbacks as TaskCompletedDate.
		/// </summary>
		public System.DateTime TaskDueDate { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskDueDate"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskDueDate"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write DateTime. An assignment made after Dispose has no effect.
		/// </summary>
		public System.DateTime TaskStartDate { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskStartDate"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskStartDate"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String TaskSubject { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskSubject"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TaskSubject"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, dispatched by name on each access.
		/// </summary>
		public String TelexNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TelexNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TelexNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String Title { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("Title"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("Title"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Typed as DateTime here, so the result goes through Convert.ToDateTime and a non-date
		/// result throws InvalidCastException or FormatException.
		/// </summary>
		public System.DateTime ToDoTaskOrdinal { 
			get {
				if (this.InnerObject == null)
					return new DateTime(1900, 1, 1);
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("ToDoTaskOrdinal"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToDateTime(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("ToDoTaskOrdinal"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String TTYTDDTelephoneNumber { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("TTYTDDTelephoneNumber"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("TTYTDDTelephoneNumber"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write Boolean. It reads false when unwrapped, and the setter boxes the bool for
		/// the COM member.
		/// </summary>
		public Boolean UnRead { 
			get {
				if (this.InnerObject == null)
					return false;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("UnRead"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return Convert.ToBoolean(returnObj);
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("UnRead"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. It is one of four sibling fields, each dispatched separately.
		/// </summary>
		public String User1 { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("User1"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("User1"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the same pattern as User1.
		/// </summary>
		public String User2 { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("User2"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("User2"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the same pattern as User1.
		/// </summary>
		public String User3 { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("User3"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("User3"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last of the four sibling fields.
		/// </summary>
		public String User4 { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("User4"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("User4"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. The getter returns the result's ToString text, so a non-string
		/// value is flattened to text.
		/// </summary>
		public String UserCertificate { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("UserCertificate"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("UserCertificate"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// Read-only and untyped. The returned object is not released by this wrapper's Dispose.
		/// </summary>
		public object UserProperties { 
			get {
				if (this.InnerObject == null)
					return null;
				
				return this.InnerObject.GetType().InvokeMember(("UserProperties"), BindingFlags.GetProperty, null, this.InnerObject, null);
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String WebPage { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("WebPage"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("WebPage"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string following the standard pattern.
		/// </summary>
		public String YomiCompanyName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiCompanyName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiCompanyName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string. Its getter throws if the member returns null.
		/// </summary>
		public String YomiFirstName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiFirstName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiFirstName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
		/// <summary>
		/// A read-write string, the last property in the class, with the same null-when-unwrapped
		/// getter and no-op setter when disposed.
		/// </summary>
		public String YomiLastName { 
			get {
				if (this.InnerObject == null)
					return null;
				
				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiLastName"), BindingFlags.GetProperty, null, this.InnerObject, null);
				return returnObj.ToString();
			}
			set {
				if (this.InnerObject == null)
					return;

				object returnObj = this.InnerObject.GetType().InvokeMember(("YomiLastName"), BindingFlags.SetProperty, null, this.InnerObject, new object[] {value});
			}
		}
	}
}
