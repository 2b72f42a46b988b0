using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using CalvoRia;
using Xunit;

namespace CalvoRia.Tests;

/// <summary>
/// The client as its start makes it (platform stand-in, MauiProgram, App, window on the main page),
/// talking to the server stand-in (stubs/CalvoRiaServer) over the SQL Server stand-in, both started on
/// 127.0.0.1 and stopped at the end.
/// </summary>
public sealed class Client : IDisposable
{
    readonly Process sqlServer, server;
    public Window Window { get; }
    public Page MainPage => ((NavigationPage)Window.Page).CurrentPage;
    public string AppFolder { get; } = Path.Combine(Path.GetTempPath(), "calvoria-" + Guid.NewGuid());
    public string SqlConnectionString { get; }

    public Client()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Mercator.sln")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        Directory.CreateDirectory(AppFolder);
        sqlServer = start(root, "SqlServer", $"0 \"{Path.Combine(AppFolder, "server.db")}\" \"{Path.Combine(root, "stubs", "SqlServer", "schema.sql")}\"", out int sqlPort);
        int port = freePort();
        SqlConnectionString = $"Server=127.0.0.1,{sqlPort};Database=MERCDB;User Id=MERCDB;Password=x;Encrypt=False";
        server = start(root, "CalvoRiaServer", $"{port} \"{SqlConnectionString}\" device-key-1", out _);
        (App.ServerUrl, App.Key, App.Config) = ($"http://127.0.0.1:{port}", "device-key-1", "DEPOT1");
        MauiHost.DispatcherProvider.Install(AppFolder);
        var app = (IApplication)MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>();
        Window = (Window)app.CreateWindow(null);
    }

    static Process start(string root, string stub, string arguments, out int port)
    {
        string dll = Directory.GetFiles(Path.Combine(root, "stubs", stub, "bin"), stub + ".dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
        var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true });
        port = int.Parse(process.StandardOutput.ReadLine().Split(' ')[1]);
        return process;
    }

    static int freePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The modal page on top once there are count of them.</summary>
    public async Task<Page> Modal(int count = 1)
    {
        for (int i = 0; i < 100 && MainPage.Navigation.ModalStack.Count != count; i++)
            await Task.Delay(20);
        Page page = MainPage.Navigation.ModalStack.LastOrDefault();
        return page is NavigationPage navigation ? navigation.CurrentPage : page;
    }

    public static T Find<T>(Page page, Func<T, bool> predicate = null) where T : IVisualTreeElement =>
        page.GetVisualTreeDescendants().OfType<T>().First(v => predicate == null || predicate(v));

    public void Dispose()
    {
        foreach (var process in new[] { server, sqlServer })
            if (!process.HasExited) process.Kill();
    }
}

[CollectionDefinition("client")]
public class ClientCollection : ICollectionFixture<Client> { }
