/*
 * user32 entry point and message structure that CalvoDexsender uses to pass a string to another
 * window with WM_COPYDATA.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvoDex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    public static class WMdll
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
    }
}
