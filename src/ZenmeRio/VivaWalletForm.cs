/*
 * Runs one card payment on the Viva Wallet terminal in a modal dialog. On load it connects to the
 * terminal, which greets first ("0014|810|00|..."), sends the payment request and waits on a
 * background task for the terminal's answer, at most the customer timeout. Cancel asks the
 * terminal to stop the payment. Messages are "LLLL|field|field...": LLLL is the whole message's
 * length in characters, the first field the message type (200 payment, 210 its answer, 400
 * cancel, 410 its answer, 810 the greeting). An approved answer (result 00) fills dicoRet and
 * closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;

namespace ZenmeRio
{
    internal class VivaWalletForm : PayTermBaseModalForm
    {
        private readonly PayTermVivaWallet _payTermVivaWallet;
        private readonly double _montant;
        private readonly Form _billingForm;
        private readonly Label labelAmount = new Label { Location = new Point(12, 12), Size = new Size(330, 30), Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label labelResult = new Label { Location = new Point(12, 52), Size = new Size(330, 60), TextAlign = ContentAlignment.MiddleCenter };
        private readonly Button buttonCancel = new Button { Location = new Point(140, 122), Size = new Size(75, 23) };
        /// <summary>
        /// The UI thread uses this field and closeSocket nulls it; waitAnswer works on its own
        /// reference.
        /// </summary>
        private Socket senderSocket;
        /// <summary>
        /// This is the sequence number of this dialog's payment; answers carrying another number
        /// are skipped.
        /// </summary>
        private string sequence;

        /// <summary>The approved payment's answer, by field name; set before DialogResult OK.</summary>
        internal Dictionary<string, string> dicoRet;

        public VivaWalletForm(PayTermVivaWallet payTermVivaWallet, double montant, Form billingForm)
        {
            _payTermVivaWallet = payTermVivaWallet;
            _montant = montant;
            _billingForm = billingForm;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(356, 160);
            Panel panel1 = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            panel1.Controls.AddRange(new Control[] { labelAmount, labelResult, buttonCancel });
            Controls.Add(panel1);
            labelAmount.Text = Api.Transform(montant, "### ### ##0.00") + " EUR";
            buttonCancel.Text = Api.Iif_langue(Globals.Langue, 1);
            buttonCancel.Click += buttonCancel_Click;
            Load += VivaWalletForm_Load;
            // The socket is closed whatever the dialog result, which also ends a pending read in
            // waitAnswer.
            FormClosed += (s, e) => closeSocket();
        }

        internal static string Frame(params string[] fields)
        {
            // The length counts characters, not UTF-8 bytes. For example, Frame("400","7") has the
            // body "|400|7" of 6 characters, plus 4 gives "0010|400|7".
            string body = "|" + string.Join("|", fields);
            return (body.Length + 4).ToString("D4") + body;
        }

        /// <summary>The fields of the next message (after its length).</summary>
        internal static string[] ReadFrame(Socket socket)
        {
            byte[] length = receive(socket, 4);
            // The four ASCII digits give the total length, so the body is that many characters
            // minus 4; int.Parse throws on non-digits. The leading "|" is dropped before
            // splitting.
            byte[] body = receive(socket, int.Parse(Encoding.ASCII.GetString(length)) - 4);
            return Encoding.UTF8.GetString(body).Substring(1).Split('|');
        }

        private static byte[] receive(Socket socket, int count)
        {
            byte[] buffer = new byte[count];
            // Receive can return fewer bytes than asked, so the loop repeats until count bytes
            // arrive; a return of 0 means the peer closed and is raised as ConnectionReset.
            for (int at = 0; at < count;)
            {
                int n = socket.Receive(buffer, at, count - at, SocketFlags.None);
                if (n <= 0) throw new SocketException((int)SocketError.ConnectionReset);
                at += n;
            }
            return buffer;
        }

        private void VivaWalletForm_Load(object sender, EventArgs e)
        {
            try
            {
                senderSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // TO_SOCKET covers the greeting and the send; waitAnswer later raises the read
                // timeout to TO_CUSTOMER.
                senderSocket.ReceiveTimeout = _payTermVivaWallet.TO_SOCKET;
                senderSocket.SendTimeout = _payTermVivaWallet.TO_SOCKET;
                // The greeting must be read before the payment request is sent.
                if (!_payTermVivaWallet.testIfTerminalIsReady(senderSocket))
                    throw new ApplicationException("Unexpected response in testIfTerminalIsReady!");
                // The static counter is shared by all dialogs and increases once per payment.
                sequence = (++PayTermVivaWallet.sessionSequence).ToString();
                string reference = _payTermVivaWallet.UniqueTxnIdFromExternal ?? Guid.NewGuid().ToString("N");
                // The amount is sent in cents; for example, 12.34 * 100 evaluates to
                // 1233.9999999999998, which rounds to 1234. "978" is the ISO 4217 code for euro.
                senderSocket.Send(Encoding.UTF8.GetBytes(Frame("200", sequence, Math.Round(_montant * 100).ToString("0"), "978", reference)));
                labelResult.Text = Api.Iif_langue(Api.ApiLangue, "Present the card", "Kaart aanbieden", "Présentez la carte");
            }
            catch (Exception ex)
            {
                // The dialog is hidden before the message so that the message shows over the
                // billing form.
                Visible = false;
                Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") + "\r\n" + ex.Message, _billingForm);
                DialogResult = DialogResult.Cancel;
                return;
            }
            // The task keeps its own reference, so closing the socket makes its read throw and
            // ends the task even after the field is nulled.
            Socket socket = senderSocket;
            Task.Run(() => waitAnswer(socket));
        }

        /// <summary>
        /// Reads until the payment's answer (a cancel's 410 comes first when the till cancelled),
        /// within the customer timeout.
        /// </summary>
        private void waitAnswer(Socket socket)
        {
            string[] answer = null;
            string error = null;
            try
            {
                socket.ReceiveTimeout = _payTermVivaWallet.TO_CUSTOMER;
                // Other frames, such as the 410 answer to a cancel, are skipped until the 210 for
                // this sequence arrives.
                do answer = ReadFrame(socket); while (answer[0] != "210" || answer[1] != sequence);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            try
            {
                // BeginInvoke moves the result to the UI thread; it throws
                // InvalidOperationException once the window handle is gone, and that case is
                // ignored.
                BeginInvoke(new MethodInvoker(() => answered(answer, error)));
            }
            catch (InvalidOperationException) { }
        }

        private void answered(string[] answer, string error)
        {
            // Answer fields: index 2 is the result code, 3 to 6 are the card type, authorisation
            // code, PAN and transaction id, and 3 carries the error text on failure.
            if (error == null && answer[2] == "00")
            {
                dicoRet = new Dictionary<string, string>
                {
                    { "resultCodeResp", answer[2] }, { "cardTypeResp", answer[3] }, { "authCodeResp", answer[4] },
                    { "panResp", answer[5] }, { "transactionIdResp", answer[6] }
                };
                DialogResult = DialogResult.OK;
                return;
            }
            Visible = false;
            if (error != null || answer[2] != "17") // 17: cancelled at the till's request
                Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !") + "\r\n" + (error ?? answer[3]), _billingForm);
            DialogResult = DialogResult.Cancel;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            labelResult.Text = Api.Iif_langue(Api.ApiLangue, 1);
            buttonCancel.Enabled = false;
            try
            {
                // Cancelling only sends the 400 request; the dialog stays open until the
                // terminal's 210 arrives, unless the send itself fails.
                senderSocket.Send(Encoding.UTF8.GetBytes(Frame("400", sequence)));
            }
            catch (Exception)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        private void closeSocket()
        {
            // The field is nulled before Close, so a second call finds null and does nothing.
            Socket socket = senderSocket;
            senderSocket = null;
            socket?.Close();
        }
    }
}
