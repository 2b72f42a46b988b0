/*
 * Wraps a SQL Server connection and builds the connection settings it needs.
 * MercatorSqlConnectionIni gathers server, database and credentials from explicit values, an
 * existing builder or an ini file, and turns them into a SqlConnectionStringBuilder. Builders it
 * generates are cached in a static dictionary keyed by those settings. MercatorSqlConnection opens
 * a connection from such a builder or a connection string in its constructor and reports failure
 * through LastError instead of throwing, so callers check IsConnected first. When a certificate
 * thumbprint is set, the async builder method must run before the sync one, because only it loads
 * the certificate password part.
 */
using System.Data.Common;
using System.Text;

using Microsoft.Data.SqlClient;

using IxreLia;

using MercatorCore;
using JalreDex;

using ValreZo;

using System.Collections.Concurrent;

using ZalvoVex.PlatformDroid;

namespace MercatorApi;

public class MercatorSqlConnection : IDisposable
{
  protected string _repData;
  protected SqlConnection _connection;

  internal string? _extraInfo;

  public SqlConnection Connection
  {
    get { return _connection; }
  }

  public DbConnection SqlConnection
  {
    get { return _connection; }
  }

  /// <summary>
  /// Goes false only when the constructor's open failed and nulled the field; Dispose does not
  /// reset it.
  /// </summary>
  public bool IsConnected
  {
    get { return (_connection is not null); }
  }

  private string _lastError = "";

  public string LastError
  {
    get { return _lastError; }
  }

  private string _tempIdent = "";

  public string TempIdent
  {
    get { return _tempIdent; }
    set { _tempIdent = value; }
  }

  public static bool IsSqlAzure { get; set; } = false;

  private bool _maintainSqlConnectionOpen = false;

  public bool MaintainSqlConnectionOpen
  {
    get { return _maintainSqlConnectionOpen; }
    set { _maintainSqlConnectionOpen = value; }
  }

  private object? _tag = null;

  public object? Tag
  {
    get { return _tag; }
    set { _tag = value; }
  }

  private string? _tagString = null;

  public string? TagString
  {
    get { return _tagString; }
    set { _tagString = value; }
  }

  public static string LastSqlServer { get; private set; }

  public static bool IsLastSqlServerDynamic { get; private set; } = false;

  public static string LastComplSqlPwdDb { get; private set; }

  /// <summary>
  /// ApplicationName falls back to "MercatorCore"; with appendDataBase the database follows after a
  /// space, e.g. "MercatorCore Sales".
  /// </summary>
  private static SqlConnectionStringBuilder GetSqlConnectionStringBuilder(string dataSource, string dataBase, string userId, string password, string? applicationName, bool appendDataBase)
  {
    return new SqlConnectionStringBuilder
    {
      DataSource = dataSource,
      InitialCatalog = dataBase,
      UserID = userId,
      Password = password,
      ApplicationName = (applicationName ?? "MercatorCore") + ((appendDataBase) ? (" " + dataBase) : ""),
      TrustServerCertificate = true,
      Encrypt = false,
      ConnectTimeout = 4
    };
  }

  public MercatorSqlConnection(SqlConnectionStringBuilder sqlConnectionStringBuilder) : this(sqlConnectionStringBuilder, null, null) { }

  public MercatorSqlConnection(string connectionString) : this(null, null, connectionString) { }

  /// <summary>
  /// A non-null errorInIni is thrown so it takes the same catch path and lands in LastError;
  /// connectionString wins over the builder when both are given. Each failure nulls the connection
  /// and stores "message / inner message".
  /// </summary>
  private MercatorSqlConnection(SqlConnectionStringBuilder? sqlConnectionStringBuilder, string? errorInIni, string? connectionString)
  {
    // Runs before any SqlConnection is created, on every call of this constructor.
    DangerousTrustProvider.Register();
    try
    {
      if (errorInIni is not null) throw new ApplicationException(errorInIni);
      _connection = new SqlConnection(connectionString ?? sqlConnectionStringBuilder!.ConnectionString);
      _connection.Open();
    }
    catch (SqlException ex)
    {
      _connection = null;
      _lastError = "SqlException : " + ex.Message;
      if (ex.InnerException is not null) _lastError += " / " + ex.InnerException.Message;
    }
    catch (Exception ex)
    {
      _connection = null;
      _lastError = "SqlException : " + ex.Message;
      if (ex.InnerException is not null) _lastError += " / " + ex.InnerException.Message;
    }
  }

  /// <summary>
  /// Adopts an existing connection as is, without opening it; LastError stays empty.
  /// </summary>
  public MercatorSqlConnection(SqlConnection sqlConnection)
  {
    _connection = sqlConnection;
  }

  internal static string GetLastError() => "";

  public event EventHandler? Disposing;

  /// <summary>
  /// Disposing is raised only when this object actually closes the connection, and a failing Close
  /// is ignored so the connection is still disposed.
  /// </summary>
  public void Dispose()
  {
    // MaintainSqlConnectionOpen = true : Nothing to do ...
    if (!_maintainSqlConnectionOpen && _connection is not null)
    {
      Disposing?.Invoke(this, new EventArgs());
      try { _connection.Close(); } catch { }
      _connection.Dispose();
    }
  }

  /// <summary>
  /// Each read starts a new transaction, so the connection must be open and non-null.
  /// </summary>
  public DbTransaction BeginTransaction
  {
    get { return _connection.BeginTransaction(); }
  }
}

public class MercatorSqlConnectionIni
{
  public string? SqlServer { get; private set; }

  public string? DataBase { get; private set; }

  public string? ComplSqlPwdDb { get; private set; }

  public string? CertThumbPrint { get; private set; }

  /// <summary>
  /// A supplied builder is keyed by a hash of its text; otherwise the parts are joined, e.g.
  /// "srv|db|x|null" when no thumbprint is set.
  /// </summary>
  private string? key
  {
    get
    {
      return (_sqlConnectionStringBuilder is not null) ?
        Api.Xsha256(_sqlConnectionStringBuilder.ToString(), Encoding.UTF8)
        :
        SqlServer + "|" + DataBase + "|" + ComplSqlPwdDb + "|" + (CertThumbPrint ?? "null");
    }
  }

  private SqlConnectionStringBuilder? _sqlConnectionStringBuilder;

  /// <summary>
  /// Shared by all instances, so equal settings reuse one builder, including any certificate
  /// password part; the same object is handed to every caller, so changes to it are seen by all.
  /// </summary>
  private static ConcurrentDictionary<string, SqlConnectionStringBuilder> _listOfSqlConnectionStringBuilder = new();

  public string? Error { get; private set; } = null;

  public MercatorSqlConnectionIni(string sqlServer, string dataBase, string complSqlPwdDb, string? certThumbPrint = null)
  {
    SqlServer = sqlServer; DataBase = dataBase; ComplSqlPwdDb = complSqlPwdDb; this.CertThumbPrint = certThumbPrint;
  }

  /// <summary>
  /// Mutates the caller's builder: trust and encryption are set only when absent, while timeout and
  /// application name are always overwritten. ComplSqlPwdDb and CertThumbPrint stay null.
  /// </summary>
  public MercatorSqlConnectionIni(SqlConnectionStringBuilder sqlConnectionStringBuilder)
  {
    _sqlConnectionStringBuilder = sqlConnectionStringBuilder;
    SqlServer                   = sqlConnectionStringBuilder.DataSource;
    DataBase                    = sqlConnectionStringBuilder.InitialCatalog;
    if (!sqlConnectionStringBuilder.ShouldSerialize("Trust Server Certificate")) sqlConnectionStringBuilder.TrustServerCertificate = true;
    if (!sqlConnectionStringBuilder.ShouldSerialize("Encrypt")) sqlConnectionStringBuilder.Encrypt = false;
    sqlConnectionStringBuilder.ConnectTimeout           = 4;
    sqlConnectionStringBuilder.ApplicationName          = "MercatorCore";
  }

  /// <summary>
  /// With ConnectionString set, ComplSqlPwdDb and CertThumbPrint stay null; otherwise they are read
  /// for password generation. Problems go to Error, and if no builder was parsed the Get methods
  /// fall back to generating one from SqlServer and DataBase.
  /// </summary>
  public MercatorSqlConnectionIni(IniFile ini)
  {
    SqlServer = ini.IniReadValue("Mercator", nameof(this.SqlServer)).Trim();
    DataBase = ini.IniReadValue("Mercator", nameof(this.DataBase)).Trim();
    if (!string.IsNullOrWhiteSpace(ini.IniReadValue("Mercator", "ConnectionString")))
    {
      string strConnectionStringWithoutPwd = ini.IniReadValue("Mercator", "ConnectionString").Trim();
      string strEncryptedPasword = ini.IniReadValue("Mercator", "EncryptedPassword").Trim();
      string strPasword = ini.IniReadValue("Mercator", "Password").Trim();
      if (strEncryptedPasword == string.Empty && strPasword == string.Empty)
      {
        Error = "When ConnectionString is defined in Mercator.connection, Password or EncryptedPassword must exist and be not empty!";
      }
      else
      {
        try
        {
          // The finally block clears the key again even after the early return on a decrypt
          // failure.
          CryptorEngine.SecurityKey = "<security-key>";
          // A plain password is encrypted once, saved back, and the plain value replaced with a
          // placeholder, so later loads take the encrypted path.
          if (strEncryptedPasword == string.Empty)
          {
            // Crypter et sauver le mot de passe :
            strEncryptedPasword = CryptorEngine.Encrypt(strPasword, false);
            ini.IniWriteValue("Mercator", "EncryptedPassword", strEncryptedPasword);
            ini.IniWriteValue("Mercator", "Password", "xxxxxxxx");
          }
          string strClearPassword;
          try
          {
            strClearPassword = CryptorEngine.Decrypt(strEncryptedPasword, false);
          }
          catch (Exception ex)
          {
            Error = "Error when decrypting password for ConnectionString in Mercator.connection! (" + ex.Message + ")";
            return;
          }
          try
          {
            // A ';' is added only when missing, so "Server=a" becomes
            // "Server=a;pwd=...;App=MercatorMajuroConnection;".
            _sqlConnectionStringBuilder = new SqlConnectionStringBuilder(strConnectionStringWithoutPwd + (strConnectionStringWithoutPwd.EndsWith(";") ? "" : ";") + "pwd=" + strClearPassword + ";App=MercatorMajuroConnection;");
          }
          catch (Exception ex)
          {
            // The message repeats the connection string with the password masked.
            Error = "Unable to parse \"" + strConnectionStringWithoutPwd + (strConnectionStringWithoutPwd.EndsWith(";") ? "" : ";") + "pwd=xxxxxxxxx;App=MercatorMajuroConnection;\" : " + ex.Message;
          }
        }
        finally
        {
          CryptorEngine.SecurityKey = "";
        }
      }
    }
    else
    {
      ComplSqlPwdDb = ini.IniReadValue("Mercator", nameof(this.ComplSqlPwdDb)).Trim();
      CertThumbPrint = ini.IniReadValue("Mercator", nameof(this.CertThumbPrint)).Trim();
    }
  }

  private SqlConnectionStringBuilder? SqlConnectionStringBuilder()
  {
    var zut = DataBase;
    string strPwd;
    // The login password is derived from the database name, which also serves as the UserID below.
    strPwd = Api.DerivePassword(zut!, Api.PatternPart(1) + Api.PatternPart(2) + Api.PatternPart(1) + Api.PatternPart(0) + Api.PatternPart(1) + Api.PatternPart(2) + Api.PatternPart(4) + Api.PatternPart(0) + Api.PatternPart(2) + Api.PatternPart(1));
    // Quotes and semicolons are stripped from the derived value before ComplSqlPwdDb is appended.
    strPwd = strPwd.Replace("'", "").Replace(";", "") + ComplSqlPwdDb;
    return new SqlConnectionStringBuilder
    {
      DataSource = SqlServer,
      InitialCatalog = DataBase,
      UserID = DataBase,
      Password = strPwd,
      ApplicationName = "MercatorCore",
      TrustServerCertificate = true,
      Encrypt = false,
      ConnectTimeout = 4
    };
  }

  /// <summary>
  /// Lookup order is the instance builder, then the shared cache, then a fresh build. With a
  /// thumbprint, the certificate step's result is appended to the password.
  /// </summary>
  public async Task<SqlConnectionStringBuilder?> GetSqlConnectionStringBuilderAsync()
  {
    if (_sqlConnectionStringBuilder is not null) return _sqlConnectionStringBuilder;
    if (_listOfSqlConnectionStringBuilder.TryGetValue(key!, out SqlConnectionStringBuilder? sqlConnectionStringBuilderSaved)) return sqlConnectionStringBuilderSaved;
    var sqlConnectionStringBuilder = SqlConnectionStringBuilder();
    if (!string.IsNullOrEmpty(CertThumbPrint))
    {
      var manager = new MercatorCertificateManager();
      var pwd = await manager.LoadClientCertificateChainAsync(CertThumbPrint, DataBase!, ComplSqlPwdDb!);
      // A reply such as "ERROR:not found" puts "not found" in Error and returns null without
      // caching anything.
      if (pwd.StartsWith("ERROR:")) { Error = pwd[6..]; return null; }
      sqlConnectionStringBuilder!.Password += pwd;
    }
    _listOfSqlConnectionStringBuilder.AddOrUpdate(key!, sqlConnectionStringBuilder!);
    return sqlConnectionStringBuilder;
  }

  /// <summary>
  /// With a thumbprint this only succeeds once the async method has cached a builder for the same
  /// key; otherwise it sets Error and returns null.
  /// </summary>
  public SqlConnectionStringBuilder? GetSqlConnectionStringBuilder()
  {
    if (_sqlConnectionStringBuilder is not null) return _sqlConnectionStringBuilder;
    else
    {
      if (_listOfSqlConnectionStringBuilder.TryGetValue(key!, out SqlConnectionStringBuilder? sqlConnectionStringBuilderSaved)) return sqlConnectionStringBuilderSaved;
      var sqlConnectionStringBuilder = SqlConnectionStringBuilder();
      if (!string.IsNullOrEmpty(CertThumbPrint))
      {
        Error = "If CertThumbPrint is not null or empty, the first SQL connection should be done asynchronously, in order to let the user select the SSL certificate!";
        return null;
      }
      else
      {
        _listOfSqlConnectionStringBuilder.AddOrUpdate(key!, sqlConnectionStringBuilder!);
        return sqlConnectionStringBuilder;
      }
    }
  }

  /// <summary>
  /// The first hex digit of seed (0 to 15) selects the leading marker, the positions to alter and
  /// the surround letter; an empty or non-hex seed throws. For seed "A1" i is 10, giving '-', [18,
  /// 25, 38, 43] and 'U'.
  /// </summary>
  internal static string GetRepData(string prefix, string middle, string seed)
  {
    byte i = (byte)Convert.ToInt32(seed.Substring(0, 1), 16);
    char charForChange;
    char charForFinalSurround;
    int[] arrayOfPoses;
    if (i < 3)
    {
      charForChange = '*';
      arrayOfPoses = [12, 22, 35];
      charForFinalSurround = 'X';
    }
    else
    if (i < 5)
    {
      charForChange = '$';
      arrayOfPoses = [4, 9, 17, 31, 42];
      charForFinalSurround = 'Y';
    }
    else
    if (i < 7)
    {
      charForChange = '!';
      arrayOfPoses = [3, 12, 22, 37, 48];
      charForFinalSurround = 'Z';
    }
    else
    if (i < 9)
    {
      charForChange = '&';
      arrayOfPoses = [16, 19, 33, 41];
      charForFinalSurround = 'T';
    }
    else
    if (i < 11)
    {
      charForChange = '-';
      arrayOfPoses = [18, 25, 38, 43];
      charForFinalSurround = 'U';
    }
    else
    if (i < 13)
    {
      charForChange = '+';
      arrayOfPoses = [7, 14, 31, 46];
      charForFinalSurround = 'W';
    }
    else
    {
      charForChange = '#';
      arrayOfPoses = [5, 18, 21, 29, 40];
      charForFinalSurround = 'Q';
    }
    StringBuilder sb;
    // The working text is the Base64 form of the wrapped input, passed to Api.Repeat with 50; it
    // must be longer than the largest chosen position or the indexing below throws.
    sb = new StringBuilder(Api.Repeat(Api.Encod64("$" + prefix + "*" + middle + "|" + seed + "%#")!, 50));
    int pos = prefix.Length;
    int pofo = 5;
    // Every pass writes the uppercased character at pose into the same slot prefix.Length, so only
    // the last pose's character stays there. pofo counts down from 5, alternating lower and upper
    // surround letters: for i 10, sb[23]='u', sb[29]='U', sb[41]='u', sb[45]='U', and once pofo
    // reaches 1 no more letters are written.
    foreach (int pose in arrayOfPoses)
    {
      sb[pos] = char.ToUpper(sb[pose]);
      if (pose + pofo < sb.Length && pofo > 1 && (pofo % 2 == 0))
      {
        sb[pose + pofo] = charForFinalSurround;
        pofo--;
      }
      else
      if (pose + pofo < sb.Length && pofo > 1 && (pofo % 2 != 0))
      {
        sb[pose + pofo] = char.ToLower(charForFinalSurround);
        pofo--;
      }
    }
    // The marker adds one character in front, so the result is one longer than the built text.
    return charForChange + sb.ToString();
  }
}
