/*
 * Integration tests that run the controller and Api against the SQL Server of SqlServerFixture, in
 * the "database" collection so that xUnit runs them one after another on the shared database. Most
 * tests first seed or clear tables through exec. They then either call Api directly or start a UI
 * session on the fixture's data folder and check what comes back. The checks cover typed
 * parameters, error events, field checks, stock lookups, logos, files kept in table FILES, and how
 * the connection file stores passwords. Static state such as Api.IsWeb, event handlers and
 * CryptorEngine.SecurityKey is shared between tests, so each test sets it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxreLia;
using JalreDex;
using MercatorApi;
using MercatorController;
using PelnoVik;
using Xunit;

namespace Mercator.Tests
{
    [Collection("database")]
    public class DatabaseTests
    {
        /// <summary>
        /// One fixture instance is given to every test class in the collection; it supplies the
        /// connection string, the port and data folders pointing at the server.
        /// </summary>
        private readonly SqlServerFixture server;

        public DatabaseTests(SqlServerFixture server)
        {
            this.server = server;
            // xUnit builds a new instance for each test, so this resets the static IsWeb that
            // TestFieldsInTable leaves set to true.
            Api.IsWeb = false;
        }

        /// <summary>
        /// Fails the test on a false result and shows Api.LastError as the failure message.
        /// </summary>
        private void exec(string sql, params MercatorSqlParam[] sqlParams) => Assert.True(Api.SqlExec(server.ConnectionString, sql, sqlParams), Api.LastError);

        [Fact]
        public void Start_opens_the_database_reads_rate_user_and_holidays_and_starts_no_unlicensed_terminal()
        {
            // The tables are emptied first because the database is shared, so the rate, user and
            // holiday read at start-up come only from the rows inserted here.
            exec("delete from devises; delete from USERS; delete from HOLIDAYS");
            // Start reads 40.3399 into EuroConversion and the 2 into DecEuro.
            exec("insert into devises (nom, cours, dec) values ('EUR', 40.3399, 2)");
            // The user id is sent typed as Char; passing "U1" to Start makes that row CurrentUser,
            // whose cashierid is read back trimmed.
            exec("insert into USERS (id, nom, cashierid) values (@id, 'Anne', 'C1')", new MercatorSqlParam("@id", "U1", SqlDbType.Char));
            // 24 December 2026 is a Thursday, so it is refused below only because of this row,
            // while Wednesday the 23rd stays a working day.
            exec("insert into HOLIDAYS (date) values (@d)", new MercatorSqlParam("@d", new DateTime(2026, 12, 24)));
            using (var mainForm = MercatorUi.Program.Start(server.DataFolder(), ApiLangues.F, "U1", ""))
            {
                Assert.Equal(40.3399, MercatorController.Globals.EuroConversion);
                Assert.Equal(2, MercatorController.Globals.DecEuro);
                Assert.Equal("C1", mainForm.CurrentUser["cashierid"].ToString().Trim());
                Assert.Equal(15, mainForm.SqlServerMajorVersion);
                Assert.Equal("MERCDB", MercatorController.Globals.DatabaseName);
                Assert.False(General.IsWorkingDay(new DateTime(2026, 12, 24)));
                Assert.True(General.IsWorkingDay(new DateTime(2026, 12, 23)));
                // without a licence (and the gift card without its OPTIONS) no payment terminal
                // starts after the login
                Assert.Empty(mainForm.PayTerms);
                Assert.Empty(mainForm.ToolsMenu.DropDownItems);
                // InitAllPayTerm returns one entry per known terminal type, and each is expected
                // to be null because nothing is licensed.
                var initialised = ZenmeRio.PayTerm.InitAllPayTerm();
                Assert.Equal(ZenmeRio.PayTerm.AllPayTermsType.Count, initialised.Count);
                Assert.All(initialised, Assert.Null);
            }
        }

        [Fact]
        public void SqlExec_and_Zselect_carry_typed_parameters_both_ways()
        {
            // One column per SQL type, so each parameter below is checked both on the way in and
            // on the way out.
            exec("create table if not exists TYPED (i int, s smallint, b bit, f float, m decimal, d datetime, t varchar(20), y varbinary, g uniqueidentifier)");
            exec("delete from TYPED");
            Guid guid = Guid.NewGuid();
            // Most parameters take their SQL type from the .NET value; smallint and varchar are
            // given explicitly, and "Zoé" checks a non-ASCII character through varchar.
            exec("insert into TYPED values (@i, @s, @b, @f, @m, @d, @t, @y, @g)",
                new MercatorSqlParam("@i", 42), new MercatorSqlParam("@s", (short)7, SqlDbType.SmallInt), new MercatorSqlParam("@b", true),
                new MercatorSqlParam("@f", 1.5), new MercatorSqlParam("@m", 12.34m), new MercatorSqlParam("@d", new DateTime(2026, 12, 18, 10, 20, 30)),
                new MercatorSqlParam("@t", "Zoé", SqlDbType.VarChar), new MercatorSqlParam("@y", new byte[] { 1, 2, 3 }), new MercatorSqlParam("@g", guid));
            // The select is filtered by two parameters, so it also shows that the parameters reach
            // the where clause.
            DataSet ds = Api.Zselect(server.ConnectionString, "select * from TYPED (NOLOCK) where i=@i and t=@t", new MercatorSqlParam("@i", 42), new MercatorSqlParam("@t", "Zoé"));
            DataRow row = ds.Tables[0].Rows[0];
            Assert.Equal(42, row["i"]);
            // row["s"] is a boxed value, so Assert.Equal compares with Equals; a plain 7 would be
            // a boxed int and would not equal the stored short.
            Assert.Equal((short)7, row["s"]);
            Assert.Equal(true, row["b"]);
            Assert.Equal(1.5, row["f"]);
            Assert.Equal(12.34m, row["m"]);
            Assert.Equal(new DateTime(2026, 12, 18, 10, 20, 30), row["d"]);
            Assert.Equal("Zoé", row["t"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, row["y"]);
            Assert.Equal(guid, row["g"]);
            // ZselectDirect returns a single scalar whose type is not fixed, so Convert.ToInt32 is
            // used; the count is 1 because the table was emptied before the insert.
            Assert.Equal(1, Convert.ToInt32(Api.ZselectDirect(server.ConnectionString, "select top 1 count(*) from TYPED")));
        }

        [Fact]
        public async System.Threading.Tasks.Task SqlExecAsync_runs_on_its_own_connection_to_the_data_folder()
        {
            string folder = server.DataFolder();
            // SqlExecAsync is given the data folder, not a connection string, and opens its own
            // connection from it; an update that matches no row still succeeds with 0 affected
            // records.
            RetSqlExecAsync ret = await Api.SqlExecAsync(folder, new SqlCommand("update STOCK set lib = @lib where s_id = 'nothing'"), new MercatorSqlParam("@lib", "x"));
            Assert.True(ret.Result, ret.Error);
            Assert.Equal(0, ret.AffectedRecords);
            // A failing statement does not throw: Result is false, and the server's SqlException,
            // with its error number, is kept in ret.Exception.
            ret = await Api.SqlExecAsync(folder, new SqlCommand("delete from NOSUCHTABLE"));
            Assert.False(ret.Result);
            Assert.Equal(208, ret.Exception.Number);
        }

        [Fact]
        public void Zstoperror_raises_its_event_with_the_sql_error()
        {
            ZstoperrorEventArgs seen = null;
            // Keeps the arguments of the latest event and marks it handled.
            EventHandler<ZstoperrorEventArgs> handler = (s, e) => { seen = e; e.Handled = true; };
            Api.OnZstoperror += handler;
            try
            {
                // Both statements fail and raise the event; seen keeps only the last one, so the
                // checks after the block refer to the update.
                Assert.Null(Api.Zselect(server.ConnectionString, "select * from NOSUCHTABLE"));
                Assert.False(Api.SqlExec(server.ConnectionString, "update devises set nosuchcolumn = 1"));
            }
            finally
            {
                // OnZstoperror is a static event, so the handler is removed even when an assertion
                // fails, and other tests are not affected by it.
                Api.OnZstoperror -= handler;
            }
            Assert.Equal(207, seen.Exception.Number);
            Assert.Equal("update devises set nosuchcolumn = 1", seen.Command.CommandText);
        }

        [Fact]
        public void TestFieldsInTable_reports_missing_fields()
        {
            using (MercatorUi.Program.Start(server.DataFolder(), ApiLangues.E, "", ""))
            {
                // Both fields exist, so the check passes.
                Assert.True(General.TestFieldsInTable(new List<FieldInTable> { new FieldInTable("devises", "cours", "N"), new FieldInTable("STOCK", "s_id", "C") }));
                // Switched before the failing check; the test then expects the report in
                // Api.LastError, which lists only the missing field as "table.field : type".
                Api.IsWeb = true;
                Assert.False(General.TestFieldsInTable(new List<FieldInTable> { new FieldInTable("devises", "cours", "N"), new FieldInTable("devises", "taux", "N") }));
                Assert.Contains("devises.taux : N", Api.LastError);
                Assert.DoesNotContain("cours", Api.LastError);
            }
        }

        [Fact]
        public void STOCK_Collection_finds_a_code_in_the_database_and_remembers_a_missing_one()
        {
            // The table is emptied so that only A1 exists when the collection is built and B2 is
            // absent at its first lookup.
            exec("delete from STOCK");
            exec("insert into STOCK (s_id, lib) values ('A1', 'Apple')");
            using (MercatorUi.Program.Start(server.DataFolder(), ApiLangues.F, "", ""))
            {
                // "top 0" gives an empty table with the STOCK columns; the collection adds rows to
                // it as codes are found.
                DataTable table = Api.Zselect(server.ConnectionString, "select top 0 * from STOCK").Tables[0];
                var stock = new STOCK_Collection(table);
                // "a1  " still finds A1, so the lookup ignores case and trailing spaces; the row
                // fetched is added to the table, which now has one row.
                Assert.Equal("A1", stock["a1  "].S_ID);
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("", stock["B2"].S_ID);
                exec("insert into STOCK (s_id, lib) values ('B2', 'Banana')");
                // B2 now exists in the database but still comes back empty: a code once missing is
                // remembered and not read again.
                Assert.Equal("", stock["B2"].S_ID);
            }
        }

        [Fact]
        public void SmartDictionary_takes_the_logo_from_PARAMSMEMO_or_the_error_image()
        {
            exec("delete from PARAMSMEMO");
            // Only the first identification has a logo row, stored as a base64 string.
            exec("insert into PARAMSMEMO (type, valeur) values ('IDT1LOGO', 'bG9nbw==')");
            using (MercatorUi.Program.Start(server.DataFolder(), ApiLangues.F, "", ""))
            {
                Assert.Equal("bG9nbw==", new SmartDictionary<string, string>("ParamIdentif")["IDT_LOGO"]);
                // ParamIdentif2 has no logo row here, so the value is the error image; its first
                // four bytes are the PNG file signature.
                byte[] png = Convert.FromBase64String(new SmartDictionary<string, string>("ParamIdentif2")["IDT_LOGO"]);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
                // A key the dictionary lacks throws KeyNotFoundException instead of returning a
                // default.
                Assert.Throws<KeyNotFoundException>(() => new SmartDictionary<string, string>("Params")["NOKEY"]);
            }
        }

        [Fact]
        public void A_file_copied_to_a_sql_path_is_kept_in_table_FILES()
        {
            string local = Path.Combine(ControllerTests.EmptyDataFolder(), "note.txt");
            File.WriteAllText(local, "kept in the database");
            using (MercatorUi.Program.Start(server.DataFolder(), ApiLangues.F, "", ""))
            {
                // The copy is done twice; the count below shows that the second one replaces the
                // first instead of adding a row.
                Api.FileCopy(local, @"sql:\docs\note.txt");
                Api.FileCopy(local, @"sql:\docs\note.txt");
                Assert.Equal("kept in the database", Api.FileToStr(@"sql:\docs\note.txt"));
                // The row is found with the folder part in filepath and an empty filename; exactly
                // one is expected.
                Assert.Equal(1, Convert.ToInt32(Api.ZselectDirect(server.ConnectionString, "select count(*) from FILES where filepath=@p and filename=''", new MercatorSqlParam("@p", @"sql:\docs\"))));
                string back = Path.Combine(ControllerTests.EmptyDataFolder(), "back.txt");
                // Copies back out of the database to disk and returns true; a path missing from
                // FILES returns false.
                Assert.True(Api.FileCopyOrReplace(@"sql:\docs\note.txt", back));
                Assert.Equal("kept in the database", File.ReadAllText(back));
                Assert.False(Api.FileCopyOrReplace(@"sql:\docs\none.txt", back));
            }
        }

        [Fact]
        public void A_plain_password_is_written_back_encrypted()
        {
            // The connection file is written with a plain Password line; opening the connection
            // replaces it.
            string folder = server.DataFolder($"ConnectionString=Server=127.0.0.1,{server.Port};Database=MERCDB;Uid=MERCDB", "Password=secret");
            var ini = new MercatorSqlConnectionIni(new IniFile(Path.Combine(folder, "mercator.connection")));
            using (var connection = new MercatorSqlConnection(ini))
                Assert.NotNull(connection.Connection);
            IniFile written = new IniFile(Path.Combine(folder, "mercator.connection"));
            // After opening, the plain value is masked with x characters and the real password is
            // stored encrypted under EncryptedPassword.
            Assert.Equal("xxxxxxxx", written.IniReadValue("Mercator", "Password"));
            // SecurityKey is static, so it is set only to decrypt the stored value and then set
            // back, so later tests are not affected.
            CryptorEngine.SecurityKey = "MercatorConnectionKey24!";
            Assert.Equal("secret", CryptorEngine.Decrypt(written.IniReadValue("Mercator", "EncryptedPassword"), false));
            CryptorEngine.SecurityKey = "";
        }

        [Fact]
        public void A_refused_login_asks_the_password_and_keeps_it_encrypted()
        {
            exec("create table if not exists logins (name varchar(40), password varchar(40))");
            exec("delete from logins where name = 'PAYDB'");
            exec("insert into logins values ('PAYDB', 'right-one')");
            // The EncryptedPassword entry is empty, so the first login for PAYDB is refused and
            // the password dialog is needed.
            string folder = server.DataFolder($"ConnectionString=Server=127.0.0.1,{server.Port};Database=PAYDB;Uid=PAYDB", "EncryptedPassword=");
            bool asked = false;
            // The handler runs before the password is asked for; it starts a WinForms timer whose
            // ticks are processed by the modal dialog's message loop.
            EventHandler before = (s, e) =>
            {
                asked = true;
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s2, e2) =>
                {
                    var dialog = Application.OpenForms.OfType<ZalvoVex.SqlDialogs.AskSqlPassword>().FirstOrDefault();
                    // The dialog may not be open yet at the first tick; the timer keeps polling
                    // every 200 ms until it is.
                    if (dialog == null) return;
                    // Stopped first, so the dialog is filled and closed once.
                    timer.Stop();
                    dialog.textBoxPassword.Text = "right-one";
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
            };
            // BeforeRepairOrAskPassword is static, so the handler is removed in finally.
            MercatorSqlConnection.BeforeRepairOrAskPassword += before;
            try
            {
                using (var connection = new MercatorSqlConnection(folder, false))
                {
                    Assert.True(asked);
                    Assert.NotNull(connection.Connection);
                }
            }
            finally
            {
                MercatorSqlConnection.BeforeRepairOrAskPassword -= before;
            }
            CryptorEngine.SecurityKey = "MercatorConnectionKey24!";
            // The password typed in the dialog is expected in the connection file, encrypted with
            // the connection key.
            Assert.Equal("right-one", CryptorEngine.Decrypt(new IniFile(Path.Combine(folder, "mercator.connection")).IniReadValue("Mercator", "EncryptedPassword"), false));
            CryptorEngine.SecurityKey = "";
        }

        [Fact]
        public void A_refused_derived_login_is_repaired_by_an_administrator_through_AskSqlLoginAsAdmin()
        {
            exec("create table if not exists logins (name varchar(40), password varchar(40))");
            exec("delete from logins where name in ('REPDB', 'ADM')");
            // REPDB's stored password is not the one the connection will derive, so its login
            // fails; ADM is the administrator used for the repair.
            exec("insert into logins values ('REPDB', 'lost'), ('ADM', 'admin-1')");
            string folder = ControllerTests.EmptyDataFolder();
            // The connection file has no ConnectionString, only server, database and an empty
            // ComplSqlPwdDb entry, so the login is derived from these.
            File.WriteAllText(Path.Combine(folder, "mercator.connection"), $"[Mercator]\nSqlServer=127.0.0.1,{server.Port}\nDataBase=REPDB\nComplSqlPwdDb=\n");
            // the questions (repair? really?) are answered yes, the administrator logs in
            var questions = new List<string>();
            // The timer answers every dialog that opens during the connection: Yes to each
            // question box, and the administrator's choice and login in AskSqlLoginAsAdmin.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // OpenForms is copied with ToList because clicking OK or setting DialogResult
                // closes forms and changes the collection while it is enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    if (form is ZalvoVex.SqlDialogs.AskSqlLoginAsAdmin dialog)
                    {
                        ((RadioButton)dialog.Controls.Find("radioButton2", true)[0]).Checked = true;
                        // Besides radioButton2, the login box gets the administrator's name and
                        // the password box the password inserted above, and then OK is clicked.
                        dialog.Controls.Find("textBoxLogin", true)[0].Text = "ADM";
                        dialog.Controls.Find("textBoxPassword", true)[0].Text = "admin-1";
                        ((Button)dialog.Controls.Find("buttonOk", true)[0]).PerformClick();
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // The question text is read by reflection from the message box form's
                        // private msgbox_text field, so the wording can be checked after the
                        // session.
                        questions.Add((string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
                        form.DialogResult = DialogResult.Yes;
                    }
            };
            // Started before Start and the connection, both of which may show their dialogs
            // modally.
            timer.Start();
            try
            {
                // The English session opens first, so the repair questions asked by the connection
                // come in English.
                using (MercatorUi.Program.Start(ControllerTests.EmptyDataFolder(), ApiLangues.E, "", ""))
                using (var connection = new MercatorSqlConnection(folder, false))
                    Assert.NotNull(connection.Connection);
            }
            finally
            {
                // Stopped in finally so the timer does not answer forms opened by later tests.
                timer.Stop();
            }
            Assert.StartsWith("The access rights to database REPDB", questions[0]); // an English session is asked in English
            // After the repair the stored password of REPDB is expected to differ from the
            // original one.
            Assert.NotEqual("lost", Api.ZselectDirect(server.ConnectionString, "select password from logins where name = 'REPDB'"));
        }
    }
}
