/*
 * Stand-in for the push notification services that CalvoRia.NotificationClient reaches at its own
 * https addresses, through stubs/TlsFront:
 *   POST restapi.vendor.example/api/Oauth2Token   {Guid, Oauth2TokenType, Hash}: a bearer token
 *        when Hash is the SHA-256 of the request's salted guid, else an Error
 *   POST fcm.googleapis.com/v1/projects/{project}/messages:send   with a bearer token it gave:
 *        the message to a registered device token is delivered ({"name": ...}); an unknown token
 *        is answered 404 NotRegistered
 *   POST restapi.pushgateway.example/api/Apns   {BundleId, Hash, Guid, Provider, Tokens,
 *        Notification}: a result per token, null when delivered, BadDeviceToken when unknown
 * The devices registered at the gateway are the tokens given at start.
 * Usage: PushGateway <port> <certificate file> <device token>...   (port 0: a free one)
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var gateway = new PushGateway(args.Skip(2));
await TlsFront.Run(int.Parse(args[0]), ["fcm.googleapis.com", "restapi.vendor.example", "restapi.pushgateway.example"], args[1], gateway.Answer);

class PushGateway(IEnumerable<string> devices)
{
    readonly HashSet<string> registered = new(devices);
    readonly ConcurrentDictionary<string, bool> tokens = new();
    int sent;

    static string Sha256(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s)));

    public HttpAnswer Answer(HttpRequest request)
    {
        JsonObject body = request.Body.Length > 0 ? JsonNode.Parse(request.Text).AsObject() : new JsonObject();
        string path = request.Path.Split('?')[0];
        if (request.Method == "POST" && request.Host == "restapi.vendor.example" && path == "/api/Oauth2Token")
        {
            if ((string)body["Hash"] != Sha256("TOKEN_SALT_PREFIX" + (string)body["Guid"] + "TOKEN_SALT_SUFFIX"))
                return HttpAnswer.Json(200, new JsonObject { ["Error"] = "Invalid hash!", ["Token"] = null }.ToJsonString());
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            tokens[token] = true;
            return HttpAnswer.Json(200, new JsonObject { ["Error"] = null, ["Token"] = token }.ToJsonString());
        }
        if (request.Method == "POST" && request.Host == "fcm.googleapis.com" && path.StartsWith("/v1/projects/") && path.EndsWith("/messages:send"))
        {
            if (!request.Headers.TryGetValue("authorization", out string bearer) || !tokens.ContainsKey(bearer.Replace("Bearer ", "")))
                return HttpAnswer.Json(401, FcmError(401, "UNAUTHENTICATED", "Request had invalid authentication credentials."));
            string device = (string)body["message"]?["token"];
            if (device == null || !registered.Contains(device))
                return HttpAnswer.Json(404, FcmError(404, "NOT_FOUND", "NotRegistered"));
            string project = path.Split('/')[3];
            return HttpAnswer.Json(200, new JsonObject { ["name"] = $"projects/{project}/messages/{Interlocked.Increment(ref sent)}" }.ToJsonString());
        }
        if (request.Method == "POST" && request.Host == "restapi.pushgateway.example" && path == "/api/Apns")
        {
            if ((string)body["Hash"] != Sha256("Apns#" + (string)body["Guid"] + "!salt-placeholder"))
                return HttpAnswer.Json(200, new JsonObject { ["Error"] = "Invalid hash!", ["Results"] = null }.ToJsonString());
            var results = new JsonArray((body["Tokens"]?.AsArray() ?? new JsonArray()).Select(t => (JsonNode)new JsonObject
            {
                ["Item1"] = (string)t,
                ["Item2"] = registered.Contains((string)t) ? null : "BadDeviceToken",
            }).ToArray());
            return HttpAnswer.Json(200, new JsonObject { ["Error"] = null, ["Results"] = results }.ToJsonString());
        }
        return HttpAnswer.Json(404, FcmError(404, "NOT_FOUND", "Not found."));
    }

    static string FcmError(int code, string status, string message) =>
        new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["status"] = status } }.ToJsonString();
}
