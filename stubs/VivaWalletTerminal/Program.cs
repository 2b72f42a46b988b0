/*
 * Stand-in for a Viva Wallet payment terminal on the local network, speaking the messages of
 * VivaWalletForm: "LLLL|field|..." (LLLL the message's length). On a connection it greets first
 * ("0014|810|00|01": ready); a payment (200: sequence, amount in cents, currency, reference) is
 * answered after the cardholder's delay with 210 (sequence, result, card type, authorisation,
 * masked card number, transaction id): 00 approved, or 51 declined when the amount passes the
 * card's limit. A cancel (400) during the delay is acknowledged (410) and ends the payment with
 * result 17.
 * Usage: VivaWalletTerminal <port> <card limit in cents> <delay ms>
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = int.Parse(args[0]);
long limit = long.Parse(args[1]);
int delay = int.Parse(args[2]);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening " + port);
int transaction = 0;

while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    var incoming = new BlockingCollection<string[]>();
    try { Send(stream, "810", "00", "01"); } catch (IOException) { continue; }
    new Thread(() =>
    {
        try
        {
            while (Read(stream, 4) is byte[] length && Read(stream, int.Parse(Encoding.ASCII.GetString(length)) - 4) is byte[] body)
                incoming.Add(Encoding.UTF8.GetString(body)[1..].Split('|'));
        }
        catch (IOException) { }
        incoming.CompleteAdding();
    }) { IsBackground = true }.Start();

    try
    {
        foreach (string[] request in incoming.GetConsumingEnumerable())
        {
            if (request[0] != "200") continue;
            string sequence = request[1];
            long cents = long.Parse(request[2]);
            if (incoming.TryTake(out string[]? next, delay) && next[0] == "400")
            {
                Send(stream, "410", sequence, "00");
                Send(stream, "210", sequence, "17", "Cancelled");
            }
            else if (cents > limit)
                Send(stream, "210", sequence, "51", "Declined: insufficient funds");
            else
            {
                limit -= cents;
                transaction++;
                Send(stream, "210", sequence, "00", "VISA", transaction.ToString("D6"), "XXXXXXXXXXXX1234", "T" + transaction.ToString("D8"));
            }
        }
    }
    catch (IOException) { }
}

static byte[]? Read(Stream stream, int count)
{
    byte[] buffer = new byte[count];
    for (int at = 0; at < count;)
    {
        int n = stream.Read(buffer, at, count - at);
        if (n <= 0) return null;
        at += n;
    }
    return buffer;
}

static void Send(Stream stream, params string[] fields)
{
    string body = "|" + string.Join("|", fields);
    stream.Write(Encoding.UTF8.GetBytes((body.Length + 4).ToString("D4") + body));
}
