/*
 * The front that the stand-ins of https services share (compiled into each): the code keeps its
 * own https addresses, so the stand-in is an HTTP proxy on 127.0.0.1. A client whose proxy points
 * here opens CONNECT tunnels, which are answered here over TLS with a certificate made at start
 * for the given host names (its own authority, written as PEM when a file is given, for the client
 * to trust), so nothing leaves the machine. Each request goes to the stand-in's answer with the
 * tunnel's host. Prints "listening <port>" (port 0: a free one). RunHttp serves the same answers
 * over plain HTTP, for a service whose address is a setting.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

record HttpRequest(string Host, string Method, string Path, Dictionary<string, string> Headers, byte[] Body)
{
    public string Text => Encoding.UTF8.GetString(Body);
}

record HttpAnswer(int Status, string ContentType, byte[] Content)
{
    public static HttpAnswer Json(int status, string json) => new(status, "application/json", Encoding.UTF8.GetBytes(json));
}

static class TlsFront
{
    public static Task Run(int port, string[] hosts, string pemFile, Func<HttpRequest, HttpAnswer> answer)
    {
        X509Certificate2 certificate = MakeCertificate(hosts);
        if (pemFile != null)
            File.WriteAllText(pemFile, certificate.ExportCertificatePem());
        return Listen(port, certificate, answer);
    }

    public static Task RunHttp(int port, Func<HttpRequest, HttpAnswer> answer) => Listen(port, null, answer);

    static async Task Listen(int port, X509Certificate2 certificate, Func<HttpRequest, HttpAnswer> answer)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening " + ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client, certificate, answer));
        }
    }

    static async Task Serve(TcpClient client, X509Certificate2 certificate, Func<HttpRequest, HttpAnswer> answer)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream(), tls = stream;
                string target = "127.0.0.1";
                if (certificate != null)
                {
                    (string method, target, _, _) = await ReadRequest(stream);
                    if (method != "CONNECT") return;
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    tls = new SslStream(stream);
                    await ((SslStream)tls).AuthenticateAsServerAsync(certificate);
                }
                while (true)
                {
                    var (m, path, headers, body) = await ReadRequest(tls);
                    if (m == null) return;
                    HttpAnswer a = answer(new HttpRequest(target.Split(':')[0], m, path, headers, body));
                    string head = $"HTTP/1.1 {a.Status} {(HttpStatusCode)a.Status}\r\nContent-Type: {a.ContentType}\r\nContent-Length: {a.Content.Length}\r\n\r\n";
                    await tls.WriteAsync(Encoding.ASCII.GetBytes(head));
                    await tls.WriteAsync(a.Content);
                }
            }
            catch (IOException) { }
            catch (System.Security.Authentication.AuthenticationException) { }
        }
    }

    static async Task<(string method, string target, Dictionary<string, string> headers, byte[] body)> ReadRequest(Stream stream)
    {
        var head = new StringBuilder();
        var one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n"))
        {
            if (await stream.ReadAsync(one) == 0) return (null, null, null, null);
            head.Append((char)one[0]);
        }
        string[] lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        string[] first = lines[0].Split(' ');
        var headers = lines.Skip(1).Select(l => l.Split(':', 2)).GroupBy(h => h[0].Trim().ToLowerInvariant()).ToDictionary(g => g.Key, g => g.Last()[1].Trim());
        byte[] body = new byte[headers.TryGetValue("content-length", out string length) ? int.Parse(length) : 0];
        for (int read = 0; read < body.Length;)
            read += await stream.ReadAsync(body.AsMemory(read));
        return (first[0], first[1], headers, body);
    }

    static X509Certificate2 MakeCertificate(string[] hosts)
    {
        using RSA rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + hosts[0] + " stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        foreach (string host in hosts)
            names.AddDnsName(host);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }
}
