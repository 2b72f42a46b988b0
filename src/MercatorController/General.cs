/*
 * InitController and UpdateParams compare a caller-supplied key with a value computed from their
 * inputs and today's date, then fill the shared fields of Globals that other code reads.
 * IsWorkingDay reads Globals.mercatorUiMain, so InitController must run first. CrmFreqNextDate and
 * CrmFreqIsValidDate use IsWorkingDay for recurrence rules held as pipe-separated fields, whose
 * first field selects the mode. The other helpers are self-contained checks and edits on strings.
 */
using MercatorApi;
using System;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace MercatorController
{
	public static class General
	{
		/// <summary>
		/// Initialise l'API MercatorController. Vérifie la clé Sha1 calculée à partir de MercatorOptions et de RepData,
		/// puis mémorise les paramètres de Mercator ainsi que l'assembly appelante.
		/// </summary>
		public static void InitController(string RepData, ApiLangues Langue, int MercatorVersion, Version MercatorVersion2, string MercatorOptions, string MercatorNomSite, string MercatorAppl, string Sha1, IMainMercatorUi MercatorUiMain)
		{
			// The expected key combines MercatorOptions, a fixed marker, RepData and today's date
			// as ddMMyyyy in the invariant culture. A key computed on another day fails, and the
			// method throws before any Globals field is set.
			if (Sha1 != Api.PFOKENECOEKKPMOBPDFMJLPMBJAJDBNCJGML(MercatorOptions + "ControLler$" + RepData + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
			{
				throw new ApplicationException("MercatorController supports only the SQL version of Mercator !");
			}
			Globals.mercatorVersion = MercatorVersion;
			Globals.mercatorVersion2 = MercatorVersion2;
			Globals.mercatorOptions = MercatorOptions;
			Globals.mercatorNomSite = MercatorNomSite;
			Globals.mercatorAppl = MercatorAppl;
			Globals.mercatorUiMain = MercatorUiMain;
			// Globals later reads MercatorUi.Globals properties by reflection from this calling
			// assembly.
			Globals.mercatorUiAssembly = Assembly.GetCallingAssembly();
		}
		/// <summary>
		/// Met à jour les trois dictionnaires de paramètres lorsque la clé Sha1 est valide,
		/// puis relit le cours et les décimales de l'euro dans la table devises.
		/// </summary>
		public static void UpdateParams(ref SmartDictionary<string, string> Params, ref SmartDictionary<string, string> ParamIdentif, ref SmartDictionary<string, string> ParamPos, string Sha1)
		{
			// On a key mismatch the three dictionaries are left unchanged with no error, but the
			// euro lookup below still runs with the Params passed in.
			if (Sha1 == Api.PFOKENECOEKKPMOBPDFMJLPMBJAJDBNCJGML("ControLler$" + Params["NOM_UTIL"] + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
			{
				Globals.parameters = Params;
				Globals.paramIdentif = ParamIdentif;
				Globals.paramPos = ParamPos;
			}
			if (!Api.JKMCHLJPPLEFHNJDOKABJLLJPIKBHOIEJADL && !Api.DOKPPGNDFFKJNIPKFFGJPHMJHGHHGIACBDKB && IsSql(Globals.GetSqlConnectionIni()))
			{
				// GetSqlConnectionIni throws if Globals.MercatorSqlConnectionIni is unset, so it
				// must be assigned before this call. With no matching row, the previous rate and
				// decimals are kept.
				DataSet dataSet = Api.Zselect(Globals.GetSqlConnectionIni(), "select cours,dec from devises (NOLOCK) where nom=@nom", new MercatorSqlParam("@nom", Params["DEV_EUR"], SqlDbType.Char));
				if (dataSet != null && dataSet.Tables[0].Rows.Count > 0)
				{
					Globals.euroConversion = Convert.ToDouble(dataSet.Tables[0].Rows[0]["cours"]);
					Globals.decEuro = Convert.ToInt32(dataSet.Tables[0].Rows[0]["dec"]);
				}
			}
		}
		public static bool IsSql(object anything)
		{
			return true;
		}
		/// <summary>
		/// Check if 2 depts have something in common, treating specially blank (' ')
		/// </summary>
		public static bool IsDeptVisible(string dept_user, string dept_objet)
		{
			// A blank department on either side means no restriction. Otherwise the two need one
			// shared non-space character: user "AB" and object "BC" match on 'B', while "A" and
			// "C" do not.
			if (string.IsNullOrWhiteSpace(dept_user) || string.IsNullOrWhiteSpace(dept_objet)) return true;
			dept_user = dept_user.Trim();
			dept_objet = dept_objet.Trim();
			string text = dept_objet;
			foreach (char c in text)
			{
				if (c != ' ' && dept_user.IndexOf(c) > -1) return true;
			}
			return false;
		}
		public static bool CheckCardNo(string cardNumber)
		{
			string digits = cardNumber.Replace(" ", "").Replace("-", "");
			if (digits.Length != 16) return false;
			int sum = 0;
			int digit = 0;
			int value = 0;
			bool doubled = false;
			// After spaces and hyphens are removed, exactly 16 digits must remain, or the result
			// is false. Luhn check from the right: every second digit is doubled, minus 9 when
			// above 9. Example: 4111111111111111 gives 8 + 14 + 8 = 30, so it passes.
			for (int i = digits.Length - 1; i >= 0; i--)
			{
				if (!int.TryParse(digits.Substring(i, 1), out digit)) return false;
				if (doubled)
				{
					value = digit * 2;
					if (value > 9)
					{
						value -= 9;
					}
				}
				else
				{
					value = digit;
				}
				sum += value;
				doubled = !doubled;
			}
			int remainder = sum % 10;
			return remainder == 0;
		}
		public static DateTime CrmFreqNextDate(DateTime date, string chaine)
		{
			// Fields are read with Api.StrExtract. The time of day is split off here and added
			// back to each computed date.
			TimeSpan timeOfDay = date.Subtract(date.Date);
			date = date.Date;
			if (Api.StrExtract(chaine, "|", "|", 1) == "1")
			{
				int count = int.Parse(Api.StrExtract(chaine, "|", "|", 2));
				bool workingDaysOnly = Api.StrExtract(chaine, "|", "|", 3) == "T";
				// Mode 1 adds field 2 days. When field 3 is "T", only days that IsWorkingDay
				// accepts are counted, so a count of 0 returns the same date.
				if (workingDaysOnly)
				{
					int added = 0;
					while (added < count)
					{
						date = date.AddDays(1.0);
						if (IsWorkingDay(date)) added++;
					}
					return date.Add(timeOfDay);
				}
				return date.AddDays(count).Add(timeOfDay);
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "2")
			{
				int weeks = int.Parse(Api.StrExtract(chaine, "|", "|", 2));
				bool[] days = new bool[7]
				{
					Api.StrExtract(chaine, "|", "|", 3) == "T",
					Api.StrExtract(chaine, "|", "|", 4) == "T",
					Api.StrExtract(chaine, "|", "|", 5) == "T",
					Api.StrExtract(chaine, "|", "|", 6) == "T",
					Api.StrExtract(chaine, "|", "|", 7) == "T",
					Api.StrExtract(chaine, "|", "|", 8) == "T",
					Api.StrExtract(chaine, "|", "|", 9) == "T"
				};
				// Mode 2 uses fields 3 to 9 as seven day flags and field 2 as a week count. Here d
				// is Api.Dow, with 1 moved to 8. The first flag at index i-1, for i from d to 7,
				// gives date + (i - d + 1) days.
				int dayOfWeek = Api.Dow(date);
				if (dayOfWeek == 1) dayOfWeek = 8;
				if (dayOfWeek <= 7)
				{
					for (int i = dayOfWeek; i <= 7; i++)
					{
						if (days[i - 1]) return date.AddDays(i - dayOfWeek + 1).Add(timeOfDay);
					}
				}
				// With no such flag, the date moves by -(d - 1 - first set flag number), then
				// ahead weeks × 7 days. Example: d becomes 8 with only flag 1 set, so it goes back
				// 6 days and then forward 7.
				int firstDay = 0;
				for (int j = 1; j <= 7; j++)
				{
					if (days[j - 1])
					{
						firstDay = j;
						break;
					}
				}
				if (firstDay != 0) date = date.AddDays(-(dayOfWeek - 1 - firstDay));
				return date.AddDays(weeks * 7).Add(timeOfDay);
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "3")
			{
				int months = int.Parse(Api.StrExtract(chaine, "|", "|", 2));
				int day = int.Parse(Api.StrExtract(chaine, "|", "|", 3));
				// Mode 3 uses field 2 as months ahead and field 3 as the day. Example: December +
				// 12 gives 24, so the year goes up 2 and month 0 becomes 12 with the year down 1,
				// giving next December.
				int month = date.Month + months;
				int year = date.Year;
				while (month > 12)
				{
					year += month / 12;
					month %= 12;
					if (month == 0)
					{
						month = 12;
						year--;
					}
				}
				// A day past the month's end is lowered to Api.MonthLength for that month and
				// year.
				if (day > Api.MonthLength(month, year)) day = Api.MonthLength(month, year);
				return new DateTime(year, month, day).Add(timeOfDay);
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "4")
			{
				int day = int.Parse(Api.StrExtract(chaine, "|", "|", 2));
				int month = int.Parse(Api.StrExtract(chaine, "|", "|", 3));
				return new DateTime(date.Year + 1, month, day).Add(timeOfDay);
			}
			return date;
		}
		public static bool CrmFreqIsValidDate(DateTime date, string chaine)
		{
			// The rules here mirror CrmFreqNextDate. Mode 1 accepts any date, or only working days
			// when field 3 is "T". Mode 2 checks its weekday's flag, index 0 Monday to 6 Sunday.
			// Mode 3 matches the day only, mode 4 day and month, and other modes fail.
			date = date.Date;
			if (Api.StrExtract(chaine, "|", "|", 1) == "1")
			{
				bool workingDaysOnly = Api.StrExtract(chaine, "|", "|", 3) == "T";
				if (workingDaysOnly) return IsWorkingDay(date);
				return true;
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "2")
			{
				bool[] days = new bool[7]
				{
					Api.StrExtract(chaine, "|", "|", 3) == "T",
					Api.StrExtract(chaine, "|", "|", 4) == "T",
					Api.StrExtract(chaine, "|", "|", 5) == "T",
					Api.StrExtract(chaine, "|", "|", 6) == "T",
					Api.StrExtract(chaine, "|", "|", 7) == "T",
					Api.StrExtract(chaine, "|", "|", 8) == "T",
					Api.StrExtract(chaine, "|", "|", 9) == "T"
				};
				return date.DayOfWeek == DayOfWeek.Monday && days[0] || date.DayOfWeek == DayOfWeek.Tuesday && days[1] || date.DayOfWeek == DayOfWeek.Wednesday && days[2] || date.DayOfWeek == DayOfWeek.Thursday && days[3] || date.DayOfWeek == DayOfWeek.Friday && days[4] || date.DayOfWeek == DayOfWeek.Saturday && days[5] || date.DayOfWeek == DayOfWeek.Sunday && days[6];
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "3")
			{
				int day = int.Parse(Api.StrExtract(chaine, "|", "|", 3));
				return date.Day == day;
			}
			if (Api.StrExtract(chaine, "|", "|", 1) == "4")
			{
				int day = int.Parse(Api.StrExtract(chaine, "|", "|", 2));
				int month = int.Parse(Api.StrExtract(chaine, "|", "|", 3));
				return date.Day == day && date.Month == month;
			}
			return false;
		}
		public static bool IsWorkingDay(DateTime date)
		{
			date = date.Date;
			// With no Holidays table, weekends plus 1 January, 1 May, 15 August, 1 and 11 November
			// and 25 December are non-working.
			if (Globals.mercatorUiMain.Holidays == null)
			{
				return (date.Day != 1 || date.Month != 1) && (date.Day != 25 || date.Month != 12) && (date.Day != 15 || date.Month != 8) && (date.Day != 1 || date.Month != 11) && (date.Day != 11 || date.Month != 11) && (date.Day != 1 || date.Month != 5) && date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday;
			}
			if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday) return false;
			// A weekday is non-working when a Holidays row's date equals it, compared via
			// Api.DateTimeSelectString.
			DataRow[] rows = Globals.mercatorUiMain.Holidays.Select(string.Format("date='{0}'", Api.DateTimeSelectString(date)));
			return rows.Length == 0;
		}
		public static string IncrYear(string s, int inc)
		{
			return IncrNumbers(s, inc, 0);
		}
		private static string IncrNumbers(string s, int inc, int start)
		{
			// Runs of two or more Api.IsNumeric characters are raised by inc and zero-padded to
			// their old length. Single digits stay unchanged, and the scan resumes after the
			// character ending the run. Example: IncrYear("2023-24", 1) yields "2024-24", then
			// "2024-25".
			string digits = "";
			int firstDigit = -1;
			int nextStart = -1;
			for (int i = start; i < s.Length; i++)
			{
				if (firstDigit == -1 && Api.IsNumeric(s.Substring(i, 1)))
				{
					digits += s.Substring(i, 1);
					firstDigit = i;
				}
				else if (firstDigit > -1 && Api.IsNumeric(s.Substring(i, 1)))
				{
					digits += s.Substring(i, 1);
				}
				else if (firstDigit > -1 && !Api.IsNumeric(s.Substring(i, 1)))
				{
					nextStart = i;
					break;
				}
			}
			if (digits == "") return s;
			string result;
			if (digits.Length >= 2)
			{
				int value = int.Parse(digits) + inc;
				result = ((firstDigit <= 0) ? "" : s.Substring(0, firstDigit)) + value.ToString().PadLeft(digits.Length, '0') + s.Substring(firstDigit + digits.Length, s.Length - firstDigit - digits.Length);
			}
			else result = s;
			if (nextStart == -1) return result;
			return IncrNumbers(result, inc, nextStart + 1);
		}
	}
}
