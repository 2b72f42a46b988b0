using System.Diagnostics;
using CalvoRia;
using Mercator.Tests;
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
        Directory.CreateDirectory(AppFolder);
        sqlServer = LocalServer.StartStub("SqlServer", $"0 \"{Path.Combine(AppFolder, "server.db")}\" \"{Path.Combine(LocalServer.Root(), "stubs", "SqlServer", "schema.sql")}\"", out int sqlPort);
        int port = LocalServer.FreePort();
        SqlConnectionString = $"Server=127.0.0.1,{sqlPort};Database=MERCDB;User Id=MERCDB;Password=x;Encrypt=False";
        server = LocalServer.StartStub("CalvoRiaServer", $"{port} \"{SqlConnectionString}\" device-key-1", out _);
        (App.ServerUrl, App.Key, App.Config) = ($"http://127.0.0.1:{port}", "device-key-1", "DEPOT1");
        MauiHost.DispatcherProvider.Install(AppFolder);
        var services = MauiProgram.CreateMauiApp().Services;
        Window = (Window)services.GetRequiredService<IApplication>().CreateWindow(null);
        MauiHost.Alerts.Attach(Window, services);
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
