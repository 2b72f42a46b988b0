/*
 * Stand-in for the Microsoft identity platform token endpoint and Microsoft Graph (mail, contacts,
 * calendar, to-do, OneDrive files), which the code reaches at its own https addresses (login.microsoftonline.com, graph.microsoft.com). It is
 * an HTTP proxy on 127.0.0.1: a client whose proxy points here opens CONNECT tunnels, which this
 * program answers itself over TLS with a certificate it makes at start (self-signed, for the
 * tunnel's host name), so nothing leaves the machine: stubs/TlsFront.
 *   POST /{tenant}/oauth2/v2.0/token      client credentials: a bearer token for the registered
 *                                         client and secret, else 401 invalid_client
 *   POST /v1.0/users/{user}/sendMail      with a valid token: the message is kept as sent (202)
 *   POST /v1.0/users/{user}/messages      with a valid token: a draft, answered with its id (201)
 *   GET  /v1.0/users/{user}/mailFolders/{sentitems|drafts}/messages   what was kept
 *   /v1.0/users/{user}/...: contacts, contactFolders, events, calendars, todo/lists and their
 *        tasks kept in memory: GET lists them ({"value":[...]}, $filter on a single-value
 *        extended property id and value), POST creates with an id, GET/PATCH/PUT/DELETE
 *        /{id} reads, merges, replaces or removes one (404 when unknown)
 *   /v1.0/drives/{drive}/...: the drive's files and folders, kept with their ids, reached by path
 *        (root:{path}) or by id (root, items/{id}): PUT .../content stores a file (by path, with the
 *        folders on its way), GET .../content gives its bytes back, GET an item its properties,
 *        GET .../children its files and subfolders, two a page, the next named by @odata.nextLink;
 *        POST .../children makes a folder (an item of the same name is replaced), PATCH on a path
 *        with a folder facet makes the nested folders, PATCH on an item renames or moves it,
 *        DELETE removes it with what it holds, POST .../copy copies it (202), 404 when unknown
 *   GET /v1.0/sites   one site, the tenant's root; GET /v1.0/sites/root/drives   the drives used
 * The certificate (for login.microsoftonline.com and graph.microsoft.com) is its own authority;
 * with a fourth argument it is written there as PEM, for the client to trust.
 * Usage: Graph <port> <client id> <client secret> [certificate file]   (port 0: a free one);
 * prints "listening <port>".
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var graph = new GraphStandIn(args[1], args[2]);
await TlsFront.Run(int.Parse(args[0]), ["login.microsoftonline.com", "graph.microsoft.com"], args.Length > 3 ? args[3] : null, graph.Answer);

class GraphStandIn(string clientId, string clientSecret)
{
    /// <summary>
    /// The bearer token of the registered client, derived from its id and secret, so that a
    /// token stays good for a client that keeps it across restarts of the stand-in.
    /// </summary>
    readonly string token = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(clientId + "|" + clientSecret)));
    readonly ConcurrentDictionary<string, ConcurrentQueue<JsonNode>> folders = new();

    public HttpAnswer Answer(HttpRequest request)
    {
        var (status, answer) = Answer(request.Method, request.Path, request.Headers, request.Body);
        if (answer is JsonValue raw && raw.TryGetValue(out byte[] bytes))
            return new HttpAnswer(status, "application/octet-stream", bytes);
        return HttpAnswer.Json(status, answer?.ToJsonString() ?? "");
    }

    (int, JsonNode) Answer(string method, string path, Dictionary<string, string> headers, byte[] bodyBytes)
    {
        string body = Encoding.UTF8.GetString(bodyBytes);
        string query = path.Contains('?') ? Uri.UnescapeDataString(path.Substring(path.IndexOf('?') + 1)) : "";
        string[] parts = Uri.UnescapeDataString(path.Split('?')[0]).Trim('/').Split('/');
        if (method == "POST" && parts.Length == 4 && parts[1] == "oauth2" && parts[3] == "token")
        {
            var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""));
            if (form.GetValueOrDefault("client_id") != clientId || form.GetValueOrDefault("client_secret") != clientSecret || form.GetValueOrDefault("grant_type") != "client_credentials")
                return (401, new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Invalid client secret provided." });
            return (200, new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3599, ["access_token"] = token });
        }
        if (parts.Length < 2 || parts[0] != "v1.0" || (parts[1] != "users" && parts[1] != "drives" && parts[1] != "sites") || (parts.Length < 3 && parts[1] != "sites"))
            return (404, GraphError("ResourceNotFound", "Resource not found."));
        if (!headers.TryGetValue("authorization", out string authorization) || authorization.Replace("Bearer ", "") != token)
            return (401, GraphError("InvalidAuthenticationToken", "Access token is empty or invalid."));
        // one site, the tenant's root, whose document libraries are the drives used so far
        if (parts[1] == "sites" && method == "GET" && parts.Length == 2)
            return (200, new JsonObject { ["value"] = new JsonArray(new JsonObject { ["id"] = "root", ["name"] = "root", ["displayName"] = "Documents", ["isPersonalSite"] = false, ["webUrl"] = "https://drive.example/" }) });
        if (parts[1] == "sites" && method == "GET" && parts.Length == 4 && parts[2] == "root" && parts[3] == "drives")
            return (200, new JsonObject { ["value"] = new JsonArray(drives.Keys.OrderBy(d => d).Select(d => (JsonNode)new JsonObject { ["id"] = d, ["name"] = d, ["driveType"] = "documentLibrary", ["webUrl"] = "https://drive.example/" + d }).ToArray()) });
        if (parts[1] == "sites")
            return (404, GraphError("itemNotFound", "The resource could not be found."));
        if (parts[1] == "drives")
            return DriveFile(method, string.Join("/", parts.Skip(2)), query, bodyBytes);
        string user = parts[2];
        if (method == "POST" && parts.Length == 4 && parts[3] == "sendMail")
        {
            JsonNode message = JsonNode.Parse(body)["message"];
            if (message?["toRecipients"] is not JsonArray { Count: > 0 })
                return (400, GraphError("ErrorInvalidRecipients", "At least one recipient is not valid."));
            Folder(user, "sentitems").Enqueue(message.DeepClone());
            return (202, null);
        }
        if (method == "POST" && parts.Length == 4 && parts[3] == "messages")
        {
            JsonNode draft = JsonNode.Parse(body);
            draft["id"] = Guid.NewGuid().ToString("N");
            draft["isDraft"] = true;
            Folder(user, "drafts").Enqueue(draft.DeepClone());
            return (201, draft);
        }
        if (method == "GET" && parts.Length == 6 && parts[3] == "mailFolders" && parts[5] == "messages")
            return (200, new JsonObject { ["value"] = new JsonArray(Folder(user, parts[4].ToLowerInvariant()).Select(m => m.DeepClone()).ToArray()) });
        return Resource(method, user.ToLowerInvariant() + "/" + string.Join("/", parts.Skip(3)), query, body);
    }

    static readonly HashSet<string> collections = new() { "contacts", "contactFolders", "events", "calendars", "lists", "tasks" };
    readonly ConcurrentDictionary<string, ConcurrentDictionary<string, JsonObject>> resources = new();

    (int, JsonNode) Resource(string method, string path, string query, string body)
    {
        string last = path.Substring(path.LastIndexOf('/') + 1);
        bool isCollection = collections.Contains(last);
        var items = resources.GetOrAdd(isCollection ? path : path.Substring(0, path.LastIndexOf('/')), _ => new());
        JsonObject sent = body == "" ? null : JsonNode.Parse(body).AsObject();
        if (isCollection && method == "GET")
        {
            var filter = System.Text.RegularExpressions.Regex.Match(query, @"ep/id eq '(.*?)' and ep/value eq '(.*?)'\)");
            var found = items.Values.Where(item => !filter.Success || (item["singleValueExtendedProperties"] as JsonArray ?? new JsonArray())
                .Any(p => (string)p["id"] == filter.Groups[1].Value && (string)p["value"] == filter.Groups[2].Value.Replace("''", "'")));
            return (200, new JsonObject { ["value"] = new JsonArray(found.Select(i => i.DeepClone()).ToArray()) });
        }
        if (isCollection && method == "POST")
        {
            sent["id"] = Guid.NewGuid().ToString("N");
            items[(string)sent["id"]] = sent;
            return (201, sent.DeepClone());
        }
        if (!items.TryGetValue(last, out JsonObject item))
            return (404, GraphError("ErrorItemNotFound", "The specified object was not found in the store."));
        switch (method)
        {
            case "GET": return (200, item.DeepClone());
            case "DELETE": items.TryRemove(last, out _); return (204, null);
            case "PUT": sent["id"] = last; items[last] = sent; return (200, sent.DeepClone());
            case "PATCH":
                foreach (var change in sent) item[change.Key] = change.Value?.DeepClone();
                return (200, item.DeepClone());
        }
        return (405, GraphError("MethodNotAllowed", method));
    }

    /// <summary>
    /// drives/{drive}/...: the drive's items, reached by path (root:{path}[:/content|:/children])
    /// or by id (root, items/{id}[/children|/content|/copy]).
    /// </summary>
    (int, JsonNode) DriveFile(string method, string path, string query, byte[] content)
    {
        string drive = path.Split('/')[0], rest = path.Substring(drive.Length).TrimStart('/'), action = "";
        var items = drives.GetOrAdd(drive, _ => new Dictionary<string, DriveItem> { ["root"] = new DriveItem { Id = "root", Name = "root", IsFolder = true } });
        JsonObject sent = method == "PUT" || content.Length == 0 ? null : JsonNode.Parse(content).AsObject();
        lock (items)
        {
            DriveItem item;
            string itemPath = null;
            if (rest.StartsWith("root:"))
            {
                var m = System.Text.RegularExpressions.Regex.Match(rest.Substring(5), @"^(.*?)(:/(children|content))?:?$");
                itemPath = m.Groups[1].Value;
                action = m.Groups[3].Value;
                item = Find(items, itemPath);
            }
            else
            {
                string[] parts = rest.Split('/');
                string id = parts[0] == "items" && parts.Length > 1 ? parts[1] : parts[0];
                action = parts.Length > (parts[0] == "items" ? 2 : 1) ? parts[parts.Length - 1] : "";
                item = items.GetValueOrDefault(id == "root" || parts[0] == "items" ? id : "");
            }
            if (method == "PUT" && action == "content" && (item != null || itemPath != null))
            {
                bool isNew = item == null;
                if (isNew)
                {
                    DriveItem parent = Ensure(items, itemPath.Substring(0, itemPath.LastIndexOf('/')));
                    item = Add(items, parent, itemPath.Substring(itemPath.LastIndexOf('/') + 1), false);
                }
                item.Content = content;
                return (isNew ? 201 : 200, Json(drive, items, item));
            }
            if (method == "PATCH" && item == null && itemPath != null && sent?["folder"] != null)
                return (200, Json(drive, items, Ensure(items, itemPath)));
            if (item == null)
                return (404, GraphError("itemNotFound", "The resource could not be found."));
            switch (method, action)
            {
                case ("GET", "content") when !item.IsFolder:
                    return (200, JsonValue.Create(item.Content));
                case ("GET", "children") when item.IsFolder:
                    return (200, Children(drive, items, item, itemPath, query));
                case ("GET", ""):
                    return (200, Json(drive, items, item));
                case ("POST", "children") when item.IsFolder:
                    if (Child(items, item, (string)sent["name"]) is DriveItem same)
                        Remove(items, same);
                    return (201, Json(drive, items, Add(items, item, (string)sent["name"], sent["folder"] != null)));
                case ("PATCH", ""):
                    if ((string)sent["parentReference"]?["id"] is string parentId)
                    {
                        if (!items.TryGetValue(parentId, out DriveItem parent) || !parent.IsFolder)
                            return (400, GraphError("invalidRequest", "Invalid parent reference."));
                        item.ParentId = parentId;
                    }
                    item.Name = (string)sent["name"] ?? item.Name;
                    return (200, Json(drive, items, item));
                case ("DELETE", ""):
                    Remove(items, item);
                    return (204, null);
                case ("POST", "copy"):
                    string target = (string)sent["parentReference"]?["id"] ?? item.ParentId;
                    if (!items.TryGetValue(target, out DriveItem folder) || !folder.IsFolder)
                        return (400, GraphError("invalidRequest", "Invalid parent reference."));
                    Copy(items, item, folder, (string)sent["name"] ?? item.Name);
                    return (202, null);
                case ("PUT", "content") when !item.IsFolder:
                    item.Content = content;
                    return (200, Json(drive, items, item));
            }
            return (400, GraphError("invalidRequest", method + " " + action));
        }
    }

    class DriveItem
    {
        public string Id, Name, ParentId;
        public bool IsFolder;
        public byte[] Content = [];
    }

    readonly ConcurrentDictionary<string, Dictionary<string, DriveItem>> drives = new();

    static DriveItem Child(Dictionary<string, DriveItem> items, DriveItem parent, string name) =>
        items.Values.FirstOrDefault(i => i.ParentId == parent.Id && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));

    static DriveItem Find(Dictionary<string, DriveItem> items, string path) =>
        path.Split('/', StringSplitOptions.RemoveEmptyEntries).Aggregate(items["root"], (parent, name) => parent == null ? null : Child(items, parent, name));

    /// <summary>The folder at path, made with the folders missing on the way.</summary>
    static DriveItem Ensure(Dictionary<string, DriveItem> items, string path) =>
        path.Split('/', StringSplitOptions.RemoveEmptyEntries).Aggregate(items["root"], (parent, name) => Child(items, parent, name) ?? Add(items, parent, name, true));

    static DriveItem Add(Dictionary<string, DriveItem> items, DriveItem parent, string name, bool isFolder)
    {
        var item = new DriveItem { Id = Guid.NewGuid().ToString("N"), Name = name, ParentId = parent.Id, IsFolder = isFolder };
        items[item.Id] = item;
        return item;
    }

    static void Remove(Dictionary<string, DriveItem> items, DriveItem item)
    {
        foreach (DriveItem child in items.Values.Where(i => i.ParentId == item.Id).ToList())
            Remove(items, child);
        items.Remove(item.Id);
    }

    static void Copy(Dictionary<string, DriveItem> items, DriveItem item, DriveItem folder, string name)
    {
        var children = items.Values.Where(i => i.ParentId == item.Id).ToList();
        DriveItem copy = Add(items, folder, name, item.IsFolder);
        copy.Content = item.Content;
        foreach (DriveItem child in children)
            Copy(items, child, copy, child.Name);
    }

    static string PathOf(Dictionary<string, DriveItem> items, DriveItem item) =>
        item.ParentId == null ? "" : PathOf(items, items[item.ParentId]) + "/" + item.Name;

    static JsonObject Json(string drive, Dictionary<string, DriveItem> items, DriveItem item)
    {
        var json = new JsonObject
        {
            ["id"] = item.Id,
            ["name"] = item.Name,
            ["size"] = item.IsFolder ? 0 : item.Content.Length,
            ["webUrl"] = "https://drive.example/" + drive + PathOf(items, item),
            [item.IsFolder ? "folder" : "file"] = item.IsFolder ? new JsonObject { ["childCount"] = items.Values.Count(i => i.ParentId == item.Id) } : new JsonObject(),
        };
        if (item.ParentId != null)
            json["parentReference"] = new JsonObject { ["driveId"] = drive, ["id"] = item.ParentId, ["path"] = "/drive/root:" + PathOf(items, items[item.ParentId]) };
        return json;
    }

    ConcurrentQueue<JsonNode> Folder(string user, string folder) => folders.GetOrAdd(user.ToLowerInvariant() + "/" + folder, _ => new ConcurrentQueue<JsonNode>());

    /// <summary>
    /// The files and subfolders right in folder, two a page from $skiptoken.
    /// </summary>
    static JsonObject Children(string drive, Dictionary<string, DriveItem> items, DriveItem folder, string folderPath, string query)
    {
        var children = items.Values.Where(i => i.ParentId == folder.Id).OrderBy(i => i.Name).ToList();
        int skip = int.TryParse(System.Text.RegularExpressions.Regex.Match(query, @"\$skiptoken=(\d+)").Groups[1].Value, out int n) ? n : 0;
        var page = new JsonObject { ["value"] = new JsonArray(children.Skip(skip).Take(2).Select(c => (JsonNode)Json(drive, items, c)).ToArray()) };
        if (skip + 2 < children.Count)
            page["@odata.nextLink"] = folderPath != null ? $"https://graph.microsoft.com/v1.0/drives/{drive}/root:{folderPath}:/children?$skiptoken={skip + 2}"
                : $"https://graph.microsoft.com/v1.0/drives/{drive}/items/{folder.Id}/children?$skiptoken={skip + 2}";
        return page;
    }

    static JsonObject GraphError(string code, string message) => new() { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
}
