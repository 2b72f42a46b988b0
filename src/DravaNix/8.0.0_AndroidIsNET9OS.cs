/*
 * Sends one e-mail, configured through public fields, either over SMTP with System.Net.Mail or as
 * JSON posted to the Microsoft Graph users endpoint when SendMailOffice365GraphParams is set.
 * SendMail and SendMailAsync first run CheckCorrectmailInfo, then branch. The SMTP branch fills a
 * MailMessage in PrepareMail. The Graph branch builds the JSON in BuildJsonOffice365Graph, gets a
 * bearer token, and posts. Both paths split recipient lists on MailSeparator, validate each entry
 * with CheckEmail, and add a generated message ID and an X-Mailer header. Failures are reported by
 * returning false with Error set. Graph access tokens are cached in one static dictionary shared
 * by every instance.
 */
using ValreZo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using DalsaTia;
using static MercatorApi.Api;

namespace DravaNix
{
    /// <summary>
    /// One instance describes one message. Callers set the fields, call SendMail or SendMailAsync,
    /// and read Error when the call returns false. Validation and preparation write defaults back
    /// into fields such as SenderName, ReplyToName and ForceHtml, so a reused instance keeps those
    /// values for later sends.
    /// </summary>
    public class Smtp
    {

        /// <summary>
        /// App credentials and the mailbox used by the Graph path. Setting an instance on
        /// SendMailOffice365GraphParams switches SendMail and SendMailAsync away from SMTP.
        /// </summary>
        public class SendMailOffice365GraphParameters
        {
            public string ClientId { get; set; }
            public string ClientSecret { get; set; }
            public string Tenant { get; set; }   // abcdeffg.onmicrosoft.com or the id of tenant
            public string UserId { get; set; }
            /// <summary>
            /// Both timeouts are converted to whole milliseconds before use, so the 2 second token
            /// default becomes 2000 and the 10 second send default becomes 10000.
            /// </summary>
            public TimeSpan TimeOutToken { get; set; } = new TimeSpan(0, 0, 2);
            public TimeSpan TimeOutSendMail { get; set; } = new TimeSpan(0, 0, 10);
            public bool NotUsedForMails { get; set; } = false;

            /// <summary>
            /// Parameters used by SendMailOffice365Graph 
            /// </summary>
            public SendMailOffice365GraphParameters(string clientId, string clientSecret, string tenant, string userId)
            {
                ClientId = clientId;
                ClientSecret = clientSecret;
                Tenant = tenant;
                UserId = userId;
            }

        }

        /// <summary>
        /// Target type for the JSON token response. The lower-case property names match the
        /// response fields, so Newtonsoft fills them directly.
        /// </summary>
        public class RequestAccessTokenResponseOffice365Graph
        {
            public string access_token { get; set; }
            public string scope { get; set; }
            int _expires_in = 0;
            public int expires_in
            {
                get
                {
                    return _expires_in;
                }
                set
                {
                    _expires_in = value;
                    // Deserialization runs this setter, which stamps the local expiry 20 seconds
                    // early so a cached token is not reused right at its end; expires_in 3600
                    // gives an expirationDate 3580 seconds from now.
                    expirationDate = DateTime.Now.AddSeconds(value - 20);
                }
            }
            public string token_type { get; set; }
            /// <summary>
            /// Compared with DateTime.Now by the token getters to decide whether the cached token
            /// can still be returned.
            /// </summary>
            internal DateTime expirationDate;
        }

        // A json file which contain output parameters
        public class MessageRoot
        {
            /// <summary>
            /// Serialized as the "message" wrapper for sendMail; a draft serializes this inner
            /// object alone.
            /// </summary>
            public Message message { get; set; }

            public class Attachment
            {
                public Attachment()
                {
                    // Every attachment carries the fixed @odata.type value, which marks it as a
                    // file attachment in the Graph JSON.
                    odatatype = "#microsoft.graph.fileAttachment";
                }

                [JsonProperty("@odata.type")]
                public string odatatype { get; set; }
                public string name { get; set; }
                public string contentType { get; set; }
                /// <summary>
                /// Newtonsoft writes a byte array as a base64 string, which gives the encoded form
                /// of contentBytes.
                /// </summary>
                public byte[] contentBytes { get; set; }
            }

            public class Body
            {
                public enum contentTypeEnum
                {
                    Text,
                    Html
                }
                /// <summary>
                /// The string converter writes the enum name, "Text" or "Html", instead of its
                /// number.
                /// </summary>
                [JsonConverter(typeof(StringEnumConverter))]
                public contentTypeEnum contentType { get; set; }
                public string content { get; set; }
            }

            public class Recipient
            {
                public EmailAddress emailAddress { get; set; }
            }

            public class EmailAddress
            {
                public string address { get; set; }
                public string name { get; set; }
            }

            public class InternetMessageHeader
            {
                public string name { get; set; }
                public string value { get; set; }
            }

            public class Message
            {
                public Message()
                {
                    importance = ImportanceEnum.normal;
                }

                /// <summary>
                /// The converter attribute on the enum type makes every ImportanceEnum value
                /// serialize as its name, such as "high".
                /// </summary>
                [JsonConverter(typeof(StringEnumConverter))]
                public enum ImportanceEnum
                {
                    normal, low, high
                }
                public string subject { get; set; }
                public Body body { get; set; }
                public Recipient from { get; set; }
                public List<Recipient> toRecipients { get; set; }
                public List<Recipient> ccRecipients { get; set; }
                public List<Recipient> bccRecipients { get; set; }
                public List<Recipient> replyTo { get; set; }
                public List<InternetMessageHeader> internetMessageHeaders { get; set; }
                public List<Attachment> attachments { get; set; }
                public ImportanceEnum importance { get; set; }
                public bool isDeliveryReceiptRequested { get; set; }
                public bool isReadReceiptRequested { get; set; }
            }
        }
        
        /// <summary>
        /// Null or empty input falls back to a comma, so the recipient loops always have a
        /// non-empty delimiter to split on.
        /// </summary>
        public string MailSeparator
        {
            get
            {
                return MailSeparatorValue;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    MailSeparatorValue = "," ;
                else
                    MailSeparatorValue = value;
            }
        }

        private string MailSeparatorValue ;



        public string MailServer;       //Smtp MaiServer, ip address or server name.
                                        //If you use a local MailServer, run IIS before you use Mercator SMTP engine.
        public int ServerPort;       //If not filled, set to 25
        /// <summary>
        /// Entries may be plain addresses or a display name followed by the address in angle or
        /// square brackets, as CheckEmail and SplitNameEmail accept.
        /// </summary>
        public string Recipient;        //Recipients separated by MailSeparator.
        public string CC;               //Carbon Copy separated by MailSeparator.
        public string BCC;              //Blind Carbon Copy separated by MailSeparator.
        public string SenderEmail;      //Sender emial.
                                        //Many servers should not accept a sender email with a different domain than your smtp server...
        public string SenderName;       //Sender name.
        public string Subject;          //Email's subject.
        public string Message;          //Email's body.
        public int Priority;            //Mail Priority as list below:
                                        //below 3 - High  3 - Normal  above 3 - Low
        public string Username;         //Smtp username as well as your mail box
        public string Password;         //Password used to connecto to paramed smtp server.
        /// <summary>
        /// Always split on commas, whatever MailSeparator is. Paths that IsPathForSqlFileView
        /// accepts are read through SqlFileToBytes, and other entries are read from disk.
        /// </summary>
        public string Filenames;        //Files attachments number separated by "," LIKE e:\signature.htm,e:\posterlogo2.jpg
        /// <summary>
        /// The key is used as the attachment file name and its extension chooses the MIME type; the
        /// value holds the content. It is iterated without a null check, so it must stay non-null.
        /// </summary>
        public Dictionary<string, byte[]> BytesAttachments;
        public string Headers;          //You can add your own header to the mail. Each header must be separated by \r\n
        public bool ConfEnvoi;          //Send a delivery receipt
        public bool ConfLecture;        //Send a read receipt
        public bool ForceHtml;          //Force message encode to html. Use this option if you don't want a exchange server change your message
                                        //to html and send it in Base64. (some exchange client hasn't base64 display decode)
        public string Error;            //Error message filled on General error, Recipients error, Attachments error...
                                        //Note : General error is returned when message has not been send !
                                        //       Your will then has to send mail again !
        public bool EnableSsl;          //Use SSL when connecting to smtp server

        

        public string ReplyToEmail;     //ReplyTo email.
        public string ReplyToName;      //ReplyTo name.


        /// <summary>
        /// When non-null, these views replace the body handling in PrepareMail and Message is not
        /// used for the SMTP body.
        /// </summary>
        public IEnumerable<AlternateView> AlternateViews;

        /// <summary>
        /// Checks only presence and the sender format, and fills empty optional fields; each
        /// recipient address is validated later while the message is built. Returns false with
        /// Error set on the first problem.
        /// </summary>
        private bool CheckCorrectmailInfo()
        {
            // A mail server is required only for SMTP; the Graph path never uses MailServer.
            if (SendMailOffice365GraphParams == null)
            {
                if(MailServer == null)
                {
                    Error = "MailServer is null !";
                    return false;
                }
                if (MailServer == "")
                {
                    Error = "MailServer is empty !";
                    return false;
                }
            }


            if (SenderEmail == null)
            {
                Error = "SenderEmail is null !";
                return false;
            }
            if (SenderEmail == "")
            {
                Error = "SenderEmail is empty !";
                return false;
            }
            if (isEmail(SenderEmail) == false)
            {
                Error = "SenderEmail is invalid !";
                return false;
            }

            if (Recipient == null)
            {
                Error = "Recipient is null !";
                return false;
            }
            if (Recipient == "")
            {
                Error = "Recipient is empty !";
                return false;
            }

            // A missing display name falls back to the address itself, and null subject or body
            // become empty so later IndexOf and StrExtract calls get a string.
            if (SenderName == null)
                SenderName = SenderEmail;
            if (SenderName == "")
                SenderName = SenderEmail;
            if (Subject == null)
                Subject = "";
            if (Message == null)
                Message = "";

            return true;
        }

        //Prepare objMail according to sendmail...
        private bool PrepareMail(MailMessage objMail)
        {
            // Called only after CheckCorrectmailInfo, which guarantees SenderEmail is set and
            // Subject and Message are non-null. Returns false with Error naming the first bad
            // recipient or attachment; the caller then discards the MailMessage.
            objMail.From = new MailAddress(SenderEmail, SenderName);
            MailAddress MailReplyToMailAddress=null;

            // Without an explicit reply-to address, replies go to the sender. A reply-to address
            // without a name reuses the address as the name.
            if (!string.IsNullOrEmpty(ReplyToEmail))
            {
                if (string.IsNullOrEmpty(ReplyToName))
                    ReplyToName = ReplyToEmail;

                MailReplyToMailAddress = new MailAddress(ReplyToEmail, ReplyToName);
            }
            else
                MailReplyToMailAddress = objMail.From;

            objMail.ReplyTo=MailReplyToMailAddress;


            if (Recipient != "")
            {
                string sWorkString = "" + MailSeparator + Recipient + MailSeparator;
                int i = 1;
                // A blank entry ends the loop, so any addresses after an empty slot such as ",,"
                // in the list are never read.
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    string t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if (!isEmail(t))
                    {
                        Error = string.Format("Recipient \"{0}\" is invalid !", t);
                        return false;
                    }
                    objMail.To.Add(t);
                    i++;
                }
            }

            // CC and BCC follow the same extraction and validation as Recipient, each with its own
            // error prefix.
            if (CC != null && CC != "")
            {
                string t;
                string sWorkString = "" + MailSeparator + CC + MailSeparator;
                int i = 1;
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if (!isEmail(t))
                    {
                        Error = string.Format("CC \"{0}\" is invalid !", t);
                        return false;
                    }
                    objMail.CC.Add(t);
                    i++;
                }
            }
            if (BCC != null && BCC != "")
            { 
                string t;
                string sWorkString = "" + MailSeparator + BCC + MailSeparator;
                int i = 1;
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if (!isEmail(t))
                    {
                        Error = string.Format("BCC \"{0}\" is invalid !", t);
                        return false;
                    }
                    objMail.Bcc.Add(t);
                    i++;
                }
            }

            objMail.Subject = Subject;

            // Body selection has three cases: caller-supplied views, plain text when no HTML tag
            // is found and ForceHtml is off, or a plain-text body with an HTML alternative.
            if (AlternateViews!=null)
            {
                foreach(AlternateView v in AlternateViews)
                    objMail.AlternateViews.Add(v);
            }
            else if (Message.IndexOf("<HTML>")<0 && Message.IndexOf("<html>")<0 && !ForceHtml)
            {
                objMail.Body = Message;
            }
            else
            {
                // The plain-text version from RemoveHtmlTags goes in Body and the full HTML
                // becomes a base64 UTF-8 alternative view. Together they form one
                // multipart/alternative part that clients without HTML can still read.
                objMail.IsBodyHtml = false;

                // The plain text is the body and the html its alternative view, so that the views
                // are written in one multipart/alternative part beside the attachments.
                objMail.Body = MercatorApi.Api.RemoveHtmlTags(Message);
                AlternateView alternateViewHtml = AlternateView.CreateAlternateViewFromString(Message, Encoding.UTF8, MediaTypeNames.Text.Html);

                alternateViewHtml.TransferEncoding = TransferEncoding.Base64;

                objMail.AlternateViews.Add(alternateViewHtml);

                objMail.BodyEncoding = Encoding.UTF8;
            }

            // Priority 1 or 2 maps to High, 3 to Normal, and 4 or more to Low.
            if (Priority > 3)
                objMail.Priority = MailPriority.Low;
            if (Priority == 3)
                objMail.Priority = MailPriority.Normal;
            if (Priority < 3)
                objMail.Priority = MailPriority.High;
            if (Headers != "")
            {
                // Headers holds one "Name: value" per CRLF-separated line, wrapped in CRLFs so
                // each line can be taken by occurrence like the recipients.
                string sWorkString = "\r\n" + Headers + "\r\n";
                int i = 1;
                while (StrExtract(sWorkString, "\r\n", "\r\n", i) != "")
                {
                    // The name is the text before the first colon. Appending a colon gives the
                    // value a closing delimiter, so "X-Tag: abc" yields "X-Tag" and "abc". Lines
                    // missing either part are skipped.
                    string S1 = StrExtract(StrExtract(sWorkString, "\r\n", "\r\n", i), "", ":").Trim();
                    string S2 = StrExtract(StrExtract(sWorkString, "\r\n", "\r\n", i) + ":", ":", ":").Trim();
                    if (S1 != "" && S2 != "")
                        objMail.Headers.Add(S1, S2);
                    i++;
                }
            }

            // A message ID is added only when the caller supplied none. It is the GetGuid value
            // plus the sender's domain part: for sender "x@host" the suffix is "@host", giving
            // "<guid@host>".
            if (!Headers.ToUpper().Contains("MESSAGE-ID"))
            {
                string IdString1 = "";
                if(SenderEmail.IndexOf("@")>-1)
                    IdString1 = SenderEmail.Substring(SenderEmail.IndexOf("@"), SenderEmail.Length - SenderEmail.IndexOf("@"));
                objMail.Headers.Add("Message-ID", "<" + GetGuid() + IdString1 + ">");
            }

            // AssemblyName.ToString returns "Name, Version=..., ...", so taking the text before
            // the first comma leaves just the assembly's simple name.
            if (!Headers.ToUpper().Contains("X-MAILER"))
                objMail.Headers.Add("X-Mailer", StrExtract(Assembly.GetExecutingAssembly().GetName().ToString(), "", ","));
            // Delivery and read receipts are requested through headers that name the sender as the
            // address to notify.
            if (ConfEnvoi)
                objMail.Headers.Add("Return-Receipt-To", SenderEmail);
            if (ConfLecture)
            {
                objMail.Headers.Add("X-Confirm-Reading-To", SenderEmail);
                objMail.Headers.Add("Disposition-Notification-To", SenderEmail);
            }
            if (Filenames != "")
            {
                foreach (string FileName in Filenames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Attaching from stream bytes requires an explicit file name, taken from the
                    // path. A null result from SqlFileToBytes aborts preparation with an error.
                    if (IsPathForSqlFileView(FileName))
                    {
                        byte[] bys = SqlFileToBytes(FileName);
                        if (bys == null)
                        {
                            Error = "Unable to attach " + FileName + " !";
                            return false;
                        }
                        Attachment ObjAttachment = new Attachment(new MemoryStream(bys), FileName.JustFName(), MimeTypeFromExt(FileName.JustExt()));
                        objMail.Attachments.Add(ObjAttachment);
                    }
                    else
                    {
                        Attachment ObjAttachment = new Attachment(FileName, MimeTypeFromExt(FileName.JustExt()));
                        objMail.Attachments.Add(ObjAttachment);
                    }
                }

            }
            // In-memory attachments are added after the file ones, each wrapped in its own
            // MemoryStream.
            foreach (KeyValuePair<string, byte[]> kv in BytesAttachments)
            {
                Attachment ObjAttachment = new Attachment(new MemoryStream(kv.Value), kv.Key, MimeTypeFromExt(kv.Key.JustExt()));
                objMail.Attachments.Add(ObjAttachment);
            }

            return true;
        }

        //Send mail always if you properly fill MailServer, SenderEmail, Recipient and other mandatory properties.
        public bool SendMail()
        {
            if (!CheckCorrectmailInfo())
                return false;
            // Validation runs before the branch, so the Graph path also gets the sender and
            // recipient checks and the SenderName default.
            if(SendMailOffice365GraphParams != null)
                return SendMailOffice365Graph();

            try
            {
                using (MailMessage objMail = new MailMessage())
                {
                    if (PrepareMail(objMail) == false)
                        return false;

                    // ServerPort defaults to 25 from the constructor.
                    using (SmtpClient objSend = new SmtpClient(MailServer, ServerPort))
                    {
                        objSend.EnableSsl = EnableSsl;

                        // Explicit credentials are set only when a user name is given; otherwise
                        // the client keeps its default credential setting.
                        if (Username != "")
                        {
                            objSend.UseDefaultCredentials = false;
                            objSend.Credentials = new NetworkCredential(Username, Password);
                        }
                        objSend.Send(objMail);
                    }

                }
            }
            catch (SmtpException excep)
            {
                // Both catch blocks produce the same message: the exception text plus the inner
                // exception's text on a new line when there is one.
                if (excep.InnerException != null)
                    Error = excep.Message + "\r\n" + excep.InnerException.Message;
                else
                    Error = excep.Message;
                return false;
            }
            catch (Exception excep)
            {
                if (excep.InnerException != null)
                    Error = excep.Message + "\r\n" + excep.InnerException.Message;
                else
                    Error = excep.Message;
                return false;
            }
            return true;
        }

        public async Task<bool> SendMailAsync()
        {
            // Same flow as SendMail, but awaits the Graph or SMTP send.
            if (!CheckCorrectmailInfo())
                return false;

            if (SendMailOffice365GraphParams != null)
                return await SendMailOffice365GraphAsync();

            try
            {
                using (MailMessage objMail = new MailMessage())
                {
                    if (PrepareMail(objMail) == false)
                        return false;

                    using (SmtpClient objSend = new SmtpClient(MailServer, ServerPort))
                    {
                        objSend.EnableSsl = EnableSsl;

                        if (Username != "")
                        {
                            objSend.UseDefaultCredentials = false;
                            objSend.Credentials = new NetworkCredential(Username, Password);
                        }
                        await objSend.SendMailAsync(objMail);
                    }
                    // Attachments are disposed explicitly after sending, which releases their file
                    // or memory streams before the message itself is disposed.
                    foreach (var attachment in objMail.Attachments.ToArray())
                        attachment.Dispose();

                }
            }
            catch (SmtpException excep)
            {
                if (excep.InnerException != null)
                    Error = excep.Message + "\r\n" + excep.InnerException.Message;
                else
                    Error = excep.Message;
                return false;
            }
            catch (Exception excep)
            {
                if (excep.InnerException != null)
                    Error = excep.Message + "\r\n" + excep.InnerException.Message;
                else
                    Error = excep.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parameters used by SendMailOffice365Graph 
        /// </summary>
        public SendMailOffice365GraphParameters SendMailOffice365GraphParams { get ; set; }

        //https://learn.microsoft.com/en-us/graph/tutorials/dotnet?tutorial-step=1
        public bool SendMailOffice365Graph()
        {
            try
            {
                // Any exception from building or posting, for example an unreadable attachment
                // file, is turned into Error and a false result.
                return SendOffice365GraphMessage(false);
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }

        public async Task<bool> SendMailOffice365GraphAsync()
        {
            try
            {
                return await SendOffice365GraphMessageAsync(false);
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the JSON body for Graph, or null with Error set when an address or attachment is
        /// rejected. With draftOnly the JSON is the bare message object; otherwise it is wrapped
        /// under "message" for sendMail.
        /// </summary>
        string BuildJsonOffice365Graph(bool draftOnly)
        {
            MessageRoot objRoot = new MessageRoot();
            objRoot.message = new MessageRoot.Message();

            objRoot.message.subject = Subject;

            //https://learn.microsoft.com/en-us/graph/api/resources/recipient?view=graph-rest-1.0
            if (SendMailOffice365GraphParams.UserId!= SenderEmail)
            {
                // A from entry is written only when the sender differs from the mailbox in UserId;
                // otherwise that mailbox is the sender.
                if (string.IsNullOrWhiteSpace(SenderName)) // If sender name is not present
                    objRoot.message.from = new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { address = SenderEmail } };
                else
                    objRoot.message.from = new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { name = SenderName, address = SenderEmail } };
            }

            // This sets the instance field, so after a draft build the HTML setting stays on for
            // later sends from the same instance.
            if (draftOnly)
                ForceHtml = true;   // when create a draft, html is not force whereas it is mandatory when Message contains a <HTML> section

            objRoot.message.body = new MessageRoot.Body();
            // Only the text between the HTML tags is sent when upper- or lower-case tags are
            // found; anything outside them in Message is left out.
            string sHtmlTag = StrExtract(Message, "<HTML>", "</HTML>");
            if (sHtmlTag == "")
                sHtmlTag = StrExtract(Message, "<html>", "</html>");

            if (sHtmlTag != "")
            {
                objRoot.message.body.content = sHtmlTag;
                objRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Html;
            }
            else
            {
                if (ForceHtml)
                {
                    objRoot.message.body.content = Message;
                    objRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Html;
                }
                else
                {
                    objRoot.message.body.content = Message;
                    objRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Text;
                }

            }
            if (Recipient != "")
            {
                objRoot.message.toRecipients = new List<MessageRoot.Recipient>();
                string sWorkString = "" + MailSeparator + Recipient + MailSeparator;
                int i = 1;
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    string t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if(!isEmail(t))
                    {
                        Error = string.Format("Recipient \"{0}\" is invalid !", t);
                        return null ;
                    }

                    var (Name, Email) = SplitNameEmail(t);
                    if (Name == null)
                        objRoot.message.toRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { address = Email } });
                    else
                        objRoot.message.toRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() {name=Name, address = Email } });
                    i++;
                }
            }

            if (CC != null && CC != "")
            {
                objRoot.message.ccRecipients = new List<MessageRoot.Recipient>();
                string sWorkString = "" + MailSeparator + CC + MailSeparator;

                int i = 1;
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    string t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if (!isEmail(t))
                    {
                        Error = string.Format("Recipient \"{0}\" is invalid !", t);
                        return null;
                    }
                    var (Name, Email) = SplitNameEmail(t);
                    if (Name == null)
                        objRoot.message.ccRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { address = Email } });
                    else
                        objRoot.message.ccRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { name=Name, address = Email } });
                    i++;
                }
            }
            if (BCC != null && BCC != "")
            {
                objRoot.message.bccRecipients = new List<MessageRoot.Recipient>();
                string sWorkString = "" + MailSeparator + BCC + MailSeparator;

                int i = 1;
                while (!string.IsNullOrWhiteSpace(StrExtract(sWorkString, MailSeparator, MailSeparator, i)))
                {
                    string t = StrExtract(sWorkString, MailSeparator, MailSeparator, i).Trim();
                    if (!isEmail(t))
                    {
                        Error = string.Format("Recipient \"{0}\" is invalid !", t);
                        return null;
                    }

                    var (Name, Email) = SplitNameEmail(t);
                    if (Name == null)
                        objRoot.message.bccRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { address = Email } });
                    else
                        objRoot.message.bccRecipients.Add(new MessageRoot.Recipient() { emailAddress = new MessageRoot.EmailAddress() { name=Name, address = Email } });

                    i++;
                }
            }

            // ReplyTo
            if(!string.IsNullOrEmpty(ReplyToEmail))
            {
                // With no ReplyToName, the address doubles as the display name.
                objRoot.message.replyTo=new List<MessageRoot.Recipient>() {
                    new MessageRoot.Recipient(){emailAddress=new MessageRoot.EmailAddress(){ address = ReplyToEmail, name = !string.IsNullOrEmpty(ReplyToName) ? ReplyToName: ReplyToEmail } }
                };
            }



            //https://learn.microsoft.com/en-us/graph/api/resources/internetmessageheader?view=graph-rest-1.0
            // all internetMessageheaders emelents musty start with "x-"
            //" the internetMessageHeader array property lets you specify any header explicitly. Such headers must begin with either X-, x- or x-."
            objRoot.message.internetMessageHeaders = new List<MessageRoot.InternetMessageHeader>();
            // Headers are parsed as in PrepareMail but collected as internetMessageHeaders, which
            // Graph accepts only for names starting with "x-".
            if (Headers != "")
            {
                string sWorkString = "\r\n" + Headers + "\r\n";
                int i = 1;
                while (StrExtract(sWorkString, "\r\n", "\r\n", i) != "")
                {
                    string S1 = StrExtract(StrExtract(sWorkString, "\r\n", "\r\n", i), "", ":").Trim();
                    string S2 = StrExtract(StrExtract(sWorkString, "\r\n", "\r\n", i) + ":", ":", ":").Trim();
                    if (S1 != "" && S2 != "")
                        objRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader() { name=S1,value=S2});
                    i++;
                }
            }

            // Graph uses X-Message-ID here instead of Message-ID, built from the GetGuid value and
            // the sender's domain in the same way; the case-insensitive check avoids adding a
            // duplicate.
            if (!Headers.Contains("X-MESSAGE-ID", StringComparison.InvariantCultureIgnoreCase))
            {
                string IdString1 = "";
                if (SenderEmail.IndexOf("@") > -1)
                    IdString1 = SenderEmail.Substring(SenderEmail.IndexOf("@"), SenderEmail.Length - SenderEmail.IndexOf("@"));
                objRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader() { name = "X-Message-ID", value = "<" +GetGuid() + IdString1 + ">" });
            }

            if (!Headers.ToUpper().Contains("X-MAILER"))
                objRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader() { name = "X-Mailer", value = StrExtract(Assembly.GetExecutingAssembly().GetName().ToString(), "", ",")});

            objRoot.message.isDeliveryReceiptRequested = ConfEnvoi;
            objRoot.message.isReadReceiptRequested = ConfLecture;
            // Priority 3 leaves the constructor default "normal"; above 3 is low and below 3 is
            // high, as in PrepareMail.
            if (Priority > 3)
                objRoot.message.importance = MessageRoot.Message.ImportanceEnum.low;
            else if (Priority < 3)
                objRoot.message.importance = MessageRoot.Message.ImportanceEnum.high;

            // Empty lists are set to null so the ignore-nulls serializer omits the property
            // entirely instead of sending an empty array.
            if (objRoot.message.internetMessageHeaders.Any() == false)
                objRoot.message.internetMessageHeaders = null;

            // File paths are read into memory because Graph takes the content inline in the JSON.
            objRoot.message.attachments = new List<MessageRoot.Attachment>();
            if (Filenames != "")
            {
                foreach (string FileName in Filenames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (IsPathForSqlFileView(FileName))
                    {
                        byte[] bys = SqlFileToBytes(FileName);
                        if (bys == null)
                        {
                            Error = "Unable to attach " + FileName + " !";
                            return null;
                        }
                        MessageRoot.Attachment attachment =(new MessageRoot.Attachment { 
                            name = FileName.JustFName(), 
                            contentBytes = bys, 
                            contentType = MimeTypeFromExt(FileName.JustExt()) });
                        objRoot.message.attachments.Add(attachment);
                    }
                    else
                    {
                        MessageRoot.Attachment attachment = (new MessageRoot.Attachment
                        {
                            name = FileName.JustFName(),
                            contentBytes = System.IO.File.ReadAllBytes(FileName), 
                            contentType = MimeTypeFromExt(FileName.JustExt())
                        });
                        objRoot.message.attachments.Add(attachment);
                    }
                }

            }
            // Unlike PrepareMail, the key is reduced with JustFName before it becomes the
            // attachment name.
            foreach (KeyValuePair<string, byte[]> kv in BytesAttachments)
            {
                MessageRoot.Attachment attachment = (new MessageRoot.Attachment
                {
                    name = kv.Key.JustFName(),
                    contentBytes = kv.Value,
                    contentType = MimeTypeFromExt(kv.Key.JustExt())
                });
                objRoot.message.attachments.Add(attachment);
            }

            if (objRoot.message.attachments.Any () == false)
                objRoot.message.attachments = null;

            // Null values are dropped, so every unset property, including from, replyTo and the
            // lists nulled above, is left out of the JSON.
            if(!draftOnly)
                return Newtonsoft.Json.JsonConvert.SerializeObject(objRoot, Newtonsoft.Json.Formatting.None,
                                new Newtonsoft.Json.JsonSerializerSettings
                                {
                                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                });
            else
                // without "message" begin
                return Newtonsoft.Json.JsonConvert.SerializeObject(objRoot.message, Newtonsoft.Json.Formatting.None,
                                new Newtonsoft.Json.JsonSerializerSettings
                                {
                                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                });
        }

        //https://learn.microsoft.com/en-us/graph/tutorials/dotnet?tutorial-step=1
        internal bool SendOffice365GraphMessage(bool draftOnly)
        {
            // The JSON is built before a token is requested, so invalid addresses or missing
            // attachment bytes fail without a network call.
            string JsonString = BuildJsonOffice365Graph(draftOnly);
            if (JsonString==null)
                return false;

            // A null token means the request failed. The error text returned by the token call is
            // prefixed so the caller can tell token failures from send failures.
            string accessToken=GetTokenOffice365Graph(out string error);
            if (accessToken == null)
            {
                Error = "GetTokenOffice365Graph : " + error;
                return false;
            }

            // draftOnly posts to the mailbox's messages collection, which creates a draft;
            // otherwise it posts to sendMail. The user ID is inserted into the path as given.
            DalsaTia.HttpClient wr = DalsaTia.HttpClient.Create("https://graph.microsoft.com/v1.0/users/" + SendMailOffice365GraphParams.UserId + '/' + (draftOnly ?"messages":"sendMail"));
            // Uses the send timeout, by default 10000 ms.
            wr.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutSendMail.TotalMilliseconds);
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("Authorization: Bearer " + accessToken);
            wr.PostData<StringContainer>(JsonString, out error);
            if (error != null)
            {
                Error = error;
                return false;
            }
            return true;
        }

        //https://learn.microsoft.com/en-us/graph/tutorials/dotnet?tutorial-step=1
        async Task<bool> SendOffice365GraphMessageAsync(bool draftOnly)
        {
            // Same order as the synchronous version: build, get the token, then post with the
            // bearer header.
            string JsonString = BuildJsonOffice365Graph(draftOnly);
            if (JsonString == null)
                return false;

            (string accessToken, string error)=await GetTokenOffice365GraphAsync();
            if (accessToken==null)
            {
                Error = "GetTokenOffice365Graph : " + error;
                return false;
            }

            DalsaTia.HttpClient wr = DalsaTia.HttpClient.Create("https://graph.microsoft.com/v1.0/users/" + SendMailOffice365GraphParams.UserId + '/' + (draftOnly ? "messages" : "sendMail"));
            wr.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutSendMail.TotalMilliseconds);
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("Authorization: Bearer " + accessToken);
            (_,error)=await wr.PostDataAsync<StringContainer>(JsonString);
            if (error != null)
            {
                Error = error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get access token from cache or Office365 and cache it
        /// </summary>
        /// <returns></returns>
        internal string GetTokenOffice365Graph(out string error)
        {
            error = null;
            // The cache key joins tenant and client ID with "|", so different app registrations in
            // the same tenant keep separate tokens. A cached token is reused only while its
            // early-stamped expiry is still in the future.
            if(RequestAccessTokenResponses != null && RequestAccessTokenResponses.TryGetValue(SendMailOffice365GraphParams.Tenant + "|" + SendMailOffice365GraphParams.ClientId, out Smtp.RequestAccessTokenResponseOffice365Graph requestAccessTokenResponse))
            {
                if(requestAccessTokenResponse.expirationDate > DateTime.Now)
                    return requestAccessTokenResponse.access_token;
            }

            // Token requests go to the tenant's v2.0 token endpoint with the short TimeOutToken.
            DalsaTia.HttpClient wrPost = DalsaTia.HttpClient.Create($"https://login.microsoftonline.com/{SendMailOffice365GraphParams.Tenant}/oauth2/v2.0/token");
            wrPost.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutToken.TotalMilliseconds);
            wrPost.ContentType="application/x-www-form-urlencoded";
            wrPost.Accept="application/json";

            // Client-credentials form body with the Graph default scope. Client ID and secret are
            // URL-escaped, and a null value is sent as empty.
            Smtp.RequestAccessTokenResponseOffice365Graph responseAccessToken = wrPost.PostData<Smtp.RequestAccessTokenResponseOffice365Graph> ($"client_id={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientId ?? string.Empty)}&client_secret={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientSecret ?? string.Empty)}&scope=https://graph.microsoft.com/.default&grant_type=client_credentials", out error);
            if (responseAccessToken!=null)
            {
                // The shared dictionary is created on the first successful token response.
                if (RequestAccessTokenResponses == null)
                    RequestAccessTokenResponses = new ConcurrentDictionary<string, Smtp.RequestAccessTokenResponseOffice365Graph>();
                
                // A new token always replaces any older entry for the same key.
                RequestAccessTokenResponses.AddOrUpdate(SendMailOffice365GraphParams.Tenant + "|" + SendMailOffice365GraphParams.ClientId, responseAccessToken, (k, v) => { return responseAccessToken; });
            }

            return responseAccessToken?.access_token;
        }

        /// <summary>
        /// Get access token from cache or Office365 and cache it
        /// </summary>
        /// <returns></returns>
        internal async Task<(string accessToken, string error)> GetTokenOffice365GraphAsync()
        {
            // Async mirror of GetTokenOffice365Graph using the same cache and key.
            if (RequestAccessTokenResponses != null && RequestAccessTokenResponses.TryGetValue(SendMailOffice365GraphParams.Tenant + "|" + SendMailOffice365GraphParams.ClientId, out Smtp.RequestAccessTokenResponseOffice365Graph requestAccessTokenResponse))
            {
                if (requestAccessTokenResponse.expirationDate > DateTime.Now)
                    return (requestAccessTokenResponse.access_token, null);
            }

            DalsaTia.HttpClient wrPost = DalsaTia.HttpClient.Create($"https://login.microsoftonline.com/{SendMailOffice365GraphParams.Tenant}/oauth2/v2.0/token") ;
            wrPost.Timeout= Convert.ToInt32(SendMailOffice365GraphParams.TimeOutToken.TotalMilliseconds);
            wrPost.ContentType = "application/x-www-form-urlencoded";
            wrPost.Accept = "application/json";

            (Smtp.RequestAccessTokenResponseOffice365Graph responseAccessToken, string error)= await wrPost.PostDataAsync<Smtp.RequestAccessTokenResponseOffice365Graph>($"client_id={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientId ?? string.Empty)}&client_secret={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientSecret ?? string.Empty)}&scope=https://graph.microsoft.com/.default&grant_type=client_credentials", Encoding.UTF8) ;
            if (responseAccessToken != null)
            {
                if (RequestAccessTokenResponses == null)
                    RequestAccessTokenResponses = new ConcurrentDictionary<string, Smtp.RequestAccessTokenResponseOffice365Graph>();

                RequestAccessTokenResponses.AddOrUpdate(SendMailOffice365GraphParams.Tenant + "|" + SendMailOffice365GraphParams.ClientId, responseAccessToken, (k, v) => { return responseAccessToken; });
            }

            // On failure the token is null and the second element carries the error from the post.
            return (responseAccessToken?.access_token, error) ;
        }



        /// <summary>
        /// Static, so tokens are shared by all Smtp instances in the process and keep their entries
        /// until replaced.
        /// </summary>
        static ConcurrentDictionary<string, Smtp.RequestAccessTokenResponseOffice365Graph> RequestAccessTokenResponses = null;



        /// <summary>
        /// Every string field starts empty rather than null, because later code compares with ""
        /// and calls methods such as ToUpper on Headers and Split on Filenames.
        /// </summary>
        public Smtp()
        {
            MailServer = "";
            ServerPort = 25   ;
            Recipient = "";
            CC = "";
            BCC = "";
            SenderEmail = "";
            SenderName = "";
            Subject = "";
            Message = "";
            Priority = 3;
            Username = "";
            Password = "";
            Filenames = "";
            // Starts as an empty dictionary because both message builders iterate it without a
            // null check.
            BytesAttachments = new Dictionary<string, byte[]>();
            Headers = "";
            ConfEnvoi = false;
            ConfLecture = false;
            ForceHtml = false;
            Error = "";
            EnableSsl = false  ;
            ReplyToEmail = "";
            ReplyToName = "";
            MailSeparatorValue = ",";
        }

        public static bool CheckEmails(string inputEmailsSeparatedWithSemicolons)
        {
            // Separated by semicolons, unlike MailSeparator. Blank entries are skipped, so an
            // empty input returns true; any single invalid entry returns false.
            foreach (string analysisEmail in inputEmailsSeparatedWithSemicolons.Split(';'))
            {
                if (analysisEmail.Trim() != "")
                {
                    if (!CheckEmail(analysisEmail.Trim()))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validate the format of an A-mail address
        /// For example: name@domain.com or name@192.168.1.1
        /// By default, top-level domains are allowed to contain 2-13 letters: e.g. info@domain.museum
        /// To limit top-level domains to 2-3 letters, change the "2-13" in the regular expression below to 2-3: info@domain.com
        /// Each domain level can have a maximum of 63 characters, which can be letters, digits, and hyphens.
        /// Each domain is separated by a period ("."), so valid domains are: domain.com, a.domain.com, a.b.com
        /// Each domain cannot start or end with a hyphen: -domain-.com
        /// The last set of characters cannot contain "." or hyphen. [email protected] is invalid but name@domain.fr.com is valid.
        /// The last set of characters cannot be "-" or ":": name@domain.com:8080 is invalid
        /// 
        /// The Regex expression below was found at:
        /// http://www.regular-expressions.info/email.html
        /// </summary>
        /// <param name="inputEmail"></param>
        /// <returns></returns>
        public static bool CheckEmail(string inputEmail)
        {
            if (inputEmail.IndexOf("<") > 1)
            {
                inputEmail = inputEmail.Substring(inputEmail.IndexOf("<") + 1, inputEmail.Length - inputEmail.IndexOf("<") - 1);
                inputEmail = inputEmail.Replace(">", "");
            }

            if (inputEmail.IndexOf("[") > 1)
            {
                inputEmail = inputEmail.Substring(inputEmail.IndexOf("[") + 1, inputEmail.Length - inputEmail.IndexOf("[") - 1);
                inputEmail = inputEmail.Replace("]", "");
            }


            // Leading, trailing or doubled dots are rejected before the regex, which would
            // otherwise accept dots anywhere in the local part.
            if (inputEmail.StartsWith(".") || inputEmail.EndsWith(".") || inputEmail.Contains(".."))
                return false;

            // Local part of letters, digits and &'_-.+, then either the first three octets of a
            // bracketed IPv4 address or dot-terminated labels, then a final label of 2 to 13
            // letters or 1 to 3 digits, and an optional closing bracket.
            String strRegex = @"^([a-zA-Z0-9&'_\-\.\+]+)@((\[[0-9]{1,3}" +
                              @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                              @".)+))([a-zA-Z]{2,13}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
                return (true);
            else
                return (false);
        }

        public bool isEmail(string inputEmail)
        {
            // Instance wrapper used by the recipient loops; it applies the same static check.
            return CheckEmail(inputEmail);
        }



        public (string Name, string Email ) SplitNameEmail(string inputEmail)
        {
            // Name stays null when no bracketed address follows a name, so callers can tell a bare
            // address from a named one.
            string Name=null, Email=inputEmail;

            // Like CheckEmail, a bracket only counts as a separator at index 2 or later; the text
            // before it, trimmed, becomes the name.
            if (Email.IndexOf("<") > 1)
            {
                Name=Email.Substring(0, Email.IndexOf("<")).Trim();

                Email = Email.Substring(Email.IndexOf("<") + 1, Email.Length - Email.IndexOf("<") - 1).Replace(">", "");
            }
            if (Email.IndexOf("[") > 1)
            {
                Name = Email.Substring(0, Email.IndexOf("[")).Trim();

                Email = Email.Substring(Email.IndexOf("[") + 1, Email.Length - Email.IndexOf("[") - 1).Replace("]", "");
            }
            if (Name?.StartsWith("\"") ?? false)
                Name = Name.Substring(1);
            if (Name?.EndsWith("\"") ?? false)
                Name = Name.Substring(0, Name.Length - 1);

            return (Name, Email);
        }
    }
}
