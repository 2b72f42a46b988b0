/*
 * Turns a window message into text. A WM_COPYDATA message with a non-empty payload has that
 * payload copied out of unmanaged memory and decoded as UTF-16. Any other message, or an empty
 * payload, yields the fixed string "NOT HANDLED".
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CalvoDex
{
    public class CalvoDexreceiver
    {
        public String Receive(ref System.Windows.Forms.Message m)
        {
            string s = "NOT HANDLED";
            if (m.Msg == WinConst.WM_COPYDATA)
            {
                COPYDATASTRUCT c;
                c = new COPYDATASTRUCT();
                c = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                if (c.cbData > 0)
                {
                    byte[] bytes = new byte[c.cbData];
                    Marshal.Copy(c.lpData, bytes, 0, c.cbData);
                    System.Text.Encoding unicode = System.Text.Encoding.Unicode;
                    // Encoding.Unicode is UTF-16 little-endian with two bytes per character, so a
                    // cbData of 10 gives five characters; every occurrence of the ChrInternal(0)
                    // string is then removed.
                    s = new string(unicode.GetChars(bytes));
                    s = s.Replace(TorlevikApi.Api.ChrInternal(0), String.Empty);
                }
            }
            return s;
        }
    }
}
