/*
 * Dialog that collects SQL Server credentials, builds a connection string and, depending on the
 * constructor, works in one of two modes. In connect mode, used by the first three constructors,
 * OK opens a SqlConnection and leaves it open in Connection for the caller. In repair mode, the
 * constructor that takes the original connection string, OK opens a temporary connection and
 * recreates the login named after the database with the password taken from that string. It then
 * grants roles and database ownership, and when the CLR assembly and version function exist it
 * also runs the CLR setup statements.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using MercatorApi;

namespace ZalvoVex.SqlDialogs
{
    /// <summary>
    /// After DialogResult.OK the caller owns Connection and must dispose it; Dispose on this form
    /// releases only the designer components.
    /// </summary>
    public class AskSqlLoginAsAdmin : Form
    {
        #region Fields not contained in initcomponents - getters & setters

        /// <summary>
        /// In connect mode this is overwritten from the server text box on every OK; in repair mode
        /// it stays as passed to the constructor.
        /// </summary>
        private string _sqlServer = null;
        private string _mercatorDb = null;
        /// <summary>
        /// Set only by the repair constructor; the other constructors leave it null.
        /// </summary>
        private string _password = null;

        public string SqlServer
        { get { return _sqlServer; } }
        
        /// <summary>
        /// True for the first three constructors (connect mode), false for the repair constructor,
        /// which then takes the repair branch in buttonOk_Click.
        /// </summary>
        private bool onlyReturnConnection = false;
        /// <summary>
        /// Only the two-argument constructor sets this; every other path connects to MASTER by
        /// default.
        /// </summary>
        private bool useMercatorDbAsDefault = false;
        /// <summary>
        /// Stays null until a connect-mode OK opens successfully, and is reset to null when an open
        /// attempt fails.
        /// </summary>
        private SqlConnection connection = null;
        public SqlConnection Connection
        { get { return connection; } }
        /// <summary>
        /// Rebuilt on every OK click, including attempts whose open later fails.
        /// </summary>
        private string connString;
        public string ConnString
        { get { return connString; } }

        #endregion Fields not contained in initcomponents - getters & setters

        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxLogin;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.Button buttonServer;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// No server is given, so the user must type one or pick it with the "..." button before OK
        /// does anything.
        /// </summary>
        public AskSqlLoginAsAdmin()
        {
            onlyReturnConnection = true;
            InitializeComponent();
            label.Text = "Provide here credentials to connect to the choosen SQL Server :";
        }
        /// <summary>
        /// Locks the server field to the given name; _sqlServer is still filled from the text box
        /// when OK is clicked.
        /// </summary>
        public AskSqlLoginAsAdmin(string sqlServer)
        {
            onlyReturnConnection = true;
            InitializeComponent();
            label.Text = "Provide here credentials to connect to the choosen SQL Server :";
            textBoxServer.Text = sqlServer;
            textBoxServer.Enabled = false;
            buttonServer.Enabled = false;
        }

        /// <summary>
        /// Same as the previous constructor, but the connection opens on mercatorDb instead of
        /// MASTER.
        /// </summary>
        public AskSqlLoginAsAdmin(string sqlServer, string mercatorDb)
        {
            onlyReturnConnection = true;
            useMercatorDbAsDefault = true;
            _sqlServer = sqlServer;
            _mercatorDb = mercatorDb;
            InitializeComponent();
            label.Text = "Provide here credentials to connect to the choosen SQL Server :";
            textBoxServer.Text = sqlServer;
            textBoxServer.Enabled = false;
            buttonServer.Enabled = false;
        }

        public AskSqlLoginAsAdmin(string sqlServer, string mercatorDb, string origConnString)
        {
            _sqlServer = sqlServer;
            _mercatorDb = mercatorDb;
            // Takes the text between the first pair of delimiter characters returned by
            // Api.ChrInternal(34); this becomes the password assigned to the recreated login.
            _password = Api.StrExtract(origConnString, Api.ChrInternal(34), Api.ChrInternal(34));

            InitializeComponent();
            // The server row is hidden because repair mode always uses the constructor's server.
            // Every control below it moves up 38 pixels and the form shrinks by the same 38. Top
            // then grows by 19, half of 38, so the form's vertical centre stays where it was.
            labelServer.Visible = false;
            textBoxServer.Visible = false;
            buttonServer.Visible = false;
            radioButton1.Top -= 38;
            radioButton2.Top -= 38;
            label1.Top -= 38;
            label2.Top -= 38;
            textBoxLogin.Top -= 38;
            textBoxPassword.Top -= 38;
            buttonOk.Top -= 38;
            buttonCancel.Top -= 38;
            this.Height -= 38;
            this.Top += 19;
        }

        /// <summary>
        /// Login and password boxes are editable only while SQL Server authentication is selected.
        /// </summary>
        private void radioButton2_CheckedChanged(Object sender, EventArgs e)
        {
            textBoxLogin.Enabled = radioButton2.Checked;
            textBoxPassword.Enabled = radioButton2.Checked;
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, so "a]b" becomes "[a]]b]". A
        /// null name gives "[]".
        /// </summary>
        private static string quoteSqlName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes without adding the outer ones: "O'Neil" becomes "O''Neil". The
        /// caller must surround the result with quotes itself.
        /// </summary>
        private static string quoteSqlLiteral(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // In connect mode a blank server only moves focus back to the box and the dialog stays
            // open. In repair mode the box is hidden and not checked.
            if (onlyReturnConnection && textBoxServer.Text.Trim() == "") textBoxServer.Focus();
            else
            {
                if (onlyReturnConnection) _sqlServer = textBoxServer.Text.Trim();
                string defaultDb = useMercatorDbAsDefault ? _mercatorDb : "MASTER";
                // SqlConnectionStringBuilder escapes the user's login and password values itself.
                if (radioButton2.Checked)
                {
                    SqlConnectionStringBuilder cnb = new SqlConnectionStringBuilder
                    {
                        DataSource = _sqlServer,
                        InitialCatalog = defaultDb,
                        UserID = textBoxLogin.Text,
                        Password = textBoxPassword.Text,
                        IntegratedSecurity = false
                    };
                    connString = cnb.ConnectionString;
                }
                else connString = "Server=" + _sqlServer + ";Database=" + defaultDb + ";Trusted_Connection=True";

                // A failed open shows the message, disposes and clears the connection, and returns
                // without setting DialogResult, so the user can retry. On success, setting
                // DialogResult to OK closes the modal dialog.
                if (onlyReturnConnection)
                {
                    Cursor = Cursors.WaitCursor;
                    connection = new SqlConnection(connString);
                    try
                    {
                        connection.Open();
                    }
                    catch (SqlException ex)
                    {
                        Cursor = Cursors.Default;
                        Api.Stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
                        connection.Dispose();
                        connection = null;
                        return;
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        Api.Stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
                        connection.Dispose();
                        connection = null;
                        return;
                    }
                    Cursor = Cursors.Default;
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    // The repair connection exists only for this block and is disposed at its end;
                    // it is never exposed through Connection.
                    using (SqlConnection cnn = new SqlConnection(connString))
                    {
                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            cnn.Open();
                        }
                        catch (SqlException ex)
                        {
                            Cursor = Cursors.Default;
                            Api.Stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
                            return;
                        }
                        catch (Exception ex)
                        {
                            Cursor = Cursors.Default;
                            Api.Stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
                            return;
                        }
                        Cursor = Cursors.Default;

                        // The database name is quoted as an identifier where it names a database
                        // or login, and as a literal inside quoted strings. The extracted password
                        // is always quoted as a literal.
                        string dbName = quoteSqlName(_mercatorDb);
                        string dbLiteral = quoteSqlLiteral(_mercatorDb);
                        string password = quoteSqlLiteral(_password);
                        string[] sqlCmds;
                        //In W10 or Windows Server 2016, databases can no longer be owned by members with diskadmin, we now have to choose processAdmin in AD 
                        if (_mercatorDb.StartsWith("MERCATOR_MASTER"))
                        {
                            // Databases whose name starts with MERCATOR_MASTER get sysadmin. The
                            // statements run in order: revoke access in MASTER and in the
                            // database, drop and recreate the login, grant the server role, reset
                            // the password, grant database access, add db_owner, and finally make
                            // the login the database owner.
                            sqlCmds = new string[]
                                {
                                "use MASTER",
                                "sp_revokedbaccess " + dbName,
                                "use " + dbName,
                                "sp_revokedbaccess " + dbName,
                                "sp_droplogin @loginame=" + dbName,
                                "use MASTER",
                                "sp_addlogin @loginame=" + dbName + ",@passwd='" + password + "',@defdb=" + dbName,
                                "sp_addsrvrolemember "+dbName+",sysadmin",
                                "sp_password NULL, '" + password + "', '" + dbLiteral + "'",
                                "sp_grantdbaccess @loginame="+dbName+",@name_in_db="+dbName,
                                "sp_addrolemember db_owner,"+dbName,
                                "use "+dbName,
                                "sp_changedbowner "+dbName
                                };
                        }
                        else
                        {
                            // Same sequence for other databases, but the login gets diskadmin and
                            // processAdmin instead of sysadmin.
                            sqlCmds = new string[]
                                {
                                "use MASTER",
                                "sp_revokedbaccess " + dbName,
                                "use " + dbName,
                                "sp_revokedbaccess " + dbName,
                                "sp_droplogin @loginame=" + dbName,
                                "use MASTER",
                                "sp_addlogin @loginame=" + dbName + ",@passwd='" + password + "',@defdb=" + dbName,
                                "sp_addsrvrolemember "+dbName+",diskadmin",
                                "sp_password NULL, '" + password + "', '" + dbLiteral + "'",
                                "sp_grantdbaccess @loginame="+dbName+",@name_in_db="+dbName,
                                "sp_addrolemember db_owner,"+dbName,
                                "sp_addsrvrolemember "+dbName+",processAdmin",
                                "use "+dbName,
                                "sp_changedbowner "+dbName
                                };
                        }

                        // One command object is reused, with only CommandText changing. Each "use"
                        // statement therefore switches the session's database for the statements
                        // that follow.
                        using (SqlCommand sqlCmd = new SqlCommand("", cnn))
                        {
                            foreach (string sql in sqlCmds)
                            {
                                sqlCmd.CommandText = sql;
                                Api.IsWeb = true; //To avoid problems when we're in web server (there's a Topwindow on the desktop)
                                Api.SqlExec(sqlCmd);
                                Api.IsWeb = false;
                            }

                            // Returns one bit: 1 only when both the assembly and the scalar
                            // function exist in the current database. The previous loop left that
                            // database selected.
                            sqlCmd.CommandText = "if exists(select * from sys.assemblies where name='asmMercatorSqlClr') and (object_id('MERCATOR_CLR_VERSION', 'FS') is not null) \r\n" +
                                "    select cast(1 as bit) as sqlclr_installed \r\n" +
                                "else \r\n" +
                                "    select cast(0 as bit) as sqlclr_installed";
                            // Stays false if the query or the read throws, because the empty catch
                            // swallows the error and the CLR statements are then skipped.
                            object oIsManaged = false;
                            try
                            {
                                using (SqlDataReader test = sqlCmd.ExecuteReader())
                                {
                                    test.Read();
                                    oIsManaged = test.GetValue(0);
                                }
                            }
                            catch { }
                            bool sqlClrIsInstalled;
                            // CLR repair runs only when the query returned a bool true; a DBNull
                            // or any other value skips it.
                            if ((oIsManaged is bool) && ((sqlClrIsInstalled = (bool)oIsManaged)))
                            {
                                foreach (string sql in getReqSqlsForRepairClr())
                                {
                                    sqlCmd.CommandText = sql;
                                    Api.IsWeb = true; //To avoid problems when we're in web server (there's a Topwindow on the desktop)
                                    Api.SqlExec(sqlCmd);
                                    Api.IsWeb = false;
                                }
                            }
                        }
                        cnn.Close();
                    }
                    // OK is set once every statement has been handed to Api.SqlExec; no
                    // per-statement result is checked here.
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void buttonServer_Click(object sender, EventArgs e)
        {
            // An empty or null choice leaves the current server text unchanged.
            string sqlServer = Api.GetSqlServer();
            if (!string.IsNullOrEmpty(sqlServer)) textBoxServer.Text = sqlServer;
        }

        /// <summary>
        /// Loads a resource assembly from a fixed path by reflection and calls its BytesAsString
        /// method. It passes resourceName, maxBytesPerLine and delimiter in that order and returns
        /// the method's result as text. It returns null without loading anything when the file does
        /// not exist.
        /// </summary>
        private string getZenmevexCertifAsBytesAsString(string resourceName, int maxBytesPerLine = Int32.MaxValue, string delimiter = null)
        {
            string mainResPath = "M:\\Mercator\\_dotnet\\MercatorResources\\" + "MercatorResources\\bin\\Debug\\" + "MercatorResources.dll";
            if (!File.Exists(mainResPath)) return null;
            else
            {
                Assembly ass = Assembly.LoadFrom(mainResPath);
                object mr = ass.CreateInstance("MercatorResources.MainResources", true);
                MethodInfo m = mr.GetType().GetMethod("BytesAsString");
                return m.Invoke(mr, new object[] { resourceName, maxBytesPerLine, delimiter }).ToString();
            }
        }

        /// <summary>
        /// Builds the CLR setup batch. It enables advanced options and CLR, each followed by
        /// reconfigure, then switches to MASTER. There it creates the certificate and then, in one
        /// transaction, a login from that certificate with the UNSAFE ASSEMBLY permission, each
        /// only if missing. The last statement switches back to the quoted database name. The
        /// certificate bytes are fetched every time this is called, which happens only when the CLR
        /// check succeeds.
        /// </summary>
        private string[] getReqSqlsForRepairClr()
        {
            return new string[]
                {
                "EXEC sp_configure 'show advanced options' , '1'",
                "reconfigure",
                "EXEC sp_configure 'clr enabled','1'",
                "reconfigure",
                "USE MASTER",
                "if not exists(select * from sys.certificates where name='ZENMEVEX_2020') \r\n" + 
                    "    CREATE CERTIFICATE [ZENMEVEX_2020] FROM BINARY = 0x" + (getZenmevexCertifAsBytesAsString("SqlClr.ZENMEVEX_2020.cer", 40, "\\") ?? "00"),
                string.Format(
                    "if not exists(select * from master.dbo.syslogins where name = 'ZENMEVEX_2020_CERTIF') \r\n" +
                    "begin \r\n" +
                    "    BEGIN TRAN \r\n" +
                    "    CREATE LOGIN [ZENMEVEX_2020_CERTIF] FROM CERTIFICATE [ZENMEVEX_2020] \r\n" +
                    "    GRANT UNSAFE ASSEMBLY TO [ZENMEVEX_2020_CERTIF] \r\n" +
                    "    COMMIT TRAN \r\n" +
                    "end \r\n" +
                    "USE {0}", quoteSqlName(_mercatorDb))
            };
        }

        protected override void Dispose(bool disposing)
        {
            // components is never populated by InitializeComponent, so it stays null and nothing
            // is disposed here; an open Connection is not touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Integrated Windows authentication is preselected, so the login box
        /// (prefilled "sa") and the password box start disabled. AcceptButton maps Enter to
        /// buttonOk_Click, and CancelButton maps Escape to a Cancel result without running any
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AskSqlLoginAsAdmin));
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxLogin = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label = new System.Windows.Forms.Label();
            this.labelServer = new System.Windows.Forms.Label();
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.buttonServer = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(79, 122);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(214, 17);
            this.radioButton1.TabIndex = 4;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "With integrated Windows authentication";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(79, 153);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(175, 17);
            this.radioButton2.TabIndex = 5;
            this.radioButton2.Text = "With SQL Server authentication";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(101, 185);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Login ID :";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(101, 212);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Password :";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxLogin
            // 
            this.textBoxLogin.Enabled = false;
            this.textBoxLogin.Location = new System.Drawing.Point(161, 182);
            this.textBoxLogin.Name = "textBoxLogin";
            this.textBoxLogin.Size = new System.Drawing.Size(203, 20);
            this.textBoxLogin.TabIndex = 7;
            this.textBoxLogin.Text = "sa";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Enabled = false;
            this.textBoxPassword.Location = new System.Drawing.Point(161, 209);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '●';
            this.textBoxPassword.Size = new System.Drawing.Size(203, 20);
            this.textBoxPassword.TabIndex = 9;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(122, 259);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(203, 259);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // label
            // 
            this.label.Location = new System.Drawing.Point(76, 26);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(279, 34);
            this.label.TabIndex = 0;
            this.label.Text = "Provide here credentials to log to the SQL Server to repair the access rights to the Pelnovik :";
            // 
            // labelServer
            // 
            this.labelServer.AutoSize = true;
            this.labelServer.Location = new System.Drawing.Point(76, 83);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(44, 13);
            this.labelServer.TabIndex = 1;
            this.labelServer.Text = "Server :";
            // 
            // textBoxServer
            // 
            this.textBoxServer.Location = new System.Drawing.Point(122, 80);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new System.Drawing.Size(214, 20);
            this.textBoxServer.TabIndex = 2;
            // 
            // buttonServer
            // 
            this.buttonServer.Location = new System.Drawing.Point(341, 78);
            this.buttonServer.Name = "buttonServer";
            this.buttonServer.Size = new System.Drawing.Size(23, 23);
            this.buttonServer.TabIndex = 3;
            this.buttonServer.Text = "...";
            this.buttonServer.UseVisualStyleBackColor = true;
            this.buttonServer.Click += new System.EventHandler(this.buttonServer_Click);
            // 
            // AskSqlLoginAsAdmin
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(396, 298);
            this.Controls.Add(this.buttonServer);
            this.Controls.Add(this.textBoxServer);
            this.Controls.Add(this.labelServer);
            this.Controls.Add(this.label);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxLogin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskSqlLoginAsAdmin";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
