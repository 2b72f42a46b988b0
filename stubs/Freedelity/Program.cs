/*
 * Stand-in for the Freedelity loyalty web service that QualaLor.Freedelity calls: an HTTP server on
 * 127.0.0.1 keeping customers, sales and vouchers in memory, under /api/fidel/ and /api/vouchers/,
 * answering in the XML shapes the client reads. Every request carries ?key=KEY; another key is
 * refused (401). The key is the account of one group of stores: a path naming another group is
 * refused (403). Bodies are form-encoded name=value pairs joined by "&"; amounts use a decimal comma. A sale
 * earns a point per whole euro of its total; the rewards (from the rewards file: lines
 * id;lang;description;points;value;reference) a customer's points reach are listed for him, and
 * applying a reward's voucher takes its points.
 * Usage: Freedelity <port> <key>:<group> [rewards file]
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security;
using System.Text;

// Reads the port, the key and its group from the arguments and loads the reward lines, then serves
// requests one at a time in an endless loop. For each request, the body becomes a form dictionary
// and the path segments after the first two choose a handler in Answer. The key and group checks
// and the handler all run under one lock on the customers dictionary, so the three dictionaries
// and the id counter change together. Customers, sales and vouchers all take their ids from that
// one counter, which starts at 1000, so the first record created gets 1001.
int port = int.Parse(args[0]);
string key = args[1].Split(':')[0], group = args[1].Split(':')[1];
var groupPaths = new[] { "customercustom", "customers", "customerbarcode", "customer", "customerconfirm", "rewards", "voucherbybarcode", "vouchersactivesuser" };
var rewards = args.Length > 2 ? File.ReadAllLines(args[2]).Where(l => l.Trim() != "").Select(l => l.Split(';')).ToList() : new List<string[]>();
var customers = new ConcurrentDictionary<long, Dictionary<string, string>>();
var sales = new ConcurrentDictionary<long, (long customer, long points)>();
var vouchers = new ConcurrentDictionary<long, Dictionary<string, string>>();
long lastId = 1000;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    var request = context.Request;
    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
    var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
    string[] path = request.Url!.AbsolutePath.Trim('/').Split('/').Skip(2).ToArray(); // after api/fidel or api/vouchers
    (int status, string answer) reply;
    lock (customers)
        reply = request.QueryString["key"] != key || request.Headers["key"] != key ? (401, "invalid key")
            : groupPaths.Contains(path[0]) && path[1] != group ? (403, "group " + path[1] + " not allowed")
            : Answer(request.HttpMethod, path, form, request.QueryString["pattern"]);
    byte[] bytes = Encoding.UTF8.GetBytes(reply.answer);
    context.Response.StatusCode = reply.status;
    context.Response.ContentType = reply.answer.StartsWith("<") ? "application/xml" : "text/plain";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

(int, string) Answer(string method, string[] p, Dictionary<string, string> form, string? pattern)
{
    switch (method + " " + p[0])
    {
        case "GET customercustom": return List(customers.Values.Where(c => new[] { "customfield1", "customfield2", "customfield3" }.Any(f => c[f] == p[2])));
        case "GET customersglobal": return List(customers.Values.Where(c => new[] { "name", "email", "phone", "cardnumber" }.Any(f => string.Equals(c[f], p[1], StringComparison.OrdinalIgnoreCase))));
        case "GET customers": return List(customers.Values.Where(c => (string.IsNullOrEmpty(pattern) || new[] { "name", "firstname", "email", "phone" }.Any(f => c[f].Contains(pattern, StringComparison.OrdinalIgnoreCase)))));
        case "GET customerbarcode": return One(customers.Values.FirstOrDefault(c => c["cardnumber"] == p[2]));
        case "GET customer": return One(Customer(p[2]));
        case "POST customer": return Register(form);
        case "POST customernoeid": return Created(New(form["name"], form["firstname"], form));
        case "PUT customer":
            {
                var c = Customer(p[2]);
                if (c == null) return (404, "customer not found");
                foreach (var f in form.Where(f => f.Key != "groupid" && f.Key != "userid")) c[f.Key == "postcode" ? "postal" : f.Key] = f.Value;
                return (200, "<ok/>");
            }
        case "POST customerconfirm":
            {
                var c = Customer(p[2]);
                if (c == null) return (404, "customer not found");
                if (form.GetValueOrDefault("customerkey") != c["customerkey"]) return (403, "wrong customer key");
                foreach (var f in new[] { "lang", "allowemail", "allowphone", "allowmailing", "email", "phone" }.Where(form.ContainsKey)) c[f] = form[f];
                return (200, "<ok/>");
            }
        case "POST sale":
            {
                if (!customers.TryGetValue(long.Parse(p[2]), out var c)) return (404, "customer not found");
                long points = (long)Amount(form["total"]);
                long id = Interlocked.Increment(ref lastId);
                sales[id] = (long.Parse(p[2]), points);
                c["points"] = (long.Parse(c["points"]) + points).ToString();
                c["lastbought"] = DateTime.Now.ToString("s");
                return (200, $"<sale id=\"{id}\" loyalty=\"{points}\"/>");
            }
        case "DELETE sale":
            {
                if (!sales.TryRemove(long.Parse(p[1]), out var sale)) return (404, "sale not found");
                if (customers.TryGetValue(sale.customer, out var c)) c["points"] = (long.Parse(c["points"]) - sale.points).ToString();
                return (200, "<ok/>");
            }
        case "GET rewards":
            {
                var c = Customer(p[2]);
                if (c == null) return (404, "customer not found");
                var reached = rewards.Where(r => long.Parse(r[3]) <= long.Parse(c["points"])).ToList();
                if (reached.Count == 0) return (404, "no rewards");
                return (200, "<rewards>" + string.Concat(reached.Select(r => $"<reward id=\"{r[0]}\" langacronym=\"{r[1]}\" description=\"{X(r[2])}\" points=\"{r[3]}\" value=\"{r[4]}\" reference=\"{X(r[5])}\"/>")) + "</rewards>");
            }
        case "POST usereward":
            {
                if (!customers.TryGetValue(long.Parse(p[2]), out var c) || !vouchers.TryGetValue(long.Parse(form["id"]), out var v)) return (404, "customer or voucher not found");
                var reward = rewards.FirstOrDefault(r => r[0] == v["template"]);
                if (reward == null || long.Parse(reward[3]) > long.Parse(c["points"])) return (409, "not enough points");
                c["points"] = (long.Parse(c["points"]) - long.Parse(reward[3])).ToString();
                return (200, "<ok/>");
            }
        case "POST voucher":
            {
                long id = Interlocked.Increment(ref lastId);
                string value = Amount(form["value"]).ToString("0.00", CultureInfo.InvariantCulture);
                var v = new Dictionary<string, string>
                {
                    ["id"] = id.ToString(), ["name"] = form["name"], ["storeissuer"] = p[1], ["boughtby"] = form["boughtby"], ["owner"] = form["boughtby"],
                    ["template"] = rewards.FirstOrDefault(r => r[2] == form["name"])?[0] ?? "0", ["created"] = DateTime.Now.ToString("s"),
                    ["validitybegin"] = DateTime.Today.ToString("s"), ["validityend"] = DateTime.Today.AddYears(1).ToString("s"), ["minpurchase"] = "0.00",
                    ["partialauthorized"] = "Y", ["barcode"] = "99" + id.ToString("D10"), ["value"] = value, ["balance"] = value,
                    ["userdata1"] = "", ["userdata2"] = "", ["userdata3"] = "", ["isvalid"] = "Y",
                };
                vouchers[id] = v;
                return (200, Xml("voucher", v));
            }
        case "GET voucher": return vouchers.TryGetValue(long.Parse(p[1]), out var found) ? (200, Xml("voucher", found)) : (404, "voucher not found");
        case "GET voucherbybarcode":
            {
                var v = vouchers.Values.FirstOrDefault(v => v["barcode"] == p[2]);
                return v == null ? (404, "voucher not found") : (200, Xml("voucher", v));
            }
        case "GET vouchersactivesuser": return (200, "<vouchers>" + string.Concat(vouchers.Values.Where(v => v["owner"] == p[2] && v["isvalid"] == "Y").Select(v => Xml("voucher", v))) + "</vouchers>");
        case "POST usage":
            {
                if (!vouchers.TryGetValue(long.Parse(p[1]), out var v)) return (404, "voucher not found");
                decimal balance = decimal.Parse(v["balance"], CultureInfo.InvariantCulture), used = Amount(form["value"]);
                if (v["isvalid"] != "Y" || used > balance || (used < balance && v["partialauthorized"] != "Y")) return (409, "voucher can't pay " + form["value"]);
                v["balance"] = (balance - used).ToString("0.00", CultureInfo.InvariantCulture);
                if (balance == used) v["isvalid"] = "N";
                return (200, "<ok/>");
            }
        case "DELETE voucher": return vouchers.TryRemove(long.Parse(p[1]), out _) ? (200, "<ok/>") : (404, "voucher not found");
        default: return (404, "unknown path " + string.Join("/", p));
    }
}

// Registration from the eID card's identity and address files (tag, length, value; UTF-8): the
// national number finds a customer already registered.
(int, string) Register(Dictionary<string, string> form)
{
    var id = Tlv(Convert.FromBase64String(form["identity"]));
    var address = Tlv(Convert.FromBase64String(form["adress"]));
    var known = customers.Values.FirstOrDefault(c => c["nationalnumber"] == id.GetValueOrDefault(6));
    if (known != null) return (200, Xml("customer", Pick(known, "id", "name", "firstname", "customfield1", "customfield2", "customfield3"), "isnew=\"N\""));
    var fields = new Dictionary<string, string> { ["sex"] = id.GetValueOrDefault(13, ""), ["street"] = address.GetValueOrDefault(1, ""), ["postcode"] = address.GetValueOrDefault(2, ""), ["city"] = address.GetValueOrDefault(3, "") };
    var c = New(id.GetValueOrDefault(7, ""), id.GetValueOrDefault(8, "").Split(' ')[0], fields);
    c["nationalnumber"] = id.GetValueOrDefault(6, "");
    return Created(c);
}

Dictionary<int, string> Tlv(byte[] file)
{
    var fields = new Dictionary<int, string>();
    for (int i = 0; i + 1 < file.Length && file[i] != 0; i += 2 + file[i + 1])
        fields[file[i]] = Encoding.UTF8.GetString(file, i + 2, Math.Min(file[i + 1], file.Length - i - 2));
    return fields;
}

Dictionary<string, string> New(string name, string firstName, Dictionary<string, string> form)
{
    long id = Interlocked.Increment(ref lastId);
    var c = new Dictionary<string, string>
    {
        ["id"] = id.ToString(), ["name"] = name, ["firstname"] = firstName, ["lang"] = "FR", ["points"] = "0",
        ["joined"] = DateTime.Now.ToString("s"), ["customerkey"] = Guid.NewGuid().ToString("N")[..8], ["nationalnumber"] = "",
        ["cardnumber"] = "27" + id.ToString("D10"),
    };
    foreach (var f in new[] { "sex", "street", "number", "box", "city", "country", "phone", "email", "customfield1", "customfield2", "customfield3", "vat" })
        c[f] = form.GetValueOrDefault(f, "");
    c["postal"] = form.GetValueOrDefault("postcode", "");
    if (DateTime.TryParseExact(form.GetValueOrDefault("birthdate"), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birth)) c["birthdate"] = birth.ToString("s");
    customers[id] = c;
    return c;
}

(int, string) Created(Dictionary<string, string> c) =>
    (200, Xml("customer", Pick(c, "id", "name", "firstname", "customfield1", "customfield2", "customfield3"),
        $"isnew=\"Y\" hasemail=\"{(c["email"] != "" ? "Y" : "N")}\" hasphone=\"{(c["phone"] != "" ? "Y" : "N")}\" customerkey=\"{c["customerkey"]}\""));

Dictionary<string, string>? Customer(string id) => customers.TryGetValue(long.Parse(id), out var c) ? c : null;

(int, string) One(Dictionary<string, string>? c) => c == null ? (404, "customer not found") : (200, Xml("customer", Shown(c)));

(int, string) List(IEnumerable<Dictionary<string, string>> found) => (200, "<customers>" + string.Concat(found.Select(c => Xml("customer", Shown(c)))) + "</customers>");

Dictionary<string, string> Shown(Dictionary<string, string> c) => c.Where(f => f.Key != "customerkey" && f.Key != "nationalnumber").ToDictionary(f => f.Key, f => f.Value);

Dictionary<string, string> Pick(Dictionary<string, string> c, params string[] names) => names.ToDictionary(n => n, n => c[n]);

decimal Amount(string text) => decimal.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);

string X(string s) => SecurityElement.Escape(s);

string Xml(string element, Dictionary<string, string> attributes, string more = "") =>
    $"<{element} {string.Join(" ", attributes.Select(a => $"{a.Key}=\"{X(a.Value)}\""))} {more}/>";
