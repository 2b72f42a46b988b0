/*
 * Reads identity, address and picture fields from a card through one of five back ends, chosen
 * once in the constructor from the reader name. Initialize fills exactly one source: a native card
 * handle, an SDK reader, a data table produced by an external helper process, a COM control, or
 * content returned by a global terminal object. Each public property then checks these sources in
 * the same fixed order (native, SDK, table, terminal, COM) and answers from the first that is set.
 * Native and COM data are read lazily on first access and cached in fields. Dispose releases
 * whichever handles and COM objects were created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using EidInterop;

using TorlevikApi;
using EidSdk;
using Ionic.Zip;
using Net.Sf.Pkcs11;

namespace GalviLix
{
	/// <summary>
	/// Callers construct it with a reader name, test IsCardInserted, read properties, then dispose
	/// it so native handles and COM references are released.
	/// </summary>
	public class eId : IDisposable
	{
		/// <summary>
		/// COM control used by the fallback branch; LoadId, LoadAddress and LoadPicture read
		/// through it, and Dispose calls Exit on it before releasing it.
		/// </summary>
		private EidControl eidLib;
		/// <summary>
		/// Filled by LoadId on first access to an identity property in the COM branch; a null value
		/// after loading makes getters return empty or the year-1900 fallback.
		/// </summary>
		private IEidData idData;
		private IEidCertificate idCertificate;
		private IEidData addressData;
		private IEidCertificate addressCertificate;
		private IEidData pictureData;
		private IEidCertificate pictureCertificate;
		/// <summary>
		/// One-row table built from the helper process output, or an empty schema row when no
		/// output arrived; getters always read Rows[0].
		/// </summary>
		private DataTable externalData;
		/// <summary>
		/// Set only when a back end cannot be opened; ReadEidLegacy returns an empty string while
		/// it is true.
		/// </summary>
		private bool initFailed;
		/// <summary>
		/// Result of the terminal request in the last branch of Initialize; null when the request
		/// gave nothing back.
		/// </summary>
		private ZenmeRio.PayTermCzam.eIdContent terminalContent;
		private EidSdk.ReadData sdkReader;
        private EidNative.Readers nativeReaders;
        private EidNative.EidCard nativeCard;
        /// <summary>
        /// Raw card data file, cached by the DataFile getter so that the native-card properties
        /// read the card once and then slice this buffer.
        /// </summary>
        private byte[] dataFileBytes;
		/// <summary>
		/// Raw address file, cached the same way by the AddressFile getter for Street, ZIPCode and
		/// Municipality.
		/// </summary>
		private byte[] addressFileBytes;
		/// <summary>
		/// Starts true, so any branch that never clears it, such as the external process branch or
		/// a successful COM init, reports a card as present.
		/// </summary>
		private bool cardInserted = true;
		/// <summary>
		/// Non-silent constructor: any failure during setup is reported through the Stop calls.
		/// </summary>
		public eId(string smartReaderName)
		{
			Initialize(smartReaderName, false);
		}

		/// <summary>
		/// With silent set to true, failures only set the state fields and no Stop message is
		/// raised.
		/// </summary>
		public eId(string smartReaderName, bool silent)
		{
			Initialize(smartReaderName, silent);
		}

		/// <summary>
		/// The reader name is compared upper-cased against table strings, so matching ignores case
		/// for the first two branches and the prefix test.
		/// </summary>
		private void Initialize(string readerName, bool silent)
		{
			global::TorlevikController.General.EnsureInitialized();
			string dllpath = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(System.Reflection.Assembly.GetExecutingAssembly().Location));
			if (readerName.ToUpper() == StringTable.Get(621759))
			{
				try
				{
					// Cleared before the wait so a timeout or exception leaves it false; it is set
					// back to true only after WaitForEid returns.
					cardInserted = false;
					nativeReaders = new EidNative.Readers(EidNative.ReaderScope.User);
					// Waits at most three seconds for a card to appear before the catch below
					// reports failure.
					nativeCard = nativeReaders.WaitForEid(new TimeSpan(0, 0, 3));
					cardInserted = true;
				}
				catch (Exception ex)
				{
					initFailed = true;
					TorlevikApi.Api.WaitClear();
					if (!silent)
					{
						// The leading message text is chosen from three strings by the current API
						// language, then the exception and any inner exception messages are
						// appended with a separator.
						TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue, StringTable.Get(670331), StringTable.Get(670388), StringTable.Get(194859)) + StringTable.Get(453230) + ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : ""));
					}
				}
			}
			else if (readerName.ToUpper() == StringTable.Get(621752))
			{
				try
				{
					sdkReader = new EidSdk.ReadData();
					// A missing card is not an init failure: initFailed stays false and only
					// cardInserted is false.
					cardInserted = sdkReader.IsCardInserted();
					if (!cardInserted)
					{
						TorlevikApi.Api.WaitClear();
						if (!silent)
						{
							TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue, StringTable.Get(670331), StringTable.Get(670388), StringTable.Get(194859)) + StringTable.Get(670445));
						}
					}
                    else
                    {
						string regno = null;
						string exerr = "";
						try
						{
							// A test read of one data item; an empty or failed result is treated
							// as no readable card, and the exception text is kept for the message.
							regno = sdkReader.GetData(StringTable.Get(621525));
						}
						catch (TokenException ex)
						{
							exerr = ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : "");
						}
						catch (Exception ex)
						{
							exerr = ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : "");
                        }
						// Presence is judged by the test read succeeding, not only by
						// IsCardInserted, so a card that answers with nothing counts as absent.
						cardInserted = !string.IsNullOrEmpty(regno);
						if (string.IsNullOrEmpty(regno))
						{
							TorlevikApi.Api.WaitClear();
							if (!silent)
							{
								TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue, StringTable.Get(670331), StringTable.Get(670388), StringTable.Get(194859)) + exerr);
							}
						}
                    }
                }
				catch (Exception ex)
				{
					initFailed = true;
					TorlevikApi.Api.WaitClear();
					if (!silent)
					{
						TorlevikApi.Api.Stop(StringTable.Get(670464) + ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : ""));
					}
				}
			}
			else if (System.IO.File.Exists(dllpath + StringTable.Get(670507)) && 
				!readerName.ToUpper().StartsWith(StringTable.Get(629232)) && 
				!(System.Reflection.Assembly.GetEntryAssembly()?.FullName.StartsWith(StringTable.Get(670550)) ?? false))
			{
				// Temporary file that the helper process is told to write its results into.
				string tmpFile = TorlevikApi.Api.TmpFilename(StringTable.Get(464853));
				Process proc = new Process();
				proc.StartInfo = new ProcessStartInfo(dllpath + StringTable.Get(670507));
				// Double quotes are stripped from the reader name so it cannot break the quoted
				// argument; an empty reader name is replaced by a fixed table string.
				proc.StartInfo.Arguments = StringTable.Get(454335) + ((readerName == "") ? StringTable.Get(670585) : readerName.Replace("\"", "")) + StringTable.Get(488328) + tmpFile + StringTable.Get(454335);

				// True means the process could not be started, in which case the output file is
				// not looked for.
				bool startProc = false;
				try
				{
					bool startOk = proc.Start();
					// Blocks with no timeout until the helper exits, so the constructor waits for
					// however long the external read takes.
					proc.WaitForExit();
				}
				catch  (Exception ex)
				{
					if (!silent)
                    {
						TorlevikApi.Api.Stop(StringTable.Get(670596) + ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : ""));
                    }
					startProc = true;
                }
				proc.Dispose();

				if (!startProc)
				{
					if (System.IO.File.Exists(tmpFile))
					{
						// Only the first table of the loaded data set is used; if loading returns
						// null, externalData stays null and the empty schema below is built.
						DataSet xmlSet = TorlevikApi.Api.DataSetFromXmlFile(tmpFile);
						if (xmlSet != null)
						{
							externalData = xmlSet.Tables[0];
						}
						try
						{
							// Deletion errors are swallowed so a locked temp file does not fail
							// construction after the data was already loaded.
							System.IO.File.Delete(tmpFile);
						}
						catch
						{ 
						}
					}
				}
				
				// Guarantees Rows[0] exists for every getter even when the helper failed: twenty
				// columns whose names match the table keys the getters use, with three DateTime
				// columns and one byte array column for the picture.
				if (externalData == null)
				{
					externalData = new DataTable(StringTable.Get(670657));
					externalData.Columns.Add(StringTable.Get(237709), typeof(string));
					externalData.Columns.Add(StringTable.Get(670664), typeof(string));
					externalData.Columns.Add(StringTable.Get(670685), typeof(string));
					externalData.Columns.Add(StringTable.Get(670706), typeof(string));
					externalData.Columns.Add(StringTable.Get(670735), typeof(string));
					externalData.Columns.Add(StringTable.Get(670756), typeof(string));
					externalData.Columns.Add(StringTable.Get(670777), typeof(string));
					externalData.Columns.Add(StringTable.Get(670798), typeof(string));
					externalData.Columns.Add(StringTable.Get(670819), typeof(DateTime));
					externalData.Columns.Add(StringTable.Get(670838), typeof(string));
					externalData.Columns.Add(StringTable.Get(670861), typeof(string));
					externalData.Columns.Add(StringTable.Get(670874), typeof(DateTime));
					externalData.Columns.Add(StringTable.Get(670909), typeof(DateTime));
					externalData.Columns.Add(StringTable.Get(670940), typeof(string));
					externalData.Columns.Add(StringTable.Get(670953), typeof(string));
					externalData.Columns.Add(StringTable.Get(670976), typeof(string));
					externalData.Columns.Add(StringTable.Get(670995), typeof(string));
					externalData.Columns.Add(StringTable.Get(671010), typeof(string));
					externalData.Columns.Add(StringTable.Get(671035), typeof(string));
					externalData.Columns.Add(StringTable.Get(671050), typeof(byte[]));
					// The single row is passed through DataRowResetContent before being added, so
					// getters read whatever default values that call assigns instead of throwing
					// on a missing row.
					DataRow dr = externalData.NewRow();
					TorlevikApi.Api.DataRowResetContent(dr);
					externalData.Rows.Add(dr);
				}
			}
			else if (!readerName.ToUpper().StartsWith(StringTable.Get(629232)))
			{
				try
				{
					// Reached only when no helper executable is present (or it was excluded) and
					// the name lacks the terminal prefix.
					eidLib = new EidControl();
					int lpInitRes = 0;
					// A non-zero general status marks init as failed and the card as absent; the
					// status object is a COM reference and is released right after.
					EidStatus initRes = eidLib.Init(readerName, 0, 0, out lpInitRes);
					if (initRes.GetGeneral() != 0)
					{
						initFailed = true;
						cardInserted = false;
						if (!silent)
						{
							TorlevikApi.Api.Stop(StringTable.Get(671199) + initRes.GetGeneral().ToString() + StringTable.Get(454419));
						}
					}
					System.Runtime.InteropServices.Marshal.ReleaseComObject(initRes);
					initRes = null;
				}
				catch (Exception ex)
				{
					initFailed = true;
					cardInserted = false;
					if (!silent)
					{
						TorlevikApi.Api.Stop(StringTable.Get(671248) + ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : ""));
					}
				}
			}
            else
            {
				// Terminal branch: the three flags passed to RequestEid come from whether the
				// reader name contains each of three table strings.
				cardInserted = false;
				if (TorlevikController.Globals.DoctorsTicketEidReader != null)
                {
					// cardInserted follows the returned content; a null result leaves every getter
					// falling through to the COM branch, where eidLib is null.
					terminalContent = TorlevikController.Globals.DoctorsTicketEidReader.RequestEid(readerName.Contains(StringTable.Get(478881)), readerName.Contains(StringTable.Get(478887)), readerName.Contains(StringTable.Get(478893)));
					cardInserted = terminalContent != null;
					if (terminalContent == null)
					{
						if (!silent)
                        {
							TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue, StringTable.Get(670331), StringTable.Get(670388), StringTable.Get(194859)));
                        }
					}
				}
				else if (!silent)
                {
					// Without a configured terminal object no request is made and cardInserted
					// stays false.
					TorlevikApi.Api.Stop(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue, StringTable.Get(671065), StringTable.Get(671128), StringTable.Get(194784)));
                }
			}
		}
		/// <summary>
		/// Each handle is nulled after release, so a second Dispose call finds nothing left to
		/// free.
		/// </summary>
		public void Dispose()
		{
			if (nativeCard != null)
			{
				nativeCard.Dispose();
				nativeCard = null;
			}

			if (nativeReaders != null)
			{
				nativeReaders.Dispose();
				nativeReaders = null;
			}

			// Dropping the cached buffers means a reused instance would no longer return
			// previously read data.
			dataFileBytes = null;
			addressFileBytes = null;

			if (sdkReader != null)
			{
				sdkReader.Dispose();
				sdkReader = null;
			}
			if (idData != null) Marshal.ReleaseComObject(idData);
			idData = null;
			if (idCertificate != null) Marshal.ReleaseComObject(idCertificate);
			idCertificate = null;
			if (addressData != null) Marshal.ReleaseComObject(addressData);
			addressData = null;
			if (addressCertificate != null) Marshal.ReleaseComObject(addressCertificate);
			addressCertificate = null;
			if (pictureData != null) Marshal.ReleaseComObject(pictureData);
			pictureData = null;
			if (pictureCertificate != null) Marshal.ReleaseComObject(pictureCertificate);
			pictureCertificate = null;
			// Exit is called on the control before its COM reference is released, since the
			// control must still be alive to shut down.
			if (eidLib != null)
			{
				EidStatus exitRes = eidLib.Exit();
				int x4 = Marshal.ReleaseComObject(eidLib);
				eidLib = null;
			}
		}

		/// <summary>
		/// Returns at once when the COM control was never created, leaving idData null so callers
		/// fall back to empty values.
		/// </summary>
		private void LoadId()
		{
			if (eidLib == null)
			{
				return;
			}
			// The objects created here are replaced by whatever GetID hands back through its out
			// parameters.
			idData = new EidData();
			idCertificate = new EidCertificate();
			EidStatus res = eidLib.GetID(out idData, out idCertificate);
		}

		/// <summary>
		/// Address counterpart of LoadId, filling addressData and addressCertificate through the
		/// same control.
		/// </summary>
		private void LoadAddress()
		{
			addressData = new EidData();
			addressCertificate = new EidCertificate();
			EidStatus res = eidLib.GetAddress(out addressData, out addressCertificate);
		}

		/// <summary>
		/// Picture counterpart of LoadId; Picture reads the image bytes from pictureData
		/// afterwards.
		/// </summary>
		private void LoadPicture()
		{
			pictureData = new EidData();
			pictureCertificate = new EidCertificate();
			EidStatus res = eidLib.GetPicture(out pictureData, out pictureCertificate);
		}

		/// <summary>
		/// Expects eight characters laid out as four year digits, two month digits and two day
		/// digits; any other length or an invalid date yields the year-1900 fallback.
		/// </summary>
		private DateTime ParseCompactDate(object value)
		{
			string text = value.ToString();
			if (text.Length == 8)
			{
				try
				{
					return new DateTime(int.Parse(text.Substring(0, 4)), int.Parse(text.Substring(4, 2)), int.Parse(text.Substring(6, 2)));
				}
				catch
				{
					return new DateTime(1900, 1, 1);
				}
			}
			return new DateTime(1900, 1, 1);
		}

		/// <summary>
		/// Expects ten characters with day in the first two, month at positions 3 and 4, and year
		/// in the last four, so the separators at positions 2 and 5 are skipped; non-digits make
		/// int.Parse throw and give the fallback.
		/// </summary>
		private DateTime ParseCardDate(string text)
		{
			if (text.Length == 10)
			{
				try
				{
					return new DateTime(int.Parse(TorlevikApi.Api.Right(text, 4)), int.Parse(text.Substring(3, 2)), int.Parse(TorlevikApi.Api.Left(text, 2)));
				}
				catch
				{
					return new DateTime(1900, 1, 1);
				}
			}
			return new DateTime(1900, 1, 1);
		}

		/// <summary>
		/// Derives a birth date from the first six digits of a national number, read as two-digit
		/// year, month and day.
		/// </summary>
		private DateTime BirthDateFromNationalNumber(string text)
		{
			if (text.Length >= 8)
			{
				int num = TorlevikApi.Api.ValSafeInt(TorlevikApi.Api.Left(text, 2));
				// Century pivot: with the current year's last two digits at 30, a prefix of 12
				// becomes 2012 and 45 becomes 1945; a prefix equal to those two digits goes to the
				// 1900s.
				if (num < DateTime.Now.Year - 2000)
				{
					num += 2000;
				}
				else
				{
					num += 1900;
				}
				int month = TorlevikApi.Api.ValSafeInt(text.Substring(2, 2));
				int day = TorlevikApi.Api.ValSafeInt(text.Substring(4, 2));
				try
				{
					return new DateTime(num, month, day);
				}
				catch
				{
				}
			}
			return new DateTime(1900, 1, 1);
		}

		/// <summary>
		/// Same day, month, year layout as ParseCardDate, but ValSafeInt is used for the parts, so
		/// only an invalid date in the constructor triggers the fallback.
		/// </summary>
		private DateTime ParseDayMonthYear(string text)
		{
			if (text.Length == 10)
			{
				int day = TorlevikApi.Api.ValSafeInt(TorlevikApi.Api.Left(text, 2));
				int month = TorlevikApi.Api.ValSafeInt(text.Substring(3, 2));
				int year = TorlevikApi.Api.ValSafeInt(text.Substring(6, 4));
				try
				{
					return new DateTime(year, month, day);
				}
				catch
				{
				}
			}
			return new DateTime(1900, 1, 1);
		}

		/// <summary>
		/// Reflects the outcome of Initialize only; it is not refreshed if the card is removed
		/// later.
		/// </summary>
		public bool IsCardInserted
		{
			get
			{
				return cardInserted;
			}
		}

		/// <summary>
		/// Native path: the data file is decoded as UTF-8, its first 32 characters are skipped, and
		/// field 5 of the remainder is returned.
		/// </summary>
		public string Name
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						// Read only for its side effect of filling dataFileBytes; a second null
						// check follows because the read can leave it null.
						byte[] x= DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					// Substring(32) throws if the decoded text is shorter than 32 characters.
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 5);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetSurname();
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(237709)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.Name;
				}
				else
				{
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(237709)).ToString());
				}
			}
		}

		/// <summary>
		/// Native path takes 12 bytes starting at offset 2 of the raw data file and decodes them as
		/// ASCII.
		/// </summary>
		public string CardNumber
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					// SubArray throws if the buffer holds fewer than 14 bytes.
					return System.Text.Encoding.ASCII.GetString(SubArray(dataFileBytes, 2, 12));
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671297));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670664)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.CardNumber;
				}
				else
				{
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(670664)).ToString());
				}
			}
		}

		/// <summary>
		/// Native path takes 16 bytes starting at offset 16, the bytes before the text fields that
		/// the other getters skip.
		/// </summary>
		public string ChipNumber
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return System.Text.Encoding.ASCII.GetString(SubArray(dataFileBytes, 16, 16));
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671320));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670685)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.ChipNumber;
				}
				else
				{
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return idData.GetValue(StringTable.Get(670685)).ToString();
				}
			}
		}

		/// <summary>
		/// Native path returns field 4; BirthDate in the native branch depends on this value.
		/// </summary>
		public string NationalNumber
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 4);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(621540));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670706)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.NationalNumber;
				}
				else
				{
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return idData.GetValue(StringTable.Get(670706)).ToString();
				}
			}
		}

		/// <summary>
		/// In the native and SDK paths the given-names value is split on spaces with empty parts
		/// dropped, and the first word is returned; an all-blank value gives an empty string.
		/// </summary>
		public string FirstName1
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					// Field 6 holds the given names; FirstName2 reads the same field and takes the
					// second word.
					string[] strArray = ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 6).Split(new char[1]
					{
						' '
					}, StringSplitOptions.RemoveEmptyEntries);
					if (strArray.Length > 0)
					{
						return strArray[0];
					}
					return "";
				}
				else if (sdkReader != null)
				{
					string[] strArray2 = sdkReader.GetData(StringTable.Get(671343)).Split(new char[1]
					{
						' '
					}, StringSplitOptions.RemoveEmptyEntries);
					if (strArray2.Length > 0)
					{
						return strArray2[0];
					}
					return "";
				}
				else if (externalData != null)
								{
					return externalData.Rows[0][StringTable.Get(670735)].ToString();
				}
				else if (terminalContent != null)
				{
					return terminalContent.FirstName1;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(670735)).ToString());
				}
			}
		}

		/// <summary>
		/// Same split as FirstName1 but returns the second word, so a single given name yields an
		/// empty string here.
		/// </summary>
		public string FirstName2
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					string[] strArray = ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 6).Split(new char[1]
					{
						' '
					}, StringSplitOptions.RemoveEmptyEntries);
					if (strArray.Length > 1)
					{
						return strArray[1];
					}
					return "";
				}
				else if (sdkReader != null)
				{
					string[] strArray2 = sdkReader.GetData(StringTable.Get(671343)).Split(new char[1]
					{
						' '
					}, StringSplitOptions.RemoveEmptyEntries);
					if (strArray2.Length > 1)
					{
						return strArray2[1];
					}
					return "";
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670756)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.FirstName2;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(670756)).ToString());
				}
			}
		}

		/// <summary>
		/// Native path returns field 7 whole, without splitting.
		/// </summary>
		public string FirstName3
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 7);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671364));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670777)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.FirstName3;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(670777)).ToString());
				}
			}
		}

		/// <summary>
		/// Native path returns field 9; SDK, table, terminal and COM paths read their own named
		/// items.
		/// </summary>
		public string BirthPlace
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 9);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671429));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670798)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.BirthPlace;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(idData.GetValue(StringTable.Get(670798)).ToString());
				}
			}
		}

		/// <summary>
		/// Each path returns the year-1900 fallback rather than throwing when its data is missing,
		/// except the table path, which converts whatever the row holds.
		/// </summary>
		public DateTime BirthDate
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return new DateTime(1900, 1, 1);
					}
					// No date field is read from the card here; the date is derived from the
					// national number via the century pivot.
					return BirthDateFromNationalNumber(NationalNumber);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetDateOfBirth();
				}
				else if (externalData != null)
				{
					return Convert.ToDateTime(externalData.Rows[0][StringTable.Get(670819)]);
				}
				else if (terminalContent != null)
                {
					return terminalContent.BirthDate;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return new DateTime(1900, 1, 1);
					}
					return ParseCompactDate(idData.GetValue(StringTable.Get(670819)));
				}
			}
		}

		/// <summary>
		/// Native path returns field 8.
		/// </summary>
		public string Nationality
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 8);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671464));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670838)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.Nationality;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return idData.GetValue(StringTable.Get(670838)).ToString();
				}
			}
		}

		/// <summary>
		/// Native path returns field 11.
		/// </summary>
		public string Gender
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(dataFileBytes).Substring(32), 11);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671487));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670861)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.Gender;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return "";
					}
					return idData.GetValue(StringTable.Get(670861)).ToString();
				}
			}
		}

		/// <summary>
		/// Native path takes 10 bytes at offset 34 and decodes them as UTF-8 before parsing as day,
		/// month, year.
		/// </summary>
		public DateTime BeginValidityDate
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return new DateTime(1900, 1, 1);
					}
					// ParseCardDate needs exactly ten characters, so any other decoded length
					// yields the fallback.
					return ParseCardDate(System.Text.Encoding.UTF8.GetString(SubArray(dataFileBytes, 34, 10)));
				}
				else if (sdkReader != null)
				{
					return ParseDayMonthYear(sdkReader.GetData(StringTable.Get(671500)));
				}
				else if (externalData != null)
				{
					return Convert.ToDateTime(externalData.Rows[0][StringTable.Get(670874)]);
				}
				else if (terminalContent != null)
				{
					return terminalContent.BeginValidityDate;
				}
                else
                {
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return new DateTime(1900, 1, 1);
					}
					return ParseCompactDate(idData.GetValue(StringTable.Get(670874)));
				}
			}
		}

		/// <summary>
		/// Native path takes 10 bytes at offset 46 and decodes them as ASCII; SDK text is parsed
		/// with the lenient ParseDayMonthYear.
		/// </summary>
		public DateTime EndValidityDate
		{
			get
			{
				if (nativeCard != null)
				{
					if (dataFileBytes == null)
					{
						byte[] x = DataFile;
					}
					if (dataFileBytes == null)
					{
						return new DateTime(1900, 1, 1);
					}
					return ParseCardDate(System.Text.Encoding.ASCII.GetString(SubArray(dataFileBytes, 46, 10)));
				}
				else if (sdkReader != null)
				{
					return ParseDayMonthYear(sdkReader.GetData(StringTable.Get(671539)));
				}
				else if (externalData != null)
				{
					return Convert.ToDateTime(externalData.Rows[0][StringTable.Get(670909)]);
				}
				else if (terminalContent != null)
                {
					return terminalContent.EndValidityDate;
				}
				else
				{
					if (idData == null)
					{
						LoadId();
					}
					if (idData == null)
					{
						return new DateTime(1900, 1, 1);
					}
					return ParseCompactDate(idData.GetValue(StringTable.Get(670909)));
				}
			}
		}

		/// <summary>
		/// Native path uses the address file, whose text starts at offset zero, and returns field
		/// 1.
		/// </summary>
		public string Street
		{
			get
			{
				if (nativeCard != null)
				{
					if (addressFileBytes == null)
					{
						// Read for its side effect of filling addressFileBytes, as DataFile does
						// for the identity fields.
						byte[] a = this.AddressFile;
					}
					if (addressFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(addressFileBytes), 1);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671574));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670940)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.Street;
				}
                else
                {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(addressData.GetValue(StringTable.Get(670940)).ToString());
				}
			}
		}

		/// <summary>
		/// SDK and native sources give no separate value here, so an empty string is returned
		/// before any other source is checked.
		/// </summary>
		public string HouseNumber
		{
			get
			{
				if (sdkReader != null || nativeCard != null)
				{
					return "";
				}
				if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670953)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.HouseNumber;
				}
                else
                {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return addressData.GetValue(StringTable.Get(670953)).ToString();
				}
			}
		}

		/// <summary>
		/// Empty for SDK and native sources, like HouseNumber and Country.
		/// </summary>
		public string BoxNumber
		{
			get
			{
				if (sdkReader != null || nativeCard != null)
				{
					return "";
				}
				if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670976)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.BoxNumber;
				}
                else
                {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return addressData.GetValue(StringTable.Get(670976)).ToString();
				}
			}
		}

		/// <summary>
		/// Native path returns field 2 of the address text.
		/// </summary>
		public string ZIPCode
		{
			get
			{
				if (nativeCard != null)
				{
					if (addressFileBytes == null)
					{
						byte[] a = this.AddressFile;
					}
					if (addressFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(addressFileBytes), 2);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671625));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(670995)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.ZipCode;
				}
                else
                {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return addressData.GetValue(StringTable.Get(670995)).ToString();
				}
			}
		}

		/// <summary>
		/// Native path returns field 3 of the address text.
		/// </summary>
		public string Municipality
		{
			get
			{
				if (nativeCard != null)
				{
					if (addressFileBytes == null)
					{
						byte[] a = this.AddressFile;
					}
					if (addressFileBytes == null)
					{
						return "";
					}
					return ExtractField(System.Text.Encoding.UTF8.GetString(addressFileBytes), 3);
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetData(StringTable.Get(671648));
				}
				else if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(671010)].ToString();
				}
				else if (terminalContent != null)
				{
					return terminalContent.Municipality;
				}
                else
                {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(addressData.GetValue(StringTable.Get(671010)).ToString());
				}
			}
		}

		/// <summary>
		/// Empty for SDK and native sources; other sources supply a named value, decoded from UTF-8
		/// in the COM path.
		/// </summary>
		public string Country
		{
			get
			{
				if (sdkReader != null || nativeCard != null)
				{
					return "";
				}
				if (externalData != null)
				{
					return externalData.Rows[0][StringTable.Get(671035)].ToString();
				}
				else if (terminalContent != null)
                {
					return terminalContent.Country;
				}
				else {
					if (addressData == null)
					{
						LoadAddress();
					}
					if (addressData == null)
					{
						return "";
					}
					return TorlevikApi.Api.DecodeFromUtf8(addressData.GetValue(StringTable.Get(671035)).ToString());
				}
			}
		}

		/// <summary>
		/// The native path reads the picture file from the card on every access rather than caching
		/// it.
		/// </summary>
		public byte[] Picture
		{
			get
			{
				if (nativeCard != null)
				{
					return nativeCard.ReadRaw(new byte[]{0x00, 0xa4, 0x08, 0x0c, 0x06, 0x3f, 0x00, 0xdf, 0x01, 0x40, 0x35});
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetFile(StringTable.Get(671689));
				}
				else if (externalData != null)
				{
					// A DBNull cell means no picture was supplied; null is returned instead of a
					// failed cast.
					if (externalData.Rows[0][StringTable.Get(671050)] == DBNull.Value)
					{
						return null;
					}
				}
                // Reached only when the cell holds a value, so the cast to a byte array runs on a
                // non-null entry.
                if (externalData != null) {
					return (byte[])externalData.Rows[0][StringTable.Get(671050)];
				}
				else if (terminalContent != null)
				{
					return terminalContent.Picture;
				}
                else {
					if (pictureData == null)
					{
						LoadPicture();
					}
					if (pictureData == null)
					{
						return null;
					}
					if (pictureData.GetValue(StringTable.Get(671050)) == DBNull.Value)
					{
						return null;
					}
					return (byte[])pictureData.GetValue(StringTable.Get(671050));
				}
			}
		}

		/// <summary>
		/// The native path re-reads the card on every call and overwrites the cache; the getters
		/// call it only when the cache is empty.
		/// </summary>
		public byte[] DataFile
		{
			get
			{
				if (nativeCard != null)
				{
					// Fixed command bytes sent to the card to select and read the data file; the
					// result is both cached and returned.
					dataFileBytes = nativeCard.ReadRaw(new byte[]{0x00, 0xa4, 0x08, 0x0c, 0x06, 0x3f, 0x00, 0xdf, 0x01, 0x40, 0x31});
					return dataFileBytes;
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetFile(StringTable.Get(671710));
				}
				return null;
			}
		}

		/// <summary>
		/// Same pattern as DataFile but for the address file, cached in addressFileBytes.
		/// </summary>
		public byte[] AddressFile
		{
			get
			{
				if (nativeCard != null)
				{
					addressFileBytes = nativeCard.ReadRaw(new byte[]{0x00, 0xa4, 0x08, 0x0c, 0x06, 0x3f, 0x00, 0xdf, 0x01, 0x40, 0x33});
					return addressFileBytes;
				}
				else if (sdkReader != null)
				{
					return sdkReader.GetFile(StringTable.Get(671729));
				}
				return null;
			}
		}

		/// <summary>
		/// A null picture becomes an empty stream; Image.FromStream then throws ArgumentException,
		/// and the catch reports it through Stop instead of throwing to the caller.
		/// </summary>
		public void SavePicture(string fileName, ImageFormat format)
		{
			using (MemoryStream stream = new MemoryStream(Picture ?? new byte[0]))
			{
				try
				{
					using (Image image = Image.FromStream(stream))
					{
						image.Save(fileName, format);
					}
				}
				catch (Exception ex)
				{
					TorlevikApi.Api.Stop(StringTable.Get(671754) + ex.Message + ((ex.InnerException != null) ? (StringTable.Get(453230) + ex.InnerException.Message) : ""));
				}
			}
		}

		/// <summary>
		/// Builds one text block of every field with fixed separator strings; each property access
		/// may trigger the lazy card or COM reads.
		/// </summary>
		[System.Obsolete("Do not use if Torlevik v8.0 or above")]
		public string ReadEidLegacy()
		{
			// Skips all reads when setup failed, so no property is touched on an unusable back
			// end.
			if (initFailed)
			{
				return "";
			}
			// All three dates are formatted with the same format string; the picture is not
			// included.
			return StringTable.Get(671791) + Name + StringTable.Get(671804) + CardNumber + StringTable.Get(671847) + ChipNumber + StringTable.Get(671902) + NationalNumber + StringTable.Get(671965) + FirstName1 + StringTable.Get(672028) + FirstName2 + StringTable.Get(672083) + FirstName3 + StringTable.Get(672138) + BirthPlace + StringTable.Get(672193) + BirthDate.ToString(StringTable.Get(672246)) + StringTable.Get(672263) + Nationality + StringTable.Get(672318) + BeginValidityDate.ToString(StringTable.Get(672246)) + StringTable.Get(672389) + EndValidityDate.ToString(StringTable.Get(672246)) + StringTable.Get(672468) + Street + StringTable.Get(672525) + HouseNumber + StringTable.Get(672574) + BoxNumber + StringTable.Get(672629) + ZIPCode + StringTable.Get(672676) + Municipality + StringTable.Get(672729) + Country + StringTable.Get(672782);
		}

		/// <summary>
		/// Copies length bytes starting at offset; Array.Copy throws ArgumentException when the
		/// source is too short.
		/// </summary>
		private byte[] SubArray(byte[] source, int offset, int length)
		{
			byte[] array = new byte[length];
			System.Array.Copy(source, offset, array, 0, length);
			return array;
		}

		/// <summary>
		/// Replaces each pair of consecutive separator characters with a delimiter string, keeps
		/// single separators, then returns the index-th piece extracted between that delimiter,
		/// trimmed at the end.
		/// </summary>
		private string ExtractField(string text, int index)
		{
			System.Text.StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			// The bound stops two characters early: for a text of length 10, positions 0 through 7
			// are examined and the last two characters never reach the builder.
			while (num < text.Length - 2)
			{
				// Both characters must be separators; the pair is replaced by one delimiter and
				// skipped together.
				if (IsSeparator(text[num]) && IsSeparator(text[num + 1]))
				{
					stringBuilder.Append(StringTable.Get(479983));
					num += 2;
				}
				else
				{
					stringBuilder.Append(text[num]);
					num++;
				}
			}
			// The same delimiter string is given as both start and end marker, with the caller's
			// field index selecting the piece.
			return TorlevikApi.Api.StrExtract(stringBuilder.ToString(), StringTable.Get(479983), StringTable.Get(479983), index).TrimEnd();
		}

		/// <summary>
		/// Any control character below a space, or an asterisk, counts as a separator.
		/// </summary>
		private bool IsSeparator(char value)
		{
			return value < ' ' || value == '*';
		}
	}
}
