/*
 * Stand-in for the e-signature service (Ok!Sign's REST API) and the vendor's hook-info service
 * that MellaBex.OkSign and IxbeRen reach at their own https addresses, through stubs/TlsFront.
 * Documents are kept in memory for the account given at start (header x-oksign-authorization
 * "<account number>;<key>"):
 *   POST www.oksign.be/services/rest/v1/document/upload    the PDF bytes: {"status":"OK","reason":docid}
 *   POST .../formdesc/upload (x-oksign-docid)   the form: one signing URL per signer (or one for
 *        the document without signers) {"status": "OK", "docid": ..., "reason": [{name, id, url}]}
 *   GET  .../document/exists     {"status": "OK", "reason": {filename, template, status 1 active}},
 *        or "No document found" as reason
 *   GET  .../document/retrieve   the PDF's bytes;   DELETE .../document/remove   {"status":"OK"}
 *   POST www.oksign.be/sign/{docid}/{signer}   what a signer's phone does at its URL: the signature
 *        given in the body is added to the document; when all have signed, a signed copy (the PDF
 *        with an update holding the signatures) takes its place under a new id
 *   POST {restapi.example|restapi.vendor.example}/api/OkSignHookInfo   {SourceDocId, AccountNbr}:
 *        {SignedDocId, NbrOfSigaturesRequired, NbrOfSigaturesValid, NotFound, Error}, kept per source
 *        document from its first signature on (NotFound before), also once the document is gone
 * Usage: OkSign <port> <certificate file> <account number>;<key>   (port 0: a free one)
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;

var service = new OkSignStandIn(args[2]);
await TlsFront.Run(int.Parse(args[0]), ["www.oksign.be", "restapi.example", "restapi.vendor.example"], args[1], service.Answer);

class Document
{
    public byte[] Pdf;
    public string FileName = "document.pdf";
    public List<string> Signers = new();
    public ConcurrentDictionary<string, string> Signatures = new();
    public string SignedId;
}

class OkSignStandIn(string authorization)
{
    readonly ConcurrentDictionary<string, Document> documents = new();
    readonly ConcurrentDictionary<string, Document> hooks = new(); // by source document, from its first signature

    static HttpAnswer Reply(string status, JsonNode reason) => HttpAnswer.Json(200, $"{{\"status\": \"{status}\", \"reason\": {reason?.ToJsonString() ?? "null"}}}");

    public HttpAnswer Answer(HttpRequest request)
    {
        string path = request.Path.Split('?')[0];
        if (path == "/api/OkSignHookInfo" && request.Method == "POST")
            return HookInfo(JsonNode.Parse(request.Text));
        if (path.StartsWith("/sign/") && request.Method == "POST")
        {
            string[] parts = path.Split('/');
            if (!documents.TryGetValue(parts[2], out Document signing) || !signing.Signers.Contains(parts[3]))
                return HttpAnswer.Json(404, "{\"status\": \"FAILED\", \"reason\": \"No document found\"}");
            // the signature and the signed copy appear together to the hook-info service
            lock (signing)
            {
                signing.Signatures[parts[3]] = request.Text;
                hooks[parts[2]] = signing;
                if (signing.Signatures.Count == signing.Signers.Count && signing.SignedId == null)
                {
                    string update = "\n%Signed " + string.Join(", ", signing.Signatures.Select(s => s.Key + ": " + s.Value)) + "\n%%EOF\n";
                    var signed = new Document { Pdf = signing.Pdf.Concat(Encoding.ASCII.GetBytes(update)).ToArray(), FileName = signing.FileName };
                    signing.SignedId = Guid.NewGuid().ToString("N");
                    documents[signing.SignedId] = signed;
                    documents.TryRemove(parts[2], out _);
                }
            }
            return Reply("OK", null);
        }
        if (!path.StartsWith("/services/rest/v1/"))
            return HttpAnswer.Json(404, "{\"status\": \"FAILED\", \"reason\": \"Unknown service\"}");
        if (request.Headers.GetValueOrDefault("x-oksign-authorization") != authorization)
            return Reply("FAILED", "Invalid authorization");
        string command = path.Substring("/services/rest/v1/".Length);
        if (command == "document/upload" && request.Method == "POST")
        {
            string id = Guid.NewGuid().ToString("N");
            documents[id] = new Document { Pdf = request.Body };
            return Reply("OK", id);
        }
        string docId = request.Headers.GetValueOrDefault("x-oksign-docid") ?? "";
        if (!documents.TryGetValue(docId, out Document document))
            return Reply("FAILED", "No document found with docid " + docId);
        switch (command)
        {
            case "formdesc/upload" when request.Method == "POST":
                JsonNode form = JsonNode.Parse(request.Text);
                document.FileName = (string)form["filename"] ?? document.FileName;
                document.Signers = (form["signersinfo"]?.AsArray() ?? new JsonArray()).Select(s => (string)s["id"]).Where(s => s != null).DefaultIfEmpty("signer").ToList();
                var urls = new JsonArray(document.Signers.Select(s => (JsonNode)new JsonObject { ["name"] = document.FileName, ["id"] = s, ["url"] = $"https://www.oksign.be/sign/{docId}/{s}" }).ToArray());
                return HttpAnswer.Json(200, $"{{\"status\": \"OK\", \"docid\": \"{docId}\", \"reason\": {urls.ToJsonString()}}}");
            case "document/exists" when request.Method == "GET":
                return Reply("OK", new JsonObject { ["filename"] = document.FileName, ["template"] = false, ["status"] = 1 });
            case "document/retrieve" when request.Method == "GET":
                return new HttpAnswer(200, "application/pdf", document.Pdf);
            case "document/remove" when request.Method == "DELETE":
                documents.TryRemove(docId, out _);
                return HttpAnswer.Json(200, "{\"status\": \"OK\"}");
        }
        return Reply("FAILED", "Unknown command " + command);
    }

    HttpAnswer HookInfo(JsonNode info)
    {
        if ((int?)info["AccountNbr"] != int.Parse(authorization.Split(';')[0]))
            return HttpAnswer.Json(200, new JsonObject { ["Error"] = "Unknown account!" }.ToJsonString());
        if (!hooks.TryGetValue((string)info["SourceDocId"] ?? "", out Document document))
            return HttpAnswer.Json(200, new JsonObject { ["NotFound"] = true, ["Error"] = null }.ToJsonString());
        lock (document)
            return HttpAnswer.Json(200, new JsonObject
            {
                ["SignedDocId"] = document.SignedId,
                ["NbrOfSigaturesRequired"] = document.Signers.Count,
                ["NbrOfSigaturesValid"] = document.Signatures.Count,
                ["NotFound"] = false,
                ["Error"] = null,
            }.ToJsonString());
    }
}
