/*
 * Stand-in for the local payment gateway (the "MPD server" in front of the card terminal) that
 * pelrorix.Driver talks to: a TCP server on 127.0.0.1 reading and writing frames of a 5-byte
 * header (bytes 3 and 4: the length) and one XML element. It keeps the terminal's shift (open,
 * closed), the pending transaction and the shift's totals:
 *   open-request    status (activation 1), open-response with the request's device-id as terminal id
 *   close-request   status (activation 0), close-response with the shift's totals
 *   transaction-start   status (card loaded), then after the PIN delay transaction-auth (a
 *                   refund's reference, ref-number, given back); refused
 *                   with an exception while the shift is closed; abort during the delay: exception 405
 *   transaction-finish  transaction-end; a committed amount counts in the shift's totals
 *   balance-request balance-response with the totals' receipt; the totals start again
 *   device-control-request  device-control-response; query-status  status
 * Usage: CetrelGateway <port> <PIN delay ms>
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;

int port = int.Parse(args[0]);
int pinDelay = int.Parse(args[1]);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening " + port);
int activation = 0, ecrseq = 0, trxSeq = 0, count = 0;
long total = 0;
(int amount, int sign)? pending = null;

while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    var incoming = new BlockingCollection<XmlElement>();
    new Thread(() =>
    {
        try
        {
            byte[] header = new byte[5];
            while (Read(stream, header))
            {
                byte[] data = new byte[header[3] * 256 + header[4]];
                if (!Read(stream, data)) break;
                var doc = new XmlDocument();
                doc.LoadXml(Encoding.ASCII.GetString(data));
                incoming.Add(doc.DocumentElement!);
            }
        }
        catch (IOException) { }
        incoming.CompleteAdding();
    }) { IsBackground = true }.Start();

    foreach (XmlElement request in incoming.GetConsumingEnumerable())
    {
        string id = request.GetAttribute("id");
        switch (request.Name)
        {
            case "open-request":
                activation = 1;
                Send(stream, Status(1, 0));
                Send(stream, $"<open-response id=\"{id}\" terminal-id=\"{X(request.GetAttribute("device-id"))}\" ecrseq=\"{++ecrseq}\" mpd-server-version=\"stand-in 1.0\" time=\"{DateTime.Now:s}\" actseq=\"1\" receipt-copy-count=\"1\" receipt-merchant-count=\"0\"><receipt>SHIFT OPEN</receipt></open-response>");
                break;
            case "close-request":
                activation = 0;
                Send(stream, Status(0, 0));
                Send(stream, $"<close-response id=\"{id}\" ecrseq=\"{++ecrseq}\" mpd-server-version=\"stand-in 1.0\" receipt-copy-count=\"1\" receipt-merchant-count=\"0\"><receipt>SHIFT CLOSED {Totals()}</receipt></close-response>");
                break;
            case "transaction-start":
                {
                    if (activation == 0)
                    {
                        Send(stream, $"<exception id=\"{id}\" exception-code=\"504\" exception-message=\"shift closed\"/>");
                        break;
                    }
                    int amount = int.Parse(request.GetAttribute("amount"));
                    Send(stream, Status(1, 2)); // card loaded
                    if (incoming.TryTake(out XmlElement? next, pinDelay) && next.Name == "abort")
                    {
                        Send(stream, Status(1, 3)); // card ejected
                        Send(stream, $"<exception id=\"{id}\" exception-code=\"405\" exception-message=\"aborted\"/>");
                        break;
                    }
                    string function = request.GetAttribute("function");
                    trxSeq++;
                    Send(stream, $"<transaction-auth id=\"{id}\" amount=\"{amount}\" auth-code=\"A{trxSeq:00000}\" aid=\"A0000000031010\" application-name=\"VISA\" brand-id=\"2\" printable-card-number=\"XXXX XXXX XXXX 1234\" ref-number=\"{X(request.GetAttribute("ref-number"))}\" trx-ref-num=\"{100000 + trxSeq}\" trx-seq-num=\"{trxSeq}\" terminal-id=\"{X(request.GetAttribute("device-id"))}\" ecrseq=\"{++ecrseq}\" time=\"{DateTime.Now:s}\"><receipt>VISA {function.ToUpperInvariant()} EUR {amount / 100}.{amount % 100:00} AUTH A{trxSeq:00000}</receipt></transaction-auth>");
                    pending = (amount, function == "reversal" ? -1 : 1);
                    break;
                }
            case "transaction-finish":
                {
                    bool outcome = request.GetAttribute("outcome") is "1" or "true";
                    int amount = pending?.amount ?? 0;
                    if (outcome && pending != null)
                    {
                        count++;
                        total += pending.Value.sign * amount;
                    }
                    pending = null;
                    Send(stream, $"<transaction-end id=\"{id}\" outcome=\"{(outcome ? 1 : 0)}\" amount=\"{amount}\" commited-amount=\"{(outcome ? amount : 0)}\"/>");
                    break;
                }
            case "balance-request":
                Send(stream, $"<balance-response id=\"{id}\" ecrseq=\"{++ecrseq}\" balance-time=\"{DateTime.Now:s}\" receipt-copy-count=\"1\" receipt-merchant-count=\"0\"><receipt>BALANCE {Totals()}</receipt></balance-response>");
                count = 0;
                total = 0;
                break;
            case "device-control-request":
                Send(stream, $"<device-control-response id=\"{id}\" device-control-class=\"{request.GetAttribute("device-control-class")}\" device-control-command=\"{request.GetAttribute("device-control-command")}\" device-control-result=\"0\"/>");
                break;
            case "query-status":
                Send(stream, Status(activation, 0));
                break;
        }
    }
}

string Status(int activationState, int deviceEvent) => $"<status activation-state=\"{activationState}\" device-status-code=\"{activationState}\" device-event-code=\"{deviceEvent}\"/>";

string Totals() => $"{count} TRX EUR {total / 100}.{Math.Abs(total % 100):00}";

static string X(string s) => SecurityElement.Escape(s);

static bool Read(Stream stream, byte[] buffer)
{
    for (int at = 0; at < buffer.Length;)
    {
        int n = stream.Read(buffer, at, buffer.Length - at);
        if (n <= 0) return false;
        at += n;
    }
    return true;
}

static void Send(Stream stream, string xml)
{
    byte[] data = Encoding.ASCII.GetBytes(xml);
    byte[] frame = new byte[5 + data.Length];
    frame[3] = (byte)(data.Length / 256);
    frame[4] = (byte)data.Length;
    data.CopyTo(frame, 5);
    stream.Write(frame);
}
