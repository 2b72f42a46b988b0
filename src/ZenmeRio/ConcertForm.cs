/*
 * Runs one card payment on a terminal over TCP and returns the terminal's decoded reply to whoever
 * shows the dialog. On load it connects, builds one request made of tag-length-value fields and
 * sends it, then starts a 100 ms timer. Each tick runs on a thread-pool thread and tries to read
 * the reply, re-arming the timer until data arrives or the customer timeout passes. The reply is
 * parsed by DecodeTrame into FrameItem entries and checked, and the UI is updated through
 * BeginInvoke. The socket is shared by the load handler, the timer, the cancel button and
 * FormClosed, and each of them may close it and set it to null.
 */
using MercatorController;
using PelnoVik;
using System;
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using MercatorApi;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace ZenmeRio
{
    internal partial class ConcertForm : PayTermBaseModalForm
    {
        /// <summary>
        /// Supplies the connection settings used here: the endpoint, the protocol version and the
        /// socket and customer timeouts in milliseconds.
        /// </summary>
        private PayTermConcert _payTermConcert;
        /// <summary>
        /// Open connection to the terminal; null once the reply has been read, the user has
        /// cancelled or the form has closed.
        /// </summary>
        private Socket senderSocket;
        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs off the UI thread; every UI change it causes goes
        /// through BeginInvoke.
        /// </summary>
        private System.Timers.Timer timer;
        private double _montant;
        /// <summary>
        /// The decoded reply, set only on the success path just before DialogResult becomes OK; on
        /// that path it always contains a CC item.
        /// </summary>
        internal PayTermConcert.FrameItem[] frameRet;
        private string tagCC;
        private Form _billingForm;
        /// <summary>
        /// Set when the request is sent; the timer compares against it to decide when the customer
        /// timeout has passed.
        /// </summary>
        private DateTime timerStarted;

        /// <summary>
        /// tagCC is placed unchanged after "CC003" in the request, so it must be exactly three
        /// characters or the field lengths will be wrong.
        /// </summary>
        public ConcertForm(PayTermConcert payTermConcert, double montant, string tagCC, Form billingForm)
        {
            _payTermConcert = payTermConcert;
            _montant = montant;
            this.tagCC = tagCC;
            _billingForm = billingForm;

            InitializeComponent();
            buttonCancel.Text = MercatorApi.Api.Iif_langue(Globals.Langue, 1);
            // The amount is shown with the pattern "### ### ##0.00" and a fixed EUR suffix.
            labelAmount.Text = MercatorApi.Api.Transform(montant, "### ### ##0.00") + " EUR";
            labelResult.Text = "";

            // The timer stays disabled until ConcertForm_Load has sent the request, so no read is
            // tried before the connection exists.
            timer = new System.Timers.Timer() { Interval = 100, Enabled = false };
            timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// Adds a window class style bit only when Globals.MercatorUi is set; otherwise the base
        /// parameters are used unchanged.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;
                if (Globals.MercatorUi != null)
                {
                    baseParams.ClassStyle |= 0x20000;
                }
                return baseParams;
            }
        }

        /// <summary>
        /// Connects and sends the request in a single step; if anything fails, the dialog closes
        /// with Cancel and the timer is never started.
        /// </summary>
        private void ConcertForm_Load(object sender, EventArgs e)
        {
            try
            {
                senderSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // These values bound each blocking Send and Receive; a read that times out throws,
                // and the timer handler counts that as "no reply yet".
                senderSocket.ReceiveTimeout = _payTermConcert.TO_SOCKET;
                senderSocket.SendTimeout = _payTermConcert.TO_SOCKET;
                senderSocket.Connect(_payTermConcert.remoteEP);

                // Each field is a two-letter tag, a three-digit length and the value, the same
                // layout DecodeTrame reads. For the amount, 12.5 becomes 1250 after multiplying by
                // 100 and rounding, then is padded to "000000001250" behind "CB012".
                string requete = "CZ0040" + _payTermConcert.CNCRT_VERS +
                    "CJ0123" +
                    "44453917339" +
                    "CA00201" +
                    "CB012" + System.Math.Truncate(System.Math.Round(_montant * 100, 0)).ToString().PadLeft(12, '0') +
                    "CC003" + tagCC +
                    "CD0010" +
                    "CE003" +
                    "978";

                byte[] bufferRequest;
                // Version "300" sends the bare ASCII frame; every other version puts a two-byte
                // length in front of it.
                if (_payTermConcert.CNCRT_VERS == "300")
                {
                    bufferRequest = Encoding.ASCII.GetBytes(requete);
                }
                else
                {
                    // Convert.ToInt16 throws if the frame is longer than 32767 characters; the
                    // catch below then reports the failure.
                    short TailleTrame = Convert.ToInt16(requete.Length);
                    byte[] bufferLengthFrame = BitConverter.GetBytes(TailleTrame);
                    // BitConverter uses the machine byte order, so reversing it on a little-endian
                    // machine puts the high byte first: a 60-character frame gets the prefix 00
                    // 3C.
                    Array.Reverse(bufferLengthFrame);
                    byte[] bufferFrame = Encoding.ASCII.GetBytes(requete);
                    bufferRequest = new byte[bufferFrame.Length + 2];
                    Array.Copy(bufferLengthFrame, bufferRequest, bufferLengthFrame.Length);
                    Array.Copy(bufferFrame, 0, bufferRequest, 2, bufferFrame.Length);
                }

                // The send time is recorded only after Send returns, so the customer timeout
                // counts from when the request has left.
                int bytes = senderSocket.Send(bufferRequest);
                timerStarted = DateTime.Now;
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                // The form is hidden before the message so the error is shown over the billing
                // form rather than over this dialog.
                Visible = false;
                MercatorApi.Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") + "\r\n" + ex.Message, _billingForm);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Each tick reads one byte first, which either waits for the reply or times out, then
        /// reads the rest of the reply until no more data arrives within the socket timeout.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Switched off at once so ticks never overlap; the timer is switched back on only on
            // the paths that go on waiting.
            timer.Enabled = false;

            byte[] bufferAck = new byte[1];
            int bytesRec;
            try
            {
                // The null checks after each Receive cover the case where cancel or FormClosed
                // cleared the socket between ticks.
                bytesRec = senderSocket?.Receive(bufferAck) ?? 0;
                if (senderSocket == null)
                {
                    timer.Enabled = false;
                    return;
                }
            }
            catch
            {
                // A read that fails or times out counts as "no reply yet" until TO_CUSTOMER has
                // passed. After that, cancel is called with a null sender, so the message about
                // cancelling on the terminal is not shown.
                if ((DateTime.Now.Subtract(timerStarted).TotalMilliseconds) > _payTermConcert.TO_CUSTOMER)
                    this.BeginInvoke(new Action(() => buttonCancel_Click(null, null)));
                else
                    timer.Enabled = true;
                return;
            }
            // A zero first byte, which is also what remains in the buffer when Receive returns 0
            // bytes, is handled like a timeout.
            if (bufferAck[0] == 0)
            {
                if ((DateTime.Now.Subtract(timerStarted).TotalMilliseconds) > _payTermConcert.TO_CUSTOMER)
                    this.BeginInvoke(new Action(() => buttonCancel_Click(null, null)));
                else
                    timer.Enabled = true;
            }
            else
            {
                try
                {
                    byte[] bytes = new byte[1024];
                    // The byte used for the first read is put back in front so the frame is
                    // complete.
                    List<byte> reply = new List<byte>(bufferAck);
                    // Further Receives are made while data keeps arriving within the socket
                    // timeout, so a reply split over several segments is read whole.
                    bytesRec = senderSocket?.Receive(bytes) ?? 0;
                    while (bytesRec > 0)
                    {
                        reply.AddRange(bytes.Take(bytesRec));
                        if (!(senderSocket?.Poll(_payTermConcert.TO_SOCKET * 1000, SelectMode.SelectRead) ?? false))
                            break;
                        bytesRec = senderSocket?.Receive(bytes) ?? 0;
                    }
                    if (senderSocket == null)
                    {
                        timer.Enabled = false;
                        return;
                    }

                    string receive = Encoding.UTF8.GetString(reply.ToArray());
                    // The connection is released straight after one reply; no further reads are
                    // made on it.
                    senderSocket?.Close();
                    senderSocket?.Dispose();
                    senderSocket = null;
                    if (string.IsNullOrEmpty(receive))
                    {
                        timer.Enabled = false;
                        return;
                    }

                    // A reply shorter than 10 characters is reported as raw text without being
                    // decoded.
                    if (receive.Length < 10)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Visible = false;
                            MercatorApi.Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") + "\r\nRéponse = " + receive, _billingForm);
                            DialogResult = DialogResult.Cancel;
                        }));
                        return;
                    }

                    string erreur;
                    // Any exception thrown inside DecodeTrame, for example from Substring when a
                    // field length runs past the end, falls to the catch below and cancels the
                    // dialog.
                    PayTermConcert.FrameItem[] frameReceived = DecodeTrame(receive, out erreur);
                    if (erreur != null)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Visible = false;
                            MercatorApi.Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") + "\r\nErreur = " + erreur + "\r\nRéponse = " + receive, _billingForm);
                            DialogResult = DialogResult.Cancel;
                        }));
                        return;
                    }

                    // Success requires an AE item with Value "10". Otherwise the AE and AF items,
                    // when present, are shown as "Value = Info".
                    if (!frameReceived.Any(i => i.Tag == "AE" && i.Value == "10"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Visible = false;
                            MercatorApi.Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") +
                                (frameReceived.Any(i => i.Tag == "AE") ? "\r\n" + frameReceived.First(i => i.Tag == "AE").Value + " = " + frameReceived.First(i => i.Tag == "AE").Info : "") +
                                (frameReceived.Any(i => i.Tag == "AF") ? "\r\n" + frameReceived.First(i => i.Tag == "AF").Value + " = " + frameReceived.First(i => i.Tag == "AF").Info : ""), _billingForm);
                            DialogResult = DialogResult.Cancel;
                        }));
                        return;
                    }

                    // The result is applied on the UI thread, where frameReceived may still be
                    // changed before it is stored in frameRet.
                    this.BeginInvoke(new Action(() =>
                    {
                        var frameCC = frameReceived.FirstOrDefault(i => i.Tag == "CC");
                        string msg;
                        // The text shown is chosen in this order: the Info of the CC item,
                        // otherwise "Application " plus its Value (also written back into Info),
                        // otherwise a placeholder.
                        if (frameCC != null && frameCC.Info != null)
                            msg = frameCC.Info;
                        else if (frameCC != null)
                        {
                            msg = "Application " + frameCC.Value;
                            frameCC.Info = msg;
                        }
                        else
                        {
                            msg = "Application non communiquée";
                            // A CC item with Value "???" is appended so the returned array always
                            // contains a CC entry.
                            frameReceived = frameReceived.Append(new PayTermConcert.FrameItem() { Tag = "CC", Name = TagName("CC"), Value = "???", Info = msg }).ToArray();
                        }

                        labelResult.Text = msg;
                        buttonCancel.Enabled = false;
                        frameRet = frameReceived;
                        DialogResult = DialogResult.OK;
                    }));

                }
                catch (Exception ex)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Visible = false;
                        MercatorApi.Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !") + "\r\n" + ex.Message, _billingForm);
                        DialogResult = DialogResult.Cancel;
                    }));
                }
            }
        }

        /// <summary>
        /// Releases the socket however the dialog was closed; a timer tick that is already running
        /// sees the null field and stops.
        /// </summary>
        private void ConcertForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            senderSocket?.Close();
            senderSocket?.Dispose();
            senderSocket = null;
        }

        /// <summary>
        /// Called by the button and, with a null sender, by the timer after the customer timeout;
        /// the sender decides whether the extra message is shown.
        /// </summary>
        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            labelResult.Text = MercatorApi.Api.Iif_langue(Api.ApiLangue, 1);
            buttonCancel.Enabled = false;
            timer.Enabled = false;
            // Closing runs on a thread-pool thread so the UI stays responsive, and it makes a
            // blocking Receive on the timer thread end with an exception.
            await Task.Run(() =>
            {
                senderSocket?.Close();
                senderSocket?.Dispose();
                senderSocket = null;
            });
            DialogResult = DialogResult.Cancel;
            // Only a click by the user shows this message; a timeout cancel closes the dialog
            // without it.
            if (sender == buttonCancel)
                MercatorApi.Api.Stop(Api.Iif_langue(Api.ApiLangue, "The transaction must be canceled on the terminal!", "De transactie moet op de terminal worden geannuleerd!", "La transaction doit être annulée sur le terminal !"));
        }

        /// <summary>
        /// Returns null with error set when the frame is unusable; otherwise returns one item per
        /// field, in the order they arrive.
        /// </summary>
        private PayTermConcert.FrameItem[] DecodeTrame(string trame, out string error)
        {
            error = null;
            // The text must contain "CZ004", the version field that also starts the request.
            if (trame == null || trame.Length < 5 || !trame.Contains("CZ004"))
            {
                error = "Trame non valide (1) : " + trame;
                return null;
            }

            // Anything before the first "CZ004" is discarded so parsing starts on a field
            // boundary.
            trame = trame.Substring(trame.IndexOf("CZ004"));
            if (Char.IsDigit(trame[0]) || Char.IsDigit(trame[1]))
            {
                error = "Trame non valide (2) : " + trame;
                return null;
            }

            var fr = new List<PayTermConcert.FrameItem>();
            // Parsing stops when five characters or fewer remain, so a trailing piece too short to
            // hold a tag and a length is ignored.
            while (trame.Length > 5)
            {
                string Tag = trame.Substring(0, 2);
                // The three digits after the tag give the value length: "AE00210" gives Tag AE,
                // length 2 and Value "10", and the next field starts seven characters later.
                int lg = Api.ValSafeInt(trame.Substring(2, 3));
                string Value = trame.Substring(5, lg);
                string Info;
                // Info is a readable meaning for known AE, AF, AL, BA, BF and CI values, or the
                // PayTermConcert.DicoCC text for CC; it is null for anything else.
                if (Tag == "AE" && Value == "01") Info = "Opération non effectuée";
                else if (Tag == "AE" && Value == "10") Info = "Opération effectuée";
                else if (Tag == "AE" && Value == "11") Info = "Requête prise en compte";
                else if (Tag == "AF" && Value == "00") Info = "Inconnu";
                else if (Tag == "AF" && Value == "01") Info = "Transaction autorisée";
                else if (Tag == "AF" && Value == "02") Info = "Appel Phonie";
                else if (Tag == "AF" && Value == "03") Info = "Forçage";
                else if (Tag == "AF" && Value == "04") Info = "Refusée";
                else if (Tag == "AF" && Value == "05") Info = "Interdite";
                else if (Tag == "AF" && Value == "06") Info = "Abandon";
                else if (Tag == "AF" && Value == "07") Info = "Non aboutie";
                else if (Tag == "AF" && Value == "08") Info = "Opération non effectuée : time-out saisie";
                else if (Tag == "AF" && Value == "09") Info = "Opération non effectuée : erreur format message";
                else if (Tag == "AF" && Value == "10") Info = "Opération non effectuée : erreur sélection";
                else if (Tag == "AF" && Value == "11") Info = "Opération non effectuée : abandon opérateur";
                else if (Tag == "AF" && Value == "12") Info = "Opération non effectuée : type d’action demandé inconnu";
                else if (Tag == "AF" && Value == "13") Info = "Devise non supportée";
                else if (Tag == "AL" && Value == "0") Info = "PAN complet";
                else if (Tag == "AL" && Value == "1") Info = "PAN partiel";
                else if (Tag == "AL" && Value == "2") Info = "TOKEN";
                else if (Tag == "BA" && Value == "0") Info = "Réponse en fin de transaction";
                else if (Tag == "BA" && Value == "1") Info = "Réponse immédiate (sans statut valide)";
                else if (Tag == "BA" && Value == "2") Info = "Pas de réponse";
                else if (Tag == "BF" && Value == "0") Info = "Paiement partiel refusé";
                else if (Tag == "BF" && Value == "1") Info = "Paiement partiel accepté";
                else if (Tag == "CI" && Value == "0") Info = "Indifférent";
                else if (Tag == "CI" && Value == "1") Info = "Contact";
                else if (Tag == "CI" && Value == "2") Info = "Contactless";
                else if (Tag == "CI" && Value == "3") Info = "Piste";
                else if (Tag == "CI" && Value == "4") Info = "Saisie manuelle";
                else if (Tag == "CC" && PayTermConcert.DicoCC.ContainsKey(Value)) Info = PayTermConcert.DicoCC[Value];
                else Info = null;

                // Name comes from TagName, so a tag not in its list is stored with Name "????".
                fr.Add(new PayTermConcert.FrameItem() { Tag = Tag, Name = TagName(Tag), Value = Value, Info = Info });
                // Skips the five header characters and the value to reach the next field.
                trame = trame.Substring(5 + lg);
            }
            return fr.ToArray();
        }

        /// <summary>
        /// Maps a two-letter tag to its display label and returns "????" for any tag not listed.
        /// </summary>
        private string TagName(string tag)
        {
            switch (tag)
            {
                case "AA":
                    return "PAN";
                case "AB":
                    return "Date de fin de validité";
                case "AC":
                    return "Numéro d’autorisation";
                case "AD":
                    return "Piste cmc7";
                case "AE":
                    return "Statut de l’Action";
                case "AF":
                    return "Complément Statut de l’action";
                case "AG":
                    return "Réponse FNCI";
                case "AH":
                    return "Réponse Garantisseur";
                case "AI":
                    return "AID de la carte";
                case "AJ":
                    return "Résultat Saisie";
                case "AK":
                    return "Données de ticket";
                case "AL":
                    return "Type de PAN";
                case "AM":
                    return "Numéro téléphone mobile client depuis TPE";
                case "AN":
                    return "Adresse courriel Client depuis TPE";
                case "BA":
                    return "Délai de Réponse";
                case "BB":
                    return "Type Autorisation";
                case "BC":
                    return "Affichage Message";
                case "BD":
                    return "Temps d’attente";
                case "BE":
                    return "Sélection Cible";
                case "BF":
                    return "Acceptation paiement partiel";
                case "BH":
                    return "Numéro téléphone mobile client depuis caisse";
                case "BI":
                    return "Adresse courriel Client depuis caisse";
                case "CA":
                    return "Numéro de caisse";
                case "CB":
                    return "Montant";
                case "CC":
                    return "Application";
                case "CD":
                    return "Type Action";
                case "CE":
                    return "Code Devise";
                case "CF":
                    return "Champ Privatif";
                case "CG":
                    return "Numéro Contrat commerçant";
                case "CH":
                    return "Numéro de référence";
                case "CI":
                    return "Mode de lecture";
                case "CJ":
                    return "Type de PAN";
                case "CK":
                    return "Gestion de ticketMode d’impression ticket";
                case "CZ":
                    return "Version protocole utilisé";
                case "ZA":
                    return "Affichage Menu Question";
                case "ZT":
                    return "Tag (construit) Ticket";
            }
            return "????";
        }
    }
}
