/*
 * Stand-in for the REST web services that DalsaTia.HttpClient talks to: a small HTTP server on
 * 127.0.0.1 keeping JSON objects in memory, by collection and id.
 *   GET    /{collection}        all objects, as a JSON array
 *   POST   /{collection}        stores the object with a new "id", answers it (201)
 *   GET    /{collection}/{id}   the object, or 404
 *   PUT    /{collection}/{id}   replaces it, keeping its id
 *   PATCH  /{collection}/{id}   sets the properties sent
 *   DELETE /{collection}/{id}   removes it (204), or 404
 * Usage: HttpStore <port>   (0 for a free port); prints "listening <port>".
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

int port = int.Parse(args[0]);
if (port == 0)
{
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
}
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine("listening " + port);

var store = new ConcurrentDictionary<string, ConcurrentDictionary<string, JsonObject>>();
int lastId = 0;

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    _ = Task.Run(() =>
    {
        var request = context.Request;
        string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
        var items = store.GetOrAdd(parts[0], _ => new ConcurrentDictionary<string, JsonObject>());
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        (int status, JsonNode answer) = (parts.Length, request.HttpMethod) switch
        {
            (1, "GET") => (200, new JsonArray(items.Values.Select(v => v.DeepClone()).ToArray())),
            (1, "POST") => Store(items, Interlocked.Increment(ref lastId).ToString(), JsonNode.Parse(body).AsObject(), 201),
            (2, "GET") => items.TryGetValue(parts[1], out var found) ? (200, found.DeepClone()) : NotFound(parts[1]),
            (2, "PUT") => items.ContainsKey(parts[1]) ? Store(items, parts[1], JsonNode.Parse(body).AsObject(), 200) : NotFound(parts[1]),
            (2, "PATCH") => items.TryGetValue(parts[1], out var old) ? Store(items, parts[1], Merge(old, JsonNode.Parse(body).AsObject()), 200) : NotFound(parts[1]),
            (2, "DELETE") => items.TryRemove(parts[1], out _) ? (204, null) : NotFound(parts[1]),
            _ => (405, new JsonObject { ["error"] = "method not allowed" }),
        };
        context.Response.StatusCode = status;
        if (answer != null)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
        }
        context.Response.Close();
    });
}

static (int, JsonNode) Store(ConcurrentDictionary<string, JsonObject> items, string id, JsonObject value, int status)
{
    value["id"] = id;
    items[id] = value;
    return (status, value.DeepClone());
}

static JsonObject Merge(JsonObject old, JsonObject changes)
{
    var merged = old.DeepClone().AsObject();
    foreach (var change in changes)
        merged[change.Key] = change.Value?.DeepClone();
    return merged;
}

static (int, JsonNode) NotFound(string id) => (404, new JsonObject { ["error"] = $"{id} not found" });
