using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Mercator.Tests
{
    /// <summary>
    /// Starts a server program of the machine on a free port of 127.0.0.1 and waits until it
    /// accepts connections.
    /// </summary>
    internal static class LocalServer
    {
        internal static Process Start(string program, string argumentsWithPort, out int port)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process process = Process.Start(new ProcessStartInfo(program, string.Format(argumentsWithPort, port)) { UseShellExecute = false, RedirectStandardError = true });
            for (int i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            return process;
        }
    }
}
