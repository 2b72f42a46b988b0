/*
 * Drives PayTermIngenico against the IngenicoTerminal stub, with a MercatorUi host window started
 * per test so forms and the Tools menu have a handle and a message loop. Connect builds the
 * terminal, starts its private connection thread by reflection, and launches the stub with a card
 * limit in cents, a PIN delay in milliseconds and optional flags. Results and errors are read from
 * RequestDebit's return value, its message callback, and Api's static last error, which Until
 * polls while pumping the host's messages. Dispose restores the static Api settings so later tests
 * do not inherit them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MercatorApi;
using Xunit;
using ZenmeRio;

namespace Mercator.Tests
{
    /// <summary>
    /// PayTermIngenico against stubs/IngenicoTerminal. The start passes no licence, so the
    /// terminal class is built directly with its settings and its connection begins behind the
    /// licence checks: the test starts the connection thread that init() starts with the INGENICO
    /// option, and sets the terminal id that a licensed hello sets.
    /// </summary>
    public class IngenicoTests : IDisposable
    {
        /// <summary>
        /// Sent by the stub and expected at the start of each debit result; it is written by hand
        /// when the stub skips its hello.
        /// </summary>
        const string TerminalId = "3000142258";
        private readonly MercatorUi.MainForm host;
        /// <summary>
        /// Created in Connect, so it is still null in Dispose when a test fails before connecting.
        /// </summary>
        private PayTermIngenico terminal;
        private Process standIn;

        public IngenicoTests()
        {
            // A host form per test; CreateControl forces its handle into existence before any
            // terminal code runs, as the next assert checks.
            host = MercatorUi.Program.Start(ControllerTests.EmptyDataFolder(), ApiLangues.E, "", "");
            host.CreateControl();
            Assert.NotEqual(IntPtr.Zero, host.Handle);
            // Static Api state set here is reset in Dispose; the last error is cleared so
            // assertions see only this test's messages.
            Api.IsWeb = true;
            Api.SetLastError("");
        }

        public void Dispose()
        {
            terminal?.Dispose();
            if (standIn != null && !standIn.HasExited) standIn.Kill();
            host.Dispose();
            Api.IsWeb = false;
        }

        /// <summary>The till's side, as Init builds it, and the terminal's, connected.</summary>
        void Connect(string cardLimitCents, string pinDelayMs, bool hello, string options = "")
        {
            // A port that is free now, passed to both the terminal and the stub.
            int port = LocalServer.FreePort();
            // The last argument is computed from the port and today's date in invariant ddMMyyyy
            // form, so it differs for every port and every day.
            terminal = new PayTermIngenico("", port, "115200/8/None/One/RequestToSend", "ECR", "36", -1,
                Api.Xsha1Internal("IngeNic@" + port + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)));
            // Without a licence the constructor stops at the option check and records this error,
            // which is why the connection thread is started by hand below.
            Assert.Equal("Option INGENICO not found !", Api.GetLastError());

            // Runs the private ThreadFunction on a background thread, so a stuck connection cannot
            // keep the test process alive, and stores that thread in mThread before starting it,
            // where the class keeps the thread it starts itself.
            var thread = new Thread(() => typeof(PayTermIngenico).GetMethod("ThreadFunction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(terminal, null)) { IsBackground = true };
            typeof(PayTermIngenico).GetField("mThread", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terminal, thread);
            thread.Start();
            // options is appended as given, so it must begin with a space.
            standIn = Process.Start(new ProcessStartInfo("dotnet", $"\"{LocalServer.StubDll("IngenicoTerminal")}\" {port} {TerminalId} {cardLimitCents} {pinDelayMs}" + (hello ? "" : " nohello") + options) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits up to 10 seconds for the terminal to report Enabled, the sign that the two
            // sides are connected.
            Assert.True(SpinWait.SpinUntil(() => terminal.Enabled, 10000));
            // Without a hello nothing sets the terminal id, so it is written into the private
            // field.
            if (!hello) typeof(PayTermIngenico).GetField("mTerminalId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terminal, TerminalId);
            // Clears errors left by connecting, so each test sees only those of its own request.
            Api.SetLastError("");
        }

        /// <summary>Pumps the host's messages until condition holds.</summary>
        static bool Until(Func<bool> condition)
        {
            // Checks every 20 ms for up to 10 seconds, and DoEvents lets work posted to the host's
            // window run on this thread in the meantime.
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 10000; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (condition()) return true;
            }
            return false;
        }

        [Fact]
        public void A_debit_comes_back_with_the_card_brand_and_the_tickets()
        {
            // Limit 10000 cents and PIN delay 200 ms: the 12.50 payment, 1250 cents, is under the
            // limit.
            Connect("10000", "200", false);
            string message = null, key = null;
            // The callback captures the message and key the terminal passes on success.
            string result = terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => { message = m; key = k; }, null, 0);

            Assert.StartsWith("<TerminalId>3000142258</TerminalId>", result);
            Assert.Contains("<EcrResult>0</EcrResult>", result);
            Assert.Contains("<ActionResultCode>0</ActionResultCode>", result);
            Assert.Contains("<ApplicationName>Visa</ApplicationName>", result);
            // Tickets use \n inside the XML, while the callback message uses \r\n.
            Assert.Contains("<CardholderTicket>VISA\nPAYMENT\nEUR 12.50\n", result);
            Assert.Contains("MERCHANT COPY</MerchantTicket>", result);
            Assert.Equal("2002", terminal.LastMode);
            Assert.Equal("IGNCO_STOP", key);
            Assert.StartsWith("Ingenico transaction : OK !\r\nVisa\r\n", message);
            Assert.EndsWith("12.50 EUR", message);

            // the Tools menu's last transaction, answered through the host's window
            terminal.ToolsMenu(new MercatorUi.MenuElement(host.ToolsMenu));
            ToolStripItem last = host.ToolsMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Last Transaction");
            Assert.True(last.Enabled);
            last.PerformClick();
            // The click's answer arrives through the host's messages, so Until pumps them until
            // the last error holds the transaction result.
            Assert.True(Until(() => Api.GetLastError().Contains("Transaction result: Ok")), Api.GetLastError());
            Assert.Contains("Amount: € 12.5", Api.GetLastError());
            // The entry is enabled again once the query has finished.
            Assert.True(Until(() => last.Enabled));
        }

        [Fact]
        public void A_lost_answer_is_asked_again_through_the_retry_button_with_its_last_ticket()
        {
            // A 1500 ms PIN delay leaves time to ask for the last transaction while the PIN is
            // pending; lostanswer is passed to the stub as an extra flag.
            Connect("10000", "1500", false, " lostanswer");
            terminal.ToolsMenu(new MercatorUi.MenuElement(host.ToolsMenu));
            ToolStripItem last = host.ToolsMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Last Transaction");
            // asked during the PIN entry, the last transaction isn't there yet: the form offers a
            // retry, pressed once the cardholder is done
            PayTermTests.WhenOpen("IngenicoForm", form =>
            {
                last.PerformClick();
                Button retry = form.Controls.Find("buttonRetry", true).OfType<Button>().Single();
                // Checks every 2 seconds, and ticks counts only the checks where the button is not
                // ready. After four such checks the fifth stops the timer and presses Cancel, so
                // the debit ends with null and the assert below reports the last error.
                var timer = new System.Windows.Forms.Timer { Interval = 2000 };
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    if ((!retry.Visible || !retry.Enabled) && ++ticks < 5) return;
                    timer.Stop();
                    if (retry.Visible && retry.Enabled) retry.PerformClick(); else PayTermTests.Click(form, "Cancel");
                };
                timer.Start();
            });
            // Blocks until the form closes; the result must still carry the successful ticket from
            // the retried query.
            string result = terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => { }, null, 0);
            Assert.True(result != null, Api.GetLastError());
            Assert.Contains("<ActionResultCode>0</ActionResultCode>", result);
            Assert.Contains("<CardholderTicket>VISA\nPAYMENT\nEUR 12.50\n", result);
        }

        [Fact]
        public void A_payment_over_the_card_limit_is_refused()
        {
            // Limit 1000 cents against 25.00, that is 2500 cents, so the stub declines.
            Connect("1000", "100", false);
            string message = null;
            Assert.Null(terminal.RequestDebit(25, 0, "", "", (m, owner, k) => message = m, null, 0));
            // The decline is reported through Api's last error; no success message is sent and
            // LastMode stays empty.
            Assert.Equal("Impossible to send the payment!\r\nDeclined [Result code: ResultOK]", Api.GetLastError());
            Assert.Null(message);
            Assert.Equal("", terminal.LastMode);
        }

        [Fact]
        public void Cancel_during_the_PIN_entry_stops_the_payment()
        {
            // An 8000 ms PIN delay gives the Cancel click time to act before the terminal would
            // answer.
            Connect("10000", "8000", false);
            PayTermTests.WhenOpen("IngenicoForm", form => PayTermTests.Click(form, "Cancel"));
            var watch = Stopwatch.StartNew();
            // The message callback throws, so any reported success would fail the test.
            Assert.Null(terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 0));
            // Under 6 seconds, well before the 8-second PIN delay ends, so Cancel cut the wait
            // short and left no error behind.
            Assert.True(watch.ElapsedMilliseconds < 6000);
            Assert.Equal("", Api.GetLastError());
        }

        [Fact]
        public void Cancel_aborts_the_payment_on_the_terminal_when_the_request_log_cant_be_written()
        {
            // A directory with the log file's name in the temp folder makes writing the request
            // log fail; File.Delete first removes any file already there.
            string log = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TransactionRequest.msg");
            System.IO.File.Delete(log);
            System.IO.Directory.CreateDirectory(log);
            try
            {
                Connect("10000", "8000", false);
                PayTermTests.WhenOpen("IngenicoForm", form => PayTermTests.Click(form, "Cancel"));
                Assert.Null(terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 0));
            }
            finally { System.IO.Directory.Delete(log); }
            // With the directory removed again, the last-transaction query must show the payment
            // as Cancelled on the terminal's side.
            terminal.ToolsMenu(new MercatorUi.MenuElement(host.ToolsMenu));
            host.ToolsMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Last Transaction").PerformClick();
            Assert.True(Until(() => Api.GetLastError().Contains("Transaction result: Cancelled")), Api.GetLastError());
        }

        [Fact]
        public void The_licence_stays_in_force_for_the_terminal_and_its_start()
        {
            // Init with an empty settings table returns null.
            Assert.Null(PayTermIngenico.Init(new System.Data.DataTable()));
            Connect("10000", "100", true);
            // With hello on, the stub sends its terminal id and is expected to exit with code 2
            // within 10 seconds.
            Assert.True(standIn.WaitForExit(10000));
            Assert.Equal(2, standIn.ExitCode);
            // The unlicensed terminal id is then reported through Api's last error.
            Assert.True(Until(() => Api.GetLastError() == "Your Mercator licence does not support the terminal 3000142258!"), Api.GetLastError());
        }
    }
}
