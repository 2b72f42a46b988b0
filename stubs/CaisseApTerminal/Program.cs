/*
 * Stand-in for a Caisse-AP payment terminal: a TCP server on 127.0.0.1 that takes the till's
 * payment frame (fields of a two-letter tag, a three-digit length and the value: CZ version, CJ
 * till id, CA till number, CB amount in cents, CC card type, CD action, CE currency) and, after the
 * cardholder's delay, answers one frame in the same layout: AE 10 and AF 01 (authorised) with the
 * amount, the card type, a masked card number and an authorisation number, or AE 01 and AF 04
 * (refused) when the amount passes the card's limit. A connection that sends nothing is only a
 * link test.
 * Usage: CaisseApTerminal <port> <card limit in cents> <delay ms>
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = int.Parse(args[0]);
long limit = long.Parse(args[1]);
int delay = int.Parse(args[2]);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening " + port);
int authorisation = 0;

while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    byte[] buffer = new byte[1024];
    int read;
    try { read = stream.Read(buffer, 0, buffer.Length); } catch (IOException) { continue; }
    if (read <= 0) continue;
    var request = new Dictionary<string, string>();
    for (string frame = Encoding.ASCII.GetString(buffer, 0, read); frame.Length >= 5;)
    {
        int length = int.Parse(frame.Substring(2, 3));
        request[frame[..2]] = frame.Substring(5, length);
        frame = frame[(5 + length)..];
    }
    Thread.Sleep(delay);
    bool paid = long.Parse(request["CB"]) <= limit;
    var answer = new StringBuilder();
    void Field(string tag, string value) => answer.Append(tag).Append(value.Length.ToString("D3")).Append(value);
    Field("CZ", request["CZ"]);
    Field("CJ", request["CJ"]);
    Field("CA", request["CA"]);
    Field("AE", paid ? "10" : "01");
    Field("AF", paid ? "01" : "04");
    Field("CB", request["CB"]);
    Field("CC", request["CC"]);
    Field("CD", request["CD"]);
    if (paid)
    {
        limit -= long.Parse(request["CB"]);
        Field("AA", "497010XXXXXX1234");
        Field("AC", (++authorisation).ToString("D6"));
    }
    Field("CE", request["CE"]);
    try { stream.Write(Encoding.ASCII.GetBytes(answer.ToString())); } catch (IOException) { }
}
