/*
 * Stand-in for the device platform's alerts, action sheets and share sheet, which MAUI gets from
 * Android, iOS or Windows: an alert or action sheet is kept as the message shown and answered with
 * the answer a caller has queued (an alert's accept or cancel text, a sheet's button), else with its
 * cancel choice; a share request is kept, not sent. UseMauiHost registers them as MAUI's keyed
 * delegate services and installs the share sheet; Attach hands them to a window's alert manager.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

public static class Alerts
{
    /// <summary>The titles and messages of the alerts and sheets shown, in order.</summary>
    public static readonly ConcurrentQueue<string> Shown = new();
    /// <summary>The answers a person gives to the next alerts and sheets.</summary>
    public static readonly ConcurrentQueue<string> Answers = new();
    /// <summary>What was handed to the share sheet.</summary>
    public static readonly ConcurrentQueue<ShareRequestBase> Shared = new();

    public static MauiAppBuilder UseMauiHost(this MauiAppBuilder builder)
    {
        builder.Services.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => (page, alert) =>
        {
            Shown.Enqueue(alert.Title + "|" + alert.Message);
            return Task.FromResult(Answers.TryDequeue(out string answer) && answer == alert.Accept);
        });
        builder.Services.AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet", (_, _) => (page, sheet) =>
        {
            Shown.Enqueue(sheet.Title + "|" + string.Join("|", sheet.Buttons));
            return Task.FromResult(Answers.TryDequeue(out string answer) && sheet.Buttons.Contains(answer) ? answer : sheet.Cancel);
        });
        typeof(Share).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [new KeptShare()]);
        return builder;
    }

    /// <summary>
    /// Gives the window's alert manager the subscription that the platform's window handler would
    /// make from the app's services (MAUI keeps both internal).
    /// </summary>
    public static void Attach(Window window, IServiceProvider services)
    {
        object manager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        object subscription = manager.GetType().GetMethod("TryCreateDelegateSubscription", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, [new MauiContext(services)]);
        manager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, subscription);
        // a page asks the alert manager once a platform is under it (else it keeps the request)
        foreach (Page page in window.GetVisualTreeDescendants().OfType<Page>())
            ((IVisualElementController)page).IsPlatformEnabled = true;
        window.DescendantAdded += (_, e) => { if (e.Element is Page page) ((IVisualElementController)page).IsPlatformEnabled = true; };
    }

    sealed class KeptShare : IShare
    {
        public Task RequestAsync(ShareTextRequest request) { Shared.Enqueue(request); return Task.CompletedTask; }
        public Task RequestAsync(ShareFileRequest request) { Shared.Enqueue(request); return Task.CompletedTask; }
        public Task RequestAsync(ShareMultipleFilesRequest request) { Shared.Enqueue(request); return Task.CompletedTask; }
    }
}
