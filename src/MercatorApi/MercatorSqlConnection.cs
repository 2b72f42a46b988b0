/*
 * Opens a SQL Server connection for an ERP data folder from the settings in its
 * mercator.connection file, or wraps a connection built elsewhere. The main constructor either
 * reuses a cached connection string for the folder or builds one from the file, resolving the
 * server through GetDynamicSqlServer when a plug-in assembly is named. It then opens the
 * connection and tags the session via addContextInfo. On failure it drops the cache entry and,
 * depending on the error, loops on a network retry prompt, runs the repair or SQL-login dialogs,
 * or asks for a password and writes it back encrypted. Static dictionaries and fields hold
 * per-folder results for the whole process, shared by every instance.
 */
namespace MercatorApi
{

	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using System.IO;
	using JalreDex;
	using MercatorController;
	using IxreLia;
	using ZalvoVex.SqlDialogs;

	/// <summary>
	/// Owns _connection unless MaintainSqlConnectionOpen is set, in which case Dispose leaves it
	/// open. Constructors never throw for connection failures: they leave Connection null and put
	/// the reason in LastError.
	/// </summary>
	public class MercatorSqlConnection : IDisposable
	{
		/// <summary>
		/// Full connection string including the password and the App= name. It is what gets cached
		/// per folder and reused by later instances.
		/// </summary>
		internal string connString;

		/// <summary>
		/// Stays null after every failure path, so callers test Connection for null rather than
		/// catching exceptions.
		/// </summary>
		private SqlConnection _connection = null;
		/// <summary>
		/// Written only at failure points, usually as "SqlException (number) : message" with inner
		/// exception and certificate messages chained by " / ".
		/// </summary>
		private string _lasterror = "";

		/// <summary>
		/// Returns the inner SqlConnection object.
		/// </summary>
		public SqlConnection Connection
		{
			get
			{
				return _connection;
			}
		}


		/// <summary>
		/// Returns the last error message. 
		/// </summary>
		public string LastError
		{
			get
			{
				return _lasterror;
			}
		}

		/// <summary>
		/// Allows to use the inner SqlConnection object with external MercatorApi SqlAccess functions.<br>
		/// The assigned connection object will stay open after <see cref="Dispose()">Dispose</see> is called.
		/// </summary>
		public bool MaintainSqlConnectionOpen
		{
			get
			{
				return _maintainSqlConnectionOpen;
			}
			set
			{
				_maintainSqlConnectionOpen = value;
			}
		}

		/// <summary>
		/// Read by Dispose; when true the connection is neither closed nor disposed.
		/// </summary>
		private bool _maintainSqlConnectionOpen = false;

		/// <summary>
		/// Activate this propertt to prevent the Connection_InfoMessage event form calling any MercatorApi.SqlAccess functions, which can create endless loops or other issues. 
		/// </summary>
		public bool DoNotAddContextInfo
		{
			// Set only by the constructors; addContextInfo skips the CONTEXT_INFO batch whenever
			// it is true.
			get;
			private set;
		} = false;

		/// <summary>
		/// An ident for your temporary SQL or file objects, to avoid conflict with other instances of your app.
		/// </summary>
		public string TempIdent
		{
			get;
			set;
		} = "";

		/// <summary>
		/// For your personal usage. MercatorApi won't use this property at all.
		/// </summary>
		public object Tag
		{
			get;
			set;
		}

		/// <summary>
		/// For your personal usage. MercatorApi won't use this property at all.
		/// </summary>
		public string TagString
		{
			get;
			set;
		}

		/// <summary>
		/// Get the most recently used SQL server, or the server that both local/remote installations use 
		/// (Or the server pointed by a dynamic SQL server link, which is recalculated each time you attempt a SQL server access function).
		/// </summary>
		public static string LastSqlServer
		{
			get
			{
				return lastSqlServer;
			}
		}

		/// <summary>
		/// Return true if the most recent call to BeginSlqConnection() used a "dynamic SQL server link", that may be a different link each time BeginSqlConnection() is called.
		/// <para>See DynamicSqlServerConnector</para> 
		/// </summary> 
		public static bool IsLastSqlServerDynamic
		{
			get
			{
				return isLastSqlServerDynamic;
			}
		}

		/// <summary>
		/// Get the most recently calculated value for LastComplSqlPwdDb
		/// </summary>
		public static string LastComplSqlPwdDb
		{
			get
			{
				return lastComplSqlPwdDb;
			}
		}

		public static bool IsSqlAzure
		{
			get;set;
		} = false;

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		public MercatorSqlConnection(string RepData)
			: this(RepData, false, null, false, false, false)
		{
		}

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		/// <param name="ShowStopIfError">Set to true to use <c>Api.Stop()</c>  to show an error message in case of connection error. The SQL connection object will then be set to NULL.</param>
		public MercatorSqlConnection(string RepData, bool ShowStopIfError)
			: this(RepData, ShowStopIfError, null, false, false, false)
		{
		}

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		/// <param name="ShowStopIfError">Set to true to use <c>Api.Stop()</c>  to show an error message in case of connection error. The SQL connection object will then be set to NULL.</param>
		/// /// <param name="DoNotAddContextInfo">See  <see cref="DoNotAddContextInfo">DoNotAddContextInfo</see></param>
		public MercatorSqlConnection(string RepData, bool ShowStopIfError, bool DoNotAddContextInfo)
			: this(RepData, ShowStopIfError, null, false, DoNotAddContextInfo, false)
		{
		}

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		/// <param name="ShowStopIfError">Set to true to use <c>Api.Stop()</c>  to show an error message in case of connection error. The SQL connection object will then be set to NULL.</param>
		/// <param name="AppName">The identification string that you want to share with the SQL server. Defaults to MercatorMajuroConnection if not provided.</param>
		public MercatorSqlConnection(string RepData, bool ShowStopIfError, string AppName)
			: this(RepData, ShowStopIfError, AppName, false, false, false)
		{
		}

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		/// <param name="ShowStopIfError">Set to true to use <c>Api.Stop()</c>  to show an error message in case of connection error. The SQL connection object will then be set to NULL.</param>
		/// <param name="AppName">The identification string that you want to share with the SQL server. Defaults to MercatorMajuroConnection if not provided.</param>
		/// <param name="AddDbToAppName">Append a space + MercatorDbName to AppName.</param>
		public MercatorSqlConnection(string RepData, bool ShowStopIfError, string AppName, bool AddDbToAppName)
			: this(RepData, ShowStopIfError, AppName, AddDbToAppName, false, false)
		{
		}

		/// <summary>
		/// Warning ! User <c>Api.SetMercatorFileForReadingAndWriting</c> and <c>Api.GetDatabaseForConnection()</c> to generate a valid connection string !
		/// </summary>
		/// <param name="RepData">The Mercator data directory containing your mercator.connection file.</param>
		/// <param name="ShowStopIfError">Set to true to use <c>Api.Stop()</c>  to show an error message in case of connection error. The SQL connection object will then be set to NULL.</param>
		/// <param name="AppName">The identification string that you want to share with the SQL server. Defaults to MercatorMajuroConnection if not provided.</param>
		/// <param name="AddDbToAppName">Append a space + MercatorDbName to AppName.</param>
		/// /// <param name="DoNotAddContextInfo">See  <see cref="DoNotAddContextInfo">DoNotAddContextInfo</see></param>
		public MercatorSqlConnection(string RepData, bool ShowStopIfError, string AppName, bool AddDbToAppName, bool DoNotAddContextInfo)
			: this(RepData, ShowStopIfError, AppName, AddDbToAppName, DoNotAddContextInfo, false)
		{
		}

		/// <param name="forAsyncExtension">To not execute any action, because that is not true constructor but a constructor that is used to initialize the object by the async extension.</param>
		internal MercatorSqlConnection(string RepData, bool ShowStopIfError, string AppName, bool AddDbToAppName, bool DoNotAddContextInfo, bool forAsyncExtension)
		{
			// Cleared first so that the certificate message appended to _lasterror in the catch
			// blocks comes only from this attempt.
			Api.lastErrorCertifConnSql = null;
			this.DoNotAddContextInfo = DoNotAddContextInfo;

			//Is the mercator aware SQL password being used?
			bool isMercatorIntegratedSecurity = false;

			// Becomes true when the stored encrypted password decrypts to empty. A later login
			// failure then goes to the password dialog instead of a plain error.
			bool mustAskForPassword = false;

			string sqlServer = null;
			string mercatorDb = null;

			// Normalized with Api.AddBS because the same string is both the cache key and the
			// prefix of the settings file path.
			RepData = Api.AddBS(RepData);

			RepDataMercatorCache rdmc;

			// A cache hit skips the settings file entirely; only the App= value is adjusted for
			// this caller.
			if (dicoCachedRepDataMercator.TryGetValue(RepData, out rdmc))
			{
				connString = rdmc.ConnString;


				// Example: cached "...;App=MyTool Db1;" with AppName null becomes
				// "...;App=MercatorMajuroConnection;". With AppName "MyTool" and AddDbToAppName
				// true on database Db1 it is left unchanged.
				string app = Api.StrExtract(connString, "App=", ";");
				if (app != "")
				{
					if (string.IsNullOrEmpty(AppName) && app != "MercatorMajuroConnection")
						connString = connString.Replace("App=" + app + ";", "App=MercatorMajuroConnection;");
					else if (!string.IsNullOrEmpty(AppName) && app != (AppName + (AddDbToAppName ? " " + rdmc.MercatorDb : "")))
						connString = connString.Replace("App=" + app + ";", "App=" + AppName + (AddDbToAppName ? " " + rdmc.MercatorDb : "") + ";");
				}
				sqlServer = rdmc.SqlServer;
				mercatorDb = rdmc.MercatorDb;
				isMercatorIntegratedSecurity = rdmc.IsMercatorIntegratedSecurity;

			}
			else
			{
				// Without the settings file nothing can be built. The constructor returns with
				// Connection null and nothing cached.
				if (!File.Exists(RepData + "mercator.connection"))
				{
					_lasterror = "No valid SQL connection file in found \"" + RepData + "\" ! (mercator.connection)";
					if (ShowStopIfError)
						Api.Stop(_lasterror);
					return;
				}

				// Cache miss: every value below comes from the [Mercator] section of the file.
				IniFile mercIni = new IniFile(RepData + "mercator.connection");
				string readConnStr = mercIni.IniReadValue("Mercator", "ConnectionString").Trim();
				sqlServer = mercIni.IniReadValue("Mercator", "SqlServer").Trim();

				string err;
				// A plain server name comes back unchanged; a plug-in spec is resolved to a
				// server. A null result means resolution failed, and err holds the reason.
				string dynamicServer = GetDynamicSqlServer(DynamicSqlServerContext.Normal, sqlServer, RepData, out err);
				if (dynamicServer == null)
				{
					_lasterror = err;
					if (ShowStopIfError)
						Api.Stop(_lasterror);
					return;
				}
				else
				{
					sqlServer = dynamicServer;
					// The static LastSqlServer is updated only here on a cache miss, not when a
					// cached entry is reused.
					lastSqlServer = sqlServer;
				}

				// Appended after the derived password in the built connection string, and exposed
				// through the static LastComplSqlPwdDb.
				string complSqlPwdDb = mercIni.IniReadValue("Mercator", "ComplSqlPwdDb").Trim();
				lastComplSqlPwdDb = complSqlPwdDb;



				// An empty database name aborts before any connection string is built, because it
				// doubles as the login name.
				mercatorDb = mercIni.IniReadValue("Mercator", "DataBase").Trim();
				if (mercatorDb == "")
				{
					_lasterror = "MercatorDb cound not be read in  \"" + RepData + "mercator.connection\" !";
					if (ShowStopIfError)
						Api.Stop(_lasterror);
					return;
				}



				// There are two modes. With no ConnectionString key, the string is assembled from
				// the server and database with a password derived from the database name.
				// Otherwise the given string is completed with the decrypted EncryptedPassword.
				if (readConnStr == "")
				{
					if (sqlServer == "")
					{
						_lasterror = "Server could not be read in  \"" + RepData + "mercator.connection\" !";
						if (ShowStopIfError)
							Api.Stop(_lasterror);
						return;
					}


					// The login Uid equals the database name, and the connect timeout is four
					// seconds. App defaults to MercatorMajuroConnection, or is AppName optionally
					// followed by a space and the database.
					connString = "Server=" + sqlServer + ";Database=" + mercatorDb + ";Uid=" + mercatorDb + ";Trusted_Connection=False;Connection Timeout=4;App=" + ((string.IsNullOrEmpty(AppName) ? "MercatorMajuroConnection" : AppName + (AddDbToAppName ? " " + mercatorDb : ""))) + ";pwd=";
					// pseudo Password construit à partir du nom de la database

					string dtbas = Api.CryptStrInternal(mercatorDb, Api.ChrInternal(1) + Api.ChrInternal(2) + Api.ChrInternal(1) + Api.ChrInternal(0) + Api.ChrInternal(1) + Api.ChrInternal(2) + Api.ChrInternal(4) + Api.ChrInternal(0) + Api.ChrInternal(2) + Api.ChrInternal(1));

					// Single quotes and semicolons are removed from the derived value because a
					// semicolon would end the pwd keyword early. ComplSqlPwdDb is appended before
					// the closing ChrInternal(34).
					connString += Api.ChrInternal(34) + dtbas.Replace("'", "").Replace(";", "") + complSqlPwdDb + Api.ChrInternal(34);

					string complConnStr = mercIni.IniReadValue("Mercator", "Complement").Trim();
					if (complConnStr != "")
					{
						// Extra keywords from the Complement key are added after a ';' separator.
						connString += (connString.StartsWith(";") ? "" : ";") + complConnStr;
					}
				}
				else
				{
					// Decryption errors are swallowed and leave the password empty, which sets
					// mustAskForPassword just below.
					string strCryptedPassword = mercIni.IniReadValue("Mercator", "EncryptedPassword").Trim();
					// The static CryptorEngine key is set only around the decrypt and reset to
					// empty afterwards.
					CryptorEngine.SecurityKey = "MercatorConnectionKey24!";
					string strClearPassword = "";
					try
					{
						strClearPassword = CryptorEngine.Decrypt(strCryptedPassword, false);
					}
					catch
					{ }

					if (strClearPassword == string.Empty)
						mustAskForPassword = true;

					// Example: ConnectionString "Server=S;Database=D" with a password "p" gives
					// "Server=S;Database=D;pwd="p";App=MercatorMajuroConnection;". The quotes keep a
					// password with a semicolon whole.
					connString = readConnStr + (!readConnStr.EndsWith(";") ? ";" : "") + "pwd=\"" + strClearPassword.Replace("\"", "\"\"") + "\";App=" + ((string.IsNullOrEmpty(AppName) ? "MercatorMajuroConnection" : AppName + (AddDbToAppName ? " " + mercatorDb : ""))) + ";";

					CryptorEngine.SecurityKey = "";
					// Marks the explicit-password mode. On a login failure this routes to the
					// password dialog rather than the repair dialog.
					isMercatorIntegratedSecurity = true;
				}
				// Cached before the open is tried. Both catch blocks remove the entry again, so
				// only a connection that opened stays cached.
				dicoCachedRepDataMercator.TryAdd(RepData, new RepDataMercatorCache { ConnString = connString, SqlServer = sqlServer, MercatorDb = mercatorDb, IsMercatorIntegratedSecurity = isMercatorIntegratedSecurity });
			}



			// The async extension needs only the prepared connString. It returns here with
			// _connection still null and no dialog shown.
			if (forAsyncExtension)
				return;


			// Set in the catch block but acted on only after the try/catch, so that the dialogs
			// run outside the exception handler.
			bool requestRepair = false;


			try
			{
				_connection = new SqlConnection(connString);
				_connection.Open();

				// Runs only once Open succeeded; it needs a live connection to send the context
				// batch.
				addContextInfo();

			}
			catch (SqlException ex)
			{
				_connection = null;

				RepDataMercatorCache rdmcTemp;
				// Dropped so the next construction for this folder rereads the settings file
				// instead of reusing a string that just failed.
				dicoCachedRepDataMercator.TryRemove(RepData, out rdmcTemp);


				// Outside web mode, a missing password, login failure 18456 or database error 4060
				// defers to the repair or password path below.
				if (!Api.IsWeb && ((mustAskForPassword || ex.Number == 18456) || ex.Number == 4060))
				{
					requestRepair = true;
					_lasterror = string.Format("SqlException ({0}) : {1}", ex.Number, ex.Message);
				}
				else if (!Globals.ForcedClosing && ShowStopIfError && !Api.IsWeb && (ex.Number == 53 || ex.Number == 2))
				{
					// Reached only for errors 53 or 2 in desktop mode, when ShowStopIfError is set
					// and the application is not being forced closed. The error is shown once,
					// then the user is asked to retry until the open succeeds or they decline.
					_lasterror = string.Format("SqlException ({0}) : {1}", ex.Number, ex.Message);
					Api.Stop(ex.Message);

					bool tryAgaineUntilAbsoluteSuccess = true;

					while (tryAgaineUntilAbsoluteSuccess)
					{

						// Declining leaves _connection null and returns. _lasterror keeps the
						// first network error.
						if (!Api.Answer(Api.Iif_langue(Api.ApiLangue,
											"Check your network configuration.\rDo you want to retry ?",
											"Controleer uw netwerk configuratie.\rWilt u opnieuw proberen ?",
											"Vérifier votre configuration réseau.\rVoulez-vous réessayer ?")))
							return;

						try
						{
							// Pools are cleared before each retry so the attempt makes a fresh
							// physical connection instead of reusing a broken pooled one.
							SqlConnection.ClearAllPools();
							_connection = new SqlConnection(connString);
							_connection.Open();

							addContextInfo();

							tryAgaineUntilAbsoluteSuccess = false;
							RepDataMercatorCache newRdmc = new RepDataMercatorCache { ConnString = connString, SqlServer = sqlServer, MercatorDb = mercatorDb, IsMercatorIntegratedSecurity = isMercatorIntegratedSecurity }; 
							// AddOrUpdate is used because the entry was removed in the catch
							// above. The lambda replaces any entry another thread may have added
							// meanwhile.
							dicoCachedRepDataMercator.AddOrUpdate(RepData, newRdmc, (k, v) => newRdmc);
							// Listeners are told that the connection came back after the network
							// retry loop.
							AfterSuccessfullAutoReconnect?.Invoke(this, new EventArgs());

						}
						catch (SqlException ex2)
						{
							// Another network error goes back to the retry question. Any other
							// error ends the loop with a message.
							if (ex2.Number == 53 || ex2.Number == 2)
							{
								continue;
							}
							_lasterror = string.Format("SqlException ({0}) : {1}", ex2.Number, ex2.Message);
							if (ex2.InnerException != null)
								_lasterror += " / " + ex2.InnerException.Message;
							Api.Stop(_lasterror);
							return;

						}
						catch (Exception ex2)
						{
							// Non-SQL failures during a retry also end the loop, after showing the
							// message.
							_connection = null;
							_lasterror = "Exception : " + ex2.Message;
							if (ex2.InnerException != null)
								_lasterror += " / " + ex2.InnerException.Message;
							Api.Stop(_lasterror);
							return;
						}
					}

				}
				else
				{
					// All remaining SQL errors, including network errors when no prompt is
					// allowed, end here with the error text.
					_lasterror = string.Format("SqlException ({0}) : {1}", ex.Number, ex.Message);
					if (ex.InnerException != null)
						_lasterror += " / " + ex.InnerException.Message;
					if (Api.lastErrorCertifConnSql != null)
						_lasterror += " / " + Api.lastErrorCertifConnSql;
					if (ShowStopIfError)
						Api.Stop(_lasterror);
					return;
				}
			}
			catch (Exception ex)
			{
				// Any non-SQL failure while creating, opening or tagging the connection leaves it
				// null and uncaches the folder.
				_connection = null;

				RepDataMercatorCache rdmcTemp;
				dicoCachedRepDataMercator.TryRemove(RepData, out rdmcTemp);


				_lasterror = "Exception : " + ex.Message;
				if (ex.InnerException != null)
					_lasterror += " / " + ex.InnerException.Message;
				if (Api.lastErrorCertifConnSql != null)
					_lasterror += " / " + Api.lastErrorCertifConnSql;

				if (ShowStopIfError)
					Api.Stop(_lasterror);
				return;
			}


			// Raised before either the repair or the password dialog, so hosts can react before UI
			// appears.
			if (requestRepair && BeforeRepairOrAskPassword != null)
				BeforeRepairOrAskPassword(this, new EventArgs());

			// Without an explicit password (built from the database name), access is repaired or
			// replaced through an administrator or SQL login.
			if (requestRepair && !isMercatorIntegratedSecurity)
			{
				// A true result with no rescue connection means access was repaired, so the
				// original string is tried again. Otherwise the dialog's own open connection and
				// string are adopted.
				if (repair(sqlServer, mercatorDb, connString, out SqlConnection rescueConnection, out string rescueConnectionString))
				{
					SqlConnection.ClearAllPools();
					try
					{
						if (rescueConnection == null)
						{
							_connection = new SqlConnection(connString);
							_connection.Open();
						}
						else
						{
							_connection = rescueConnection;
							// The rescue string gets this caller's App= name appended so the
							// cached value matches what the first path would build.
							connString = rescueConnectionString + ";App=" + ((string.IsNullOrEmpty(AppName) ? "MercatorMajuroConnection" : AppName + (AddDbToAppName ? " " + mercatorDb : ""))) + ";";
						}
						addContextInfo();
						RepDataMercatorCache newRdmc = new RepDataMercatorCache { ConnString = connString, SqlServer = sqlServer, MercatorDb = mercatorDb };
						dicoCachedRepDataMercator.AddOrUpdate(RepData, newRdmc, (k, v) => newRdmc);
					}
					catch (SqlException ex3)
					{
						// The repair succeeded but the reopen failed, so Connection stays null and
						// nothing is cached.
						_connection = null;
						_lasterror = "SqlException : " + ex3.Message;
						if (ex3.InnerException != null)
							_lasterror += " / " + ex3.InnerException.Message;

						if (ShowStopIfError)
							Api.Stop(_lasterror);
					}
				}
			}
			else if (requestRepair & isMercatorIntegratedSecurity)
			{
				// Explicit-password mode: the user is asked for the SQL password. A cancelled or
				// blank entry leaves Connection null.
				string enteredPassword = null;
				using (AskSqlPassword fpwd = new AskSqlPassword(connString))
				{
					fpwd.ShowDialog();
					if (fpwd.DialogResult == System.Windows.Forms.DialogResult.OK)
						enteredPassword = fpwd.textBoxPassword.Text.Trim();
				}

				if (!string.IsNullOrEmpty(enteredPassword))
				{
					SqlConnection.ClearAllPools();

					// Keeps everything before the first ";pwd=". Example:
					// "Server=S;Database=D;pwd=old;App=X;" becomes "Server=S;Database=D" +
					// ";pwd="new";App=X". The added ";pwd=" guarantees a match when no pwd is
					// present.
					connString = Api.StrExtract("<<<" + connString + ";pwd=", "<<<", ";pwd=") + ";pwd=\"" + enteredPassword.Replace("\"", "\"\"") + "\";App=" + ((string.IsNullOrEmpty(AppName) ? "MercatorMajuroConnection" : AppName + (AddDbToAppName ? " " + mercatorDb : "")));

					try
					{
						_connection = new SqlConnection(connString);
						_connection.Open();

						addContextInfo();
					}
					catch (SqlException ex3)
					{
						// A wrong password returns before anything is written to the settings
						// file.
						_connection = null;
						_lasterror = "SqlException : " + ex3.Message;
						if (ex3.InnerException != null)
							_lasterror += " / " + ex3.InnerException.Message;

						if (ShowStopIfError)
							Api.Stop(_lasterror);
						return;
					}

					// Encryption and the write-back happen only after the new password opened a
					// connection, so a bad entry never overwrites the stored one.
					CryptorEngine.SecurityKey = "MercatorConnectionKey24!";
					string utf8Password = CryptorEngine.Encrypt(enteredPassword, false);
					CryptorEngine.SecurityKey = "";

					IniFile ini = new IniFile(RepData + "mercator.connection");
					// Written with a leading space and surrounding double quotes; the reading side
					// trims the value.
					ini.IniWriteValue("Mercator", "EncryptedPassword", (" \"" + utf8Password + "\""));
					// Correction du mercator.connection, qui était éventuellement erroné

					RepDataMercatorCache newRdmc = new RepDataMercatorCache { ConnString = connString, SqlServer = sqlServer, MercatorDb = mercatorDb, IsMercatorIntegratedSecurity = true };
					// The working string replaces any cached one for the folder.
					dicoCachedRepDataMercator.AddOrUpdate(RepData, newRdmc, (k, v) => newRdmc);

				}
			}



		}

		/// <summary>
		/// Constructor using the connection information from a MercatorSqlConnectionIni object.
		/// </summary> 
		public MercatorSqlConnection(MercatorSqlConnectionIni mercatorSqlConnectionIni, bool ShowStopIfError = false)
		{
			// The builder is taken first, and Error is checked afterwards.
			SqlConnectionStringBuilder sb = mercatorSqlConnectionIni.GetSqlConnectionStringBuilder();

			if (!string.IsNullOrEmpty(mercatorSqlConnectionIni.Error))
			{
				_lasterror = mercatorSqlConnectionIni.Error;
				if (ShowStopIfError)
					Api.Stop(mercatorSqlConnectionIni.Error);
				return;
			}

			try
			{
				// This path neither caches nor tags the session with context info. ShowStopIfError
				// is used only for the settings error above, and open failures are just recorded.
				_connection = new SqlConnection(sb.ConnectionString);
				_connection.Open();
			}
			catch (SqlException ex)
			{
				_connection = null;
				_lasterror = "SqlException : " + ex.Message;
				if (ex.InnerException != null)
					_lasterror += " / " + ex.InnerException.Message;
				return;

			}
			catch (Exception ex)
			{
				_connection = null;
				_lasterror = "SqlException : " + ex.Message;
				if (ex.InnerException != null)
					_lasterror += " / " + ex.InnerException.Message;
				return;

			}
		}

		/// <summary>
		/// Constructor using an External SqlConnection object. Allows you to use other MercatorApi.SqlAccess functions with an already open SqlConnection.
		/// </summary>
		public MercatorSqlConnection(SqlConnection sqlConnection)
		{
			// The external connection is adopted as-is. Dispose will close and dispose it unless
			// MaintainSqlConnectionOpen is set.
			_connection = sqlConnection;
		}

		/// <summary>
		/// Process-wide cache keyed by the normalized data folder path. Concurrent, because
		/// instances may be created from several threads.
		/// </summary>
		internal static ConcurrentDictionary<string, RepDataMercatorCache> dicoCachedRepDataMercator = new ConcurrentDictionary<string, RepDataMercatorCache>();
		

		/// <summary>
		/// Returns a batch that stores "&lt;UserId&gt;id&lt;/UserId&gt;" as varbinary in the
		/// session's CONTEXT_INFO. This happens only when SqlServerMajorVersion is at least 9 and
		/// parameter SQLCTXINFO equals "OUI"; otherwise it returns an empty string. With no current
		/// user the tag is "&lt;UserId&gt;&lt;/UserId&gt;".
		/// </summary>
		internal static string addContextInfoReqSql()
		{
			if (Globals.MercatorUi == null)
				return "";

			if (Globals.MercatorUi.SqlServerMajorVersion >= 9 && Globals._params != null && Globals._params.ContainsKey("SQLCTXINFO") && Globals._params["SQLCTXINFO"] == "OUI")
			{
				return string.Format(
						"declare @ctxInfoMercatorSession_ varbinary(128) \r\n" +
						"set @ctxInfoMercatorSession_ = CONVERT(varbinary(128), '<UserId>{0}</UserId>') \r\n" +
						"set CONTEXT_INFO @ctxInfoMercatorSession_; \r\n\r\n", Globals.MercatorUi.CurrentUser == null ? "" : Api.UnquoteSql(Globals.MercatorUi.CurrentUser["id"].ToString())
					 );
			}
			else
				return "";
		}


		/// <summary>
		/// Defaults to this instance's connection. Errors from the batch are swallowed, so tagging
		/// never makes a connection fail.
		/// </summary>
		internal void addContextInfo(SqlConnection useThisConnection = null)
		{
			if (useThisConnection == null)
				useThisConnection = _connection;

			if (!DoNotAddContextInfo && useThisConnection != null)
			{
				string contextCmdString = addContextInfoReqSql();
				if (contextCmdString != "")
				{
					using (SqlCommand sqlContextInfo = new SqlCommand(contextCmdString, useThisConnection))
					{
						try
						{
							sqlContextInfo.ExecuteNonQuery();
						}
						catch
						{

						}
					}
				}
			}
		}

		/// <summary>
		/// Static handler fields rather than events, shared by all instances and invoked with the
		/// instance that hit the login failure.
		/// </summary>
		public static EventHandler BeforeRepairOrAskPassword = null;

		/// <summary>
		/// Called when the SQL connection has been recreated successfully after having been lost and some time passed.
		/// </summary>
		public static EventHandler AfterSuccessfullAutoReconnect = null;

		/// <summary>
		/// Lets other code raise the reconnect notification; the sender is null here.
		/// </summary>
		internal static void onAfterSuccessfullAutoReconnect()
		{
			AfterSuccessfullAutoReconnect?.Invoke(null, new EventArgs());
		}

		/// <summary>
		/// Process-wide values published through the static read-only properties.
		/// </summary>
		private static string lastSqlServer = null;
		private static bool isLastSqlServerDynamic = false;
		private static string lastComplSqlPwdDb = null;

		/// <summary>
		/// Cache entry for one data folder: the working connection string plus the server and
		/// database it was built for.
		/// </summary>
		internal class RepDataMercatorCache
		{
			internal string ConnString { get; set; }
			internal string SqlServer { get; set; }
			internal string MercatorDb { get; set; }
			internal bool IsMercatorIntegratedSecurity { get; set; }
		}

		/// <summary>
		/// Raised when Dispose is called.
		/// </summary>
		public event EventHandler Disposing;

		/// <summary>
		/// Close the SQL connection. 
		/// </summary>
		public void Dispose()
		{
			// Disposing is raised only when the connection will really be closed. Close errors are
			// ignored so Dispose still runs.
			if (!_maintainSqlConnectionOpen && _connection != null)
			{
				Disposing?.Invoke(this, new EventArgs());
				try
				{
					_connection.Close();
				}
				catch
				{
				}
				_connection.Dispose();
			}
		}

		/// <summary>
		/// Loops on a Yes/No/Cancel question. Yes, after confirmation, runs the admin dialog that
		/// repairs access using connString and returns its OK result with no rescue connection. No,
		/// after confirmation, runs a SQL-login dialog and returns its open connection and string.
		/// Declining either confirmation asks the first question again.
		/// </summary>
		private bool repair(string SqlServer, string MercatorDb, string connString, out SqlConnection rescueConnection, out string rescueConnectionString)
		{
			rescueConnection = null;
			rescueConnectionString = null;
			bool tryAnotherLogin = true;
			int response;

			while (tryAnotherLogin)
			{
				// The answer is an int: 3 is Cancel and returns false, 1 is Yes, and any other
				// value takes the SQL-login branch.
				response = Api.AnswerYesNoCancel(
					string.Format(Api.Iif_langue(Api.ApiLangue,
									"The access rights to database {0} on server {1} seems to be corrupted.\r\nDo you want to repair these access rights ?",
									"De toegangsrechten tot database {0} op server {1} lijken beschadigd te zijn.\r\nWilt u deze toegangsrechten herstellen?",
									"Les droits d'accès à la base de données {0} sur le serveur {1} semblent être corrompus.\r\nVoulez-vous réparer ces droits d'accès\u00A0?"
									), MercatorDb, SqlServer));

				//3='Cancel'
				if (response == 3)
					return false;

				//1='Yes'
				if (response == 1)
				{
					if (!Api.Answer(Api.Iif_langue(Api.ApiLangue,
									"Really repair access rights?",
									"Wilt U zeker de toegangsrechten echt herstellen?",
									"Réellement réparer les droits d'accès ?") + "\r\n" +
									Api.Iif_langue(Api.ApiLangue,
									"This will modify the connection parameters for ALL users of this database.",
									"Hierdoor worden de verbindingsparameters voor ALLE gebruikers van deze database gewijzigd.",
									"Ceci va modifier les paramètres de connexion pour TOUS les utilisateurs de cette base de données.")))
					{
						// Declining the warning about all users goes back to the first question
						// instead of cancelling.
						continue;
					}

					tryAnotherLogin = false;

					using (AskSqlLoginAsAdmin fspass = new AskSqlLoginAsAdmin(SqlServer, MercatorDb, connString))
					{
						fspass.ShowDialog(Api.iw);
						return (fspass.DialogResult == System.Windows.Forms.DialogResult.OK);
					}
				}
				else
				{
					if (!Api.Answer(Api.Iif_langue(Api.ApiLangue,
									"Really connect to the database with an SQL login?",
									"Wilt U zeker de verbinding met de database maken via een SQL-login?",
									"Réellement se connecter à la base de données avec un login SQL ?")))
					{
						continue;
					}

					tryAnotherLogin = false;

					using (AskSqlLoginAsAdmin fspass = new AskSqlLoginAsAdmin(SqlServer, MercatorDb))
					{
						fspass.ShowDialog(Api.iw);
						if (fspass.DialogResult == System.Windows.Forms.DialogResult.OK)
						{
							// The dialog's connection is handed out already open and is adopted by
							// the caller as _connection.
							rescueConnection = fspass.Connection;
							rescueConnectionString = fspass.ConnString;
							return true;
						}
						else
							return false;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Resolves a dynamic SQL server name for the current values in Mercator.connection.
		/// <para/>See DynamicSqlServerConnector for instructions.
		/// <para/>This function will return your raw SQL server value, or a "dll:namespace:classname" to be dynamically resolved at this time, or will return null in case of error. Use Api.StopAnyAction?? to show the error to user.
		/// <para/>The LastSQlServer and LastIsDynamic properties will be set accordingly. 
		/// </summary>
		public static string GetDynamicSqlServer(DynamicSqlServerContext context, string repData, out string lastError)
		{
			// Overload that reads SqlServer from the folder's settings file before resolving it.
			IniFile mercIni = new IniFile(Api.AddBS(repData) + "Mercator.connection");
			string sqlServer = mercIni.IniReadValue("Mercator", "SqlServer").Trim();

			return GetDynamicSqlServer(context, sqlServer, repData, out lastError);

		}
		/// <summary>
		/// Resolves a dynamic SQL server name for the provided sqlServer string.
		/// <para/>This function will return your raw SQL server value, or a "dll:namespace:classname" to be dynamically resolved at this time, or will return null in case of error. Use Api.Stop to show the error to user.
		/// <para/>The LastSQlServer and LastIsDynamic properties will be set accordingly. 
		/// </summary>
		public static string GetDynamicSqlServer(string sqlServer, string repData)
		{
			string lastError;
			return GetDynamicSqlServer(DynamicSqlServerContext.Normal, sqlServer, repData, out lastError);
		}

		/// <summary>
		/// Resolves a dynamic SQL server name for the provided sqlServer string.
		/// <para/>This function will return your raw SQL server value, or a "dll:namespace:classname" to be dynamically resolved at this time, or will return null in case of error. Use Api.Stop to show the error to user.
		/// <para/>The LastSQlServer and LastIsDynamic properties will be set accordingly. 
		/// </summary>
		public static string GetDynamicSqlServer(DynamicSqlServerContext context, string sqlServer, string repData, out string lastError)
		{
			lastError = "";
			isLastSqlServerDynamic = false;
			string defaultSqlServer = null;

			string pathOfConnectionFile = "";

			// A value counts as a plug-in spec only when it contains ".DLL:" and splits on ':'
			// into exactly three non-empty parts. Example: "Conn.dll:My.Ns:Resolver". Anything
			// else is returned unchanged at the end.
			if (sqlServer.ToUpper().Contains(".DLL:") && sqlServer.Split(':').Length == 3 && sqlServer.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Length == 3)
			{
				// The upper-cased folder path keys a cache, so a folder's first resolved server is
				// reused for the rest of the process.
				string repKey = Api.AddBS(repData).ToUpper();
				lock (dicoDynamicSql)
				try
				{
					if (dicoDynamicSql.ContainsKey(repKey))
					{
						sqlServer = dicoDynamicSql[repKey];
						isLastSqlServerDynamic = true;
					}
					else
					{
						string[] parts = sqlServer.Split(':');

						// An optional "?server" suffix on the class part gives a fallback.
						// Example: "Resolver?SRV01" gives class "Resolver" and fallback "SRV01". A
						// leading or trailing '?' is not treated as a fallback.
						if (parts[2].Contains("?") && !parts[2].StartsWith("?") && !parts[2].EndsWith("?"))
						{
							defaultSqlServer = parts[2].Substring(parts[2].IndexOf("?") + 1);
							parts[2] = parts[2].Substring(0, parts[2].IndexOf("?"));
						}

						// A DLL name without a backslash is looked up in Api.PathOnC if the file
						// exists there. Otherwise it is looked up in the startup folder when the
						// assembly location is empty, or else in the executing assembly's folder.
						if (!parts[0].Contains("\\"))
						{
							if (!string.IsNullOrEmpty(Api.PathOnC) && File.Exists(Api.PathOnC + parts[0]))
								pathOfConnectionFile = Api.PathOnC;
							else if (string.IsNullOrEmpty(System.Reflection.Assembly.GetExecutingAssembly().Location))
								pathOfConnectionFile = Api.AddBS(System.Windows.Forms.Application.StartupPath);
							else
								pathOfConnectionFile = Api.AddBS(Api.JustPath(System.Reflection.Assembly.GetExecutingAssembly().Location));

							parts[0] = pathOfConnectionFile + parts[0];
						}

						// A missing DLL, a null instance or any exception falls back to the
						// default server when one was given, and caches it for the folder. Without
						// a fallback the result is null with lastError set.
						if (!File.Exists(parts[0]))
						{
							if (!string.IsNullOrEmpty(defaultSqlServer))
							{
								if (!dicoDynamicSql.ContainsKey(repKey))
									dicoDynamicSql.Add(repKey, defaultSqlServer);
								isLastSqlServerDynamic = true;
								return defaultSqlServer;
							}
							else
							{
								lastError = "DynamicSqlServerConnector error : " + sqlServer + " : assembly not found (" + parts[0] + ")";
								return null;
							}
						}

						var assembly = System.Reflection.Assembly.LoadFile(parts[0]);
						// Type lookup ignores case; the full name is namespace + "." + class.
						object o = assembly.CreateInstance(parts[1] + "." + parts[2], true);


						if (o == null)
						{
							if (!string.IsNullOrEmpty(defaultSqlServer))
							{
								if (!dicoDynamicSql.ContainsKey(repKey))
									dicoDynamicSql.Add(repKey, defaultSqlServer);
								isLastSqlServerDynamic = true;
								return defaultSqlServer;
							}
							else
							{
								lastError = "DynamicSqlServerConnector error : " + sqlServer + " : CreateInstance \"" + parts[1] + "." + parts[2] + "\" returned null !";
								return null;
							}
						}

						// A class that is not a DynamicSqlServerConnector fails this cast and is
						// handled by the catch, which uses the fallback if present.
						DynamicSqlServerConnector dyn = (DynamicSqlServerConnector)o;
						sqlServer = dyn.GetServer(context);

						dicoDynamicSql.Add(repKey, sqlServer);
						isLastSqlServerDynamic = true;
					}
				}
				catch (Exception ex)
				{
					if (!string.IsNullOrEmpty(defaultSqlServer))
					{
						if (!dicoDynamicSql.ContainsKey(repKey))
							dicoDynamicSql.Add(repKey, defaultSqlServer);
						isLastSqlServerDynamic = true;
						return defaultSqlServer;
					}
					else
					{
						lastError = "DynamicSqlServerConnector error : " + sqlServer + " in " + pathOfConnectionFile + " : " + ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
						return null;
					}
				}
			}

			// Non-plug-in values, and plug-in values after a cache hit or resolution, are returned
			// here.
			return sqlServer;
		}

		/// <summary>
		/// Plain Dictionary holding resolved servers per upper-cased folder path.
		/// </summary>
		private static Dictionary<string, string> dicoDynamicSql = new Dictionary<string, string>();

		/// <summary>
		/// Contextes dans lequels le GetDynamicSqlServer poura être appelé.
		/// </summary>
		public enum DynamicSqlServerContext
		{
			/// <summary>
			/// Client normal
			/// </summary>
			Normal,
			/// <summary>
			/// Client PDA
			/// </summary>
			Pda,
			/// <summary>
			/// Autre
			/// </summary>
			Other
		}
	}
}
