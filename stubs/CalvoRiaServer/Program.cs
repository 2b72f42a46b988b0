/*
 * Stand-in for the server of the mobile client (CalvoRia), which is not in this tree: an HTTP endpoint
 * on 127.0.0.1 that answers the client's descriptors from the database, through the SQL Server
 * stand-in:
 *   POST /api/RunSql        RunSqlDescriptor {ReqSql, Parameters [{Name, Value}]} -> RunSqlResult {Xml, Error}:
 *                           the query's tables as a DataSet written in XML with its schema.
 *   POST /api/SqlFile       SqlFileDescriptor {FileFullName} -> SqlFileResult {FileContent, FileExtension, Error}:
 *   POST /api/ProcessFile   the file of table FILES (path and name as Api.SqlFileToBytes splits them).
 *   POST /api/TargetSig     TargetSigDescriptor {Module STOCK, Key, ComplWhere, ReqSql2, Params2} ->
 *                           TargetSigResult {Result, Xml, Error}: the records of the key (by id, else
 *                           by the start of the label, with ComplWhere), and ReqSql2 run with Params2
 *                           as RunSql runs a query, its tables in Xml.
 * A request is answered when its Key header is the half of SHA-256(device key + its Guid header + "!@")
 * that CalvoRiaClient.GetHttpClient sends (the first 32 hex digits for a Guid starting with an even
 * character code, else the last 32); otherwise 401.
 * Usage: CalvoRiaServer <port> <SQL connection string> <device key>; it prints "listening <port>".
 */
using System.Data;
using System.Net;
using System.Text;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

string connectionString = args[1], deviceKey = args[2];
var listener = new HttpListener();
int port = int.Parse(args[0]);
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine("listening " + port);
while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    _ = Task.Run(() => answer(context));
}

async Task answer(HttpListenerContext context)
{
    string guid = context.Request.Headers["Guid"] ?? "";
    string hash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(deviceKey + guid + "!@")));
    if (guid == "" || context.Request.Headers["Key"] != (guid[0] % 2 == 0 ? hash.Substring(0, 32) : hash.Substring(32)))
    {
        context.Response.StatusCode = 401;
        context.Response.Close();
        return;
    }
    string body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
    JObject request = JObject.Parse(body);
    object result;
    switch (context.Request.Url.AbsolutePath)
    {
        case "/api/RunSql":
            result = runSql((string)request["ReqSql"], request["Parameters"] as JArray);
            break;
        case "/api/ReportFromButton":
            result = report((string)request["ReportId"], request["Parameters"] as JArray);
            break;
        case "/api/TargetSig":
            result = targetSig((string)request["Module"], (string)request["Key"], (string)request["ComplWhere"], (string)request["ReqSql2"], request["Params2"] as JObject);
            break;
        case "/api/SqlFile":
        case "/api/ProcessFile":
            result = sqlFile((string)request["FileFullName"]);
            break;
        default:
            context.Response.StatusCode = 404;
            context.Response.Close();
            return;
    }
    byte[] reply = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
    context.Response.ContentType = "application/json";
    await context.Response.OutputStream.WriteAsync(reply);
    context.Response.Close();
}

SqlAnswer runSql(string reqSql, JArray parameters)
{
    try
    {
        using var connection = new SqlConnection(connectionString);
        using var command = new SqlCommand(reqSql, connection);
        foreach (JObject parameter in parameters ?? new JArray())
            command.Parameters.AddWithValue("@" + ((string)parameter["Name"]).TrimStart('@'), (parameter["Value"] as JValue)?.Value ?? DBNull.Value);
        var ds = new DataSet("ds");
        new SqlDataAdapter(command).Fill(ds);
        using var xml = new StringWriter();
        ds.WriteXml(xml, XmlWriteMode.WriteSchema);
        return new SqlAnswer(xml.ToString(), null);
    }
    catch (Exception ex)
    {
        return new SqlAnswer(null, ex.Message);
    }
}

object report(string reportId, JArray parameters)
{
    var lines = new List<string> { reportId };
    foreach (JObject parameter in parameters ?? new JArray())
        lines.Add($"{parameter["Name"]}: {parameter["Value"]}");
    string text = string.Join(" ", lines.Select((line, i) => $"BT /F1 12 Tf 50 {800 - 20 * i} Td ({line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
    string[] objects = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream"];
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (int i = 0; i < objects.Length; i++)
    {
        offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
        pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
    }
    int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
    pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
    foreach (int offset in offsets)
        pdf.Append($"{offset:D10} 00000 n \n");
    pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return new { DocumPdfContent = Encoding.Latin1.GetBytes(pdf.ToString()), DocumPdfTitle = reportId, Error = (string)null };
}

object targetSig(string module, string key, string complWhere, string reqSql2, JObject params2)
{
    if (module != "STOCK")
        return new { Result = (object)null, Xml = (string)null, Error = "Module " + module + " is not served by this stand-in" };
    if (!string.IsNullOrWhiteSpace(complWhere) && !complWhere.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
        complWhere = "and (" + complWhere + ")";
    using var connection = new SqlConnection(connectionString);
    connection.Open();
    var records = new List<object>();
    foreach (var (where, value) in new[] { ("s_id = @key", key), ("lib like @key", key + "%") })
    {
        using var command = new SqlCommand("select s_id, lib from STOCK where " + where + " " + complWhere + " order by s_id", connection);
        command.Parameters.AddWithValue("@key", value);
        using (var reader = command.ExecuteReader())
            while (reader.Read())
                records.Add(new { Id = reader.GetString(0).TrimEnd(), Lib = reader.GetString(1) });
        if (records.Count > 0)
            break;
    }
    // the caller's second query, run as RunSql runs one, comes back as the DataSet's XML
    if (string.IsNullOrWhiteSpace(reqSql2))
        return new { Result = records, Xml = (string)null, Error = (string)null };
    SqlAnswer second = runSql(reqSql2, new JArray((params2 ?? new JObject()).Properties().Select(p => new JObject { ["Name"] = p.Name, ["Value"] = p.Value })));
    return new { Result = records, second.Xml, second.Error };
}

object sqlFile(string fileFullName)
{
    try
    {
        string path = fileFullName.Replace('/', '\\');
        int slash = path.LastIndexOf('\\');
        using var connection = new SqlConnection(connectionString);
        using var command = new SqlCommand("select filecontent from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename)", connection);
        command.Parameters.AddWithValue("@filepath", path.Substring(0, slash + 1));
        command.Parameters.AddWithValue("@filename", path.Substring(slash + 1));
        connection.Open();
        if (command.ExecuteScalar() is not byte[] content)
            return new { FileContent = (byte[])null, FileExtension = (string)null, Error = "File not found: " + fileFullName };
        return new { FileContent = content, FileExtension = Path.GetExtension(path).TrimStart('.'), Error = (string)null };
    }
    catch (Exception ex)
    {
        return new { FileContent = (byte[])null, FileExtension = (string)null, Error = ex.Message };
    }
}

/// <summary>A query's tables as a DataSet in XML with its schema, or the server's error.</summary>
record SqlAnswer(string Xml, string Error);
