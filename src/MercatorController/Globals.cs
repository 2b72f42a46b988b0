/*
 * Holds process-wide state that General.InitController and General.UpdateParams write and the
 * public properties expose. DEC_DEV_B_PU, DatabaseName and IsMercatorSelfScan read the same-named
 * static property of MercatorUi.Globals, by reflection, from the assembly InitController stored.
 * They cache the value, so later changes there are not seen.
 */
using MercatorApi;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MercatorController
{
	/// <summary>
	/// Several globals of the API and some of MercatorUi
	/// </summary>
	public static class Globals
	{
		internal static string mercatorOptions;
		internal static int mercatorVersion;
		internal static Version mercatorVersion2;
		internal static string mercatorAppl;
		internal static string mercatorNomSite;
		internal static IMainMercatorUi mercatorUiMain;
		internal static Assembly mercatorUiAssembly;
		public static Dictionary<string, int> FieldsStock;
		internal static SmartDictionary<string, string> parameters;
		internal static SmartDictionary<string, string> paramIdentif;
		internal static SmartDictionary<string, string> paramPos;
		internal static double euroConversion;
		internal static int decEuro;
		private static int? decDevBPu;
		private static string databaseName;
		private static bool? isMercatorSelfScan;
		/// <summary>
		/// This must be set before any call that reaches GetSqlConnectionIni, which throws
		/// otherwise.
		/// </summary>
		public static MercatorSqlConnectionIni MercatorSqlConnectionIni { get; set; }
		internal static MercatorSqlConnectionIni GetSqlConnectionIni()
		{
			if (MercatorSqlConnectionIni == null) throw new NullReferenceException("MercatorController.Globals.MercatorSqlConnectionIni is null!");
			return MercatorSqlConnectionIni;
		}
		public static ApiLangues Langue { get => Api.ApiLangue; }
		/// <summary>
		/// Valeur de conversion pour l'euro
		/// </summary>
		public static double EuroConversion => euroConversion;
		/// <summary>
		/// Décimales affichées pour l'euro
		/// </summary>
		public static int DecEuro => decEuro;
		public static int DEC_DEV_B_PU
		{
			get
			{
				// The fallback 2 is not cached, so the lookup is retried on each read until the
				// property is found.
				if (decDevBPu.HasValue) return decDevBPu.Value;
				if (mercatorUiAssembly == null) return 2;
				int result = 2;
				Type type = mercatorUiAssembly.GetType("MercatorUi.Globals");
				if (type != null)
				{
					PropertyInfo property = type.GetProperty("DEC_DEV_B_PU", BindingFlags.Static | BindingFlags.Public);
					if (property != null)
					{
						result = Convert.ToInt32(property.GetValue(null, null));
						decDevBPu = result;
					}
				}
				return result;
			}
		}
		public static string DatabaseName
		{
			get
			{
				if (databaseName != null) return databaseName;
				if (mercatorUiAssembly == null) throw new NullReferenceException("MercatorController.Globals.MercatorUiAssembly is null!");
				PropertyInfo property = mercatorUiAssembly.GetType("MercatorUi.Globals").GetProperty("DatabaseName", BindingFlags.Static | BindingFlags.Public);
				databaseName = property.GetValue(null, null).ToString();
				return databaseName;
			}
		}
		internal static int N_DEC_Q
		{
			get
			{
				// The result is 0 when parameters are unset, the key is missing or the value is
				// not an integer, since TryParse leaves 0 on failure.
				if (parameters == null || !parameters.ContainsKey("N_DEC_Q")) return 0;
				int result = 0;
				int.TryParse(parameters["N_DEC_Q"], out result);
				return result;
			}
		}
		public static bool IsMercatorSelfScan
		{
			get
			{
				if (isMercatorSelfScan.HasValue) return isMercatorSelfScan.Value;
				PropertyInfo property = mercatorUiAssembly.GetType("MercatorUi.Globals").GetProperty("IsMercatorSelfScan", BindingFlags.Static | BindingFlags.Public);
				bool result = Convert.ToBoolean(property.GetValue(null, null));
				isMercatorSelfScan = result;
				return result;
			}
		}
		/// <summary>
		/// These defaults hold until InitController and UpdateParams replace them. The euro values
		/// change only when the devises query returns a row.
		/// </summary>
		static Globals()
		{
			mercatorOptions = "";
			mercatorVersion = 0;
			mercatorVersion2 = new Version("1.0");
			mercatorAppl = "";
			mercatorNomSite = "";
			FieldsStock = null;
			euroConversion = 0.02478935247732394;
			decEuro = 0;
		}
	}
}
