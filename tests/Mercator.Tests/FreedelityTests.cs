/*
 * Drives the Freedelity client against a local stub server. One FreedelityFixture per test class
 * starts that server once, with an accepted key paired with group G1 and a rewards file. Every
 * test builds its clients through Client(), which points the client's private base addresses at
 * that server. Because xUnit shares the fixture across the class, customers, points and vouchers
 * persist from test to test, so a check such as a single search hit must not also match a name
 * that another test registers. The tests cover registration and search, error codes for unknown
 * ids and refused keys, and a sale carried through points, a reward and voucher use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using QualaLor;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Against stubs/Freedelity on 127.0.0.1. The client's service addresses are fixed fields;
    /// the tests point them at the stand-in.
    /// </summary>
    public sealed class FreedelityFixture : IDisposable
    {
        /// <summary>
        /// Handed to the stub paired with G1. Client() defaults to this pair, and the tests change
        /// one half of it to get Unauthorized or Forbidden.
        /// </summary>
        internal const string Key = "K-123";
        private readonly Process server;
        /// <summary>
        /// Set once the stub is listening, through the out parameter of LocalServer.Start; Client()
        /// builds every base address from it.
        /// </summary>
        internal readonly int Port;

        public FreedelityFixture()
        {
            string rewards = Path.Combine(ControllerTests.EmptyDataFolder(), "rewards.txt");
            // Two rewards in the stub's semicolon format; the sale test expects only the 100-point
            // one to be offered for its 125 points, the other needing 500.
            File.WriteAllLines(rewards, new[] { "7;FR;Bon 10 EUR;100;10.00;R7", "8;FR;Bon 50 EUR;500;50.00;R8" });
            // The doubled braces survive interpolation as a literal {0} placeholder handed to
            // LocalServer.Start, which reports the port through Port; the DLL and rewards paths
            // are quoted in case they contain spaces.
            server = LocalServer.Start("dotnet", $"\"{LocalServer.StubDll("Freedelity")}\" {{0}} {Key}:G1 \"{rewards}\"", out Port);
        }

        internal Freedelity Client(string key = Key, string group = "G1")
        {
            var client = new Freedelity(key, group, "S1");
            // The base URLs are private instance fields, so they are overwritten by reflection
            // after construction; if either field is renamed, GetField returns null and SetValue
            // then throws, failing every test at setup.
            foreach (var field in new[] { ("_urlBaseFreedelity", "fidel"), ("_urlBaseVoucher", "vouchers") })
                typeof(Freedelity).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, $"http://127.0.0.1:{Port}/api/{field.Item2}/");
            return client;
        }

        /// <summary>
        /// Runs once after all tests of the class, since xUnit shares one fixture across them; the
        /// stub's data lives until then.
        /// </summary>
        public void Dispose() => server.Kill();
    }

    public class FreedelityTests : IClassFixture<FreedelityFixture>
    {
        private readonly FreedelityFixture service;
        public FreedelityTests(FreedelityFixture service) { this.service = service; }

        /// <summary>
        /// Registers a customer with fixed contact data and an email derived from the lower-cased
        /// name; the returned record carries the server-assigned Id.
        /// </summary>
        retFreedelityCustomer Register(Freedelity client, string name) =>
            client.CreateOrUpdateCustomerWithoutEid(new retFreedelityCustomer { Name = name, FirstName = "An", Email = name.ToLower() + "@example.org", Postal = "9000", City = "Gent", BirthDate = new DateTime(1980, 5, 15) });

        [Fact]
        public void Register_confirm_update_and_look_up_a_customer()
        {
            Freedelity client = service.Client();
            retFreedelityCustomer created = Register(client, "Peeters");
            // A fresh registration gets a positive id and IsNew; the email given and the missing
            // phone show in HasEmail and HasPhone.
            Assert.True(created.Id > 0);
            Assert.True(created.IsNew);
            Assert.True(created.HasEmail);
            Assert.False(created.HasPhone);
            // Set before confirming, so the later search can check that AllowEmail was stored.
            created.AllowEmail = true;
            Assert.True(client.ConfirmCustomer(created, Freedelity.langue.NL, true), client.lastError);
            Assert.True(client.UpdatVatNumber((int)created.Id, "BE0123456789"), client.lastError);
            // Stores CLI-42 as a custom field, which ShearchCustomerWithCustomField finds further
            // down.
            Assert.True(client.UpdateCustomFieldCustomer((int)created.Id, "CLI-42", null, null), client.lastError);

            // Partial search: "peet" must hit exactly the customer just created, so no other test
            // may register a matching customer in the shared stub.
            List<retFreedelityCustomer> found = client.ShearchCustomers("peet");
            retFreedelityCustomer customer = Assert.Single(found);
            Assert.Equal(created.Id, customer.Id);
            Assert.Equal("9000", customer.Postal);
            Assert.Equal(Freedelity.langue.NL, customer.Lang);
            Assert.True(customer.AllowEmail);
            Assert.True(customer.AllowMailing);
            // The language, the consents and the birth date all round-trip through the server.
            Assert.Equal(new DateTime(1980, 5, 15), customer.BirthDate);
            Assert.Equal("BE0123456789", Assert.Single(client.ShearchCustomerWithCustomField("CLI-42")).Vat);
            // Looks the customer up by the card number the search returned.
            Assert.Equal("Peeters", client.ShearchCustomerWithEidBarcode(customer.CardNumber).Name);
            // the key is G1's: another group is refused
            Freedelity other = service.Client(group: "G2");
            // Failures return null rather than throwing, and errorCode keeps the HTTP status.
            Assert.Null(other.ShearchCustomers("peet"));
            Assert.Equal(HttpStatusCode.Forbidden, other.errorCode);
            // the form body carries its values escaped
            retFreedelityCustomer smet = Register(client, "Smet & Zonen = 100% + co");
            // Reading the customer back by id shows that &, =, % and + survived the form encoding
            // without splitting or altering the name.
            Assert.Equal("Smet & Zonen = 100% + co", client.ShearchCustomerWithFreedelityId(smet.Id).Name);
        }

        [Fact]
        public void An_unknown_customer_and_a_wrong_key_come_back_as_errors()
        {
            Freedelity client = service.Client();
            // An id the stub never assigned: the lookup returns null, while errorCode and
            // lastError hold the server's status and message.
            Assert.Null(client.ShearchCustomerWithFreedelityId(999999));
            Assert.Equal(HttpStatusCode.NotFound, client.errorCode);
            Assert.Equal("customer not found", client.lastError);
            // A point update on the same unknown id reports failure by returning false.
            Assert.False(client.UpdatePointFreedelity(999999, 5));

            Freedelity intruder = service.Client("wrong");
            // Even an empty search is refused when the key itself is wrong, giving Unauthorized
            // instead of the Forbidden seen for a wrong group.
            Assert.Null(intruder.ShearchCustomers(""));
            Assert.Equal(HttpStatusCode.Unauthorized, intruder.errorCode);
        }

        [Fact]
        public void A_sale_earns_points_that_buy_a_reward_voucher()
        {
            Freedelity client = service.Client();
            long id = Register(client, "Janssens").Id;
            // SendDoc reads the customer's id and points from a row with these column names, and
            // the same row is refreshed in place later.
            var customers = new DataTable();
            customers.Columns.Add("C_ID_FREED", typeof(long));
            customers.Columns.Add("C_POINTS", typeof(int));
            DataRow cli = customers.Rows.Add(id, 0);
            // Header row with the column names SendDoc reads and a total of 125.40.
            var pieds = new DataTable();
            foreach (string column in new[] { "ID", "JOURNAL", "PIECE", "REFERENCE", "TIROIR" }) pieds.Columns.Add(column, typeof(string));
            pieds.Columns.Add("TOT_TTC_DV", typeof(double));
            DataRow pied = pieds.Rows.Add("1", "VT", "235", "ticket 235", "2", 125.40);
            // One line of 2 × 62.70 = 125.40, matching the header total; the & in the designation
            // exercises escaping again.
            var lignes = new DataTable();
            foreach (string column in new[] { "DESIGNATIO", "ID_ARTICLE", "RAYON", "ID_RAYON" }) lignes.Columns.Add(column, typeof(string));
            lignes.Columns.Add("PU", typeof(double));
            lignes.Columns.Add("Q", typeof(double));
            lignes.Rows.Add("Chair & table", "A1", "Furniture", "R1", 62.70, 2.0);

            // Returns the document id and the points earned; 125.40 gives 125 here.
            long[] sale = client.SendDoc(cli, pied, lignes, 125.40);
            Assert.True(sale[0] > 0);
            Assert.Equal(125, sale[1]);
            // A second document reusing the same rows is deleted at once; the refreshed C_POINTS
            // still reads 125, so only the first sale's points remain.
            long[] second = client.SendDoc(cli, pied, lignes, 10);
            Assert.True(client.DeleteDoc(second[0]), client.lastError);
            // Copies the server's point balance back into the cli row.
            Assert.True(client.UpdateCustomerPointWithFreedId(cli, "C"), client.lastError);
            Assert.Equal(125, cli["C_POINTS"]);

            // With 125 points, only the 100-point reward is offered.
            retFreedelityReward reward = Assert.Single(client.GetRewards(id)); // 500 points not reached
            Assert.Equal(10.0, reward.Valeur);
            // Turning the reward into a voucher spends its points: 125 − 100 = 25, as checked
            // below.
            retFreedelityVoucher voucher = client.GetVoucher(reward, id);
            Assert.Equal(10.0, voucher.Balance);
            Assert.True(client.ApplyVoucher(id, voucher.Id), client.lastError);
            Assert.Equal(25, client.ShearchCustomerWithFreedelityId(id).Points);
            // With 25 points no reward is within reach. GetRewards returns null while lastError
            // stays empty, so an empty result is not reported as an error.
            Assert.Null(client.GetRewards(id));
            Assert.Equal("", client.lastError);

            // Partial use of the 10.00 balance: 10 − 4 = 6. Asking 7 of the remaining 6 is
            // refused, and spending the last 6 leaves the voucher at zero and invalid.
            Assert.True(client.UseVoucher(voucher.Id, 4), client.lastError);
            Assert.Equal(6.0, client.GetVoucherByBareCode(voucher.Barcode).Balance);
            Assert.False(client.UseVoucher(voucher.Id, 7));
            Assert.True(client.UseVoucher(voucher.Id, 6), client.lastError);
            Assert.False(client.GetVoucherById(voucher.Id).Isvalid);
            // The used-up voucher no longer appears among the customer's vouchers, and after
            // deletion a lookup by id returns null.
            Assert.Empty(client.GetVoucherByIdFreedelity(id));
            Assert.True(client.DeleteVoucher(voucher.Id), client.lastError);
            Assert.Null(client.GetVoucherById(voucher.Id));
        }
    }
}
