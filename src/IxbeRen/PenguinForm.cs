/*
 * Gets a signature from a phone by waiting on the database. The form sends a notification carrying
 * a fresh guid to one player id. It then runs a single long SQL batch that waits on the server
 * until a row with that guid in PENGUIN_SIGNATURES has a result. The batch deletes the row and
 * returns its bytes: more than one byte is the signature, and a shorter value means the user
 * cancelled on the phone. The outcome reaches the caller through DialogResult with retBytes or
 * retString, and the connection and token created during load are released when the form is
 * disposed.
 */
using MercatorApi;
using MercatorController;
using CalvoRia;
using ValreZo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Common;
using System.Globalization;

namespace IxbeRen
{
    internal class PenguinForm : SignPadBaseForm
    {
        private SignPadPenguin _signPadPenguin;
        private string _msg;
        private MercatorSqlConnection conn;
        /// <summary>
        /// Correlation key: it is sent to the phone as id and matched against
        /// PENGUIN_SIGNATURES.id, so each form instance waits only for its own answer.
        /// </summary>
        Guid guid = new Guid(Api.NewId());

        internal string retString;
        internal byte[] retBytes;

        #region "designer"
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelResult1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelResult3;
        private System.Windows.Forms.Label labelResult2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Windows Form Designer generated code"

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PenguinForm));
            panel1 = new System.Windows.Forms.Panel();
            labelResult3 = new System.Windows.Forms.Label();
            labelResult2 = new System.Windows.Forms.Label();
            labelResult1 = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            buttonCancel = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(labelResult3);
            panel1.Controls.Add(labelResult2);
            panel1.Controls.Add(labelResult1);
            panel1.Controls.Add(pictureBox1);
            panel1.Controls.Add(buttonCancel);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(356, 257);
            panel1.TabIndex = 8;
            // 
            // labelResult3
            // 
            labelResult3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelResult3.Location = new System.Drawing.Point(-1, 175);
            labelResult3.Name = "labelResult3";
            labelResult3.Size = new System.Drawing.Size(356, 17);
            labelResult3.TabIndex = 13;
            labelResult3.Text = "labelResult3";
            labelResult3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult2
            // 
            labelResult2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelResult2.Location = new System.Drawing.Point(-1, 155);
            labelResult2.Name = "labelResult2";
            labelResult2.Size = new System.Drawing.Size(356, 17);
            labelResult2.TabIndex = 12;
            labelResult2.Text = "labelResult2";
            labelResult2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult1
            // 
            labelResult1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelResult1.Location = new System.Drawing.Point(-1, 135);
            labelResult1.Name = "labelResult1";
            labelResult1.Size = new System.Drawing.Size(356, 17);
            labelResult1.TabIndex = 10;
            labelResult1.Text = "labelResult1";
            labelResult1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(76, 11);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(200, 100);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 9;
            pictureBox1.TabStop = false;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            buttonCancel.Location = new System.Drawing.Point(139, 221);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 8;
            buttonCancel.Text = "Annuler";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PenguinForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(356, 257);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PenguinForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "PenguinForm";
            Load += PenguinForm_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #endregion

        public PenguinForm(SignPadPenguin signPadPenguin, string msg)
        {
            _signPadPenguin = signPadPenguin;
            _msg = msg;
            InitializeComponent();
            base.passControls(labelResult1, labelResult2, labelResult3, buttonCancel);

            Disposed += PenguinForm_Disposed;
        }

        private void PenguinForm_Disposed(object sender, EventArgs e)
        {
            // Cancelling the token asks a running ExecuteReaderAsync to stop; the connection is
            // disposed afterwards on the same background task.
            Task.Run(() =>
            {
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null;
                conn?.Dispose();
            });
        }

        private void PenguinForm_Load(object sender, EventArgs e)
        {
            // The work runs from a one-shot 250 ms timer so that Load returns first; the tick
            // disables and disposes the timer before anything else.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += async (ss, ee) =>
            {
                timer.Enabled = false;
                timer.Dispose();

                display(Api.Iif_langue(Globals.Langue, "Sending notification", "Notificatie verzenden", "Envoi notification"));
                // The notification goes out before the connection is opened, so a connection
                // failure comes after the phone was already asked to sign.
                int rs1 = await sendNotif();
                if (rs1 == 0)
                {
                    retString = Api.Iif_langue(Globals.Langue, "Failed to send the notification!", "Kan Notificatie niet verzenden!", "Echec lors de l'envoi de la notification !");
                    DialogResult = DialogResult.No;
                    return;
                }

                conn = new MercatorSqlConnection(Globals.RepData, false);
                if (conn.Connection == null)
                {
                    retString = conn.LastError;
                    DialogResult = DialogResult.No;
                    return;
                }

                // The token lives twice the SQL loop's own limit of _timeOutSignature seconds, so
                // the loop's own ending is reached first.
                cancellationTokenSource = new CancellationTokenSource(new TimeSpan(0, 0, _signPadPenguin._timeOutSignature * 2));

                display(Api.Iif_langue(Globals.Langue, "Waiting for result", "Wachtend resultaat", "Attente résultat"));
                // Not awaited: listenSql is async void and reports only through DialogResult,
                // retString and retBytes.
                listenSql();
            };

            timer.Enabled = true;
        }

        private async Task<int> sendNotif()
        {
            // Action Signature with the guid as id tells the phone which row to answer; moment is
            // a culture-independent yyyyMMddHHmmss stamp.
            Dictionary<string, object> dicoParams = new Dictionary<string, object>()
            {
                {"title", Api.Iif_langue(Globals.Langue,"Signature","Handtekening","Signature")},
                {"action", "Signature"},
                {"moment", DateTime.Now.ToString("yyyyMMddHHmmss",DateTimeFormatInfo.InvariantInfo)},
                {"id", guid},
                {"msg", _msg }
            };

            string[] onlyThisUser = new string[] { _signPadPenguin._playerId };

            return await NotificationClient.SendAsync(Api.Iif_langue(Globals.Langue, "Signature", "Handtekening", "Signature") + " | " + DateTime.Now.ToString(),
                Guid.Empty.ToString(),
                dicoParams,
                onlyThisUser,
                NotificationClient.ResultMode.none);
        }

        internal async void listenSql()
        {
            byte[] bytes = null;

            // The row is checked every 100 ms. Once its result is non-null, the row is deleted and
            // the result selected, which ends the batch. After @timeOutSignature seconds the loop
            // ends without a select, so no rows come back; with 30 s that is about 300 checks.
            string reqSql = $@"
                declare @result varbinary(MAX), @t0 datetime
                set @t0 = getdate()
                while DATEDIFF(second, @t0, getdate()) <= @timeOutSignature
                begin
                    select @result=result from PENGUIN_SIGNATURES where id=@id
                    if @result is not null
	                begin
		                delete from PENGUIN_SIGNATURES where id=@id
		                select @result as result
		                return
	                end
                    WAITFOR DELAY '00:00:00.100'
                end  ".UnIndent(4);

            using (SqlCommand cmd = new SqlCommand(reqSql, conn.Connection))
            {
                // 0 removes the client command timeout, leaving the batch's own loop and the token
                // as the only limits.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@timeOutSignature", _signPadPenguin._timeOutSignature);
                cmd.Parameters.AddWithValue("@id", guid);
                try
                {
                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync(cancellationTokenSource.Token))
                    {
                        // The timeout is no longer needed once the reader exists. Nulling the
                        // field keeps the Disposed handler away from the disposed source.
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource = null;
                        // No rows means the server loop ran out of time, and execution falls
                        // through to message (2).
                        if (reader.HasRows)
                        {
                            reader.Read();
                            object ox = reader.GetValue(0);
                            // A DBNull or non-binary value fails the byte[] cast and gives message
                            // (1).
                            if (ox != null && (bytes = ox as byte[]) != null)
                            {
                                // One byte or less is the phone's cancel marker, e.g. 1 byte gives
                                // No with the cancel message, while 2,000 bytes give OK with
                                // retBytes set.
                                if (bytes.Length > 1)
                                    retBytes = bytes;
                                else
                                    retString = Api.Iif_langue(Api.ApiLangue, "Signature canceled by user!", "Handtekening geannuleerd door de gebruiker!", "Signature annulée par l'utilisateur !");
                                DialogResult = bytes.Length > 1 ? DialogResult.OK : DialogResult.No;
                            }
                            else
                            {
                                retString = Api.Iif_langue(Api.ApiLangue, "No answer from CalvoRia!", "Geen antwoord van CalvoRia!", "Pas de réponse de CalvoRia !") + " (1)";
                                DialogResult = DialogResult.No;
                            }
                            return;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    retString = ex.Message;
                    DialogResult = DialogResult.No;
                    return;
                }
                catch (Exception ex)
                {
                    retString = ex.Message;
                    DialogResult = DialogResult.No;
                    return;
                }
            }
            // Reached only when the reader returned no rows.
            retString = Api.Iif_langue(Api.ApiLangue, "No answer from CalvoRia!", "Geen antwoord van CalvoRia!", "Pas de réponse de CalvoRia !") + " (2)";
            DialogResult = DialogResult.No;
        }
    }
}
