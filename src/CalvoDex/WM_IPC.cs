/*
 * Moves strings between windows using WM_COPYDATA. The sender packs a string and the source handle
 * into a COPYDATASTRUCT in unmanaged memory, then passes it with the blocking SendMessage. The
 * receiver reads the struct from a WM_COPYDATA message's LParam and copies the bytes back into a
 * string.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace CalvoDex
{
              // A class for holding window information.
    public class ChildWindowStruct
    {
        public IntPtr Hwnd;
        public string Caption;
        public string ClassName;
        public ChildWindowStruct(IntPtr hwnd, string caption, string className)
        {
            Hwnd = hwnd;
            Caption = caption;
            ClassName = className;
        }
    }
    public class CalvoDexsender
    {
        private const int WM_COPYDATA = 0x004A;

        public CalvoDexsender()
        {

        }

        /// <summary>
        /// Sends the text as ANSI bytes. With "abc", the appended null makes the string length 4,
        /// so cbData is 5, which covers the null and the terminator that StringToCoTaskMemAnsi
        /// adds.
        /// </summary>
        public void Send(IntPtr destHandle, string str, IntPtr srcHandle)
        {
            COPYDATASTRUCT cds;
            cds.dwData = srcHandle;
            str = str + '\0';
            cds.cbData = str.Length + 1;
            cds.lpData = Marshal.StringToCoTaskMemAnsi(str);

            IntPtr structPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, structPointer, true);
            // SendMessage returns only after the target has handled the message, so freeing both
            // buffers afterwards does not pull data away from the receiver.
            IntPtr hr = WMdll.SendMessage(destHandle, WM_COPYDATA, IntPtr.Zero, structPointer);

            Marshal.FreeCoTaskMem(cds.lpData);
            Marshal.FreeCoTaskMem(structPointer);

        }

        public void SendUnicode(IntPtr destHandle, string str, IntPtr srcHandle)
        {
            COPYDATASTRUCT cds;
            cds.dwData = srcHandle;
            // Counts UTF-16 bytes with no terminator, so "abc" gives 6.
            cds.cbData = str.Length * 2;
            cds.lpData = Marshal.StringToCoTaskMemUni(str);

            IntPtr structPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, structPointer, true);
            IntPtr hr = WMdll.SendMessage(destHandle, WM_COPYDATA, IntPtr.Zero, structPointer);

            Marshal.FreeCoTaskMem(cds.lpData);
            Marshal.FreeCoTaskMem(structPointer);

        }


    }

    public class CalvoDexreceiver
    {
        public CalvoDexreceiver()
        {

        }

        public string Receive(ref Message m)
        {
            string receivedStr = "Message invalid!";
            // 74 is WM_COPYDATA (0x4A), the same value the sender uses.
            if (m.Msg == 74)
            {
                
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                if (cds.cbData > 0)
                {
                    byte[] bytes = new Byte[cds.cbData];
                    Marshal.Copy(cds.lpData, bytes, 0, cds.cbData);
                    // Decodes the bytes as UTF-16 whichever sender method produced them.
                    Encoding enc = Encoding.Unicode;
                    char[] chars = enc.GetChars(bytes);
                    receivedStr = new string(chars);
                    receivedStr = receivedStr.Replace(MercatorApi.Api.Chr(0), "");
                }
            }
            return receivedStr;
        }
    }
}
