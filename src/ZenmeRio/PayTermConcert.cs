/*
 * Connects the billing screen to a card terminal reached over TCP, gated by the CAISSEAP licence
 * option. The static helpers supply the extra columns, the default PARAMCONCERT options, and the
 * query that loads them. Init copies the loaded rows into Globals._params and builds the instance
 * from the CNCRT_HOST point-of-sale setting. The constructor parses host and port, applies the
 * timeouts and the register number, and then calls init, which sets enabled only after the
 * licence, column and connection checks pass. RequestDebit runs ConcertForm and keeps the
 * card-type code in lastMode, which ChangeTypePaiemAfterDebit later maps to a payment type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

using MercatorApi;
using MercatorController;
using ValreZo;

namespace ZenmeRio
{
    public class PayTermConcert : PayTerm
    {
        /// <summary>
        /// Built only when both address and port parse; otherwise it stays null and init is never
        /// called, so enabled is not set by this class.
        /// </summary>
        internal IPEndPoint remoteEP;
        
        #region Constructors
        /// <summary>
        /// terminalIp is either an address or "address:port"; for example "x:9000" gives port 9000,
        /// and a bare address uses port 8888.
        /// </summary>
        public PayTermConcert(string terminalIp, string sha1)
        {
            // The second argument must equal Xsha1Internal of a string built from the host text
            // and today's date in invariant ddMMyyyy form. Init computes the same value, so a hash
            // made on another day throws here.
            if (sha1 != Api.Xsha1Internal("cOncert#" + terminalIp + "|" + DateTime.Today.ToString("ddMMyyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo)))
                throw new ApplicationException("Impossible to instanciate Caisse-AP with these parameters !");

            // An empty host still yields an object, but with no endpoint and no checks run.
            if (string.IsNullOrEmpty(terminalIp)) return;

            string tcpPort;
            // Only the text before the first colon is used as the address, and only the text
            // between the first and second colon as the port.
            if (terminalIp.Contains(":"))
            {
                tcpPort = terminalIp.Split(':')[1].Trim();
                terminalIp = terminalIp.Split(':')[0].Trim();
            }
            else tcpPort = "8888";

            // Either parse failure is reported through Api.Stop and skips the rest, leaving
            // remoteEP null.
            if (string.IsNullOrWhiteSpace(terminalIp) || !IPAddress.TryParse(terminalIp, out IPAddress ip))
                Api.Stop("TerminalIp = " + terminalIp + " :" + Api.Iif_langue(Api.ApiLangue, " incorrect format", " ongeldig formaat", " format incorrect") + " !");
            else if (string.IsNullOrWhiteSpace(tcpPort) || !int.TryParse(tcpPort, out int port))
                Api.Stop("TcpPort = " + tcpPort + " :" + Api.Iif_langue(Api.ApiLangue, " incorrect format", " ongeldig formaat", " format incorrect") + " !");
            else
            {
                remoteEP = new IPEndPoint(ip, port);
                
                // The parameters are in seconds and are stored in milliseconds; for example
                // CNCRT_TO_S "5" gives 5000. Values that are not above zero keep the field
                // defaults.
                if (Api.ValSafeInt(Globals._params["CNCRT_TO_S"]) > 0) TO_SOCKET = Api.ValSafeInt(Globals._params["CNCRT_TO_S"]) * 1000;
                if (Api.ValSafeInt(Globals._params["CNCRT_TO_C"]) > 0) TO_CUSTOMER = Api.ValSafeInt(Globals._params["CNCRT_TO_C"]) * 1000;
                
                // Only register numbers 1 to 99 are taken, padded to two characters, so "7"
                // becomes "07"; any other value keeps "01".
                if (Globals._paramPos.ContainsKey("CNCRT_CA_N") && Api.ValSafeInt(Globals._paramPos["CNCRT_CA_N"]) > 0 && !(Api.ValSafeInt(Globals._paramPos["CNCRT_CA_N"]) > 99))
                    CNCRT_CA_N = Globals._paramPos["CNCRT_CA_N"].PadLeft(2, '0');

                // Must come after remoteEP is assigned, because init reads its address.
                init();
            }
        }
        #endregion Constructors
        
        public override string Lib { get { return "Caisse-AP"; } }
        public override string PiedVField { get { return "CONCERT"; } }
        /// <summary>
        /// Protocol version from the PARAMCONCERT options, or "300" when the key is absent, which
        /// is the same default that PerformUpdate seeds.
        /// </summary>
        internal string CNCRT_VERS { get { return Globals._params.ContainsKey("CNCRT_VERS") ? Globals._params["CNCRT_VERS"] : "300"; } }
        /// <summary>
        /// TO_SOCKET is the send/receive timeout in milliseconds given to every test socket;
        /// TO_CUSTOMER holds CNCRT_TO_C in milliseconds.
        /// </summary>
        internal int TO_SOCKET = 3000;
        internal int TO_CUSTOMER = 60000;
        /// <summary>
        /// Two-character register number taken from CNCRT_CA_N.
        /// </summary>
        internal string CNCRT_CA_N = "01";
        
        /// <summary>
        /// The checks run in order: licence option, PIEDS_V CONCERT column (only when a UI exists),
        /// this terminal's address in the licence, then a test connection. Each failure reports and
        /// returns before enabled is set, so only a full pass enables the terminal.
        /// </summary>
        private void init()
        {
            if (!Globals.MercatorOptions.Contains("CAISSEAP"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), PiedVField));
                return;
            }
            
            if (Globals.MercatorUi != null)
            {
                if (!Globals.MercatorUi.PiedvContains(PiedVField))
                {
                    Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       CONCERT : varchar(MAX)");
                    return;
                }
            }

            // The licence text after CAISSEAP, up to the next '/', is a '+'-separated address
            // list. Wrapping it in '+' lets the first and last entries match as "+address+", and
            // stops an address that only contains this one from matching; for example "+a+b+"
            // contains "+b+".
            string terminaux = Api.StrExtract(Globals.MercatorOptions + "/", "CAISSEAP", "/");
            if (!terminaux.StartsWith("+")) terminaux = "+" + terminaux;
            if (!terminaux.EndsWith("+")) terminaux += "+";

            if (!terminaux.Contains("+" + remoteEP.Address + "+"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Your Mercator licence does not support the terminal {0}!", "Uw Mercator licentie ondersteunt de terminal {0} niet!", "Votre licence ne permet pas l'utilisation du terminal {0} !"), remoteEP.Address));
                return;
            }

            try
            {
                // The socket only connects and closes to prove the terminal is reachable; no data
                // is exchanged.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = TO_SOCKET, SendTimeout = TO_SOCKET })
                {
                    socket.Connect(remoteEP);
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                // The shared messages name the terminal by replacing the CZAM placeholder with
                // Lib.
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", Lib) + "\r\n" + ex.Message);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", Lib));
                return;
            }
            
            enabled = true;
        }
        
        #region Implementation of PayTerm
        /// <summary>
        /// Repeats the reachability test at each login. Unlike init, a failure here clears enabled,
        /// so RequestDebit then returns null and a Tools menu built afterwards shows Test Terminal
        /// disabled.
        /// </summary>
        public override void AfterLogin()
        {
            if (!enabled) return;
            
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = TO_SOCKET, SendTimeout = TO_SOCKET })
                {
                    socket.Connect(remoteEP);
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", Lib) + "\r\n" + ex.Message);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", Lib));
                enabled = false;
            }
        }
        
        public override void AfterLogoff() { }
        
        /// <summary>
        /// Reads the paid amount through xCaisseAp for payment i_paiem from PIEDS_V when the
        /// dataset has a CLI table, otherwise from PIEDS_A. The value is in cents, so "1250" gives
        /// 12.50.
        /// </summary>
        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount)
        {
            string amount = xFunctions.xCaisseAp(billingEngineDataSet.Tables["PIEDS_" + (billingEngineDataSet.Tables.Contains("CLI") ? "V" : "A")].Rows[0], "CB", i_paiem);
            // Returns true only when the amount is positive and differs from TOT_PAIEM{i_paiem} at
            // two decimals; when they match, new_amount is still set but false is returned.
            if (!string.IsNullOrEmpty(amount) && double.TryParse(amount, out double result) && result.CompareTo(0d, 0) > 0)
            {
                new_amount = Math.Round(result / 100, 2);
                if (Convert.ToDouble(billingEngineDataSet.Tables["PIEDS_" + (billingEngineDataSet.Tables.Contains("CLI") ? "V" : "A")].Rows[0]["TOT_PAIEM" + i_paiem])
                    .CompareTo(new_amount, 2) == 0)
                    return false;
                else
                    return true;
            }
            else
            {
                new_amount = 0;
                return false;
            }
        }
        
        /// <summary>
        /// Adds no rows to the cash history.
        /// </summary>
        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2) { return null; }
        
        /// <summary>
        /// Works from the lastMode left by the latest RequestDebit. Only codes listed in DicoCC are
        /// accepted, and the first PAIEM row whose concert column holds that code supplies the new
        /// type; otherwise the result is 0 and false.
        /// </summary>
        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            if (!string.IsNullOrEmpty(lastMode) && DicoCC.ContainsKey(lastMode))
            {
                // lastMode is a DicoCC key at this point, so it can be placed inside the quoted
                // filter as it is.
                DataRow[] drs = billingEngineDataSet.Tables["PAIEM"].Select(string.Format("concert='{0}'", lastMode));
                if (drs.Length > 0)
                {
                    new_type = Convert.ToInt16(drs[0]["type"]);
                    return true;
                }
            }

            new_type = 0;
            return false;
        }
        
        /// <summary>
        /// Returns null when the payment type has no PAIEM row or an empty concert code, which
        /// means the type is not served by this terminal. A non-positive amount returns a result
        /// without Enabled. Otherwise the currency must be ID_DEV_BAS: the row currency dev when
        /// multipleCurrency is set, else the document's id_dev_pieds. A mismatch sets Error.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();
            DataRow[] drs = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem);
            if (drs.Length == 0 || drs[0]["concert"].ToString().Trim() == "") return null;
            if (amount.CompareTo(0d, 2) <= 0) return ret;
            ret.Amount = amount;
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    ret.Error = true;
                    return ret;
                }
            }
            else if (id_dev_pieds != Globals._params["ID_DEV_BAS"])
            {
                Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                ret.Error = true;
                return ret;
            }
            ret.Enabled = true;
            // CzamLib carries the three-character concert code of the payment type.
            ret.CzamLib = drs[0]["concert"].ToString();
            return ret;
        }
        
        /// <summary>
        /// Returns null when disabled, when the amount is refused or when the dialog is cancelled;
        /// otherwise it returns the terminal reply frame as JSON.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            // Cleared first so that a refused or cancelled debit leaves no stale card code for
            // ChangeTypePaiemAfterDebit.
            lastMode = "";

            if (!enabled) return null;

            // The billing form, read by reflection from a BillingForm property, owns the dialog
            // and the messages; without a billing engine they have no owner.
            Form parent = null;
            if (billingEngine != null)
            {
                var billingForm = billingEngine.GetType().GetProperty("BillingForm");
                parent = (Form)billingForm.GetValue(billingEngine, null);
            }

            // Negative amounts and amounts above 21,474,836.00 are refused before the terminal is
            // contacted.
            if (Math.Abs(montant).CompareTo(2.1474836e+07, 2) > 0 || montant.CompareTo(0d, 2) < 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), parent);
                return null;
            }

            FrameItem[] frame;
            // ConcertForm carries out the exchange with the terminal. Only DialogResult.OK
            // continues, and the frame item tagged "CC" holds the card code in Value, which
            // becomes lastMode.
            using (ConcertForm frm = new ConcertForm(this, montant, mode_lib, parent))
            {
                frm.InSelfScan = InSelfScan;
                frm.ShowDialog(parent);
                if (frm.DialogResult != DialogResult.OK) return null;
                frame = frm.frameRet;
                lastMode = frame.First(i => i.Tag == "CC").Value;
            }

            // The confirmation names the terminal (Lib), the card label from the CC item's Info,
            // and the amount followed by EUR.
            string message = Api.Iif_langue(Api.ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR", Lib) + "\r\n" + frame.First(i => i.Tag == "CC").Info + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";
            // When a delegate is given it receives the CNCRT_STOP option key along with the
            // message; otherwise Api.Stop shows the message.
            if (requestDebitStopDelegate != null) requestDebitStopDelegate(message, parent, "CNCRT_STOP");
            else Api.Stop(message, parent);
            return Api.JsonConvertSerializeObject(frame);
        }
        #endregion Implementation of PayTerm
        
        #region Static
        /// <summary>
        /// A utiliser en static après instanciation de la saisie en cours pour un appel à un paiement par une autre Sub qui ne connait pas le lastMode
        /// </summary>
        public static Dictionary<string, string> DicoCC = new Dictionary<string, string>()
        {
            {"000", "Indifférent"                       },
            {"001", "CB (VISA/MASTERCARD) en contact"   },
            {"002", "American Express avec contact"    },
            {"003", "Paiement plusieurs fois CETELEM"   },
            {"004", "CETELEM"                           },
            {"005", "COFINOGA"                          },
            {"006", "DINNER’S CLUB"                     },
            {"007", "PASS"                              },
            {"008", "FRANFINANCE"                       },
            {"009", "JCB Japan Credit Bureau"           },
            {"101", "CB VAD  Paiement par saisie des numéros de carte CB" },
            {"201", "quasi-Cash"                        },
            {"301", "PLBS Système de prise de caution"  },
            {"401", "OPTALION Paiement plusieurs fois Crédit Lyonnais" },
            {"501", "Cash-Agence"                       },
            {"601", "PNF Paiement plusieurs fois Crédit Mutuel" },
            {"602", "P3F"                               },
            {"603", "OPTALION"                          },
            {"604", "Préauto-CM"                        },
            {"605", "PRCME"                             },
            {"607", "Paiement-QR"                       },
            {"608", "TOP3-3XCB"                         },
            {"609", "PNF-HPS"                           },
            {"701", "PPFCA Paiement plusieurs fois Crédit Agricole" },
            {"00A", "Banque Accord EMV"                 },
            {"00B", "CB (VISA/MASTERCARD) en sans contact"},
            {"00C", "CHEQUE Protocole chèque"           },
            {"00D", "American Express sans contact"     },
            {"00E", "Titre-Restaurant Conecs en contact"},
            {"00F", "DCC Paiement multi devises"        },
            {"00G", "QuickPass"                         },
            {"00I", "CPEI-EMV"                          },
            {"00S", "SOFINCO (carte magasin)"           },
            {"00U", "UPI China Union Pay"               },
            {"10E", "Titre-Restaurant Conecs en sans contact"},
            {"30F", "PLBS-DCC-GB"                       },
        };

        /// <summary>
        /// Returns (table, column, definition) triples, only when licensed. PAIEM.CONCERT is
        /// char(3) to hold the three-character DicoCC codes that GetRetIsPaymentReady and
        /// ChangeTypePaiemAfterDebit read.
        /// </summary>
        public static List<string[]> PerformUpdateAnyTable()
        {
            List<string[]> sqlList = [];
            if (Globals.MercatorOptions.Contains("CAISSEAP"))
            {
                sqlList.Add(["PIEDS_V", "CONCERT", "varchar(MAX) NOT NULL default ''"]);
                sqlList.Add(["PAIEM", "CONCERT", "char(3) NOT NULL default ''"]);
            }
            return sqlList;
        }

        /// <summary>
        /// Point-of-sale defaults: Init needs the CNCRT_HOST key to exist, and an empty host yields
        /// an instance that is never enabled. CNCRT_CA_N "1" is padded to "01" by the constructor.
        /// </summary>
        public static Dictionary<string, string> AddParamPos()
        {
            Dictionary<string, string> retList = [];
            if (Globals.MercatorOptions.Contains("CAISSEAP"))
            {
                retList.Add("CNCRT_HOST", "");
                retList.Add("CNCRT_CA_N", "1");
            }
            return retList;
        }
        
        /// <summary>
        /// This stem name is the same one used by the rows that PerformUpdate inserts and
        /// ReqSqlForInit reads back.
        /// </summary>
        public static string NomParams()
        {
            if (Globals.MercatorOptions.Contains("CAISSEAP"))
                return "PARAMCONCERT";
            return "";
        }

        /// <summary>
        /// Builds a T-SQL batch that inserts each missing PARAMCONCERT option with its default
        /// value and its labels. Array positions 1 to 4 go to libelle_f, libelle_n, libelle_e and
        /// libelle_d, in French, Dutch, English and German. Existing rows are left untouched.
        /// </summary>
        public static string PerformUpdate()
        {
            System.Text.StringBuilder sb = new();
            if (Globals.MercatorOptions.Contains("CAISSEAP"))
            {
                Dictionary<string, string[]> dico = new Dictionary<string, string[]>
                {
                    { "CNCRT_STOP", [ "Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" ] },
                    { "CNCRT_TO_S", [ "3", "Time-out socket TCP (sec.)", "TCP-socket time-out (sec.)", "TCP-socket time-out (sec.)", "TCP-socket Time-out (Sek.)" ] },
                    { "CNCRT_TO_C", [ "60", "Time-out client (sec.)", "Klant time-out (sec.)", "Customer time-out (sec.)", "Kunde Time-out (Sek.)" ] },
                    { "CNCRT_VERS", [ "300", "Version protocole", "Protocolversie", "Protocol version", "Protokollversion" ] }
                };
                foreach (KeyValuePair<string, string[]> item in dico)
                {
                    sb.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMCONCERT')) \r\n", item.Key);
                    sb.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMCONCERT','{2}','{3}','{4}','{5}') \r\n", item.Key, item.Value[0], item.Value[1], item.Value[2], item.Value[3], item.Value[4]);
                    // Seeds Globals._params so the defaults apply even before the options are read
                    // back from the database.
                    if (!Globals._params.ContainsKey(item.Key)) Globals._params.Add(item.Key, item.Value[0]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Init reads the result as type in column 0 and valeur in column 1; when the option is not
        /// licensed, a dummy select is returned instead.
        /// </summary>
        public static string ReqSqlForInit()
        {
            System.Text.StringBuilder sb = new();
            if (Globals.MercatorOptions.Contains("CAISSEAP"))
                sb.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMCONCERT'");
            else
                sb.AppendLine("select 'no_concert' as no_concert");
            return sb.ToString();
        }
        
        /// <summary>
        /// Acts only when licensed, CNCRT_HOST exists and dt is not null, and returns null
        /// otherwise. Each row adds or overwrites its key, so stored values replace the defaults
        /// from PerformUpdate. The hash is computed the same way the constructor checks it, so the
        /// two agree on the same day.
        /// </summary>
        public static PayTerm Init(DataTable dt)
        {
            if (Globals.MercatorOptions.Contains("CAISSEAP") && Globals._paramPos.ContainsKey("CNCRT_HOST"))
            {
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!Globals._params.ContainsKey(dr[0].ToString()))
                            Globals._params.Add(dr[0].ToString(), "");
                        Globals._params[dr[0].ToString()] = dr[1].ToString();
                    }
                    return new PayTermConcert(Globals._paramPos["CNCRT_HOST"], Api.Xsha1Internal("cOncert#" + Globals._paramPos["CNCRT_HOST"] + "|" + DateTime.Today.ToString("ddMMyyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo)));
                }
            }
            return null;
        }
        #endregion Static

        /// <summary>
        /// The item's enabled state is taken from enabled at the moment the menu is built.
        /// </summary>
        public override void ToolsMenu(IMenuElement parentMenu)
        {
            parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Test Terminal", "Test Terminal", "Tester Terminal"), concertTestTerminal_Click, enabled);
        }

        /// <summary>
        /// Makes the same connect-and-close test on demand and reports the raw CNCRT_HOST text with
        /// OK or the exception message.
        /// </summary>
        private void concertTestTerminal_Click(object sender, EventArgs e)
        {
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = TO_SOCKET, SendTimeout = TO_SOCKET })
                {
                    socket.Connect(remoteEP);
                    socket.Close();
                    Api.Stop(Globals._paramPos["CNCRT_HOST"] + " : OK !");
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Globals._paramPos["CNCRT_HOST"] + " : " + ex.Message);
            }
        }
        
        /// <summary>
        /// One field of the terminal reply. RequestDebit looks up the item tagged "CC", using its
        /// Value as the card code and its Info as the label, and serialises the whole array to
        /// JSON. The public setters and the parameterless constructor allow it to be built and
        /// serialised that way.
        /// </summary>
        public class FrameItem
        {
            public string Tag { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public string Info { get; set; }
            public FrameItem() { }
        }
    }    
}
