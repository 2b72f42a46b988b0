/*
 * Stand-in for the GoCrypto payment service that ZenmeRio.PayTermGoCrypto reaches at its own https
 * address (proxy.gocrypto.com), through stubs/TlsFront:
 *   POST /cashier/pair/     {flow_type, name, otp}: a cashier's client id and secret when otp is
 *        the terminal code given at start, else 400
 *   POST /auth/token/       {grant_type client_credentials, client_id, client_secret}: a bearer
 *        token for a paired cashier, else 401
 *   with that token (else 401):
 *   POST /cashier/unpair/   the cashier's credentials are forgotten
 *   POST /payment/          {amount in cents, currency, payment_reference, ...}: {transaction_id}
 *   GET  /payment/{id}/     {status}: IN_PROGRESS while the payer's delay runs, then SUCCESS, or
 *        DECLINED past the wallet's limit; TERMINATED once cancelled
 *   DELETE /payment/        {transaction_id}: a payment still in progress is cancelled
 * Usage: GoCrypto <port> <certificate file> <terminal code> <wallet limit in cents> <delay ms>
 *   (port 0: a free one)
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var service = new GoCryptoStandIn(args[2], int.Parse(args[3]), int.Parse(args[4]));
await TlsFront.Run(int.Parse(args[0]), ["proxy.gocrypto.com"], args[1], service.Answer);

class Payment
{
    public int Amount;
    public DateTime Due;
    public bool Cancelled;
}

class GoCryptoStandIn(string terminalCode, int limit, int delay)
{
    readonly ConcurrentDictionary<string, string> cashiers = new(); // client id -> secret
    readonly ConcurrentDictionary<string, string> tokens = new();   // token -> client id
    readonly ConcurrentDictionary<string, Payment> payments = new();

    static HttpAnswer Error(int status, string detail) => HttpAnswer.Json(status, new JsonObject { ["detail"] = detail }.ToJsonString());

    public HttpAnswer Answer(HttpRequest request)
    {
        JsonNode body = request.Body.Length > 0 ? JsonNode.Parse(request.Text) : null;
        string path = request.Path.Split('?')[0];
        if (path == "/cashier/pair/" && request.Method == "POST")
        {
            if ((string)body?["otp"] != terminalCode)
                return Error(400, "Invalid otp.");
            string id = Guid.NewGuid().ToString("N"), secret = Guid.NewGuid().ToString("N");
            cashiers[id] = secret;
            return HttpAnswer.Json(200, new JsonObject { ["cashier_id"] = id, ["cashier_name"] = (string)body["name"], ["client_id"] = id, ["client_secret"] = secret }.ToJsonString());
        }
        if (path == "/auth/token/" && request.Method == "POST")
        {
            string id = (string)body?["client_id"] ?? "";
            if ((string)body["grant_type"] != "client_credentials" || !cashiers.TryGetValue(id, out string secret) || secret != (string)body["client_secret"])
                return Error(401, "Invalid client credentials.");
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = id;
            return HttpAnswer.Json(200, new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 }.ToJsonString());
        }
        string authorization = request.Headers.GetValueOrDefault("authorization") ?? "";
        if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out string cashier) || !cashiers.ContainsKey(cashier))
            return Error(401, "Authentication credentials were not provided.");
        if (path == "/cashier/unpair/" && request.Method == "POST")
        {
            cashiers.TryRemove(cashier, out _);
            return HttpAnswer.Json(200, "{}");
        }
        if (path == "/payment/" && request.Method == "POST")
        {
            int amount = (int?)body?["amount"] ?? 0;
            if (amount <= 0 || (string)body["currency"] != "EUR")
                return Error(400, "Invalid amount or currency.");
            string id = Guid.NewGuid().ToString("N");
            payments[id] = new Payment { Amount = amount, Due = DateTime.Now.AddMilliseconds(delay) };
            return HttpAnswer.Json(201, new JsonObject { ["transaction_id"] = id }.ToJsonString());
        }
        if (path == "/payment/" && request.Method == "DELETE")
        {
            if (!payments.TryGetValue((string)body?["transaction_id"] ?? "", out Payment cancelled))
                return Error(404, "Transaction not found.");
            if (DateTime.Now < cancelled.Due)
                cancelled.Cancelled = true;
            return HttpAnswer.Json(200, new JsonObject { ["status"] = Status(cancelled) }.ToJsonString());
        }
        string[] parts = path.Trim('/').Split('/');
        if (parts.Length == 2 && parts[0] == "payment" && request.Method == "GET")
            return payments.TryGetValue(parts[1], out Payment payment) ? HttpAnswer.Json(200, new JsonObject { ["status"] = Status(payment) }.ToJsonString()) : Error(404, "Transaction not found.");
        return Error(404, "Not found.");
    }

    string Status(Payment payment) =>
        payment.Cancelled ? "TERMINATED" : DateTime.Now < payment.Due ? "IN_PROGRESS" : payment.Amount <= limit ? "SUCCESS" : "DECLINED";
}
