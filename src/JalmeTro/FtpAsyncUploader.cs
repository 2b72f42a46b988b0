using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace JalmeTro {
    /// <summary>
    /// Heavyweight Object only for Upload
    /// </summary>
    [DesignerCategory("")]
    [ToolboxItem(false)]
    public class FtpAsyncUploader : BackgroundWorker {
        private FtpAsyncDescriptor ftpAsyncDescriptor;
        /// <summary>
        /// Constructor for programs that would like to initialize class items via constructor
        /// </summary>
        internal FtpAsyncUploader(FtpAsyncDescriptor ftp) {
            ftpAsyncDescriptor = ftp;
            // Let the worker report progress during upload.
            this.WorkerReportsProgress = true;
            // Allow the gui thread to cancel upload.
            this.WorkerSupportsCancellation = true;

            // Create an anonymous delegate that will be called when 
            // thread is started.
            this.DoWork += delegate(object sender,
                DoWorkEventArgs e) {
                    BackgroundWorker b = sender as BackgroundWorker;
                    // Determine request size.
                    long totalSize = new FileInfo(this.FtpAsyncDescriptor.FilePath).Length;
                    string size = GetFileStringSize(totalSize);

                    // Set buffer size to 4096 bytes.
                    int buffSize = 4096; 
                    int errorCount = 0;
                    int errorLimit = 50;
                    long totalBytesRead = 0;
                    // Create the byte array that holds chunks of file we 
                    // read in until we finish reading the file.
                    byte[] buffer = new byte[buffSize];
                    try {
                        // Use a using statement to dispose request stream 
                        // when done processing.
                        using (Stream reqStrm = this.FtpAsyncDescriptor.FtpWebRequest.GetRequestStream()) {
                            // Use a using statement to dispose file stream 
                            // when done processing.
                            using (FileStream fsInput = File.Open(this.FtpAsyncDescriptor.FilePath,
                                FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                                int bytesRead = fsInput.Read(buffer, 0, buffSize);
                                while (bytesRead > 0) {
                                    bool chunkWritten = false;
                                    try {
                                        if (b.CancellationPending) {
                                            this.FtpAsyncDescriptor.FtpWebRequest.Abort();
                                            FtpAsyncDescriptor.Status.StatusText = "Upload Cancelled.";
                                            return;
                                        }
                                        reqStrm.Write(buffer, 0, bytesRead);
                                        chunkWritten = true;
                                        totalBytesRead += bytesRead;
                                        // Update progress text block with current 
                                        // progress.
                                        string progress = String.Format("Uploaded {0} {1}.",
                                                GetFileStringSize(totalBytesRead), size);
                                        // Report progress to main UI thread.
                                        b.ReportProgress((int)(((decimal)totalBytesRead / (decimal)totalSize) * 100),
                                            progress);
                                    } catch (Exception readErr) {
                                        if (chunkWritten && errorCount++ < errorLimit) {
                                            // Chunk already sent; only progress reporting failed.
                                        } else {
                                            this.FtpAsyncDescriptor.FtpWebRequest.Abort();
                                            this.FtpAsyncDescriptor.Status.StatusText = "Upload Terminated due to errors: "
                                                + readErr.Message;
                                            return;
                                        }
                                    }
                                    bytesRead = fsInput.Read(buffer, 0, buffSize);
                                }
                            }
                        }

                        // Response read from upload successful. Get the FtpWebResponse object.
                        // Report 100% of upload complete.
                        using (FtpWebResponse response = (FtpWebResponse)this.FtpAsyncDescriptor.FtpWebRequest.GetResponse()) {
                            b.ReportProgress(100, response.StatusDescription);
                        }
                    } catch (WebException webErr) {
                        this.FtpAsyncDescriptor.Status.StatusText = "Error during upload: " + webErr.Message;
                    } catch (Exception err) {
                        this.FtpAsyncDescriptor.Status.StatusText = "Error during upload: " + err.Message;
                    }
            };
        }

        /// <summary>
        /// FtpAsyncDescriptor for Worker
        /// </summary>
        public FtpAsyncDescriptor FtpAsyncDescriptor {
            get { return ftpAsyncDescriptor; }
        }
        /// <summary>
        /// Returns a string in Kb, Mb, or Gb
        /// </summary>
        /// <param name="fileSize">Size of the File in B</param>
        /// <returns>formatted size as string: Kb, Mb, Gb</returns>
        private static string GetFileStringSize(long fileSize)
        {
            string size = "";
            if (fileSize > 1073741824) {
                size = String.Format("{0} Gb", fileSize / 1073741824.0);
            } else if (fileSize > 1048576) {
                size = String.Format("{0} Mb", fileSize / 1048576.0);
            } else {
                size = String.Format("{0} Kb", fileSize / 1024.0);
            }
            if (size == "0 Kb") size = "1 Kb";
            return size;
        }
    }

}
