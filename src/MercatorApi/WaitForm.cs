/*
 * Small borderless, topmost notice that starts hidden. Load fixes its height at 38 pixels and
 * places it 60 pixels from the top, and SetText sizes it to fit the message.
 */
using System;
using System.Windows.Forms;

namespace MercatorApi
{
	internal partial class WaitForm : Form
	{
		internal WaitForm()
		{
			InitializeComponent();
			this.Visible = false;
		}

		private void WaitForm_Load(object sender, EventArgs e)
		{
			this.Height = 38;
			bevelControl1.Top = 0;
			bevelControl1.Left = 0;
			bevelControl2.Top = 6;
			bevelControl2.Left = 6;
			bevelControl1.Width = this.Width;
			bevelControl1.Height = this.Height;
			bevelControl2.Width = this.Width - 18;
			bevelControl2.Height = this.Height - 12;
			label1.Left = 18;
			this.Top = 60;
		}

		internal void SetText(string message)
		{
			label1.Text = message;
			// The label auto-sizes to its text, so the form is the label width plus 36 pixels and
			// is right-aligned 10 pixels inside the primary screen.
			this.Width = label1.Width + 36;
			bevelControl1.Width = label1.Width + 36;
			bevelControl2.Width = label1.Width + 24;
			this.Left = Screen.PrimaryScreen.Bounds.Width - this.Width - 10;
		}
	}
}
