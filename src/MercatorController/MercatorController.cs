/*
 * Holds the shared static state and helper routines that the host application fills in at startup
 * and then reads from everywhere. InitController checks a date-bound hash before it copies session
 * settings into Globals. UpdateParams then stores the parameter dictionaries and, when the data
 * folder holds an SQL setup, loads the euro rate and decimals from the devises table. The rest are
 * standalone checks: departments, card numbers, schema fields, working days, CRM recurrence dates,
 * and digit runs in codes. Several Globals properties read values by reflection from the assembly
 * that called InitController and cache them.
 */
using MercatorApi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MercatorController
{
    /// <summary>
    /// Stateless helpers apart from IsControllerOk. Every setting they read comes from Globals, so
    /// InitController and UpdateParams must run first.
    /// </summary>
    public static class General
    {
        #region SAFE

        private static bool IsControllerOk = false;
        
        #endregion

        #region FUNCTIONS

        internal static void TestDll(int minVersion = 0)
        {
        }

        /// <summary>
        /// Returns null when the running version is at least minVersion2, otherwise a message to
        /// show. For example, with 10.10 running and 10.12 required, the result is "Min. version =
        /// 10.12 !".
        /// </summary>
        public static string CheckVersion2(System.Version minVersion2)
        {
            // Null only when InitController was handed a null version, because the field otherwise
            // keeps its default.
            if (Globals._mercatorVersion2 == null)
                return "Method only usable in the Mercator environment !";
            else if (Globals._mercatorVersion2.CompareTo(minVersion2) < 0)
                return $"Min. version = {minVersion2.Major}.{minVersion2.Minor} !";
            else
                return null;
        }

        public static void InitController(string RepData, MercatorApi.ApiLangues Langue, int MercatorVersion, System.Version MercatorVersion2, string MercatorOptions, string MercatorNomSite, string MercatorAppl, string Sha1, IMainMercatorUi MercatorUiMain, CalvoRia.NotificationClient.NotifyDelegateVoid1String notifyDelegateVoid1String)
        {
            // The expected hash covers the options, a fixed marker, the data folder and today's
            // date as ddMMyyyy with invariant digits, so a value computed on another day does not
            // match. On a mismatch it throws before any Globals field is touched.
            if (Sha1 != MercatorApi.Api.Xsha1Internal(MercatorOptions + "ControLler$" + RepData + "|" + DateTime.Today.ToString("ddMMyyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo)))
            {
                IsControllerOk = false;
                throw new ApplicationException("MercatorController supports only the SQL version of Mercator !");
            }
            IsControllerOk = true;

            Globals.RepData = RepData;
            CalvoRia.NotificationClient.notifyDelegateVoid1String = notifyDelegateVoid1String;

            Globals.Langue = Langue;
            Globals._mercatorVersion = MercatorVersion;
            Globals._mercatorVersion2 = MercatorVersion2;
            Globals.MercatorOptions = MercatorOptions;
            Globals.MercatorNomSite = MercatorNomSite;
            Globals._mercatorAppl = MercatorAppl;
            Globals.MercatorUi = MercatorUiMain;

            // Captures the assembly that invoked InitController. DEC_DEV_B_PU, DatabaseName,
            // IsMercatorSelfScan and MercatorUiWithReportingInstanciated later look up types by
            // name in this assembly.
            Globals.mercatorUiAssembly = Assembly.GetCallingAssembly();
        }

        public static void UpdateParams(ref SmartDictionary<string, string> Params, ref SmartDictionary<string, string> ParamIdentif, ref SmartDictionary<string, string> ParamPos, string Sha1)
        {
            // The three dictionaries are replaced only when the hash of the marker, the NOM_UTIL
            // user name and today's date matches; otherwise the previous ones stay. Reading
            // NOM_UTIL through SmartDictionary throws KeyNotFoundException if the key is absent.
            if (Sha1 == MercatorApi.Api.Xsha1Internal("ControLler$" + Params["NOM_UTIL"] + "|" + DateTime.Today.ToString("ddMMyyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo)))
            {
                Globals._params = Params;
                Globals._paramIdentif = ParamIdentif;
                Globals._paramPos = ParamPos;
            }

            // The rate lookup is skipped in the server and REST service modes and when the data
            // folder has no SQL marker file. It still runs when the hash above did not match,
            // using the Params passed in.
            if (!MercatorApi.Api.IsMcdServerService && !MercatorApi.Api.IsRestApiWebService && IsSql(Globals.RepData))
            {
                System.Data.DataSet ds = MercatorApi.Api.Zselect(Globals.RepData, "select cours,dec from devises (NOLOCK) where nom=@nom", new MercatorApi.MercatorSqlParam("@nom", Params["DEV_EUR"], System.Data.SqlDbType.Char));
                // The defaults in Globals survive unless a devises row named by DEV_EUR is found.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    Globals._euroConversion = Convert.ToDouble(ds.Tables[0].Rows[0]["cours"]);
                    Globals._decEuro = Convert.ToInt32(ds.Tables[0].Rows[0]["dec"]);
                }
            }
        }

        /// <summary>
        /// Decides SQL mode purely from the presence of either marker file in the data folder. An
        /// empty folder path throws instead of returning false.
        /// </summary>
        public static bool IsSql(string RepData)
        {
            if (RepData == "")
                throw new System.ApplicationException("RepData not defined in MercatorController !");
            TestDll();

            // AddBS is applied first so the file names below can be appended straight onto the
            // folder path.
            RepData = MercatorApi.Api.AddBS(RepData);

            return System.IO.File.Exists(RepData + "sql.") || System.IO.File.Exists(RepData + "Mercator.connection");
        }

        /// <summary>
        /// Returns true when every listed field exists, and false when the query returns null or
        /// some fields are missing; in the latter case it first reports the missing ones through
        /// Api.Stop. Calling it outside SQL mode throws.
        /// </summary>
        public static bool TestFieldsInTable(List<FieldInTable> ListFieldsInTable)
        {
            if (!General.IsSql(Globals.RepData))
                throw new System.ApplicationException("MercatorController supports only the SQL version of Mercator !");

            // Builds one batch that appends a CRLF-prefixed "table.field : type" line to @ret for
            // each missing field, so a single round trip reports everything.
            string sql = "declare @ret varchar(8000) \r\n";
            sql += "set @ret = '' \r\n";
            foreach (FieldInTable fieldInTable in ListFieldsInTable)
            {
                // Null parts become empty strings and single quotes are doubled so each value
                // stays inside its T-SQL string literal.
                string tableName = (fieldInTable.TableName ?? "").Replace("'", "''");
                string fieldName = (fieldInTable.FieldName ?? "").Replace("'", "''");
                string fieldType = (fieldInTable.FieldType ?? "").Replace("'", "''");
                sql += $"if dbo.FIELD_EXISTS('{tableName}','{fieldName}')=0 set @ret=@ret+char(13)+char(10)+'           {tableName}.{fieldName} : {fieldType}' \r\n";
            }
            sql += "select @ret as ret";

            // An empty list still runs the batch and yields an empty @ret, so the method returns
            // true.
            object ret = MercatorApi.Api.ZselectDirect(Globals.RepData, sql);
            if (ret == null)
                return false;
            else if (ret.ToString() == "")
                return true;
            else
            {
                // The localized prefix is followed by the accumulated lines, one per missing
                // field.
                MercatorApi.Api.Stop(_Divers.Iif_langue(Globals.Langue, "Field(s) not found : ", "Veld(en) niet gevonden : ", "Champ(s) non trouvé(s) : ") + ret.ToString());
                return false;
            }
        }

        /// <summary>
        /// An object is visible when it carries no department, when the user has none, or when they
        /// share at least one department letter.
        /// </summary>
        public static bool IsDeptVisible(string dept_user, string dept_objet)
        {
            TestDll();

            // Null, empty or blank on either side short-circuits to visible.
            if (string.IsNullOrWhiteSpace(dept_user) || string.IsNullOrWhiteSpace(dept_objet))
                return true;

            dept_user = dept_user.Trim();
            dept_objet = dept_objet.Trim();
            // Each non-space character is treated as one department code. For example, user "AB"
            // sees object "XB" because B matches, but not object "CX".
            foreach (char dept in dept_objet)
                if (dept != ' ' && dept_user.IndexOf(dept) > -1)
                    return true;
            return false;
        }

        /// <summary>
        /// Luhn check limited to exactly 16 digits after spaces and hyphens are removed. A null
        /// argument throws NullReferenceException on the Replace call.
        /// </summary>
        public static bool CheckCardNo(string cardNumber)
        {
            TestDll();

            string number = cardNumber.Replace(" ", "").Replace("-", "");
            if (number.Length != 16)
                return false;
            int sum = 0;
            int iNum = 0;
            int iSum = 0;
            bool alt = false;
            // Walks from the rightmost digit and doubles every second one; any non-digit character
            // rejects the number.
            for (int i = number.Length - 1; i >= 0; i--)
            {
                if (!Int32.TryParse(number.Substring(i, 1), out iNum))
                    return false;
                if (alt)
                {
                    iSum = iNum * 2;
                    // Subtracting 9 equals adding the two digits of the doubled value, for example
                    // 7*2=14 gives 5.
                    if (iSum > 9)
                    {
                        iSum = iSum - 9;
                    }
                }
                else
                {
                    iSum = iNum;
                }
                sum = sum + iSum;
                alt = !alt;
            }
            // Example: "4111 1111 1111 1111" gives 8 undoubled ones (8), plus seven doubled ones
            // (14), plus the leading 4 doubled (8), for a total of 30, which is valid.
            int mod = sum % 10;
            if (mod != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Computes the next occurrence after date for a pipe-separated rule whose first field
        /// picks the mode: 1 every N days, 2 weekly day flags, 3 monthly day, 4 yearly day and
        /// month. The time of day is kept as it was. Non-numeric numeric fields make int.Parse
        /// throw.
        /// </summary>
        public static DateTime CrmFreqNextDate(DateTime date, string chaine)
        {
            // Splits off the time of day so the calendar arithmetic works on midnight and the time
            // is re-added to the result.
            TimeSpan time = date.Subtract(date.Date);
            date = date.Date;

            if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "1")
            {
                int frequence = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 2));
                bool ouvre = MercatorApi.Api.StrExtract(chaine, "|", "|", 3) == "T";

                // With the working-day flag, N counts only days accepted by IsWorkingDay. For
                // example, a Friday with N=1 skips Saturday and Sunday and gives Monday. N=0
                // returns the same day.
                if (ouvre)
                {
                    int ajouter = 0;
                    while (ajouter < frequence)
                    {
                        date = date.AddDays(1);
                        if (IsWorkingDay(date))
                            ajouter++;
                    }
                    return date.Add(time);
                }
                else
                    return date.AddDays(frequence).Add(time);
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "2")
            {
                // The second field is the week interval. The following seven flags are stored in
                // actif, whose index 0 CrmFreqIsValidDate treats as Monday.
                int frequence = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 2));
                bool[] actif = new bool[7];
                actif[0] = MercatorApi.Api.StrExtract(chaine, "|", "|", 3) == "T";
                actif[1] = MercatorApi.Api.StrExtract(chaine, "|", "|", 4) == "T";
                actif[2] = MercatorApi.Api.StrExtract(chaine, "|", "|", 5) == "T";
                actif[3] = MercatorApi.Api.StrExtract(chaine, "|", "|", 6) == "T";
                actif[4] = MercatorApi.Api.StrExtract(chaine, "|", "|", 7) == "T";
                actif[5] = MercatorApi.Api.StrExtract(chaine, "|", "|", 8) == "T";
                actif[6] = MercatorApi.Api.StrExtract(chaine, "|", "|", 9) == "T";
                // The scan below starts at index jourSemaine-1 and moves i-jourSemaine+1 days, so
                // it always looks from the day after date. For example, jourSemaine 3 with
                // actif[3] set gives i=4 and date plus 2 days.
                int jourSemaine = MercatorApi.Api.Dow(date);

                // Turning 1 into 8 makes it exceed 7, which skips the same-week scan and goes
                // straight to the wrap-around step.
                if (jourSemaine == 1) jourSemaine = 8;

                //semaine en cours
                if (jourSemaine <= 7)
                {
                    //regarde si le jour sélectionné dans la programmation est encore passé dans la semaine din la date en cours
                    for (int i = jourSemaine; i <= 7; i++)
                        // si Vrai alors ajoute le nbre de jours nécessaire dans la semaine (sans toucher au mois ou à l'année)
                        if (actif[i - 1])
                            return date.AddDays(i - jourSemaine + 1).Add(time);
                }
                //Va revenir au début de la semaine.
                {
                    // Reached when no flag is set later in the week. The date moves by
                    // jour-jourSemaine+1 days to the first flagged day and then ahead by the
                    // interval in weeks. For example, jourSemaine 8, jour 1 and interval 1 gives
                    // -6+7=+1 day. With no flag set, only the weeks are added. The same-week
                    // branch above ignores the interval.
                    int jour = 0;

                    for (int i = 1; i <= 7; i++)
                    {
                        if (actif[i - 1])
                        {
                            jour = i;
                            break;
                        }
                    }

                    //Au cas ou il n'y a rien de programmé
                    if (jour != 0)
                        date = date.AddDays(-(jourSemaine - 1 - jour));
                }

                //Avancer la semaine dans le futur
                return date.AddDays(frequence * 7).Add(time);
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "3")
            {
                int frequence = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 2));
                int jourMois = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 3));

                // Adds the month interval and carries whole years. For example, month 11 plus 3
                // gives 14, which becomes February of the next year. Month 10 plus 14 gives 24,
                // which becomes month 0, corrected to December of year+1.
                int newMonth = date.Month + frequence;
                int newYear = date.Year;

                if (newMonth > 12)
                {
                    // newMonth/12 is already integer division, so the Truncate does not change the
                    // value.
                    newYear = newYear + (int)Math.Truncate(Convert.ToDecimal(newMonth / 12));
                    newMonth = newMonth % 12;
                    if (newMonth == 0)
                    {
                        newMonth = 12;
                        newYear--;
                    }
                }
                // Clamps the requested day to the length of the target month, so day 31 lands on
                // the last day of a 30-day month or of February.
                if (jourMois > MercatorApi.Api.MonthLength(newMonth, newYear))
                    jourMois = MercatorApi.Api.MonthLength(newMonth, newYear);
                return new System.DateTime(newYear, newMonth, jourMois).Add(time);
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "4")
            {
                // Yearly mode: the second field is the day and the third the month, always placed
                // in the following year.
                int jourAnnee = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 2));
                int moisAnnee = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 3));
                // Clamps 29 February to the 28th when the following year is not a leap year.
                if (jourAnnee > MercatorApi.Api.MonthLength(moisAnnee, date.Year + 1))
                    jourAnnee = MercatorApi.Api.MonthLength(moisAnnee, date.Year + 1);
                return new System.DateTime(date.Year + 1, moisAnnee, jourAnnee).Add(time);
            }
            // Unknown modes return the input date with its time of day stripped.
            return date;
        }

        /// <summary>
        /// Tests whether date itself fits the same rule string used by CrmFreqNextDate. The
        /// interval field is not consulted, and the time of day is ignored.
        /// </summary>
        public static bool CrmFreqIsValidDate(DateTime date, string chaine)
        {
            date = date.Date;
            if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "1")
            {
                // Daily mode accepts any day unless the working-day flag is set.
                bool ouvre = MercatorApi.Api.StrExtract(chaine, "|", "|", 3) == "T";

                if (ouvre)
                    return IsWorkingDay(date);
                else
                    return true;
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "2")
            {
                bool[] actif = new bool[7];

                actif[0] = MercatorApi.Api.StrExtract(chaine, "|", "|", 3) == "T";
                actif[1] = MercatorApi.Api.StrExtract(chaine, "|", "|", 4) == "T";
                actif[2] = MercatorApi.Api.StrExtract(chaine, "|", "|", 5) == "T";
                actif[3] = MercatorApi.Api.StrExtract(chaine, "|", "|", 6) == "T";
                actif[4] = MercatorApi.Api.StrExtract(chaine, "|", "|", 7) == "T";
                actif[5] = MercatorApi.Api.StrExtract(chaine, "|", "|", 8) == "T";
                actif[6] = MercatorApi.Api.StrExtract(chaine, "|", "|", 9) == "T";

                // Maps each DayOfWeek to its flag, Monday at index 0 through Sunday at index 6.
                return (date.DayOfWeek == System.DayOfWeek.Monday && actif[0] || date.DayOfWeek == System.DayOfWeek.Tuesday && actif[1] || date.DayOfWeek == System.DayOfWeek.Wednesday && actif[2] || date.DayOfWeek == System.DayOfWeek.Thursday && actif[3] || date.DayOfWeek == System.DayOfWeek.Friday && actif[4] || date.DayOfWeek == System.DayOfWeek.Saturday && actif[5] || date.DayOfWeek == System.DayOfWeek.Sunday && actif[6]);
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "3")
            {
                // Monthly mode compares only the day of month from the third field.
                int jourMois = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 3));
                return date.Day == jourMois;
            }
            else if (MercatorApi.Api.StrExtract(chaine, "|", "|", 1) == "4")
            {
                int jourAnnee = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 2));
                int moisAnnee = int.Parse(MercatorApi.Api.StrExtract(chaine, "|", "|", 3));
                return date.Day == jourAnnee && date.Month == moisAnnee;
            }
            // Unknown modes never match.
            return false;
        }

        /// <summary>
        /// Weekends are never working days. Holidays come from the Holidays table when the UI
        /// supplies one, otherwise from a fixed list of six day/month pairs repeated every year.
        /// </summary>
        public static bool IsWorkingDay(DateTime date)
        {
            date = date.Date;

            if (Globals.MercatorUi.Holidays == null)
            {
                // old way
                return !(date.Day == 1 && date.Month == 1 ||
                         date.Day == 25 && date.Month == 12 ||
                         date.Day == 15 && date.Month == 8 ||
                         date.Day == 1 && date.Month == 11 ||
                         date.Day == 11 && date.Month == 11 ||
                         date.Day == 1 && date.Month == 5 ||
                         date.DayOfWeek == DayOfWeek.Saturday ||
                         date.DayOfWeek == DayOfWeek.Sunday);
            }
            else
            {
                if ((date.DayOfWeek == DayOfWeek.Saturday) || (date.DayOfWeek == DayOfWeek.Sunday))
                    return false;
                else
                {
                    // Filters the Holidays rows on their date column, with the value formatted by
                    // Api.DateTimeSelectString. Any matching row makes the day non-working.
                    DataRow[] selrows = Globals.MercatorUi.Holidays.Select(string.Format("date='{0}'", Api.DateTimeSelectString(date)));
                    return selrows.Length == 0;
                }
            }
        }

        /// <summary>
        /// Adds inc to every run of two or more digits in s, keeping each run's width by
        /// zero-padding. For example, "XVGC1407_CO" with inc 1 becomes "XVGC1408_CO".
        /// </summary>
        public static string IncrYear(string s, int inc) // "XVGC1407_CO" + inc
        {
            TestDll();

            return IncrYear(s, inc, 0);
        }

        /// <summary>
        /// Handles the first digit run at or after begin, then recurses past it for the next run; a
        /// string without digits comes back unchanged.
        /// </summary>
        private static string IncrYear(string s, int inc, int begin)
        {
            string number = "";
            int beg = -1;
            int end = -1;

            // beg marks where the run starts and end marks the first non-digit after it. end stays
            // -1 when the run reaches the end of the string.
            for (int loop = begin; loop < s.Length; loop++)
            {
                if (beg == -1 && Api.IsNumeric(s.Substring(loop, 1)))
                {
                    number = number + s.Substring(loop, 1);
                    beg = loop;
                }
                else if (beg > -1 && Api.IsNumeric(s.Substring(loop, 1)))
                {
                    number = number + s.Substring(loop, 1);
                }
                else if (beg > -1 && !Api.IsNumeric(s.Substring(loop, 1)))
                {
                    end = loop;
                    break;
                }
            }

            if (number == "")
                return s;

            string newS;
            // Single-digit runs are left as they are. Runs too long for an int make int.Parse
            // throw OverflowException.
            if (number.Length >= 2)
            {
                int i = int.Parse(number) + inc;
                // Example: "A12B034" with inc 1 turns the first run into "A13B034", and the
                // recursive call from index 4 turns "034" into "035".
                newS = (beg <= 0 ? "" : s.Substring(0, beg)) + i.ToString().PadLeft(number.Length, '0') + s.Substring(beg + number.Length, s.Length - beg - number.Length);
            }
            else
                newS = s;

            // Recursion starts after the terminating non-digit and stops once a run reaches the
            // end or no digits remain.
            if (end == -1)
                return newS;
            else
                return IncrYear(newS, inc, end + 1);
        }

        #endregion
    }

    /// <summary>
    /// Immutable description of one table, field and expected type, consumed by TestFieldsInTable,
    /// which turns nulls into empty strings.
    /// </summary>
    public class FieldInTable
    {
        private string tablename;
        private string fieldname;
        private string fieldtype;

        public FieldInTable(string TableName, string FieldName, string FieldType)
        {
            tablename = TableName;
            fieldname = FieldName;
            fieldtype = FieldType;
        }

        public string TableName { get { return tablename; } }

        public string FieldName { get { return fieldname; } }

        public string FieldType { get { return fieldtype; } }
    }

    /// <summary>
    /// Process-wide settings shared by all controller code. InitController and UpdateParams
    /// overwrite the defaults, and the reflection-backed properties cache what they read.
    /// </summary>
    public static class Globals
    {
        #region SAFE

        public static ConcurrentDictionary<int, string> RepDataByThead;

        internal static IMainMercatorUi MercatorUi;
        /// <summary>
        /// Set by InitController. While it is null, DEC_DEV_B_PU returns 2 and DatabaseName throws.
        /// </summary>
        internal static Assembly mercatorUiAssembly;

        #endregion

        #region PROPERTIES

        internal static System.Windows.Forms.Form starterMainForm
        {
            get { return MercatorUi?.StarterMainForm; }
        }

        /// <summary>
        /// Reads the hosts file only on the first call and caches the result. A read failure is
        /// swallowed and leaves the cached value false.
        /// </summary>
        internal static bool chezMercator
        {
            get
            {

                if (!chezMercatorDone)
                {
                    try
                    {
                        string hostContent = MercatorApi.Api.FileToStr(@"C:\Windows\System32\drivers\etc\hosts");
                        _chezMercator = hostContent.Contains("192.168.2.110") && hostContent.Contains("localwebservice") && hostContent.Contains("# A94A8FE5CCB19BA61C4C0873D391E987982FBBD3");
                    }
                    catch { }

                    chezMercatorDone = true;
                }

                return _chezMercator;
            }
        }

        /// <summary>
        /// Default data folder until InitController replaces it. IsSql and TestFieldsInTable use
        /// whatever value is current.
        /// </summary>
        public static string RepData { get; set; } = @"K:\MercatorDev\Data";

        public static MercatorApi.ApiLangues Langue = MercatorApi.ApiLangues.F;

        internal static nint _screen_hwnd = IntPtr.Zero;
        internal static nint _screen_dotnet_hwnd = IntPtr.Zero;

        public static double EuroConversion { get => _euroConversion; }

        public static int DecEuro { get => _decEuro; }

        public static ZenmeRio.PayTermCzam payTermCzam = null;

        public static bool ForcedClosing = false;

        /// <summary>
        /// Reads DEC_DEV_B_PU from MercatorUi.Globals in the calling assembly. The value is cached
        /// only once it has been found, so the fallback of 2 is returned without caching and the
        /// lookup is retried on later calls.
        /// </summary>
        public static int DEC_DEV_B_PU
        {
            get
            {

                if (_DEC_DEV_B_PU.HasValue)
                    return _DEC_DEV_B_PU.Value;
                else
                {
                    if (mercatorUiAssembly == null)
                        return 2;

                    int value = 2;
                    Type globalType = mercatorUiAssembly.GetType($"MercatorUi.Globals");
                    if (globalType != null)
                    {
                        PropertyInfo propertyInfo = globalType.GetProperty($"DEC_DEV_B_PU", BindingFlags.Static | BindingFlags.Public);
                        if (propertyInfo != null)
                        {
                            value = Convert.ToInt32(propertyInfo.GetValue(null, null));
                            _DEC_DEV_B_PU = value;
                        }
                    }
                    return value;
                }
            }
        }

        /// <summary>
        /// Cached after the first successful read. It throws if InitController has not yet recorded
        /// the calling assembly.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                if (databaseName != null) return databaseName;

                if (mercatorUiAssembly == null)
                    throw new NullReferenceException("MercatorController.Globals.MercatorUiAssembly is null!");

                PropertyInfo propInfo = mercatorUiAssembly.GetType($"MercatorUi.Globals").GetProperty($"DatabaseName", BindingFlags.Static | BindingFlags.Public);
                databaseName = propInfo.GetValue(null, null).ToString();

                return databaseName;
            }
        }

        /// <summary>
        /// Returns 0 when the parameters are not loaded, the key is absent, or the text is not an
        /// integer, because TryParse leaves 0 on failure.
        /// </summary>
        internal static int N_DEC_Q
        {
            get
            {

                if (_params == null || !_params.ContainsKey("N_DEC_Q")) return 0;

                int value = 0;
                int.TryParse(_params["N_DEC_Q"], out value);

                return value;
            }
        }

        /// <summary>
        /// Reports whether the calling assembly's ReportingStatic.Reporting property currently
        /// holds an object. The first answer, including false, is cached for the rest of the
        /// process.
        /// </summary>
        internal static bool MercatorUiWithReportingInstanciated
        {
            get
            {

                if (MercatorUi == null)
                    return false;

                if (mercatorUiWithReportingInstanciated.HasValue)
                    return mercatorUiWithReportingInstanciated.Value;
                
                Type globalType = mercatorUiAssembly.GetType("MercatorUi.Reporting.ReportingStatic");
                if (globalType != null)
                {
                    PropertyInfo propInfo = globalType.GetProperty("Reporting", BindingFlags.Static | BindingFlags.Public);
                    if (propInfo?.GetValue(null) != null)
                    {
                        mercatorUiWithReportingInstanciated = true;
                        return true;
                    }
                }

                mercatorUiWithReportingInstanciated = false;
                return false;
            }
        }

        /// <summary>
        /// Cached after the first read. It requires mercatorUiAssembly to be set before first use.
        /// </summary>
        public static bool IsMercatorSelfScan
        {
            get
            {
                if (isMercatorSelfScan.HasValue)
                    return isMercatorSelfScan.Value;

                PropertyInfo propInfo = mercatorUiAssembly.GetType($"MercatorUi.Globals").GetProperty($"IsMercatorSelfScan", BindingFlags.Static | BindingFlags.Public);

                bool value = Convert.ToBoolean(propInfo.GetValue(null, null));
                isMercatorSelfScan = value;
                return value;
            }
        }

        #endregion

        #region SAFE

        /// <summary>
        /// Default options text; InitController replaces it, and the hash check there includes it.
        /// </summary>
        internal static string MercatorOptions = "PDF/CZAM854068+854068+854068/CETREL00001234/GLORY/INGENICO3000142258";

        internal static int _mercatorVersion = 1090;
        internal static System.Version _mercatorVersion2 = new System.Version("10.10");

        internal static string _mercatorAppl = "MFACT";

        /// <summary>
        /// Filled by UpdateParams only when its hash matches. Until then these stay null, and
        /// N_DEC_Q treats a null _params as 0.
        /// </summary>
        internal static SmartDictionary<string, string> _params;
        internal static SmartDictionary<string, string> _paramIdentif;
        internal static SmartDictionary<string, string> _paramPos;

        internal static string MercatorNomSite = "";

        public static Dictionary<string, int> FieldsStock = null;              

        #endregion

        private static int? _DEC_DEV_B_PU = null;
        private static string databaseName;
        private static bool? mercatorUiWithReportingInstanciated;
        private static bool? isMercatorSelfScan;
        private static bool chezMercatorDone = false;
        private static bool _chezMercator = false;

        /// <summary>
        /// Default rate and decimals exposed through EuroConversion and DecEuro. UpdateParams
        /// overwrites them only when it finds a matching devises row.
        /// </summary>
        internal static double _euroConversion = 0.02478935247732394;
        internal static int _decEuro = 0;
    }

    internal class _Divers
    {
        /// <summary>
        /// French returns the text directly; any other language passes the same text in every slot
        /// of the full overload.
        /// </summary>
        internal static string Iif_langue(MercatorApi.ApiLangues langue, string text_f)
        {
            if (langue == MercatorApi.ApiLangues.F)
                return text_f;
            return Iif_langue(langue, text_f, text_f, text_f);
        }

        /// <summary>
        /// German is resolved locally for an empty text and for the one French message known here.
        /// Everything else, including other German texts, goes to Api.Iif_langue with the French
        /// text supplied twice alongside the English and Dutch texts.
        /// </summary>
        internal static string Iif_langue(MercatorApi.ApiLangues langue, string text_e, string text_n, string text_f)
        {
            if (langue == MercatorApi.ApiLangues.D)
            {
                if (text_f == "")
                    return "";
                else if (text_f == "Champ(s) non trouvé(s) : ")
                    return "Feld(er) nicht gefunden : ";
            }
            return Api.Iif_langue(langue, text_f, text_e, text_n, text_f);
        }
    }
    
    
    /// <summary>
    /// Dictionary whose indexer never throws: a missing key reads as default(TValue), and a write
    /// adds or replaces. The indexer is hidden with new, not overridden, so code holding the object
    /// as a plain Dictionary gets the throwing base indexer.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        // default accessor :
        public new TValue this[TKey key]
        {
            get
            {
                if (ContainsKey(key))
                    return base[key];
                else
                    return default(TValue);
            }
            set
            {
                if (ContainsKey(key))
                    base[key] = value;
                else
                    Add(key, value);
            }
        }
    }

    /// <summary>
    /// Named dictionary whose indexer can transform values on read and reports the dictionary name
    /// when a key is missing. As with SafeDictionary, the indexer hides the base one only for
    /// references typed as SmartDictionary.
    /// </summary>
    public class SmartDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private string _name;

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Optional transform applied to every value read through the indexer. It is set only by
        /// the constructor.
        /// </summary>
        public ChangeValueDelegate ChangeValue
        {
            get;
            private set;
        }

        public SmartDictionary(string name)
        {
            _name = name;
        }

        public SmartDictionary(string name, ChangeValueDelegate changeValue)
        {
            _name = name;
            ChangeValue = changeValue;
        }

        /// <summary>
        /// Receives the key and the stored value and returns what the indexer hands out instead.
        /// </summary>
        public delegate TValue ChangeValueDelegate(TKey key, TValue value);

        // default accessor :
        public new TValue this[TKey key]
        {
            get
            {
                if (base.ContainsKey(key))
                {
                    // Only stored values pass through ChangeValue. The IDT_LOGO fallback below is
                    // returned untransformed.
                    if (ChangeValue != null)
                        return ChangeValue(key, base[key]);
                    return base[key];
                }
                else if (key.Equals("IDT_LOGO") && _name.StartsWith("ParamIdentif"))
                {
                    // default image when Logo is not on PARAMSMEMO
                    int num;
                    // The suffix after the 12 letters of "ParamIdentif" gives the identity number.
                    // For example, "ParamIdentif2" looks up IDT2LOGO, and the bare name uses 1; a
                    // non-numeric suffix makes int.Parse throw.
                    if (_name == "ParamIdentif")
                        num = 1;
                    else
                        num = int.Parse(_name.Substring(12));
                    // The result is not stored, so every read of a missing IDT_LOGO repeats this
                    // lookup.
                    string s = xFunctions.xLookUpString("PARAMSMEMO", "type", $"IDT{num}LOGO", "valeur");
                    // When PARAMSMEMO has no logo, a base64 string of Api.ErrorImage is used
                    // instead. The image is disposed once its bytes are taken.
                    if (string.IsNullOrEmpty(s))
                    {
                        using (System.Drawing.Image image = Api.ErrorImage())
                        {
                            s = Convert.ToBase64String(Api.ImageToBytes(image));
                        }
                    }
                    // Convert.ChangeType succeeds only for value types convertible from string, in
                    // practice TValue string.
                    return (TValue)Convert.ChangeType(s, typeof(TValue));
                }
                // Any other missing key throws with both the key and the dictionary name in the
                // message.
                throw new KeyNotFoundException(string.Format("Unable to find the key \"{0}\" in dictionary \"{1}\" !", key, _name));
            }
            // Writes add or replace directly, with no call to ChangeValue.
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Removes the key yielded first by enumeration and returns false on an empty dictionary.
        /// Dictionary does not promise that this is the oldest key.
        /// </summary>
        public bool RemoveFirst()
        {
            if (Count == 0)
                return false;
            TKey first = default(TKey);
            foreach (TKey key in Keys)
            {
                first = key;
                break;
            }
            Remove(first);
            return true;
        }

        /// <summary>
        /// Walks every key to find the last one enumerated, so it costs time proportional to Count.
        /// </summary>
        public bool RemoveLast()
        {
            if (Count == 0)
                return false;
            TKey last = default(TKey);
            foreach (TKey key in Keys)
                last = key;
            Remove(last);
            return true;
        }
    }
}
