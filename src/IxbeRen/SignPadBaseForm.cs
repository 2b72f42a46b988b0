/*
 * Base of the signature forms: three status lines that display fills and then rolls, a Cancel
 * button that closes the form with DialogResult.Cancel, and the token that bounds the wait.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace IxbeRen
{
    internal class SignPadBaseForm : Form
    {
        protected CancellationTokenSource cancellationTokenSource;
        private Label label1, label2, label3;

        protected void passControls(Label label1, Label label2, Label label3, Button buttonCancel)
        {
            this.label1 = label1;
            this.label2 = label2;
            this.label3 = label3;
            label1.Text = label2.Text = label3.Text = "";
            buttonCancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
        }

        protected void display(string s)
        {
            if (InvokeRequired)
            {
                try { Invoke(new Action<string>(display), s); } catch { }
            }
            else if (label1.Text == "") label1.Text = s;
            else if (label2.Text == "") label2.Text = s;
            else if (label3.Text == "") label3.Text = s;
            else
            {
                label1.Text = label2.Text;
                label2.Text = label3.Text;
                label3.Text = s;
            }
        }
    }
}
