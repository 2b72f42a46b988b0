/*
 * Runs the ZenmeRio payment terminal classes against local servers and the database fixture,
 * inside a UI host started by MercatorUi.Program.Start. Each terminal is built with its settings
 * and then switched on by Enabled, which sets a non-public property. Before a call that opens a
 * modal form, WhenOpen arranges a timer that finds the form and clicks a button on it. The
 * terminal's answer is then put into a PIEDS_V row, built by Pieds or Document, so that
 * ChangeAmountAfterDebit and the history methods can read it back. The classes that use
 * SqlServerFixture share the "database" collection, and every test sets Api.IsWeb and clears it
 * again at the end.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MercatorApi;
using Xunit;
using ZenmeRio;

namespace Mercator.Tests
{
    /// <summary>
    /// The payment terminals against their stand-ins. The start passes no licence: each terminal
    /// class is built with its settings and enabled as its licensed init would have enabled it.
    /// The host keeps each payment slot's answer in the terminal's PIEDS_V column as
    /// &lt;Paiem{i}&gt;answer&lt;/Paiem{i}&gt;, which the tests do in its place.
    /// </summary>
    public class PayTermTests : IDisposable
    {
        /// <summary>
        /// A field initialiser, so each test gets its own host on a fresh empty data folder, and
        /// Dispose frees it.
        /// </summary>
        private readonly MercatorUi.MainForm host = MercatorUi.Program.Start(ControllerTests.EmptyDataFolder(), ApiLangues.E, "", "");
        /// <summary>
        /// The server process a test starts, if any; Dispose kills it when it is still running.
        /// </summary>
        private Process standIn;

        public PayTermTests()
        {
            Api.IsWeb = true;
            // Clears whatever error an earlier test left, so the error assertions only see this
            // test's messages.
            Api.SetLastError("");
        }

        public void Dispose()
        {
            if (standIn != null && !standIn.HasExited) standIn.Kill();
            host.Dispose();
            Api.IsWeb = false;
        }

        /// <summary>A terminal's setting, as its OPTIONS row gives it.</summary>
        internal static void Setting(string key, string value)
        {
            // Adds the key when it is absent and then assigns it in every case, so a setting from
            // an earlier test is overwritten rather than kept.
            if (!MercatorController.Globals._params.ContainsKey(key)) MercatorController.Globals._params.Add(key, value);
            MercatorController.Globals._params[key] = value;
        }

        /// <summary>
        /// Mono posts every awaited continuation of the forms to one control, made on the first
        /// thread that used WinForms. The program has one UI thread, the tests several: while this
        /// lives the continuations come to the given control's thread, which pumps them during the
        /// payment form's ShowDialog.
        /// </summary>
        internal sealed class ContinuationsOnThisThread : IDisposable
        {
            /// <summary>
            /// Reads the private static invoke_control field by reflection; when the runtime has no
            /// such field it is null, and the class then does nothing.
            /// </summary>
            static readonly FieldInfo invokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
            private readonly object previous;
            /// <summary>
            /// Saves the control that was there before so that Dispose can put it back; the tests
            /// use it with using var, so it is restored when the test method ends.
            /// </summary>
            public ContinuationsOnThisThread(Control control) { previous = invokeControl?.GetValue(null); invokeControl?.SetValue(null, control); }
            public void Dispose() => invokeControl?.SetValue(null, previous);
        }

        /// <summary>
        /// Today's date as eight digits, day first, with the invariant culture, as it is fed into
        /// the key hash passed to each terminal.
        /// </summary>
        internal static string Today => DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo);

        /// <summary>Past the licence: what the licensed init sets last.</summary>
        internal static T Enabled<T>(T terminal) where T : PayTerm
        {
            // Without a licence the constructor must leave the terminal off; the error it recorded
            // is cleared afterwards so that later checks start empty.
            Assert.False(terminal.Enabled);
            typeof(PayTerm).GetProperty("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terminal, true);
            Api.SetLastError("");
            return terminal;
        }

        /// <summary>Once the modal form of type formName is open, acts on it (a person at the till).</summary>
        internal static void WhenOpen(string formName, Action<Form> act)
        {
            // A WinForms timer ticks on the thread that pumps messages, so it fires during the
            // terminal's ShowDialog. It must be started before the blocking call, and it stops
            // itself before acting so that act runs only once.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // Matches on the type name and on Visible, so a form that is still being built or
                // is already hidden is skipped until a later tick.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formName && f.Visible);
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// <summary>
        /// Looks at buttons placed directly on the form and one level down inside panels, and First
        /// throws when no button has exactly this text.
        /// </summary>
        internal static void Click(Form form, string text) =>
            form.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).Concat(form.Controls.OfType<Button>()).First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Builds a one-row table in which the first column wraps the answer as slot 1. Each extra
        /// column takes its type from its value, so ("TOT_PAIEM1", 15.0) makes a double column
        /// holding 15.
        /// </summary>
        internal static DataRow Pieds(string column, string answer, params (string name, object value)[] more)
        {
            var table = new DataTable("PIEDS_V");
            table.Columns.Add(column, typeof(string));
            foreach (var (name, value) in more) table.Columns.Add(name, value.GetType());
            DataRow row = table.Rows.Add(new object[] { "<Paiem1>" + answer + "</Paiem1>" }.Concat(more.Select(m => m.value)).ToArray());
            return row;
        }

        /// <summary>
        /// The row's own table is added, so it must not belong to another DataSet yet; an empty CLI
        /// table goes with it.
        /// </summary>
        static DataSet BillingDataSet(DataRow pieds)
        {
            var ds = new DataSet();
            ds.Tables.Add(pieds.Table);
            ds.Tables.Add(new DataTable("CLI"));
            return ds;
        }

        [Fact]
        public void CaisseAp_pays_or_refuses_and_the_paid_amount_is_read_back()
        {
            // The doubled braces leave {0} for LocalServer.Start to fill with the free port; the
            // other two arguments are passed to the server as they stand.
            standIn = LocalServer.Start("dotnet", $"\"{LocalServer.StubDll("CaisseApTerminal")}\" {{0}} 2000 200", out int port);
            string host = "127.0.0.1:" + port;
            Setting("CNCRT_TO_S", "3");
            Setting("CNCRT_TO_C", "10");
            // The second argument is a SHA-1 hash from Api.Xsha1Internal over a fixed prefix, the
            // host and today's date.
            PayTermConcert terminal = Enabled(new PayTermConcert(host, Api.Xsha1Internal("cOncert#" + host + "|" + Today)));

            string message = null, key = null;
            // The callback records the message and the key that the terminal shows; the last
            // argument is the payment slot, 1 here.
            string result = terminal.RequestDebit(12.5, 0, "001", "", (m, owner, k) => { message = m; key = k; }, null, 1);
            Assert.Contains("{\"Tag\":\"CB\",\"Name\":", result);
            Assert.Equal("001", terminal.LastMode);
            Assert.Equal("CNCRT_STOP", key);
            Assert.StartsWith("Caisse-AP transaction : OK !\r\nCB (VISA/MASTERCARD) en contact\r\n", message);

            // The row says 15 was paid in slot 1, but the terminal's answer holds 12.5, and
            // ChangeAmountAfterDebit must return true and give 12.5.
            DataSet billing = BillingDataSet(Pieds("CONCERT", result, ("TOT_PAIEM1", 15.0)));
            Assert.True(terminal.ChangeAmountAfterDebit(billing, 1, out double paid));
            Assert.Equal(12.5, paid);

            // The callback throws, so the test would fail if a refused payment still showed a
            // success message.
            Assert.Null(terminal.RequestDebit(12.5, 0, "001", "", (m, owner, k) => throw new InvalidOperationException(m), null, 2)); // 7.50 left on the card
            Assert.Contains("04 = Refusée", Api.GetLastError());
        }

        [Fact]
        public void VivaWallet_pays_declines_and_cancels()
        {
            standIn = LocalServer.Start("dotnet", $"\"{LocalServer.StubDll("VivaWalletTerminal")}\" {{0}} 2000 1500", out int port);
            string host = "127.0.0.1:" + port;
            Setting("VIVAW_TO_S", "3");
            Setting("VIVAW_TO_C", "10");
            PayTermVivaWallet terminal = Enabled(new PayTermVivaWallet(host, Api.Xsha1Internal("VivaWallet@" + host + "|" + Today)));

            string message = null;
            string result = terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => message = m, null, 1);
            Assert.StartsWith("<resultCodeResp>00</resultCodeResp><cardTypeResp>VISA</cardTypeResp><authCodeResp>000001</authCodeResp>", result);
            Assert.StartsWith("Viva Wallet transaction : OK !\r\nVISA\r\n", message);

            // The same amount in slot 2 is declined, and the reason from the server follows the
            // fixed first line of the error.
            Assert.Null(terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 2));
            Assert.Equal("Impossible to send the payment!\r\nDeclined: insufficient funds", Api.GetLastError());

            // The error is cleared so that the check after the cancellation proves that a cancel
            // records no error.
            Api.SetLastError("");
            // Arranged before RequestDebit, which blocks while its form is shown.
            WhenOpen("VivaWalletForm", form => Click(form, "Cancel"));
            Assert.Null(terminal.RequestDebit(5, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 3));
            Assert.Equal("", Api.GetLastError());
        }

        [Fact]
        public void Glory_gives_change_takes_a_deposit_collects_and_reports_what_it_cannot_give_back()
        {
            const string server = "glory-test";
            // Reading Handle creates the host's window handle, so the control can take the
            // continuations that ContinuationsOnThisThread sends to it.
            Assert.NotEqual(IntPtr.Zero, host.Handle);
            using var continuations = new ContinuationsOnThisThread(host);
            PayTermGlory terminal = new PayTermGlory(server);
            Assert.Equal("Option GLORY not found !", Api.GetLastError());
            // The constructor failed to find its option, so the operator for the same server name
            // is assigned by hand.
            terminal.fccOperator = new MercatorAdditionalDevices.FccOperator(server);
            Enabled(terminal);

            // FccOperator amounts are in hundredths: the 12.30 debit shows as 1230, and 2000 is
            // the 20.00 note that later comes back as kept 20.
            MercatorAdditionalDevices.FccOperator.Insert(server, 2000);
            string message = null;
            string result = terminal.RequestDebit(12.3, 0, "", "", (m, owner, k) => message = m, null, 1);
            Assert.StartsWith("<Id></Id><SeqNo>", result);
            Assert.Contains("<Amount>1230</Amount><AmountTotal>1230</AmountTotal><Result>0</Result>", result);
            Assert.Equal("Glory transaction : OK !\r\n  12.30 EUR", message);
            // The whole amount was taken with change given, so there is no amount to change and
            // the call returns false.
            Assert.False(terminal.ChangeAmountAfterDebit(BillingDataSet(Pieds("GLORY", result)), 1, out _));

            MercatorAdditionalDevices.FccOperator.Insert(server, 5000, 5000);
            WhenOpen("GloryFormDeposit", form => Click(form, "Ok"));
            // Two inserts of 5000 give a deposit of 100 made of two notes of 50.
            RetPayTermCashDepositRemitting deposit = terminal.RequestDeposit(null);
            Assert.Equal(100, deposit.Amount);
            Assert.Equal("<line><c>50</c><v>2</v></line>", deposit.Coupure);

            // Full empties the machine, so the next payment below finds no coins to give change
            // from.
            WhenOpen("GloryFormCollect", form => Click(form, "Full"));
            RetPayTermCashDepositRemitting collect = terminal.RequestCollect(null);
            Assert.Contains("<line><c>50</c><v>2</v></line>", collect.Coupure);
            Assert.Contains("<line><c>20</c><v>11</v></line>", collect.Coupure); // the float's ten and the note paid with

            // emptied: the next payment keeps the note and can't give the change back
            MercatorAdditionalDevices.FccOperator.Insert(server, 2000);
            result = terminal.RequestDebit(12.3, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 1);
            // The regular expression collapses runs of spaces before comparing; 20.00 paid for
            // 12.30 leaves 7.70 to give back by hand.
            Assert.Equal("CAUTION: Glory cannot make change on this amount. So, you must manually give back an amount of 7.70 EUR", System.Text.RegularExpressions.Regex.Replace(Api.GetLastError(), " +", " "));
            Assert.True(terminal.ChangeAmountAfterDebit(BillingDataSet(Pieds("GLORY", result)), 1, out double kept));
            // Since no change was given, the whole 20 note is reported as kept.
            Assert.Equal(20, kept);
        }
    }
}

namespace Mercator.Tests
{
    /// <summary>The billing engine of a document, as the host hands it to the payment terminals.</summary>
    internal class TestBillingEngine : MercatorController.IBillingEngine
    {
        /// <summary>
        /// Only PIEDS and the DataSet taken from its table carry data, so the row must already sit
        /// in a table of a DataSet; every other member returns a constant or null.
        /// </summary>
        public TestBillingEngine(DataRow pieds) { PIEDS = pieds; }
        public Form BillingForm => null;
        public DataSet DataSet => PIEDS.Table.DataSet;
        public string Journal => "VT";
        public string Id => "D1";
        public DataTable PAIEM => null;
        public long Piece => 1;
        public long PieceEstimated => 1;
        public DataRow PIEDS { get; }
        public DataTable LIGNES => null;
        public DataRow SEQUENC => null;
        public int Type => 1;
        public string UserName => "U1";
        public string VarQ => "";
        public int NDecPu => 2;
        public string UniqueIdForExtApp => "";
    }

    /// <summary>
    /// Shares the "database" collection with PenguinTests and GoCryptoTests, so xUnit runs these
    /// database tests one after another.
    /// </summary>
    [Collection("database")]
    public class GiftCardTests
    {
        private readonly SqlServerFixture server;
        public GiftCardTests(SqlServerFixture server) { this.server = server; }

        /// <summary>
        /// Fails the test with Api.LastError as its message when the statement does not run.
        /// </summary>
        private void exec(string sql) => Assert.True(Api.SqlExec(server.ConnectionString, sql), Api.LastError);

        /// <summary>
        /// One document row with a net total of 30 and 30 paid in slot 1; BONCADEAU stays empty
        /// unless an answer is given.
        /// </summary>
        static TestBillingEngine Document(string boncadeau = "")
        {
            var ds = new DataSet();
            DataTable pieds = ds.Tables.Add("PIEDS_V");
            ds.Tables.Add("CLI");
            pieds.Columns.Add("date", typeof(DateTime));
            pieds.Columns.Add("BONCADEAU", typeof(string));
            pieds.Columns.Add("net_dv", typeof(double));
            pieds.Columns.Add("tot_paiem1", typeof(double));
            return new TestBillingEngine(pieds.Rows.Add(new DateTime(2026, 12, 18), boncadeau, 30.0, 30.0));
        }

        /// <summary>The card id the cashier types when asked.</summary>
        static string Pay(PayTermBonCadeau giftCard, TestBillingEngine document, string card)
        {
            // The card prompt is a plain Form, so it is matched by that type name; the first text
            // box gets the card id and OK is clicked.
            PayTermTests.WhenOpen("Form", form =>
            {
                form.Controls.OfType<TextBox>().First().Text = card;
                PayTermTests.Click(form, "OK");
            });
            return giftCard.RequestDebit(30, 0, "", "", (m, owner, k) => { }, document, 1);
        }

        [Fact]
        public void A_sold_gift_card_pays_up_to_its_balance_and_an_unknown_one_is_refused()
        {
            // Clears the sales lines and the cash history so that the card balances below start
            // from the one sold line.
            exec("delete from LIGNES_V; delete from HISCAISS");
            exec("insert into LIGNES_V (id, idboncadpayterm, tot_net_ti, dateboncadeaupayterm) values ('S1', 'GC1', 50, '2027-12-31')"); // sold
            // Starting the host on the fixture's data folder is what lets the gift card class find
            // its database.
            using (MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                Api.IsWeb = true;
                try
                {
                    var giftCard = new PayTermBonCadeau();
                    // Unlike the other terminals, the gift card is on right after construction,
                    // without Enabled.
                    Assert.True(giftCard.Enabled);

                    TestBillingEngine document = Document();
                    string answer = Pay(giftCard, document, "GC1");
                    Assert.Equal("<IdBon>GC1</IdBon><Solde>50</Solde><Consomme>0</Consomme>", answer);

                    // Does what the host does: it stores the answer in slot 1 of the BONCADEAU
                    // column.
                    document.PIEDS["BONCADEAU"] = "<Paiem1>" + answer + "</Paiem1>";
                    // With 30 due and a balance of 50, all 30 is consumed, and the answer in the
                    // column is rewritten with Consomme set to 30.
                    Assert.True(giftCard.ChangeAmountAfterDebit(document.DataSet, 1, out double paid));
                    Assert.Equal(30, paid);
                    Assert.Equal("<Paiem1><IdBon>GC1</IdBon><Solde>50</Solde><Consomme>30</Consomme></Paiem1>", document.PIEDS["BONCADEAU"]);
                    // One history entry names the card column and id for slot 1 and is not a
                    // cancellation.
                    PayTermHisCaiss used = Assert.Single(giftCard.ChangeCmdSqlHiscaiss(document.DataSet, false, null));
                    Assert.Equal(("IDBONCADPAYTERM", "GC1", 1, false), (used.NomCol, used.ValCol, used.TypePaiem, used.Cancel));
                    exec("insert into HISCAISS (idboncadpayterm, solde) values ('GC1', 30)"); // the host books it

                    // The same document already holds GC1 in BONCADEAU, so a second use is
                    // refused.
                    Assert.Null(Pay(giftCard, document, "GC1"));
                    Assert.Equal("Gift card already present in the document!", Api.GetLastError());
                    // A fresh document sees a balance of 20, which is the 50 sold minus the 30
                    // booked.
                    Assert.Equal("<IdBon>GC1</IdBon><Solde>20</Solde><Consomme>0</Consomme>", Pay(giftCard, Document(), "GC1"));

                    // A second booking of 20 brings the balance to 0, so the card is now reported
                    // empty.
                    exec("insert into HISCAISS (idboncadpayterm, solde) values ('GC1', 20)");
                    Assert.Null(Pay(giftCard, Document(), "GC1"));
                    Assert.Equal("Empty gift card !", Api.GetLastError());
                    Assert.Null(Pay(giftCard, Document(), "GC9"));
                    Assert.Equal("Gift card not found!", Api.GetLastError());
                }
                finally
                {
                    Api.IsWeb = false;
                }
            }
        }
    }
}

namespace Mercator.Tests
{
    /// <summary>
    /// The Penguin terminal: the notification reaches the phone (player id 127.0.0.1) through the
    /// notification client's socket (port 10102), played here by the test, which then writes the
    /// phone's answer row into PENGUIN_PAYMENTS on the database stand-in.
    /// </summary>
    [Collection("database")]
    public class PenguinTests
    {

        /// <summary>
        /// The fixture gives the connection string and the data folder used by the host and by the
        /// answer rows.
        /// </summary>
        private readonly SqlServerFixture server;
        public PenguinTests(SqlServerFixture server) { this.server = server; }

        /// <summary>
        /// The answer for the PENGUIN_PAYMENTS table is always sent as VarChar.
        /// </summary>
        System.Threading.Tasks.Task<Newtonsoft.Json.Linq.JObject> Phone(string answer) => Phone(server, "PENGUIN_PAYMENTS", answer, SqlDbType.VarChar);

        /// <summary>
        /// The phone: takes one notification and writes its answer into the table's row of the
        /// notification's id.
        /// </summary>
        internal static System.Threading.Tasks.Task<Newtonsoft.Json.Linq.JObject> Phone(SqlServerFixture server, string table, object answer, SqlDbType type)
        {
            // The listener is started before the task is returned, so the terminal cannot connect
            // before the port is listening. The port is fixed, so only one Phone may be waiting at
            // a time.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 10102);
            listener.Start();
            return System.Threading.Tasks.Task.Run(() => Answer(server, listener, table, answer, type));
        }

        static Newtonsoft.Json.Linq.JObject Answer(SqlServerFixture server, System.Net.Sockets.TcpListener listener, string table, object answer, SqlDbType type)
        {
            try
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var text = new System.Text.StringBuilder();
                    var buffer = new byte[4096];
                    while (!text.ToString().EndsWith("<EOF>")) text.Append(System.Text.Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    // Sends a two-byte OK reply before the notification is handled.
                    stream.Write(System.Text.Encoding.UTF8.GetBytes("OK"), 0, 2);
                    // Strips <EOF> and parses the rest as JSON.
                    var notification = Newtonsoft.Json.Linq.JObject.Parse(text.ToString().Replace("<EOF>", ""));
                    // With a null table, the notification is only captured and no row is written.
                    if (table != null)
                        Assert.True(Api.SqlExec(server.ConnectionString, $"insert into {table} (id, result) values (@id, @result)",
                            new MercatorSqlParam("@id", new Guid((string)notification["DicoParams"]["id"])), new MercatorSqlParam("@result", answer, type)), Api.LastError);
                    return notification;
                }
            }
            finally
            {
                // Stops the listener even when the read or the insert fails, which frees port
                // 10102 for the next Phone.
                listener.Stop();
            }
        }

        [Fact]
        public void A_payment_answered_by_the_phone_is_paid_or_cancelled()
        {
            using (var host = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                // Creating the handle now lets the host take the continuations that are sent to
                // it.
                Assert.NotEqual(IntPtr.Zero, host.Handle);
                Api.IsWeb = true;
                try
                {
                    using var continuations = new PayTermTests.ContinuationsOnThisThread(host);
                    PayTermPenguin terminal = new PayTermPenguin("127.0.0.1", "SumUp", "20", Api.Xsha1Internal("127.0.0.1PgN$SumUp|" + PayTermTests.Today));
                    // The constructor refuses this player id without a licence, and Enabled then
                    // switches the terminal on anyway.
                    Assert.Equal("Your Mercator licence does not support the PlayerId 127.0.0.1!", Api.GetLastError());
                    PayTermTests.Enabled(terminal);

                    // The phone must be listening before RequestDebit sends its notification.
                    var phone = Phone("<TerminalName>SumUp</TerminalName><TransactionCode>TX1</TransactionCode>");
                    string message = null;
                    // The debit result is the answer row exactly as the phone wrote it.
                    Assert.Equal("<TerminalName>SumUp</TerminalName><TransactionCode>TX1</TransactionCode>", terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => message = m, null, 1));
                    Assert.True(phone.Wait(10000));
                    Assert.Equal("PayTermSumUp", (string)phone.Result["DicoParams"]["action"]);
                    // The notification carries the amount with two decimals, so 12.5 is sent as
                    // "12.50".
                    Assert.Equal("12.50", (string)phone.Result["DicoParams"]["tot"]);
                    Assert.StartsWith("SumUp transaction : OK !", message);

                    phone = Phone("Cancelled by the customer");
                    Assert.Null(terminal.RequestDebit(8, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 2));
                    Assert.Equal("Impossible to send the payment!\r\nCancelled by the customer", Api.GetLastError());
                    // The phone wrote one row for each payment, yet the assertion requires that no
                    // row remains in PENGUIN_PAYMENTS after both.
                    Assert.Empty(Api.Zselect(server.ConnectionString, "select * from PENGUIN_PAYMENTS").Tables[0].Rows);
                }
                finally
                {
                    Api.IsWeb = false;
                }
            }
        }
    }
}

namespace Mercator.Tests
{
    /// <summary>
    /// The GoCrypto terminal against stubs/GoCrypto (terminal code 4711, a wallet of 20.00 EUR, the
    /// payer answering after 1.5 s); its form opens a connection to the database before it listens.
    /// </summary>
    [Collection("database")]
    public class GoCryptoTests
    {
        private readonly SqlServerFixture server;
        public GoCryptoTests(SqlServerFixture server) { this.server = server; }

        [Fact]
        public void A_paired_till_pays_is_declined_cancels_and_refuses_an_amount_over_the_limit()
        {
            // Runs stubs/GoCrypto through TlsStandIn with these arguments, and it is disposed when
            // the method ends.
            using var service = new TlsStandIn("GoCrypto", "0 \"{0}\" 4711 2000 1500");
            using (var host = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                Assert.NotEqual(IntPtr.Zero, host.Handle);
                Api.IsWeb = true;
                try
                {
                    using var continuations = new PayTermTests.ContinuationsOnThisThread(host);
                    PayTermGoCrypto terminal = new PayTermGoCrypto("OPT", Api.Xsha1Internal("OPT<INSTANCE_SALT>" + PayTermTests.Today));
                    // The option is not found without a licence, so the timeouts are set by hand
                    // below.
                    Assert.Equal("Option GOCRYPTO not found !", Api.GetLastError());
                    terminal._timeOutPayment = 10; // what the licensed init reads from GC4_TO and GC3_TO
                    terminal._timeOutUrl = 5;
                    PayTermTests.Enabled(terminal);
                    // AfterLogin opens the form that asks for the terminal code, so the answer is
                    // arranged first; typing 4711 pairs the till.
                    PayTermTests.WhenOpen("Form", form =>
                    {
                        form.Controls.OfType<TextBox>().First().Text = "4711";
                        PayTermTests.Click(form, "OK");
                    });
                    terminal.AfterLogin();

                    string message = null;
                    // A successful payment returns a 32-digit hexadecimal transaction id and
                    // SUCCESS.
                    Assert.Matches("^<transaction_id>[0-9a-f]{32}</transaction_id><status>SUCCESS</status>$", terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => message = m, null, 1));
                    Assert.StartsWith("GoCrypto transaction : OK !", message);

                    // 40 is more than the wallet the class summary gives, so the server declines
                    // it.
                    Assert.Null(terminal.RequestDebit(40, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 2));
                    Assert.Equal("Impossible to send the payment!\r\nDECLINED", Api.GetLastError());

                    // The error is cleared so that the cancellation can be shown to record none.
                    Api.SetLastError("");
                    PayTermTests.WhenOpen("GoCryptoForm", form => PayTermTests.Click(form, "Cancel"));
                    Assert.Null(terminal.RequestDebit(5, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 3));
                    Assert.Equal("", Api.GetLastError());

                    // No callback is passed, so this amount must be refused before any message is
                    // shown.
                    Assert.Null(terminal.RequestDebit(30000000, 0, "", "", null, null, 4));
                    Assert.Equal("Amount is not allowed!", Api.GetLastError());
                    // Disposed explicitly before the host is closed.
                    terminal.Dispose();
                }
                finally
                {
                    Api.IsWeb = false;
                }
            }
        }
    }
}
