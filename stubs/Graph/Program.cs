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
 *   /v1.0/drives/{drive}/root:{path}:/content   PUT stores a file, GET gives its bytes back
 *   GET /v1.0/drives/{drive}/root:{folder}:/children   its files and subfolders, two a page,
 *        the next page named by @odata.nextLink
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
        if (parts.Length < 3 || parts[0] != "v1.0" || (parts[1] != "users" && parts[1] != "drives"))
            return (404, GraphError("ResourceNotFound", "Resource not found."));
        if (!headers.TryGetValue("authorization", out string authorization) || authorization.Replace("Bearer ", "") != token)
            return (401, GraphError("InvalidAuthenticationToken", "Access token is empty or invalid."));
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
    readonly ConcurrentDictionary<string, byte[]> files = new(StringComparer.OrdinalIgnoreCase);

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
    /// drives/{drive}/root:{path}:/content — PUT keeps the bytes, GET gives them back.
    /// </summary>
    (int, JsonNode) DriveFile(string method, string path, string query, byte[] content)
    {
        var children = System.Text.RegularExpressions.Regex.Match(path, @"^([^/]+)/root:(.+):/children$");
        if (method == "GET" && children.Success)
            return (200, Children(children.Groups[1].Value, children.Groups[2].Value.TrimEnd('/'), query));
        var m = System.Text.RegularExpressions.Regex.Match(path, @"^([^/]+)/root:(.+):/content$");
        if (!m.Success)
            return (404, GraphError("itemNotFound", "The resource could not be found."));
        string key = m.Groups[1].Value + m.Groups[2].Value;
        if (method == "PUT")
        {
            files[key] = content;
            string name = m.Groups[2].Value.Substring(m.Groups[2].Value.LastIndexOf('/') + 1);
            return (201, new JsonObject { ["id"] = Guid.NewGuid().ToString("N"), ["name"] = name, ["size"] = content.Length, ["webUrl"] = "https://drive.example/" + name });
        }
        return files.TryGetValue(key, out byte[] bytes) ? (200, JsonValue.Create(bytes)) : (404, GraphError("itemNotFound", "The resource could not be found."));
    }

    ConcurrentQueue<JsonNode> Folder(string user, string folder) => folders.GetOrAdd(user.ToLowerInvariant() + "/" + folder, _ => new ConcurrentQueue<JsonNode>());

    /// <summary>
    /// The files right in folder and its direct subfolders, two a page from $skiptoken.
    /// </summary>
    JsonObject Children(string drive, string folder, string query)
    {
        var names = files.Keys.Where(k => k.StartsWith(drive + folder + "/", StringComparison.OrdinalIgnoreCase)).Select(k => k.Substring(drive.Length + folder.Length + 1))
            .Select(rest => rest.Contains('/') ? (name: rest.Substring(0, rest.IndexOf('/')), isFile: false) : (name: rest, isFile: true))
            .Distinct().OrderBy(n => n.name).ToList();
        int skip = int.TryParse(System.Text.RegularExpressions.Regex.Match(query, @"\$skiptoken=(\d+)").Groups[1].Value, out int n) ? n : 0;
        var page = new JsonObject
        {
            ["value"] = new JsonArray(names.Skip(skip).Take(2).Select(c => (JsonNode)new JsonObject
            {
                ["id"] = drive + folder + "/" + c.name,
                ["name"] = c.name,
                [c.isFile ? "file" : "folder"] = new JsonObject(),
            }).ToArray())
        };
        if (skip + 2 < names.Count)
            page["@odata.nextLink"] = $"https://graph.microsoft.com/v1.0/drives/{drive}/root:{folder}:/children?$skiptoken={skip + 2}";
        return page;
    }

    static JsonObject GraphError(string code, string message) => new() { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
}
