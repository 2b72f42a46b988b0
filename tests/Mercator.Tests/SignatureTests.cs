/*
 * Covers signature capture on a phone and push notifications, all in the "database" collection
 * that shares one SqlServerFixture. Each UI test starts MercatorUi.Program against the fixture's
 * data folder, sets the global Api.IsWeb for its run and clears it in finally, so later tests see
 * it unset. Signature pads are built with a DayHash for the phone address. PenguinTests.Phone then
 * plays the phone's side as a task whose result carries the DicoParams the pad sent. The
 * e-signature and push tests route https traffic through a TlsStandIn, and the notification test
 * seeds its rows with exec and checks which device tokens remain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalvoRia;
using IxbeRen;
using MellaBex;
using MercatorApi;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Signatures and notifications on the phone: the phone plays on 127.0.0.1 (socket 10102, as
    /// in PenguinTests) and the database is the stand-in; the push and e-signature services are
    /// stubs/PushGateway and stubs/OkSign as this process's https proxy.
    /// </summary>
    [Collection("database")]
    public class SignatureTests
    {
        private readonly SqlServerFixture server;
        /// <summary>
        /// xUnit passes the one fixture instance shared by every class in the "database"
        /// collection, so rows written by one test are visible to the next.
        /// </summary>
        public SignatureTests(SqlServerFixture server) { this.server = server; }

        /// <summary>The day hash the pads are built with (see SignPadPenguinOkSign).</summary>
        static string DayHash(string playerId) => Api.Xsha1Internal(Api.LeftInternal(playerId, 17) + "SALT_PLACEHOLDER" + PayTermTests.Today);

        /// <summary>
        /// Runs one statement on the fixture database; a false return fails the test with
        /// Api.LastError as its message.
        /// </summary>
        void exec(string sql) => Assert.True(Api.SqlExec(server.ConnectionString, sql), Api.LastError);

        [Fact]
        public void The_phone_signs_through_PenguinForm_or_cancels()
        {
            Assert.Throws<ApplicationException>(() => new SignPadPenguin("127.0.0.1", "20", DayHash("127.0.0.2")));
            byte[] png;
            // A blank 40x20 PNG serves as the signature the phone returns, and its size is what
            // the first GetSignature must give back.
            using (var drawn = new Bitmap(40, 20))
            using (var stream = new MemoryStream())
            {
                drawn.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            using (var host = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                // The host must own a window handle, as it is passed as owner to GetSignature and
                // to ContinuationsOnThisThread.
                Assert.NotEqual(IntPtr.Zero, host.Handle);
                // Api.IsWeb is process-wide, so it is set only inside this try and reset in
                // finally even when an assertion throws.
                Api.IsWeb = true;
                try
                {
                    // Declared with using inside the try, so it is disposed at the end of the
                    // block, before IsWeb is reset.
                    using var continuations = new PayTermTests.ContinuationsOnThisThread(host);
                    var pad = new SignPadPenguin("127.0.0.1", "20", DayHash("127.0.0.1"));

                    // The phone answers through the PENGUIN_SIGNATURES table with the PNG bytes as
                    // VarBinary.
                    var phone = PenguinTests.Phone(server, "PENGUIN_SIGNATURES", png, SqlDbType.VarBinary);
                    using (Image signature = pad.GetSignature(host, "Delivery 42"))
                        Assert.Equal(new Size(40, 20), signature.Size);
                    // Waits up to ten seconds for the phone's side; the notification must carry
                    // action "Signature" and the caption given to GetSignature as msg.
                    Assert.True(phone.Wait(10000));
                    Assert.Equal("Signature", (string)phone.Result["DicoParams"]["action"]);
                    Assert.Equal("Delivery 42", (string)phone.Result["DicoParams"]["msg"]);

                    // A single zero byte as the reply counts as a cancel: GetSignature returns
                    // null and sets the cancel message as last error, and after both exchanges
                    // PENGUIN_SIGNATURES holds no rows.
                    phone = PenguinTests.Phone(server, "PENGUIN_SIGNATURES", new byte[] { 0 }, SqlDbType.VarBinary);
                    Assert.Null(pad.GetSignature(host, "Delivery 43"));
                    Assert.Equal("Signature canceled by user!", Api.GetLastError());
                    Assert.Empty(Api.Zselect(server.ConnectionString, "select * from PENGUIN_SIGNATURES").Tables[0].Rows);
                }
                finally
                {
                    Api.IsWeb = false;
                }
            }
        }

        /// <summary>The host's billing form, as SignPadPenguinOkSign finds it by reflection.</summary>
        public class BillingForm : Form
        {
            /// <summary>
            /// Full path of the PDF; PdfToSign hands it back unchanged.
            /// </summary>
            public string Pdf;
            /// <summary>
            /// Forms the BillingEngine.Customizer chain that leads to the ISignPadPenguin
            /// implementation.
            /// </summary>
            public Engine BillingEngine { get; } = new Engine();
            public string PdfToSign() => Pdf;
        }

        public class Engine
        {
            public Customizer Customizer { get; } = new Customizer();
        }

        /// <summary>
        /// SignedFileName is where the signed result is written. The descriptor names order.pdf
        /// with one signer whose Id "customer" becomes the prefix of that signer's line in the
        /// signed file.
        /// </summary>
        public class Customizer : ISignPadPenguin
        {
            public string SignedFileName;
            public SignPadPenguinRet FormDescriptorForOkSign(Form owningForm) => new SignPadPenguinRet
            {
                SignedFileName = SignedFileName,
                FormDescriptor = new OkSign.FormDescriptor
                {
                    FileName = "order.pdf",
                    SignersInfo = new List<OkSign.FormDescriptor.Signersinfo> { new OkSign.FormDescriptor.Signersinfo { Id = "customer", Name = "Ann" } }
                }
            };
        }

        [Fact]
        public void A_pdf_is_signed_on_the_phone_through_the_e_signature_service()
        {
            string folder = ControllerTests.EmptyDataFolder();
            // Starts the OkSign stub with its certificate path in {0} and the key "1234;key-1",
            // the same key the pad gets below; disposing it restores the proxy and deletes the
            // trusted certificate.
            using var service = new TlsStandIn("OkSign", "0 \"{0}\" \"1234;key-1\"");
            using var form = new BillingForm { Pdf = Path.Combine(folder, "order.pdf") };
            // A minimal PDF body; the signed file must start with these exact bytes.
            File.WriteAllText(form.Pdf, "%PDF-1.4\n%%EOF\n");
            // Where the descriptor tells the pad to write the signed PDF, read back after signing.
            form.BillingEngine.Customizer.SignedFileName = Path.Combine(folder, "order-signed.pdf");
            using (var host = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                Assert.NotEqual(IntPtr.Zero, host.Handle);
                Api.IsWeb = true;
                try
                {
                    using var continuations = new PayTermTests.ContinuationsOnThisThread(host);
                    var pad = new SignPadPenguinOkSign("127.0.0.1", "1234;key-1", "20", DayHash("127.0.0.1"));
                    // While the pad's private enabled field keeps its initial value, GetSignature
                    // yields null. The next line sets that field on the SignPad base type through
                    // reflection, which requires pad to be a SignPad.
                    Assert.Null(pad.GetSignature(form, "Order 7"));
                    typeof(SignPad).GetField("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pad, true);

                    // Once the notification arrives, the phone's side posts the signature text to
                    // the url in DicoParams and returns the HTTP status, which must be OK.
                    var signer = PenguinTests.Phone(server, null, null, SqlDbType.VarBinary).ContinueWith(notification =>
                    {
                        using (var phone = new System.Net.Http.HttpClient())
                            return phone.PostAsync((string)notification.Result["DicoParams"]["url"], new System.Net.Http.StringContent("Ann's signature")).Result.StatusCode;
                    });
                    // On null the last error becomes the failure message.
                    using (Image icon = pad.GetSignature(form, "Order 7"))
                        Assert.True(icon != null, Api.GetLastError());
                    Assert.Equal(System.Net.HttpStatusCode.OK, signer.Result);
                    // The signed file keeps the original PDF bytes at its start and adds a line
                    // built from the signer Id "customer" and the posted text.
                    string signed = File.ReadAllText(form.BillingEngine.Customizer.SignedFileName);
                    Assert.StartsWith("%PDF-1.4\n%%EOF\n", signed);
                    Assert.Contains("customer: Ann's signature", signed);
                }
                finally
                {
                    Api.IsWeb = false;
                }
            }
        }

        [Fact]
        public void An_e_signature_document_awaits_its_signers_then_is_signed_by_all_parties()
        {
            // Calls OkSign directly with no pad or phone; the UI host is started on an empty data
            // folder and not otherwise used.
            string pdf = Path.Combine(ControllerTests.EmptyDataFolder(), "contract.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            using var service = new TlsStandIn("OkSign", "0 \"{0}\" \"1234;key-1\"");
            using (MercatorUi.Program.Start(ControllerTests.EmptyDataFolder(), ApiLangues.E, "", ""))
            {
                // Two signers with ids "ann" and "bob"; upload.Result gives one URL for each.
                var form = new OkSign.FormDescriptor { FileName = "contract.pdf", SignersInfo = new List<OkSign.FormDescriptor.Signersinfo> { new() { Id = "ann", Name = "Ann" }, new() { Id = "bob", Name = "Bob" } } };
                // Returns null on failure with the reason in error, which becomes the assertion
                // message.
                OkSign.OkSignResponse upload = OkSign.UploadPdfForSignature(pdf, form, "1234;key-1", out string error);
                Assert.True(upload != null, error);
                // Before any signer posts, the status is still the awaiting message.
                Assert.Equal("Awaiting signature.", OkSign.DocumentStatus(upload.DocId, "1234;key-1", out error).Message);
                // Each signer posts "<id>'s signature" to its own URL. For id "bob" the body is
                // "bob's signature", which the retrieved document shows as the line "bob: bob's
                // signature".
                using (var phone = new System.Net.Http.HttpClient())
                    foreach (OkSign.OkSignResponse.ResultDescriptor signer in upload.Result)
                        Assert.True(phone.PostAsync(signer.Url, new System.Net.Http.StringContent(signer.Id + "'s signature")).Result.IsSuccessStatusCode);
                // After every URL has been posted, the status reports all parties signed and gives
                // SignedDocId, the id used to fetch the signed bytes.
                OkSign.DocumentStatusRet status = OkSign.DocumentStatus(upload.DocId, "1234;key-1", out error);
                Assert.True(status != null, error);
                Assert.Equal("Document signed by all parties.", status.Message);
                Assert.Contains("bob: bob's signature", System.Text.Encoding.ASCII.GetString(OkSign.DocumentRetrieve(status.SignedDocId, "1234;key-1", out error)));
            }
        }

        [Fact]
        public void A_notification_reaches_the_registered_devices_and_a_refused_token_is_pruned()
        {
            // The PushGateway stub gets its certificate path and the two tokens it keeps; the
            // other registered tokens are refused.
            using var gateway = new TlsStandIn("PushGateway", "0 \"{0}\" fcm-kept apns-kept");
            // Starts from no players and a fresh PUSH user, then registers four tokens for it: one
            // kept and one gone token for each of the two providers.
            exec("delete from PENGUIN_PLAYERS");
            exec("delete from USERS where id = 'PUSH'");
            exec("insert into USERS (id, nom) values ('PUSH', 'Push')");
            exec("insert into PENGUIN_PLAYERS (id, id_user, config, provider) values ('fcm-kept', 'PUSH', 'C1', 'GoogleFirebase'), ('fcm-gone', 'PUSH', 'C1', 'GoogleFirebase'), ('apns-kept', 'PUSH', 'C1', 'AppleDev'), ('apns-gone', 'PUSH', 'C1', 'AppleDev')");
            exec("delete from PENGUIN_BUNDLES");
            // One NOTIF bundle whose id is the Guid used below; no user subscribes to it yet.
            exec("insert into PENGUIN_BUNDLES (id, type, titre) values ('5b0c6f2e-8d3a-4a8e-9a43-2f1d6c7e9b10', 'NOTIF', 'Stock')");
            // Removed again in finally; the player, user and bundle rows stay until the next run
            // deletes them.
            exec("insert into OPTIONS (type, valeur) values ('NOM_UTIL', 'Shop'), ('NOM_SITE', 'Main')");
            try
            {
                using (var host = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
                {
                    Api.IsWeb = true;
                    var data = new Dictionary<string, object> { { "title", "Stock" }, { "action", "Info" } };
                    // With Guid.Empty as bundle the call must return 2, matching the two tokens
                    // the gateway keeps; the web-service error is added to the failure message.
                    Assert.True(2 == NotificationClient.Send("Stock is low", Guid.Empty, data, null, NotificationClient.ResultMode.none), Api.GetLastError() + " / " + MercatorController.xFunctions.xCallWebServiceLastError);
                    // a bundle reaches the users who subscribed to it
                    Guid bundle = new Guid("5b0c6f2e-8d3a-4a8e-9a43-2f1d6c7e9b10");
                    // With the bundle id and no subscribed user the call returns 0.
                    Assert.Equal(0, NotificationClient.Send("Stock is low", bundle, new Dictionary<string, object> { { "action", "Info" } }, null, NotificationClient.ResultMode.none));
                    // Subscribes the user by storing the bundle id followed by '|' in
                    // penguin_bundles, after which the same send returns 2 again.
                    exec("update USERS set penguin_bundles = '5b0c6f2e-8d3a-4a8e-9a43-2f1d6c7e9b10|' where id = 'PUSH'");
                    Assert.True(2 == NotificationClient.Send("Stock is low", bundle, new Dictionary<string, object> { { "action", "Info" } }, null, NotificationClient.ResultMode.none), Api.GetLastError());
                }
                // Checked after the host is disposed: only the two kept tokens remain, ordered by
                // id, and Trim drops any padding the id column returns.
                Assert.Equal(new[] { "apns-kept", "fcm-kept" }, Api.Zselect(server.ConnectionString, "select id from PENGUIN_PLAYERS order by id").Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()));
            }
            finally
            {
                // Reset before the cleanup statement, so a failing cleanup cannot leave IsWeb set.
                Api.IsWeb = false;
                exec("delete from OPTIONS where type in ('NOM_UTIL', 'NOM_SITE')");
            }
        }
    }
}
