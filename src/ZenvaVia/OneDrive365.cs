/*
 * Wraps Microsoft Graph v1.0 drive endpoints to list sites and their drives, and to create, read,
 * upload, download, rename, move, copy and delete drive items. Each operation follows the same
 * path. It asks DravaNix.Smtp for a Graph access token built from the shared
 * OutlookStatic.Office365GraphParams, then builds a request URL and gets a client from
 * OutlookStatic.CreateRequest365. That client sends the HTTP verb and deserializes the JSON reply
 * into one of the nested model classes. Items are addressed either by path under the drive root
 * (root:/path) or by item id (items/{id}). Synchronous methods report failure through an out error
 * string, and async ones return a (result, error) tuple.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MercatorApi;
using PelnoVik;
using ValreZo;
using DalsaTia;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace ZenvaVia
{
    /// <summary>
    /// The class has no fields, so every method fetches its own token and builds its own client;
    /// nothing is cached between calls and no call depends on an earlier one.
    /// </summary>
    public class OneDrive365
    {
        public enum ConflictBehaviorEnum
        {
            replace,
            fail,
            rename
        }

        /// <summary>
        /// Deserialization shape for one entry of the sites/{id}/drives listing; property names
        /// mirror the Graph JSON keys.
        /// </summary>
        public class Drive
        {
            public class CreatedBy
            {
                public User user { get; set; }
            }

            public class Group
            {
                public string displayName { get; set; }
                public string id { get; set; }
            }

            public class LastModifiedBy
            {
                public User user { get; set; }
            }

            /// <summary>
            /// Here the owner is a group, not a user, so only group.displayName and group.id are
            /// read.
            /// </summary>
            public class Owner
            {
                public Group group { get; set; }
            }

            /// <summary>
            /// Figures from the drive's quota facet, held as long because drive totals can exceed
            /// Int32.MaxValue.
            /// </summary>
            public class Quota
            {
                public long deleted { get; set; }
                public long remaining { get; set; }
                public string state { get; set; }
                public long total { get; set; }
                public long used { get; set; }
            }

            public class User
            {
                public string displayName { get; set; }
            }

            public CreatedBy createdBy { get; set; }
            public DateTime createdDateTime { get; set; }
            public string description { get; set; }
            public string driveType { get; set; }
            public string id { get; set; }
            public LastModifiedBy lastModifiedBy { get; set; }
            public DateTime lastModifiedDateTime { get; set; }
            public string name { get; set; }
            public Owner owner { get; set; }
            public Quota quota { get; set; }
            public string webUrl { get; set; }
        }

        public class DriveCollection
        {
            [JsonProperty("@odata.context")]
            public string odatacontext { get; set; }
            public List<Drive> value { get; set; }
        }

        /// <summary>
        /// Request body for creating a folder with POST to .../children; it is serialized in
        /// CreateFolderAtRoot with null values omitted.
        /// </summary>
        public class FolderData
        {
            /// <summary>
            /// Has no members, so it serializes as {}; the presence of this empty folder facet is
            /// what marks the new item as a folder rather than a file.
            /// </summary>
            public class Folder
            {
            }

            public string name { get; set; }
            public Folder folder { get; set; }
            /// <summary>
            /// StringEnumConverter writes the enum name instead of its number, so replace is sent
            /// as "replace" rather than 0.
            /// </summary>
            [JsonProperty("@microsoft.graph.conflictBehavior"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public ConflictBehaviorEnum microsoftgraphconflictBehavior { get; set; }
        }

        /// <summary>
        /// Reply to folder creation in CreateFolderAtRoot and CreateNestedFolders;
        /// parentReference.path gives where the new folder sits.
        /// </summary>
        public class FolderReponse
        {
            public class CreatedBy
            {
                public User user { get; set; }
            }

            public class Folder
            {
                public int childCount { get; set; }
            }

            public class LastModifiedBy
            {
                public User user { get; set; }
            }

            public class ParentReference
            {
                public string driveId { get; set; }
                public string id { get; set; }
                public string path { get; set; }
            }

            public class User
            {
                public string displayName { get; set; }
                public string id { get; set; }
            }

            public CreatedBy createdBy { get; set; }
            public DateTime createdDateTime { get; set; }
            public string eTag { get; set; }
            public string id { get; set; }
            public LastModifiedBy lastModifiedBy { get; set; }
            public DateTime lastModifiedDateTime { get; set; }
            public string name { get; set; }
            public ParentReference parentReference { get; set; }
            public int size { get; set; }
            public Folder folder { get; set; }
        }

        /// <summary>
        /// Subset of the item returned after a content PUT; Json.NET skips JSON keys with no
        /// matching property, so only id, name and webUrl are kept.
        /// </summary>
        public class UploadResponse
        {
            public string id { get; set; }
            public string name { get; set; }
            public string webUrl { get; set; }
        }

        /// <summary>
        /// The nested SiteCollection here holds only a hostname. It is a different type from the
        /// outer SiteCollection list wrapper further down, even though the names are the same.
        /// </summary>
        public class Site
        {
            public class SiteCollection
            {
                public string hostname { get; set; }
            }

            public DateTime createdDateTime { get; set; }
            public string displayName { get; set; }
            public string id { get; set; }
            public bool isPersonalSite { get; set; }
            public string name { get; set; }
            public SiteCollection siteCollection { get; set; }
            public string webUrl { get; set; }
        }

        /// <summary>
        /// List wrapper for GET /sites; ListSites returns its value as an array.
        /// </summary>
        public class SiteCollection
        {
            [JsonProperty("@odata.context")]
            public string odatacontext { get; set; }
            public List<Site> value { get; set; }
        }

        public static Site[] ListSites(out string error)
        {
            // GetTokenOffice365Graph fills error itself; on a null token the method returns null
            // and leaves error as the token call set it, with no prefix added.
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            var http = OutlookStatic.CreateRequest365("https://graph.microsoft.com/v1.0/sites", token);
            var sites = http.GetData<SiteCollection>(out error);
            // GetData returns null on a failed request, and ?. turns that into a null result
            // instead of an exception; error then holds the request's message.
            return sites?.value.ToArray();
        }

        /// <summary>
        /// Bundles the site id, drive id and base folder that locate one OneDrive area, and maps
        /// local-style paths to drive-relative ones under that folder.
        /// </summary>
        public class OneDriveIdDescriptor
        {
            public string IdSite { get; set; }
            public string IdDrive { get; set; }
            public string Folder { get; set; }

            /// <summary>
            /// Throws rather than returning null when Api.IsPathForOneDriveFileView rejects the
            /// path, so callers must catch or check first.
            /// </summary>
            public string ToOneDrivePath(string path)
            {
                if (!Api.IsPathForOneDriveFileView(path)) throw new Exception($"Path \"{path}\" not for OneDrive!");

                // Drops the first character of path, turns backslashes into forward slashes and
                // prefixes Folder. The '#' replacement runs over the whole string, Folder
                // included, because a raw '#' would start a URL fragment and cut the path short.
                // For Folder "Docs" and a path whose text after the first character is
                // "sub\a#1.txt", the result is "Docs/sub/a%231.txt".
                return (Folder + "/" + path.Substring(1).Replace("\\", "/")).Replace("#", "%23");
            }

            /// <summary>
            /// True only when the shared Graph params are set and all three ids are non-empty;
            /// ToOneDrivePath does not consult this, so callers check it themselves.
            /// </summary>
            public bool IsValid
            {
                get => OutlookStatic.Office365GraphParams != null && !String.IsNullOrEmpty(IdSite) && !String.IsNullOrEmpty(IdDrive) && !String.IsNullOrEmpty(Folder);
            }
        }

        public class FileProperties
        {
            [JsonProperty("@odata.context")]
            public string odatacontext { get; set; }
            [JsonProperty("@microsoft.graph.downloadUrl")]
            public string microsoftgraphdownloadUrl { get; set; }
            public FolderContent.CreatedBy createdBy { get; set; }
            public DateTime createdDateTime { get; set; }
            public string cTag { get; set; }
            public string eTag { get; set; }
            public FolderContent.File file { get; set; }
            public FolderContent.FileSystemInfo fileSystemInfo { get; set; }
            public string id { get; set; }
            public FolderContent.LastModifiedBy lastModifiedBy { get; set; }
            public DateTime lastModifiedDateTime { get; set; }
            public string name { get; set; }
            public FolderContent.ParentReference parentReference { get; set; }
            public FolderContent.Shared shared { get; set; }
            public long size { get; set; }
            public string webUrl { get; set; }
        }

        /// <summary>
        /// One page of a folder's children; after GetFolderContent has merged the pages, value
        /// holds the items from every page.
        /// </summary>
        public class FolderContent
        {
            public class Application
            {
                public string displayName { get; set; }
                public string id { get; set; }
            }

            /// <summary>
            /// Either user or application may be set, depending on whether a person or an app
            /// created the item.
            /// </summary>
            public class CreatedBy
            {
                public User user { get; set; }
                public Application application { get; set; }
            }

            /// <summary>
            /// Present only on files; GetFolderContent uses file != null to tell files from other
            /// items when filtering.
            /// </summary>
            public class File
            {
                public Hashes hashes { get; set; }
                public string mimeType { get; set; }
            }

            public class FileSystemInfo
            {
                public DateTime createdDateTime { get; set; }
                public DateTime lastModifiedDateTime { get; set; }
            }

            /// <summary>
            /// Folder facet, set for folders; childCount is the number of direct children Graph
            /// reports.
            /// </summary>
            public class Folder
            {
                public int childCount { get; set; }
            }

            public class Hashes
            {
                public string quickXorHash { get; set; }
            }

            public class Image
            {
                public int height { get; set; }
                public int width { get; set; }
            }

            public class LastModifiedBy
            {
                public User user { get; set; }
                public Application application { get; set; }
            }

            public class ParentReference
            {
                public string driveId { get; set; }
                public string driveType { get; set; }
                public string id { get; set; }
                public string name { get; set; }
                public string path { get; set; }
                public string siteId { get; set; }
            }

            public class Photo
            {
                public DateTime alternateTakenDateTime { get; set; }
            }

            public class Shared
            {
                public string scope { get; set; }
            }

            public class User
            {
                public string displayName { get; set; }
                public string email { get; set; }
                public string id { get; set; }
            }

            /// <summary>
            /// One child item. image and photo stay null unless Graph includes those facets for the
            /// item.
            /// </summary>
            public class Value
            {
                public CreatedBy createdBy { get; set; }
                public DateTime createdDateTime { get; set; }
                public string cTag { get; set; }
                public string eTag { get; set; }
                public FileSystemInfo fileSystemInfo { get; set; }
                public Folder folder { get; set; }
                public string id { get; set; }
                public LastModifiedBy lastModifiedBy { get; set; }
                public DateTime lastModifiedDateTime { get; set; }
                public string name { get; set; }
                public ParentReference parentReference { get; set; }
                public Shared shared { get; set; }
                public long size { get; set; }
                public string webUrl { get; set; }
                [JsonProperty("@microsoft.graph.downloadUrl")]
                public string microsoftgraphdownloadUrl { get; set; }
                public File file { get; set; }
                public Image image { get; set; }
                public Photo photo { get; set; }
            }

            [JsonProperty("@odata.context")]
            public string odatacontext { get; set; }
            /// <summary>
            /// Full URL of the next page; it is null or empty on the last page, which is what ends
            /// the paging loops.
            /// </summary>
            [JsonProperty("@odata.nextLink")]
            public string odatanextlink { get; set; }
            public List<Value> value { get; set; }
        }

        /// <summary>
        /// Body for the rename, move and copy calls. The parameterless constructor leaves
        /// parentReference null, and the id constructor sets only the new parent's id.
        /// </summary>
        public class ChangeRequest
        {
            public class ParentReference
            {
                public string id { get; set; }
            }

            public string name { get; set; }
            public ParentReference parentReference { get; set; }

            public ChangeRequest() { }

            public ChangeRequest(string id)
            {
                parentReference = new ChangeRequest.ParentReference() { id = id };
            }
        }


        /// <summary>
        /// Lists the drives of one site via GET /sites/{siteId}/drives, with siteId placed into the
        /// URL as given; it returns null on a token or request failure.
        /// </summary>
        public static Drive[] ListDrives(string siteId, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            string requestUrl = "https://graph.microsoft.com/v1.0/sites/" + siteId + "/drives";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            var drive = http.GetData<DriveCollection>(out error);

            return drive?.value.ToArray();
        }

        /// <summary>
        /// Creates folderName directly under the drive root by POSTing to root/children; with
        /// conflict behaviour replace, an existing item of that name is replaced instead of the
        /// call failing.
        /// </summary>
        public static FolderReponse CreateFolderAtRoot(string driveId, string folderName, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/root/children";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            var folderData = new FolderData
            {
                name = folderName,
                folder = new FolderData.Folder(),
                microsoftgraphconflictBehavior = ConflictBehaviorEnum.replace
            };
            // Nulls are dropped, but every property is set here, so the body is
            // {"name":...,"folder":{},"@microsoft.graph.conflictBehavior":"replace"}.
            string json = JsonConvert.SerializeObject(folderData, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var folder = http.PostData<FolderReponse>(json, out error);
            return folder;
        }

        /// <summary>
        /// Addresses the target by path (root:/a/b) and PATCHes a body holding only an empty folder
        /// facet, so the whole nested path travels in one URL and one request.
        /// </summary>
        public static FolderReponse CreateNestedFolders(string driveId, string nestedFolders, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            // Graph's root: syntax needs the path to start with '/'; "a/b" becomes "/a/b", giving
            // .../root:/a/b.
            if (!nestedFolders.StartsWith("/")) nestedFolders = "/" + nestedFolders;
            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/root:" + nestedFolders;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            var json = "{ \"folder\": {} }";
            var folder = http.PostPatchData<FolderReponse>(ValreZoClass.PostPachEnum.PATCH, json, out error);
            return folder;
        }

        /// <summary>
        /// Writes fileContent to the given path with one PUT to root:{path}:/content, sending the
        /// whole array as a single request body.
        /// </summary>
        public static UploadResponse UploadFile(string driveId, string fileNameAndPath, byte[] fileContent, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            if (!fileNameAndPath.StartsWith("/")) fileNameAndPath = "/" + fileNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{fileNameAndPath}:/content";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            // The body is raw bytes, not JSON, so the content type must be set before
            // PostPatchData sends it.
            http.ContentType = "application/octet-stream";
            var response = http.PostPatchData<UploadResponse>(ValreZoClass.PostPachEnum.PUT, fileContent, out error);
            return response;
        }

        /// <summary>
        /// Async twin of UploadFile. A token failure comes back in the tuple prefixed with
        /// "GetTokenOffice365Graph : ", whereas the sync version leaves error as the token call set
        /// it.
        /// </summary>
        public static async Task<(UploadResponse,string)> UploadFileAsync(string driveId, string fileNameAndPath, byte[] fileContent)
        {
            var (token, tokenError) = await new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365GraphAsync();
            if (token == null)
            {
                return (null, "GetTokenOffice365Graph : " + tokenError);
            }

            if (!fileNameAndPath.StartsWith("/")) fileNameAndPath = "/" + fileNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{fileNameAndPath}:/content";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            http.ContentType = "application/octet-stream";
            return await http.PostPatchDataAsync<UploadResponse>(ValreZoClass.PostPachEnum.PUT, fileContent);
        }

        /// <summary>
        /// GETs root:{path}:/content and returns the body through BytesContainer.Bytes, or null
        /// with error set when the token or request fails.
        /// </summary>
        public static byte[] DownloadFile(string driveId, string fileNameAndPath, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            if (!fileNameAndPath.StartsWith("/")) fileNameAndPath = "/" + fileNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{fileNameAndPath}:/content";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);

            return http.GetData<BytesContainer>(out error)?.Bytes;
        }

        /// <summary>
        /// Async twin of DownloadFile; the tuple pairs the bytes (null on failure) with the
        /// request's error text.
        /// </summary>
        public static async Task<(byte[],string)> DownloadFileAsync(string driveId, string fileNameAndPath)
        {
            var (token, tokenError) = await new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365GraphAsync();
            if (token == null)
            {
                return (null, "GetTokenOffice365Graph : " + tokenError);
            }

            if (!fileNameAndPath.StartsWith("/")) fileNameAndPath = "/" + fileNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{fileNameAndPath}:/content";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);

            var (bytesContainer,error) = await http.GetDataAsync<BytesContainer>();
            return (bytesContainer?.Bytes,error);
        }

        /// <summary>
        /// Uses the same path addressing as DownloadFile but without :/content, so Graph returns
        /// the item's metadata instead of its bytes.
        /// </summary>
        public static FileProperties FileInfo(string driveId, string fileNameAndPath, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            if (!fileNameAndPath.StartsWith("/")) fileNameAndPath = "/" + fileNameAndPath;
            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/root:" + fileNameAndPath;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);

            return http.GetData<FileProperties>(out error);
        }

        /// <summary>
        /// Deletes by item id, not by path. The reply body is discarded, and success is judged only
        /// by DeleteData leaving error null.
        /// </summary>
        public static bool DeleteItem(string driveId, string itemId, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }

            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/items/" + itemId;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            _ = http.DeleteData<StringContainer>(out error);
            return error == null;
        }

        /// <summary>
        /// Async twin of DeleteItem: true together with a null error means the delete request
        /// succeeded.
        /// </summary>
        public static async Task<(bool,string)> DeleteItemAsync(string driveId, string itemId)
        {
            var (token, tokenError) = await new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365GraphAsync();
            if (token == null)
            {
                return (false, "GetTokenOffice365Graph : " + tokenError);
            }

            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/items/" + itemId;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            var (_,error) = await http.DeleteDataAsync<StringContainer>();
            return (error==null,error);
        }

        /// <summary>
        /// PATCHes items/{id} with a ChangeRequest built by the parameterless constructor, so only
        /// the name is filled in.
        /// </summary>
        public static bool RenameItem(string driveId, string itemId, string newName, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }

            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/items/" + itemId;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            _ = http.PostPatchData<StringContainer>(ValreZoClass.PostPachEnum.PATCH, Api.JsonConvertSerializeObject(new ChangeRequest() { name = newName }, true), out error);
            return error == null;
        }

        /// <summary>
        /// Sends whatever the caller put into changeRequest (name, parentReference or both), so a
        /// rename and a move can be done in one PATCH.
        /// </summary>
        public static bool ChangeItem(string driveId, string itemId, ChangeRequest changeRequest, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }
            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/items/" + itemId;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            _ = http.PostPatchData<StringContainer>(ValreZoClass.PostPachEnum.PATCH, Api.JsonConvertSerializeObject(changeRequest, true), out error);
            return error == null;
        }

        /// <summary>
        /// POSTs targetInfo to items/{id}/copy, whose name and parentReference give the copy's name
        /// and destination folder. A true result only means the request returned no error; nothing
        /// about the copy is read back.
        /// </summary>
        public static bool CopyItem(string driveId, string itemId, ChangeRequest targetInfo, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/items/{itemId}/copy";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            _ = http.PostData<StringContainer>(Api.JsonConvertSerializeObject(targetInfo, true), out error);
            return error == null;
        }


        /// <summary>
        /// Moves an item by PATCHing a ChangeRequest built from newParentId, which sets only
        /// parentReference.id.
        /// </summary>
        public static bool ChangeParentFolder(string driveId, string itemId, string newParentId, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }
            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/items/" + itemId;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            _ = http.PostPatchData<StringContainer>(ValreZoClass.PostPachEnum.PATCH, Api.JsonConvertSerializeObject(new ChangeRequest(newParentId), true), out error);
            return error == null;
        }

        /// <summary>
        /// Replaces the bytes of an existing item found by id, using the same octet-stream PUT as
        /// UploadFile, which finds its target by path instead.
        /// </summary>
        public static bool UpdateFileContent(string driveId, string itemId, byte[] fileContent, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return false;
            }
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/items/{itemId}/content";
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            http.ContentType = "application/octet-stream";
            _ = http.PostPatchData<StringContainer>(ValreZoClass.PostPachEnum.PUT, fileContent, out error);
            return error == null;
        }


        /// <summary>
        /// Offers three public choices: no filter, folders only, or a file-name mask. None of the
        /// overloads passes both onlydir and a mask, so onlydir taking precedence in the private
        /// method never discards a mask.
        /// </summary>
        public static FolderContent GetFolderContent(string driveId, string folderNameAndPath, out string error) =>
                GetFolderContent(driveId, folderNameAndPath, false, null, out error);

        public static FolderContent GetFolderContent(string driveId, string folderNameAndPath, bool onlydir, out string error) =>
            GetFolderContent(driveId, folderNameAndPath, onlydir, null, out error);

        public static FolderContent GetFolderContent(string driveId, string folderNameAndPath, string mask, out string error) =>
            GetFolderContent(driveId, folderNameAndPath, false, mask, out error);

        static FolderContent GetFolderContent(string driveId, string folderNameAndPath, bool onlydir, string mask, out string error)
        {
            string token = new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365Graph(out error);
            if (token == null)
            {
                string t = "GetTokenOffice365Graph : " + error;
                return null;
            }

            // "Docs/Reports" becomes "/Docs/Reports", giving .../root:/Docs/Reports:/children.
            if (!folderNameAndPath.StartsWith("/")) folderNameAndPath = "/" + folderNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{folderNameAndPath}:/children";
            DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(requestUrl, token);
            // fc holds the first page and collects the rest; isFirst decides whether a fetched
            // page becomes fc or is appended to it.
            FolderContent fc = null;
            FolderContent fcnext = null;
            bool isFirst = true;

            while (true)
            {
                fcnext = http.GetData<FolderContent>(out error);
                // A failed page returns null for the whole listing, throwing away pages already
                // read; error then holds the failing request's message.
                if (fcnext == null) return null;
                if (isFirst)
                {
                    isFirst = false;
                    fc = fcnext;
                }
                else
                {
                    // Later pages' items are appended to the first page object, so after merging
                    // fc.odatanextlink still holds the first page's link.
                    fc.value.AddRange(fcnext.value);
                }

                if (string.IsNullOrEmpty(fcnext.odatanextlink))
                    break;
                // The next link is a complete URL, so it replaces the request rather than being
                // appended; the same token serves every page. For three pages this makes three
                // GetData calls and two appends.
                http = OutlookStatic.CreateRequest365(fcnext.odatanextlink, token);
            }

            // onlydir takes precedence over mask; it removes every item with a file facet and
            // keeps all the rest.
            if (onlydir)
            {
                // ToArray snapshots the matches first, because removing from fc.value while
                // enumerating it would throw InvalidOperationException.
                foreach (FolderContent.Value item in fc.value.Where(i => i.file != null).ToArray())
                {
                    fc.value.Remove(item);
                }
            }
            else if (!String.IsNullOrEmpty(mask))
            {
                // Only files are tested against the mask; items without a file facet are never
                // removed here, whatever their name.
                foreach (var item in fc.value.Where(i => i.file != null && !Api.MatchWildCards(i.name, mask)).ToArray())
                {
                    fc.value.Remove(item);
                }
            }
            return fc;
        }

        /// <summary>
        /// Async version of the paging loop, with no onlydir or mask filtering. A failed page
        /// returns that page's own tuple, which discards the pages read before it.
        /// </summary>
        public static async Task<(FolderContent,string)> GetFolderContentAsync(string driveId, string folderNameAndPath) 
        {
            var (token, tokenError) = await new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365GraphAsync();
            if (token == null)
            {
                return (null, "GetTokenOffice365Graph : " + tokenError);
            }

            if (!folderNameAndPath.StartsWith("/")) folderNameAndPath = "/" + folderNameAndPath;
            string requestUrl = $"https://graph.microsoft.com/v1.0/drives/{driveId}/root:{folderNameAndPath}:/children";
            DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(requestUrl, token);
            (FolderContent Result, string Error) fc = (null, null);
            (FolderContent Result, string Error) fcnext = (null, null);
            bool isFirst = true;

            while (true)
            {
                fcnext = await http.GetDataAsync<FolderContent>();
                if (fcnext.Result==null) return fcnext;

                if (isFirst)
                {
                    isFirst = false;
                    // fc takes the first page's whole tuple, so that page's Error slot is what the
                    // caller receives at the end.
                    fc=fcnext;
                }
                else
                {
                    fc.Result.value.AddRange(fcnext.Result.value);
                }

                if (string.IsNullOrEmpty(fcnext.Result.odatanextlink))
                    break;
                http = OutlookStatic.CreateRequest365(fcnext.Result.odatanextlink, token);
            }

            return fc;
        }

        /// <summary>
        /// Async twin of CreateNestedFolders, with the same leading-slash rule and the same PATCH
        /// body.
        /// </summary>
        public static async Task<(FolderReponse,string)> CreateNestedFoldersAsync(string driveId, string nestedFolders)
        {
            var (token, tokenError) = await new DravaNix.Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams }.GetTokenOffice365GraphAsync();
            if (token == null)
            {
                return (null, "GetTokenOffice365Graph : " + tokenError);
            }

            if (!nestedFolders.StartsWith("/")) nestedFolders = "/" + nestedFolders;
            string requestUrl = "https://graph.microsoft.com/v1.0/drives/" + driveId + "/root:" + nestedFolders;
            var http = OutlookStatic.CreateRequest365(requestUrl, token);
            var json = "{ \"folder\": {} }";
            return await http.PostPatchDataAsync<FolderReponse>(ValreZoClass.PostPachEnum.PATCH, json);
        }

    }
}
