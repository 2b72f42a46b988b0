/*
 * Runs one terminal exchange in a modal window. For a transaction, the form sends the request the
 * caller prepared when it loads. Progress text from any thread goes through display() into a
 * five-line rolling log. Cancel either closes the window or, once the request has gone out, asks
 * the terminal to abort. The retry button, shown and enabled from outside through
 * visibleButtonRetry and enableButtonRetry, sends a last-transaction status request, and getTicket
 * sends a receipt request; both reuse the transaction id from the original request.
 */
using MelraTec.TlvLib;
using MercatorApi;
using MercatorController;
using ZenmeRio.Ingenico;
using System;
using System.Windows.Forms;

namespace ZenmeRio
{
    class IngenicoForm : PayTermBaseModalForm
    {
        PayTermIngenico.CommandsEnum _cmd;
        PayTermIngenico _payTermIngenico;
        double _montant;
        Form _billingForm;
        /// <summary>
        /// The original request; its tag 0x1a value is copied into every follow-up request so the
        /// terminal answers about the same transaction.
        /// </summary>
        TlvMessageEcr _requestMessage;

        enum functionsEnum { debit=0, reversal };

        /// <summary>
        /// Becomes true only after the transaction request was sent without error;
        /// buttonCancel_Click reads it to choose between aborting at the terminal and just closing
        /// the dialog.
        /// </summary>
        internal bool please_abort_if_cancel = false;

        internal TlvConstructed tlvResponseMessage = null;
        internal string cardholderTicket = null;
        internal string merchantTicket = null;
        internal string msg = null;
        internal string merchantMessage = null;

        public IngenicoForm(PayTermIngenico.CommandsEnum cmd,PayTermIngenico payTermIngenico, double montant, Form billingForm, TlvMessageEcr requestMessage)
        {
            _cmd = cmd;
            _payTermIngenico = payTermIngenico;
            _montant = montant;
            _billingForm = billingForm;
            _requestMessage = requestMessage;

            InitializeComponent();

            buttonCancel.Text = Api.Iif_langue(Globals.Langue, "Abandon", "Cancel");
            // Only a transaction can be cancelled from this window; other commands show their enum
            // name instead of an amount.
            buttonCancel.Visible = cmd == PayTermIngenico.CommandsEnum.Transaction;

            if (cmd == PayTermIngenico.CommandsEnum.Transaction)
                labelAmount.Text = Api.Transform(montant, "### ### ##0.00") + " EUR";
            else
                labelAmount.Text = cmd.ToString();

            // The designer fills these labels with placeholder text and display() writes into the
            // first empty one, so they must start empty.
            labelResult1.Text = "";
            labelResult2.Text = "";
            labelResult3.Text = "";
            labelResult4.Text = "";
            labelResult5.Text = "";
        }

        private void IngenicoForm_Load(object sender, EventArgs e)
        {
            // Only transactions are sent from here; for other commands the form waits for calls
            // from outside.
            if (_cmd == PayTermIngenico.CommandsEnum.Transaction)
            {
                try
                {
                    _payTermIngenico.mConnectionHandler.SendMessage(_requestMessage);
                    please_abort_if_cancel = true;
                    MelraTec.TlvCashRegisterLib.ConnectionHandler.WriteToFile(_requestMessage,"TransactionRequest.msg");
                    display("Request sent...");
                }
                catch (Exception ex)
                {
                    display(String.Format("Error sending request: {0}", ex.Message));
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            display(Api.Iif_langue(Api.ApiLangue,"Annulation...","Canceling..."));

            // Before the request is out there is nothing to abort, so the dialog closes with
            // DialogResult.Cancel. Afterwards the abort goes to the terminal, the button is
            // disabled against repeated aborts, and the window stays open.
            if (please_abort_if_cancel)
            {
                _payTermIngenico.CancelRequest();
                buttonCancel.Enabled = false;
            }
            else
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Calls from other threads are re-posted to the UI thread, and exceptions from Invoke are
        /// dropped. Messages fill labels 1 to 5 in order; once all five are used, each new one
        /// scrolls the rest up, so after m1..m6 the labels show m2..m6. An empty message leaves its
        /// slot empty, so the next one lands in the same slot.
        /// </summary>
        internal void display(string s)
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new ActivityForm.NewMessageDelegate(display), new object[] { s });
                }
                catch
                { }
            }
            else
            {
                if (labelResult1.Text == "")
                    labelResult1.Text = s;
                else if (labelResult2.Text == "")
                    labelResult2.Text = s;
                else if (labelResult3.Text == "")
                    labelResult3.Text = s;
                else if (labelResult4.Text == "")
                    labelResult4.Text = s;
                else if (labelResult5.Text == "")
                    labelResult5.Text = s;
                else
                {
                    labelResult1.Text = labelResult2.Text;
                    labelResult2.Text = labelResult3.Text;
                    labelResult3.Text = labelResult4.Text;
                    labelResult4.Text = labelResult5.Text;
                    labelResult5.Text = s;
                }
            }
        }

        /// <summary>
        /// The string parameter only matches ActivityForm.NewMessageDelegate for the Invoke round
        /// trip; its value is ignored.
        /// </summary>
        internal void visibleButtonRetry(string nihil = null)
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new ActivityForm.NewMessageDelegate(visibleButtonRetry), new object[] { "" });
                }
                catch
                { }
            }
            else
            {
                buttonRetry.Visible = true;
            }
        }

        /// <summary>
        /// Same thread marshalling as visibleButtonRetry; the button starts disabled in the
        /// designer and each retry click disables it again.
        /// </summary>
        internal void enableButtonRetry(string nihil = null)
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new ActivityForm.NewMessageDelegate(enableButtonRetry), new object[] { "" });
                }
                catch
                { }
            }
            else
            {
                buttonRetry.Enabled = true;
            }
        }

        private void buttonRetry_Click(object sender, EventArgs e)
        {
            // Without an enabled terminal nothing is sent and the button stays enabled.
            if (!_payTermIngenico.Enabled)
                return;

            buttonRetry.Enabled = false;

            display("Requesting last transaction information...");

            TlvMessageEcr req_message = _payTermIngenico.CreateMessage(MelraTec.TlvLib.MessageType.LastTransactionStatusRequest);

            UInt64 transaction_id = _requestMessage.Body.FindTlv(0x1a).GetValueUInt64FromHex();
            req_message.Body.AddTlvUInt64AsHex(0x1a, transaction_id);

            try
            {
                _payTermIngenico.mConnectionHandler.SendMessage(req_message);
                MelraTec.TlvCashRegisterLib.ConnectionHandler.WriteToFile(req_message,"LastTransactionStatusRequest.msg");
            }
            catch (Exception ex)
            {
                display(String.Format("Error sending last transaction status request: {0}", ex.Message ?? "null"));
            }
        }

        /// <summary>
        /// Builds the receipt request as a constructed tag 0xa5 holding tag 0x4e and tag 0x4f. Tag
        /// 0x4e is 1 when IGNCO_PRNT is TERMINAL and 2 otherwise. Tag 0x4f holds the width in BCD:
        /// 36, or IGNCO_WDTH when that is above zero, for example 40. The transaction id from the
        /// original request follows.
        /// </summary>
        internal void getTicket(string nihil = null)
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new ActivityForm.NewMessageDelegate(getTicket), new object[] { "" });
                }
                catch
                { }
            }
            else
            {
                TlvMessageEcr req_message = _payTermIngenico.CreateMessage(MelraTec.TlvLib.MessageType.LastTransactionTicketRequest);
                TlvConstructed tlv = new TlvConstructed(0xa5);
                if (_payTermIngenico.IGNCO_PRNT == PayTermIngenico.TicketEnum.TERMINAL)
                    tlv.AddTlvUInt8AsHex(0x4e, 1);
                else
                    tlv.AddTlvUInt8AsHex(0x4e, 2);
                byte width = 36;
                if (_payTermIngenico.IGNCO_WDTH > 0)
                    width = _payTermIngenico.IGNCO_WDTH;
                tlv.AddTlvUInt8AsBcd(0x4f, width);
                req_message.Body.AddTlv(tlv);

                UInt64 transaction_id = _requestMessage.Body.FindTlv(0x1a).GetValueUInt64FromHex();
                req_message.Body.AddTlvUInt64AsHex(0x1a, transaction_id);

                try
                {
                    _payTermIngenico.mConnectionHandler.SendMessage(req_message);
                    MelraTec.TlvCashRegisterLib.ConnectionHandler.WriteToFile(req_message, "LastTransactionTicketRequest.msg");
                }
                catch (Exception ex)
                {
                    display(String.Format("Error sending last transaction status request: {0}", ex.Message ?? "null"));
                }
            }

        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IngenicoForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.labelResult5 = new System.Windows.Forms.Label();
            this.labelResult4 = new System.Windows.Forms.Label();
            this.labelResult3 = new System.Windows.Forms.Label();
            this.labelResult2 = new System.Windows.Forms.Label();
            this.labelAmount = new System.Windows.Forms.Label();
            this.labelResult1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.buttonRetry);
            this.panel1.Controls.Add(this.labelResult5);
            this.panel1.Controls.Add(this.labelResult4);
            this.panel1.Controls.Add(this.labelResult3);
            this.panel1.Controls.Add(this.labelResult2);
            this.panel1.Controls.Add(this.labelAmount);
            this.panel1.Controls.Add(this.labelResult1);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(356, 257);
            this.panel1.TabIndex = 8;
            // 
            // buttonRetry
            // 
            this.buttonRetry.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonRetry.Enabled = false;
            this.buttonRetry.Location = new System.Drawing.Point(268, 221);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(75, 23);
            this.buttonRetry.TabIndex = 16;
            this.buttonRetry.Text = "Réessayer";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Visible = false;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // labelResult5
            // 
            this.labelResult5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResult5.Location = new System.Drawing.Point(-1, 185);
            this.labelResult5.Name = "labelResult5";
            this.labelResult5.Size = new System.Drawing.Size(356, 17);
            this.labelResult5.TabIndex = 15;
            this.labelResult5.Text = "labelResult5";
            this.labelResult5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult4
            // 
            this.labelResult4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResult4.Location = new System.Drawing.Point(-1, 165);
            this.labelResult4.Name = "labelResult4";
            this.labelResult4.Size = new System.Drawing.Size(356, 17);
            this.labelResult4.TabIndex = 14;
            this.labelResult4.Text = "labelResult4";
            this.labelResult4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult3
            // 
            this.labelResult3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResult3.Location = new System.Drawing.Point(-1, 145);
            this.labelResult3.Name = "labelResult3";
            this.labelResult3.Size = new System.Drawing.Size(356, 17);
            this.labelResult3.TabIndex = 13;
            this.labelResult3.Text = "labelResult3";
            this.labelResult3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult2
            // 
            this.labelResult2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResult2.Location = new System.Drawing.Point(-1, 125);
            this.labelResult2.Name = "labelResult2";
            this.labelResult2.Size = new System.Drawing.Size(356, 17);
            this.labelResult2.TabIndex = 12;
            this.labelResult2.Text = "labelResult2";
            this.labelResult2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelAmount
            // 
            this.labelAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAmount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAmount.Location = new System.Drawing.Point(-1, 73);
            this.labelAmount.Name = "labelAmount";
            this.labelAmount.Size = new System.Drawing.Size(356, 23);
            this.labelAmount.TabIndex = 11;
            this.labelAmount.Text = "labelAmount";
            this.labelAmount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult1
            // 
            this.labelResult1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResult1.Location = new System.Drawing.Point(-1, 105);
            this.labelResult1.Name = "labelResult1";
            this.labelResult1.Size = new System.Drawing.Size(356, 17);
            this.labelResult1.TabIndex = 10;
            this.labelResult1.Text = "labelResult1";
            this.labelResult1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(105, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(152, 53);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancel.Location = new System.Drawing.Point(139, 221);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // IngenicoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(356, 257);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IngenicoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "IngenicoForm";
            this.Load += new System.EventHandler(this.IngenicoForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// panel1 is the only Panel placed directly on the form; PayTermBaseModalForm.InSelfScan
        /// hides the buttons of the first such Panel, so both buttons sit inside it.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelResult3;
        private System.Windows.Forms.Label labelResult2;
        private System.Windows.Forms.Label labelResult5;
        private System.Windows.Forms.Label labelResult4;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Label labelResult1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonRetry;
    }
}
