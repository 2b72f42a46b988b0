using System;
using System.Windows.Forms;

namespace ZalvoVex
{
	/// <summary>
    /// Класс-обертка для родительского окна, реализует интерфейс IWin32Window
	/// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        private IntPtr _hwnd;
    }
}
