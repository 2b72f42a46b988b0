/*
 * Static pairs of From/To methods store user-interface settings as short invariant strings and
 * read them back. Each To method is meant to reverse its From partner. Empty input maps to a fixed
 * default: Black, Top|Left anchoring, zero padding, NotSet alignment or a null array. Date strings
 * of the wrong length return year 1, January 1. Fonts and colours go through the shared
 * FontConverter and the KnownColor names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using MercatorApi;

namespace MercatorConverter
  {
  public static class StringConverter
    {
    /// <summary>
    /// One shared instance, returned by ToFont for the most common font string instead of building
    /// a new Font each time.
    /// </summary>
    static Font MicrosoftSansSerif825pt = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
    static FontConverter cvt = new FontConverter();

    #region Font

    public static string FromFont(Font f)
      {
      return (cvt.ConvertToInvariantString(f));
      }

    public static Font ToFont(string s)
      {
      // Any other spelling, even of the same font, is parsed by the FontConverter.
      if(s == "Microsoft Sans Serif, 8.25pt") // Shortcutting with minimal space overhead
        return(MicrosoftSansSerif825pt);
      else
        return (Font)cvt.ConvertFromInvariantString(s);
      }

    #endregion

    #region Color

    public static string FromColor(Color c)
      {
      if(c == Color.Transparent) return "Transparent";

      // Color equality also compares name and state, so Color.Red matches "Red". A red built with
      // Color.FromArgb matches no name and is stored in the ARGB form. The first matching name
      // wins.
      foreach(string name in Enum.GetNames(typeof(KnownColor)))
        {
        if(Color.FromName(name) == c) return name;
        }
      // ToArgb is signed, so opaque colours give negative numbers, for example "ARGB:-65536" for
      // opaque red.
      return("ARGB:"+c.ToArgb().ToString());
      }

    public static Color ToColor(string s)
      {
      s = s.Trim();

      if(s == "") return Color.Black;
      else if(s == "Transparent") return Color.Transparent;
      else if(s.StartsWith("ARGB:")) return Color.FromArgb(int.Parse(s.Substring(5, s.Length-5)));
      else return Color.FromName(s);
      }

    #endregion

    #region Date and DateTime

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

      // Digits are read at fixed positions: four for the year, then two each for month and day.
      // Non-digit text throws from Int32.Parse, and an impossible month or day throws from the
      // DateTime constructor.
      if(s.Length != 8) return new DateTime(1,1,1);

DateTime d = new DateTime(Int32.Parse(s.Substring(0,4)),
  Int32.Parse(s.Substring(4,2)),
  Int32.Parse(s.Substring(6,2)));

      return d;
      }

    public static DateTime ToDateTime(string s)
      {
      s = s.Trim();

      // An 8-character value is accepted as a date only, at midnight, so strings from FromDate
      // also load here.
      if(s.Length == 8) return ToDate(s);
      else if(s.Length != 14) return new DateTime(1,1,1);

      DateTime d = new DateTime(Int32.Parse(s.Substring(0,4)),
        Int32.Parse(s.Substring(4,2)),
        Int32.Parse(s.Substring(6,2)),
        Int32.Parse(s.Substring(8,2)),
        Int32.Parse(s.Substring(10,2)),
        Int32.Parse(s.Substring(12,2)));

      return d;
      }

    #endregion

    #region AnchorStyles

    public static string FromAnchorStyles(AnchorStyles a)
      {
      return a.ToString();
      }

    public static AnchorStyles ToAnchorStyles(string s)
      {
      // Empty text gives the Windows Forms default anchoring.
      if(s == "") return AnchorStyles.Top|AnchorStyles.Left;

      AnchorStyles ret = AnchorStyles.None;

      foreach(AnchorStyles a in Enum.GetValues(typeof(AnchorStyles)))
        {
        // A combined value is stored as text such as "Top, Left", so each flag name is looked for
        // as a substring and ORed in. None adds nothing.
        if(s.IndexOf(a.ToString()) != -1) ret |= a;
        }
      return ret;
      }

    #endregion

    #region Padding

    public static string FromPadding(Padding p)
      {
      // Zero padding is stored as an empty string, which ToPadding maps back to Padding(0).
      if(p.Left == 0 && p.Top == 0 && p.Right == 0 && p.Bottom == 0) return ("");
      return p.ToString();
      }

    public static Padding ToPadding(string s)
      {
      if(s == "") return new Padding(0);

      // The labels and closing brace match the text Padding.ToString writes, such as
      // "{Left=1,Top=2,Right=3,Bottom=4}".
      string l = Api.StrExtract(s, "Left=", ",");
      string t = Api.StrExtract(s, "Top=", ",");
      string r = Api.StrExtract(s, "Right=", ",");
      string b = Api.StrExtract(s, "Bottom=", "}");

      return new Padding(Api.ValSafeInt(l),Api.ValSafeInt(t),Api.ValSafeInt(r),Api.ValSafeInt(b));
      }

    #endregion

    #region DataGridViewContentAlignment

    public static string FromDataGridViewContentAlignment(DataGridViewContentAlignment a)
      {
      return a.ToString();
      }

    public static DataGridViewContentAlignment ToDataGridViewContentAlignment(string s)
      {
      if(s == "") return DataGridViewContentAlignment.NotSet;

      foreach(DataGridViewContentAlignment a in Enum.GetValues(typeof(DataGridViewContentAlignment)))
        { 
        // The match must be exact; unknown text also gives NotSet.
        if(a.ToString() == s) return a;
        }
      return DataGridViewContentAlignment.NotSet;
      }

    #endregion

    #region bool

     public static string FromBoolean(bool b)
      {
      return (b ? "T" : "F");
      }

     public static bool ToBoolean(string s)
      {
      // Only exactly "T" is true; "t", "True" or an empty string read as false.
      return (s == "T");
      }


    #endregion

    #region Int

    public static string FromInt(int i)
      {
      return (i.ToString());
      }

    public static int ToInt(string s)
      {
      return (Api.ValSafeInt(s));
      }

    #endregion

    #region StringArray

    public static string FromStringArray(string[] ss, char splitChar)
      {
      string s = "";
      if (ss != null)
      {
        foreach (string x in ss)
        {
          // Entries are trimmed, and blank ones are dropped. For example, {" a ", "", "b"} with
          // ',' gives "a,b"; a null array gives "".
          if (x.Trim() != "" ) s = s + x.Trim() + splitChar;
        }
        if (s.EndsWith(splitChar.ToString())) s = s.Substring(0, s.Length - 1);
      }
      return s;
      }

    public static string[] ToStringArray(string s, char splitChar)
      {
      // Because of this, a null array or an all-blank array reads back as null. An entry that
      // contained splitChar comes back as several entries.
      if(s == "") return null;
      return s.Split(new[] { splitChar }, StringSplitOptions.RemoveEmptyEntries);
       }

    #endregion
    }
  }
