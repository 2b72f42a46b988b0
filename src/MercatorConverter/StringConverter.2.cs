/*
 * Converts colors, dates, booleans, ints and string arrays to and from compact strings, and each
 * To method reads its matching From format.
 */
using MercatorApi;
using System;
using System.Drawing;
using System.Globalization;

namespace MercatorConverter
{
	public static class StringConverter
	{
		public static string FromColor(Color c)
		{
			if (c == Color.Transparent) return "Transparent";
			else
			{
				// A color equal to a KnownColor entry is stored by name. Any other color falls
				// back to "ARGB:" plus its signed ToArgb value.
				foreach (string name in Enum.GetNames(typeof(KnownColor)))
				{
					if (Color.FromName(name) == c) return name;
				}
				return "ARGB:" + c.ToArgb().ToString();
			}
		}
		public static Color ToColor(string s)
		{
			s = s.Trim();
			// Blank text reads as black.
			if (s == "") return Color.Black;
			else if (s == "Transparent") return Color.Transparent;
			else if (s.StartsWith("ARGB:")) return Color.FromArgb(int.Parse(s.Substring(5, s.Length - 5)));
			else return Color.FromName(s);
		}
		public static string FromDate(DateTime d)
		{
			return d.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
		}
		public static string FromDateTime(DateTime d)
		{
			return d.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
		}
		public static DateTime ToDate(string s)
		{
			s = s.Trim();
			// Any other length gives DateTime(1,1,1). Eight characters that are not a valid date
			// still throw from int.Parse or the constructor.
			if (s.Length != 8) return new DateTime(1, 1, 1);
			else return new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)));
		}
		public static DateTime ToDateTime(string s)
		{
			s = s.Trim();
			// Both the 8-character date-only form and the 14-character form are accepted.
			if (s.Length == 8) return ToDate(s);
			else if (s.Length != 14) return new DateTime(1, 1, 1);
			else return new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)), int.Parse(s.Substring(8, 2)), int.Parse(s.Substring(10, 2)), int.Parse(s.Substring(12, 2)));
		}
		public static string FromBoolean(bool b)
		{
			return b ? "T" : "F";
		}
		public static bool ToBoolean(string s)
		{
			return s == "T";
		}
		public static string FromInt(int i)
		{
			return i.ToString();
		}
		public static int ToInt(string s)
		{
			return Api.ValSafeInt(s);
		}
		public static string FromStringArray(string[] ss, char splitChar)
		{
			string result = "";
			if (ss != null)
			{
				foreach (string item in ss)
				{
					// Items are trimmed and blanks dropped, so {" a", "", "b "} with ',' becomes
					// "a,b".
					if (item.Trim() != "") result += item.Trim() + splitChar;
				}
				if (result.EndsWith(splitChar.ToString())) result = result.Substring(0, result.Length - 1);
			}
			return result;
		}
		public static string[] ToStringArray(string s, char splitChar)
		{
			// Empty text gives null, not an empty array.
			if (s == "") return null;
			else return s.Split(new char[]
			{
				splitChar
			}, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
