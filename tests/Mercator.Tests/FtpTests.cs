/*
 * Exercises the Ftp class against a pyftpdlib server that each test's constructor starts on a free
 * port. The server gets write access, serves a fresh empty folder, and accepts the user and
 * password the tests log in with. Because xUnit makes a new instance per test, every test gets its
 * own server and root folder, and Dispose stops it. Checks read the root folder directly, so
 * uploads, renames and deletes are confirmed on disk rather than only through the client.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using JalmeTro;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Against Debian's pyftpdlib FTP server, started on 127.0.0.1 for each test.
    /// </summary>
    public sealed class FtpTests : IDisposable
    {
        private readonly Process server;
        private readonly string root = ControllerTests.EmptyDataFolder();
        private readonly string host;

        public FtpTests()
        {
            // The doubled braces leave a literal {0} placeholder in the arguments handed to
            // LocalServer.Start, which returns the port through its out parameter; -w grants the
            // write access that uploads, renames and deletes need.
            server = LocalServer.Start("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {{0}} -w -d \"{root}\" -u user -P secret", out int port);
            host = "127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // The server may already have stopped, so it is killed only while still running.
            if (!server.HasExited) server.Kill();
            server.Dispose();
        }

        [Fact]
        public void Upload_list_download_rename_and_delete()
        {
            // CR LF, zero bytes and values above 0x7F must all come back unchanged, which a
            // text-mode transfer would not preserve.
            byte[] content = { 0, 1, 2, 0xFF, 0xFE, 0x80, 0x0D, 0x0A, 0xC3 };
            string local = Path.Combine(ControllerTests.EmptyDataFolder(), "data.bin");
            File.WriteAllBytes(local, content);
            using (var ftp = new Ftp(host, "user", "secret", true))
            {
                Assert.True(ftp.Connect(), ftp.LastError);
                // Creates both nested levels in one call, before the upload into them.
                Assert.True(ftp.CreateDirectory("in/sub"), ftp.LastError);
                Assert.True(ftp.PutFile(local, "in/sub/data.bin"), ftp.LastError);
                // Entries are reduced to file names, so the listing passes whether or not it
                // includes the folder prefix.
                Assert.Equal(new[] { "data.bin" }, ftp.GetFileList("in/sub").Select(Path.GetFileName).ToArray());
                string back = Path.Combine(ControllerTests.EmptyDataFolder(), "back.bin");
                Assert.True(ftp.GetFile("in/sub/data.bin", back), ftp.LastError);
                Assert.Equal(content, File.ReadAllBytes(back));
                // The new name carries no folder, yet the file is expected in in/sub, the source's
                // folder.
                Assert.True(ftp.RenameFile("in/sub/data.bin", "renamed.bin"), ftp.LastError);
                Assert.True(File.Exists(Path.Combine(root, "in", "sub", "renamed.bin")));
                Assert.True(ftp.DeleteFile("in/sub/renamed.bin"), ftp.LastError);
                Assert.False(File.Exists(Path.Combine(root, "in", "sub", "renamed.bin")));
                // A missing remote file gives false rather than an exception.
                Assert.False(ftp.GetFile("in/sub/none.bin", back));
            }
        }

        [Fact]
        public void PutFileAsync_reports_progress_and_completion()
        {
            string local = Path.Combine(ControllerTests.EmptyDataFolder(), "big.bin");
            File.WriteAllBytes(local, new byte[300000]);
            using (var ftp = new Ftp(host, "user", "secret", true))
            using (var done = new ManualResetEventSlim())
            {
                Assert.True(ftp.Connect(), ftp.LastError);
                int lastPercent = -1;
                Exception error = null;
                // The progress handler keeps the latest percentage; the completion handler records
                // any error and releases the wait. A true return only means the upload was
                // started.
                Assert.True(ftp.PutFileAsync(local, "big.bin", (s, e) => lastPercent = e.ProgressPercentage, (s, e) => { error = e.Error; done.Set(); }, out FtpAsyncUploader uploader), ftp.LastError);
                // Waits up to 20 seconds for the completion handler.
                Assert.True(done.Wait(20000));
                Assert.Null(error);
                // Without the host's UI context BackgroundWorker posts progress and completion to
                // the thread pool, so the last report may come after completion.
                Assert.True(lastPercent > 0);
                // The full size on the server's disk confirms the whole file arrived.
                Assert.Equal(300000, new FileInfo(Path.Combine(root, "big.bin")).Length);
            }
        }

        [Fact]
        public void A_wrong_password_is_refused()
        {
            using (var ftp = new Ftp(host, "user", "wrong", true))
            {
                Assert.False(ftp.Connect());
                // 530 is the FTP reply for a failed login, and the test expects the server's reply
                // text in LastError.
                Assert.Contains("530", ftp.LastError);
            }
        }
    }
}
