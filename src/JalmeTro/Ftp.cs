/*
 * Wraps FtpWebRequest in a session-style FTP client that can probe a server, list folders,
 * download, upload, delete, rename, check and create remote folders, and start a background
 * upload. Each operation builds a new request through FtpWebRequestCreate with the stored
 * credentials, keep-alive and a fixed connection group, so consecutive requests can reuse one
 * pooled control connection until Disconnect sends a last request with keep-alive off. Failures do
 * not throw: methods return false or an empty list and put the exception text into LastError.
 * Connect has to succeed first, because most operations refuse to run while the connected flag is
 * false. Local paths that TorlevikApi flags as SQL file view paths are read from or written to a
 * database instead of the file system.
 */
using TorlevikApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Globals = TorlevikController.Globals;
using General = TorlevikController.General;

namespace JalmeTro {

    /// <summary>
    /// Dispose calls Disconnect, so wrapping an instance in a using block closes the pooled
    /// connection and drops the stored upload event handlers.
    /// </summary>
    public class Ftp:IDisposable {

        string _Host;
        string _Login;
        string _Password;
        bool _PassiveMode;
        /// <summary>
        /// Internal, so other code in the assembly can write it; every public operation except
        /// Disconnect resets it to empty at the start, so it only describes the most recent call.
        /// </summary>
        internal string _LastError = "";

        /// <summary>
        /// Replaced by a fresh request on every operation and set to null when an operation fails.
        /// </summary>
        FtpWebRequest FWR;
        /// <summary>
        /// Set true only by a successful Connect and back to false only by Disconnect; GetFile,
        /// PutFile, DeleteFile, RenameFile, DirectoryExists, CreateDirectory and PutFileAsync
        /// return false with "Not Connected" while it is false.
        /// </summary>
        bool _Connected;

        /// <summary>
        /// Passive mode defaults to false here, so data transfers use active mode unless the
        /// four-argument constructor is used.
        /// </summary>
        public Ftp( string host , string login , string password ) : this( host , login , password , false ) {}

        public Ftp(string host, string login, string password, bool passiveMode) {
            
            // Runs before any field is assigned, so if it throws, no instance is created.
            General.CheckActive();
            
            this._Host = host;
            if (!this._Host.StartsWith("ftp://"))
            {
                this._Host = "ftp://" + this._Host;
            } 
            
            this._Login = login;
            this._Password = password;
            this._PassiveMode = passiveMode;
        }

        public string Host {
            get {
                return _Host;
            }
        }

        public string Login {
            get {
                return _Login;
            }
        }

        public string Password {
            get {
                return _Password;
            }
        }

        public bool PassiveMode {
            get {
                return _PassiveMode;
            }
        }

        public string LastError {
            get {
                return _LastError;
            }
        }

        public bool Connected {
            get {
                return _Connected;
            }
        }

        /// <summary>
        /// Central request factory: every operation calls it before setting its own Method,
        /// UseBinary or RenameTo, so shared settings such as credentials and passive mode only need
        /// to change here.
        /// </summary>
        void FtpWebRequestCreate (string ftpUri) {
            this.FWR = ( FtpWebRequest ) WebRequest.Create( ftpUri );
            this.FWR.Credentials = new NetworkCredential( this._Login , this._Password );
            // KeepAlive together with a constant ConnectionGroupName lets the framework hand later
            // requests the same pooled control connection instead of logging in again.
            this.FWR.KeepAlive = true;
            this.FWR.ConnectionGroupName = "TorlevikTCPABD"; // keep always the same value
            this.FWR.UsePassive = this._PassiveMode;
        }

        /// <summary>
        /// Establishes the session by sending a directory listing of the host root; reaching the
        /// server and logging in is taken as proof the session works, and the listing itself is
        /// discarded.
        /// </summary>
        public bool Connect() {
            
            this._LastError = "";
            
            try {
            
                FtpWebRequestCreate( this._Host );
                this.FWR.Method = WebRequestMethods.Ftp.ListDirectory;
            
                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    FWRS.Close();
                }

            }

            catch( WebException wex ) {
                // The message is the outer text, then " InnerException. " and the inner text when
                // there is one; every catch block in this class uses the same format.
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }

            // Only reached when the probe response came back, so a failed Connect leaves the flag
            // unchanged.
            this._Connected = true;
            return true;

        }

        /// <summary>
        /// Does nothing unless connected; otherwise it sends one more listing request so the pooled
        /// connection can be closed.
        /// </summary>
        public void Disconnect() { 
        
            if ( _Connected ) {

                try {
                
                    FtpWebRequestCreate( this._Host );
                    // With KeepAlive off, the control connection is closed after this response
                    // instead of being returned to the pool, which ends the shared session.
                    this.FWR.KeepAlive = false;
                    this.FWR.Method = WebRequestMethods.Ftp.ListDirectory;
                
                    using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                        FWRS.Close();
                    }
                
                }

                catch { ; }

                // Errors from the closing request are swallowed above, so the flag is cleared even
                // when the server could not be reached.
                this._Connected = false;
            
            }

        }

        /// <summary>
        /// Clearing the handler fields releases the caller's delegates held from the last
        /// PutFileAsync call.
        /// </summary>
        public void Dispose() {
            Disconnect();
            this.OnProgressChanged = null;
            this.OnDispose = null;
        }

        /// <summary>
        /// Returns the raw detail lines of a remote folder listing, one string per line with no
        /// parsing; an empty list means either an empty folder or a failure, which only LastError
        /// tells apart.
        /// </summary>
        public List<string> GetFileList( string ftpDir ) {
            
            this._LastError = "";
            
            // Normalises the folder to start and end with "/", for example "data" becomes "/data/"
            // and "/data" also becomes "/data/".
            if (!ftpDir.StartsWith("/"))
            {
                ftpDir = "/" + ftpDir;
            }
            if (!ftpDir.EndsWith("/")) { ftpDir += "/"; }
            List<string> tvf = new List<string>();
            
            try {
                
                // Unlike the other file operations, this does not check the connected flag, so it
                // can run before Connect.
                FtpWebRequestCreate( this._Host + "/" + ftpDir );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    
                    using( StreamReader SRFWRS = new StreamReader( FWRS.GetResponseStream() ) ) {
                        
                        string line = SRFWRS.ReadLine();
                        while (line != null) {
                            tvf.Add(line);
                            line = SRFWRS.ReadLine();
                        }
                    
                    }
                
                }

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return new List<string>();
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return new List<string>();
            }

            return tvf;

        }

        /// <summary>
        /// Downloads a remote file, written either to disk or into the database, depending on how
        /// TorlevikApi classifies localFile; returns false with LastError on any failure.
        /// </summary>
        public bool GetFile( string ftpFile , string localFile ) {
            
            this._LastError = "";
            
            if ( !_Connected ) {
                this._LastError = "Not Connected";
                return false; 
            }
            
            try {
            
                FtpWebRequestCreate( this._Host + "/" + ftpFile );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.DownloadFile;

                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    
                    using ( Stream strm = FWRS.GetResponseStream() ) {

                        // Ordinary local paths stream straight to disk; SQL file view paths go to
                        // the database branch below.
                        if (!TorlevikApi.Api.IsPathForSqlFileView(localFile))
                        {
                            // FileMode.Create overwrites an existing local file, and CopyTo
                            // streams without loading the whole file into memory.
                            using (FileStream FS = new FileStream(localFile, FileMode.Create, FileAccess.Write))
                            {
                                strm.CopyTo(FS);
                            }
                        }
                        else
                        {
                            // The database branch reads the whole download into memory, because it
                            // is sent as one VarBinary parameter.
                            byte[] Buffer = TorlevikApi.Api.ReadAllBytesFromStream(strm);
                            // The standard write script from the API is extended with an insert of
                            // path, file name and content into @FilesTbl, then closed with END.
                            StringBuilder Sb = TorlevikApi.Api._CreateStandardSB_WriteFile(localFile);
                            Sb.AppendLine("    INSERT @FilesTbl (PathS , FileName , FileContent) ");
                            Sb.AppendLine("    SELECT @Path , @FileName , @FileContent ");
                            Sb.AppendLine("    END ");
                            using (SqlCommand Sqc = new SqlCommand(Sb.ToString()))
                            {
                                // The folder part of localFile, passed through Api.AddBS, and the
                                // bare file name are sent as Char parameters, so the row is keyed
                                // by folder and name separately.
                                Sqc.Parameters.AddWithValue("@Path", Api.AddBS(TorlevikApi.Api.JustPath(localFile))).SqlDbType = System.Data.SqlDbType.Char;
                                Sqc.Parameters.AddWithValue("@FileName", Api.JustFName(localFile)).SqlDbType = System.Data.SqlDbType.Char;
                                Sqc.Parameters.AddWithValue("@FileContent", Buffer).SqlDbType = System.Data.SqlDbType.VarBinary;
                                // A false result from SqlExec is reported with the API's own last
                                // error appended after a dot when it has one.
                                if (!TorlevikApi.Api.SqlExec(Globals.g_conStrEmberAnalytics, Sqc))
                                {
                                    _LastError = "ERROR: SQL EXEC ERROR" + (!string.IsNullOrEmpty(TorlevikApi.Api.GetLastError()) ? "." + TorlevikApi.Api.GetLastError() : "");
                                    return false;
                                }
                            }
                            
                        }

                    } // using ftpstream
                
                }

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
 
            return true;

        }

        /// <summary>
        /// Uploads a local or database-held file in one write of the full byte array; returns false
        /// with LastError on any failure.
        /// </summary>
        public bool PutFile(string localFile, string ftpFile)
        {
            this._LastError = "";
            
            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            
            try {

                FtpWebRequestCreate( this._Host + "/" + ftpFile );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.UploadFile;

                byte[] Buffer;
                if (!TorlevikApi.Api.IsPathForSqlFileView(localFile))
                    Buffer = File.ReadAllBytes(localFile);
                else
                {
                    // Fetches the stored content by folder and file name through ZRead_File; a
                    // null result is treated as a fetch failure.
                    object o = TorlevikApi.Api.ZselectDirect(Globals.g_conStrEmberAnalytics, "ZRead_File", new TorlevikApi.TorlevikSqlParam("@Path", Api.AddBS(TorlevikApi.Api.JustPath(localFile)), System.Data.SqlDbType.Char), new TorlevikApi.TorlevikSqlParam("@FileName", Api.JustFName(localFile), System.Data.SqlDbType.Char));
                    if (o == null)
                    {
                        _LastError = "SQL Fetch Error" + (!string.IsNullOrEmpty(TorlevikApi.Api.GetLastError()) ? "." + TorlevikApi.Api.GetLastError() : "");
                        return false;
                    }
                    // If the returned object is not a byte array, the cast throws and the general
                    // catch below turns that into a false result.
                    Buffer = (byte[])o;
                }

                // ContentLength must be set before GetRequestStream; it announces the exact upload
                // size taken from the buffer.
                this.FWR.ContentLength = Buffer.Length;

                using ( Stream strm = this.FWR.GetRequestStream() ) {
                    strm.Write( Buffer , 0 , Buffer.Length );
                }
                // The upload is only confirmed by getting the response after the request stream is
                // closed; errors from the server surface here as a WebException.
                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    FWRS.Close();
                }

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
 
            return true;

        }
 
        /// <summary>
        /// Removes one remote file, whose path is appended to the host URI; a missing file or
        /// refused delete comes back as false with the server message.
        /// </summary>
        public bool DeleteFile( string ftpFile ) {
            
            this._LastError = "";

            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            
            try {

                FtpWebRequestCreate( this._Host + "/" + ftpFile );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.DeleteFile;

                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    FWRS.Close();
                }

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
 
            return true;

        }
 
        /// <summary>
        /// The source path goes into the request URI while the second argument is passed unchanged
        /// as RenameTo, which the server treats as the new name.
        /// </summary>
        public bool RenameFile( string ftpFileSource , string ftpFileTargetFilenameOnly ) {

            this._LastError = "";
            
            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            
            try  {

                FtpWebRequestCreate( this._Host + "/" + ftpFileSource );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.Rename;
                this.FWR.RenameTo = ftpFileTargetFilenameOnly;

                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    FWRS.Close();
                }
            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
 
            return true;

        }


        /// <summary>
        /// Any error, including a network failure, counts as "does not exist", so a false result
        /// does not always mean the folder is missing.
        /// </summary>
        public bool DirectoryExists( string ftpDir ) {
            
            this._LastError = "";
            
            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            
            try {

                FtpWebRequestCreate( this._Host + "/" + ftpDir );
                this.FWR.Method = WebRequestMethods.Ftp.ListDirectoryDetails; 
            
                using ( FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse() ) {
                    FWRS.Close();
                }
            
            }

            catch { // The remote server returns an error if the ftpDir does not exist so return false
                // LastError stays empty here, so callers cannot read the reason for a false
                // result.
                this.FWR = null;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Creates every missing level of a nested remote path in turn, from the top down.
        /// </summary>
        public bool CreateDirectory( string ftpDir ) {
            
            this._LastError = "";
            
            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            
            try {

                string test = null;
                // For "a/b/c" the loop checks "a", then "a/b", then "a/b/c" and creates each
                // missing one; empty segments from leading, trailing or doubled slashes are
                // skipped.
                foreach(string dir in ftpDir.Split('/')) {
                    
                    if ( dir != "" ) {
                        
                        if ( test == null ) {
                            test = dir;
                        }
                        else {
                            test = test + @"/" + dir;
                        }

                        // DirectoryExists replaces FWR and clears LastError, so the MakeDirectory
                        // request is always built fresh right after the check.
                        if ( !DirectoryExists( test ) ) {

                            FtpWebRequestCreate( this._Host + "/" + test );
                            this.FWR.Method = WebRequestMethods.Ftp.MakeDirectory;
                            FtpWebResponse FWRS = ( FtpWebResponse ) this.FWR.GetResponse();
                            FWRS.Close();

                        }

                    } 

                }

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
 
            return true;

        }

        /// <summary>
        /// Hold the handlers from the last PutFileAsync call until Dispose clears them.
        /// </summary>
        ProgressChangedEventHandler OnProgressChanged;
        RunWorkerCompletedEventHandler OnDispose;

        /// <summary>
        /// Fire-and-forget form: no progress or completion handler, and the uploader is not handed
        /// back to the caller.
        /// </summary>
        public bool PutFileAsync( string localFile , string ftpFile ) {

            FtpAsyncUploader ftpAsyncUploader;

            return PutFileAsync( localFile , ftpFile , null , null , out ftpAsyncUploader );

        }

        /// <summary>
        /// Starts an upload in the background and returns true as soon as it has started, not when
        /// it finishes; completion and errors of the transfer itself come through the handlers.
        /// </summary>
        public bool PutFileAsync( string localFile , string ftpFile , ProgressChangedEventHandler progressChangedEventHandler , RunWorkerCompletedEventHandler runWorkerCompletedEventHandler , out FtpAsyncUploader ftpAsyncUploader ) {

            this._LastError = "";
            
            this.OnProgressChanged = progressChangedEventHandler;
            this.OnDispose = runWorkerCompletedEventHandler;

            ftpAsyncUploader = null;

            if ( !this._Connected ) {
                this._LastError = "Not Connected";
                return false;
            }
            // Only disk paths are supported here; database-held files are refused before any
            // request is built.
            if (TorlevikApi.Api.IsPathForSqlFileView(localFile))
            {
                _LastError = "PutFileAsync not implemented for SQL Files";
                return false;
            }
           
            try {
            
                FtpWebRequestCreate( this._Host + "/" + ftpFile );
                this.FWR.UseBinary = true;
                this.FWR.Method = WebRequestMethods.Ftp.UploadFile;
            
                // The descriptor keeps its own reference to this request, so later calls on this
                // Ftp instance that replace FWR do not affect the running upload.
                ftpAsyncUploader = new FtpAsyncUploader( new FtpAsyncDescriptor( FWR , localFile , ftpFile , this ) );

                if ( progressChangedEventHandler != null ) { ftpAsyncUploader.ProgressChanged += progressChangedEventHandler; }
                // On completion the progress handler is detached, the caller's completion handler
                // (if any) runs, and then the uploader is disposed, so callers should not use it
                // after their handler returns.
                ftpAsyncUploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(  ( sender , e ) => {
                FtpAsyncUploader _ftpAsyncUploader = ( FtpAsyncUploader ) sender;
                    if ( progressChangedEventHandler != null ) { _ftpAsyncUploader.ProgressChanged -= progressChangedEventHandler; }
                    if ( runWorkerCompletedEventHandler != null ) { runWorkerCompletedEventHandler( sender , e ); }
                    _ftpAsyncUploader.Dispose(); 
                } );
                // The worker is started only after both handlers are attached, so no progress or
                // completion event can be missed.
                ftpAsyncUploader.RunWorkerAsync();

            }

            catch( WebException wex ) {
                this._LastError = wex.Message + ( wex.InnerException != null ? " InnerException. " + wex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            } 

            catch( Exception ex ) {
                this._LastError = ex.Message + ( ex.InnerException != null ? " InnerException. " + ex.InnerException.Message : "" );
                this.FWR = null;
                return false;
            }
  
            return true;

        }

    }

    /// <summary>
    /// Bundles what a background upload needs: the prepared request, the local and remote paths,
    /// and the owning Ftp instance.
    /// </summary>
    public class FtpAsyncDescriptor {
 
        internal FtpWebRequest FWR;
        internal string _LocalFile;
        internal string _FtpFilePath;
        internal Ftp _Ftp;
        
        internal FtpAsyncDescriptor( FtpWebRequest fwr , string localFile , string ftpFile , Ftp ftp) {
            FWR = fwr;
            _LocalFile = localFile;
            _FtpFilePath = ftpFile;
            _Ftp = ftp;
        }
 
        public string LocalFile {
            get { return _LocalFile; }
        }

        /// <summary>
        /// Returns the remote path given to PutFileAsync, the same value stored in _FtpFilePath.
        /// </summary>
        public string _FtpFile {
            get { return _FtpFilePath; }
        }
        public Ftp Ftp {
            get { return _Ftp; }
        }
       
    } // END Class FtpAsyncDescriptor   

}
