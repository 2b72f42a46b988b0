/*
 * Reads Belgian eID data through the eId class and the Freedelity client from a virtual card. The
 * card is served by a Python script on the vpcd port, and PcscdFixture makes sure pcscd runs. Tlv
 * builds the identity and address files as tag-length-value records, and Photo draws a JPEG.
 * InsertCard writes the three files and starts the script. Each test that inserts a card removes
 * it in finally through Remove, so the next test starts with an empty reader. The static identity,
 * address and chip arrays also give the expected values in the assertions.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GalviLix;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// pcscd with the virtual reader vpcd (port 35963 in /etc/reader.conf.d/vpcd); started here
    /// when the machine doesn't run it, and stopped after.
    /// </summary>
    public sealed class PcscdFixture : IDisposable
    {
        /// <summary>
        /// Null when pcscd was already running before the fixture, so Dispose only stops a process
        /// this fixture started.
        /// </summary>
        private readonly Process pcscd;

        public PcscdFixture()
        {
            // pcscd is started only when no process of that name exists; --foreground keeps it a
            // child process that can be killed.
            if (Process.GetProcessesByName("pcscd").Length == 0)
                pcscd = Process.Start(new ProcessStartInfo("pcscd", "--foreground") { UseShellExecute = false });
            // the reader is there once vpcd listens for its card
            for (int i = 0; i < 50 && !System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == 35963); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            // HasExited is checked first, so Kill is not called on a process that has already
            // ended.
            if (pcscd != null && !pcscd.HasExited) pcscd.Kill();
        }
    }

    public class EidTests : IClassFixture<PcscdFixture>, IClassFixture<FreedelityFixture>
    {
        private readonly FreedelityFixture freedelity;
        public EidTests(FreedelityFixture freedelity) { this.freedelity = freedelity; }

        /// <summary>
        /// Each pair gives one record: a tag byte, a one-byte length and the value, so a value must
        /// stay under 256 bytes; for example (5, "Gent") gives 05 04 followed by the four UTF-8
        /// bytes of Gent.
        /// </summary>
        static byte[] Tlv(params object[] tagsAndValues)
        {
            var file = new MemoryStream();
            for (int i = 0; i < tagsAndValues.Length; i += 2)
            {
                // A byte[] value is written as it is; any other value must be a string and is
                // written as UTF-8.
                byte[] value = tagsAndValues[i + 1] as byte[] ?? Encoding.UTF8.GetBytes((string)tagsAndValues[i + 1]);
                // The tag arrives as a boxed int, so it is unboxed to int before narrowing to
                // byte; casting the object straight to byte would throw InvalidCastException.
                file.WriteByte((byte)(int)tagsAndValues[i]);
                file.WriteByte((byte)value.Length);
                file.Write(value, 0, value.Length);
            }
            return file.ToArray();
        }

        /// <summary>Inserts a card holding the three files into the virtual reader.</summary>
        static Process InsertCard(byte[] identity, byte[] address, byte[] photo)
        {
            // The three files go into a new scratch folder under the names passed to the script,
            // in identity, address and photo order.
            string folder = ControllerTests.EmptyDataFolder();
            string[] files = new[] { "4031", "4033", "4035" }.Select(f => Path.Combine(folder, f)).ToArray();
            File.WriteAllBytes(files[0], identity);
            File.WriteAllBytes(files[1], address);
            File.WriteAllBytes(files[2], photo);
            string script = Path.Combine(LocalServer.Root(), "tests", "Mercator.Tests", "data", "eid_card.py");
            Process card = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{script}\" 35963 {string.Join(" ", files)}") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // ReadLine blocks until the script prints its first line, so reading starts only once
            // the card is served.
            Assert.Equal("card ready", card.StandardOutput.ReadLine());
            return card;
        }

        static readonly byte[] chip = Enumerable.Range(0xF0, 16).Select(i => (byte)i).ToArray(); // its base64 holds "+" and "/"
        /// <summary>
        /// The asserts tie these records to properties: "Jan Pieter" is split into two first names,
        /// "15 MEI 1980" becomes 15 May 1980, and "01.02.2030" becomes 1 February 2030.
        /// </summary>
        static readonly byte[] identity = Tlv(1, "592123456789", 2, chip, 3, "01.02.2020", 4, "01.02.2030", 5, "Gent", 6, "80051512345",
            7, "Peeters", 8, "Jan Pieter", 9, "K", 10, "Belg", 11, "Brugge", 12, "15 MEI 1980", 13, "M");
        static readonly byte[] address = Tlv(1, "Kerkstraat 12", 2, "9000", 3, "Gent");

        static byte[] Photo()
        {
            // A 40 by 50 bitmap with an ellipse, saved as JPEG; the bytes are compared whole after
            // reading them back from the card.
            using (var image = new Bitmap(40, 50))
            using (var ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(image)) g.DrawEllipse(Pens.Navy, 5, 5, 30, 40);
                image.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        static void Remove(Process card)
        {
            // The script is killed and awaited before the pause, so the process has fully exited
            // when pcscd is left to notice.
            card.Kill();
            card.WaitForExit();
            Thread.Sleep(1000); // pcscd sees the card leave
        }

        [Fact]
        public void Native_reader_reads_identity_address_and_photo_from_the_card()
        {
            byte[] photo = Photo();
            Assert.True(photo.Length > 256); // read in several pieces

            Process card = InsertCard(identity, address, photo);
            try
            {
                using (var eid = new eId("NATIVE"))
                {
                    Assert.True(eid.IsCardInserted);
                    Assert.Equal("Peeters", eid.Name);
                    Assert.Equal("Jan", eid.FirstName1);
                    Assert.Equal("Pieter", eid.FirstName2);
                    Assert.Equal("592123456789", eid.CardNumber);
                    // The sixteen chip bytes 0xF0 to 0xFF come back as upper-case hex with no
                    // separators.
                    Assert.Equal("F0F1F2F3F4F5F6F7F8F9FAFBFCFDFEFF", eid.ChipNumber);
                    Assert.Equal(new DateTime(1980, 5, 15), eid.BirthDate);
                    Assert.Equal(new DateTime(2030, 2, 1), eid.EndValidityDate);
                    Assert.Equal("M", eid.Gender);
                    Assert.Equal("9000", eid.ZIPCode);
                    Assert.Equal(photo, eid.Picture);
                    Assert.Equal(identity, eid.DataFile);
                    Assert.Equal(address, eid.AddressFile);
#pragma warning disable CS0618
                    // ReadEidLegacy is marked obsolete, so its warning is silenced just around the
                    // call; its result is split on CRLF with empty lines dropped.
                    string[] lines = eid.ReadEidLegacy().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
#pragma warning restore CS0618
                    Assert.Contains("<NationalNumber>80051512345</NationalNumber>", lines);
                    // The begin date "01.02.2020" comes out as 20200201, year first.
                    Assert.Contains("<BeginValidityDate>20200201</BeginValidityDate>", lines);
                    Assert.Contains("<Street>Kerkstraat 12</Street>", lines);
                    Assert.Contains("<Municipality>Gent</Municipality>", lines);
                    // Eighteen non-empty lines in all.
                    Assert.Equal(18, lines.Length);
                }
            }
            finally
            {
                Remove(card);
            }
        }

        [Fact]
        public void Freedelity_registers_the_customer_of_the_inserted_card_once()
        {
            Process card = InsertCard(identity, address, Photo());
            try
            {
                QualaLor.Freedelity client = freedelity.Client();
                // The first call reads the inserted card and creates the customer, so IsNew is
                // true.
                QualaLor.retFreedelityCustomer customer = client.CreateOrUpdateCustomerWithEid();
                Assert.NotNull(customer);
                Assert.True(customer.IsNew);
                Assert.Equal("Peeters", customer.Name);
                Assert.Equal("Jan", customer.FirstName);
                // A second call for the same card finds the existing customer instead of creating
                // another.
                Assert.False(client.CreateOrUpdateCustomerWithEid().IsNew);
                // Looking the customer up by the returned Id gives the street from the card's
                // address file.
                Assert.Equal("Kerkstraat 12", client.ShearchCustomerWithFreedelityId(customer.Id).Street);
            }
            finally
            {
                Remove(card);
            }
        }

        [Fact]
        public void Middleware_reader_without_the_middleware_reports_its_init_error()
        {
            // IsWeb is static and is set here so that the init error can be read from
            // Api.LastError; it is set back in finally.
            MercatorApi.Api.IsWeb = true;
            try
            {
                // This names a reader and not NATIVE; the test expects a failed init, no card, and
                // an error starting "SmartCard reader init : ".
                using (var eid = new eId("ACS CCID USB Reader 0"))
                    Assert.False(eid.IsCardInserted);
                Assert.StartsWith("SmartCard reader init : ", MercatorApi.Api.LastError);
            }
            finally
            {
                MercatorApi.Api.IsWeb = false;
            }
        }

        [Fact]
        public void Native_reader_without_a_card_reports_none()
        {
            // Without a card no data is read: DataFile stays null and ReadEidLegacy returns an
            // empty string rather than null.
            using (var eid = new eId("NATIVE", true))
            {
                Assert.False(eid.IsCardInserted);
                Assert.Null(eid.DataFile);
#pragma warning disable CS0618
                Assert.Equal("", eid.ReadEidLegacy());
#pragma warning restore CS0618
            }
        }
    }
}
