/*
 * Base for terminal modal windows. Once InSelfScan is set, the window is shown off-screen, the
 * buttons of its first Panel are hidden, and it takes focus neither when shown nor when clicked.
 */
using MercatorController;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenmeRio
{
    class PayTermBaseModalForm : Form
    {
        private bool inSelfScan = false;
        const int WM_MOUSEACTIVATE = 0x21;
        const int MA_NOACTIVATE = 0x0003;
        internal bool InSelfScan
        {
            get { return inSelfScan; }
            set
            {
                inSelfScan = value;
                if (inSelfScan)
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = new System.Drawing.Point(-10000, -10000);
                    // First throws when the form has no Panel among its direct controls; setting
                    // the flag back to false restores neither the position nor the buttons.
                    Panel panel = Controls.OfType<Panel>().First();
                    if (panel != null)
                    {
                        foreach (Button btn in panel.Controls.OfType<Button>())
                            btn.Visible = false;
                    }
                }
            }
        }

        protected override bool ShowWithoutActivation
        {
            get { return inSelfScan || base.ShowWithoutActivation; }
        }

        protected override void WndProc(ref Message m)
        {
            // Answering WM_MOUSEACTIVATE with MA_NOACTIVATE lets a click reach the window without
            // activating it.
            if (inSelfScan && m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = (IntPtr)MA_NOACTIVATE;
                return;
            }

            base.WndProc(ref m);
        }


        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (Globals.MercatorUi != null)
                    cp.ClassStyle |= 0x20000;
                return cp;
            }
        }
    }
}
