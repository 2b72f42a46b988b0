/*
 * The Ingenico terminal's log window, opened from the Tools menu: the link's messages as they
 * come, from any thread, and the terminal's state in the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MercatorApi;

namespace ZenmeRio.Ingenico
{
    class ActivityForm : Form
    {
        internal delegate void NewMessageDelegate(string msg);

        private readonly PayTermIngenico payTerm;
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true, Font = new Font(FontFamily.GenericMonospace, 8.25f) };

        public ActivityForm(PayTermIngenico payTerm)
        {
            this.payTerm = payTerm;
            ClientSize = new Size(640, 300);
            Controls.Add(list);
            setText();
        }

        public void AddMessage(string msg)
        {
            if (InvokeRequired)
            {
                try { BeginInvoke(new NewMessageDelegate(AddMessage), msg); } catch (InvalidOperationException) { }
                return;
            }
            list.Items.Add(msg);
            list.TopIndex = list.Items.Count - 1;
        }

        public void setText()
        {
            if (InvokeRequired)
            {
                try { BeginInvoke(new MethodInvoker(setText)); } catch (InvalidOperationException) { }
                return;
            }
            Text = payTerm.Lib + " - " + Api.Iif_langue(Api.ApiLangue, "Activity", "Activiteit", "Activité") + " - " + (payTerm.Enabled ? Api.Iif_langue(Api.ApiLangue, "connected", "verbonden", "connecté") : Api.Iif_langue(Api.ApiLangue, "not connected", "niet verbonden", "non connecté"));
        }
    }
}
