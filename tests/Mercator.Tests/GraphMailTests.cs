/*
 * Checks that Smtp sends mail through Microsoft Graph when given Graph parameters. Each test runs
 * against the Graph stub that GraphStandInTests installs as this process's https proxy and
 * disposes afterwards. The stub accepts client-1 with secret-1, and requests to the real login and
 * Graph host names reach it. One test sends a mail and reads it back from the sent items; the
 * other expects a refused client to surface in Error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using DravaNix;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Starts stubs/Graph as this process's https proxy (LocalServer.TlsStandIn).
    /// </summary>
    public abstract class GraphStandInTests : IDisposable
    {
        /// <summary>
        /// Built per test instance, so each test gets its own proxy; the arguments include the
        /// accepted client id and secret.
        /// </summary>
        private readonly TlsStandIn standIn = new TlsStandIn("Graph", "0 client-1 secret-1 \"{0}\"");

        public void Dispose() => standIn.Dispose();
    }

    /// <summary>
    /// The Graph path of Smtp against stubs/Graph.
    /// </summary>
    public sealed class GraphMailTests : GraphStandInTests
    {
        /// <summary>
        /// Builds the same message for both tests; only the client secret varies.
        /// </summary>
        private static Smtp mail(string secret) => new Smtp
        {
            SenderEmail = "shop@example.org",
            Recipient = "anne@example.org",
            Subject = "Graph 42",
            Message = "Hello",
            SendMailOffice365GraphParams = new Smtp.SendMailOffice365GraphParameters("client-1", secret, "tenant.example", "shop@example.org"),
        };

        [Fact]
        public void A_mail_goes_out_through_graph_with_a_token()
        {
            Smtp smtp = mail("secret-1");
            Assert.True(smtp.SendMail(), smtp.Error);

            string token;
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // Fetches its own token with the accepted client credentials, independently of
                // Smtp, in order to read the mailbox.
                token = (string)JObject.Parse(web.UploadString("https://login.microsoftonline.com/tenant.example/oauth2/v2.0/token", "client_id=client-1&client_secret=secret-1&grant_type=client_credentials"))["access_token"];
            }
            var request = (HttpWebRequest)WebRequest.Create("https://graph.microsoft.com/v1.0/users/shop@example.org/mailFolders/sentitems/messages");
            request.Headers.Add("Authorization", "Bearer " + token);
            using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                // The first sent message must be the one just sent, with the subject and recipient
                // set by mail().
                JToken sent = JObject.Parse(reader.ReadToEnd())["value"][0];
                Assert.Equal("Graph 42", (string)sent["subject"]);
                Assert.Equal("anne@example.org", (string)sent["toRecipients"][0]["emailAddress"]["address"]);
            }
        }

        [Fact]
        public void A_refused_client_secret_comes_back_in_Error()
        {
            Smtp smtp = mail("wrong");
            // Replaces both the client id and the secret, so neither matches the accepted pair.
            smtp.SendMailOffice365GraphParams = new Smtp.SendMailOffice365GraphParameters("client-2", "wrong", "tenant.example", "shop@example.org");
            Assert.False(smtp.SendMail());
            // The token endpoint's invalid_client error is passed on in Error.
            Assert.Contains("invalid_client", smtp.Error);
        }
    }
}
