/*
 * Sends mail through Microsoft Graph and builds authenticated Graph HTTP clients, all driven by
 * the shared static Office365GraphParams. The SendMail overloads fill missing fields with empty
 * strings and all lead to the ten-argument version. That version formats the recipients, hands
 * them to an Smtp instance and reports the outcome through Api.Stop. GetRequest365 and its async
 * twin first store their parameters in Office365GraphParams, fetch a token through Smtp, then
 * return a client carrying a bearer header. CreateRequest365 takes a token already obtained but
 * reads the stored parameters, so a parameter set must be stored before it is called.
 */
using MercatorApi;
using System;
using System.IO;
using System.Threading.Tasks;
using DalsaTia;
using DravaNix;

namespace ZenvaVia
{
    public static class OutlookStatic
    {
        /// <summary>
        /// Shared by every method here; while it is null or marked NotUsedForMails, the
        /// ten-argument SendMail throws NotSupportedException instead of sending.
        /// </summary>
        public static Smtp.SendMailOffice365GraphParameters? Office365GraphParams { get; set; } = null;

        public static void SendMail(SendMailDescriptor sendMailDescriptor)
        {
            // The descriptor's BccMail is passed before BccName to match the ten-argument
            // overload, whose BCC order is mail then name, unlike the name-then-mail order used
            // for CC.
            SendMail(sendMailDescriptor.Subject, sendMailDescriptor.DestName, sendMailDescriptor.DestMail, sendMailDescriptor.CcName, sendMailDescriptor.CcMail, sendMailDescriptor.BccMail, sendMailDescriptor.BccName, sendMailDescriptor.Content, sendMailDescriptor.Attachments, sendMailDescriptor.Id);
        }

        public static void SendMail(string subject, string destName, string destMail, string content, string[] attachments)
        {
            SendMail(subject, destName, destMail, content, attachments, "");
        }

        public static void SendMail(string subject, string destName, string destMail, string ccName, string ccMail, string content, string[] attachments)
        {
            SendMail(subject, destName, destMail, ccName, ccMail, "", "", content, attachments, "");
        }

        public static void SendMail(string subject, string destName, string destMail, string content, string[] attachments, string id)
        {
            SendMail(subject, destName, destMail, "", "", "", "", content, attachments, id);
        }

        public static void SendMail(string subject, string destName, string destMail, string ccName, string ccMail, string bccMail, string bccName, string content, string[] attachments, string id)
        {
            if (Office365GraphParams != null && !Office365GraphParams.NotUsedForMails)
            {
                var smtp = new Smtp();
                smtp.SendMailOffice365GraphParams = Office365GraphParams;

                smtp.Subject = subject;
                smtp.Message = content;
                // The display-name form is built only when a name is given and the address holds
                // neither '<' nor ';', so preformatted or multi-address strings pass through
                // unchanged; name N with address M gives "N"<M>.
                if (String.IsNullOrWhiteSpace(destName) || destMail.Contains("<") || destMail.Contains(";"))
                    smtp.Recipient = destMail;
                else
                    // "Nom"<email>
                    smtp.Recipient = "\"" + destName + "\"<" + destMail + ">";
                // CC and BCC are set only when an address is present; a name given without an
                // address is ignored.
                if (!String.IsNullOrEmpty(ccMail))
                {
                    if (String.IsNullOrWhiteSpace(ccName) || ccMail.Contains("<") || ccMail.Contains(";"))
                        smtp.CC = ccMail;
                    else
                        // "Nom"<email>
                        smtp.CC = "\"" + ccName + "\"<" + ccMail + ">";
                }
                if (!String.IsNullOrEmpty(bccMail))
                {
                    if (String.IsNullOrWhiteSpace(bccName) || bccMail.Contains("<") || bccMail.Contains(";"))
                        smtp.BCC = bccMail;
                    else
                        // "Nom"<email>
                        smtp.BCC = "\"" + bccName + "\"<" + bccMail + ">";
                }
                if (attachments != null)
                    smtp.Filenames = String.Join(",", attachments);
                try
                {
                    // A true result shows the draft-created text; otherwise smtp.Error follows the
                    // connection text, where Replace turns "Link with Outlook : " into "Link with
                    // Outlook 365 : ".
                    if (smtp.SendOffice365GraphMessage(true))
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Ein E-Mail-Entwurf wurde erstellt!", "A draft email has been created!", "Een concept e-mail is aangemaakt!", "Un brouillon de mail a été créé !"));
                    else
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ").Replace(":", "365 :") + smtp.Error);
                }
                catch (Exception ex)
                {
                    // Exceptions are not rethrown; the exception message and any inner exception
                    // message are each shown on their own line.
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "Verbindung mit Outlook : ", "Link with Outlook : ", "Verbinding met Outlook : ", "Liaison avec Outlook : ").Replace(":", "365 :") + "\r\n" + ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
                }
            }
            else
                throw new NotSupportedException("SendMail via OutlookApplication is not supported on this platform.");
        }

        internal static HttpClient CreateRequest365(string url, string token)
        {
            var httpClient = HttpClient.Create(url);
            // TimeOutSendMail is converted to whole milliseconds, so 30 seconds gives 30000.
            httpClient.Timeout = Convert.ToInt32(Office365GraphParams.TimeOutSendMail.TotalMilliseconds);
            httpClient.Accept = "application/json";
            httpClient.ContentType = "application/json";
            httpClient.Headers.Add("Authorization: Bearer " + token);
            return httpClient;
        }

        public static HttpClient GetRequest365(string url, Smtp.SendMailOffice365GraphParameters sendMailOffice365GraphParameters, out string error)
        {
            var httpClient = HttpClient.Create(url);
            // Overwrites the shared parameters, so later SendMail and CreateRequest365 calls use
            // this set.
            OutlookStatic.Office365GraphParams = sendMailOffice365GraphParameters;
            var smtp = new Smtp();
            smtp.SendMailOffice365GraphParams = Office365GraphParams;
            var token = smtp.GetTokenOffice365Graph(out error);
            // On token failure this returns null, with the error text prefixed by the token
            // method's name.
            if (token == null)
            {
                error = "GetTokenOffice365Graph : " + error;
                return null;
            }
            httpClient.Timeout = Convert.ToInt32(Office365GraphParams.TimeOutSendMail.TotalMilliseconds);
            httpClient.Accept = "application/json";
            httpClient.ContentType = "application/json";
            httpClient.Headers.Add("Authorization: Bearer " + token);
            return httpClient;
        }

        public static async Task<(HttpClient httpClient, string error)> GetRequest365Async(string url, Smtp.SendMailOffice365GraphParameters sendMailOffice365GraphParameters)
        {
            var httpClient = HttpClient.Create(url);
            OutlookStatic.Office365GraphParams = sendMailOffice365GraphParameters;
            var smtp = new Smtp();
            smtp.SendMailOffice365GraphParams = Office365GraphParams;
            string error;
            // The error travels in the returned tuple; when no token comes back, the client
            // created above is dropped and null is returned.
            var (accessToken, error2) = await smtp.GetTokenOffice365GraphAsync().ConfigureAwait(continueOnCapturedContext: false);
            var token = accessToken;
            if (token == null)
            {
                error = "GetTokenOffice365Graph : " + error2;
                return (httpClient: null, error);
            }
            httpClient.Timeout = Convert.ToInt32(Office365GraphParams.TimeOutSendMail.TotalMilliseconds);
            httpClient.Accept = "application/json";
            httpClient.ContentType = "application/json";
            httpClient.Headers.Add("Authorization: Bearer " + token);
            return (httpClient: httpClient, error: null);
        }
    }
}
