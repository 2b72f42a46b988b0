/*
 * Refills the cash machine through its entrance: Load starts replenishment and the dialog stays
 * open while cash is put in. Ok ends replenishment and Cancel cancels it. FormClosed sends the
 * cancel whenever neither button got an answer, so the machine is not left replenishing. All
 * machine calls are synchronous, and failures are recorded in Api.LastError instead of being
 * thrown.
 */
using System;
using System.Windows.Forms;
using Glory.Cash.WebInterface.FcclLib.SmartOffice120;
using System.Xml.Serialization;
using System.Drawing;

namespace ZenmeRio
{
    class GloryFormDeposit : Form
    {
        private PayTermGlory _payTermGlory;
        private string _seqNo;  // Numéro de séquence pour annuler Replenishment
        string _id;
        private Panel panel1;
        private Button buttonCancel;
        private PictureBox pictureBox1;
        private Button buttonOk;

        /// <summary>
        /// Null until Ok gets an answer from the machine; FormClosed uses this and the cancel
        /// response to see whether a button already ended the replenishment.
        /// </summary>
        public EndReplenishmentFromEntranceResponse EndReplenishmentFromEntranceResponse { get; private set; }
        public ReplenishmentFromEntranceCancelResponse ReplenishmentFromEntranceCancelResponse { get; private set; }

        /// <summary>
        /// Set when the end call returns non-zero; because the designer gives buttonOk
        /// DialogResult.OK, the dialog still reports OK then, so this flag carries the failure.
        /// </summary>
        public bool errorDeposit = false;

        private System.ComponentModel.IContainer components = null;

        public GloryFormDeposit(PayTermGlory payTermGlory, string id = "")
        {
            _payTermGlory = payTermGlory;
            if (string.IsNullOrWhiteSpace(id))
                _id = _payTermGlory.GetId();
            else
                _id = id;

            InitializeComponent();
            this.buttonCancel.Text = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, 1);
    }

        /// <summary>
        /// Same drop-shadow style as the collect dialog, added only when
        /// MercatorController.Globals.MercatorUi is set.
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
        /// A failed or throwing start is only recorded in LastError; the dialog stays open and its
        /// buttons still send end or cancel.
        /// </summary>
        private void GloryFormDeposit_Load(object sender, EventArgs e)
        {
            // Start Replenishment entrance
            StartReplenishmentFromEntranceRequest objStartReplenishmentFromEntranceRequest = new StartReplenishmentFromEntranceRequest();
            StartReplenishmentFromEntranceResponse responseStart = new StartReplenishmentFromEntranceResponse();

            objStartReplenishmentFromEntranceRequest.Id = _id;
            objStartReplenishmentFromEntranceRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            try
            {
                responseStart = _payTermGlory.fccOperator.StartReplenishmentFromEntrance(objStartReplenishmentFromEntranceRequest);
                if (responseStart.result != 0)
                {
                    MercatorApi.Api.LastError = "Start Replenishment From Entrance failed. " + responseStart.result.ToString();
                    return;
                }
            }
            catch (Exception ex)
            {
                MercatorApi.Api.LastError = "Start Replenishment From Entrance failed. " + ex.Message.ToString();
                return;
            }
        }

        private void GloryFormDeposit_FormClosed(object sender, FormClosedEventArgs e)
        {
            // If the end call threw, its property stays null, so closing afterwards also sends a
            // cancel.
            if (this.ReplenishmentFromEntranceCancelResponse == null && this.EndReplenishmentFromEntranceResponse == null)
            {
                // cancel au cas ou on soit pas revenu par les boutons
                buttonCancel_Click(null, null); // appelle les mêmes action que le bouton cancel
            }
        }

        /// <summary>
        /// Shared by the Cancel button and by FormClosed, which calls it with null arguments when
        /// neither button ended the replenishment.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ReplenishmentFromEntranceCancelRequest objReplenishmentFromEntranceCancelRequest = new ReplenishmentFromEntranceCancelRequest();
            
            objReplenishmentFromEntranceCancelRequest.Id = _id;
            objReplenishmentFromEntranceCancelRequest.SeqNo = _payTermGlory.GetSequenceNumber();

            try
            {
                ReplenishmentFromEntranceCancelResponse = _payTermGlory.fccOperator.ReplenishmentFromEntranceCancel(
                    objReplenishmentFromEntranceCancelRequest);
                // Result 10 is accepted alongside 0 and is not reported as an error.
                if (ReplenishmentFromEntranceCancelResponse.result != 0 && ReplenishmentFromEntranceCancelResponse.result != 10)
                {
                    MercatorApi.Api.LastError = "erreur cancel";
                }
            }
            catch
            {
                MercatorApi.Api.LastError = "erreur cancel";
            }
            // The cancel response is set by now unless the call threw, so the FormClosed that
            // follows does not cancel again.
            Close();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // End  Replenishment entrance
            EndReplenishmentFromEntranceRequest objEndReplenishmentFromEntranceRequest = new EndReplenishmentFromEntranceRequest();

            objEndReplenishmentFromEntranceRequest.Id = _id;
            objEndReplenishmentFromEntranceRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            try
            {
                EndReplenishmentFromEntranceResponse = _payTermGlory.fccOperator.EndReplenishmentFromEntrance(
                    objEndReplenishmentFromEntranceRequest);
                // A non-zero end result or an exception sets both LastError and errorDeposit.
                if (EndReplenishmentFromEntranceResponse.result != 0)
                {
                    MercatorApi.Api.LastError = "erreur end";
                    errorDeposit = true;
                }
            }
            catch
            {
                MercatorApi.Api.LastError = "erreur end";
                errorDeposit = true;
            }
            DialogResult = DialogResult.OK; // closes once the replenishment has ended (a button's DialogResult closes Mono's modal forms before its Click handlers run)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GloryFormDeposit));
            this.panel1 = new Panel();
            this.buttonOk = new Button();
            this.pictureBox1 = new PictureBox();
            this.buttonCancel = new Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(216, 216);
            this.panel1.TabIndex = 8;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom;
            this.buttonOk.Location = new Point(11, 180);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = AnchorStyles.Top;
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(67, 67);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(93, 85);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(128, 180);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // GloryFormDeposit
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(216, 216);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GloryFormDeposit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GloryForm";
            this.FormClosed += new FormClosedEventHandler(this.GloryFormDeposit_FormClosed);
            this.Load += new EventHandler(this.GloryFormDeposit_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
