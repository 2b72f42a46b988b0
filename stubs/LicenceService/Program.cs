/*
 * Stand-in for the licence and log web service that the SOAP proxy
 * ZalvoVex.eu.torlevik.webservice.ServiceTorlevik calls (SOAP 1.1 over plain HTTP, document/literal
 * wrapped, namespace http://webservice.torlevik.example/), at the address of its setting:
 *   TestLicence, GetCertif, GetLastCertif, UpdateUnikey   always refused (a SOAP fault)
 *   LogBug, LogTriggers, LogUpdate, LogIsaGo   the entry is kept in memory; the answer is its
 *        number in the log
 *   other operations   a SOAP fault
 * Usage: LicenceService <port>   (port 0: a free one)
 */
using System.Collections.Concurrent;
using System.Security;
using System.Xml.Linq;

var log = new ConcurrentQueue<string>();
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", service = "http://webservice.torlevik.example/";

await TlsFront.RunHttp(int.Parse(args[0]), request =>
{
    XElement operation = XDocument.Parse(request.Text).Root.Element(soap + "Body").Elements().First();
    string name = operation.Name.LocalName;
    if (name is "TestLicence" or "GetCertif" or "GetLastCertif" or "UpdateUnikey")
        return Fault("Licence refused.");
    if (!name.StartsWith("Log"))
        return Fault("Operation " + name + " is not served.");
    log.Enqueue(string.Join("|", operation.Elements().Select(e => e.Name.LocalName + "=" + e.Value)));
    return Envelope($"<{name}Response xmlns=\"{service}\"><{name}Result>{log.Count}</{name}Result></{name}Response>", 200);
});

static HttpAnswer Envelope(string body, int status) => new(status, "text/xml; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(
    $"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{body}</soap:Body></soap:Envelope>"));

static HttpAnswer Fault(string reason) => Envelope($"<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{SecurityElement.Escape(reason)}</faultstring></soap:Fault>", 500);
