/*
 * Wraps a CZAM payment terminal for the billing engine and converts between byte arrays, spaced
 * hex strings and numbers when messages are built and read. The constructor checks a hash of its
 * parameters against the one passed in, stores the settings, registers the instance globally and
 * runs Engine. Engine checks the installation and, when it passes, calls TestTerminal. The
 * UpdateParam methods change single settings later from strings. Terminal state, the sequence
 * number and the last amount are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikController;

namespace ZenmeRio
{
    /// <summary>
    /// Used by BillingEngine.
    /// Wrapper for CZAM (Czech Standard) terminals.
    /// </summary>
    public partial class PayTermCzam : PayTerm
    {
        #region C# structures

        byte[] zs0version; byte zs1version; byte zs2version;

        #endregion

        #region Statics

        /// <summary>
        /// Static, so its value is shared by all PayTermCzam instances rather than held per
        /// terminal.
        /// </summary>
        static byte terminalState;

        static CzamSeqnum seqnum = null;

        /// <summary>
		/// Lib name for DLL references.
		/// </summary>
        public override string Lib
		{
			get { return StringTable.Get(635080); }
		}

        #endregion

        #region Code

        PayTermCzam.CzamStatusCreateEventHandler statusCreateHandler;
        PayTermCzam.CzamStatusDestroyEventHandler statusDestroyHandler;

        /// <summary>
        /// These defaults are always replaced by the constructor's arguments.
        /// </summary>
        string port_czam = "";
        int to_clearbu = 10;
        int to_betread = 100;
        int to_czwait = 90;
        int to_cztrans = 20;
        int to_intertr = 5;
        int to_czretry = 1;
        CzamTicketEnum print_czam = CzamTicketEnum.TERMINAL;

        int vic_version = 11;
        string reg_icon_path = "";
        DateTime test_terminal_last_run = DateTime.MinValue;



        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="port_czam">Port czam</param>
		/// <param name="to_clearbu">czam timeout</param>
		/// <param name="to_betread">czam timeout</param>
		/// <param name="to_czwait">czam timeout</param>
		/// <param name="to_cztrans">czam timeout</param>
		/// <param name="to_intertr">czam timeout</param>
		/// <param name="to_czretry">czam timeout</param>
		public PayTermCzam(string port_czam, int to_clearbu, int to_betread, 
            int to_czwait, int to_cztrans, int to_intertr, int to_czretry, CzamTicketEnum print_czam, int vic_version, string sha1)
        {
            #region Security : sha1
            // Uses the invariant culture so the date text, and the hash built from it, do not
            // depend on the machine's regional settings.
            var LimitExpire = DateTime.Today.ToString(StringTable.Get(633298), System.Globalization.DateTimeFormatInfo.InvariantInfo);
            // The numeric part mixes the timeouts; with 10, 90, 20, 5 and 1 it is 10*90+20+2*5+3*1
            // = 933. Because today's date is included, a hash computed on another day will not
            // match.
            string sha1DotNet = Api.Xsha1(print_czam.ToString() + StringTable.Get(649709)
                + Convert.ToString(to_clearbu * to_czwait + to_cztrans + 2 * to_intertr + 3 * to_czretry)
                + StringTable.Get(479983) + LimitExpire);
            if (sha1 != sha1DotNet)
                throw new ApplicationException("bad params");
            #endregion


            // Registered before Engine runs, and only after the hash check has passed.
            Globals.PayTermInstance = this;
            this.port_czam = port_czam;
            this.to_clearbu = to_clearbu;
            this.to_betread = to_betread;
            this.to_czwait = to_czwait;
            this.to_cztrans = to_cztrans;
            this.to_intertr = to_intertr;
            this.to_czretry = to_czretry;
            this.print_czam = print_czam;
            this.vic_version = vic_version;

            Engine();
        }

        static int lastAmount = 0;

        private void Engine()
        {
            // The path is forced to start and end with a backslash so it can be concatenated
            // directly.
            reg_icon_path = Api.StrExtract(Globals.RootDir + @"\REG_TAG", @"\COM", @"\REG_TAG");
            if (!reg_icon_path.StartsWith(@"\"))
                reg_icon_path = @"\" + reg_icon_path;
            if (!reg_icon_path.EndsWith(@"\"))
                reg_icon_path += @"\";

            // With no port configured, the installation checks and the terminal test are skipped.
            if (string.IsNullOrEmpty(port_czam))
                return;

            if (!Globals.RootDir.Contains(@"\COM"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Installation error", "Erreur d'installation", StringTable.Get(159783)), @"\COM"));
                return;
            }

            if (Globals.BillingEngineInstance != null)
                if (!Globals.BillingEngineInstance.PiedvContains(@"\COM"))
                    Api.Stop(StringTable.Get(635089));
        
            // Versions 13 and up also need a DOS client whose minor version is at least 870.
            if (vic_version >= 13)
            {
                if (!Globals.IsDosClient || Globals.DosClientMinorVersion < 870)
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, StringTable.Get(635315), StringTable.Get(635315), StringTable.Get(635315)));
                    return;
                }
            }
            TestTerminal();
        }

		public void UpdateParamTO_CLEARBU(string to_clearbu)
		{
			this.to_clearbu = Api.ValSafeInt(to_clearbu);
		}
		public void UpdateParamTO_BETREAD(string to_betread)
		{
			this.to_betread = Api.ValSafeInt(to_betread);
		}
		public void UpdateParamTO_CZWAIT(string to_czwait)
		{
			this.to_czwait = Api.ValSafeInt(to_czwait);
		}
		public void UpdateParamTO_CZTRANS(string to_cztrans)
		{
			this.to_cztrans = Api.ValSafeInt(to_cztrans);
		}
		public void UpdateParamTO_INTERTR(string to_intertr)
		{
			this.to_intertr = Api.ValSafeInt(to_intertr);
		}
		public void UpdateParamTO_CZRETRY(string to_czretry)
		{
			this.to_czretry = Api.ValSafeInt(to_czretry);
		}
		/// <summary>
		/// Any value other than the string-table entry selects DOS printing.
		/// </summary>
		public void UpdateParamPRINT_CZAM(string print_czam)
		{
			this.print_czam = (print_czam == StringTable.Get(635404)) ? CzamTicketEnum.TERMINAL : CzamTicketEnum.DOS;
		}

		/// <summary>
		/// Specific, called when changing payment type.
		/// </summary>
		public override void Dispose()
		{
            base.Dispose();
			// Only clears the global if it still points here, so a newer terminal that registered
			// since is left in place.
			if (Globals.PayTermInstance == this)
				Globals.PayTermInstance = null;
		}

		#region Conversions\Utils

		/// <summary>
		/// Input is the three-characters-per-byte layout that BinToHex produces, with two hex
		/// digits per byte. Each byte becomes eight binary digits followed by the string-table
		/// separator.
		/// </summary>
		string BinToChar(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(635411));
			StringBuilder result = new StringBuilder();

			while (hex != "")
			{
				byte value = Convert.ToByte(hex.Substring(0, 2), 16);
				result.Append(Convert.ToString(value, 2).PadLeft(8, '0') + StringTable.Get(454353));
				hex = hex.Substring(3);
			}
			return result.ToString();
		}
		long I16DW(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(635623));
			// After the separator is removed, the remaining hex digits are read as one big-endian
			// number.
			hex = hex.Replace(StringTable.Get(454353), "");
			return Convert.ToInt64(hex, 16);
		}

		int I32W(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(635839));
			hex = hex.Replace(StringTable.Get(454353), "");
			return Convert.ToInt32(hex, 16);
		}

		int I16W(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(636055));
			hex = hex.Replace(StringTable.Get(454353), "");
			// Convert.ToInt16 reads the digits as a signed 16-bit value, so FF FF gives -1, not
			// 65535.
			return Convert.ToInt16(hex, 16);
		}


		/// <summary>
		/// The size counts hex digits and picks the parser. An empty string yields 0, and a size
		/// other than 2, 4, 6 or 8 throws.
		/// </summary>
		long SingledUp64(string hex, int size)
		{
			if (hex == "")
				return 0;

			if (size == 2)
				return I16W(hex);
			if (size == 4)
				return I32W(hex);
			// Six-digit values get a string-table prefix before being read as a 64-bit value.
			if (size == 6)
				return I16DW(StringTable.Get(636271) + hex);
			if (size == 8)
				return I16DW(hex);

			throw new ApplicationException(StringTable.Get(636278));
		}
        /// <summary>
        /// Each three-character group gives one byte from its first two hex digits. A length that
        /// is not a multiple of three throws before anything is parsed.
        /// </summary>
        internal byte[] CharToBin(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(636353));
			List<byte> bytes = new List<byte>();

			while (hex != "")
			{
				bytes.Add(Convert.ToByte(hex.Substring(0, 2), 16));
				hex = hex.Substring(3);
			}
			return bytes.ToArray();
		}

		/// <summary>
		/// Convert hex char string to real char string.
		/// </summary>
        string HexToChars(string hex)
		{
			if (hex.Length % 3 != 0)
				throw new ApplicationException(StringTable.Get(636569));
			StringBuilder result = new StringBuilder();

			while (hex != "")
			{
				byte value = Convert.ToByte(hex.Substring(0, 2), 16);
				// Each byte maps straight to the char with the same code, with no text encoding
				// applied.
				result.Append((Char)value);
				hex = hex.Substring(3);
			}
			return result.ToString();
		}

		string CharToChars(byte[] data)
		{
			StringBuilder result = new StringBuilder();
			foreach (byte b in data)
				result.Append((Char)b);
			return result.ToString();
		}

		/// <summary>
		/// Returns the low size bytes of value, most significant first. On a little-endian host,
		/// 0x1234 with size 2 gives { 0x12, 0x34 }, and sizes other than 1 to 4 throw.
		/// </summary>
		byte[] Singled64bin(int value, int size)
		{
			if (size == 1)
			{
				return new byte[] { (byte)value };
			}
            if (size == 2)
            {
                // Casting to Int16 keeps only the low 16 bits before the bytes are reversed.
                byte[] bytes = BitConverter.GetBytes((Int16)value);
                return new byte[] { bytes[1], bytes[0] };
            }
            if (size == 3)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                return new byte[] { bytes[2], bytes[1], bytes[0] };
            }
            if (size == 4)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                return new byte[] { bytes[3], bytes[2], bytes[1], bytes[0] };
            }
            throw new ApplicationException(StringTable.Get(636783));
		}

		string BinToHex(byte[] data)
		{
			StringBuilder result = new StringBuilder();
			foreach (byte b in data)
				result.AppendFormat(@"{0:X2} ", b);
			return result.ToString();
		}

        int H2I32W(byte[] data)
        {
            // The hex digits are joined without separators and handed to Api.ValSafeInt.
            return Api.ValSafeInt(BinToHex(data).Replace(StringTable.Get(454353), ""));
        }

        /// <summary>
        /// Truncates or zero-pads to exactly i_n bytes; for example, { 1, 2 } with i_n 4 gives { 1,
        /// 2, 0, 0 }.
        /// </summary>
        byte[] AlignArray(byte[] data, int i_n)
		{
            List<byte> gList = new List<byte>();
			for (int i = 1; i <= i_n; i++)
			{
				if (i <= data.Length)
					gList.Add(data[i - 1]);
				else
					gList.Add(0);
			}
            return gList.ToArray(); 
		}

		/// <summary>
		/// Copies from i_start to the end. A start at or beyond the length gives an empty array.
		/// </summary>
		byte[] SplitArray(byte[] data, int i_start)
		{
			List<byte> bytes = new List<byte>();
			for (int i = i_start; i < data.Length; i++)
				bytes.Add(data[i]);
			return bytes.ToArray();
		}

        /// <summary>
        /// Similar to SplitArray but this one also takes a length bound.
        /// </summary>
        /// <param name="data">Original array, everything will be copied from it.</param>
        /// <param name="i_start">Index from which copying will begin.</param>
        /// <param name="length">Length bound of the copy.</param>
        byte[] SplitArray(byte[] data, int i_start, int length)
        {
            List<byte> bytes = new List<byte>();

            // The bound stops at the array's end, so a length running past it returns fewer bytes
            // and does not throw.
            for (int i = i_start; i < Api.Min(data.Length, i_start + length); i++)
                bytes.Add(data[i]);

            return bytes.ToArray();
        }


        int I16Dt(string value_dt)
        {
            // Keeps only the digits of the date text and parses them as one integer.
            return Api.ValSafeInt(Api.NumOnly(value_dt));
        }

        #endregion

        /// <summary>
        /// Gives the payment type matching the last card mode.
        /// </summary>
        /// <param name="billingEngineDataSet"></param>
		public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
		{
			// Looks up the card mode in one table, then uses a column of its first match to find a
			// row in a second table. That row's value becomes the new payment type. Only the first
			// row of each lookup is used.
			if (!string.IsNullOrEmpty(lastMode))
			{
				if (billingEngineDataSet.Tables.Contains(StringTable.Get(636875)))
				{
					DataRow[] rowsv2 = billingEngineDataSet.Tables[StringTable.Get(636875)].Select(string.Format(StringTable.Get(636896), lastMode));
					if (rowsv2.Length > 0)
					{
						DataRow[] rows = billingEngineDataSet.Tables[StringTable.Get(608362)].Select(string.Format(StringTable.Get(636991), rowsv2[0][StringTable.Get(596058)]));
						if (rows.Length > 0)
						{
							new_type = Convert.ToInt16(rows[0][StringTable.Get(607084)]);
							return true;
						}
					}
				}
			}
			// When the mode is empty, the table is absent or either lookup finds nothing, the type
			// is 0 and the result is false.
			new_type = 0;
			return false;
		}

		#region Test Terminal


        /// <summary>
        /// Given a complete response code, send it as a Data message.
        /// </summary>
        /// <param name="response">Complete array of bytes.</param>
		DataTable SendDataResponse(byte[] response)
        {
            // Uses responseInZm false and no parent form, so no message box is shown.
            return SendDataResponse(response, false, null);
        }

        /// <summary>
        /// Given a complete response code, send it as a Data message.
        /// </summary>
        /// <param name="response">Complete array of bytes.</param>
        /// <param name="form">The parent of the message box, or null for no message box.</param>
		DataTable SendDataResponse(byte[] response, Form form)
        {
            // Passes the form through as the message box parent and keeps responseInZm false.
            return SendDataResponse(response, false, form);
        }


        /// <summary>
        /// Given a complete response code, send it as a Data message.
        /// </summary>
        /// <param name="response">Complete array of bytes.</param>
        /// <param name="responseInZm"></param>
		internal DataTable SendDataResponse(byte[] response, bool responseInZm)
        {
            // Passes no form, so no message box is shown.
            return SendDataResponse(response, responseInZm, null);
        } 
        #endregion

        #endregion
    }
}
