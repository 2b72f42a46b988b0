/*
 * Base class for payment terminal drivers, plus static helpers that find every subclass in this
 * assembly by reflection and call public static methods looked up by name on each. InitAllPayTerm
 * ties them together: it concatenates each driver's init SQL, runs it once, and hands each
 * driver's Init the result table its query produced. An exception in one driver's static method is
 * swallowed so the other drivers still run. Instances carry enable state, deposit flags and a
 * self-scan flag that only one calling assembly may set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

using System.Xml.Serialization;
using MercatorApi;
using MercatorController;
using PelnoVik;
using static MercatorApi.Api;
using static MercatorController.Globals;

namespace ZenmeRio
{
	public abstract class PayTerm : IDisposable
	{
		private bool _enabled = false;
		protected bool readyForBankDeposit = false;
		protected bool readyForLocalComputer = false;
		protected string lastMode = "";
        private bool inSelfScan = false;


		protected PayTerm()
		{
		}

		public abstract string Lib { get; }

		public bool InSelfScan
		{
			get { return inSelfScan; }
			set
			{
				// Compares the full name of the calling assembly and throws ApplicationException
				// for any other caller; reading is open to all.
				if(Assembly.GetCallingAssembly().FullName != "MercatorSelfScan, Version=1.0.0.0, Culture=neutral, PublicKeyToken=80b8d2685cf5c079")
                    throw new ApplicationException("Property PayTerm.InSelfScan is for MercatorSelfScan only!");
				inSelfScan = value;
            }
		}


		public abstract RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev,
				DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue);

		public abstract string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate,
				IBillingEngine billingEngine, int i_paiem);

		public abstract bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type);

		public abstract bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount);

		public abstract List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2 = null);

		public abstract void ToolsMenu(IMenuElement parentMenu);

		public abstract void AfterLogin();

		public abstract void AfterLogoff();

        /// <summary>
        /// Raises OnEnabledChanged only when the value actually changes; outside code reads
        /// Enabled, which has no setter.
        /// </summary>
        protected bool enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				bool temp = _enabled;
				_enabled = value;
				if (temp != value)
					OnEnabledChanged();
			}
		}

		public bool Enabled
		{
			get
			{
				return _enabled;
			}
		}

		public bool ReadyForBankDeposit
		{
			get
			{
				return readyForBankDeposit;
			}
			set
			{
				readyForBankDeposit = value;
			}
		}

		public bool ReadyForLocalComputer
		{
			get
			{
				return readyForLocalComputer;
			}
			set
			{
				readyForLocalComputer = value;
			}
		}


		public string LastMode
		{
			get
			{
				return lastMode;
			}
		}

		public virtual string PiedVField
		{
			get
			{
				return Lib;
			}
		}

		public virtual void Dispose()
		{ }

		public virtual void OnEnabledChanged()
		{
		}

		static List<string> allPayTerms;

		public static List<string> AllPayTerms
		{
			get
			{
				try
				{
					// Built once and cached. Each name is the type name without its first seven
					// characters, upper-cased, so PayTermAbc gives "ABC". PayTermPenguin is left
					// out and a fixed name is appended in its place. If anything throws, an empty
					// list is returned and nothing is cached, so the next call tries again.
					if (allPayTerms is null)
					{
						allPayTerms = AllPayTermsType.Where(t => t != typeof(PayTermPenguin)).Select(t => t.Name.Substring(7).ToUpper()).ToList();
						allPayTerms.Add("PENGUINPAYTERM");
					}
					return allPayTerms;
				}
				catch
				{ }
				return new List<string>();
			}
		}

		static List<Type> allPayTermsType;

		public static List<Type> AllPayTermsType
		{
			get
			{
				try
				{
					if(allPayTermsType is null)
					{
						// IsSubclassOf also matches indirect and abstract subclasses.
						allPayTermsType = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsSubclassOf(typeof(PayTerm))).ToList() ;
					}
					return (allPayTermsType);
				}
				catch
				{ }
				return new List<Type>();
			}
		}

		public static void SetPiedToZeros(DataRow PIEDS)
		{
			foreach (string typ in AllPayTerms)
				if(PIEDS.Table.Columns.Contains(typ))
					if (PIEDS[typ].ToString() == "")
						PIEDS[typ] = "000000000 ";
		}

		public static void SetPiedToEmpty(DataRow PIEDS)
		{
			foreach (string typ in AllPayTerms)
				if (PIEDS.Table.Columns.Contains(typ))
					if (!PIEDS.Table.Columns[typ].ReadOnly)
						PIEDS[typ] = "";
		}

		public static List<string> NameOfParamsPayterm()
		{
			List<string> allNames = new List<string>();
			foreach (Type popType in AllPayTermsType)
			{
				// GetMethod by name alone finds only public methods; types without the method are
				// skipped, and an exception drops only that type's entry.
				MethodInfo MInfo = popType.GetMethod("NomParams");
				if (MInfo != null)
				{
					try
					{
						object result = MInfo.Invoke(MInfo, null);
						if (!string.IsNullOrWhiteSpace(result.ToString()))
							allNames.Add(result.ToString());
					}
					catch
					{ }
				}
			}
			return allNames;
		}

		public static List<string[]> PerformUpdateAnyTableAllPayTerm()
		{
			List<string[]> retour = new List<string[]>();

			foreach (Type popType in AllPayTermsType)
			{
				MethodInfo MInfo = popType.GetMethod("PerformUpdateAnyTable");
				if (MInfo != null)
				{
					try
					{
						object result = MInfo.Invoke(null, null);
						retour.AddRange((List<string[]>)result);
					}
					catch
					{ }
				}
			}

			return retour;
		}

		public static Dictionary<string, string> AddParamPosAllPayTerm()
		{
			Dictionary<string, string> dRetour = new Dictionary<string, string>();
			foreach (Type popType in AllPayTermsType)
			{
				MethodInfo MInfo = popType.GetMethod("AddParamPos");
				if (MInfo != null)
				{

					try
					{
						object result = MInfo.Invoke(null, null);
						foreach (KeyValuePair<string, string> kvp in (Dictionary<string, string>)result)
						{
							// Add throws on a key an earlier driver already used; the catch then
							// skips the rest of this driver's entries but keeps those already
							// added.
							dRetour.Add(kvp.Key, kvp.Value);
						}
					}
					catch
					{ }
				}
			}

			return dRetour;
		}

		public static string PerformUpdateAllPayTerm()
		{
			StringBuilder returnedString = new StringBuilder();
			foreach (Type popType in AllPayTermsType)
			{
				MethodInfo MInfo = popType.GetMethod("PerformUpdate");
				if (MInfo != null)
				{
					try
					{
						returnedString.AppendLine(MInfo.Invoke(null, null).ToString());
					}
					catch
					{ }
				}
			}
			return returnedString.ToString();
		}

		static string ReqSqlForInitAllPayTerm()
		{
			StringBuilder returnedString = new StringBuilder();
			foreach (Type popType in AllPayTermsType.OrderBy(t=>t.Name))
			{
				MethodInfo MInfo = popType.GetMethod("ReqSqlForInit");
				if (MInfo != null)
				{
					try
					{
						returnedString.AppendLine(MInfo.Invoke(null, null).ToString());
					}
					catch
					{ }
				}
			}
			string retour = returnedString.ToString();
			return retour;
		}

		/// <summary>
		/// Returns null when no driver supplies SQL or the query returns no DataSet. Queries were
		/// built in ascending name order; here drivers are visited in descending order and each
		/// takes the last remaining table. So drivers A, B and C with tables 0, 1 and 2 pair as
		/// C–2, B–1, A–0. The pairing holds only if each query yields exactly one table and every
		/// such driver has Init.
		/// </summary>
		public static List<PayTerm> InitAllPayTerm()
		{
			string reqSql = ReqSqlForInitAllPayTerm();
			if(string.IsNullOrWhiteSpace(reqSql))
				return null;
			DataSet ds = Zselect(RepData, reqSql);
			if(ds is null)
				return null;
			TrimEndDataSet(ds);
			List<PayTerm> retour = new List<PayTerm>();
			foreach (Type popType in AllPayTermsType.OrderByDescending(t=>t.Name))
			{
				MethodInfo MInfo = popType.GetMethod("Init");
				if (MInfo != null)
				{
					try
					{
						DataTable table = ds.Tables[ds.Tables.Count - 1];
						ds.Tables.Remove(table);
						retour.Add((PayTerm)MInfo.Invoke(null, new object[] { table }));
					}
					catch
					{ }
				}
			}
			return retour;
		}

	}

	/// <summary>
	/// One entry of the list a driver returns from ChangeCmdSqlHiscaiss.
	/// </summary>
	public class PayTermHisCaiss
	{
		public int TypePaiem;
		public string NomCol;
		public string ValCol;
		public bool Cancel;
	}
}
