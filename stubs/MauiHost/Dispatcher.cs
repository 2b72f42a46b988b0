/*
 * Stand-in for the device platform, which MAUI gets from Android, iOS or Windows and which plain
 * net10.0 doesn't have: a dispatcher that runs what it is handed on the caller's thread (timers tick
 * from the thread pool), the app's folders in one folder of this machine, and a device that says it
 * is Linux and can't vibrate. The client's start installs it before the app is built.
 */
using System.Reflection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public sealed class DispatcherProvider : IDispatcherProvider
{
    readonly Dispatcher dispatcher = new();

    /// <summary>Installs the dispatcher, and the file system and device (MAUI sets those through internal SetCurrent).</summary>
    public static void Install(string appFolder)
    {
        Microsoft.Maui.Dispatching.DispatcherProvider.SetCurrent(new DispatcherProvider());
        Directory.CreateDirectory(Path.Combine(appFolder, "cache"));
        setCurrent(typeof(FileSystem), new AppFileSystem(appFolder));
        setCurrent(typeof(DeviceInfo), new Device());
        typeof(Vibration).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [new NoVibration()]);
    }

    static void setCurrent(Type type, object implementation) =>
        type.GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [implementation]);

    sealed class AppFileSystem(string folder) : IFileSystem
    {
        public string AppDataDirectory => folder;
        public string CacheDirectory => Path.Combine(folder, "cache");
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>A device that can't vibrate.</summary>
    sealed class NoVibration : IVibration
    {
        public bool IsSupported => false;
        public void Vibrate() { }
        public void Vibrate(TimeSpan duration) { }
        public void Cancel() { }
    }

    sealed class Device : IDeviceInfo
    {
        public string Model => "net10.0";
        public string Manufacturer => "";
        public string Name => Environment.MachineName;
        public string VersionString => Environment.OSVersion.VersionString;
        public Version Version => Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.Create("Linux");
        public DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    public IDispatcher GetForCurrentThread() => dispatcher;

    sealed class Dispatcher : IDispatcher
    {
        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        public IDispatcherTimer CreateTimer() => new Timer();
    }

    sealed class Timer : IDispatcherTimer
    {
        System.Threading.Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => { if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
