/*
 * Stand-in for an Ingenico payment terminal speaking the ECR protocol ("P4Y-ECR!" TLV frames) to
 * the till: it connects to the till's TCP port on 127.0.0.1, says hello with its terminal id, and
 * answers transaction, cancel, last-transaction status and ticket requests. Its card pays up to a
 * limit: a larger payment is declined; a refund is always accepted. The cardholder takes
 * "PIN delay" to enter the PIN, during which a cancel request stops the transaction and a
 * last-transaction status request is answered "not available" (the transaction isn't over). With
 * "lostanswer" the transactions' responses are lost on the way, as on a broken link: the till
 * learns the outcome by asking for the last transaction.
 * Usage: IngenicoTerminal <till port> <terminal id> <card limit in cents> <PIN delay ms> [nohello] [lostanswer]
 * Exit code 0 when the till closes the link after serving it, 2 when it refuses the hello.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using MelraTec.TlvLib;
using MelraTec.Utilities;

int port = int.Parse(args[0]);
string terminalId = args[1];
uint limit = uint.Parse(args[2]);
int pinDelay = int.Parse(args[3]);
bool hello = !args.Contains("nohello");
bool lostAnswer = args.Contains("lostanswer");

TcpClient client = new TcpClient();
for (int i = 0; ; i++)
{
    try { client.Connect("127.0.0.1", port); break; }
    catch (SocketException) when (i < 100) { Thread.Sleep(100); }
}
NetworkStream stream = client.GetStream();
ushort sequence = 0;
var incoming = new BlockingCollection<TlvMessageEcr>();
new Thread(() =>
{
    while (true)
    {
        var message = new TlvMessageEcr();
        try { if (message.Deserialise(stream) == 0) break; } catch (IOException) { break; }
        incoming.Add(message);
    }
    incoming.CompleteAdding();
}) { IsBackground = true }.Start();

Last? last = null;

if (hello)
{
    var request = Message(MessageType.HelloRequest);
    request.Body.AddTlvAsString((uint)Tag.SerialNumber, "SN-" + terminalId);
    request.Body.AddTlvAsString((uint)Tag.LogicalId, terminalId);
    Send(request);
    if (!incoming.TryTake(out var answer, 10000) || Type(answer) != MessageType.HelloResponse) return 2;
    Console.WriteLine("hello answered");
}

foreach (var message in incoming.GetConsumingEnumerable())
{
    switch (Type(message))
    {
        case MessageType.TransactionRequest: Transaction(message); break;
        case MessageType.CancelRequest: Send(Answer(MessageType.CancelResponse, EcrResultCode.Rejected)); break; // nothing running
        case MessageType.LastTransactionStatusRequest:
            {
                var response = Answer(MessageType.LastTransactionStatusResponse, last == null ? EcrResultCode.NotAvailable : EcrResultCode.ResultOK);
                if (last != null)
                {
                    response.Body.AddTlvUInt64AsHex((uint)Tag.TransactionId, last.Id);
                    response.Body.AddTlvUInt8AsHex((uint)Tag.ActionResultCode, (byte)last.Result); // also in the result block
                    var result = new TlvConstructed((uint)Tag.TransactionResult);
                    result.AddTlvUInt8AsHex((uint)Tag.ActionResultCode, (byte)last.Result);
                    result.AddTlvUInt32AsBcd((uint)Tag.Amount, last.Cents);
                    result.AddTlvUInt8AsBcd((uint)Tag.Precision, 2);
                    result.AddTlvUInt16AsBcd((uint)Tag.CurrencyCode, 978);
                    result.AddTlv(new Tlv((uint)Tag.DateTime, new[] { last.When.Year / 100, last.When.Year % 100, last.When.Month, last.When.Day, last.When.Hour, last.When.Minute, last.When.Second }.Select(v => Conversions.UInt8ToBcd((byte)v)).ToArray()));
                    response.Body.AddTlv(result);
                }
                Send(response);
                break;
            }
        case MessageType.LastTransactionTicketRequest:
            {
                var response = Answer(MessageType.LastTransactionTicketResponse, last == null ? EcrResultCode.NotAvailable : EcrResultCode.ResultOK);
                if (last != null) response.Body.AddTlv(Tickets(last));
                Send(response);
                break;
            }
        case MessageType.ByeRequest:
            {
                var response = Answer(MessageType.ByeResponse, EcrResultCode.ResultOK);
                response.Body.AddTlvUInt8AsHex((uint)Tag.ByeReason, message.Body.FindTlv((uint)Tag.ByeReason).GetValueUInt8FromHex());
                Send(response);
                return 0;
            }
    }
}
return 0;

// A payment: the amount is shown, the cardholder enters the PIN (or the till cancels), then the
// card's limit decides.
void Transaction(TlvMessageEcr request)
{
    var data = request.Body.FindTlvConstructed((uint)Tag.TransactionData);
    uint cents = data.FindTlv((uint)Tag.Amount).GetValueUInt32FromBcd();
    var type = (TransactionType)data.FindTlv((uint)Tag.TransactionType).GetValueUInt8FromHex();
    byte width = request.Body.FindTlvConstructed(0xA5)?.FindTlv((uint)Tag.LineWidth)?.GetValueUInt8FromBcd() ?? 36;
    ulong id = request.Body.FindTlv((uint)Tag.TransactionId).GetValueUInt64FromHex();

    var report = Message(MessageType.InformationReport);
    report.Body.AddTlvUInt8AsHex((uint)Tag.TransactionStage, (byte)TransactionStage.PinEntry);
    report.Body.AddTlvAsString((uint)Tag.TransactionStageInformation, "Enter PIN");
    Send(report);

    for (var pin = System.Diagnostics.Stopwatch.StartNew(); incoming.TryTake(out var interrupt, Math.Max(0, pinDelay - (int)pin.ElapsedMilliseconds));)
    {
        if (Type(interrupt) == MessageType.CancelRequest)
        {
            last = new Last(id, cents, type, TransactionResult.Cancelled, width);
            Send(Answer(MessageType.CancelResponse, EcrResultCode.ResultOK));
            return;
        }
        if (Type(interrupt) == MessageType.LastTransactionStatusRequest)
            Send(Answer(MessageType.LastTransactionStatusResponse, EcrResultCode.NotAvailable));
    }
    var result = type == TransactionType.Refund || cents <= limit ? TransactionResult.Ok : TransactionResult.Declined;
    last = new Last(id, cents, type, result, width);
    if (result == TransactionResult.Ok) limit -= type == TransactionType.Refund ? 0 : cents;

    var response = Answer(MessageType.TransactionResponse, EcrResultCode.ResultOK);
    response.Body.AddTlv(Tickets(last));
    response.Body.AddTlvUInt8AsHex((uint)Tag.ActionResultCode, (byte)result);
    if (result == TransactionResult.Ok) response.Body.AddTlvUInt16AsHex(0xDF5F, 0x2002); // the card's brand: Visa
    if (!lostAnswer) Send(response);
}

TlvConstructed Tickets(Last t)
{
    var action = new TlvConstructed(0xA6);
    foreach (TicketType copy in new[] { TicketType.CardHolder, TicketType.Merchant })
    {
        var group = new TlvConstructed((uint)Tag.DataGroup);
        group.AddTlvUInt8AsHex((uint)Tag.TicketType, (byte)copy);
        string[] lines = { "VISA", t.Type == TransactionType.Refund ? "REFUND" : "PAYMENT", $"EUR {t.Cents / 100}.{t.Cents % 100:00}", $"TERMINAL {terminalId}", $"TRX {t.Id}", t.Result.ToString().ToUpperInvariant(), copy == TicketType.CardHolder ? "CARDHOLDER COPY" : "MERCHANT COPY" };
        group.AddTlvAsString((uint)Tag.Ticket, string.Join("\n", lines.Select(l => l.Length > t.Width ? l[..t.Width] : l)));
        action.AddTlv(group);
    }
    return action;
}

TlvMessageEcr Message(MessageType type)
{
    var header = new TlvConstructed(0xE1);
    header.AddTlvUInt32AsBcd(0x10, 2); // sender: terminal
    header.AddTlvUInt32AsBcd(0x11, (uint)type);
    header.AddTlvAsString((uint)Tag.TerminalId, terminalId);
    header.AddTlvUInt16AsHex(0x14, ++sequence);
    return new TlvMessageEcr(header, new TlvConstructed(0xE2), new TlvConstructed(0xE3));
}

TlvMessageEcr Answer(MessageType type, EcrResultCode code)
{
    var message = Message(type);
    message.Body.AddTlvUInt16AsHex((uint)Tag.EcrResult, (ushort)code);
    return message;
}

MessageType Type(TlvMessageEcr message) => (MessageType)message.Header.FindTlv(0x11).GetValueUInt32FromBcd();

void Send(TlvMessageEcr message)
{
    var buffer = new MemoryStream();
    message.Serialise(buffer);
    stream.Write(buffer.ToArray());
}

record Last(ulong Id, uint Cents, TransactionType Type, TransactionResult Result, byte Width)
{
    public DateTime When { get; } = DateTime.Now;
}
