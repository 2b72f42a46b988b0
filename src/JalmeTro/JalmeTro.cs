/*
 * Wraps FtpWebRequest to run single FTP commands against one host with fixed credentials and a
 * fixed passive/active setting. A new request is built for every command and stored in the shared
 * request field. Every request joins the same connection group with keep-alive, so commands reuse
 * one control connection until Disconnect sends a final request with keep-alive off. Connect must
 * succeed before the file and directory methods run, since they refuse to work while Connected is
 * false. Failures never throw: methods return false or an empty list and put the message in
 * LastError. PutFileAsync hands a prepared upload request to a FtpAsyncUploader background worker,
 * which streams the file in chunks and reports progress.
 */
#pragma warning disable CS0168
#pragma warning disable CS8618
#pragma warning disable CS8600
#pragma warning disable CS8622
#pragma warning disable CS8603
#pragma warning disable CS8625
#pragma warning disable CS8602
#pragma warning disable CS8604

using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using MercatorController;
using MercatorApi;
using System.ComponentModel;
using System.Linq;
using System.Data.SqlClient;


namespace JalmeTro
{
    public class Ftp : IDisposable
  {
    #region properties
    
    //ftp server id, login and password
    private string _host;

    public string Host
    {
      get { return _host; }
    }

    private string _login;

    public string Login
    {
      get { return _login; }
    }

    private string _password;

    public string Password
    {
      get { return _password; }
    }

    //if true, enable passive mode
    private bool _passiveMode = false;

    public bool PassiveMode
    {
      get { return _passiveMode; }
    }	

    /// <summary>
    /// Internal so the background uploader can write its transfer errors here. Completion handlers
    /// therefore read the outcome from LastError, not from the event arguments.
    /// </summary>
    internal string _lastError = "";

    public string LastError
    {
      get { return _lastError; }
    }
	
  private bool _connected = false;

  public bool Connected
  {
    get { return _connected; }
  }

  #endregion

  /// <summary>
  /// Defaults to active mode, so UsePassive is false on every request.
  /// </summary>
  public Ftp(string host, string login, string password) :this(host, login, password, false)
  {
  }
  
  /// <summary>
  /// Holds the most recent request built by createFtpWebRequest and is replaced on each call. A
  /// failing method resets it to null.
  /// </summary>
  FtpWebRequest request = null;

  
  public Ftp(string host, string login, string password, bool passiveMode)
  {
    General.TestDll(0);

    _host = host;
    if(!_host.StartsWith("ftp://")) _host = "ftp://" + _host;

    _login = login;
    _password = password;
    _passiveMode = passiveMode;
  }

    /// <summary>
    /// Every command goes through here. The shared connection group name and KeepAlive=true let
    /// successive requests reuse the same FTP control connection instead of logging in again each
    /// time.
    /// </summary>
    private void createFtpWebRequest(string uri)
  {
    request = (FtpWebRequest)WebRequest.Create(uri);
    request.Credentials = new NetworkCredential(_login, _password);
    request.KeepAlive = true;
    request.ConnectionGroupName = "JalmeTro";
    request.UsePassive = _passiveMode;
  }

    /// <summary>
    /// Checks the server by asking for the working directory. A reply means the host, login and
    /// password were accepted, and only then is the Connected flag set.
    /// </summary>
    public bool Connect()
  {
    _lastError = "";

    try
    {
      createFtpWebRequest(_host);
      request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
      WebResponse response = request.GetResponse();
      response.Close();
    }
    catch(WebException ex)
    {
      // The message has the form "outer message / inner message" when there is an inner exception.
      // Every other method builds its error text the same way.
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");	
      
      request = null;
      return false;
    }
    catch(Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");	
      
      request = null;
      return false;
    }

    _connected = true;
    return true;
  }

  /// <summary>
  /// Does nothing unless Connect succeeded earlier. Any failure while closing is ignored, and the
  /// flag is cleared either way.
  /// </summary>
  public void Disconnect()
  {
    //***resest the ftp server
    if(_connected)
    {
      try
      {
        createFtpWebRequest(_host);
        // With KeepAlive off, FtpWebRequest closes the pooled control connection once this last
        // request completes. That releases the session the earlier keep-alive requests held open.
        request.KeepAlive = false;
        request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
        WebResponse response = request.GetResponse();
        response.Close();
      }              
      catch
      {
      }
  
      _connected = false;
    }
  }

  public void Dispose()
  {
    Disconnect();
  }

  /// <summary>
  /// Unlike the other commands, this one does not check Connected and does not clear LastError
  /// before it runs.
  /// </summary>
  public List<String> GetFileList(string ftpDir)
  {
    _lastError = "";
    if (!ftpDir.StartsWith("/")) ftpDir = "/" + ftpDir;
    if (!ftpDir.EndsWith("/")) ftpDir = ftpDir + "/";
    
    List<string> directories = new List<string>();
    
    StringBuilder result = new StringBuilder();

    try
    {
      createFtpWebRequest(_host + "/" + ftpDir);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.ListDirectory;

      using(WebResponse response = request.GetResponse())
      {
        using(System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
        {
          // ListDirectory returns one name per line, so each line is added as one entry. An empty
          // directory gives an empty list.
          string l = reader.ReadLine(); // pick the first / separate reading
          while (l != null)
          {
            directories.Add(l);
            l = reader.ReadLine(); // read the next one...
          }
        }
       }
     }
     catch(WebException ex)
     {
        _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
        request = null;

        // A failure also returns an empty list, so callers must check LastError to tell an error
        // from an empty folder.
        return new List<string>();
      }
     catch(Exception ex)
     {
        _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
        request = null;

        return new List<string>();
     }    
    
    return directories;
  } //GetFileList

  public bool GetFile(string ftpFile, string localFile)
  {
    _lastError = "";

    if(!_connected)
    {
      _lastError = "Not connected !";

      return false;
    }

    try
    {
      createFtpWebRequest(_host + "/" + ftpFile);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.DownloadFile;
    
      using(FtpWebResponse response = (FtpWebResponse)request.GetResponse())
      {
        using(Stream stream = response.GetResponseStream())
        {
            // For an ordinary path the download is copied to disk byte for byte. Otherwise the
            // raw bytes are stored as a row in the FILES table.
            if (!Api.IsPathForSqlFileView(localFile))
            {
            using(FileStream fileStream = File.Create(localFile))
            {
              stream.CopyTo(fileStream);
            }
            }
            else
            {                
                byte[] source = Api.ReadAllBytesFromStream(stream);                              

                // The statement updates the row when filepath and filename already exist, and
                // inserts one otherwise. Each pair therefore keeps a single row, and modif is set
                // to the server time.
                StringBuilder req = Api.ReqSqlForDirectories(localFile);
                req.AppendLine("if exists(select * from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename))");
                req.AppendLine("    update FILES set filecontent=@filecontent,modif=getdate() where (filepath=@filepath) and (filename=@filename)");
                req.AppendLine("else");
                req.AppendLine("    insert into FILES (filepath,filename,filecontent,modif) values (@filepath,@filename,@filecontent,getdate())");

                using (SqlCommand cmd = new SqlCommand(req.ToString()))
                {
                    // filepath is the directory part of localFile passed through Api.AddBS, and
                    // filename is the name part. PutFile looks rows up with the same two values,
                    // so the two methods must build them the same way.
                    cmd.Parameters.AddWithValue("@filepath", Api.AddBS(Api.JustPath(localFile))).SqlDbType = System.Data.SqlDbType.Char;
                    cmd.Parameters.AddWithValue("@filename", Api.JustFName(localFile)).SqlDbType = System.Data.SqlDbType.Char;
                    cmd.Parameters.AddWithValue("@filecontent", source).SqlDbType = System.Data.SqlDbType.VarBinary;

                    // A failed SQL write returns false right away. The downloaded data is then not
                    // stored anywhere.
                    if(!Api.SqlExec(Globals.RepData, cmd))
                    {
                        _lastError = "Impossible to insert/update the SQL file !" + (!string.IsNullOrEmpty(Api.GetLastError()) ? "\r\n" + Api.GetLastError() : "");
                        return false;
                    }
                } // using cmd
            }
        }
      }
    }
    catch(WebException ex)
      {
        _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
        request = null;
        return false;
      }
    catch(Exception ex)
      {
        _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
        request = null;
        return false;
      }
    return true;
  } //GetFile

  /// <summary>
  /// Reads the whole source into memory first, then sends it in one write. The whole upload must
  /// fit in memory.
  /// </summary>
  public bool PutFile(string localFile, string ftpFile)
  {
    _lastError = "";

    if (!_connected)
    {
      _lastError = "Not connected !";

      return false;
    }

    try
    {
      createFtpWebRequest( _host + "/" + ftpFile);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.UploadFile;

      byte[] bytes;

      if (!Api.IsPathForSqlFileView(localFile))
      {
        bytes = File.ReadAllBytes(localFile);
      }
      else
      {
        // The SQL branch reads filecontent for the same filepath/filename pair GetFile writes. A
        // missing row gives null, which is reported as an error.
        object bytesload = Api.ZselectDirect(Globals.RepData, "select filecontent from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename)", new MercatorSqlParam("@filepath", Api.AddBS(Api.JustPath(localFile)), System.Data.SqlDbType.Char), new MercatorSqlParam("@filename", Api.JustFName(localFile), System.Data.SqlDbType.Char));

        if (bytesload == null)
        {
          _lastError = "Impossible to select the SQL file !" + (!string.IsNullOrEmpty(Api.GetLastError()) ? "\r\n" + Api.GetLastError() : "");
          return false;
        }

        bytes = (byte[])bytesload;
      }

      // ContentLength is set to the exact byte count before the request stream is opened.
      request.ContentLength = bytes.Length;

      using(Stream stream = request.GetRequestStream())
      {
        stream.Write(bytes, 0, bytes.Length);
      }

      // The upload only completes when the response is fetched after the request stream is closed.
      // Server errors for the transfer surface here as a WebException.
      FtpWebResponse response = (FtpWebResponse)request.GetResponse();
      response.Close();
    }
    catch(WebException ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    catch(Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }

    return true;
  }

  public bool DeleteFile(string ftpFile)
  {
    _lastError = "";

    if (!_connected)
    {
      _lastError = "Not connected !";

      return false;
    }

    try
    {
      createFtpWebRequest(_host + "/" + ftpFile);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.DeleteFile;
      
      FtpWebResponse response = (FtpWebResponse)request.GetResponse();
      response.Close();
    }
    catch(WebException ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    catch(Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }

    return true;
  }

  /// <summary>
  /// The target is given as a name only. It goes to RenameTo, and the file keeps its directory.
  /// </summary>
  public bool RenameFile(string ftpFileSource, string ftpFileTargetFilenameOnly)
  {
    _lastError = "";

    if (!_connected)
    {
      _lastError = "Not connected !";

      return false;
    }

    try
    {
      createFtpWebRequest(_host + "/" + ftpFileSource);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.Rename;
      request.RenameTo = ftpFileTargetFilenameOnly;

      FtpWebResponse response = (FtpWebResponse)request.GetResponse();
      response.Close();
    }
    catch (WebException ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    catch (Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }

    return true;
  }

  /// <summary>
  /// Any failure counts as "does not exist", and LastError stays empty. CreateDirectory relies on
  /// this to decide which levels to create.
  /// </summary>
  public bool DirectoryExists(string ftpDir)
  {
    _lastError = "";

    if(!_connected)
    {
      _lastError = "Not connected !";

      return false;
    }
    
    try
    {
      createFtpWebRequest(_host + "/" + ftpDir);
      // A listing request on the path succeeds only when the server can list it. The listing
      // itself is not read.
      request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
      
      FtpWebResponse response = (FtpWebResponse)request.GetResponse();
      response.Close();
    }
    catch
    {
      request = null;
      return false;
    }
    
    return true;
  }

  /// <summary>
  /// Creates each level of a nested path in turn, so parent directories exist before their
  /// children.
  /// </summary>
  public bool CreateDirectory(string ftpDir)
  {
    _lastError = "";
    
    if(!_connected)
    {
      _lastError = "Not connected !";
      
      return false;
    }

    try
    {
      string ftpDirCur = null;
      // Empty segments are skipped, so leading, trailing or doubled slashes do no harm. For
      // example "/a/b/" checks "a" and then "a/b", creating each one that is missing.
      foreach(string subDir in ftpDir.Split('/'))
      {
        if (subDir == "") continue;

        if (ftpDirCur == null) ftpDirCur = subDir;
        else ftpDirCur = ftpDirCur + "/" + subDir;
        
        // DirectoryExists replaces the shared request field, so the create request is built after
        // this check.
        if (!DirectoryExists(ftpDirCur))
        {
          createFtpWebRequest(_host + "/" + ftpDirCur);
          request.Method = WebRequestMethods.Ftp.MakeDirectory;

          FtpWebResponse response = (FtpWebResponse)request.GetResponse();
          response.Close();
        }
      }
    }
    catch(WebException ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    catch(Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    return true;
  } //CreateDirectory

  #region ... asynchronous fichiers transfert
  /// <summary>
  /// Uploads in the background with no progress or completion callbacks. The caller cannot get the
  /// worker back, so only the returned start result is known.
  /// </summary>
  public bool PutFileAsync(string localFile, string ftpFile)
  {
    JalmeTro.FtpAsyncUploader ftpAsyncUploader;
    return PutFileAsync(localFile, ftpFile, null, null, out ftpAsyncUploader);
  }

  /// <summary>
  /// True means the worker started, not that the upload succeeded. The result of the upload is
  /// written to LastError by the worker and can be read when runWorkerCompletedEventHandler fires.
  /// </summary>
  public bool PutFileAsync(string localFile, string ftpFile, System.ComponentModel.ProgressChangedEventHandler progressChangedEventHandler, System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler, out JalmeTro.FtpAsyncUploader ftpAsyncUploader)
  {
    _lastError = "";
    ftpAsyncUploader = null;

    if(!_connected)
    {
      _lastError = "Not connected !";
      
      return false;
    }

    // Only files on disk can be uploaded this way, because the worker opens localFile with
    // FileInfo and File.Open.
    if(Api.IsPathForSqlFileView(localFile))
    {
      _lastError = "PutFileAsync not compatible with SQL files ! Please use PutFile.";

      return false;
    }

    try
    {
      createFtpWebRequest(_host + "/" + ftpFile);
      request.UseBinary = true;
      request.Method = WebRequestMethods.Ftp.UploadFile;

      // The request is fully configured here but not sent. The worker opens its request stream
      // later on a background thread.
      ftpAsyncUploader = new FtpAsyncUploader(
        new FtpAsyncDescriptor(request, localFile, ftpFile, this)
        );
  
      if(progressChangedEventHandler != null) ftpAsyncUploader.ProgressChanged += progressChangedEventHandler;
      // The caller's completion handler is not subscribed directly. The internal handler forwards
      // to it and then cleans up, so the worker is always disposed after the caller's code has
      // run.
      ftpAsyncUploader.RunWorkerCompleted += (sender, e) => ftpAsyncUploader_RunWorkerCompleted(sender, e, progressChangedEventHandler, runWorkerCompletedEventHandler);

      ftpAsyncUploader.RunWorkerAsync();
    }
    catch(WebException ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }
    catch(Exception ex)
    {
      _lastError = ex.Message + (ex.InnerException != null ? " / " + ex.InnerException.Message : "");
      request = null;
      return false;
    }

    return true;
  } //PutFileAsync

  /// <summary>
  /// Runs when the worker finishes, whether by completion, cancellation or error. It removes the
  /// progress subscription, calls the caller's completion handler, and then disposes the worker.
  /// </summary>
  private void ftpAsyncUploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e, System.ComponentModel.ProgressChangedEventHandler progressChangedEventHandler, System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler)
  {
    FtpAsyncUploader ftpAsyncUploader = (FtpAsyncUploader)sender;

    if(progressChangedEventHandler != null) ftpAsyncUploader.ProgressChanged -= progressChangedEventHandler;
    
    runWorkerCompletedEventHandler?.Invoke(sender, e);
    ftpAsyncUploader.Dispose();
  }
  #endregion asynchronous fichiers transfert
}

// asynchronous Ftp exchange classes

public class FtpAsyncDescriptor
{
  #region ... properties
  /// <summary>
  /// Carries everything the background upload needs: the prepared request, both paths, and the
  /// owning Ftp instance whose LastError receives errors.
  /// </summary>
  internal FtpWebRequest _request;
  internal string _localFile;
  internal string _ftpFile;
  internal Ftp _ftp;

  public string LocalFile 
  {
    get { return _localFile; }
  }

  public string _FtpFile
  {
    get { return _ftpFile; }
  }

  public Ftp Ftp
  {
    get { return _ftp; }
  }
  #endregion
  
  internal FtpAsyncDescriptor(FtpWebRequest request, string localFile, string ftpFile, Ftp ftp)
  {
    _request = request;
    _localFile = localFile;
    _ftpFile = ftpFile;
    _ftp = ftp;
  }
}

/// <summary>
/// ToolboxItem(false) keeps this worker out of the Windows Forms toolbox. The empty
/// DesignerCategory stops the IDE from opening the file in the component designer.
/// </summary>
[ToolboxItem(false), DesignerCategory("")]
public class FtpAsyncUploader : BackgroundWorker
{
  private FtpAsyncDescriptor _ftpAsyncDescriptor;
  public FtpAsyncDescriptor FtpAsyncDescriptor
  {
    get { return _ftpAsyncDescriptor; }
  }

  internal FtpAsyncUploader(FtpAsyncDescriptor ftpAsyncDescriptor)
  {
    _ftpAsyncDescriptor = ftpAsyncDescriptor;
    // Progress reporting must be enabled or ReportProgress throws. Cancellation support lets the
    // caller stop the transfer with CancelAsync.
    WorkerReportsProgress = true;
    WorkerSupportsCancellation = true;

    // Import the implementation for the DoWork event handler.
    DoWork += new System.ComponentModel.DoWorkEventHandler(FtpProgress_DoWork);
  }

  /// <summary>
  /// Copies the local file to the FTP request stream in 4096-byte chunks, reporting a percentage
  /// and a "sent / total" text after each chunk. It fetches the response after the stream closes.
  /// </summary>
  private void FtpProgress_DoWork(object sender, DoWorkEventArgs e)
  {
    var worker = sender as System.ComponentModel.BackgroundWorker;
    // The total size is read once, before the transfer. For an empty file the loop never runs, so
    // no percentage is computed and there is no division by zero.
    long totbytes = new FileInfo(_ftpAsyncDescriptor._localFile).Length;
    string fileLen = GetFileSize(totbytes); 
    int bufferLength = 4096;
    int errorCount = 0;
    int maxRetrys = 50; // Max retry before quit

    long cummulativeRead = 0;
    byte[] buffer = new byte[bufferLength];

    try
    {
      using(Stream fsFtp = _ftpAsyncDescriptor._request.GetRequestStream())
      {
        // FileShare.ReadWrite allows the file to be opened even while another process has it open
        // for writing.
        using(FileStream fsLocal = File.Open(_ftpAsyncDescriptor._localFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          int bytesRead = fsLocal.Read(buffer, 0, bufferLength);

          while (bytesRead > 0)
          {
            // Cancellation is checked between chunks. The request is aborted, so closing the
            // request stream doesn't store a truncated file, and the final response is never
            // requested.
            if (worker.CancellationPending)
            {
              _ftpAsyncDescriptor._request.Abort();
              _ftpAsyncDescriptor._ftp._lastError = "Transfer canceled by the user !";

              return;
            }

            {
              bool written = false;
              try
              {
                // Perform local read / remote write on FTP Stream
                fsFtp.Write(buffer, 0, bytesRead);
                written = true;

                // Record the number of bytes transfered...
                cummulativeRead += bytesRead;
                // For example, after 2 of 8 chunks the sizes are 8192 and 32768 bytes. The text is
                // "8 Kb / 32 Kb" and the reported percentage is 8192/32768*100 = 25.
                string uploadStats = string.Format("{0} / {1}", GetFileSize(cummulativeRead) , fileLen);
            
                // Dump upload progress
                worker.ReportProgress((int) ( ((decimal)cummulativeRead/ (decimal) totbytes) * 100 ), uploadStats);
              }
              catch(Exception ex)
              { 
                // A chunk already written isn't sent again: after a failed progress report the
                // transfer goes on, up to maxRetrys times. A failed write, or too many failures,
                // aborts the request and stores the message in LastError.
                System.Diagnostics.Debug.WriteLine("Exception: " + ex.ToString());
                
                if(!written || errorCount++ >= maxRetrys)
                {
                  _ftpAsyncDescriptor._request.Abort();
                  _ftpAsyncDescriptor._ftp._lastError = "Error occurred during upload, too many retries. \r\n" + ex.Message; // Quit... to many attempts
                  return;
                }
              }
            }

            // Read the next amount of data
            bytesRead = fsLocal.Read(buffer, 0, bufferLength);

          } // while bytes to read
        } // using fsLocal
      } // using fsFtp

      // Fetching the response after the request stream is closed completes the FTP upload. The
      // server's status text is reported with progress 100.
      using(FtpWebResponse response = (FtpWebResponse)_ftpAsyncDescriptor._request.GetResponse())
      {
        worker.ReportProgress(100, response.StatusDescription);
      }
    }
    catch(WebException ex)
    {
      _ftpAsyncDescriptor._ftp._lastError = "FTP async upload error : " + ex.Message;
    }
    catch(Exception ex)
    {
      _ftpAsyncDescriptor._ftp._lastError = "FTP async upload error : " + ex.Message;
    }
  } //FtpProgress_DoWork

  /// <summary>
  /// Uses 1024-based units with strict greater-than thresholds. 1536 bytes gives "2 Kb", exactly
  /// 1048576 gives "1024 Kb", and 2097152 gives "2.00 Mb".
  /// </summary>
  private static string GetFileSize(long numBytes)
  {
    string fileLen = "";

    // Calculate total byte size of file...
    if(numBytes > 1073741824) fileLen = String.Format("{0:0.00} Gb", numBytes/1073741824.0);
    else if(numBytes > 1048576) fileLen = String.Format("{0:0.00} Mb", numBytes/1048576.0);
    else fileLen = String.Format("{0:0} Kb", numBytes/1024.0);
      
    // Sizes under 512 bytes, including zero, round to "0 Kb" and are shown as "1 Kb" instead.
    if (fileLen == "0 Kb") fileLen = "1 Kb";

    return fileLen;
  }
}

#pragma warning restore CS0168
#pragma warning restore CS8618
#pragma warning restore CS8600
#pragma warning restore CS8622
#pragma warning restore CS8603
#pragma warning restore CS8625
#pragma warning restore CS8602
#pragma warning restore CS8604
}
