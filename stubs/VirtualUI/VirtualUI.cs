/*
 * Stand-in for the COM interop of the VirtualUI host (the program that serves a Windows
 * application to a browser), which isn't here: only the types that src/VellaTec names, with only
 * the members its files use. The host itself is not rebuilt; nothing in this build creates one.
 */
using System.Runtime.InteropServices;

namespace VellaTec
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVirtualUI
    {
        IDevServer DevServer { get; }
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDevServer
    {
        bool Enabled { get; set; }
        int Port { get; set; }
        bool StartBrowser { get; set; }
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSObject { }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSArguments { }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSCallback { }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRecTracks { }

    public enum RecorderState { }
}
