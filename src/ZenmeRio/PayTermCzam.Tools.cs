/*
 * Talks to a CZAM payment terminal over a serial port and decodes what it returns.
 * TinaDeactivation and TinaConsultation each build a fixed command frame, open the port, send it
 * through defaultSend and close the port again. The reply is parsed by decryptTLV into a table of
 * tag/value/type rows, which GetResult turns into readable text. ticket_czam splits a hex-encoded
 * ticket into a CZAM section and a card section. It either returns them as text or has them
 * checked through Globals.apiEmvKeyPass. The menu handlers and TestTicket call into these helpers.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TorlevikApi;
using TorlevikController;

namespace ZenmeRio
{
    public partial class PayTermCzam : PayTerm
    {
        /// <summary>
        /// TINA Direct Télé-Réglement - Désactivation (point de vente)
        /// </summary>
        public string TinaDeactivation(RequestDebitStopDelegate requestDebitStopDelegate)
        {
            // lastMode is cleared first so that a failed or refused call never leaves the previous
            // transaction's mode visible; it is set again only on full success further down.
            lastMode = "";
            if (!enabled)
                return null;

            // The frame is built byte by byte: a two-byte header, the two command letters, a block
            // of binary-coded bytes, the E0 tag with its sub-command, a 16-byte block and one
            // closing byte.
            List<byte> frame = new List<byte>();

            frame.Add(0x01);
            frame.Add(0x07);
            // "VM"
            frame.Add(0x56);
            frame.Add(0x4D);

            // Each space-separated group is read as a base-2 number and becomes one byte of the
            // frame. The empty array passed to TrimEnd makes it trim whitespace.
            string stringNumCmd = "010101100 110010 110100111 110010 100111010 011110 101010010 001011 100101001 100110 110010 110100100 000000";
            foreach (string stringByte in stringNumCmd.Split(new char[] { ' ' }))
                frame.Add(Convert.ToByte(stringByte.TrimEnd(new char[] { }), 2));
            // Tag 0xE0 -> Contenu SKR
            frame.Add(0xE0);
            // This sub-command byte is the only thing that differs from the frame built in
            // TinaConsultation, which sends 0x02 here.
            frame.Add(0x01);
            // The block is all zeros except index 12.
            byte[] padding = new byte[16];
            padding[12] = 0x10;
            frame.AddRange(padding);
            frame.Add((byte)ce01076ced053270be34199ed503ad767);
            byte[] buffer = frame.ToArray();

            string cmd = null;
            // The port is opened just for this exchange and closed right after the send. A failed
            // open still calls Stop before reporting, so a half-opened port is released.
            if (!TorlevikPos.Pos.Start(cd02bb55c5400613274d7e0a101d1fbdf, UseManagedSerialPort))
            {
                TorlevikPos.Pos.Stop();
                Api.Stop(Api.Iif_langue(Api.ApiLangue
                        , "Erreur ouverture port série :"
                        , "Error open port serial :"
                        , "Fehler offnen sie Nummer Serie :") + cd02bb55c5400613274d7e0a101d1fbdf + ".");
                return null;
            }
            // defaultSend replaces buffer with the terminal's reply through the ref parameter. A
            // true status with a null buffer is handled as a send failure below.
            bool status = defaultSend(ref buffer, true, true, null);
            TorlevikPos.Pos.Stop();
            if (status && buffer == null)
            {
                // On that failure the field is cleared and a fixed error string is returned
                // instead of null, so callers can tell it apart from a refusal.
                c7db0944d04341110e191b326e23df2ae = null;
                cmd = "Error Send DEL 006";
            }
            else if (status)
            {
                // decryptTLV turns the reply into rows keyed by tag. A null table, or a false
                // status, leaves cmd null.
                DataTable dt_results = decryptTLV(buffer);
                if (dt_results != null)
                {
                    DataRow[] nextRow;
                    // Each of the CODE, VALI and INUS tags is read from the first row that matches
                    // it, so the reply is expected to contain all three.
                    nextRow = dt_results.Select("tag = 'CODE'");
                    string codeReturn = nextRow[0]["value"].ToString();
                    nextRow = dt_results.Select("tag = 'VALI'");
                    string flagValidation = nextRow[0]["value"].ToString();
                    nextRow = dt_results.Select("tag = 'INUS'");
                    string flagPLSL = nextRow[0]["value"].ToString();
                    // The checks run in a fixed order: a non-"00" return code is shown to the
                    // user, a VALI other than "O" returns null silently, and an INUS other than
                    // "N" shows the amount as a refused PCI operation.
                    if (codeReturn != "00")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue
                                    , "Opération avortée avec le code retour : " + codeReturn + "\rConsulter le code retour en erreur dans le manuel."
                                    , "Operation aborted with the return code : " + codeReturn + "\rConsult the return code error in the Manual."
                                    , "Operation unterbrochen mit dem Rückcode : " + codeReturn + "\rKonsultieren Sie den fehlerhaften Rückcode im Handbuch."));
                        cmd = null;
                    }
                    else if (flagValidation != "O")
                        cmd = null;
                    else if (flagPLSL != "N")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue
                                    , "Opération PCI non autorisée, valeur =  "
                                    , "Operation PCI not Allowed, value ="
                                    , "Betrieb PCI Nicht zugelassen, Wert =") + "\n" + GetResult("MONT", dt_results) + "\r\n");
                        cmd = null;
                    }
                    else
                    {
                        // Retourne le buffer complet
                        cmd = BufferToString(buffer);
                        lastMode = GetResult("MODE", dt_results);
                        // The message carries the decoded mode and the amount formatted by
                        // GetResult. It goes to the caller's delegate when one is given, and to
                        // Api.Stop otherwise.
                        string message = Api.Iif_langue(Api.ApiLangue
                                , "Methode de paiement utilisé : "
                                , "Used payment method : "
                                , "Verwendete Zahlungsweise : ") + "\n" + lastMode + "\n" + GetResult("MONT", dt_results) + "\r\n";
                        if (requestDebitStopDelegate != null)
                            requestDebitStopDelegate(message, null);
                        else
                            Api.Stop(message);
                    }
                }
            }
            return cmd;
        }

        /// <summary>
        /// TINA Direct Télé-Réglement - Consultation (point de vente)
        /// </summary>
        public void TinaConsultation(RequestDebitStopDelegate requestDebitStopDelegate)
        {
            // The same exchange as TinaDeactivation with sub-command 0x02, but nothing is
            // returned. Only the error cases are reported, and lastMode stays empty.
            lastMode = "";
            if (!enabled)
                return;

            List<byte> frame = new List<byte>();

            frame.Add(0x01);
            frame.Add(0x07);
            // "VM"
            frame.Add(0x56);
            frame.Add(0x4D);

            string stringNumCmd = "010101100 110010 110100111 110010 100111010 011110 101010010 001011 100101001 100110 110010 110100100 000000";
            foreach (string stringByte in stringNumCmd.Split(new char[] { ' ' }))
                frame.Add(Convert.ToByte(stringByte.TrimEnd(new char[] { }), 2));
            // Tag 0xE0 -> Contenu SKR
            frame.Add(0xE0);
            frame.Add(0x02);
            byte[] padding = new byte[16];
            padding[12] = 0x10;
            frame.AddRange(padding);
            frame.Add((byte)ce01076ced053270be34199ed503ad767);
            byte[] buffer = frame.ToArray();

            if (!TorlevikPos.Pos.Start(cd02bb55c5400613274d7e0a101d1fbdf, UseManagedSerialPort))
            {
                TorlevikPos.Pos.Stop();
                Api.Stop(Api.Iif_langue(Api.ApiLangue
                        , "Erreur ouverture port série :"
                        , "Error open port serial :"
                        , "Fehler offnen sie Nummer Serie :") + cd02bb55c5400613274d7e0a101d1fbdf + ".");
                return;
            }
            bool status = defaultSend(ref buffer, true, true, null);
            TorlevikPos.Pos.Stop();
            if (status && buffer == null)
            {
                // A send that reports success but yields no reply clears the same field as in
                // TinaDeactivation and ends the call silently.
                c7db0944d04341110e191b326e23df2ae = null;
                return;
            }
            if (status)
            {
                DataTable dt_results = decryptTLV(buffer);
                if (dt_results != null)
                {
                    DataRow[] nextRow;
                    nextRow = dt_results.Select("tag = 'CODE'");
                    string codeReturn = nextRow[0]["value"].ToString();
                    nextRow = dt_results.Select("tag = 'VALI'");
                    string flagValidation = nextRow[0]["value"].ToString();
                    nextRow = dt_results.Select("tag = 'INUS'");
                    string flagPLSL = nextRow[0]["value"].ToString();
                    // Unlike TinaDeactivation, the VALI flag is not tested here. Only the return
                    // code and the INUS flag can stop the call with a message.
                    if (codeReturn != "00")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue
                                    , "Opération avortée avec le code retour : " + codeReturn + "\rConsulter le code retour en erreur dans le manuel."
                                    , "Operation aborted with the return code : " + codeReturn + "\rConsult the return code error in the Manual."
                                    , "Operation unterbrochen mit dem rücklaufcode : " + codeReturn + "\rKonsultieren sie der fehlerhaften rücklaufcode im Handbuch."));
                        return;
                    }
                    else if (flagPLSL != "N")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue
                                    , "Opération PCI non autorisée, valeur =  "
                                    , "Operation PCI not Allowed, value ="
                                    , "Betrieb PCI Nicht zugelassen, Wert =") + "\n" + GetResult("MONT", dt_results) + "\r\n");
                        return;
                    }
                }
            }
        }

        public override void ToolsMenu(IMenuElement parentMenu)
        {
            // The ticket entry and the terminal test follow the Enabled state. The ticket test
            // entry is always enabled because it decodes an embedded sample and needs no terminal.
            parentMenu.Add(Api.Iif_langue(Api.ApiLangue
                , "Ticket CZAM", "Ticket CZAM", "CZAM Karte")
                , new EventHandler(mnuTicket_Click), Enabled);
            parentMenu.Add(Api.Iif_langue(Api.ApiLangue
                , "Tester ticket CZAM","Testing ticket CZAM", "CZAM Karte testen")
                , new EventHandler(mnuEssai_Click), true);
            IMenuElement menuCzam = parentMenu.Add(Api.Iif_langue(Api.ApiLangue
                , "Tester terminal CZAM","Testing terminal CZAM", "CZAM Terminal testen")
                , new EventHandler(mnuCzam_Click), Enabled);
        }

        /// <summary>
        /// Looks a tag up in a table from decryptTLV and formats its value. A missing tag gives "".
        /// The tag name is tested before the row's type for NOPA and STAT, and type "N" is tested
        /// before MODE, so a MODE row typed "N" is formatted as a number.
        /// </summary>
        public string GetResult(string field, DataTable dt_results)
        {
            string returnValue = "";
            DataRow[] daRow = dt_results.Select(string.Format("tag = '{0}'",field));
            if (daRow.Length == 0)
                return "";
            returnValue = daRow[0]["value"].ToString();

            // surcharger la valeur pour le champ attendu
            string type = daRow[0]["type"].ToString();
            if (field == "NOPA")
            {
                // Interprétation du buffer hexa
                myTicketCZAM m = ticket_czam(returnValue, true, false, 0);
                // NOPA holds a whole ticket. It is decoded with retURL set to true, so the caller
                // gets the joined text of both sections and no authenticity check is made.
                return m.stringFullUrl;
            }
            else if (field == "STAT")
            {
                // STAT maps 1 to 4 to fixed French labels; any other number gives "Valeur
                // inconnue".
                int value = number_conversion(daRow[0]["value"].ToString());
                if (value == 1)
                    return "Refus";
                else if (value == 2)
                    return "Annulation";
                else if (value == 3)
                    return "Pas d'enregistrement par la banque";
                else if (value == 4)
                    return "X,45";
                return "Valeur inconnue";
            }
            else if (type == "N")
            {
                // un champ numérique contient en tête la longueur du champ numérique
                int length = length_conversion(Api.Left(returnValue,3));
                return test_bcd(returnValue.Substring(3, length*3));
            }
            else if (field == "MODE")
            {
                if (returnValue == "M")
                    return "OFF LINE MANUEL";
                else if (returnValue == "V")
                    return "OFF LINE VOCALE";
                else if (returnValue == "P")
                    return "OFF LINE PAPIER";
                else if (returnValue == "B")
                    return "OFF LINE BUREAU";
                else if (returnValue == "A")
                    return "ON LINE AUTONOME";
                else if (returnValue == "C")
                    return "ON LINE CENTRALISE";
                else if (returnValue == "I")
                    return "ON LINE EN ATTENTE";
                else if (returnValue == "D")
                    return "ON LINE DEMANDE AUTORISATION";
                else if (returnValue == "E")
                    return "ON LINE RESPONSE OK NON AUTORISE";
                else if (returnValue == "F")
                    return "ON LINE RESPONSE AUTORISEE";
                else if (returnValue == "G")
                    return "ON LINE RESPOSE NEGATIVE";
                else if (returnValue == "H")
                    return "ON LINE NON REPONSE";
                else if (returnValue == "N")
                    return "ON LINE EN PHASE STANDIN";
                // Any letter not listed falls back to "MODE INCONNU", and that text is what
                // TinaDeactivation stores in lastMode.
                return "MODE INCONNU";
            }
            else if (type.EndsWith("f"))
            {
                // A type ending in "f" carries its digit count before the "f", and the row's
                // divisor sets the scale.
                double i = System.Math.Log10(Convert.ToDouble(daRow[0]["divisor"]));
                int decimals = Api.ValSafeInt(type.Substring(0, type.Length - 1));

                // When there are more than 8 digits, the value is read as three-character groups,
                // each converted and appended, and the divisor is not applied.
                if (returnValue != "" && decimals > 8)
                {
                    StringBuilder result = new StringBuilder();
                    while (returnValue != "")
                    {
                        result.Append(number_conversion(returnValue.Substring(0, 3)));
                        returnValue = returnValue.Substring(3);
                    }
                    return result.ToString();
                }
                else
                {
                    // Otherwise the BCD digits are converted and divided by the divisor. For
                    // example, digits worth 12345 with a divisor of 1000 give 12.345, and MONT
                    // then shows "12.345" with the three-decimal pattern.
                    decimal r = (decimal)BCDToDecimalConversion(returnValue, decimals) / Convert.ToDecimal(daRow[0]["divisor"]);

                    if (field == "MONT")
                        return Api.Transform(r, "#,##0.000");
                    return r.ToString();
                }
            }
            else if (type.EndsWith("B"))
            {
                return test_bcd(returnValue);
            }
            else if (type.EndsWith("cc"))
            {
                // Character fields typed "cc" come back with every space removed.
                return (returnValue.Replace(" ", ""));
            }

            return returnValue;
        }

        void mnuEssai_Click(object sender, EventArgs e)
        {
            // The result of the test is not used here. Any message comes from the ticket check
            // itself.
            bool status = TestTicket();
        }

        public bool TestTicket()
        {
            // Reads a sample ticket embedded as a resource and runs the full check with warnings
            // off and an amount of zero. That zero keeps the TERMINAL shortcut in ticket_czam from
            // applying, so the result depends on Globals.apiEmvKeyPass.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZalvoVex.Resources.CZAM_resultatok_mod1.txt"))
            using (StreamReader sr = new StreamReader(stream))
            {
                string ticket = sr.ReadToEnd();
                return ticket_czam(ticket, false, true, 0).isOk;
            }
        }

        /// <summary>
        /// Décode un buffer Ticket CZAM, avec vérification d'authenticité facultative
        /// </summary>
        internal myTicketCZAM ticket_czam(string stringHexa, bool retURL, bool noWarning, int ticketAmount)
        {
            myTicketCZAM ticket = new myTicketCZAM();
            // Text in the ticket is written into one of two builders. 0x11 switches output to the
            // card section and 0x13 switches back to the CZAM section.
            byte[] buffer = HexStringToByteArray(stringHexa);

            StringBuilder czam = new StringBuilder();
            StringBuilder creditCard = new StringBuilder();

            // Line feeds use the string supplied by Globals.apiEmvKeyPass when it exists, so the
            // rebuilt text matches what that check expects.
            string lf;
            if (Globals.apiEmvKeyPass != null)
                lf = Globals.apiEmvKeyPass.GetStringLF();
            else
                lf = "\n";

            StringBuilder writeString = czam;
            // special is true between a 0x0E opener and its closer, and each boundary is written
            // as "|". nextCharisReplicate makes the byte after a 0x0B a repeat count rather than
            // text.
            bool nextCharisReplicate = false;
            bool special = false;
            for (int i = 0; i < buffer.Length; i++)
            {
                if (nextCharisReplicate)
                {
                    nextCharisReplicate = false;
                    // For example, 0x0B followed by 0x03 writes three line feeds and never writes
                    // the 0x03 itself.
                    writeString.Append(Api.Replicate(lf, buffer[i]));
                    continue;
                }
                else if (buffer[i] == 0x11)
                {
                    if (special)
                    {
                        writeString.Append("|");
                        special = false;
                    }
                    // A section switch first closes any open special run, so a "|" pair never
                    // spans the two builders.
                    writeString = creditCard;
                }
                else if (buffer[i] == 0x13)
                {
                    if (special)
                    {
                        writeString.Append("|");
                        special = false;
                    }
                    writeString = czam;
                }
                else if (buffer[i] == 0x14 && special == true)
                {
                    writeString.Append("|");
                    special = false;
                }
                else if (buffer[i] == 0x0E && special == false)
                {
                    writeString.Append("|");
                    special = true;
                }
                else if (buffer[i] == 0x0A && special == true)
                {
                    // Line feed, carriage return and form feed close a special run and are still
                    // written after the "|".
                    writeString.Append("|");
                    writeString.Append((char)buffer[i]);
                    special = false;
                }
                else if (buffer[i] == 0x0D && special == true)
                {
                    writeString.Append("|");
                    writeString.Append((char)buffer[i]);
                    special = false;
                }
                else if (buffer[i] == 0x0C && special == true)
                {
                    writeString.Append("|");
                    writeString.Append((char)buffer[i]);
                    special = false;
                }
                else if (buffer[i] == 0x0B)
                {
                    nextCharisReplicate = true;
                    if (special)
                    {
                        writeString.Append("|");
                        special = false;
                    }
                }
                else
                {
                    // Every byte not handled above is written as one character into the current
                    // section.
                    writeString.Append((char)buffer[i]);
                }
            }
            if (!retURL)
            {
                // The warning appears only when warnings are wanted and no amount was given, which
                // is the case in which no terminal check can apply.
                if (!noWarning && ticketAmount == 0)
                    Api.Stop(Api.Iif_langue(Api.ApiLangue
                        , "Appareillage CZAM non activé, contrôle impossible"
                        , "Apparatus CZAM not enabled, ticket control impossible"
                        , "Ausrüstung CZAM nicht freigegeben, mehrere Kontrolle"));

                // With the TERMINAL setting and a positive amount, the ticket is accepted without
                // verification. Otherwise Globals.apiEmvKeyPass checks both sections against the
                // amount, and with neither, isOk is left as created.
                if (c6d1f04bfa913dfeb63cf25c94c2891d7 == CzamTicketEnum.TERMINAL && ticketAmount > 0)
                    ticket.isOk = true;
                else if (Globals.apiEmvKeyPass != null)
                    ticket.isOk = Globals.apiEmvKeyPass.CzamTicket(czam.ToString(), creditCard.ToString(), ticketAmount, c6d1f04bfa913dfeb63cf25c94c2891d7.ToString());
            }
            else
            {
                // In text mode no check runs; the two sections are joined with a dashed line
                // between two line feeds.
                ticket.stringFullUrl = czam.ToString()
                                    + lf
                                    + "--------------------"
                                    + lf
                                    + creditCard.ToString();
            }
            return ticket;
        }
    }
}
