/*
 * Shows the amount due in a small borderless dialog while the cash machine takes payment and gives
 * change. The outcome is reported through DialogResult, ChangeResponse and errorChange. For a
 * Transaction command, Load starts changeRequest, which sends the amount in cents through the
 * terminal's fccOperator, optionally inside an Open and Close session. Whatever closes the dialog,
 * FormClosed runs last and sends ChangeCancel unless the change returned 0, so an unfinished
 * operation is cancelled on the machine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Glory.Cash.WebInterface.FcclLib.SmartOffice120;
using System.Xml.Serialization;

namespace ZenmeRio
{
    class GloryForm : PayTermBaseModalForm
    {
        private enum functionsEnum { debit, reversal };
        /// <summary>
        /// Only Transaction starts a change request on Load; any other command leaves the dialog
        /// showing the amount until it is closed.
        /// </summary>
        private PayTermGlory.CommandsEnum _cmd;
        private PayTermGlory _payTermGlory;
        private double _montant;
        private Form _billingForm;
        private string _id;
        /// <summary>
        /// Sequence number of the change request, reused by the cancel and close requests in
        /// FormClosed so they refer to the same operation.
        /// </summary>
        private string _seqNo;
        OpenResponse openResponse;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Stays null until the machine answers the change request; FormClosed treats null the same
        /// as a failed result and cancels.
        /// </summary>
        public ChangeResponse ChangeResponse { get; private set; }

        public bool errorChange = false;

        /// <summary>
        /// Chooses whether the change is wrapped in an Open and Close session; the constructor sets
        /// it to false.
        /// </summary>
        private bool usedSession = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="payTermGlory"></param>
        /// <param name="id"></param>
        /// <param name="montant"></param>
        /// <param name="billingForm"></param>
        public GloryForm(PayTermGlory.CommandsEnum cmd, PayTermGlory payTermGlory, string id, double montant, Form billingForm)
        {
            _cmd = cmd;
            _payTermGlory = payTermGlory;
            _montant = montant;
            _billingForm = billingForm;
            _id = id;
            InitializeComponent();
            this.buttonCancel.Text = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, 1);
            this.labelAmount.Text = MercatorApi.Api.Transform(montant, "### ### ##0.00") + " EUR";
            usedSession = false;
        }

        /// <summary>
        ///  Load Form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GloryForm_Load(object sender, EventArgs e)
        {
            switch (_cmd)
            {
                case PayTermGlory.CommandsEnum.Transaction:
                    changeRequest();
                    break;
            }
        }

        /// <summary>
        /// Runs from Load as async void, so the form stays responsive while the machine works;
        /// setting DialogResult closes the form when it is shown modally, which in turn runs
        /// FormClosed.
        /// </summary>
        private async void changeRequest()
        {
            if (usedSession == true)
            {
                // open
                OpenRequest objOpenRequest = new OpenRequest();
                objOpenRequest.Id = _id;
                objOpenRequest.SeqNo = _payTermGlory.GetSequenceNumber();

                openResponse = await _payTermGlory.fccOperator.OpenAsync(objOpenRequest);

                if (openResponse == null || openResponse.result != 0)
                {
                    MercatorApi.Api.LastError = "Terminal not ready";
                    Close();
                }
            }

            // change 
            ChangeRequest objChangeRequest = new ChangeRequest();
            objChangeRequest.Id = _id;
            objChangeRequest.SeqNo = _payTermGlory.GetSequenceNumber();
            // The machine takes whole cents: 12.50 EUR becomes 1250, and rounding first turns a
            // product such as 1998.9999 into 1999.
            objChangeRequest.Amount = Convert.ToInt32(Math.Round(_montant * 100, 0));
            if (openResponse != null)
                objChangeRequest.SessionID = openResponse.SessionID;

            _seqNo = objChangeRequest.SeqNo;

            this.ChangeResponse = await _payTermGlory.fccOperator.ChangeAsync(objChangeRequest);

            // Once the machine has answered, Cancel can no longer be pressed; the result alone
            // decides how the form closes.
            buttonCancel.Enabled = false;

            if (this.ChangeResponse == null)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            if (this.ChangeResponse.result < 0)
            {
                MercatorApi.Api.LastError = "ChangeOperationCompleted Error.\nMsg=" + this.ChangeResponse.ErrorMessage;
                DialogResult = DialogResult.Cancel;
                return;
            }

            if (this.ChangeResponse.result != 0)
            {
                // Result 10 is flagged separately in errorChange so the caller can tell it from
                // other refusals; every non-zero result still cancels.
                if(this.ChangeResponse.result == 10)
                    errorChange = true;

                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Runs on every close path; unless the change returned 0 it sends a synchronous
        /// ChangeCancel, and any failure or exception from the cancel or close calls only sets
        /// LastError, so these calls never throw out of the handler.
        /// </summary>
        private void GloryForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.ChangeResponse == null || this.ChangeResponse.result != 0)
            {
                // cancel
                try
                {
                    ChangeCancelRequest objChangeCancelRequest = new ChangeCancelRequest();
                    objChangeCancelRequest.Id = _id;
                    objChangeCancelRequest.SeqNo = _seqNo;

                    if(usedSession == true)
                        objChangeCancelRequest.SessionID = openResponse.SessionID;

                    ChangeCancelResponse objChangeCancelResponse = _payTermGlory.fccOperator.ChangeCancel(objChangeCancelRequest);
                    if(objChangeCancelResponse.result != 0)
                        MercatorApi.Api.LastError = "erreur cancel";
                }
                catch
                {
                    MercatorApi.Api.LastError = "erreur cancel";
                }
            }

            // With a session, the Close request is sent after any cancel, reusing the change
            // sequence number and session ID.
            if(usedSession == true)
            {
                // close
                try
                {
                    CloseRequest closeRequest = new CloseRequest();
                    closeRequest.Id = _id;
                    closeRequest.SeqNo = _seqNo;
                    closeRequest.SessionID = openResponse.SessionID;
                    _payTermGlory.fccOperator.Close(closeRequest);
                }
                catch
                {
                    MercatorApi.Api.LastError = "erreur close";
                }
            }
        }

        /// <summary>
        /// Bouton annuler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closing here is the whole cancel path: FormClosed sees no successful ChangeResponse
            // and sends the cancel request.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GloryForm));
            this.panel1 = new Panel();
            this.labelAmount = new Label();
            this.buttonCancel = new Button();
            this.pictureBox1 = new PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.labelAmount);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(216, 216);
            this.panel1.TabIndex = 8;
            // 
            // labelAmount
            // 
            this.labelAmount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelAmount.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelAmount.Location = new Point(0, 28);
            this.labelAmount.Name = "labelAmount";
            this.labelAmount.Size = new Size(215, 23);
            this.labelAmount.TabIndex = 11;
            this.labelAmount.Text = "labelAmount";
            this.labelAmount.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom;
            this.buttonCancel.Location = new Point(70, 180);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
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
            // GloryForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(216, 216);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GloryForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GloryForm";
            this.FormClosed += new FormClosedEventHandler(this.GloryForm_FormClosed);
            this.Load += new EventHandler(this.GloryForm_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
