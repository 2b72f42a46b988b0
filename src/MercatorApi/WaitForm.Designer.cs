namespace MercatorApi
{
	partial class WaitForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.bevelControl2 = new Bevel.BevelControl();
			this.bevelControl1 = new Bevel.BevelControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Location = new System.Drawing.Point(129, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "label1";
			// 
			// bevelControl2
			// 
			this.bevelControl2.BackColor = System.Drawing.SystemColors.Control;
			this.bevelControl2.BevelStyle = Bevel.BevelStyle.Lowered;
			this.bevelControl2.BevelType = Bevel.BevelType.Box;
			this.bevelControl2.HighlightColor = System.Drawing.SystemColors.ButtonHighlight;
			this.bevelControl2.Location = new System.Drawing.Point(20, 8);
			this.bevelControl2.Name = "bevelControl2";
			this.bevelControl2.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
			this.bevelControl2.Size = new System.Drawing.Size(240, 22);
			this.bevelControl2.TabIndex = 2;
			this.bevelControl2.Text = "bevelControl2";
			// 
			// bevelControl1
			// 
			this.bevelControl1.BackColor = System.Drawing.SystemColors.Control;
			this.bevelControl1.BevelStyle = Bevel.BevelStyle.Lowered;
			this.bevelControl1.BevelType = Bevel.BevelType.Frame;
			this.bevelControl1.HighlightColor = System.Drawing.SystemColors.ButtonHighlight;
			this.bevelControl1.Location = new System.Drawing.Point(12, 2);
			this.bevelControl1.Name = "bevelControl1";
			this.bevelControl1.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
			this.bevelControl1.Size = new System.Drawing.Size(257, 34);
			this.bevelControl1.TabIndex = 0;
			this.bevelControl1.Text = "bevelControl1";
			// 
			// WaitForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(294, 45);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bevelControl2);
			this.Controls.Add(this.bevelControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WaitForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "WaitForm";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.WaitForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Bevel.BevelControl bevelControl1;
		private Bevel.BevelControl bevelControl2;
		private System.Windows.Forms.Label label1;
	}
}
