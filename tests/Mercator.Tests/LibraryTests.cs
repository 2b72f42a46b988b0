/*
 * Puts several library parts of the program through round trips and checks that each gives back
 * what went in: the settings text converters, the INI file reader and writer, the CryptorEngine
 * string cipher, the TLV message codec and the immediate TCP client. The INI test works in a
 * folder from ControllerTests.EmptyDataFolder. The cipher test sets the static
 * CryptorEngine.SecurityKey and empties it again in a finally block. The client test answers its
 * own requests from a loopback listener that runs on a background task.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxreLia;
using JalreDex;
using MelraTec.TlvLib;
using MercatorClientServer;
using MercatorConverter;
using Xunit;

namespace Mercator.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void StringConverter_round_trips_settings()
        {
            Assert.Equal(Color.Red, StringConverter.ToColor(StringConverter.FromColor(Color.Red)));
            // Compares ToArgb values instead of Color objects, because Color equality also weighs
            // the name and kind and not only the channels; the alpha of 10 must survive as well.
            Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), StringConverter.ToColor(StringConverter.FromColor(Color.FromArgb(10, 20, 30, 40))).ToArgb());
            Assert.Equal(new DateTime(2026, 12, 18), StringConverter.ToDate(StringConverter.FromDate(new DateTime(2026, 12, 18))));
            Assert.Equal(new Padding(1, 2, 3, 4), StringConverter.ToPadding(StringConverter.FromPadding(new Padding(1, 2, 3, 4))));
            Assert.Equal(AnchorStyles.Top | AnchorStyles.Right, StringConverter.ToAnchorStyles(StringConverter.FromAnchorStyles(AnchorStyles.Top | AnchorStyles.Right)));
            Assert.True(StringConverter.ToBoolean(StringConverter.FromBoolean(true)));
            // The same separator must be given to both calls, or the text splits differently on
            // the way back.
            Assert.Equal(new[] { "a", "b" }, StringConverter.ToStringArray(StringConverter.FromStringArray(new[] { "a", "b" }, ';'), ';'));
            // A Font has no useful value equality, so only the size and the bold style are checked
            // after the round trip.
            Font font = StringConverter.ToFont(StringConverter.FromFont(new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold)));
            Assert.Equal(11f, font.Size);
            Assert.True(font.Bold);
        }

        [Fact]
        public void IniFile_in_memory_reads_writes_and_strips_quotes()
        {
            string path = Path.Combine(ControllerTests.EmptyDataFolder(), "test.ini");
            // DataBase is written with quotes on purpose, and the value read back must come
            // without them.
            File.WriteAllText(path, "[Mercator]\nSqlServer=127.0.0.1,1433\nDataBase=\"MERCDB\"\n");
            IniFile ini = new IniFile(path, Encoding.UTF8);
            Assert.Equal("MERCDB", ini.IniReadValue("Mercator", "DataBase"));
            // A section that is not in the file reads as an empty string, not null.
            Assert.Equal("", ini.IniReadValue("Other", "Key"));
            ini.IniWriteValue("Mercator", "ComplSqlPwdDb", "x1");
            ini.IniWriteValue("Other", "Key", "v");
            // A second instance on the same path must see the new key in an existing section and
            // the whole new section, and must keep the untouched SqlServer value with its comma.
            IniFile again = new IniFile(path, Encoding.UTF8);
            Assert.Equal("x1", again.IniReadValue("Mercator", "ComplSqlPwdDb"));
            Assert.Equal("127.0.0.1,1433", again.IniReadValue("Mercator", "SqlServer"));
            Assert.Equal("v", again.IniReadValue("Other", "Key"));
        }

        [Fact]
        public void CryptorEngine_3des_round_trip()
        {
            // The key is static and shared by every caller, so it is emptied again in the finally
            // block.
            CryptorEngine.SecurityKey = "0123456789ABCDEFGHIJKLMN";
            try
            {
                string crypted = CryptorEngine.Encrypt("p@ss;word", false);
                Assert.NotEqual("p@ss;word", crypted);
                Assert.Equal("p@ss;word", CryptorEngine.Decrypt(crypted, false));
                // The boolean chooses a variant of the cipher, and text encrypted with one flag is
                // decrypted here with the same flag.
                Assert.Equal("p@ss;word", CryptorEngine.Decrypt(CryptorEngine.Encrypt("p@ss;word", true), true));
            }
            finally
            {
                CryptorEngine.SecurityKey = "";
            }
        }

        /// <summary>
        /// Builds a request with a BCD message type in the E1 header, a BCD amount of 1250 and a
        /// string id in the E2 body, and an empty E3 footer, then serialises it to bytes.
        /// </summary>
        private static byte[] ecrMessage()
        {
            TlvConstructed header = new TlvConstructed(0xE1);
            header.AddTlvUInt32AsBcd(0x11, (uint)MessageType.TransactionRequest);
            TlvConstructed body = new TlvConstructed(0xE2);
            body.AddTlvUInt32AsBcd(0x50, 1250);
            body.AddTlvAsString(0x1A, "TX000001");
            TlvMessageEcr message = new TlvMessageEcr(header, body, new TlvConstructed(0xE3));
            MemoryStream ms = new MemoryStream();
            message.Serialise(ms);
            return ms.ToArray();
        }

        [Fact]
        public void TlvMessageEcr_round_trips_and_refuses_a_corrupted_body()
        {
            byte[] bytes = ecrMessage();
            TlvMessageEcr read = new TlvMessageEcr();
            Assert.Equal(bytes.Length, read.Deserialise(new MemoryStream(bytes)));
            Assert.Equal((uint)MessageType.TransactionRequest, read.Header.FindTlv(0x11).GetValueUInt32FromBcd());
            Assert.Equal(1250u, read.Body.FindTlv(0x50).GetValueUInt32FromBcd());
            Assert.Equal("TX000001", read.Body.FindTlv(0x1A).GetValueFromString());
            // The footer was built empty, so its four-byte 0x1C value is added by Serialise.
            Assert.Equal(4, read.Footer.FindTlv(0x1C).Value.Length);

            // ASCII decoding maps one byte to one char, so the index of the text is also its byte
            // offset in the buffer.
            int pos = Encoding.ASCII.GetString(bytes).IndexOf("TX000001", StringComparison.Ordinal);
            bytes[pos] = (byte)'Y';
            // Changing a single byte of the body makes Deserialise return 0 instead of the length.
            Assert.Equal(0, new TlvMessageEcr().Deserialise(new MemoryStream(bytes)));
        }

        [Fact]
        public void MercatorImmediateClient_sends_the_command_and_wraps_the_answer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Accepts exactly three connections, one for each Request below, and answers each from
            // what a single Receive of at most 1024 bytes returns.
            Task peer = Task.Run(() =>
            {
                for (int i = 0; i < 3; i++)
                    using (Socket client = listener.AcceptSocket())
                    {
                        byte[] buffer = new byte[1024];
                        string cmd = Encoding.UTF8.GetString(buffer, 0, client.Receive(buffer));
                        // The client sends the command with an appended <EOF>, so a command only
                        // matches with that suffix.
                        client.Send(Encoding.UTF8.GetBytes(cmd == "VERSION<EOF>" ? "10.10" : cmd == "LIST<EOF>" ? new string('x', 3000) : "Unknown command"));
                    }
            });
            try
            {
                // The spaces around VERSION are trimmed before sending, and the answer comes back
                // inside RET tags.
                Assert.Equal("<RET>10.10</RET>", MercatorImmediateClient.Request("127.0.0.1:" + port, " VERSION ", Encoding.UTF8));
                Assert.Contains("unknown command", MercatorImmediateClient.Request("127.0.0.1:" + port, "FOO", Encoding.UTF8));
                // 3000 characters are more than one read, so the client must keep reading until
                // the peer closes.
                Assert.Equal("<RET>" + new string('x', 3000) + "</RET>", MercatorImmediateClient.Request("127.0.0.1:" + port, "LIST", Encoding.UTF8));
                peer.Wait(5000);
            }
            finally
            {
                listener.Stop();
            }
            // Runs after the listener has stopped: a host name where an address is expected is
            // refused with an ERR text, through the overload that takes no encoding.
            Assert.StartsWith("<ERR>IP address is invalid", MercatorImmediateClient.Request("localhost:1", "X"));
        }
    }
}
