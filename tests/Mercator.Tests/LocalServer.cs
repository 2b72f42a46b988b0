using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            port = FreePort();
            Process process = Process.Start(new ProcessStartInfo(program, string.Format(argumentsWithPort, port)) { UseShellExecute = false, RedirectStandardError = true });
            for (int i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            return process;
        }

        /// <summary>
        /// A port of 127.0.0.1 that nothing listens on now.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The project's root folder (where Mercator.sln is).
        /// </summary>
        internal static string Root()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Mercator.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return root;
        }

        /// <summary>
        /// The stand-in stubs/name, as the solution built it.
        /// </summary>
        internal static string StubDll(string name) => Directory.GetFiles(Path.Combine(Root(), "stubs", name, "bin"), name + ".dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();

        /// <summary>
        /// Starts the stand-in stubs/name (built with the solution) with arguments, and reads the
        /// port from its "listening port" line.
        /// </summary>
        internal static Process StartStub(string name, string arguments, out int port)
        {
            string dll = StubDll(name);
            Process process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true });
            port = int.Parse(process.StandardOutput.ReadLine().Split(' ')[1]);
            return process;
        }
    }
}
