/*
 * Gets a customer's signature on a PDF through a phone. GetSignature finds the PDF and the target
 * file on the owning form by reflection, then shows PenguinViaOkSignForm modally. Once loaded,
 * that form uploads the PDF with OkSign.UploadPdfForSignatureAsync and pushes a notification with
 * the first returned URL to one player id. It then polls a web service every 1.5 s until enough
 * signatures are valid, and downloads the signed document into retBytes. The outcome travels back
 * through DialogResult (OK or No) plus retString or retBytes, which GetSignature reads after
 * ShowDialog returns; a stored portal document is removed when the form is disposed.
 */
using MercatorApi;
using MercatorController;
using CalvoRia;
using MellaBex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxbeRen
{
    /// <summary>
    /// The customizer's answer to FormDescriptorForOkSign: a non-empty CancelMessage aborts the
    /// signature; otherwise FormDescriptor goes to the upload, and SignedFileName is where the
    /// signed PDF is saved.
    /// </summary>
    public class SignPadPenguinRet
    {
        public MellaBex.OkSign.FormDescriptor FormDescriptor { get; set; }
        public string SignedFileName { get; set; }
        public string CancelMessage { get; set; }
    }

    internal class PenguinViaOkSignForm : SignPadBaseForm
    {
        private SignPadPenguinOkSign signPadPenguinOkSign;
        private string msg;
        private string fileName;
        private OkSign.FormDescriptor formDescriptor;
        /// <summary>
        /// Portal document to delete when the form is disposed. It holds the uploaded DocId first,
        /// is replaced by SignedDocId once signing completes, and stays null if the upload failed.
        /// </summary>
        private string idDocToRemoveOnOkSignPortal;

        /// <summary>
        /// Outcome read by GetSignature after ShowDialog: retString holds the message when
        /// DialogResult is No, and retBytes holds the signed PDF when it is OK.
        /// </summary>
        internal string retString;
        internal byte[] retBytes;

        #region "Designer"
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PenguinViaOkSignForm));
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
            // PenguinViaOkSignForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(356, 257);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PenguinViaOkSignForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "PenguinViaOkSignForm";
            Load += PenguinViaOkSignForm_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #endregion

        public PenguinViaOkSignForm(SignPadPenguinOkSign signPadPenguinOkSign, string msg, string fileName, OkSign.FormDescriptor formDescriptor)
        {
            this.signPadPenguinOkSign = signPadPenguinOkSign;
            this.msg = msg;
            this.fileName = fileName;
            this.formDescriptor = formDescriptor;

            InitializeComponent();
            base.passControls(labelResult1, labelResult2, labelResult3, buttonCancel);

            Disposed += PenguinViaOkSignForm_Disposed;
        }

        private void PenguinViaOkSignForm_Disposed(object sender, EventArgs e)
        {
            // Unsubscribes first so the handler runs once; cancelling the token makes the polling
            // loop in listenWebService stop at its next check.
            Disposed -= PenguinViaOkSignForm_Disposed;

            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;

            // The removal is started without being awaited, and its result is discarded.
            if (!string.IsNullOrEmpty(idDocToRemoveOnOkSignPortal))
                Task.Run(async () => await OkSign.RemoveAsync(idDocToRemoveOnOkSignPortal, signPadPenguinOkSign.authorizationHeader,10));
        }

        private void PenguinViaOkSignForm_Load(object sender, EventArgs e)
        {
            // The work is moved to a one-shot 250 ms timer so that Load returns and the form can
            // show before the upload starts; the first tick disables and disposes the timer so it
            // never fires again.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += async (ss, ee) =>
            {
                timer.Enabled = false;
                timer.Dispose();

                display("Ok!Sign...");

                // One token bounds both the upload and the polling loop, which stop once
                // timeOutSignature seconds have passed from here. The constructor keeps that value
                // at 20 or more.
                cancellationTokenSource = new CancellationTokenSource(new TimeSpan(0, 0, signPadPenguinOkSign.timeOutSignature));

                (OkSign.OkSignResponse response, string error) r1 = await OkSign.UploadPdfForSignatureAsync(fileName, formDescriptor,signPadPenguinOkSign.authorizationHeader,10, cancellationTokenSource);

                // Setting DialogResult on a modal form closes it, and control returns to
                // GetSignature, which shows retString.
                if (!string.IsNullOrEmpty(r1.error))
                {
                    retString = r1.error;
                    DialogResult = DialogResult.No;
                    return;
                }

                // Recorded before notifying so that the uploaded document is removed on disposal
                // even if the notification or the polling fails.
                idDocToRemoveOnOkSignPortal = r1.response.DocId;

                display(Api.Iif_langue(Globals.Langue, "Sending notification", "Notificatie verzenden", "Envoi notification"));
                // The phone receives the signing URL of the first result entry; a return of 0 from
                // SendAsync is treated as failure.
                int rs1 = await sendNotif(r1.response.Result[0].Url);
                if (rs1 == 0)
                {
                    retString = Api.Iif_langue(Globals.Langue, "Failed to send the notification!", "Kan Notificatie niet verzenden!", "Echec lors de l'envoi de la notification !");
                    DialogResult = DialogResult.No;
                    return;
                }

                display(Api.Iif_langue(Globals.Langue, "Waiting for result", "Wachtend resultaat", "Attente résultat"));
                // Not awaited: listenWebService is async void and reports its outcome only through
                // DialogResult, retString and retBytes.
                listenWebService(r1.response.DocId);
            };

            timer.Enabled = true;
        }

        private async Task<int> sendNotif(string url)
        {
            // Payload for the phone: action ShowUrl goes with url, and moment is a
            // culture-independent 14-digit yyyyMMddHHmmss stamp.
            Dictionary<string, object> dicoParams = new Dictionary<string, object>()
            {
                {"title", Api.Iif_langue(Globals.Langue,"Signature","Handtekening","Signature")},
                {"action", "ShowUrl"},
                {"moment", DateTime.Now.ToString("yyyyMMddHHmmss",DateTimeFormatInfo.InvariantInfo)},
                {"msg", msg },
                {"url", url }
            };

            // Only the configured player id receives the notification.
            string[] onlyThisUser = new string[] { signPadPenguinOkSign.playerId };

            return await NotificationClient.SendAsync(Api.Iif_langue(Globals.Langue, "Signature", "Handtekening", "Signature") + " | " + DateTime.Now.ToString(),
                Guid.Empty.ToString(),
                dicoParams,
                onlyThisUser,
                NotificationClient.ResultMode.none);
        }

        /// <summary>
        /// Polls every 1.5 s until the signature counts are met, the token is cancelled or times
        /// out, or a call fails. Each failure sets DialogResult to No and puts its message in
        /// retString.
        /// </summary>
        private async void listenWebService(string docId)
        {
            // A ';' is prefixed to the authorization header so that a field before its first ';'
            // is enclosed by delimiters for StrExtract.
            OkSign.GetOkSignHookInfoDescriptor getOkSignHookInfoDescriptor = new OkSign.GetOkSignHookInfoDescriptor
            {
                SourceDocId = docId,
                AccountNbr = Api.ValSafeInt(Api.StrExtract(";" + signPadPenguinOkSign.authorizationHeader, ";", ";"))
            };

            OkSign.OkSignHookInfoDescriptor r1 = null;
            // Checks both the source and its token, and also stops if the Disposed handler has
            // nulled the field.
            while (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested && !cancellationTokenSource.Token.IsCancellationRequested)
            {
                r1 = await xFunctions.xCallWebService<OkSign.OkSignHookInfoDescriptor>("https://restapi.example/api/OkSignHookInfo", getOkSignHookInfoDescriptor);
                if (r1 == null)
                {
                    retString = xFunctions.xCallWebServiceLastError;
                    DialogResult = DialogResult.No;
                    return;
                }

                if (!string.IsNullOrEmpty(r1.Error))
                {
                    retString = r1.Error;
                    DialogResult = DialogResult.No;
                    return;
                }

                // Signing is complete when the document is known and the valid signatures reach
                // the required count, e.g. 1 of 1 or 2 of 2; while NotFound is true the loop keeps
                // waiting.
                if (!r1.NotFound && r1.NbrOfSigaturesValid >= r1.NbrOfSigaturesRequired)
                {
                    // Switching to the signed copy's id makes disposal remove that copy from the
                    // portal rather than the original upload.
                    idDocToRemoveOnOkSignPortal = r1.SignedDocId;
                    break;
                }
                await Task.Delay(1500);
            }

            // A result already set elsewhere is kept; the steps below must not overwrite it.
            if (DialogResult != DialogResult.None)
                return;

            if (cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested || cancellationTokenSource.Token.IsCancellationRequested)
            {
                retString = Api.Iif_langue(Api.ApiLangue,"The operation has been cancelled!", "De operatie werd geannuleerd!", "L'opération a été annulée !");
                DialogResult = DialogResult.No;
                return;
            }

            // A completed signing without a signed-document id is reported as "No result!".
            if (string.IsNullOrEmpty(r1?.SignedDocId))
            {
                retString = "No result!";
                DialogResult = DialogResult.No;
                return;
            }

            // The token is released before the download, so the download is no longer bounded by
            // the signature timeout. The Disposed handler then finds nothing to cancel.
            cancellationTokenSource.Dispose();
            cancellationTokenSource = null;

            (byte [] bytes, string error) r2 = await OkSign.DocumentRetrieveAsync(r1.SignedDocId, signPadPenguinOkSign.authorizationHeader,10);
            if(!string.IsNullOrEmpty(r2.error))
            {
                retString = r2.error;
                DialogResult = DialogResult.No;
                return;
            }

            retBytes = r2.bytes;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// Signature pad that routes signing through the OkSign upload and a phone notification;
    /// PenguinViaOkSignForm reads playerId, timeOutSignature and authorizationHeader from it.
    /// </summary>
    public class SignPadPenguinOkSign : SignPad
    {
        internal string playerId;
        internal int timeOutSignature;
        internal string authorizationHeader;

        public override string Lib { get { return "CalvoRia via Ok!Sign"; } }

        public SignPadPenguinOkSign(string playerId, string authorizationHeader, string timeOutSignature, string sha1)
        {
            // Construction is refused unless sha1 equals Api.Xsha1Internal of the first 17
            // characters of playerId, a fixed text and today's date as ddMMyyyy. A given sha1
            // therefore only matches on the day it was computed for.
            if (!isDayHash(playerId, sha1))
                throw new ApplicationException("Impossible to instanciate CalvoRia signature via Ok!Sign with these parameters !");

            this.playerId = playerId;
            this.authorizationHeader = authorizationHeader;
            // A timeout below 20 seconds is raised to 20, e.g. "5" gives 20 and "90" gives 90.
            this.timeOutSignature = Api.Max(Api.ValSafeInt(timeOutSignature), 20);
            init();
        }

        private void init()
        {
            // The pad is usable only with a player id, an authorization header and the PDF option
            // in Globals.MercatorOptions; otherwise GetSignature returns null at once.
            enabled = !string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(authorizationHeader) && Globals.MercatorOptions.Contains("PDF");
        }

        public override Image GetSignature(Form owningForm, string msg)
        {
            if (!enabled)
                return null;

            // The owning form must expose a public BillingEngine property and a public PdfToSign
            // method, plus SaveSignedFile for SQL-file paths. These are looked up by reflection,
            // so a form without them makes these calls throw.
            PropertyInfo propBillingEngine = owningForm.GetType().GetProperty("BillingEngine", BindingFlags.Instance | BindingFlags.Public);
            object instanceOfBillingEngine = propBillingEngine.GetValue(owningForm, null);
            PropertyInfo propCustomizer = instanceOfBillingEngine.GetType().GetProperty("Customizer", BindingFlags.Instance | BindingFlags.Public);
            ISignPadPenguin instanceOfCustomizer = propCustomizer.GetValue(instanceOfBillingEngine, null) as ISignPadPenguin;
            if (instanceOfCustomizer == null)
            {
                Api.Stop("No customizer implementing interface IxbeRen.ISignPadPenguin found!", owningForm);
                return null;
            }

            SignPadPenguinRet signPadPenguinRet = instanceOfCustomizer.FormDescriptorForOkSign(owningForm);
            if (signPadPenguinRet == null)
            {
                Api.Stop("Customizer implementing interface IxbeRen.ISignPadPenguin returned a null SignPadPenguinRet!", owningForm);
                return null;
            }

            // Each check below reports through Api.Stop and returns a null image.
            if (!string.IsNullOrEmpty(signPadPenguinRet.CancelMessage))
            {
                Api.Stop(signPadPenguinRet.CancelMessage, owningForm);
                return null;
            }

            if (string.IsNullOrEmpty(signPadPenguinRet.SignedFileName))
            {
                Api.Stop("Customizer implementing interface IxbeRen.ISignPadPenguin returned a null or empty SignedFileName string!", owningForm);
                return null;
            }

            MethodInfo methodPdfToSign = owningForm.GetType().GetMethod("PdfToSign", BindingFlags.Instance | BindingFlags.Public);
            string pdfToSign = methodPdfToSign.Invoke(owningForm, null)?.ToString();
            if (string.IsNullOrEmpty(pdfToSign))
            {
                Api.Stop("PdfToSign is null or empty!", owningForm);
                return null;
            }
            // PdfToSign reports its own errors as text prefixed "ERR:"; the prefix is cut before
            // display, e.g. "ERR:Locked" shows "Locked".
            if (pdfToSign.StartsWith("ERR:"))
            {
                Api.Stop(pdfToSign.Substring(4), owningForm);
                return null;
            }
            if (!Api.FileExists(pdfToSign))
            {
                Api.Stop(Api.Iif_langue(Globals.Langue, "File not found :", "Bestand niet gevonden :", "Fichier non trouvé :") + " " + pdfToSign + " !", owningForm);
                return null;
            }

            using (PenguinViaOkSignForm frm = new PenguinViaOkSignForm(this, msg, pdfToSign , signPadPenguinRet.FormDescriptor))
            {
                frm.ShowDialog(owningForm);
                // No carries a message to show; any other result except OK returns null without a
                // message.
                if (frm.DialogResult == DialogResult.No)
                    Api.Stop(frm.retString, owningForm);
                if (frm.DialogResult != DialogResult.OK)
                {
                    return null;
                }
                // Ordinary paths are written directly. Paths recognised by
                // Api.IsPathForSqlFileView go to the owning form's SaveSignedFile, and a false
                // return from it gives null.
                if (!Api.IsPathForSqlFileView(signPadPenguinRet.SignedFileName))
                {
                    try
                    {
                        File.WriteAllBytes(signPadPenguinRet.SignedFileName, frm.retBytes);
                    }
                    catch (Exception ex)
                    {
                        Api.Stop(signPadPenguinRet.SignedFileName + " : " + ex.Message, owningForm);
                        return null;
                    }
                }
                else
                {
                    MethodInfo methodSaveSignedFile = owningForm.GetType().GetMethod("SaveSignedFile", BindingFlags.Instance | BindingFlags.Public);
                    bool rs = (bool)methodSaveSignedFile.Invoke(owningForm, new object[] { signPadPenguinRet.SignedFileName, frm.retBytes });
                    if (!rs)
                        return null;
                }
                // Success is signalled by a PDF icon rather than a signature image, since the
                // signature lives in the saved file.
                return ZalvoVex.Properties.Resources.pdf32;
            }
        }
    }
}
