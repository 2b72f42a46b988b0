/*
 * Runs the Cetrel payment path against the gateway process that the fixture starts on port 8137.
 * The tests first drive pelrorix.Driver alone through a shift, then use PayTermCetrel with that
 * driver. Each test gets a new driver, which Dispose disconnects and disposes, and Dispose also
 * resets Api.IsWeb. Without a licence, PayTermCetrel stays disabled. Terminal therefore checks
 * that state, then hands it an opened driver and sets its non-public enabled property by
 * reflection.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MercatorApi;
using Xunit;
using ZenmeRio;

namespace Mercator.Tests
{
    /// <summary>
    /// stubs/CetrelGateway on 127.0.0.1:8137, where pelrorix.Driver looks for the gateway.
    /// </summary>
    public sealed class CetrelGatewayFixture : IDisposable
    {
        /// <summary>
        /// xUnit starts the gateway once for the class, and Dispose kills it after the class's last
        /// test.
        /// </summary>
        private readonly Process gateway = LocalServer.StartStub("CetrelGateway", "8137 1500", out _);
        public void Dispose() => gateway.Kill();
    }

    /// <summary>
    /// The payment gateway's jobs through the driver, and a payment through PayTermCetrel. The
    /// start passes no licence: the terminal class is built with its settings, and its driver set
    /// as its licensed init sets it.
    /// </summary>
    public class CetrelTests : IClassFixture<CetrelGatewayFixture>, IDisposable
    {
        const string TerminalId = "00001234";
        /// <summary>
        /// TerminalId is used as both device and terminal id, and Terminal builds its key from the
        /// same value.
        /// </summary>
        private readonly pelrorix.Driver driver = new pelrorix.Driver { DeviceId = TerminalId, TerminalId = TerminalId, Currency = "EUR", Language = "en", Timeout = 10000 };

        public void Dispose()
        {
            driver.Disconnect();
            driver.Dispose();
            Api.IsWeb = false;
        }

        [Fact]
        public void Open_shift_pay_with_commit_balance_and_close_shift()
        {
            // No call has failed yet, so the error code is 0.
            Assert.Equal(0, driver.DvErrCode); // no receipt yet
            Assert.Equal(0, driver.Open());
            Assert.Equal(TerminalId, driver.TerminalId);
            Assert.Equal(1, driver.ActivationState);

            // Amounts are in cents: 1250 shows as EUR 12.50 on the receipt.
            Assert.Equal(0, driver.Transaction("debit", 1250, 0));
            Assert.Equal("A0000000031010", driver.AID);
            Assert.Equal("VISA", driver.ApplicationName);
            Assert.Equal(1250, driver.Amount);
            Assert.Contains("VISA DEBIT EUR 12.50", driver.ReceiptText);
            Assert.Equal(0, driver.Commit(true));
            Assert.True(driver.Outcome);
            Assert.Equal(1250, driver.CommitedAmount);

            // The balance counts only committed transactions. The 1250 debit and the 250 reversal
            // give 2 TRX and 10.00 (12.50 − 2.50), and the 999 debit committed with false is left
            // out.
            Assert.Equal(0, driver.Transaction("reversal", 250, 0));
            Assert.Equal(0, driver.Commit(true));
            Assert.Equal(0, driver.Transaction("debit", 999, 0));
            Assert.Equal(0, driver.Commit(false)); // not committed: not in the totals
            Assert.Equal(0, driver.CommitedAmount);

            Assert.Equal(0, driver.Balance());
            Assert.Equal("BALANCE 2 TRX EUR 10.00", driver.ReceiptText);
            Assert.NotEqual("", driver.BalanceTime);

            Assert.Equal(0, driver.Close());
            Assert.Equal(0, driver.ActivationState);
            // Once the shift is closed, the driver refuses a debit with 504.
            Assert.Equal(504, driver.Transaction("debit", 100, 0)); // the shift is closed
            Assert.Equal(0, driver.DeviceControl(2, 1));
        }

        [Fact]
        public void An_abort_during_the_PIN_entry_ends_the_payment_with_an_exception()
        {
            Assert.Equal(0, driver.Open());
            // Transaction blocks until it ends, so it runs on another thread. The test aborts it
            // half a second later and reads its result afterwards.
            Task<int> transaction = Task.Run(() => driver.Transaction("debit", 1250, 0));
            System.Threading.Thread.Sleep(500);
            Assert.Equal(0, driver.Abort());
            Assert.Equal(405, transaction.Result);
            Assert.Equal("aborted", driver.ExceptionMessage);
            Assert.Equal((int)pelrorix.DeviceEvents.EJECT, driver.DeviceEventCode);
        }

        /// <summary>PayTermCetrel with the driver its licensed init would have opened.</summary>
        PayTermCetrel Terminal(MercatorUi.MainForm host)
        {
            // The third argument is Xsha1Internal over the terminal id, a fixed text and today's
            // date as ddMMyyyy.
            var terminal = new PayTermCetrel(TerminalId, "1", Api.Xsha1Internal(TerminalId + "Cetrel$1|" + DateTime.Today.ToString("ddMMyyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo)));
            // Without the licence option, the constructor records this error and leaves the
            // terminal disabled.
            Assert.Equal("Option CETREL not found !", Api.GetLastError());
            Assert.False(terminal.Enabled);
            // Init over an empty table returns null.
            Assert.Null(PayTermCetrel.Init(new System.Data.DataTable()));
            Assert.Equal(0, driver.Open());
            terminal.driver = driver;
            // enabled isn't public, so it is set by reflection to the state that a licensed init
            // leaves.
            typeof(PayTerm).GetProperty("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terminal, true);
            // The licence error is cleared, so later GetLastError checks see only the payment's
            // own errors.
            Api.SetLastError("");
            return terminal;
        }

        [Fact]
        public void RequestDebit_pays_through_the_form_and_its_cancel_aborts()
        {
            // A MainForm is started because RequestDebit shows its form; IsWeb is switched on for
            // the calls and reset by Dispose.
            using (var host = MercatorUi.Program.Start(ControllerTests.EmptyDataFolder(), ApiLangues.E, "", ""))
            {
                Api.IsWeb = true;
                PayTermCetrel terminal = Terminal(host);
                string message = null, key = null;
                // The callback gets the message, an owner and a key; here it keeps the last
                // message and key for the checks below.
                string result = terminal.RequestDebit(12.5, 0, "", "", (m, owner, k) => { message = m; key = k; }, null, 0);
                Assert.StartsWith("<TerminalId>00001234</TerminalId><AID>A0000000031010</AID><ApplicationName>VISA</ApplicationName>", result);
                Assert.Contains("<ReceiptText>VISA DEBIT EUR 12.50", result);
                Assert.Equal("A0000000031010", terminal.LastMode);
                Assert.Equal("CTREL_STOP", key);
                Assert.StartsWith("Cetrel transaction : OK !\r\nVISA\r\n", message);

                // a refund names the payment it pays back
                Assert.Contains("<RefNumber>123</RefNumber>", terminal.RequestDebit(-2.5, 0, "", "00123", (m, owner, k) => { }, null, 0));

                // WhenOpen clicks Cancel once a CetrelForm opens, which aborts the payment.
                // RequestDebit then returns null, the last error mentions the abort, and LastMode
                // is empty.
                PayTermTests.WhenOpen("CetrelForm", form => PayTermTests.Click(form, "Cancel"));
                Assert.Null(terminal.RequestDebit(20, 0, "", "", (m, owner, k) => throw new InvalidOperationException(m), null, 0));
                Assert.Contains("aborted", Api.GetLastError());
                Assert.Equal("", terminal.LastMode);
            }
        }
    }
}
