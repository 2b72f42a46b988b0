/*
 * Produces SqlConnectionStringBuilder objects for the SQL Server database from explicit values, a
 * ready builder, or the Mercator section of an INI file, and wraps SqlParameter objects for XML
 * serialization. When the INI holds a ConnectionString, the constructor decrypts the password,
 * writing an encrypted copy back if only a clear one was given, and keeps the parsed builder.
 * Otherwise it keeps ComplSqlPwdDb and CertThumbPrint for later. GetSqlConnectionStringBuilder
 * then returns the kept builder as is, or it derives the password from the database name,
 * ComplSqlPwdDb and an optional certificate-based suffix and caches the result in a dictionary
 * shared across instances. Failures are reported through Error, not thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using JalreDex;
using System.IO.Compression;
using System.Text.Json;
using System.Drawing;
using System.Xml.Serialization;
using Ionic.Zip;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using static MercatorApi.Api;
using ValreZo;
using Bevel;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.DirectoryServices.AccountManagement;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.ComponentModel;
using System.Security.Policy;

namespace MercatorApi
{
	public class MercatorSqlConnectionIni
	{
		public string SqlServer { get; private set; }
		public string DataBase { get; private set; }
		public string ComplSqlPwdDb { get; private set; }
		public string CertThumbPrint { get; private set; }
		/// <summary>
		/// Process-wide cache of derived builders, shared by every instance and thread. An entry is
		/// added only after the certificate check has passed, so a failed check is retried on the
		/// next call.
		/// </summary>
		private static ConcurrentDictionary<string, SqlConnectionStringBuilder> dicoCache = new ConcurrentDictionary<string, SqlConnectionStringBuilder>();
		/// <summary>
		/// Example: server srv, database DB, ComplSqlPwdDb abc and no thumbprint give
		/// "srv|DB|abc|null". When a builder is held, the key is instead Xsha256 of the builder's
		/// text in UTF-8.
		/// </summary>
		private string key => sqlConnectionStringBuilderPassedInConstructor != null ? Xsha256(sqlConnectionStringBuilderPassedInConstructor.ToString(), Encoding.UTF8) : SqlServer + "|" + DataBase + "|" + ComplSqlPwdDb + "|" + (CertThumbPrint ?? "null");
		/// <summary>
		/// Holds the problem found by the INI constructor or by the certificate check. Callers must
		/// read it when a builder comes back null.
		/// </summary>
		public string Error { get; private set; }

		public MercatorSqlConnectionIni(string sqlServer, string dataBase, string complSqlPwdDb, string certThumbPrint = null)
		{
			SqlServer = sqlServer;
			DataBase = dataBase;
			ComplSqlPwdDb = complSqlPwdDb;
			CertThumbPrint = certThumbPrint;
		}

		/// <summary>
		/// Set by the builder constructor or by a parsed INI ConnectionString. When it is non-null,
		/// GetSqlConnectionStringBuilder returns it directly and skips both the cache and the
		/// certificate check.
		/// </summary>
		private SqlConnectionStringBuilder sqlConnectionStringBuilderPassedInConstructor = null;
		public MercatorSqlConnectionIni(SqlConnectionStringBuilder sqlConnectionStringBuilder)
		{
			sqlConnectionStringBuilderPassedInConstructor = sqlConnectionStringBuilder;
			SqlServer = sqlConnectionStringBuilder.DataSource;
			DataBase = sqlConnectionStringBuilder.InitialCatalog;
			// The caller's builder object is stored and changed in place, so the caller also sees
			// the TrustServerCertificate value, the 4-second timeout and the application name set
			// here.
			sqlConnectionStringBuilder.TrustServerCertificate = true;
			sqlConnectionStringBuilder.ConnectTimeout = 4;
			sqlConnectionStringBuilder.ApplicationName = "MercatorCore";
		}

		public MercatorSqlConnectionIni(string[] iniLines) : this(new IxreLia.IniFile(iniLines)) { }
		public MercatorSqlConnectionIni(IxreLia.IniFile ini)
		{
			// Server and database are read in both modes, so SqlServer and DataBase are filled
			// even when the ConnectionString path supplies the builder.
			SqlServer = ini.IniReadValue("Mercator", "SqlServer").Trim();
			DataBase = ini.IniReadValue("Mercator", "DataBase").Trim();
			// A non-blank ConnectionString switches to direct mode: the builder comes from that
			// string plus the decrypted password, and ComplSqlPwdDb and CertThumbPrint stay null.
			if (!string.IsNullOrWhiteSpace(ini.IniReadValue("Mercator", "ConnectionString")))
			{
				var connectionString = ini.IniReadValue("Mercator", "ConnectionString").Trim();
				var pwdEncrypted = ini.IniReadValue("Mercator", "EncryptedPassword").Trim();
				var pwdClear = ini.IniReadValue("Mercator", "Password").Trim();
				// Without any password the constructor stops with only Error set, and the builder
				// stays null.
				if (pwdEncrypted == "" && pwdClear == "")
				{
					Error = "When ConnectionString is defined in Mercator.connection, Password or EncryptedPassword must exist and be not empty!";
					return;
				}
				try
				{
					// The engine's key is static state, so it is set only around the encrypt and
					// decrypt calls. It is cleared in the finally block, which also runs on the
					// early return below.
					JalreDex.CryptorEngine.SecurityKey = "MercatorConnectionKey24!";
					if (pwdEncrypted == "")
					{
						// A clear-text password is encrypted once and written back, and the clear
						// entry is overwritten with a mask, so the next load takes the encrypted
						// branch.
						pwdEncrypted = JalreDex.CryptorEngine.Encrypt(pwdClear, false);
						ini.IniWriteValue("Mercator", "EncryptedPassword", pwdEncrypted);
						ini.IniWriteValue("Mercator", "Password", "xxxxxxxx");
					}

					string pwdDec;
					try
					{
						pwdDec = JalreDex.CryptorEngine.Decrypt(pwdEncrypted, false);
					}
					catch (Exception ex)
					{
						Error = $"Error when decrypting password for ConnectionString in Mercator.connection! ({ex.Message})";
						return;
					}
					try
					{
						// Example: "Server=s;Database=d" becomes
						// "Server=s;Database=d;App=MercatorMajuroConnection;" and the decrypted
						// password is then set through Password. A string that
						// already ends with a semicolon gets no second one.
						sqlConnectionStringBuilderPassedInConstructor = new SqlConnectionStringBuilder($"{connectionString}{(!connectionString.EndsWith(";") ? ";" : "")}App=MercatorMajuroConnection;") { Password = pwdDec };
					}
					catch (Exception ex)
					{
						// The error text repeats the string with the password masked, and the
						// builder stays null on this path.
						Error = $"Unable to parse \"{connectionString}{(!connectionString.EndsWith(";") ? ";" : "")}pwd=xxxxxxxxx;App=MercatorMajuroConnection;\" : {ex.Message}";
					}
				}
				finally
				{
					JalreDex.CryptorEngine.SecurityKey = "";
				}
			}
			else
			{
				ComplSqlPwdDb = ini.IniReadValue("Mercator", "ComplSqlPwdDb").Trim();
				CertThumbPrint = ini.IniReadValue("Mercator", "CertThumbPrint").Trim();
			}
		}

		private SqlConnectionStringBuilder getBaseSqlConnectionStringBuilder()
		{
			// The base password is CryptStrInternal of the database name with a fixed key
			// assembled from ChrInternal codes, so it depends only on DataBase.
			var toto = CryptStrInternal(DataBase, ChrInternal(1) + ChrInternal(2) + ChrInternal(1) + ChrInternal(0) + ChrInternal(1) + ChrInternal(2) + ChrInternal(4) + ChrInternal(0) + ChrInternal(2) + ChrInternal(1));
			// Quotes and semicolons are removed from the scrambled part before ComplSqlPwdDb is
			// appended. The SQL login is the database name itself.
			toto = toto.Replace("'", "").Replace(";", "") + ComplSqlPwdDb;
			return new SqlConnectionStringBuilder()
			{
				DataSource = SqlServer
				,
				InitialCatalog = DataBase
				,
				UserID = DataBase
				,
				Password = toto
				,
				ApplicationName = "MercatorCore"
				,
				TrustServerCertificate = true
				,
				ConnectTimeout = 4
			};
		}
		/// <summary>
		/// Order matters: a held builder wins, then the cache, then a fresh derivation. The result
		/// is a shared object, so a caller that edits it changes it for every later caller with the
		/// same key.
		/// </summary>
		public SqlConnectionStringBuilder GetSqlConnectionStringBuilder()
		{
			if (sqlConnectionStringBuilderPassedInConstructor != null)
				return sqlConnectionStringBuilderPassedInConstructor;

			if (dicoCache.TryGetValue(key, out var cachedResult))
				return cachedResult;

			var toto = getBaseSqlConnectionStringBuilder();
			if (!string.IsNullOrEmpty(CertThumbPrint))
			{
				// The certificate must be in the current user's personal store and must have an
				// RSA private key. On failure Error gets the message, null is returned and nothing
				// is cached.
				Error = CheckCertifWindows(StoreLocation.CurrentUser, CertThumbPrint);
				if (Error != null)
					return null;
				// The server-side password is therefore the scrambled base, then ComplSqlPwdDb,
				// then the certificate suffix.
				toto.Password += GetExtraPasswordFromCertif(DataBase, ComplSqlPwdDb, CertThumbPrint);
			}
			dicoCache.AddOrUpdate(key, toto);
			return toto;
		}

		/// <summary>
		/// Cette méthode vérifie la présence d'un certificat dans la CAPI a utiliser pour la connection SQL :
		/// Si le certificat ou sa clé privée n'existe pas, un message d'erreur est renvoyé, sinon null.
		/// </summary>
		/// <param name="storeLocation">CurrentUser : Certificat de l'utilisateur en cours (Personal). LocalMachine : Certificat de la machine (webserveur, sql-server). Petit bémol, les droits doit être ajouter en conséquence.</param>
		internal static string CheckCertifWindows(StoreLocation storeLocation, string thumbPrint)
		{
			using (X509Store store = new X509Store(StoreName.My, storeLocation))
			{
				store.Open(OpenFlags.ReadOnly);
				// Takes the first certificate in the personal store whose thumbprint matches,
				// ignoring case. The store is closed at once, and only the found certificate
				// object is used afterwards.
				using (var certif = store.Certificates.OfType<X509Certificate2>().FirstOrDefault(c => c.Thumbprint.Equals(thumbPrint, StringComparison.InvariantCultureIgnoreCase)))
				{
					store.Close();
					if (certif == null)
					{
						return $"Certificate for SQL connection with thumbprint \"{thumbPrint}\" not found in personal store of current user!";
					}
					string err = null;
					try
					{
						// The key object is disposed immediately, because only its presence
						// matters. Any exception thrown while getting it becomes the error text.
						using (var rsa = certif.GetRSAPrivateKey())
						{
							if (rsa == null)
								err = "GetRSAPrivateKey on certificate returned a null value";
						}
					}
					catch (Exception ex)
					{
						err = ex.Message;
					}
					if (err != null)
					{
						return $"Private key of certificate for SQL connection with thumbprint \"{thumbPrint}\" not found : {err}";
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Générer un mot de passe supplémentaire à concaténer au mot de passe du dictionnaire SQL, 
		/// à partir de la base de donnée, du nom complémentaire du mot de passe du dictionnaire SQL et du thumbprint du certificat pour le SQL.
		/// Le mot de passe est censé être invariant!!!
		/// </summary>
		internal static string GetExtraPasswordFromCertif(string dataBase, string complSqlPwdDb, string thumbPrint)
		{
			// Only the first thumbprint character is used, read as one hex digit from 0 to 15. It
			// picks the leading symbol, the positions to modify and the letter to insert. A
			// non-hex first character makes Convert.ToInt32 throw.
			byte indexFromThumbprint = (byte)Convert.ToInt32(thumbPrint.Substring(0, 1), 16);    // premier caractère du thumbprint en hexadécimal
			char extraInitial;
			int[] lstIndexToTouchUp;
			char toUpper;
			if (indexFromThumbprint < 3)    // de 0 à 2
			{
				extraInitial = '*';
				lstIndexToTouchUp = new int[] { 12, 22, 35 };
				toUpper = 'X';
			}
			else if (indexFromThumbprint < 5)  // de 3 à 4
			{
				extraInitial = '$';
				lstIndexToTouchUp = new int[] { 4, 9, 17, 31, 42 };
				toUpper = 'Y';
			}
			else if (indexFromThumbprint < 7)  // de 5 à 6
			{
				extraInitial = '!';
				lstIndexToTouchUp = new int[] { 3, 12, 22, 37, 48 };
				toUpper = 'Z';
			}
			else if (indexFromThumbprint < 9)  // de 7 à 8
			{
				extraInitial = '&';
				lstIndexToTouchUp = new int[] { 16, 19, 33, 41 };
				toUpper = 'T';
			}
			else if (indexFromThumbprint < 11)  // de 9 à 10
			{
				extraInitial = '-';
				lstIndexToTouchUp = new int[] { 18, 25, 38, 43 };
				toUpper = 'U';
			}
			else if (indexFromThumbprint < 13)  // de 11 à 12
			{
				extraInitial = '+';
				lstIndexToTouchUp = new int[] { 7, 14, 31, 46 };
				toUpper = 'W';
			}
			else                                // de 13 à F
			{
				extraInitial = '#';
				lstIndexToTouchUp = new int[] { 5, 18, 21, 29, 40 };
				toUpper = 'Q';
			}
			StringBuilder extraPassword;
			// The base text is LeftInternal, with length 50, of Xsha256Internal over the database
			// name, ComplSqlPwdDb and thumbprint joined with fixed separators.
			if (indexFromThumbprint < 128)
				extraPassword = new StringBuilder(LeftInternal(Xsha256Internal("$" + dataBase + "*" + complSqlPwdDb + "|" + thumbPrint + "%#"), 50));
			else
				extraPassword = new StringBuilder(RightInternal(Xsha256Internal("$" + dataBase + "*" + complSqlPwdDb + "|" + thumbPrint + "%#"), 50));
			// len is the length of the database name and is the index written on every pass, so it
			// must be less than the length of the base text or the indexer throws.
			var len = dataBase.Length;
			var plus = 5;
			foreach (var j in lstIndexToTouchUp)
			{
				// Each pass copies the character at position j, upper-cased, into index len. Later
				// passes overwrite it, so the last position in the list decides that character.
				extraPassword[len] = char.ToUpper(extraPassword[j]);
				// plus starts at 5 and drops by one each time a letter is placed, alternating
				// lower case (odd plus) and upper case (even plus) until it reaches 1. Example for
				// first digit A (10): positions 18, 25, 38, 43 and letter U put u at 23, U at 29,
				// u at 41 and U at 45.
				if (j + plus < extraPassword.Length && plus > 1 && plus % 2 == 0)
				{
					extraPassword[j + plus] = toUpper;
					plus--;
				}
				else if (j + plus < extraPassword.Length && plus > 1 && plus % 2 != 0)
				{
					extraPassword[j + plus] = char.ToLower(toUpper);
					plus--;
				}
			}
			// The leading symbol is prefixed, making the suffix one character longer than the base
			// text. Because the suffix becomes part of the SQL password, changing any table or
			// step here changes the password the server expects.
			return extraInitial + extraPassword.ToString();
		}
	}

	/// <summary>
	/// Classe permettant de transmettre des paramètres de type MercatorSqlParam avec des opérations SQL
	/// </summary>
	[Serializable()]
	public class MercatorSqlParam
	{
		/// <summary>
		/// variable interne à l'utilisation de la classe
		/// </summary>
		[XmlIgnore]
		public SqlParameter pSql;

		/// <summary>
		/// Construit un paramètre de type MercatorSqlParam avec des valeurs nulles
		/// </summary>
		public MercatorSqlParam()
		{
			pSql = new SqlParameter();
		}

		/// <summary>
		/// Construit un paramètre de type MercatorSqlParam avec un nom et un objet de type SqlParameter correspondant
		/// </summary>
		/// <param name="name">Le nom du paramètre</param>
		/// <param name="value">La valeur du paramètre</param>
		public MercatorSqlParam(string name, object value)
		{
			pSql = new SqlParameter(name, value);
		}

		/// <summary>
		/// Construit un paramètre de type MercatorSqlParam avec un nom et un type donnés
		/// </summary>
		/// <param name="name">Le nom du paramètre</param>
		/// <param name="value">La valeur du paramètre</param>
		/// <param name="type">Le type du paramètre, comme un type SqlDbType</param>
		public MercatorSqlParam(string name, object value, SqlDbType type)
		{
			pSql = new SqlParameter(name, type);
			pSql.Value = value;
			// Char and VarChar parameters whose value is null, DBNull or empty get an explicit
			// size of 1, whatever size the value would suggest.
			if ((type == SqlDbType.Char || type == SqlDbType.VarChar) && (value == DBNull.Value || value == null || value.ToString() == ""))
				pSql.Size = 1;
		}
		/// <summary>
		/// Construit un paramètre de type MercatorSqlParam avec un nom, un type avec une longueur donnés
		/// </summary>
		/// <param name="name">Le nom du paramètre</param>
		/// <param name="value">La valeur du paramètre</param>
		/// <param name="type">Le type du paramètre, comme un type SqlDbType</param>
		/// <param name="size">La longueur du paramètre (pour les chaînes de caractères)</param>
		public MercatorSqlParam(string name, object value, SqlDbType type, int size)
		{
			pSql = new SqlParameter(name, type, size);
			pSql.Value = value;
		}

		/// <summary>
		/// Keeps the given SqlParameter itself, so changes made through this wrapper or through the
		/// original affect the same object.
		/// </summary>
		public MercatorSqlParam(SqlParameter sqlParameter)
		{
			pSql = sqlParameter;
		}



		/// <summary>
		/// Valeur du nom du paramètre
		/// </summary>
		public string ParameterName
		{
			// Each property forwards to pSql. Because pSql is excluded from XML serialization,
			// these properties are what gets written and read back, and the parameterless
			// constructor supplies the SqlParameter they fill.
			get { return pSql.ParameterName; }
			set { pSql.ParameterName = value; }
		}

		/// <summary>
		/// Valeur du type DbType du paramètre
		/// </summary>
		public System.Data.DbType DbType
		{
			get { return pSql.DbType; }
			set { pSql.DbType = value; }
		}

		/// <summary>
		/// Valeur de la longueur du paramètre (pour les chaînes de caractères)
		/// </summary>
		public int Size
		{
			get { return pSql.Size; }
			set { pSql.Size = value; }
		}

		/// <summary>
		/// Valeur de la valeur du paramètre
		/// </summary>
		public object Value
		{
			get { return pSql.Value; }
			set { pSql.Value = value; }
		}
	}
}
