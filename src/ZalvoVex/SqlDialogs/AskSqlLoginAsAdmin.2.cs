/*
 * A Windows Forms dialog that asks for SQL Server administrator credentials and builds a
 * connection string for Windows or SQL authentication. The constructor picks the mode. The first
 * two constructors allow server entry, so OK opens a test connection and keeps it in Connection.
 * The three-argument constructor fixes the server and hides its row, and OK instead runs a script
 * that drops and re-creates a login named after the database. ConnString and SqlServer are only
 * filled once OK has been pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace ZalvoVex.SqlDialogs
{
	public class AskSqlLoginAsAdmin : Form
	{
		/// <summary>
		/// In the editable modes this is copied from the text box only on OK, so SqlServer returns
		/// null until then.
		/// </summary>
		private string m_SqlServer = null;
		private string m_MercatorDb = null;
		/// <summary>
		/// Becomes the password of the re-created login.
		/// </summary>
		private string m_MercatorDbPwd = null;
		/// <summary>
		/// True in the first two constructors; it sends btnSql_Click down the test-connection path
		/// instead of the login script.
		/// </summary>
		private bool m_AllowEditSqlServer = false;
		/// <summary>
		/// Left open for the caller after a successful test; reset to null when opening fails.
		/// </summary>
		private SqlConnection m_con = null;
		private string m_csAdmin = null;

		private IContainer components = null;
		private RadioButton rbWinAuth;
		private RadioButton rbSqlAuth;
		private Label lblSqlLogin;
		private Label label1;
		private TextBox txtSqlLogin;
		private TextBox txtSqlPwd;
		private Button btnSql;
		private Button btnEsc;
		private PictureBox pictureBox1;
		private Label lblDescription;
		private Label lblPleaseEnterSqlServer;
		private TextBox txtSqlServer;
		private Button btnSuggestSqlServer;
		
		public AskSqlLoginAsAdmin()
		{
			m_AllowEditSqlServer = true;
			InitializeComponent();
			lblDescription.Text = Localizer.GetString("AskSqlLoginAsAdmin.DescriptionPleaseEnterTheSqlLoginData");
		}
		public AskSqlLoginAsAdmin(string sqlServer)
		{
			m_AllowEditSqlServer = true;
			InitializeComponent();
			lblDescription.Text = Localizer.GetString("AskSqlLoginAsAdmin.DescriptionPleaseEnterTheSqlLoginData");
			txtSqlServer.Text = sqlServer;
			txtSqlServer.Enabled = false;
			btnSuggestSqlServer.Enabled = false;
		}
		public AskSqlLoginAsAdmin(string sqlServer, string mercatorDb, string origConnString)
		{
			m_SqlServer = sqlServer;
			m_MercatorDb = mercatorDb;
			// Chr(34) is passed to StrExtract as both bounds to pull the password out of the
			// original connection string.
			m_MercatorDbPwd = MercatorApi.Api.StrExtract(origConnString, MercatorApi.Api.Chr(34), MercatorApi.Api.Chr(34));
			InitializeComponent();
			lblPleaseEnterSqlServer.Visible = false;
			txtSqlServer.Visible = false;
			btnSuggestSqlServer.Visible = false;
			// The hidden server row frees 38 pixels, so each control moves up by that amount and
			// the form shrinks by it. Adding 19, half of 38, keeps the form visually centred.
			rbWinAuth.Top -= 38;
			rbSqlAuth.Top -= 38;
			lblSqlLogin.Top -= 38;
			label1.Top -= 38;
			txtSqlLogin.Top -= 38;
			txtSqlPwd.Top -= 38;
			btnSql.Top -= 38;
			btnEsc.Top -= 38;
			this.Height -= 38;
			this.Top = this.Top + 19;
		}
		public string SqlServer
		{
			get 
			{
				return m_SqlServer;
			}
		}
		public SqlConnection Connection
		{
			get 
			{
				return m_con;
			}
		}
		public string ConnString
		{
			get 
			{
				return m_csAdmin;
			}
		}

		/// <summary>
		/// Wired only to rbSqlAuth, but it fires on both checking and unchecking, so switching
		/// either radio button updates the login fields.
		/// </summary>
		private void rbWinAuth_CheckedChanged(object sender, EventArgs e)
		{
			txtSqlLogin.Enabled = rbSqlAuth.Checked;
			txtSqlPwd.Enabled = rbSqlAuth.Checked;
		}

		private void btnSql_Click(object sender, EventArgs e)
		{
			if (m_AllowEditSqlServer)
			{
				// An empty server name returns focus to the box and leaves the dialog open.
				if (txtSqlServer.Text.Trim() == "")
				{
					txtSqlServer.Focus();
					return;
				}
			}
			if (m_AllowEditSqlServer)
			{
				m_SqlServer = txtSqlServer.Text.Trim();
			}
			if (rbSqlAuth.Checked)
			{
				// The builder escapes user and password, so a password containing ';' is quoted
				// instead of splitting the concatenated string.
				SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
				csb.UserID = txtSqlLogin.Text;
				csb.Password = txtSqlPwd.Text;
				m_csAdmin = "Data Source=" + m_SqlServer + ";Network Library=dbmssocn;" + csb.ConnectionString + ";";
			}
			else
			{
				m_csAdmin = "Data Source=" + m_SqlServer + ";Network Library=dbmssocn;Integrated Security=SSPI;";
			}
			if (m_AllowEditSqlServer)
			{
				//Testverbindung herstellen
				this.Cursor = Cursors.WaitCursor;
				m_con = new SqlConnection(m_csAdmin);
				try
				{
					m_con.Open();
				}
				catch (SqlException x)
				{
					this.Cursor = Cursors.Default;
					MercatorApi.Api.Stop(x.Message + (x.InnerException != null ? Localizer.GetString("Common.InnerException") + x.InnerException.Message : ""));
					// On failure the connection is disposed and nulled, so Connection never
					// exposes an unopened object, and the dialog stays open.
					m_con.Dispose();
					m_con = null;
					return;
				}
				catch (Exception x)
				{
					this.Cursor = Cursors.Default;
					MercatorApi.Api.Stop(x.Message + (x.InnerException != null ? Localizer.GetString("Common.InnerException") + x.InnerException.Message : ""));
					m_con.Dispose();
					m_con = null;
					return;
				}
				this.Cursor = Cursors.Default;
				DialogResult = DialogResult.OK;
				return;
			}
			// Login-script mode uses a short-lived connection disposed by the outer finally.
			SqlConnection con = new SqlConnection(m_csAdmin);
			try
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					con.Open();
				}
				catch (SqlException x)
				{
					this.Cursor = Cursors.Default;
					MercatorApi.Api.Stop(x.Message + (x.InnerException != null ? Localizer.GetString("Common.InnerException") + x.InnerException.Message : ""));
					return;
				}
				catch (Exception x)
				{
					this.Cursor = Cursors.Default;
					MercatorApi.Api.Stop(x.Message + (x.InnerException != null ? Localizer.GetString("Common.InnerException") + x.InnerException.Message : ""));
					return;
				}
				this.Cursor = Cursors.Default;
				string[] strArr;
				// The database name goes in as a bracketed identifier and as an N'' literal,
				// because the stored procedures take strings while use and alter login take names.
				string dbName = QuoteName(m_MercatorDb);
				string dbLiteral = QuoteString(m_MercatorDb);
				string pwdLiteral = QuoteString(m_MercatorDbPwd);
				// The name prefix chooses the script: one variant only enables the login, the
				// other turns off the policy and expiration checks.
				if (m_MercatorDb.StartsWith("M?W2A"))
				{
					strArr = new string[]{
						"use master",
						"exec sp_dropuser " + dbLiteral,
						"use " + dbName,
						"exec sp_dropuser " + dbLiteral,
						"exec sp_revokedbaccess " + dbLiteral,
						"use master",
						"exec sp_addlogin " + dbLiteral + ", " + pwdLiteral + ", " + dbLiteral,
						"alter login " + dbName + " enable",
						"exec sp_password NULL, " + pwdLiteral + ", " + dbLiteral,
						"exec sp_defaultdb " + dbLiteral + ", " + dbLiteral,
						"exec sp_helplogins " + dbLiteral,
						"use " + dbName,
						"exec sp_changedbowner " + dbLiteral
					};
				}
				else
				{
					strArr = new string[]{
						"use master",
						"exec sp_dropuser " + dbLiteral,
						"use " + dbName,
						"exec sp_dropuser " + dbLiteral,
						"exec sp_revokedbaccess " + dbLiteral,
						"use master",
						"exec sp_addlogin " + dbLiteral + ", " + pwdLiteral + ", " + dbLiteral,
						"alter login " + dbName + " with check_policy = off",
						"exec sp_password NULL, " + pwdLiteral + ", " + dbLiteral,
						"exec sp_defaultdb " + dbLiteral + ", " + dbLiteral,
						"exec sp_helplogins " + dbLiteral,
						"alter login " + dbName + " with check_expiration = off",
						"use " + dbName,
						"exec sp_changedbowner " + dbLiteral
					};
				}
				SqlCommand cmd = new SqlCommand("", con);
				try
				{
					// If SqlExec throws, the finally blocks dispose cmd and con and DialogResult
					// stays unset.
					foreach(string sql in strArr)
					{
						cmd.CommandText = sql;
						MercatorApi.Api.IsWeb = true;
						MercatorApi.Api.SqlExec(cmd);
						MercatorApi.Api.IsWeb = false;
					}
				}
				finally
				{
					if (cmd != null) cmd.Dispose();
				}
				con.Close();
			}
			finally
			{
				if (con != null) con.Dispose();
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Closing brackets are doubled, e.g. a]b becomes [a]]b]; null yields [].
		/// </summary>
		private static string QuoteName(string name)
		{
			return "[" + (name ?? "").Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Quotes are doubled, e.g. O'Neil becomes N'O''Neil'; null yields N''.
		/// </summary>
		private static string QuoteString(string value)
		{
			return "N'" + (value ?? "").Replace("'", "''") + "'";
		}

		private void btnSuggestSqlServer_Click(object sender, EventArgs e)
		{
			// The text box is only overwritten when a non-empty name comes back.
			string sqlServer = MercatorApi.Api.GetSqlServer();
			if (!string.IsNullOrEmpty(sqlServer))
			{
				txtSqlServer.Text = sqlServer;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both login boxes start disabled to match rbWinAuth being checked; btnEsc closes through
		/// its Cancel DialogResult without a click handler.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AskSqlLoginAsAdmin));
			this.rbWinAuth = new RadioButton();
			this.rbSqlAuth = new RadioButton();
			this.lblSqlLogin = new Label();
			this.label1 = new Label();
			this.txtSqlLogin = new TextBox();
			this.txtSqlPwd = new TextBox();
			this.btnSql = new Button();
			this.btnEsc = new Button();
			this.pictureBox1 = new PictureBox();
			this.lblDescription = new Label();
			this.lblPleaseEnterSqlServer = new Label();
			this.txtSqlServer = new TextBox();
			this.btnSuggestSqlServer = new Button();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			// 
			// rbWinAuth
			// 
			this.rbWinAuth.AutoSize = true;
			this.rbWinAuth.Checked = true;
			this.rbWinAuth.Location = new Point(79, 122);
			this.rbWinAuth.Name = "rbWinAuth";
			this.rbWinAuth.Size = new Size(214, 17);
			this.rbWinAuth.TabIndex = 4;
			this.rbWinAuth.TabStop = true;
			this.rbWinAuth.Text = "Windows authentication";
			this.rbWinAuth.UseVisualStyleBackColor = true;
			// 
			// rbSqlAuth
			// 
			this.rbSqlAuth.AutoSize = true;
			this.rbSqlAuth.Location = new Point(79, 153);
			this.rbSqlAuth.Name = "rbSqlAuth";
			this.rbSqlAuth.Size = new Size(175, 17);
			this.rbSqlAuth.TabIndex = 5;
			this.rbSqlAuth.Text = "SQL Server authentication";
			this.rbSqlAuth.UseVisualStyleBackColor = true;
			this.rbSqlAuth.CheckedChanged += new EventHandler(this.rbWinAuth_CheckedChanged);
			// 
			// lblSqlLogin
			// 
			this.lblSqlLogin.AutoSize = true;
			this.lblSqlLogin.Location = new Point(101, 185);
			this.lblSqlLogin.Name = "lblSqlLogin";
			this.lblSqlLogin.Size = new Size(53, 13);
			this.lblSqlLogin.TabIndex = 6;
			this.lblSqlLogin.Text = "Login:";
			this.lblSqlLogin.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(101, 212);
			this.label1.Name = "label1";
			this.label1.Size = new Size(59, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Password:";
			this.label1.TextAlign = ContentAlignment.MiddleRight;
			// 
			// txtSqlLogin
			// 
			this.txtSqlLogin.Enabled = false;
			this.txtSqlLogin.Location = new Point(161, 182);
			this.txtSqlLogin.Name = "txtSqlLogin";
			this.txtSqlLogin.Size = new Size(203, 20);
			this.txtSqlLogin.TabIndex = 7;
			this.txtSqlLogin.Text = "sa";
			// 
			// txtSqlPwd
			// 
			this.txtSqlPwd.Enabled = false;
			this.txtSqlPwd.Location = new Point(161, 209);
			this.txtSqlPwd.Name = "txtSqlPwd";
			this.txtSqlPwd.PasswordChar = '●';
			this.txtSqlPwd.Size = new Size(203, 20);
			this.txtSqlPwd.TabIndex = 9;
			// 
			// btnSql
			// 
			this.btnSql.Location = new Point(122, 259);
			this.btnSql.Name = "btnSql";
			this.btnSql.Size = new Size(75, 23);
			this.btnSql.TabIndex = 10;
			this.btnSql.Text = "OK";
			this.btnSql.UseVisualStyleBackColor = true;
			this.btnSql.Click += new EventHandler(this.btnSql_Click);
			// 
			// btnEsc
			// 
			this.btnEsc.DialogResult = DialogResult.Cancel;
			this.btnEsc.Location = new Point(203, 259);
			this.btnEsc.Name = "btnEsc";
			this.btnEsc.Size = new Size(75, 23);
			this.btnEsc.TabIndex = 11;
			this.btnEsc.Text = "Cancel";
			this.btnEsc.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(48, 48);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 8;
			this.pictureBox1.TabStop = false;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new Point(76, 26);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new Size(279, 34);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "Please enter the login data of an SQL Server administrator.";
			// 
			// lblPleaseEnterSqlServer
			// 
			this.lblPleaseEnterSqlServer.AutoSize = true;
			this.lblPleaseEnterSqlServer.Location = new Point(76, 83);
			this.lblPleaseEnterSqlServer.Name = "lblPleaseEnterSqlServer";
			this.lblPleaseEnterSqlServer.Size = new Size(44, 13);
			this.lblPleaseEnterSqlServer.TabIndex = 1;
			this.lblPleaseEnterSqlServer.Text = "Server:";
			// 
			// txtSqlServer
			// 
			this.txtSqlServer.Location = new Point(122, 80);
			this.txtSqlServer.Name = "txtSqlServer";
			this.txtSqlServer.Size = new Size(214, 20);
			this.txtSqlServer.TabIndex = 2;
			// 
			// btnSuggestSqlServer
			// 
			this.btnSuggestSqlServer.Location = new Point(341, 78);
			this.btnSuggestSqlServer.Name = "btnSuggestSqlServer";
			this.btnSuggestSqlServer.Size = new Size(23, 23);
			this.btnSuggestSqlServer.TabIndex = 3;
			this.btnSuggestSqlServer.Text = "...";
			this.btnSuggestSqlServer.UseVisualStyleBackColor = true;
			this.btnSuggestSqlServer.Click += new EventHandler(this.btnSuggestSqlServer_Click);
			// 
			// AskSqlLoginAsAdmin
			// 
			this.AcceptButton = this.btnSql;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnEsc;
			this.ClientSize = new Size(396, 298);
			this.Controls.Add(this.btnSuggestSqlServer);
			this.Controls.Add(this.txtSqlServer);
			this.Controls.Add(this.lblPleaseEnterSqlServer);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnEsc);
			this.Controls.Add(this.btnSql);
			this.Controls.Add(this.txtSqlPwd);
			this.Controls.Add(this.txtSqlLogin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblSqlLogin);
			this.Controls.Add(this.rbSqlAuth);
			this.Controls.Add(this.rbWinAuth);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AskSqlLoginAsAdmin";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
