/*
 * Builds and sends one email, either over SMTP with System.Net.Mail or as a JSON sendMail request
 * to the Microsoft Graph API. Graph is used when SendMailOffice365GraphParams is set. Callers fill
 * the public fields, then call SendMail or SendMailAsync. Both first run preSendMail, which
 * validates sender and recipient and fills in an empty sender name, subject and body. Then either
 * populateMessage fills a MailMessage for SmtpClient, or prepareffice365Graph serialises a
 * MessageRoot. Failures are returned as false with a text left in Error, not thrown. Graph app
 * tokens are kept per client id in a static dictionary shared by every instance until shortly
 * before they expire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

using MercatorApi;

using Newtonsoft.Json;

namespace DravaNix
{
	/// <summary>
	/// Holds one message's settings in public mutable fields. Nothing is reset after a send, so
	/// reusing an instance keeps its recipients, attachments and the defaults that preSendMail
	/// wrote back.
	/// </summary>
	public class Smtp
	{
		public string MailServer = "";
		/// <summary>
		/// The SMTP port defaults to 25. EnableSsl is set on its own and is not inferred from the
		/// port.
		/// </summary>
		public int ServerPort = 25;
		public string Recipient = "";
		public string CC = "";
		public string BCC = "";

		/// <summary>
		/// Setting null or empty restores the comma, so the getter never returns an empty
		/// delimiter. The recipient split loops depend on this.
		/// </summary>
		public string MailSeparator
		{
			get => mailSeparator;

			set
			{
				if (string.IsNullOrEmpty(value))
					mailSeparator = ",";
				else
					mailSeparator = value;
			}
		}

		public string SenderEmail = "";
		public string SenderName = "";
		public string Subject = "";
		public string Message = "";
		/// <summary>
		/// Priority is compared with 3: below 3 maps to high, above 3 to low, exactly 3 to normal.
		/// For example, 1 gives High and 5 gives Low.
		/// </summary>
		public int Priority = 3;
		public string Username = "";
		public string Password = "";
		/// <summary>
		/// A comma-separated list of attachment paths, split on ',' whatever MailSeparator is.
		/// </summary>
		public string Filenames = "";
		/// <summary>
		/// The key is the attachment name, whose extension chooses the MIME type. The value is the
		/// raw content.
		/// </summary>
		public Dictionary<string,byte[]> BytesAttachments=new Dictionary<string, byte[]>();
		/// <summary>
		/// Extra headers, one per CRLF-separated line, written as "Name: value".
		/// </summary>
		public string Headers = "";
		/// <summary>
		/// ConfEnvoi asks for a delivery receipt. ConfLecture asks for a read receipt. Both are
		/// addressed to SenderEmail.
		/// </summary>
		public bool ConfEnvoi = false;
		public bool ConfLecture = false;
		public bool ForceHtml = false;
		/// <summary>
		/// Holds the text of the last failure. It is never cleared at the start of a send, so
		/// callers should rely on the boolean result rather than on Error being empty.
		/// </summary>
		public string Error = "";
		public bool EnableSsl = false;

		/// <summary>
		/// When set, these views replace the body built from Message on the SMTP path. The Graph
		/// path does not read them.
		/// </summary>
		public IEnumerable<AlternateView> AlternateViews;
		public string	ReplyToEmail	= "";
		public string	ReplyToName		= "";
		private string mailSeparator    = ",";

		/// <summary>
		/// Checks run in order and return false at the first failure, with Error set. The
		/// MailServer checks are skipped when Graph parameters are present. On success, null
		/// Subject and Message are replaced with empty strings, so later code can call IndexOf on
		/// Message without a null check.
		/// </summary>
		private bool preSendMail()
		{
			if (SendMailOffice365GraphParams == null)
			{
				if (MailServer == null)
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

			if (!isEmail(SenderEmail))
			{
				Error = "SenderEmail is invalid !";
				return false;
			}

			// Here Recipient is only checked for presence; each address in it is validated later,
			// while the list is split.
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

			// The sender address doubles as the display name and is written back into the field,
			// so it persists for later sends.
			if (SenderName == null || SenderName == "")
				SenderName = SenderEmail;

			if (Subject == null)
				Subject = "";

			if (Message == null)
				Message = "";

			return true;
		}

		/// <summary>
		/// Copies the fields into the MailMessage. It returns false with Error set at the first
		/// invalid address or unreadable stored file, which can leave the message partly filled;
		/// the caller's using block disposes it either way.
		/// </summary>
		private bool populateMessage(MailMessage message)
		{
			message.From = new MailAddress(SenderEmail,SenderName);

			MailAddress reply;

			// Reply-To falls back to From when no reply address is given. An empty ReplyToName
			// becomes the address, and this is written back into the field.
			if (!string.IsNullOrEmpty(ReplyToEmail))
			{
				if (string.IsNullOrEmpty(ReplyToName))
					ReplyToName = ReplyToEmail;

				reply = new MailAddress(ReplyToEmail,ReplyToName);
			}
			else
				reply = message.From;

			message.ReplyTo = reply;

			//
			// Los destinatarios estan separados por MailSeparator
			//
			if (Recipient != "")
			{
				string recipient = MailSeparator + Recipient + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(recipient, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(recipient, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"Recipient \"{one}\" is invalid !";
						return false;
					}

					// Each entry is parsed here as a MailAddress, so forms such as "Name <addr>"
					// that pass isEmail are accepted.
					message.To.Add(one);
					i++;
				}
			}

			if (CC != null && CC != "")
			{
				// CC uses the same separator-wrapping loop as the To list.
				string cc = MailSeparator + CC + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(cc, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(cc, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"CC \"{one}\" is invalid !";
						return false;
					}

					message.CC.Add(one);
					i++;
				}
			}

			if (BCC != null && BCC != "")
			{
				// BCC uses the same loop again. Its addresses go into the envelope but not into
				// the visible headers.
				string cci = MailSeparator + BCC + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(cci, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(cci, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"BCC \"{one}\" is invalid !";
						return false;
					}

					message.Bcc.Add(one);
					i++;
				}
			}

			message.Subject = Subject;

			if (AlternateViews != null)
			{
				foreach (AlternateView alternateView in AlternateViews)
					message.AlternateViews.Add(alternateView);
			}
			else if (Message.IndexOf("<HTML>") < 0 && Message.IndexOf("<html>") < 0 && !ForceHtml)
			{
				message.Body = Message;
			}
			else
			{
				// The HTML case sends a multipart alternative, with tag-stripped text plus the
				// original HTML, both UTF-8 and base64. Body itself is left empty, so IsBodyHtml
				// stays false.
				message.IsBodyHtml = false;

				AlternateView plainView = AlternateView.CreateAlternateViewFromString(Api.RemoveHtmlTags(Message), System.Text.Encoding.UTF8, "text/plain");
				AlternateView htmlView = AlternateView.CreateAlternateViewFromString(Message, System.Text.Encoding.UTF8, "text/html");

				plainView.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
				htmlView.TransferEncoding  = System.Net.Mime.TransferEncoding.Base64;
				message.AlternateViews.Add(plainView);
				message.AlternateViews.Add(htmlView);
				message.BodyEncoding = System.Text.Encoding.UTF8;
			}

			if (Priority > 3)
				message.Priority = MailPriority.Low;

			if (Priority == 3)
				message.Priority = MailPriority.Normal;

			if (Priority < 3)
				message.Priority = MailPriority.High;

			//
			//	Las cabeceras estan separadas por saltos de linea
			//
			if (Headers != "")
			{
				// The same wrapping trick is used with CRLF, so each header line is read as
				// occurrence i. The keyword is the text before the first colon. The value is read
				// after that colon; the appended ":" supplies a closing delimiter, so "X-Tag: abc"
				// gives "X-Tag" and "abc". Lines missing either part are skipped.
				string headers="\r\n"+Headers+"\r\n";
				int i=1;

				while (Api.StrExtract(headers,"\r\n","\r\n",i)!="")
				{
					string keyword = Api.StrExtract(Api.StrExtract(headers, "\r\n", "\r\n", i), "", ":").Trim();
					string content = Api.StrExtract(Api.StrExtract(headers, "\r\n", "\r\n", i) + ":", ":", ":").Trim();

					if (keyword != "" && content != "")
						message.Headers.Add(keyword,content);

					i++;
				}
			}

			if (!Headers.ToUpper().Contains("MESSAGE-ID"))
			{
				string domain = "";

				if (SenderEmail.IndexOf("@") > -1)
					domain=SenderEmail.Substring(SenderEmail.IndexOf("@"),SenderEmail.Length-SenderEmail.IndexOf("@"));

				message.Headers.Add("Message-ID",$"<{Api.GetGuid()}{domain}>");
			}

			// AssemblyName.ToString() starts with the simple name followed by a comma, so the text
			// before the first comma is the assembly's name.
			if (!Headers.ToUpper().Contains("X-MAILER"))
				message.Headers.Add("X-Mailer", Api.StrExtract(System.Reflection.Assembly.GetExecutingAssembly().GetName().ToString(), "", ","));

			if (ConfEnvoi)
				message.Headers.Add("Return-Receipt-To",SenderEmail);

			if (ConfLecture)
			{
				message.Headers.Add("X-Confirm-Reading-To",SenderEmail);
				message.Headers.Add("Disposition-Notification-To",SenderEmail);
			}

			//
			//	Los ficheros adjuntos separados con ,
			//
			if (Filenames != "")
			{
				// Empty entries are dropped, but names are not trimmed, so a space after a comma
				// stays part of the next path.
				foreach (string filename in Filenames.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries))
				{
					if (Api.IsPathForSqlFileView(filename))
					{
						byte[] content = Api.SqlFileToBytes(filename);

						// A null result from the stored-file lookup aborts the whole message
						// rather than sending it without this attachment.
						if (content == null)
						{
							Error = "Unable to attach "+filename+" !";
							return false;
						}

						// Stored content is wrapped in a MemoryStream and named by its file name
						// part, without the path.
						Attachment attachment = new Attachment(new MemoryStream(content),Api.JustFName(filename),Api.MimeTypeFromExt(Api.JustExt(filename)));
						message.Attachments.Add(attachment);
					}
					else
					{
						// This constructor opens the file from disk. A missing path throws, and
						// the caller turns that into Error.
						Attachment attachment = new Attachment(filename,Api.MimeTypeFromExt(Api.JustExt(filename)));
						message.Attachments.Add(attachment);
					}
				}
			}

			//
			//	Los adjuntos tambiens pueden proporcionarse en memoria
			//
			foreach (var kvp in BytesAttachments)
			{
				Attachment attachment = new Attachment(new MemoryStream(kvp.Value),kvp.Key,Api.MimeTypeFromExt(Api.JustExt(kvp.Key)));
				message.Attachments.Add(attachment);
			}

			return true;
		}

		/// <summary>
		/// The Graph branch comes after preSendMail, so the same validation applies to both
		/// transports. Exceptions from building the message, such as a malformed address or an
		/// unopenable file, and from sending are caught. Their message, plus any inner message on a
		/// new line, is stored in Error.
		/// </summary>
		public bool SendMail()
		{
			if (!preSendMail())
				return false;

			if (SendMailOffice365GraphParams != null)
				return SendMailOffice365Graph();

			try
			{
				using (MailMessage message = new MailMessage())
				{
					if (!populateMessage(message))
						return false;

					using (SmtpClient client = new SmtpClient(MailServer,ServerPort))
					{
						client.EnableSsl= EnableSsl;

						// Explicit credentials are set only when Username is non-empty; otherwise
						// the client keeps its default credential settings.
						if (Username != "")
						{
							client.UseDefaultCredentials = false;
							client.Credentials = new NetworkCredential(Username,Password);
						}

						client.Send(message);
					}
				}
			}
			catch (SmtpException smtpEx)
			{
				// The inner exception often carries the underlying socket or authentication
				// detail, so it is appended after a CRLF.
				if (smtpEx.InnerException != null)
					Error = smtpEx.Message+ "\r\n"+smtpEx.InnerException.Message;
				else
				Error = smtpEx.Message;
				return false;
			}
			catch (Exception ex)
			{
				if (ex.InnerException != null)
					Error = ex.Message+ "\r\n"+ex.InnerException.Message;
				else
				Error = ex.Message;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Follows the same steps as SendMail, but awaits the SMTP send or the Graph call.
		/// Afterwards it disposes each attachment, iterating over a copy of the collection, before
		/// the message itself is disposed.
		/// </summary>
		public async Task<bool> SendMailAsync()
		{
			if (!preSendMail())
				return false;

			if (SendMailOffice365GraphParams != null)
				return await SendMailOffice365GraphAsync();

			try
			{
				using (MailMessage message = new MailMessage())
				{
					if (!populateMessage(message))
						return false;

					using (SmtpClient client = new SmtpClient(MailServer,ServerPort))
					{
						client.EnableSsl= EnableSsl;

						if (Username != "")
						{
							client.UseDefaultCredentials = false;
							client.Credentials = new NetworkCredential(Username,Password);
						}

						await client.SendMailAsync(message);
					}

					foreach (var attachment in message.Attachments.ToArray())
						attachment.Dispose();
				}
			}
			catch (SmtpException smtpEx)
			{
				if (smtpEx.InnerException != null)
					Error = smtpEx.Message+ "\r\n"+smtpEx.InnerException.Message;
				else
				Error = smtpEx.Message;
				return false;
			}
			catch (Exception ex)
			{
				if (ex.InnerException != null)
					Error = ex.Message+ "\r\n"+ex.InnerException.Message;
				else
				Error = ex.Message;
				return false;
			}

			return true;
		}

		// Microsoft Office 365 :
		// https://learn.microsoft.com/en-us/graph/api/user-sendmail?view=graph-rest-1.0&tabs=http

		public SendMailOffice365GraphParameters SendMailOffice365GraphParams
		{
			// A non-null value switches SendMail and SendMailAsync to Graph and removes the need
			// for MailServer.
			get;set;
		}

		/// <summary>
		/// Turns any exception from building or posting the request into Error. Called directly, it
		/// skips preSendMail, so its checks and defaults do not run.
		/// </summary>
		public bool SendMailOffice365Graph()
		{
			try
			{
				return sendMailOffice365Graph();
			}
			catch (Exception ex)
			{
				Error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// The async counterpart of SendMailOffice365Graph, with the same exception handling.
		/// </summary>
		public async Task<bool> SendMailOffice365GraphAsync()
		{
			try
			{
				return await sendMailOffice365GraphAsync();
			}
			catch (Exception ex)
			{
				Error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Returns the sendMail JSON body, or null with Error set. Null properties are left out of
		/// the serialised JSON, so lists that end up empty are set to null to drop them.
		/// </summary>
		private string prepareffice365Graph()
		{
			MessageRoot msgRoot = new MessageRoot
			{
				message = new MessageRoot.Message
				{
					subject = Subject
				}
			};

			// A from address is sent only when the sender differs from the mailbox UserId,
			// compared case-sensitively. Otherwise the mailbox in the URL serves as sender.
			if (SendMailOffice365GraphParams.UserId != SenderEmail)
			{
				if (String.IsNullOrWhiteSpace(SenderName))
					msgRoot.message.from = new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { address = SenderEmail } };
				else
					msgRoot.message.from = new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { name = SenderName, address = SenderEmail } };
			}

			msgRoot.message.body = new MessageRoot.Body();
			// When Message contains an <HTML>…</HTML> or <html>…</html> pair, only the text
			// between the tags is sent, as HTML. ForceHtml sends the whole Message as HTML, and
			// otherwise it goes as text. No plain-text alternative is built on this path.
			string htmlOnly = Api.StrExtract(Message, "<HTML>", "</HTML>");
			if (htmlOnly == "")
				htmlOnly = Api.StrExtract(Message, "<html>", "</html>");
			if (htmlOnly != "")
			{
				msgRoot.message.body.content = htmlOnly;
				msgRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Html;
			}
			else if (ForceHtml)
			{
				msgRoot.message.body.content = Message;
				msgRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Html;
			}
			else
			{
				msgRoot.message.body.content = Message;
				msgRoot.message.body.contentType = MessageRoot.Body.contentTypeEnum.Text;
			}

			//
			// Los destinatarios estan separados por MailSeparator
			//
			if (Recipient != "")
			{
				msgRoot.message.toRecipients = new List<MessageRoot.Recipient>();
				string recipient = MailSeparator + Recipient + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(recipient, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(recipient, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"Recipient \"{one}\" is invalid !";
						return null;
					}

					// The display name is separated from the address because Graph takes them as
					// separate fields; a null name leaves the name property out of the JSON.
					var splitNameEmail = SplitNameEmail(one);
					if (splitNameEmail.nom == null)
						msgRoot.message.toRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { address = splitNameEmail.email } });
					else
						msgRoot.message.toRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { name = splitNameEmail.nom, address = splitNameEmail.email } });

					i++;
				}
			}

			if (CC != null && CC != "")
			{
				msgRoot.message.ccRecipients = new List<MessageRoot.Recipient>();
				string cc = MailSeparator + CC + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(cc, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(cc, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"Recipient \"{one}\" is invalid !";
						return null;
					}

					var splitNameEmail = SplitNameEmail(one);
					if (splitNameEmail.nom == null)
						msgRoot.message.ccRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { address = splitNameEmail.email } });
					else
						msgRoot.message.ccRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { name = splitNameEmail.nom, address = splitNameEmail.email } });

					i++;
				}
			}

			if (BCC != null && BCC != "")
			{
				msgRoot.message.bccRecipients = new List<MessageRoot.Recipient>();
				string cci = MailSeparator + BCC + MailSeparator;
				int i = 1;

				while (!string.IsNullOrWhiteSpace(Api.StrExtract(cci, MailSeparator, MailSeparator, i)))
				{
					string one = Api.StrExtract(cci, MailSeparator, MailSeparator, i).Trim();

					if (!isEmail(one))
					{
						Error = $"Recipient \"{one}\" is invalid !";
						return null;
					}

					var splitNameEmail = SplitNameEmail(one);
					if (splitNameEmail.nom == null)
						msgRoot.message.bccRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { address = splitNameEmail.email } });
					else
						msgRoot.message.bccRecipients.Add(
							new MessageRoot.Recipient { emailAddress = new MessageRoot.EmailAddress { name = splitNameEmail.nom, address = splitNameEmail.email } });

					i++;
				}
			}

			//
			//	Las cabeceras estan separadas por saltos de linea
			//
			msgRoot.message.internetMessageHeaders = new List<MessageRoot.InternetMessageHeader>();
			if (Headers != "")
			{
				string headers = "\r\n" + Headers + "\r\n";
				int i = 1;

				while (Api.StrExtract(headers, "\r\n", "\r\n", i) != "")
				{
					string keyword = Api.StrExtract(Api.StrExtract(headers, "\r\n", "\r\n", i), "", ":").Trim();
					string content = Api.StrExtract(Api.StrExtract(headers, "\r\n", "\r\n", i) + ":", ":", ":").Trim();

					if (keyword != "" && content != "")
						msgRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader { name = keyword, value = content });

					i++;
				}
			}
			// The check is case-insensitive and looks for X-MESSAGE-ID, so a custom Message-ID
			// header in Headers does not stop this one from being added.
			if (!Headers.Contains("X-MESSAGE-ID", StringComparison.InvariantCultureIgnoreCase))
			{
				string domain = "";

				if (SenderEmail.IndexOf("@") > -1)
					domain = SenderEmail.Substring(SenderEmail.IndexOf("@"), SenderEmail.Length - SenderEmail.IndexOf("@"));

				msgRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader { name = "X-Message-ID", value = $"<{Api.GetGuid()}{domain}>" });
			}
			if (!Headers.ToUpper().Contains("X-MAILER"))
				msgRoot.message.internetMessageHeaders.Add(new MessageRoot.InternetMessageHeader
				{
					name = "X-Mailer",
					value = Api.StrExtract(System.Reflection.Assembly.GetExecutingAssembly().GetName().ToString(), "", ",")
				});

			// Receipt requests map directly to Graph's boolean flags, so no headers are needed for
			// them.
			msgRoot.message.isDeliveryReceiptRequested = ConfEnvoi;
			msgRoot.message.isReadReceiptRequested = ConfLecture;

			// With Priority 3 the default importance, normal, is kept.
			if (Priority > 3)
				msgRoot.message.importance = MessageRoot.Message.ImportanceEnum.low;
			else if (Priority < 3)
				msgRoot.message.importance = MessageRoot.Message.ImportanceEnum.high;

			if (!msgRoot.message.internetMessageHeaders.Any())
				msgRoot.message.internetMessageHeaders = null;

			//
			//	Los ficheros adjuntos separados con ,
			//
			msgRoot.message.attachments = new List<MessageRoot.Attachment>();
			if (Filenames != "")
			{
				// Paths are handled as on the SMTP path, except that the content goes into the
				// JSON, where Newtonsoft writes byte[] as a base64 string.
				foreach (string filename in Filenames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (Api.IsPathForSqlFileView(filename))
					{
						byte[] content = Api.SqlFileToBytes(filename);

						if (content == null)
						{
							Error = "Unable to attach " + filename + " !";
							return null;
						}

						msgRoot.message.attachments.Add(new MessageRoot.Attachment
						{
							name = Api.JustFName(filename),
							contentBytes = content,
							contentType = Api.MimeTypeFromExt(Api.JustExt(filename))
						});
					}
					else
					{
						// The whole file is read into memory. A missing file throws, which the
						// public wrapper records in Error.
						msgRoot.message.attachments.Add(new MessageRoot.Attachment
						{
							name = Api.JustFName(filename),
							contentBytes = File.ReadAllBytes(filename),
							contentType = Api.MimeTypeFromExt(Api.JustExt(filename))
						});
					}
				}
			}

			//
			//	Los adjuntos tambiens pueden proporcionarse en memoria
			//
			foreach (var kvp in BytesAttachments)
			{
				// Here the key is reduced to its file-name part, whereas the SMTP path uses the
				// key unchanged.
				msgRoot.message.attachments.Add(new MessageRoot.Attachment
				{
					name = Api.JustFName(kvp.Key),
					contentBytes = kvp.Value,
					contentType = Api.MimeTypeFromExt(Api.JustExt(kvp.Key))
				});
			}

			if (!msgRoot.message.attachments.Any())
				msgRoot.message.attachments = null;

			return JsonConvert.SerializeObject(msgRoot, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}

		/// <summary>
		/// The JSON is built first, so an invalid address fails before any token request. The
		/// request is then posted with a bearer token to the mailbox's sendMail endpoint. Success
		/// is judged only by the helper's out error being null.
		/// </summary>
		private bool sendMailOffice365Graph()
		{
			string json = prepareffice365Graph();

			if (json == null)
				return false;

			string error;
			string accessToken = getTokenOffice365Graph(out error);

			if (accessToken == null)
			{
				Error = "GetTokenOffice365Graph : " + error;
				return false;
			}

			var request = DalsaTia.HttpClient.Create("https://graph.microsoft.com/v1.0/users/" + SendMailOffice365GraphParams.UserId + "/sendMail");

			// The TimeSpan is converted to whole milliseconds. Convert.ToInt32 throws for spans
			// beyond int.MaxValue milliseconds (about 24.8 days), and the wrapper catches that.
			request.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutSendMail.TotalMilliseconds);
			request.Accept = "application/json";
			request.ContentType = "application/json";
			request.Headers.Add("Authorization: Bearer " + accessToken);

			request.PostData<string>(json, out error);

			if (error != null)
			{
				Error = error;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Follows the same sequence as sendMailOffice365Graph, with awaited token and post calls;
		/// the response content is discarded.
		/// </summary>
		private async Task<bool> sendMailOffice365GraphAsync()
		{
			string json = prepareffice365Graph();

			if (json == null)
				return false;

			(string accessToken, string error) = await getTokenOffice365GraphAsync();

			if (accessToken == null)
			{
				Error = "GetTokenOffice365Graph : " + error;
				return false;
			}

			var request = DalsaTia.HttpClient.Create("https://graph.microsoft.com/v1.0/users/" + SendMailOffice365GraphParams.UserId + "/sendMail");

			request.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutSendMail.TotalMilliseconds);
			request.Accept = "application/json";
			request.ContentType = "application/json";
			request.Headers.Add("Authorization: Bearer " + accessToken);

			(_, error) = await request.PostDataAsync<string>(json);

			if (error != null)
			{
				Error = error;
				return false;
			}

			return true;
		}

		// ================================================================================================================================
		// Office365 : Solicitud y respuesta de tokens utilizando un flujo de credenciales de cliente
		//
		// The client credentials flow is meant for web servers and other confidential client applications. 
		// In this scenario, the client acts at the application level instead of on behalf of a user.
		// ================================================================================================================================
		private string getTokenOffice365Graph(out string error)
		{
			// Returns a cached token while it is still valid. Otherwise it requests a new one with
			// the client credentials grant and stores it. It returns null with error set on
			// failure.
			error = null;

			// A cache hit needs an entry for this ClientId whose expires_on, a local time, is
			// still ahead of DateTime.Now. A hit makes no network call.
			if (lastRequestAccessTokenResponseOffice365Graph != null && lastRequestAccessTokenResponseOffice365Graph.TryGetValue(SendMailOffice365GraphParams.ClientId, out var found) 
				&& found.expires_on > DateTime.Now)
				return found.access_token;

			var httpRequest = DalsaTia.HttpClient.Create($"https://login.microsoftonline.com/{SendMailOffice365GraphParams.Tenant}/oauth2/v2.0/token");

			httpRequest.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutToken.TotalMilliseconds);
			httpRequest.ContentType = "application/x-www-form-urlencoded";
			httpRequest.Accept = "application/json";

			// The form body requests an app-level token for the Graph .default scope with the
			// client credentials grant.
			var r = httpRequest.PostData<RequestAccessTokenResponseOffice365Graph>(
				$"client_id={SendMailOffice365GraphParams.ClientId}&client_secret={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientSecret ?? "")}&scope=https://graph.microsoft.com/.default&grant_type=client_credentials", out error);

			// Only a parsed response is cached, so a failed request does not replace an earlier
			// entry.
			if (r != null)
			{
				if (lastRequestAccessTokenResponseOffice365Graph == null)
					lastRequestAccessTokenResponseOffice365Graph = new ConcurrentDictionary<string, RequestAccessTokenResponseOffice365Graph>();

				// The dictionary is created on first use. AddOrUpdate replaces any older token
				// stored for the same client id.
				lastRequestAccessTokenResponseOffice365Graph.AddOrUpdate(SendMailOffice365GraphParams.ClientId, r, (k,v) => r);
			}

			return r?.access_token;
		}

		/// <summary>
		/// The async counterpart of getTokenOffice365Graph, returning the token and the error as a
		/// tuple.
		/// </summary>
		private async Task<(string accessToken, string error)> getTokenOffice365GraphAsync()
		{
			if (lastRequestAccessTokenResponseOffice365Graph != null && lastRequestAccessTokenResponseOffice365Graph.TryGetValue(SendMailOffice365GraphParams.ClientId, out var foundRequestAccessTokenResponseOffice365Graph)
				&& foundRequestAccessTokenResponseOffice365Graph.expires_on > DateTime.Now)
				return (foundRequestAccessTokenResponseOffice365Graph.access_token, null);

			var httpRequest = DalsaTia.HttpClient.Create($"https://login.microsoftonline.com/{SendMailOffice365GraphParams.Tenant}/oauth2/v2.0/token");

			httpRequest.Timeout = Convert.ToInt32(SendMailOffice365GraphParams.TimeOutToken.TotalMilliseconds);
			httpRequest.ContentType = "application/x-www-form-urlencoded";
			httpRequest.Accept = "application/json";

			var r = await httpRequest.PostDataAsync<RequestAccessTokenResponseOffice365Graph>(
				$"client_id={SendMailOffice365GraphParams.ClientId}&client_secret={Uri.EscapeDataString(SendMailOffice365GraphParams.ClientSecret ?? "")}&scope=https://graph.microsoft.com/.default&grant_type=client_credentials");

			// The helper's tuple carries a null content on failure, and then only the error is
			// returned.
			if (r.content != null)
			{
				if (lastRequestAccessTokenResponseOffice365Graph == null)
					lastRequestAccessTokenResponseOffice365Graph = new ConcurrentDictionary<string, RequestAccessTokenResponseOffice365Graph>();

				lastRequestAccessTokenResponseOffice365Graph.AddOrUpdate(SendMailOffice365GraphParams.ClientId, r.content, (k, v) => r.content);
			}

			return (r.content?.access_token, r.error);
		}

		/// <summary>
		/// Default timeouts are 2 seconds for the token request and 10 seconds for the send
		/// request.
		/// </summary>
		public class	 SendMailOffice365GraphParameters
		{
			public string				ClientId			{get;set;}
			public string				ClientSecret		{get;set;}
			public string				Tenant				{get;set;}
			public string				UserId				{get;set;}
			public TimeSpan				TimeOutToken		{get;set;}=new TimeSpan(0,0,2);
			public TimeSpan				TimeOutSendMail		{get;set;}=new TimeSpan(0,0,10);

			public SendMailOffice365GraphParameters(string clientId,string clientSecret,string tenant,string userId)
			{
				ClientId     = clientId;
				ClientSecret = clientSecret;
				Tenant       = tenant;
				UserId       = userId;
			}
		}

		/// <summary>
		/// Newtonsoft fills the public properties by matching the JSON field names.
		/// </summary>
		public class	RequestAccessTokenResponseOffice365Graph
		{
			private	int 						_expires_in;
			/// <summary>
			/// Newtonsoft does not serialise this internal field. It is set only as a side effect
			/// of setting expires_in.
			/// </summary>
			internal DateTime					expires_on;

			public	string 						access_token		{get;set;}
			public	string 						scope				{get;set;}

			public	int 						expires_in			{get => _expires_in;set
																{
																	_expires_in=value;
																	// For example, expires_in 3599 gives an expiry 3579
																	// seconds after parsing. A value of 20 or less
																	// yields an expiry already in the past, so that
																	// token is never served from the cache.
																	expires_on=DateTime.Now.AddSeconds(value-20); // 20 seconds security margin
																	}}
			public	string 						token_type			{get;set;}
		}

		/// <summary>
		/// Static, so one token per client id is shared by all Smtp instances in the process.
		/// </summary>
		private	static ConcurrentDictionary<string, RequestAccessTokenResponseOffice365Graph> lastRequestAccessTokenResponseOffice365Graph;

		/// <summary>
		/// Mirrors the JSON shape of the Graph sendMail request; lowercase property names serialise
		/// directly as the field names.
		/// </summary>
		public class	MessageRoot
		{
			public Message				message						{get;set;}

			public class Message
			{
				public string                      subject              {get;set;}
				public Body                        body                 {get;set;}
				public Recipient                   from                 {get;set;}
				public List<Recipient>             toRecipients         {get;set;}
				public List<Recipient>             ccRecipients         {get;set;}
				public List<Recipient>             bccRecipients        {get;set;}
				/// <summary>
				/// Defaults to normal, which prepareffice365Graph leaves unchanged when Priority is
				/// 3.
				/// </summary>
				public ImportanceEnum              importance           {get;set;} = ImportanceEnum.normal;
				public List<InternetMessageHeader> internetMessageHeaders {get;set;}
				public List<Attachment>            attachments          {get;set;}
				public bool                        isDeliveryReceiptRequested {get;set;}
				public bool                        isReadReceiptRequested     {get;set;}

				/// <summary>
				/// Serialised as the strings "normal", "low" or "high" rather than as numbers.
				/// </summary>
				[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
				public enum ImportanceEnum
				{
					normal,
					low,
					high
				}
			}

			public class Body
			{
				/// <summary>
				/// Written as "Text" or "Html" through the string enum converter.
				/// </summary>
				[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
				public contentTypeEnum	 contentType		{get;set;}
				public string            content              {get;set;}

				public enum contentTypeEnum
				{
					Text,
					Html
				}
			}

			public class Recipient
			{
				public EmailAddress                emailAddress         {get;set;}
			}

			public class EmailAddress
			{
				public string                      address              {get;set;}
				public string                      name                 {get;set;}
			}

			public class InternetMessageHeader
			{
				public string             name                         {get;set;}
				public string             value                        {get;set;}
			}

			public class Attachment
			{
				/// <summary>
				/// Marks each item as a file attachment carrying inline base64 bytes.
				/// </summary>
				[JsonProperty("@odata.type")]
				public string			odatatype			{get;set;}="#microsoft.graph.fileAttachment";
				public string				name				{get;set;}
				public string				contentType			{get;set;}
				public byte[]				contentBytes		{get;set;}
			}
		}

		/// <summary>
		/// Splits on semicolons and ignores blank entries, so an empty string returns true. It
		/// returns false at the first invalid entry, and a null argument throws.
		/// </summary>
		public static bool CheckEmails(string inputEmailsSeparatedWithSemicolons)
		{
			foreach (string email in inputEmailsSeparatedWithSemicolons.Split(';'))
				if (email.Trim() != "" && !CheckEmail(email.Trim()))
					return false;

			return true;
		}

		public static bool CheckEmail(string inputEmail)
		{
			//matcha: Name <address>
			if (inputEmail.IndexOf("<") > 1)
			{
				inputEmail = inputEmail.Substring(inputEmail.IndexOf("<") + 1, inputEmail.Length - inputEmail.IndexOf("<") - 1);
				inputEmail = inputEmail.Replace(">", "");
			}

			//matcha: Name [address]
			if (inputEmail.IndexOf("[") > 1)
			{
				inputEmail = inputEmail.Substring(inputEmail.IndexOf("[") + 1, inputEmail.Length - inputEmail.IndexOf("[") - 1);
				inputEmail = inputEmail.Replace("]", "");
			}

			string strRegex = @"^([a-zA-Z0-9&_\-\.\+]+)@((\[[0-9]{1,3}" +
									 @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))" +
									 @"([a-zA-Z]{2,13}|[0-9]{1,3})(\]?)$";

			System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(strRegex);

			if (re.IsMatch(inputEmail))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Instance wrapper with the same result as CheckEmail.
		/// </summary>
		public bool isEmail(string inputEmail) //legacy compatibility
		{
			return CheckEmail(inputEmail);
		}

		public (string nom, string email) SplitNameEmail(string inputEmail) // returns Name and Email
		{
			string name = null;

			if (inputEmail.IndexOf("<") > 1)
			{
				name = inputEmail.Substring(0, inputEmail.IndexOf("<")).Trim();
				inputEmail = inputEmail.Substring(inputEmail.IndexOf("<") + 1, inputEmail.Length - inputEmail.IndexOf("<") - 1).Replace(">", "");
			}

			//matcha: Name [address]
			if (inputEmail.IndexOf("[") > 1)
			{
				name = inputEmail.Substring(0, inputEmail.IndexOf("[")).Trim();
				inputEmail = inputEmail.Substring(inputEmail.IndexOf("[") + 1, inputEmail.Length - inputEmail.IndexOf("[") - 1).Replace("]", "");
			}

			// A leading quote and a final quote are each removed on their own, so a name quoted on
			// only one side loses just that quote.
			if (name?.StartsWith("\"") ?? false)
				name = name.Substring(1);
			if (name?.EndsWith("\"") ?? false)
				name = name.Substring(0, name.Length - 1);

			return (name, inputEmail);
		}
	}
}
