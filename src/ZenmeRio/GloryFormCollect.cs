/*
 * Empties the cash machine, either the surplus or every denomination it holds, and exposes the
 * resulting cash units through cashUnitsList. Both buttons send a Collect request through
 * fccOperator and hand the answer to CollectCompleted. CollectCompleted waits for status 1 or 18,
 * reads the inventory and closes. Each failure is reported through Api.Stop or the console and
 * also closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Glory.Cash.WebInterface.FcclLib.SmartOffice120;
using System.Xml.Serialization;

namespace ZenmeRio
{
    class GloryFormCollect : Form
    {
        private PayTermGlory _payTermGlory;

        private PictureBox pictureBox1;
        private Button btnSurplus;
        private Button btnComplet;
        private Button btnCancel;
        private Panel panel1;
        string _id;

        /// <summary>
        /// Set only after a collect finishes and the follow-up inventory returns cash units; stays
        /// null on cancel or any failure.
        /// </summary>
        public CashUnitsList cashUnitsList { get; private set; }

        public bool errorDeposit = false;

        private System.ComponentModel.IContainer components = null;

        public GloryFormCollect(PayTermGlory payTermGlory, string id = "")
        {
            _payTermGlory = payTermGlory;
            // A null, empty or whitespace id falls back to the terminal's own id from GetId.
            if (string.IsNullOrWhiteSpace(id))
                _id = _payTermGlory.GetId();
            else
                _id = id;

            InitializeComponent();
            this.btnCancel.Text = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, 1);

            this.btnSurplus.Text = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Surplus"," Overshot ","Surplus");
            this.btnComplet.Text = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Full", "Volledig", "Complet");
        }

        /// <summary>
        /// The drop shadow is added only when MercatorController.Globals.MercatorUi is set.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (MercatorController.Globals.MercatorUi != null)
                {
                    cp.ClassStyle |= 0x00020000; // ombre portée (CS_DROPSHADOW)
                }
                return cp;
            }
        }

        /// <summary>
        /// All three buttons are disabled so a second collect or a cancel cannot start while this
        /// one runs; the surplus collect is sent with no denomination list and no prior inventory.
        /// </summary>
        private async void btnSurplus_Click(object sender, EventArgs e)
        {
            btnComplet.Enabled = false;
            btnSurplus.Enabled = false;
            btnCancel.Enabled = false;

            // Collect
            CollectRequest objCollectRequest = new CollectRequest();
            objCollectRequest.Id = _id;
            objCollectRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            objCollectRequest.Option = 0;
            objCollectRequest.Partial = 2;
            objCollectRequest.Cash = new Cash();
            objCollectRequest.Cash.type = 5;
            
            CollectResponse collectResponse = await _payTermGlory.fccOperator.CollectAsync(objCollectRequest);
            CollectCompleted(collectResponse);
        }

        /// <summary>
        /// The full collect checks inventory and status first, and each failed step stops with a
        /// message and closes before anything is collected.
        /// </summary>
        private async void btnComplet_Click(object sender, EventArgs e)
        {
            btnComplet.Enabled = false;
            btnSurplus.Enabled = false;
            btnCancel.Enabled = false;

            // Inventory
            InventoryRequest objInventoryRequest = new InventoryRequest();
            objInventoryRequest.Id = _id;
            objInventoryRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            objInventoryRequest.Option = 2;
            
            InventoryResponse inv = await _payTermGlory.fccOperator.GetInventoryAsync(objInventoryRequest);
            // Only a missing response or Cash list stops here, since the denominations to collect
            // are read from inv.Cash below.
            if (inv == null || inv.Cash == null)
            {
                MercatorApi.Api.Stop("Inventory failed. " + (inv == null ? "" : inv.result.ToString()));
                Close();
                return;
            }
                

            // GetStatus
            StatusRequest request = new StatusRequest();
            request.Id = _id;
            request.SeqNo = _payTermGlory.GetSequenceNumber();
            request.Option = 0;         // 0：All

            StatusResponse response = await _payTermGlory.fccOperator.GetStatusAsync(request);
            if (response == null || response.result != 0)
            {
                MercatorApi.Api.Stop("GetStatus failed. " + (response == null ? "" : response.result.ToString()));
                Close();
                return;
            }
            // The machine must already be in status 1 or 18, the same codes CollectCompleted waits
            // for after collecting.
            if (response.Status.Code != 1 && response.Status.Code != 18)
            {
                MercatorApi.Api.Stop("Wrong status. " + response.Status.Code.ToString());
                Close();
                return;
            }
              

            CollectRequest objCollectRequest = new CollectRequest();
            objCollectRequest.Id = _id;
            objCollectRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            objCollectRequest.Option = 0;
            
            objCollectRequest.Cash = new Cash();

            objCollectRequest.Cash.type = 5;

            objCollectRequest.Cash.Denomination = new DenominationList();

            // Every denomination with a positive Piece count is copied as it stands into the
            // request, so with 10 pieces of one denomination and 0 of another only the first is
            // asked for; null entries are skipped.
            foreach (Cash cash in inv.Cash)
            {
                foreach (Denomination denom in cash.Denomination)
                {
                    if ( denom != null && denom.Piece > 0)
                        objCollectRequest.Cash.Denomination.Add(denom);
                }
            }
             
            CollectResponse collectResponse = await _payTermGlory.fccOperator.CollectAsync(objCollectRequest);
            CollectCompleted(collectResponse);
        }

        /// <summary>
        /// Called without await from both click handlers, so each handler returns at the first
        /// await here and the remaining steps continue as the machine answers.
        /// </summary>
        private async void CollectCompleted(CollectResponse collectResponse)
        {
            // A negative result is a communication failure; it is only written to the console
            // before closing.
            if (collectResponse == null || collectResponse.result < 0)
            {
                Console.WriteLine("Communication Error." + (collectResponse == null ? "" : collectResponse.ErrorMessage));
                Close();
                return;
            }

            // Results 0 and 12 both count as accepted and go on to wait for the machine.
            if (collectResponse.result != 0 && collectResponse.result != 12)
            {
                MercatorApi.Api.Stop("Collect failed. " + collectResponse.result.ToString());
                Close();
                return;
            }

            // Polls status once a second with a new sequence number each time and has no retry
            // limit; only a failed status query ends the wait early.
            while (true)
            {
                StatusRequest request = new StatusRequest();
                request.Id = _id;
                request.SeqNo = _payTermGlory.GetSequenceNumber();
                request.Option = 0;

                StatusResponse response = await _payTermGlory.fccOperator.GetStatusAsync(request);
                if (response == null || response.result != 0)
                {
                    MercatorApi.Api.Stop("GetStatus failed. " + (response == null ? "" : response.result.ToString()));
                    Close();
                    return;
                }

                if (response.Status.Code == 1 || response.Status.Code == 18)
                    break;

                await System.Threading.Tasks.Task.Delay(1000);
            }
            
            InventoryRequest objInventoryRequest = new InventoryRequest();
            objInventoryRequest.Id = _id;
            objInventoryRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            // Option 0 is asked for here because the result is read from CashUnits, while the
            // Option 2 inventory in btnComplet_Click is read from Cash.
            objInventoryRequest.Option = 0;
            
            InventoryResponse inv = await _payTermGlory.fccOperator.GetInventoryAsync(objInventoryRequest);
            if (inv == null || inv.CashUnits == null)
            {
                MercatorApi.Api.Stop("Inventory failed. " + (inv == null ? "" : inv.result.ToString()));
                Close();
                return;
            }

            cashUnitsList = inv.CashUnits;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel can only be pressed before a collect starts, so closing here sends nothing to
            // the machine.
            Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GloryFormCollect));
            this.panel1 = new Panel();
            this.btnCancel = new Button();
            this.btnComplet = new Button();
            this.btnSurplus = new Button();
            this.pictureBox1 = new PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnComplet);
            this.panel1.Controls.Add(this.btnSurplus);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(216, 216);
            this.panel1.TabIndex = 8;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(71, 180);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnComplet
            // 
            this.btnComplet.Location = new Point(128, 151);
            this.btnComplet.Name = "btnComplet";
            this.btnComplet.Size = new Size(75, 23);
            this.btnComplet.TabIndex = 11;
            this.btnComplet.Text = "Complet";
            this.btnComplet.UseVisualStyleBackColor = true;
            this.btnComplet.Click += new EventHandler(this.btnComplet_Click);
            // 
            // btnSurplus
            // 
            this.btnSurplus.Location = new Point(11, 151);
            this.btnSurplus.Name = "btnSurplus";
            this.btnSurplus.Size = new Size(75, 23);
            this.btnSurplus.TabIndex = 10;
            this.btnSurplus.Text = "Surplus";
            this.btnSurplus.UseVisualStyleBackColor = true;
            this.btnSurplus.Click += new EventHandler(this.btnSurplus_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = AnchorStyles.Top;
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(62, 25);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(93, 85);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // GloryFormCollect
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(216, 216);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GloryFormCollect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GloryForm";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
