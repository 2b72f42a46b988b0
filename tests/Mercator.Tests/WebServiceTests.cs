/*
 * Four independent checks that use no database. They cover the generated SOAP proxy against the
 * LicenceService stub, X509StoreCustom saving and reloading a PKCS#12 certificate, and
 * TwoFactorAuthenticator cross-checked against OtpNet codes. The fourth is ReceivedDoc parsing a
 * PEPPOL StandardBusinessDocument. The certificate test builds its input with openssl, and the
 * PEPPOL test feeds an inline UBL invoice in the JSON form ReceivedDoc is deserialized from.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using BranoTor;
using MercatorApi;
using Newtonsoft.Json;
using Xunit;
using ZalvoVex;
using ZalvoVex.GoogleAuthenticator;
using ZalvoVex.eu.torlevik.webservice;

namespace Mercator.Tests
{
    /// <summary>
    /// The licence and log SOAP service through its proxy (stubs/LicenceService), the encrypted
    /// certificate store, the authenticator setup code and PIN, and a received PEPPOL document.
    /// </summary>
    public class WebServiceTests
    {
        [Fact]
        public void The_SOAP_proxy_logs_to_the_service_which_refuses_every_licence()
        {
            using (Process server = LocalServer.StartStub("LicenceService", "0", out int port))
            {
                try
                {
                    // Points the proxy's URL setting at the local stub before the proxy is
                    // constructed.
                    ZalvoVex.Properties.Settings.Default["ZalvoVex_eu_torlevik_webservice_ServiceTorlevik"] = $"http://127.0.0.1:{port}/ServiceTorlevik.asmx";
                    using (var service = new ServiceTorlevik())
                    {
                        // The stub answers LogBug and LogTriggers with "1" and "2", and answers
                        // TestLicence with a SOAP fault whose message contains "Licence refused".
                        Assert.Equal("1", service.LogBug("shop-1", "Crash in billing", "0A1B"));
                        Assert.Equal("2", service.LogTriggers("shop-1", "STOCK trigger", "0A1B"));
                        Assert.Contains("Licence refused", Assert.ThrowsAny<SoapException>(() => service.TestLicence("Shop", "Main", "Mercator", "0A1B")).Message);
                    }
                }
                finally
                {
                    // Kill runs even when an assertion fails; the using then disposes the Process
                    // object.
                    server.Kill();
                }
            }
        }

        /// <summary>
        /// Starts a tool and blocks until it exits; standard error is redirected, so the tool's
        /// messages stay out of the test output.
        /// </summary>
        static void Run(string program, string arguments) => Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();

        [Fact]
        public void A_certificate_is_kept_encrypted_in_the_store_and_loaded_back_by_its_thumbprint()
        {
            string folder = ControllerTests.EmptyDataFolder(), pfx = Path.Combine(folder, "shop.pfx");
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=shop -days 2 -keyout \"{folder}/key.pem\" -out \"{folder}/cert.pem\"");
            // Wraps key and certificate in a PKCS#12 file protected by s3cret, using SHA1 and 3DES
            // instead of openssl's newer defaults.
            Run("openssl", $"pkcs12 -export -inkey \"{folder}/key.pem\" -in \"{folder}/cert.pem\" -out \"{pfx}\" -passout pass:s3cret -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            // Thumbprint is upper-case hex; the lookup below uses the lower-case form.
            string thumbprint = new X509Certificate2(pfx, "s3cret").Thumbprint;
            using (var store = new X509StoreCustom(StoreLocation.CurrentUser))
            {
                // Loading with an expected thumbprint that does not match the file fails with a
                // "does not match" error, and nothing is then found under "00FF".
                Assert.False(store.LoadCertificate(pfx, "s3cret", "00FF", out string error));
                Assert.Contains("does not match", error);
                Assert.Null(store.GetCertificate("00FF", out error));
                // Without an expected thumbprint the same file loads.
                Assert.True(store.LoadCertificate(pfx, "s3cret", out error), error);
                // Lookup by the lower-case thumbprint succeeds, error stays null and the private
                // key comes back with the certificate.
                using (X509Certificate2 loaded = store.GetCertificate(thumbprint.ToLowerInvariant(), out error))
                {
                    Assert.Null(error);
                    Assert.Equal(thumbprint, loaded.Thumbprint);
                    Assert.True(loaded.HasPrivateKey);
                }
            }
        }

        [Fact]
        public void The_authenticator_setup_code_gives_the_key_and_the_PIN_of_now_is_accepted()
        {
            byte[] key = Encoding.ASCII.GetBytes("12345678901234567890");
            var authenticator = new TwoFactorAuthenticator();
            // The 20-byte ASCII key gives the fixed manual entry key checked below; the
            // provisioning URL carries the issuer and the account with '@' escaped as %40.
            SetupCode code = authenticator.GenerateSetupCode("Mercator", "ann@shop.example", key);
            Assert.Equal("GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ", code.ManualEntryKey);
            Assert.StartsWith("otpauth://totp/Mercator:ann%40shop.example?secret=GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ", code.ProvisionUrl);
            // OtpNet's Totp computes a code from the same key on its own: the current code is
            // accepted and the one from ten minutes earlier is rejected.
            var app = new OtpNet.Totp(key);
            Assert.True(authenticator.ValidateTwoFactorPIN(key, app.ComputeTotp()));
            Assert.False(authenticator.ValidateTwoFactorPIN(key, app.ComputeTotp(DateTime.UtcNow.AddMinutes(-10))));
        }

        /// <summary>
        /// A UBL 2.1 invoice inside a StandardBusinessDocument, using ns3/ns4 prefixes in place of
        /// cac/cbc and holding an XML comment. The customer party has two CompanyIDs, and the
        /// expected CustomerVatNo is the PartyLegalEntity one.
        /// </summary>
        const string Ubl = @"<StandardBusinessDocument xmlns=""http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader"">
  <StandardBusinessDocumentHeader><HeaderVersion>1.0</HeaderVersion></StandardBusinessDocumentHeader>
  <Invoice xmlns=""urn:oasis:names:specification:ubl:schema:xsd:Invoice-2"" xmlns:ns3=""urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"" xmlns:ns4=""urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"">
    <!-- made by the test -->
    <ns4:UBLVersionID>2.1</ns4:UBLVersionID>
    <ns4:ID>INV-1</ns4:ID>
    <ns4:BuyerReference>PO-77</ns4:BuyerReference>
    <ns3:OrderReference><ns4:ID>ORD-5</ns4:ID></ns3:OrderReference>
    <ns3:AdditionalDocumentReference><ns4:ID>INV/1</ns4:ID><ns3:Attachment><ns4:EmbeddedDocumentBinaryObject mimeCode=""application/pdf"">JVBERi0xLjQK</ns4:EmbeddedDocumentBinaryObject></ns3:Attachment></ns3:AdditionalDocumentReference>
    <ns3:AccountingSupplierParty><ns3:Party><ns4:EndpointID schemeID=""0208"">0812345603</ns4:EndpointID><ns3:PartyName><ns4:Name>Supplier SA</ns4:Name></ns3:PartyName><ns3:PartyTaxScheme><ns4:CompanyID>BE 0812.345.603</ns4:CompanyID></ns3:PartyTaxScheme></ns3:Party></ns3:AccountingSupplierParty>
    <ns3:AccountingCustomerParty><ns3:Party><ns3:PartyTaxScheme><ns4:CompanyID>BE0765432199</ns4:CompanyID></ns3:PartyTaxScheme><ns3:PartyLegalEntity><ns4:RegistrationName>Shop SPRL</ns4:RegistrationName><ns4:CompanyID>BE0765432146</ns4:CompanyID></ns3:PartyLegalEntity></ns3:Party></ns3:AccountingCustomerParty>
  </Invoice>
</StandardBusinessDocument>";

        /// <summary>
        /// Builds the JSON a received document is read from, with the content base64-encoded and a
        /// fixed recipient identifier, and deserializes it with Json.NET.
        /// </summary>
        static ReceivedDoc Received(string changeType, string content) => JsonConvert.DeserializeObject<ReceivedDoc>(
            $"{{\"changeType\":\"{changeType}\",\"peppolFileContent\":\"{Convert.ToBase64String(Encoding.UTF8.GetBytes(content))}\",\"recipientPeppolIdentifier\":\"0208:0765432146\"}}");

        [Fact]
        public void A_received_PEPPOL_invoice_gives_its_parties_references_and_pdf()
        {
            ReceivedDoc doc = Received("INVOICE_RECEIVED", Ubl);
            doc.ParentId = Guid.NewGuid();
            Assert.True(doc.IsInvoiceOrCreditNote);
            Assert.NotNull(doc.StandardBusinessDocumentHeader(ApiLangues.E).upaNode);

            // The flags ask for the embedded PDF and both party names. Traced: schemeID 0208 with
            // 0812345603 gives "0208:0812345603", "BE 0812.345.603" loses its spaces and dots, and
            // attachment id "INV/1" gives "INV_1.pdf". Reference comes from OrderReference, while
            // BuyerReference stays separate.
            var content = doc.ParseContent(ApiLangues.E, ReceivedDoc.ParseContentEnum.WithPdf | ReceivedDoc.ParseContentEnum.WithSupplierName | ReceivedDoc.ParseContentEnum.WithCustomerName);
            Assert.Null(content.Error);
            Assert.False(content.IsCreditNote);
            Assert.Equal("ORD-5", content.Reference);
            Assert.Equal("PO-77", content.BuyerReference);
            Assert.Equal("0208:0812345603", content.SupplierEndpointId);
            Assert.Equal("BE0812345603", content.SupplierVatNo);
            Assert.Equal("BE0765432146", content.CustomerVatNo);
            Assert.Equal("Supplier SA", content.SupplierName);
            Assert.Equal("Shop SPRL", content.CustomerName);
            Assert.Equal("INV_1.pdf", content.PdfFileName);
            Assert.Equal("%PDF-1.4\n", Encoding.ASCII.GetString(content.Pdf));

            // Writes content.XmlDoc to the file returned in fileName. Unlike the input, the
            // written XML uses the cac prefix and has no comments.
            Assert.True(doc.CreateXmlFile(content.XmlDoc, out string fileName, out string error), error);
            string written = File.ReadAllText(fileName);
            Assert.Contains("<cac:OrderReference ", written);
            Assert.DoesNotContain("<!--", written);

            // Non-XML content yields an Error starting "Incorrect format!" instead of an
            // exception.
            Assert.StartsWith("Incorrect format!", Received("CREDIT_NOTE_RECEIVED", "not xml").ParseContent(ApiLangues.E).Error);
        }
    }
}
