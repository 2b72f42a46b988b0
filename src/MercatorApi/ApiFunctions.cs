/*
 * The functions every library calls through MercatorApi.Api: the host's state (language, service
 * modes, dialog owner), messages to the user, texts per language, the FoxPro-style string, path
 * and date helpers, hashes and the character cipher of the derived SQL password, files and JSON.
 * The data functions are in ApiSql.cs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
#if NETFRAMEWORK
using System.Windows.Forms;
#endif
using Newtonsoft.Json;

namespace MercatorApi
{
    public static partial class Api
    {
        #region state set by the host

        public static ApiLangues ApiLangue { get; set; } = ApiLangues.F;

        /// <summary>
        /// True when no user sits in front of the program (web, service): messages are then kept
        /// in LastError instead of being shown.
        /// </summary>
        public static bool IsWeb { get; set; } = false;
        public static bool IsMcdServerService { get; set; } = false;
        public static bool IsRestApiWebService { get; set; } = false;
        public static bool IsMercatorShieldService { get; set; } = false;
        public static bool IsCalvoRiaServerOutsideOfInstance { get; set; } = false;

        /// <summary>
        /// Local folder searched for dynamic SQL server plug-ins named without a path.
        /// </summary>
        public static string PathOnC { get; set; } = "";

#if NETFRAMEWORK
        /// <summary>
        /// Owner window of the dialogs.
        /// </summary>
        public static IWin32Window iw { get; set; }
#endif

        internal static string lastErrorCertifConnSql = null;

        private static string lastError = "";

        public static string LastError { get => lastError; set => lastError = value ?? ""; }

        public static string GetLastError() => lastError;

        public static void SetLastError(string error) => LastError = error;

        #endregion

        #region messages

#if NETFRAMEWORK
        public static void Stop(string message) => Stop(message, iw);

        public static void Stop(string message, IWin32Window owner)
        {
            if (IsWeb)
            {
                SetLastError(message);
                return;
            }
            MessageBox.Show(owner, message, "Mercator", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Yes/No question; true for Yes.
        /// </summary>
        public static bool Answer(string message)
        {
            if (IsWeb)
                return false;
            return MessageBox.Show(iw, message, "Mercator", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// 1 for Yes, 2 for No, 3 for Cancel.
        /// </summary>
        public static int AnswerYesNoCancel(string message)
        {
            if (IsWeb)
                return 3;
            switch (MessageBox.Show(iw, message, "Mercator", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes: return 1;
                case DialogResult.No: return 2;
                default: return 3;
            }
        }

        /// <summary>
        /// Asks for a text, defaultValue filled in; null when cancelled.
        /// </summary>
        public static string AskString(string message, string defaultValue)
        {
            using (Form form = new Form { Text = "Mercator", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(384, 110) })
            {
                Label label = new Label { Text = message, Location = new Point(12, 9), Size = new Size(360, 34) };
                TextBox textBox = new TextBox { Text = defaultValue ?? "", Location = new Point(12, 46), Size = new Size(360, 20) };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 76) };
                Button cancel = new Button { Text = Iif_langue(ApiLangue, IifLangueEnum.Cancel), DialogResult = DialogResult.Cancel, Location = new Point(297, 76) };
                form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(iw) == DialogResult.OK ? textBox.Text : null;
            }
        }

        private static WaitForm waitForm = null;

        /// <summary>
        /// Shows the "please wait" notice with message, until WaitClear.
        /// </summary>
        public static void WaitWindow(string message)
        {
            if (IsWeb)
                return;
            if (waitForm == null || waitForm.IsDisposed)
                waitForm = new WaitForm();
            waitForm.SetText(message);
            waitForm.Show();
            waitForm.Refresh();
        }

        public static void WaitClear()
        {
            if (waitForm != null && !waitForm.IsDisposed)
                waitForm.Hide();
        }
#endif

        #endregion

        #region languages

        /// <summary>
        /// Standard texts by IifLangueEnum number, in the order D, E, N, F.
        /// </summary>
        private static readonly Dictionary<int, string[]> standardTexts = new Dictionary<int, string[]>
        {
            { 1, new[] { "Abbrechen", "Cancel", "Annuleren", "Abandon" } },
            { 2, new[] { "Ja", "Yes", "Ja", "Oui" } },
            { 3, new[] { "Nein", "No", "Nee", "Non" } },
            { 4, new[] { "Daten werden gesucht...", "Seeking data...", "Gegevens worden gezocht...", "Recherche des données..." } },
            { 5, new[] { "Datei vorübergehend nicht verfügbar", "File temporarily unavailable", "Bestand tijdelijk niet beschikbaar", "Fichier temporairement indisponible" } },
            { 6, new[] { "Datenaktualisierung", "Data update", "Bijwerken van de gegevens", "Mise à jour des données" } },
            { 7, new[] { "Kein Datensatz gefunden", "No record found", "Geen record gevonden", "Aucun enregistrement trouvé" } },
            { 8, new[] { "Änderungen verwerfen?", "Discard changes?", "Wijzigingen negeren?", "Abandonner les modifications ?" } },
            { 9, new[] { "Änderungen speichern?", "Save changes?", "Wijzigingen opslaan?", "Enregistrer les modifications ?" } },
            { 10, new[] { "Datensatz nicht gefunden", "Record not found", "Record niet gevonden", "Enregistrement non trouvé" } },
            { 11, new[] { "Funktion vorübergehend nicht verfügbar", "Function temporarily unavailable", "Functie tijdelijk niet beschikbaar", "Fonction temporairement indisponible" } },
            { 12, new[] { "Diese Zeile wirklich löschen?", "Really remove this line?", "Deze lijn echt verwijderen?", "Supprimer réellement cette ligne ?" } },
            { 13, new[] { "Diese Zeile kann nicht gelöscht werden", "Impossible to remove this line", "Deze lijn kan niet verwijderd worden", "Impossible de supprimer cette ligne" } },
            { 14, new[] { "Aktualisierung beendet", "Update achieved", "Bijwerking voltooid", "Mise à jour terminée" } },
            { 24, new[] { "Datenbank wird geöffnet...", "Opening database...", "Database wordt geopend...", "Ouverture de la base de données..." } },
            { 25, new[] { "Export beendet", "Export achieved", "Export voltooid", "Exportation terminée" } },
            { 29, new[] { "Wiederholen", "Retry", "Opnieuw", "Réessayer" } },
            { 32, new[] { "Dokument vorübergehend nicht verfügbar", "Document temporarily unavailable", "Document tijdelijk niet beschikbaar", "Document temporairement indisponible" } },
            { 33, new[] { "Datei nicht gefunden", "File not found", "Bestand niet gevonden", "Fichier non trouvé" } },
            { 44, new[] { "Soll", "Debit", "Debet", "Débit" } },
            { 45, new[] { "Haben", "Credit", "Credit", "Crédit" } },
            { 49, new[] { "Journal", "Journal", "Dagboek", "Journal" } },
            { 50, new[] { "Gespeichert", "Saving performed", "Opgeslagen", "Enregistrement effectué" } },
            { 53, new[] { "Kopieren", "Copy", "Kopiëren", "Copier" } },
            { 54, new[] { "Einfügen", "Paste", "Plakken", "Coller" } },
            { 55, new[] { "Löschen", "Clear", "Wissen", "Effacer" } },
            { 100, new[] { "Eröffnung", "Opening", "Opening", "Ouverture" } },
            { 101, new[] { "Januar", "January", "Januari", "Janvier" } },
            { 102, new[] { "Februar", "February", "Februari", "Février" } },
            { 103, new[] { "März", "March", "Maart", "Mars" } },
            { 104, new[] { "April", "April", "April", "Avril" } },
            { 105, new[] { "Mai", "May", "Mei", "Mai" } },
            { 106, new[] { "Juni", "June", "Juni", "Juin" } },
            { 107, new[] { "Juli", "July", "Juli", "Juillet" } },
            { 108, new[] { "August", "August", "Augustus", "Août" } },
            { 109, new[] { "September", "September", "September", "Septembre" } },
            { 110, new[] { "Oktober", "October", "Oktober", "Octobre" } },
            { 111, new[] { "November", "November", "November", "Novembre" } },
            { 112, new[] { "Dezember", "December", "December", "Décembre" } },
            { 113, new[] { "Abschluss", "Closing", "Afsluiting", "Clôture" } },
            { 114, new[] { "Fehlende Felder", "Missing fields", "Ontbrekende velden", "Champs manquants" } },
            { 115, new[] { "Option 0 nicht gefunden", "Option zero not found", "Optie 0 niet gevonden", "Option 0 non trouvée" } },
            { 116, new[] { "Unzureichende Rechte", "Insufficient rights", "Onvoldoende rechten", "Droits insuffisants" } },
            { 117, new[] { "Die KI denkt nach...", "AI is thinking...", "AI denkt na...", "L'IA réfléchit..." } },
            { 118, new[] { "Option nicht gefunden", "Option not found", "Optie niet gevonden", "Option non trouvée" } },
        };

        /// <summary>
        /// The standard text number n (an IifLangueEnum value) in language l; "" for an unknown n.
        /// </summary>
        public static string Iif_langue(ApiLangues l, int n)
        {
            if (!standardTexts.TryGetValue(n, out string[] texts))
                return "";
            return Iif_langue(l, texts[0], texts[1], texts[2], texts[3]);
        }

        public static string Iif_langue(ApiLangues l, IifLangueEnum text) => Iif_langue(l, (int)text);

        /// <summary>
        /// text_f in French, text_other in every other language.
        /// </summary>
        public static string Iif_langue(ApiLangues l, string text_f, string text_other) => Iif_langue(l, text_other, text_other, text_other, text_f);

        /// <summary>
        /// German takes the English text.
        /// </summary>
        public static string Iif_langue(ApiLangues l, string text_e, string text_n, string text_f) => Iif_langue(l, text_e, text_e, text_n, text_f);

        /// <summary>
        /// Picks the text of language l after the host's ChangeIifLangue has seen all four.
        /// </summary>
        public static string Iif_langue(ApiLangues l, string text_d, string text_e, string text_n, string text_f)
        {
#if NETFRAMEWORK
            MercatorController.Globals.MercatorUi?.ChangeIifLangue(ref text_d, ref text_e, ref text_n, ref text_f);
#endif
            switch (l)
            {
                case ApiLangues.D: return text_d;
                case ApiLangues.E: return text_e;
                case ApiLangues.N: return text_n;
                default: return text_f;
            }
        }

        #endregion

        #region strings

        public static string Chr(int code) => ChrInternal(code);

        internal static string ChrInternal(int code) => ((char)code).ToString();

        /// <summary>
        /// Code of the first character; 0 for an empty string.
        /// </summary>
        public static int Asc(string s) => string.IsNullOrEmpty(s) ? 0 : s[0];

        public static string Replicate(string s, int times)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < times; i++)
                sb.Append(s);
            return sb.ToString();
        }

        internal static string LeftInternal(string s, int length) => length <= 0 ? "" : length >= s.Length ? s : s.Substring(0, length);

        internal static string RightInternal(string s, int length) => length <= 0 ? "" : length >= s.Length ? s : s.Substring(s.Length - length);

        public static string Left(string s, int length) => LeftInternal(s, length);

        public static string Right(string s, int length) => RightInternal(s, length);

        /// <summary>
        /// The text between the occurrence-th begin delimiter and the end delimiter that follows
        /// it; "" when either is missing. An empty delimiter stands for the start or the end of s.
        /// </summary>
        public static string StrExtract(string s, string begin, string end, int occurrence = 1)
        {
            if (s == null)
                return "";
            int start = 0;
            if (!string.IsNullOrEmpty(begin))
            {
                int found = -begin.Length;
                for (int i = 0; i < occurrence; i++)
                {
                    found = s.IndexOf(begin, found + begin.Length, StringComparison.Ordinal);
                    if (found < 0)
                        return "";
                }
                start = found + begin.Length;
            }
            if (string.IsNullOrEmpty(end))
                return s.Substring(start);
            int stop = s.IndexOf(end, start, StringComparison.Ordinal);
            return stop < 0 ? "" : s.Substring(start, stop - start);
        }

        /// <summary>
        /// The text of an HTML fragment: line breaks for br and paragraph ends, tags dropped,
        /// entities decoded.
        /// </summary>
        public static string RemoveHtmlTags(string html)
        {
            string text = System.Text.RegularExpressions.Regex.Replace(html ?? "", @"<\s*br\s*/?\s*>|<\s*/\s*p\s*>", "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
            return System.Net.WebUtility.HtmlDecode(text);
        }

        public static string GetGuid() => Guid.NewGuid().ToString();

        /// <summary>
        /// The MIME type of a file extension (without its point); application/octet-stream when
        /// unknown.
        /// </summary>
#if NETFRAMEWORK
        public static string MimeTypeFromExt(string ext) => System.Web.MimeMapping.GetMimeMapping("file." + ext);
#endif

        /// <summary>
        /// Doubles single quotes so that s fits in a T-SQL string literal.
        /// </summary>
        public static string UnquoteSql(string s) => (s ?? "").Replace("'", "''");

        /// <summary>
        /// The integer in s, the integer part of a decimal number in s, or 0.
        /// </summary>
        public static int ValSafeInt(string s)
        {
            s = (s ?? "").Trim();
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                return i;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d > int.MinValue && d < int.MaxValue)
                return (int)d;
            return 0;
        }

        /// <summary>
        /// The number in the text, read with the point or the current culture's separator as
        /// decimal separator; 0 when there is none.
        /// </summary>
        public static decimal ValSafeDecimal(string s)
        {
            s = (s ?? "").Trim().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) ? d : 0;
        }

        public static bool IsNumeric(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        /// <summary>
        /// The value as text with a point as decimal separator, shaped by a .NET number or date
        /// format when one is given.
        /// </summary>
        public static string Transform(object value, string format = null)
        {
            if (format != null && value is IFormattable formattable)
                return formattable.ToString(format, CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The number with that many decimals, in the current culture, as an entry shows it.
        /// </summary>
        public static string Transform(decimal value, int decimals) => value.ToString("F" + decimals, CultureInfo.CurrentCulture);

        /// <summary>
        /// A new unique identifier of 10 characters, starting with an underscore.
        /// </summary>
        public static string Ident()
        {
            long n = Interlocked.Increment(ref identCounter);
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            char[] chars = new char[9];
            for (int i = 8; i >= 0; i--)
            {
                chars[i] = digits[(int)(n % 36)];
                n /= 36;
            }
            return "_" + new string(chars);
        }

        private static long identCounter = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

        /// <summary>
        /// Text whose UTF-8 bytes were taken one per character: the characters as bytes, read as
        /// UTF-8.
        /// </summary>
        public static string DecodeFromUtf8(string s) => Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(s));

        /// <summary>
        /// The bytes in upper-case hexadecimal.
        /// </summary>
        public static string BytesToString(byte[] bytes) => bytes == null ? "" : BitConverter.ToString(bytes).Replace("-", "");

        #endregion

        #region paths and files

        /// <summary>
        /// path with a closing directory separator: a backslash when path is written with
        /// backslashes only, else the system's separator; "" stays "".
        /// </summary>
        public static string AddBS(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
                return path ?? "";
            return path + (path.Contains("\\") && !path.Contains("/") ? '\\' : Path.DirectorySeparatorChar);
        }

        private static int lastSeparator(string path) => Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));

        /// <summary>
        /// The folder part of path, without its closing separator.
        /// </summary>
        public static string JustPath(string path)
        {
            int i = lastSeparator(path ?? "");
            return i < 0 ? "" : path.Substring(0, i);
        }

        public static string JustFName(this string path) => (path ?? "").Substring(lastSeparator(path ?? "") + 1);

        /// <summary>
        /// The extension of the file name, without its point.
        /// </summary>
        public static string JustExt(this string path, bool caseIgnore = false)
        {
            string name = JustFName(path);
            int i = name.LastIndexOf('.');
            string ext = i < 0 ? "" : name.Substring(i + 1);
            return caseIgnore ? ext.ToLowerInvariant() : ext;
        }

        /// <summary>
        /// A path rooted at a single backslash (not a network path) names a file of the OneDrive
        /// folder of OneDrive365.
        /// </summary>
        public static bool IsPathForOneDriveFileView(string path) => path != null && path.StartsWith("\\") && !path.StartsWith("\\\\");

        /// <summary>
        /// Does name fit mask, where * stands for any run of characters and ? for one, whatever
        /// the case? Several masks may be separated by ; or ,.
        /// </summary>
        public static bool MatchWildCards(string name, string mask)
        {
            foreach (string one in mask.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(one.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (System.Text.RegularExpressions.Regex.IsMatch(name ?? "", pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Paths starting with "sql:" name a file kept in the FILES table (filepath, filename,
        /// filecontent) of the database instead of the file system.
        /// </summary>
        public static bool IsPathForSqlFileView(string path) => path != null && path.StartsWith(SqlFileViewPrefix, StringComparison.OrdinalIgnoreCase);

        public const string SqlFileViewPrefix = "sql:";

        public static string FileToStr(string path, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.Default;
#if NETFRAMEWORK
            if (IsPathForSqlFileView(path))
            {
                byte[] bytes = SqlFileToBytes(path);
                return bytes == null ? "" : encoding.GetString(bytes);
            }
#endif
            return File.ReadAllText(path, encoding);
        }

        /// <summary>
        /// Writes text to file, replacing it, or appending when additive.
        /// </summary>
        public static void StrToFile(string text, string file, bool additive = false)
        {
            if (additive) File.AppendAllText(file, text, Encoding.Default); else File.WriteAllText(file, text, Encoding.Default);
        }

        public static void StrToFile(string text, string file, Encoding encoding) => File.WriteAllText(file, text, encoding);

        /// <summary>
        /// The data set an XML file holds (schema inline or inferred); null, with LastError set,
        /// when it can't be read.
        /// </summary>
        /// <summary>
        /// The data set written as XML (DataSetToXmlString), named dataSetName; null with the
        /// reason in error when the text can't be read.
        /// </summary>
        public static DataSet DataSetFromXmlString(string xml, string dataSetName, out string error)
        {
            error = null;
            try
            {
                DataSet ds = new DataSet(dataSetName);
                using (StringReader reader = new StringReader(xml))
                    ds.ReadXml(reader);
                return ds;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        public static DataSet DataSetFromXmlFile(string file)
        {
            try
            {
                DataSet ds = new DataSet();
                ds.ReadXml(file);
                return ds;
            }
            catch (Exception e)
            {
                SetLastError(e.Message);
                return null;
            }
        }

        /// <summary>
        /// A path in the temporary folder, new each call, with extension ext.
        /// </summary>
        public static string TmpFilename(string ext = "tmp") => Path.Combine(Path.GetTempPath(), Ident() + "." + ext);

        public static string TmpDirectory() => Path.GetTempPath();

        /// <summary>
        /// Is there a file at path, on disk or in the FILES table?
        /// </summary>
#if NETFRAMEWORK
        public static bool FileExists(string path) => IsPathForSqlFileView(path) ? SqlFileToBytes(path) != null : File.Exists(path);
#endif

        /// <summary>
        /// path with its extension replaced by (or given) ext.
        /// </summary>
        public static string ForceExt(string path, string ext) => Path.ChangeExtension(path, ext);

        /// <summary>
        /// name with each character that a folder name (or, asFileName, a file name) can't hold
        /// replaced by "_".
        /// </summary>
        public static string CleanRep(string name, bool asFileName)
        {
            string forbidden = asFileName ? "\\/:*?\"<>|" : ":*?\"<>|";
            return new string((name ?? "").Select(c => c < ' ' || forbidden.IndexOf(c) >= 0 ? '_' : c).ToArray());
        }

        /// <summary>
        /// The namespaces declared in the document, by prefix ("" for the default one) and URI.
        /// </summary>
        public static List<XmlNameSpace> NameSpacesFromXmlDocument(System.Xml.XmlDocument xmlDoc)
        {
            return xmlDoc.SelectNodes("//namespace::*").Cast<System.Xml.XmlNode>()
                .Select(n => new XmlNameSpace { Prefix = n.LocalName == "xmlns" ? "" : n.LocalName, Uri = n.Value })
                .GroupBy(n => n.Prefix + " " + n.Uri).Select(g => g.First()).ToList();
        }

        public class XmlNameSpace
        {
            public string Prefix { get; set; }
            public string Uri { get; set; }
        }

        public static byte[] ReadAllBytesFromStream(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

#if NETFRAMEWORK
        /// <summary>
        /// Copies a file from and to the file system or the FILES table, replacing the
        /// destination; false when the source can't be read or the destination written.
        /// </summary>
        public static bool FileCopyOrReplace(string source, string destination)
        {
            byte[] bytes = IsPathForSqlFileView(source) ? SqlFileToBytes(source) : File.Exists(source) ? File.ReadAllBytes(source) : null;
            if (bytes == null)
                return false;
            if (!IsPathForSqlFileView(destination))
            {
                File.WriteAllBytes(destination, bytes);
                return true;
            }
            return SqlFileFromBytes(destination, bytes);
        }

        /// <summary>
        /// FileCopyOrReplace that throws when the copy can't be made.
        /// </summary>
        public static void FileCopy(string source, string destination)
        {
            if (!FileCopyOrReplace(source, destination))
                throw new IOException("FileCopy \"" + source + "\" -> \"" + destination + "\" : " + GetLastError());
        }
#endif

        #endregion

#if NETFRAMEWORK
        #region serial ports

        /// <summary>
        /// Settings of a serial port, as StringToComPortConfig reads them.
        /// </summary>
        public class ComPortConfig
        {
            public int BaudRate = 9600;
            public int DataBits = 8;
            public System.IO.Ports.Parity Parity = System.IO.Ports.Parity.None;
            public System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One;
            public System.IO.Ports.Handshake FlowControl = System.IO.Ports.Handshake.None;
        }

        /// <summary>
        /// "baud rate/data bits/parity/stop bits/flow control", e.g.
        /// "115200/8/None/One/RequestToSend"; a part left out or unreadable keeps its default.
        /// </summary>
        public static ComPortConfig StringToComPortConfig(string text)
        {
            ComPortConfig config = new ComPortConfig();
            string[] parts = (text ?? "").Split('/');
            if (parts.Length > 0 && int.TryParse(parts[0], out int baudRate)) config.BaudRate = baudRate;
            if (parts.Length > 1 && int.TryParse(parts[1], out int dataBits)) config.DataBits = dataBits;
            if (parts.Length > 2 && Enum.TryParse(parts[2], true, out System.IO.Ports.Parity parity)) config.Parity = parity;
            if (parts.Length > 3 && Enum.TryParse(parts[3], true, out System.IO.Ports.StopBits stopBits)) config.StopBits = stopBits;
            if (parts.Length > 4 && Enum.TryParse(parts[4], true, out System.IO.Ports.Handshake handshake)) config.FlowControl = handshake;
            return config;
        }

        #endregion
#endif

        #region values and data tables

        /// <summary>
        /// "" for null or DBNull, otherwise the value as text.
        /// </summary>
        public static string IsNull(object value) => value == null || value == DBNull.Value ? "" : value.ToString();

        /// <summary>
        /// 0 for null, DBNull or text that is no whole number.
        /// </summary>
        public static long ConvertToInt64(object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            if (value is string s) return long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long n) ? n : 0;
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static int ConvertToInt32(object value) => (int)ConvertToInt64(value);

        public static int Max(int value, int other) => Math.Max(value, other);

        /// <summary>
        /// A new unique identifier (a GUID) as text.
        /// </summary>
        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>
        /// Removes the trailing spaces of every text of the data set (SQL Server char columns come
        /// padded).
        /// </summary>
        public static void TrimEndDataSet(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
                foreach (DataColumn column in table.Columns)
                    if (column.DataType == typeof(string) && !column.ReadOnly)
                        foreach (DataRow row in table.Rows)
                            if (row[column] is string s && s.Length > 0 && s[s.Length - 1] == ' ') row[column] = s.TrimEnd();
        }

        public static bool TypeIsNumeric(Type type) => type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int) || type == typeof(uint)
            || type == typeof(long) || type == typeof(ulong) || type == typeof(float) || type == typeof(double) || type == typeof(decimal);

        public static int DataTableColumnIndex(DataTable table, string columnName) => table.Columns.IndexOf(columnName);

        /// <summary>
        /// Sets the column only when the value differs, so an unchanged row stays unmodified.
        /// </summary>
        public static void SmartReplace(DataRow row, string column, object value)
        {
            value = value ?? DBNull.Value;
            if (!row[column].Equals(value)) row[column] = value;
        }

        /// <summary>
        /// A copy of the table without its byte[] columns.
        /// </summary>
        public static DataTable DataTableRemoveBytes(DataTable table)
        {
            DataTable copy = table.Copy();
            foreach (DataColumn column in table.Columns)
                if (column.DataType == typeof(byte[])) copy.Columns.Remove(column.ColumnName);
            return copy;
        }

        /// <summary>
        /// The table with its columns of type from retyped to to, values converted; the table itself
        /// when it has none.
        /// </summary>
        public static DataTable DataTableChangeColumnType(DataTable table, Type from, Type to)
        {
            if (!table.Columns.Cast<DataColumn>().Any(c => c.DataType == from)) return table;
            DataTable copy = table.Clone();
            foreach (DataColumn column in copy.Columns)
                if (column.DataType == from) column.DataType = to;
            foreach (DataRow row in table.Rows)
                copy.Rows.Add(row.ItemArray.Select((v, i) => v == DBNull.Value || copy.Columns[i].DataType != to ? v : Convert.ChangeType(v is IConvertible ? v : v.ToString(), to, CultureInfo.InvariantCulture)).ToArray());
            return copy;
        }

        /// <summary>
        /// The data set as XML with its schema inline, as DataSetFromXmlFile reads it back.
        /// </summary>
        public static string DataSetToXmlString(DataSet ds)
        {
            using (StringWriter sw = new StringWriter())
            {
                ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                return sw.ToString();
            }
        }

        public static string DataTableToXmlString(DataTable table)
        {
            if (table.TableName == "")
            {
                table = table.Copy();
                table.TableName = "Table";
            }
            using (StringWriter sw = new StringWriter())
            {
                table.WriteXml(sw, XmlWriteMode.WriteSchema);
                return sw.ToString();
            }
        }

        #endregion

        #region dates

        /// <summary>
        /// Day of the week, Sunday = 1 to Saturday = 7.
        /// </summary>
        public static int Dow(DateTime date) => (int)date.DayOfWeek + 1;

        public static int MonthLength(int month, int year) => DateTime.DaysInMonth(year, month);

        /// <summary>
        /// The date as DataTable.Select reads it in a quoted comparison, whatever the culture.
        /// </summary>
        public static string DateTimeSelectString(DateTime date) => date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        #endregion

        #region hashes and cipher

#if NETFRAMEWORK
        public static string Xsha1(string s) => Xsha1Internal(s);

        internal static string Xsha1Internal(string s) => Legacy32.Api32.Xsha1(s);
#endif

        /// <summary>
        /// SHA-1 of s in encoding, as 40 upper-case hex digits.
        /// </summary>
        public static string Xsha1(string s, Encoding encoding)
        {
            using (SHA1 sha = SHA1.Create())
                return hashHex(sha, s, encoding);
        }

        private static string hashHex(HashAlgorithm algorithm, string s, Encoding encoding) => string.Concat(algorithm.ComputeHash(encoding.GetBytes(s)).Select(b => b.ToString("X2")));

        /// <summary>
        /// This machine's identifier: /etc/machine-id on Unix, the MachineGuid of the registry on
        /// Windows; null with the reason in error when it can't be read.
        /// </summary>
        public static string MachineId(out string error)
        {
            error = null;
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    return File.ReadAllText("/etc/machine-id").Trim();
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    return key?.GetValue("MachineGuid") as string;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        public static string Xsha256(string s) => Xsha256(s, Encoding.UTF8);

        /// <summary>
        /// SHA-256 of s in encoding, as 64 upper-case hex digits.
        /// </summary>
        public static string Xsha256(string s, Encoding encoding)
        {
            using (SHA256 sha = SHA256.Create())
                return hashHex(sha, s, encoding);
        }

        internal static string Xsha256Internal(string s) => Xsha256(s, Encoding.UTF8);

        public static string CryptStr(string s, string key) => CryptStrInternal(s, key);

        /// <summary>
        /// Each character of s combined by exclusive or with the key character at the same
        /// position, the key repeating; applying it twice gives s back.
        /// </summary>
        internal static string CryptStrInternal(string s, string key)
        {
            if (string.IsNullOrEmpty(key))
                return s;
            char[] chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ key[i % key.Length]);
            return new string(chars);
        }

        #endregion

        #region images and JSON

#if NETFRAMEWORK
        /// <summary>
        /// A 32 x 32 red cross on white, shown where an image can't be had.
        /// </summary>
        public static Image ErrorImage()
        {
            Bitmap bitmap = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Pen pen = new Pen(Color.Red, 4))
            {
                g.Clear(Color.White);
                g.DrawLine(pen, 4, 4, 27, 27);
                g.DrawLine(pen, 27, 4, 4, 27);
            }
            return bitmap;
        }

        /// <summary>
        /// The image as PNG bytes.
        /// </summary>
        public static byte[] ImageToBytes(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
#endif

        public static string JsonConvertSerializeObject(object value, bool pretty = false) => JsonConvert.SerializeObject(value, pretty ? Formatting.Indented : Formatting.None);

        public static T JsonConvertDeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        #endregion

        public class TypedResult<T1, T2>
        {
            public List<T1> Result1 { get; internal set; }
            public List<T2> Result2 { get; internal set; }
        }

        public class TypedResult<T1, T2, T3> : TypedResult<T1, T2>
        {
            public List<T3> Result3 { get; internal set; }
        }
    }
}
