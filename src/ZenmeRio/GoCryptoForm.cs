/*
 * Modal dialog shown while a crypto payment is awaited; it shows the amount in EUR, a five-line
 * status log and a cancel button. Loading starts a one-shot 250 ms timer, so the work begins after
 * the form appears. The tick sends the request, opens a database connection and starts listening
 * with a cancellation token that expires after the terminal's payment timeout. Disposing the form
 * cancels that token and closes the connection.
 */
using MercatorApi;
using MercatorController;
using ValreZo;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenmeRio
{
    internal class GoCryptoForm : PayTermBaseModalForm
    {
        PayTermGoCrypto _payTermGoCrypto;
        double _montant;
        Form _billingForm;

        /// <summary>
        /// Created only after the connection opens; its lifetime is _timeOutPayment seconds, so 30
        /// gives a 30-second token.
        /// </summary>
        System.Threading.CancellationTokenSource cancellationTokenSource = null;
        MercatorSqlConnection conn;
        /// <summary>
        /// Message left for the caller, set when the request could not be sent.
        /// </summary>
        internal string ret;
        /// <summary>
        /// The service's id of the payment sent, which the status and cancel requests name.
        /// </summary>
        string transactionId;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Label labelResult1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelResult3;
        private System.Windows.Forms.Label labelResult2;
        private System.Windows.Forms.Label labelResult5;
        private System.Windows.Forms.Label labelResult4;

        private Guid guid = new Guid(Api.NewId());

        private System.ComponentModel.IContainer components = null;

        public GoCryptoForm(PayTermGoCrypto payTermGoCrypto, double montant, Form billingForm)
        {
            _payTermGoCrypto = payTermGoCrypto;
            _montant = montant;

            _billingForm = billingForm;

            InitializeComponent();

            buttonCancel.Text = Api.Iif_langue(Globals.Langue, 1);

            labelAmount.Text = Api.Transform(montant, "### ### ##0.00") + " EUR";
            labelResult1.Text = "";
            labelResult2.Text = "";
            labelResult3.Text = "";
            labelResult4.Text = "";
            labelResult5.Text = "";

            // Cleanup hangs on the Disposed event because Dispose(bool) only releases components.
            this.Disposed += GoCryptoForm_Disposed;

        }

        private void GoCryptoForm_Disposed(object sender, EventArgs e)
        {
            // The token and connection are released on a pool thread, so the UI thread does not
            // wait for them.
            Task.Run(() =>
            {
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null;
                conn?.Dispose();
            });
        }

        private void GoCryptoForm_Load(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += new EventHandler(async delegate (object ss, EventArgs ee)
            {
                // The timer is stopped and disposed in its first tick, so the work runs only once.
                timer.Enabled = false;
                timer.Dispose();
                display(Api.Iif_langue(Globals.Langue, "Sending notification", "Notificatie verzenden", "Envoi notification"));
                int x = await sendRequest();
                if (x == 0)
                {
                    ret = Api.Iif_langue(Globals.Langue, "Failed to send the notification!", "Kan Notificatie niet verzenden!", "Echec lors de l'envoi de la notification !");
                    this.DialogResult = DialogResult.No;
                    return;
                }
                conn = new MercatorSqlConnection(Globals.RepData, false);
                // Without a connection the handler stops here with the connection's error: no token
                // is created and listening never starts.
                if (conn.Connection == null)
                {
                    ret = conn.LastError;
                    this.DialogResult = DialogResult.No;
                    return;
                }
                cancellationTokenSource = new System.Threading.CancellationTokenSource(new TimeSpan(0, 0, _payTermGoCrypto._timeOutPayment));
                display(Api.Iif_langue(Globals.Langue, "Waiting for result", "Wachtend resultaat", "Attente résultat"));
                listenResult();
            });
            timer.Enabled = true;
        }

        /// <summary>
        /// Sends the payment (the amount in cents, this form's id as its reference); 1 once the
        /// service has given it a transaction id, 0 otherwise.
        /// </summary>
        private async Task<int> sendRequest()
        {
            var request = new PayTermGoCrypto.PaiementRequest
            {
                amount = (int)Math.Round(_montant * 100),
                currency = "EUR",
                payment_reference = guid.ToString(),
            };
            var r = await _payTermGoCrypto.requestAsync<PayTermGoCrypto.PaiementResponse>("payment/", PayTermGoCrypto.HttpWebRequestMethodEnum.POST, request);
            transactionId = r.Result?.transaction_id;
            return string.IsNullOrEmpty(transactionId) ? 0 : 1;
        }

        /// <summary>
        /// Asks the payment's status every second until it leaves IN_PROGRESS. When the payment
        /// time-out passes, or the form is closed, first, the payment is cancelled through the
        /// cancel request.
        /// </summary>
        internal async void listenResult()
        {
            if (transactionId == null)
                return;
            System.Threading.CancellationToken token = cancellationTokenSource.Token;
            while (!token.IsCancellationRequested && !IsDisposed)
            {
                var r = await _payTermGoCrypto.requestAsync<PayTermGoCrypto.StatutPaiementResponse>("payment/" + transactionId + "/", PayTermGoCrypto.HttpWebRequestMethodEnum.GET);
                if (r.Result == null)
                {
                    ret = r.Error;
                    DialogResult = DialogResult.No;
                    return;
                }
                if (r.Result.status != PayTermGoCrypto.statusEnum.IN_PROGRESS)
                {
                    bool paid = r.Result.status == PayTermGoCrypto.statusEnum.SUCCESS;
                    ret = paid ? $"<transaction_id>{transactionId}</transaction_id><status>{r.Result.status}</status>" : r.Result.status.ToString();
                    DialogResult = paid ? DialogResult.OK : DialogResult.No;
                    return;
                }
                try { await Task.Delay(1000, token); } catch (TaskCanceledException) { }
            }
            await _payTermGoCrypto.requestAsync<PayTermGoCrypto.StatutPaiementResponse>("payment/", PayTermGoCrypto.HttpWebRequestMethodEnum.DELETE, new PayTermGoCrypto.AbordCancelPaiementRequest { transaction_id = transactionId });
            if (IsDisposed)
                return;
            ret = Api.Iif_langue(Api.ApiLangue, "No answer from GoCrypto !", "Geen antwoord van GoCrypto !", "Pas de réponse de GoCrypto !");
            DialogResult = DialogResult.No;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel adds a localized text to the log, then closes the dialog with
            // DialogResult.Cancel.
            display(Api.Iif_langue(Api.ApiLangue, 1));
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Calls from other threads are passed to the UI thread through Invoke; any exception
        /// there, such as one from a disposed form, is swallowed.
        /// </summary>
        internal void display(string s)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new ZenmeRio.Ingenico.ActivityForm.NewMessageDelegate(display), s);
                }
                catch { }
            }
            else if (labelResult1.Text == "")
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
                // The checks above fill the lines from top to bottom first; once all five are
                // full, the messages scroll up one line, the oldest is dropped and the new one
                // goes last.
                labelResult1.Text = labelResult2.Text;
                labelResult2.Text = labelResult3.Text;
                labelResult3.Text = labelResult4.Text;
                labelResult4.Text = labelResult5.Text;
                labelResult5.Text = s;
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GoCryptoForm));
            this.panel1 = new System.Windows.Forms.Panel();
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
            this.pictureBox1.Location = new System.Drawing.Point(65, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(225, 61);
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
            // GoCryptoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(356, 257);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PenguinForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PenguinForm";
            this.Load += new System.EventHandler(this.GoCryptoForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
