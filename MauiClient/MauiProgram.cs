using CommunityToolkit.Maui;
using MauiHost;

namespace CalvoRia
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>().UseMauiCommunityToolkit().UseMauiHost();
            builder.Services.AddSingleton<MainPage>();
            return builder.Build();
        }

        /// <summary>
        /// The start: CalvoRia &lt;server address&gt; &lt;device key&gt; &lt;configuration&gt; [app folder]. There is no
        /// screen here: it builds the app, opens its window and writes the page shown.
        /// </summary>
        public static void Main(string[] args)
        {
            (App.ServerUrl, App.Key, App.Config) = (args[0], args[1], args[2]);
            MauiHost.DispatcherProvider.Install(args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "CalvoRia"));
            var services = CreateMauiApp().Services;
            var window = (Window)services.GetRequiredService<IApplication>().CreateWindow(null);
            Alerts.Attach(window, services);
            Console.WriteLine(((NavigationPage)window.Page).CurrentPage.Title);
        }
    }
}
