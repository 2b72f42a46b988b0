/*
 * Shows a one-line status message in a borderless, topmost form kept out of the taskbar. SetText
 * fits the form and both bevel frames to the auto-sized label and pins the form near the top-right
 * of the primary screen, while the Load handler fixes the height and frame layout.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace MercatorApi
{
	public class WaitForm : Form
	{
		private IContainer			components = null;
		private Bevel.BevelControl	OuterFrame;
		private Bevel.BevelControl	InnerFrame;
		private Label				LabelWait;

		public WaitForm()
		{
			InitializeComponent();
			Visible = false;
		}

		private void WaitFormLoad(object sender, EventArgs e)
		{
			Height		= 38;
			OuterFrame.Top		= 0;
			OuterFrame.Left		= 0;
			InnerFrame.Top		= 6;
			InnerFrame.Left		= 6;
			OuterFrame.Width	= Width;
			OuterFrame.Height	= Height;
			InnerFrame.Width	= Width - 18;
			InnerFrame.Height	= Height - 12;
			LabelWait.Left		= 18;
			Top					= 60;
		}

		public void SetText(string message)
		{
			LabelWait.Text		= message;
			// The label auto-sizes to its text, so a 100-pixel label gives a 136-pixel form and
			// outer frame and a 124-pixel inner frame.
			Width				= LabelWait.Width + 36;
			OuterFrame.Width	= LabelWait.Width + 36;
			InnerFrame.Width	= LabelWait.Width + 24;
			// Keeps the form's right edge 10 pixels in from the primary screen's right edge.
			Left				= Screen.PrimaryScreen.Bounds.Width - Width - 10;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.LabelWait = new System.Windows.Forms.Label();
			this.InnerFrame = new Bevel.BevelControl();
			this.OuterFrame = new Bevel.BevelControl();
			this.SuspendLayout();
			// 
			// LabelWait
			// 
			this.LabelWait.AutoSize = true;
			this.LabelWait.BackColor = System.Drawing.SystemColors.Control;
			this.LabelWait.Location = new System.Drawing.Point(129, 13);
			this.LabelWait.Name = "LabelWait";
			this.LabelWait.Size = new System.Drawing.Size(35, 13);
			this.LabelWait.TabIndex = 3;
			this.LabelWait.Text = "labelWait";
			// 
			// InnerFrame
			// 
			this.InnerFrame.BackColor = System.Drawing.SystemColors.Control;
			this.InnerFrame.BevelStyle = Bevel.BevelStyle.Lowered;
			this.InnerFrame.BevelType = Bevel.BevelType.Box;
			this.InnerFrame.HighlightColor = System.Drawing.SystemColors.ButtonHighlight;
			this.InnerFrame.Location = new System.Drawing.Point(20, 8);
			this.InnerFrame.Name = "InnerFrame";
			this.InnerFrame.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
			this.InnerFrame.Size = new System.Drawing.Size(240, 22);
			this.InnerFrame.TabIndex = 2;
			this.InnerFrame.Text = "frame2";
			// 
			// OuterFrame
			// 
			this.OuterFrame.BackColor = System.Drawing.SystemColors.Control;
			this.OuterFrame.BevelStyle = Bevel.BevelStyle.Lowered;
			this.OuterFrame.BevelType = Bevel.BevelType.Frame;
			this.OuterFrame.HighlightColor = System.Drawing.SystemColors.ButtonHighlight;
			this.OuterFrame.Location = new System.Drawing.Point(12, 2);
			this.OuterFrame.Name = "OuterFrame";
			this.OuterFrame.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
			this.OuterFrame.Size = new System.Drawing.Size(257, 34);
			this.OuterFrame.TabIndex = 0;
			this.OuterFrame.Text = "frame1";
			// 
			// WaitForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(294, 45);
			this.ControlBox = false;
			this.Controls.Add(this.LabelWait);
			this.Controls.Add(this.InnerFrame);
			this.Controls.Add(this.OuterFrame);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WaitForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "WaitForm";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.WaitFormLoad);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
