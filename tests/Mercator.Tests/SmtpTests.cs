/*
 * Sends mail with Smtp to a local aiosmtpd process that stores each message it receives in a
 * maildir. xUnit builds a new SmtpTests for each test, so each test gets its own server, port and
 * empty maildir, and Dispose stops that server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DravaNix;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Against Debian's aiosmtpd, started on 127.0.0.1 and storing what it receives in a maildir.
    /// </summary>
    public sealed class SmtpTests : IDisposable
    {
        private readonly Process server;
        private readonly string maildir = Path.Combine(ControllerTests.EmptyDataFolder(), "box");
        private readonly int port;

        public SmtpTests()
        {
            // The doubled braces leave a literal {0} in the argument string for LocalServer.Start,
            // and the port it uses comes back through port.
            server = LocalServer.Start("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{{0}} -c aiosmtpd.handlers.Mailbox \"{maildir}\"", out port);
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.Dispose();
        }

        /// <summary>
        /// A fresh Smtp on each call, with sender and subject set and no recipient.
        /// </summary>
        private Smtp mail() => new Smtp { MailServer = "127.0.0.1", ServerPort = port, SenderEmail = "shop@example.org", SenderName = "Shop", Subject = "Invoice 42" };

        [Fact]
        public void A_mail_with_an_attachment_reaches_the_server()
        {
            string attachment = Path.Combine(ControllerTests.EmptyDataFolder(), "invoice.pdf");
            File.WriteAllBytes(attachment, new byte[] { 0x25, 0x50, 0x44, 0x46 });
            Smtp smtp = mail();
            // Two addresses in one comma-separated string.
            smtp.Recipient = "anne@example.org,bob@example.org";
            smtp.Message = "<html><p>Hello <b>Anne</b></p></html>";
            smtp.Filenames = attachment;
            // Attachments come both from files named in Filenames and from in-memory bytes keyed
            // by file name.
            smtp.BytesAttachments = new Dictionary<string, byte[]> { { "note.txt", new byte[] { 0x41 } } };
            Assert.True(smtp.SendMail(), smtp.Error);

            // Single fails unless exactly one message landed in the maildir's new folder.
            string received = File.ReadAllText(Directory.GetFiles(Path.Combine(maildir, "new")).Single());
            Assert.Contains("Subject: Invoice 42", received);
            Assert.Contains("bob@example.org", received);
            Assert.Contains("name=invoice.pdf", received);
            Assert.Contains("application/pdf", received);
            Assert.Contains("JVBERg==", received);
            Assert.Contains("name=note.txt", received);
            // a mail reader finds the html view beside the attachments
            var reader = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-c \"import email,email.policy,sys; print([p.get_content() for p in email.message_from_file(open(sys.argv[1]), policy=email.policy.default).walk() if p.get_content_type() == 'text/html'][0])\" \"" + Directory.GetFiles(Path.Combine(maildir, "new")).Single() + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            Assert.Equal("<html><p>Hello <b>Anne</b></p></html>", reader.StandardOutput.ReadToEnd().Trim());
        }

        [Fact]
        public void A_mail_without_recipient_or_with_a_bad_one_is_refused_with_its_reason()
        {
            Smtp smtp = mail();
            // Both refusals happen before sending, with an error naming the invalid address, and
            // the maildir's new folder stays absent or empty.
            Assert.False(smtp.SendMail());
            Assert.Equal("Recipient is empty !", smtp.Error);
            smtp.Recipient = "anne@example.org,not-an-address";
            Assert.False(smtp.SendMail());
            Assert.Equal("Recipient \"not-an-address\" is invalid !", smtp.Error);
            Assert.False(Directory.Exists(Path.Combine(maildir, "new")) && Directory.GetFiles(Path.Combine(maildir, "new")).Any());
        }
    }
}
