/*
 * Masked text box that acts when the culture's decimal separator is typed and the mask has a '.'
 * after its first character. It then rebuilds the text so the separator lines up with the mask's
 * dot, and places the caret after it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using MercatorApi;


namespace PrivaVel
{
    [ToolboxBitmap(typeof(MaskedTextBox))]
    public class ZallarelMaskedBox : MaskedTextBox
    {
        public string ZallarelMask = "";

        public ZallarelMaskedBox()
            : base()
        {
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (this.Mask.IndexOf(".") > 0)
            {
                if (e.KeyChar == decimalSeparator[0])
                {
                    int decPos = this.Mask.IndexOf(".");
                    int righLen = this.Mask.Length - this.Mask.IndexOf(".") - 1;
                    // Text after the caret is dropped. Example: mask 9999.99, caret after 12,
                    // separator '.': righLen 2, txt 12.00, padded to 0012.00, caret at 5.
                    string txt = this.Text.Substring(0, this.SelectionStart) + decimalSeparator + Api.Replicate("0", righLen);
                    int txtPos = txt.IndexOf(decimalSeparator);

                    this.Text = Api.Replicate("0", decPos - txtPos) + txt;
                    this.SelectionStart = this.Text.IndexOf(decimalSeparator) + 1;
                    e.Handled = true;

                }

            }

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZallarelMaskedBox
            // 
            this.PromptChar = ' ';
            this.ResumeLayout(false);

        }

    }
}
