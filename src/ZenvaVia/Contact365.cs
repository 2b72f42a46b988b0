/*
 * Contact365 maps a Microsoft Graph contact of one configured user, and its methods create, update
 * and look up contacts over HTTP. Each operation gets a bearer token from an Smtp instance set up
 * with OutlookStatic.Office365GraphParams. It then builds a Graph URL under users/{UserId},
 * optionally scoped to a contact folder, and sends the request through a client from
 * OutlookStatic.CreateRequest365. Failures return null and put the message in LastError for the
 * instance methods, or in an error output or tuple element for the static ones. Synchronous and
 * async versions build the same URLs and request bodies.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ValreZo;
using DravaNix;
using System.Threading.Tasks;
namespace ZenvaVia
{
	public partial class Contact365 : BaseClass365
	{
		/// <summary>
		/// Selects between create and update in Save: a null or empty id means POST of a new
		/// contact, otherwise PATCH of that contact. Newtonsoft writes these property names
		/// unchanged, so their casing is the JSON field name.
		/// </summary>
		public string id { get; set; }
		public string givenName { get; set; }
		public string surname { get; set; }
		public string companyName { get; set; }
		public string department { get; set; }
		public string jobTitle { get; set; }
		public string title { get; set; }
		public string mobilePhone { get; set; }
		public List<Smtp.MessageRoot.EmailAddress> emailAddresses { get; set; }
		public List<string> businessPhones { get; set; }     // Array of business phone numbers. 
		public List<string> homePhones { get; set; }
		public List<string> categories { get; set; }
		public List<string> children { get; set; }
		public PhysicalAddress homeAddress { get; set; }
		public PhysicalAddress businessAddress { get; set; }
		public PhysicalAddress otherAddress { get; set; }
		public string personalNotes { get; set; }
		public string phoneNuprofessionmber { get; set; }
		public class PhysicalAddress
		{
			public string city { get; set; }
			public string countryOrRegion { get; set; }
			public string postalCode { get; set; }
			public string state { get; set; }
			public string street { get; set; }
		}

		/// <summary>
		/// Returns the contact deserialized from the response, a new instance rather than this, or
		/// null with LastError set. Example: parentFolderId "abc" and id "x" give
		/// .../users/{UserId}/contactFolders/abc/contacts/x, sent as PATCH.
		/// </summary>
		public Contact365 Save(string mercatorId = null, string parentFolderId = null)
		{
			ManageMercatorId(mercatorId);

			Smtp Smtp = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

			string token = Smtp.GetTokenOffice365Graph(out string error);
			if (token == null)
			{
				LastError = "GetTokenOffice365Graph : " + error;
				return null;
			}
			// The prefix and trailing slash are added only for a non-empty folder id, so an
			// omitted folder interpolates as nothing and the URL is users/{UserId}/contacts.
			if (!string.IsNullOrEmpty(parentFolderId)) parentFolderId = "contactFolders/" + parentFolderId + "/";
			string url = $@"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{parentFolderId}contacts";
			if (!string.IsNullOrEmpty(id)) url += "/" + id;

			DalsaTia.HttpClient cl = OutlookStatic.CreateRequest365(url, token);
			// NullValueHandling.Ignore leaves every null property out of the body, so unset fields
			// are not sent at all in either POST or PATCH.
			string serializedData = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings()
			{
				NullValueHandling = NullValueHandling.Ignore
			});

			Contact365 Contact365 = cl.PostPatchData<Contact365>(string.IsNullOrEmpty(id) ? ValreZoClass.PostPachEnum.Post : ValreZoClass.PostPachEnum.Patch,
				serializedData, out error);
			// A non-null error marks failure even if a value came back.
			if (error != null)
			{
				LastError = error;
				return null;
			}
			return Contact365;
		}

		/// <summary>
		/// Mirrors Save; both awaited calls return tuples whose Item1 is the result and Item2 the
		/// error text.
		/// </summary>
		public async Task<Contact365> SaveAsync(string mercatorId = null, string parentFolderId = null)
		{
			ManageMercatorId(mercatorId);

			Smtp Smtp = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

			var tokenResult = await Smtp.GetTokenOffice365GraphAsync();
			if (tokenResult.Item1 == null)
			{
				LastError = "GetTokenOffice365Graph : " + tokenResult.Item2;
				return null;
			}
			string token = tokenResult.Item1;

			if (!string.IsNullOrEmpty(parentFolderId)) parentFolderId = "contactFolders/" + parentFolderId + "/";
			string url = $@"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{parentFolderId}contacts";
			if (!string.IsNullOrEmpty(id)) url += "/" + id;

			DalsaTia.HttpClient cl = OutlookStatic.CreateRequest365(url, token);
			string serializedData = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings()
			{
				NullValueHandling = NullValueHandling.Ignore
			});

			var saveResult = await cl.PostPatchDataAsync<Contact365>(string.IsNullOrEmpty(id) ? ValreZoClass.PostPachEnum.Post : ValreZoClass.PostPachEnum.Patch,
				serializedData);
			if (saveResult.Item2 != null)
			{
				LastError = saveResult.Item2;
				return null;
			}
			return saveResult.Item1;
		}
		/// <summary>
		/// Returns the first contact whose single-value extended property with id idPropMercatorId
		/// equals mercatorid, or null when none matches or a call fails. Null or whitespace input
		/// throws before any token request.
		/// </summary>
		public static Contact365 FindByMercatorId(string mercatorid, out string error, string parentFolderId = null)
		{
			if (string.IsNullOrWhiteSpace(mercatorid)) throw new System.ArgumentNullException("MercatorId is null or empty!");

			CheckParams();

			Smtp Smtp = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

			string token = Smtp.GetTokenOffice365Graph(out error);
			if (token == null)
			{
				error = "GetTokenOffice365Graph : " + error;
				return null;
			}
			if (!string.IsNullOrEmpty(parentFolderId)) parentFolderId = "contactFolders/" + parentFolderId + "/";
			// The filter is written already percent-encoded: spaces in the property id become %20,
			// and the value has trailing whitespace trimmed and is path-encoded. The literal "$"
			// ends the first string, so the query reads contacts?$filter=....
			string url = $@"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{parentFolderId}contacts?$" +
				string.Format("filter=singleValueExtendedProperties%2FAny(ep%3A%20ep%2Fid%20eq%20'{0}'%20and%20ep%2Fvalue%20eq%20'{1}')", idPropMercatorId.Replace(" ", "%20"), System.Web.HttpUtility.UrlPathEncode(mercatorid.TrimEnd()));
			DalsaTia.HttpClient cl = OutlookStatic.CreateRequest365(url, token);

			Contact365Collection Contact365Collection = cl.GetData<Contact365Collection>(out error);
			if (error != null) return null;

			// FirstOrDefault yields null when nothing matched, and any extra matches are ignored.
			return Contact365Collection.value.FirstOrDefault();
		}

		/// <summary>
		/// Same query as FindByMercatorId, with the result and error returned together; error is
		/// null on success.
		/// </summary>
		public static async Task<(Contact365 data, string error)> FindByMercatorIdAsync(string mercatorid, string parentFolderId = null)
		{
			if (string.IsNullOrWhiteSpace(mercatorid)) throw new System.ArgumentNullException("MercatorId is null or empty!");
			CheckParams();

			Smtp Smtp = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

			var res1 = await Smtp.GetTokenOffice365GraphAsync();
			string error = res1.Item2;
			if (res1.Item1 == null)
			{
				error = "GetTokenOffice365Graph : " + error;
				return (null, error);
			}
			string token = res1.Item1;
			
			if (!string.IsNullOrEmpty(parentFolderId)) parentFolderId = "contactFolders/" + parentFolderId + "/";
			string url = $@"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{parentFolderId}contacts?$" +
				string.Format("filter=singleValueExtendedProperties%2FAny(ep%3A%20ep%2Fid%20eq%20'{0}'%20and%20ep%2Fvalue%20eq%20'{1}')", idPropMercatorId.Replace(" ", "%20"), System.Web.HttpUtility.UrlPathEncode(mercatorid.TrimEnd()));
			DalsaTia.HttpClient cl = OutlookStatic.CreateRequest365(url, token);

			var res2 = await cl.GetDataAsync<Contact365Collection>();
			error = res2.Item2;
			if (error != null) return (null, error);

			Contact365Collection Contact365Collection = res2.Item1;
			return (Contact365Collection.value.FirstOrDefault(), null);
		}
		/// <summary>
		/// Lists the configured user's contact folders; unlike the other calls, this URL takes no
		/// folder scope.
		/// </summary>
		public static Folder365Collection ListFolders(out string error)
		{
			CheckParams();

			Smtp Smtp = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

			string token = Smtp.GetTokenOffice365Graph(out error);
			if (token == null)
			{
				error = "GetTokenOffice365Graph : " + error;
				return null;
			}
			string url = @"https://graph.microsoft.com/v1.0/users/" + OutlookStatic.Office365GraphParams.UserId + "/contactFolders";
			DalsaTia.HttpClient cl = OutlookStatic.CreateRequest365(url, token);

			Folder365Collection Folder365Collection = cl.GetData<Folder365Collection>(out error);
			if (error != null) return null;

			return Folder365Collection;
		}
		/// <summary>
		/// Newtonsoft uses this public constructor when deserializing, so OnCreate also runs for
		/// every contact built from a Graph response.
		/// </summary>
		public Contact365()
		{
			OnCreate();
		}
	}
    
}
