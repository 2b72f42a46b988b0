/*
 * Decodes a framed reply from a payment terminal into a DataTable of message fields, and runs one
 * activation exchange with that terminal. ConvertResponse keeps a raw copy of the reply and
 * unescapes it. It then reads the company and store header and collects 8-byte bitmap blocks.
 * Those blocks mark rows of an embedded XML layout as filled, and the remaining bytes are sliced
 * into those rows in table order. It then checks the rows selected by the 62 and 63 expressions
 * against a terminal table and the c2ac8a32c452795cafe8977cde0d18e46 value, which can clear
 * enabled. TinaActivation builds a fixed request, exchanges it over the port, passes the reply
 * through ConvertResponse and acts on the 42, 62 and 41 rows.
 */
using System;
using System.Collections.Generic;
using TorlevikApi;
using TorlevikPos;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace ZenmeRio
{
    public partial class PayTermCzam : PayTerm
    {
        /// <summary>
        /// Returns null when the first byte is not stx, or when the company differs from the
        /// configured parameter and noCompanyCheck is false. noCompanyCheck also silences the
        /// unmapped-bit message and the whole terminal-table check. response must not be empty,
        /// because response[0] is read first.
        /// </summary>
        internal DataTable ConvertResponse(byte[] response, bool noCompanyCheck, Form frm)
        {
            // The copy is taken before the stx test, so even a rejected reply stays in
            // c7db0944d04341110e191b326e23df2ae, still escaped.
            c7db0944d04341110e191b326e23df2ae = new byte[response.Length];
            response.CopyTo(c7db0944d04341110e191b326e23df2ae, 0);

            if (response[0] != pASCII.stx) return null;

            List<byte> lst = new List<byte>();

            // A DLE followed by DLE, STX or ETX becomes just the second byte, so dle dle yields
            // one dle. A DLE before any other byte, or in the last position, is kept unchanged.
            int i = 0;
            while (i < response.Length)
            {
                byte b = response[i];
                if (b == pASCII.dle && i < response.Length - 1)
                {
                    if (response[i + 1] == pASCII.dle || response[i + 1] == pASCII.stx || response[i + 1] == pASCII.etx)
                    {
                        lst.Add(response[i + 1]);
                        i = i + 2;
                        continue;
                    }
                }
                lst.Add(response[i]);
                i++;
            }

            // This removes the last three bytes of the unescaped buffer, not of the raw reply.
            for (int j = 1; j <= 3; j++) //remove crc
                lst.RemoveAt(lst.Count - 1);

            response = lst.ToArray();

            // Bytes 2-3 hold the company and bytes 4-5 the store. The loop below drops the first
            // six bytes, so the payload starts at what was index 6.
            string company = GetHex2(new byte[] { response[2], response[3] });
            if (company != tps.Parametres[VC_PayTermCerm.PtParamCompany] && !noCompanyCheck)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, pLangue.FR, pLangue.UK, pLangue.ES) + " : " + company, frm);
                return null;
            }

            string store = GetHex2(new byte[] { response[4], response[5] });
            lst = new List<byte>(response);
            for (int j = 1; j <= 6; j++) //remove store and company
                lst.RemoveAt(0);

            response = lst.ToArray();

            string decoded = "";
            string resultHex;

            // Each pass hex-encodes the next 8 bytes, runs them through GetResult, strips spaces
            // and appends the result to decoded. The loop repeats while the first character of
            // that result parses to a nonzero int, so a block starting with 1 chains another
            // block. Each pass needs at least 8 bytes left.
            do
            {
                int j;

                byte[] sub = new byte[8];
                sub[0] = response[0];
                sub[1] = response[1];
                sub[2] = response[2];
                sub[3] = response[3];
                sub[4] = response[4];
                sub[5] = response[5];
                sub[6] = response[6];
                sub[7] = response[7];

                resultHex = GetResult(GetHex2(sub)).Replace(" ", "");
                decoded += resultHex;

                lst = new List<byte>(response);
                for (j = 1; j <= 8; j++)
                    lst.RemoveAt(0);

                response = lst.ToArray();
            } while (Api.ValSafeInt(Api.Left(resultHex, 1)) != 0);


            DataSet ds = new DataSet();

            string resource = "";

            // A ce01076ced053270be34199ed503ad767 value below 13 selects the older layout
            // resource; 13 and above select the current one.
            if (ce01076ced053270be34199ed503ad767 < 13)
                resource = "ZenmeRio.XML.MessageStructureCzamOld.xml";
            else
                resource = "ZenmeRio.XML.MessageStructureCzam.xml";


            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                ds.ReadXml(s);
            }

            DataTable dt = ds.Tables[0];
            // Both added columns are initialised on every row, so rows whose bit is not set keep
            // false and an empty value.
            DataColumn dcFilled = dt.Columns.Add(VC_Column.kField_BCF_FILLED, typeof(bool));
            DataColumn dcValue = dt.Columns.Add(VC_Column.kField_GEN_VALUE, typeof(string));

            // default values

            foreach (DataRow row in dt.Rows)
            {
                row[VC_Column.kField_BCF_FILLED] = false;
                row[VC_Column.kField_GEN_VALUE] = "";
            }

            // bitmaps

            for (int j = 0; j < decoded.Length; j++)
            {
                if (decoded.Substring(j, 1) == "1" && (j % 64) != 0)
                { // we remove the validity bitmap and we don't read the "outside range" bits
                    DataRow[] rows = dt.Select(string.Format(VC_Expression.BCF_INDEX_VALUE_EQUALS, j + 1));
                    if (rows.Length > 0)
                        rows[0][VC_Column.kField_BCF_FILLED] = true;
                    else if (!noCompanyCheck)
                    {
                        Api.Stop(string.Format("Bit n°{0} to 1. No field provided for this index in input file", j + 1), frm);
                    }
                }
            }

            // data

            foreach (DataRow row in dt.Select(VC_Expression.BCF_FILLED_TRUE))
            {
                string mode = row[VC_Column.GEN_FORMAT].ToString();
                int l = 0;
                if (mode == "BCD")
                {
                    l = ((FirstLen(new byte[] { response[0] }) + 1) * 2); // 2 is the position of the length
                } 
                else if (mode == "ASCII")
                {
                    l = FirstLen(new byte[] { response[0], response[1] }) * 2 + 4;
                }
                else
                {
                    if (Api.Right(mode, 1) == "D" && (FieldLength(mode) % 2) != 0) // DEC/TAB/BITMAP in DEC
                        l = FieldLength(mode) + 1;
                    else if (Api.Right(mode, 1) == "U") //TAB in BYTES
                        l = FieldLength(mode) / 4;
                    else if (Api.Right(mode, 1) == "H") // BITMAP in HEXA
                        l = FieldLength(mode) * 2; // size is in bits, we need to move through the array of byte
                    else
                        l = FieldLength(mode);
                }

                    // The value is the hex of CutVar over l/2 bytes. CutTo with the same count
                    // advances the buffer, so the next row reads where this one ended.
                    row[VC_Column.kField_GEN_VALUE] = GetHex2(CutVar(response, l / 2));
                    if (mode == "DECDEC")
                        row[VC_Column.kField_GEN_VALUE] = row[VC_Column.kField_GEN_VALUE].ToString().Substring(6);
                    response = CutTo(response, l / 2);

            }

            // application checks

            DataRow[] tabTermRows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_41);
            // The 41 and 42 rows are overwritten with the header company and store, whatever the
            // bitmap said. Callers reading these rows get the header values.
            tabTermRows[0][VC_Column.kField_GEN_VALUE] = company;

            tabTermRows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_42);
            tabTermRows[0][VC_Column.kField_GEN_VALUE] = store;

            tabTermRows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_62);

            // tabTerminal stays "000000" unless the 62 row is filled, its first six characters are
            // neither "000000" nor "-00001", and noCompanyCheck is false. Its value then decides
            // whether the country check runs.
            string tabTerminal = "000000";

            if (tabTermRows.Length > 0)
            {
                if (Convert.ToBoolean(tabTermRows[0][VC_Column.kField_BCF_FILLED]) == true)
                {
                    if (Api.Left(tabTermRows[0][VC_Column.kField_GEN_VALUE].ToString(), 6) != "000000" && !noCompanyCheck)
                    {
                        if (Api.Left(tabTermRows[0][VC_Column.kField_GEN_VALUE].ToString(), 6) != "-00001")
                        {
                            tabTerminal = Api.Left(tabTermRows[0][VC_Column.kField_GEN_VALUE].ToString(), 6);
                            DataSet dsTerm = new DataSet();

                            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZenmeRio.XML.TabTerminalCZAM.xml"))
                            {
                                dsTerm.ReadXml(s);
                            }

                            DataTable dtTerm = dsTerm.Tables[0];

                            string fieldName = "";
                            // Store "1000" looks up the plain PtFieldValeur column; every other
                            // store appends the company code to the column name.
                            if (store != "1000")
                                fieldName = VC_PayTerm.PtFieldValeur + company;
                            else
                                fieldName = VC_PayTerm.PtFieldValeur;

                            DataRow[] rows = dtTerm.Select(string.Format(VC_Expression.TUTAB_EQUALS_TABTERM_AND_COMPANY, tabTerminal.TrimEnd(), fieldName));

                            // Both branches end in Api.Stop. No match reports the value alone; a
                            // match also shows that row's libelle.
                            if (rows.Length == 0)
                                Api.Stop(Api.Iif_langue(Api.ApiLangue, VC_Message.Lib_Id, VC_Message.Lib_En, VC_Message.Lib_Es) + " : " + tabTerminal, frm);
                            else
                            {
                                if (Api.ApiLangue == ApiLangues.F)
                                    Api.Stop(string.Format("Table Terminal impérative pour la télécollecte. Valeur requise : {1} (actuellement {0})", rows[0]["libelle"], tabTerminal), frm);
                                else if (Api.ApiLangue == ApiLangues.N)
                                    Api.Stop(string.Format("Terminal Table imperative for telecollection. Required value : {1} (currently {0})", rows[0]["libelle"], tabTerminal), frm);
                                else
                                    Api.Stop(string.Format("Tabla Terminal imprescindible para la teleconsecuciòn. Valor requerido : {1} (en la actualidad {0})", rows[0]["libelle"], tabTerminal), frm);
                            }
                        }
                    }
                }
            }


            tabTermRows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_63);

            if (tabTermRows.Length > 0)
            {
                if (Convert.ToBoolean(tabTermRows[0][VC_Column.kField_BCF_FILLED]) == true)
                {
                    // The country check runs only when tabTerminal stayed "000000". The allowed
                    // list is the 63 value from its third character on, with spaces removed and
                    // wrapped in backslashes. Shorter values fall back to "GF".
                    if (tabTerminal == "000000")
                    {
                        string countriesAllowed;
                        if (tabTermRows[0][VC_Column.kField_GEN_VALUE].ToString().Length > 2)
                            countriesAllowed = @"\" + tabTermRows[0][VC_Column.kField_GEN_VALUE].ToString().Substring(2).Replace(" ", "") + @"\";
                        else
                            countriesAllowed = "GF"; // DEFAULT VALUE 

                        if (!c2ac8a32c452795cafe8977cde0d18e46.Contains(countriesAllowed))
                        {
                            if (Api.ApiLangue == ApiLangues.F)
                                Api.Stop("Validité pour les pays " + countriesAllowed + " non conforme avec votre localisation", frm);
                            else if (Api.ApiLangue == ApiLangues.N)
                                Api.Stop("Validity for countries " + countriesAllowed + " not compliant with your location", frm);
                            else if (Api.ApiLangue == ApiLangues.D)
                                Api.Stop("Validity for countries " + countriesAllowed + " not compliant with your location", frm);
                            else
                                Api.Stop("Validity for countries " + countriesAllowed + " not compliant with your location", frm);

                            // Clearing enabled makes later TinaActivation calls return null at
                            // once.
                            enabled = false;
                        }
                    }
                }
            }

            // dt is returned even after any of the Stop messages in the checks above.
            return dt;
        }

        public override void AfterLogin()
        {
        }

        public override void AfterLogoff()
        {
        }

        /// <summary>
        /// Returns null when disabled, when the port fails to open, when Dialog fails, or on the
        /// rejection paths below. Returns "" when Dialog succeeds with a null reply, and otherwise
        /// returns the reply as hex. lastMode is reset first, so it is left empty unless the
        /// success branch sets it.
        /// </summary>
        public string TinaActivation(RequestDebitStopDelegate requestDebitStopDelegate)
        {
            lastMode = "";

            if (!enabled) return null;

            List<byte> lst = new List<byte>();
            // The request is soh, 7, 'V', 'M', five bytes parsed from the binary text, 224, 0,
            // sixteen zero bytes with the thirteenth set to 16, and
            // ce01076ced053270be34199ed503ad767 cast to a byte. That is 28 bytes in all.
            lst.Add(pASCII.soh);
            lst.Add(7);
            lst.Add((byte)'V');
            lst.Add((byte)'M');

            string bits = "10000001 00000000 00000010 10101001 11100000";

            foreach (string item in bits.Split(' '))
                lst.Add(Convert.ToByte(item.TrimEnd(), 2));


            lst.Add(224);
            lst.Add(0);
            byte[] padding = new byte[16];
            padding[12] = 16;
            lst.AddRange(padding);
            lst.Add((byte)ce01076ced053270be34199ed503ad767);

            byte[] request = lst.ToArray();

            // On failure, Pos.Stop is still called before the message is shown.
            if (!TorlevikPos.Pos.Start(cd02bb55c5400613274d7e0a101d1fbdf, UseManagedSerialPort))
            {
                TorlevikPos.Pos.Stop();
                Api.Stop(Api.Iif_langue(Api.ApiLangue, VC_Message.MessagePortOpenErrorId, VC_Message.MessagePortOpenErrorEn, VC_Message.MessagePortOpenErrorEs) + cd02bb55c5400613274d7e0a101d1fbdf + " (Tina)");
                return null;
            }
            string response = null;
            // Dialog takes request by ref, so afterwards request holds the reply. The port is
            // closed right after, whatever the result.
            bool b = Dialog(ref request, true, true, null);

            TorlevikPos.Pos.Stop();

            // A successful exchange with no reply clears the stored raw copy and returns an empty
            // string.
            if (b && request == null)
            {
                c7db0944d04341110e191b326e23df2ae = null;
                response = "";
            }
            else if (b)
            {
                // Here storeNumber and responseCode come from rows that ConvertResponse filled
                // with the header store and company values.
                DataTable dt = ConvertResponse(request);

                if (dt != null)
                {
                    DataRow[] rows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_42);
                    string storeNumber = rows[0][VC_Column.kField_GEN_VALUE].ToString();

                    rows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_62);
                    string tabTerminal = rows[0][VC_Column.kField_GEN_VALUE].ToString();

                    rows = dt.Select(VC_Expression.BCF_INDEX_EQUALS_41);
                    string responseCode = rows[0][VC_Column.kField_GEN_VALUE].ToString();

                    // A store value other than "-00001" gives an error and null. A 62 value other
                    // than "000000" returns null with no message. A 41 value other than "000000"
                    // shows the result but still returns the hex.
                    if (storeNumber != "-00001")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, VC_Message.MessageTelecollectError02Id, VC_Message.MessageTelecollectError02En, VC_Message.MessageTelecollectError02Es) + storeNumber);
                        response = null;
                    }                    
                    else if (tabTerminal != "000000")
                    {
                        response = null;
                    }
                    else if (responseCode != "000000")
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, VC_Message.Lib_Id, VC_Message.Lib_En, VC_Message.Lib_Es) + " : " + GetResult("RESULT : ", dt));
                        response = GetHex2(request);
                    }
                    else
                    {
                        response = GetHex2(request);
                        // Only this branch sets lastMode. The message goes to the delegate when
                        // one is given, and to Api.Stop otherwise.
                        lastMode = GetResult("TPE : ", dt);

                        string message1 = Api.Iif_langue(Api.ApiLangue, VC_Message.MessageTeleCollectId, VC_Message.MessageTeleCollectEn, VC_Message.MessageTeleCollectEs) + " : " + lastMode + " : " + GetResult("RESULT : ", dt);

                        if (requestDebitStopDelegate != null)
                            requestDebitStopDelegate(message1, null);
                        else
                            Api.Stop(message1);
                    }
                }
            }

            return response;
        }

    }

}
