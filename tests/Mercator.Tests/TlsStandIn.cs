using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace Mercator.Tests
{
    /// <summary>
    /// Starts a stand-in of https services (stubs/TlsFront). The code keeps its own https
    /// addresses: this test process sends them through the stand-in as its proxy, and trusts the
    /// stand-in's certificate in the user's Mono store while it runs.
    /// </summary>
    internal sealed class TlsStandIn : IDisposable
    {
        private readonly Process server;
        private readonly IWebProxy previousProxy = WebRequest.DefaultWebProxy;
        private readonly string trusted;

        /// <param name="argumentsWithCertificate">{0}: the file the certificate is written to.</param>
        internal TlsStandIn(string stub, string argumentsWithCertificate)
        {
            string pem = Path.Combine(ControllerTests.EmptyDataFolder(), stub + ".pem");
            server = LocalServer.StartStub(stub, string.Format(argumentsWithCertificate, pem), out int port);
            var openssl = Process.Start(new ProcessStartInfo("openssl", $"x509 -noout -subject_hash -in \"{pem}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(store);
            trusted = Path.Combine(store, openssl.StandardOutput.ReadLine().Trim() + ".0");
            File.Copy(pem, trusted, true);
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + port);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("https_proxy", null);
            WebRequest.DefaultWebProxy = previousProxy;
            File.Delete(trusted);
            if (!server.HasExited) server.Kill();
            server.Dispose();
        }
    }
}
