using System;
using System.Runtime.InteropServices;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.Drawing;
using Microsoft.Win32;


namespace  ZalvoVex
{
	/// <summary>
	/// Class for intercommunicate with Visual Foxpro under a pure .net code,
	/// works with executables compiled with MercatorCompil, and also with developpment VFP IDE
	/// Create a .net dll, ComVisible, then register-it in the Windows registry by regasm (Exemple : regasm /codebase ZalvoVex.dll)
	/// From Visual FoxPro, add a ZalvoVex object in a prg for exemple (see ZalvoVex.prg)
	/// Begin to use with :
	///      oTunnel = NEWOBJECT('ZalvoVex.Tunnel','ZalvoVex.dll')
	/// </summary>
	
	public class Tunnel
	{
		// what is on the other side of the tunnel ?
		object _FoxObject;

		// path to pict files
		public string pict_euro;    public string pict_base;
		public string pict_p;       public string pict_q;
		public string pict_cpta;

		// if we are under multi-thread environement
		IntPtr _Hwnd;
		public System.Windows.Forms.IWin32Window _screen ; 
		int thrMain_Id;

		// We need a thread for the cie console, because evalcie() can wait forever the QUIT() VFP api !
		Form frmForThread = null;

		// a flag for visualize what is app busy with
		bool _isBusy = false;
		public bool UseBeginInvoke = false;

		bool _forceSetForegroundWindow;
		IntPtr _FormTalkHwnd = IntPtr.Zero;

		// constructor for no fox object
		public Tunnel()
		{
		}
		
		// constructor mode threadless
		public Tunnel(object FoxObject) : this(FoxObject, false, System.IntPtr.Zero)
		{
		}

		// constructor mode With2ThreadsSupport
		/// <param name="FoxObject">Mercator foxpro object</param>
		/// <param name="With2ThreadsSupport">has to be true when you want the second thread to be supported, otherwise false</param>
		/// <param name="FormTalkHwnd">if With2ThreadsSupport is true, you have to specify a valid MercatorApi.ApiForm.Handle</param>
		public Tunnel(object FoxObject, bool With2ThreadsSupport, IntPtr FormTalkHwnd)
		{
			thrMain_Id = Thread.CurrentThread.ManagedThreadId;

			_FormTalkHwnd = FormTalkHwnd;
			if ((With2ThreadsSupport))
			{
				frmForThread = new ZalvoVex._framForThread();
				frmForThread.Show();
				frmForThread.Location = new Point(-10000, -10000);
			}
			_FoxObject = FoxObject;
			this.Init();
		}

		public Form ThreadForm
		{
			get { return frmForThread; }
		}

		public bool IsBusy
		{
			get { return _isBusy; }
		}

		public bool PassObject(object FoxObject)
		{
			_FoxObject = FoxObject;
			Init();
			return true;
		}

		// EvaluateExpression
		public string EvalString(string var1)
		{
			return EvalMethod("EvaluateExpression", var1).ToString();
		}

		// Evaluate an integer expression
		public int EvalInt(string var1)
		{
			return Convert.ToInt32(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate an Int64 expression
		public Int64 EvalInt64(string var1)
		{
			return Convert.ToInt64(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate a Single expression
		public Single EvalSingle(string var1)
		{
			return Convert.ToSingle(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate a Float expression
		public float EvalFloat(string var1)
		{
			return Convert.ToSingle(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate a double expression
		public double EvalDouble(string var1)
		{
			return Convert.ToDouble(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate a boolean expression
		public bool EvalBool(string var1)
		{
			return Convert.ToBoolean(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate a datetmiei expression
		public DateTime EvalDateTime(string var1)
		{
			return Convert.ToDateTime(EvalMethod("EvaluateExpression", var1));
		}

		// Evaluate an object expression
		public object EvalObject(string var1)
		{
			return EvalMethod("EvaluateExpression", var1);
		}

		// DoCmd (calls Eval after)
		public void DoCmd(string cmd)
		{
			object dummy = this.EvalMethod("DoCmd", cmd);
		}

		public void DoCmd(string cmd, bool checkLastError)
		{
			DoCmd(cmd, checkLastError, false);
		}

		// DoCmd (update lasterror() system var - useful)
		public void DoCmd(string cmd, bool checkLastError, bool forceSetForegroundWindow)
		{
			this._forceSetForegroundWindow = forceSetForegroundWindow;
			this.DoCmd(cmd);
			if (checkLastError)
			{
				String lastError = this.EvalProp("_tnlerrortext").ToString();
				if (lastError != "")
				{
					if (cmd.IndexOf("WAIT") == -1)
					{
                        // Affiche le message d'erreur
                        MercatorApi.Api.Stop((cmd.Length > 500 ? (cmd.Substring(0, 500) + "...\r\n") : cmd) + "\r\n" + lastError);
                        return;
					}
				}

				// WAIT WINDOW NOWAIT
				if (lastError != "")
				{
					// If the application fox is on another thread, and we have send a WAIT WINDOW command because
					// we just received a message that we needed to tread because of the first thread is blocked
					// so, the exception will be lost for the user, so we need another way for the user maybe actually the first thread
					// so inform it with a message box it could be a good idea.
					if (cmd.IndexOf("WAIT") > -1)
					{
						// Affiche le message d'erreur
						DialogResult d = MessageBox.Show((cmd.Length > 500 ? (cmd.Substring(0, 500) + "...\r\n") : cmd) + "\r\n" + lastError);
					}
				}
			}
		}

		public void DoCmdAsync(string cmd)
		{
			DoCmdAsync(cmd, "_tnltimer");
		}

		public void DoCmdAsync(string cmd, string timerName)
		{
			DoCmdAsync(cmd, timerName, false);
		}

		public void DoCmdAsync(string cmd, string timerName, bool forceSetForegroundWindow)
		{
			if (timerName == "")
				timerName = "_tnltimer"; // default

			if (!cmd.Contains("'"))
				cmd = timerName + ".Tag = '" + cmd + "'";
			else if (!cmd.Contains("\""))
				cmd = timerName + ".Tag = \"" + cmd + "\"";
			else
			{
				this.SetProp("_tnlerrortext", "Bad format for Main.dll.DoCmdAsync");
				return;
			}
			cmd += "\r\n" + timerName + ".Enabled = .t.";

			this._forceSetForegroundWindow = forceSetForegroundWindow;
			this.EvalMethod("DoCmd", cmd);
		}

		public object EvalMethod(string methode, string var1)
		{
			if (this.thrMain_Id != Thread.CurrentThread.ManagedThreadId && this.frmForThread != null)
			{
				if ((methode == "DoCmd") && (this._forceSetForegroundWindow))
				{
					CalvoDex.WMdll.ForceForegroundWindow(this._Hwnd);
					if (this._FormTalkHwnd != IntPtr.Zero)
						CalvoDex.WMdll.ForceForegroundWindow(this._FormTalkHwnd);

				}
				this._forceSetForegroundWindow = false;

				myDelegate dlg = new myDelegate(this.EvalMethod2);
				
				if (this.UseBeginInvoke)
				{
					this.UseBeginInvoke = false;
					return this.frmForThread.BeginInvoke(dlg, new object[] { methode, var1 });
				}
				else
					return this.frmForThread.Invoke(dlg, new object[] { methode, var1 });
			}
			else
				return this.EvalMethod2(methode, var1);
		}
		private object EvalMethod2(string methode, string var1)
		{
			this._isBusy = true;
			try
			{
				object[] parameters = new object[] { var1 };

				object returnValue = this._FoxObject.GetType().InvokeMember(methode,
					System.Reflection.BindingFlags.InvokeMethod
					, null, this._FoxObject, parameters);
				return returnValue;
			}
			finally
			{
				this._isBusy = false;
			}
		}

		// EvalMethod
		public object EvalMethod(string methode, string var1, string var2)
		{
			if (this.thrMain_Id != Thread.CurrentThread.ManagedThreadId)
			{
				if (this.frmForThread != null)
				{
					myDelegate2 dlg = new myDelegate2(this.EvalMethod3);

					if (this.UseBeginInvoke)
					{
						this.UseBeginInvoke = false;
						return this.frmForThread.BeginInvoke(dlg, new object[] { methode, var1, var2 });
					}
					else
						return this.frmForThread.Invoke(dlg, new object[] { methode, var1, var2 });
				}
			}
			return this.EvalMethod3(methode, var1, var2);
		}
		private object EvalMethod3(string methode, string var1, string var2)
		{
			this._isBusy = true;
			try
			{
				object[] parameters = new object[] { var1, var2 };

				object returnValue = this._FoxObject.GetType().InvokeMember(methode,
					System.Reflection.BindingFlags.InvokeMethod
					, null, this._FoxObject, parameters);
				return returnValue;
			}
			finally
			{
				this._isBusy = false;
			}
		}


		// EvalProp
		public object EvalProp(string var)
		{
			if (this.thrMain_Id != Thread.CurrentThread.ManagedThreadId)
			{
				if (this.frmForThread != null)
				{
					myDelegate4 dlg = new myDelegate4(this.EvalProp2);

					return this.frmForThread.Invoke(dlg, new object[] { var });
				}
			}
			return this.EvalProp2(var);
		}
		private object EvalProp2(string var)
		{
			this._isBusy = true;
			try
			{
				object returnValue;
				// get propertiy
				returnValue = this._FoxObject.GetType().InvokeMember(var,
					System.Reflection.BindingFlags.GetProperty
					, null, this._FoxObject, null);
			
				return returnValue;
			}
			finally
			{
				this._isBusy = false;
			}
		}

		// SetProp
		public object SetProp(string var, object value)
		{
			if (this.thrMain_Id != Thread.CurrentThread.ManagedThreadId)
			{
				if (this.frmForThread != null)
				{
					myDelegate5 dlg = new myDelegate5(this.SetProp2);

					return this.frmForThread.Invoke(dlg, new object[] { var, value });
				}
			}
			return this.SetProp2(var, value);
		}
		private object SetProp2(string var, object value)
		{
			this._isBusy = true;
			try
			{
				object[] parameters = new object[] { value };

				object returnValue = this._FoxObject.GetType().InvokeMember(var,
					System.Reflection.BindingFlags.SetProperty
					, null, this._FoxObject,
					parameters, null);
				return returnValue;
			}
			finally
			{
				this._isBusy = false;
			}
		}

		// *** MemFile manager ***
		private Object GetMemFileProperty(string MemFile, string Var)
		{
			return this.EvalMethod("GetMemFileProperty", MemFile, Var);
		}

		public string MemFileReadString(string MemFile, string Var)
		{
			object o;
			o = this.GetMemFileProperty(MemFile, Var);
			if ((o == null) || (o == DBNull.Value) || (!(o is string)))
				return "";

			string s;
			s = o.ToString();
			return s;
		}

		public Int32 MemFileReadInt32(string MemFile, string Var)
		{
			Object o;
			Int32 i;

			o = this.GetMemFileProperty(MemFile, Var);
			if ((o == null) || (o == DBNull.Value))
				return 0;

			i = 0;
			Int32.TryParse(o.ToString().Trim(), out i);
			return i;
		}

		public Int16 MemFileReadInt16(string MemFile, string Var)
		{
			Object o;
			Int16 i;

			o = this.GetMemFileProperty(MemFile, Var);
			if ((o == null) || (o == DBNull.Value))
				return 0;

			i = 0;
			Int16.TryParse(o.ToString().Trim(), out i);
			return i;
		}

		public Boolean MemFileReadBoolean(string MemFile, string Var)
		{
			object o;
			o = this.GetMemFileProperty(MemFile, Var);
			if ((o == null) || (o == DBNull.Value) || (!(o is Boolean)))
				return false;
			return Convert.ToBoolean(o);
		}


		// *** VFP2XML helperfunctions ***

		/// <summary>
		/// Loads an alias containing complex types from a DataSet object with a 
		/// single table.
		/// </summary>
		/// <param name="l_alias"></param>
		/// <returns>DataSet</returns>
		public DataTable DataTableFromXml(string l_alias)
		{
			return this.DataSetFromXml(l_alias).Tables[0];
		}

		/// <summary>
		/// Loads an alias containing complex types from a data set.
		/// This method is required for complex types and is used by DataTableFromXml.
		/// </summary>
		/// <param name="l_alias"></param>
		/// <returns></returns>
		public DataSet DataSetFromXml(string l_alias)
		{
			object o;
			string s;
			o = this.EvalMethod("XMLToCursor", l_alias);
			s = o.ToString();

			System.IO.StringReader r;
			r = new System.IO.StringReader(s);
			DataSet ds;
			ds = new DataSet();

			try
			{
				ds.ReadXml(r);
			}
			catch (Exception ex)
			{
				MercatorApi.Api.Stop(ex.Message);
			}
			r.Dispose();
			return ds;
		}

		/// <summary>
		/// Loads multiple aliases as DataTables into an empty DataSet.
		/// </summary>
		/// <returns></returns>
		public DataSet DataSetFromXml(string[] les_alias)
		{
			int i;
			DataSet ds;
			DataTable t;

			ds = this.DataSetFromXml(les_alias[0]);

			for (i = 1; i < les_alias.Length; i++)
			{
				t = DataTableFromXml(les_alias[i]);
				if (t != null)
					ds.Tables.Add(t.Copy());
			}

			return ds;
		}

		/// <summary>
		/// Loads a base cursor and an additional alias as a second DataTable.
		/// </summary>
		/// <param name="l_alias1"></param>
		/// <param name="l_alias2"></param>
		/// <returns></returns>
		public DataSet DataSetFromXml(string l_alias1, string l_alias2)
		{
			DataSet ds;

			ds = this.DataSetFromXml(l_alias1);
			if (ds != null)
				ds.Tables.Add(DataTableFromXml(l_alias2).Copy());

			return ds;
		}

		/// <summary>
		/// Loads a base cursor and an additional alias as a second DataTable.
		/// </summary>
		/// <param name="l_alias1"></param>
		/// <param name="l_alias2"></param>
		/// <param name="l_alias3"></param>
		/// <returns></returns>
		public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3)
		{
			DataSet ds;

			ds = this.DataSetFromXml(l_alias1, l_alias2);
			if (ds != null)
				ds.Tables.Add(DataTableFromXml(l_alias3).Copy());

			return ds;
		}

		/// <summary>
		/// Loads a base cursor and an additional alias as a second DataTable.
		/// </summary>
		/// <param name="l_alias1"></param>
		/// <param name="l_alias2"></param>
		/// <param name="l_alias3"></param>
		/// <param name="l_alias4"></param>
		/// <returns></returns>
		public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3, string l_alias4)
		{
			DataSet ds;

			ds = this.DataSetFromXml(l_alias1, l_alias2, l_alias3);
			if (ds != null)
				ds.Tables.Add(DataTableFromXml(l_alias4).Copy());

			return ds;
		}

		/// <summary>
		/// Loads a base cursor and an additional alias as a second DataTable.
		/// </summary>
		/// <param name="l_alias1"></param>
		/// <param name="l_alias2"></param>
		/// <param name="l_alias3"></param>
		/// <param name="l_alias4"></param>
		/// <param name="l_alias5"></param>
		/// <returns></returns>
		public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3, string l_alias4, string l_alias5)
		{
			DataSet ds;

			ds = this.DataSetFromXml(l_alias1, l_alias2, l_alias3, l_alias4);
			if (ds != null)
				ds.Tables.Add(DataTableFromXml(l_alias5).Copy());

			return ds;
		}

		/// <summary>
		/// Passes a DataTable to an alias.
		/// </summary>
		/// <param name="dt">DataTable to send</param>
		/// <param name="l_alias">The Alias name to use for the cursor.</param>
		/// <param name="primaryKey">The name of the primary key in the DataTable to use the find the corresponding cursor rows</param>
		public string DataTableToCursorCmd(DataTable dt, string l_alias, string primaryKey)
		{
			bool hasChanged = false;
			string cmd = "SCAN FOR ALLTRIM(que_Mercator) ==" + l_alias + "\r";

			cmd += "SCATTER MEMO NAME oRecord\r";
			cmd += "ENDSCAN\r";
			cmd = cmd + "SELECT " + l_alias + "\r";
			foreach (DataRow dr in dt.Rows)
			{
				if (dr.RowState == DataRowState.Modified)
				{
					hasChanged = true;

					String wPrimarykey = "";
					string wupdates = "REPLACE ";

					foreach (DataColumn dc in dt.Columns)
					{
						
						if (dc.ColumnName.ToUpper() == primaryKey.ToUpper())
						{
							wPrimarykey = dr[dc.ColumnName].ToString();
						}
						else if (dc.DataType == typeof(string))
						{
							wupdates += (wupdates == "REPLACE " ? "" : ", ") 
								+ dc.ColumnName + " WITH \"" 
								+ dr[dc.ColumnName].ToString().Replace("\"", "\"\"") 
								+ "\"";
						}
					} // each dc in dt.Columns...
					wupdates = string.Format("LOCATE FOR {0} == \"{1}\"\r\n", primaryKey, wPrimarykey.Replace("\"", "\"\"")) + wupdates;

					cmd += wupdates + "\r\n";
				}
			} // each dr in dt.Rows...
			cmd += "GO TOP\r";
			if (!hasChanged)
				return "";

			return cmd;
		}

		/// <summary>
		/// Passes a DataTable to an alias.
		/// </summary>
		/// <param name="dt">DataTable to send</param>
		/// <param name="l_alias">The Alias name to use for the cursor.</param>
		/// <param name="primaryKey">The name of the primary key in the DataTable to use the find the corresponding cursor rows</param>
		public void DataTableToCursor(DataTable dt, string l_alias, string primaryKey)
		{
			string cmd = this.DataTableToCursorCmd(dt, l_alias, primaryKey);
			if (cmd == "")
				return;
			this.DoCmd(cmd);

			// déclenche l'exception
			String lastError = this.EvalProp("_tnlerrortext").ToString();
			if (lastError!="")
				MercatorApi.Api.Stop(lastError);
		}

		public void DataSetToCursor(DataSet ds, string[] les_alias, string[] primaryKeys)
		{
			if (ds.Tables.Count != les_alias.Length || ds.Tables.Count != primaryKeys.Length)
				throw new System.ApplicationException("The number of tables, aliases and primary keys must be the same.");

			string cmd = "";
			Int32 i = 0;
			foreach (DataTable dt in ds.Tables)
			{
				cmd += this.DataTableToCursorCmd(dt, les_alias[i], primaryKeys[i]);
				i++;
			}
			if (cmd == "")
				return;
			this.DoCmd(cmd);

			// déclenche l'exception
			String lastError = this.EvalProp("_tnlerrortext").ToString();
			if (lastError != "")
				MercatorApi.Api.Stop(lastError);
		}

		/// <summary>
		/// Test the method DataTableToNewCursor XML DTD
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="l_alias"></param>
		/// <returns></returns>
		public bool DataTableToNewCursor(DataTable dt, string l_alias)
		{
			string tmpFile;
			tmpFile = MercatorApi.Api.TmpFilename();
			string data = MercatorApi.Api.DataTableToXmlString(dt);
			data = data.Replace("type='numeric'", "type='double'");
			data = data.Replace("type=\"numeric\"", "type='double'");
			MercatorApi.Api.StrToFile(data, tmpFile);
			string cmd = string.Format("xml('{0}',4) as {1}", tmpFile, l_alias);
			this.DoCmd(cmd);
			File.Delete(tmpFile);
			
			// déclenche l'exception
			String lastError = this.EvalProp("_tnlerrortext").ToString();
			if (lastError != "")
			{
				MercatorApi.Api.Stop(lastError);
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Scatters a DataRow to memory variables.
		/// </summary>
		/// <param name="dr">DataRow to send</param>
		public void ScatterMemVar(DataRow dr)
		{
			ScatterMemVar(dr, null, null);

		}
		
		/// <summary>
		/// Scatters a DataRow to memory variables.
		/// </summary>
		/// <param name="dr">DataRow to send</param>
		/// <param name="cmdBefore">Command to run before the assignments</param>
		/// <param name="cmdAfter">Command to run after the assignments</param>
		public void ScatterMemVar(DataRow dr, string cmdBefore, string cmdAfter)
		{
			StringBuilder cmd = new StringBuilder((MercatorApi.Api.IsNull(cmdBefore) != "" ? cmdBefore + "\r\n" : "")
				+ "SET TALK OFF\r\n");

			foreach (DataColumn dc in dr.Table.Columns)
			{
				if (dc.DataType == typeof(string))
				{
					if ((dr[dc].ToString().Contains("\"") || dr[dc].ToString().Contains("\r") || dr[dc].ToString().Contains("\n") || dr[dc].ToString().Length > 200))
					{
						//DataTableToNewCursor and DataTableToCursor doesn't support string contain openning quote!
						string Ftmp;
						Ftmp = MercatorApi.Api.TmpFilename();
						MercatorApi.Api.StrToFile(dr[dc].ToString(), Ftmp);
						cmd.AppendFormat("{0} = FILETOSTR('{1}')\r\n", dc.ColumnName, Ftmp);
						cmd.AppendFormat("ERASE ('{0}')\r\n", Ftmp);
						continue;
					}
				}

				if (dc.DataType == typeof(string))
					cmd.AppendFormat("{0} = \"{1}\"\r\n", dc.ColumnName, MercatorApi.Api.UnquoteFox(dr[dc].ToString()));
				else if (dr.IsNull(dc) && (dc.DataType == typeof(Boolean) || dc.DataType == typeof(DateTime)))
					cmd.AppendFormat("{0} = .NULL.\r\n", dc.ColumnName);
				else if (dc.DataType == typeof(Boolean))
				{
					cmd.AppendFormat("{0} = {1}\r\n", dc.ColumnName
						, Convert.ToBoolean(dr[dc]) ? ".T." : ".F."
						);
				}
				else if (dc.DataType == typeof(DateTime))
				{
					DateTime d;
					d = Convert.ToDateTime(dr[dc]);
					cmd.AppendFormat("{0} = DATETIME({3}, {2}, {1}, {4}, {5}, {6})\r\n", dc.ColumnName, d.Day, d.Month, d.Year, d.Hour, d.Minute, d.Second);
				}
				else if (dc.DataType == typeof(byte) || dc.DataType == typeof(Int16) || dc.DataType == typeof(Int32) || dc.DataType == typeof(Int64) || dc.DataType == typeof(float) || dc.DataType == typeof(double) || dc.DataType == typeof(decimal))
				{
					cmd.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} = {1}\r\n", dc.ColumnName, dr[dc]);
				}
			} // each dc in dt.Columns...
			if (MercatorApi.Api.IsNull(cmdAfter) != "")
				cmd.Append(cmdAfter);

			this.DoCmd(cmd.ToString(), true);
		}

		/// <summary>
		/// internal method for Initialize object.
		/// </summary>
		private void Init()
		{
			pict_euro = MercatorApi.Api.ConvertMask(EvalMethod("EvaluateExpression", "PictSysDevises()").ToString());
			pict_base = MercatorApi.Api.ConvertMask(this.EvalMethod("EvaluateExpression", "PictSysDeviseBase()").ToString());
			pict_p = MercatorApi.Api.ConvertMask(this.EvalMethod("EvaluateExpression", "PictValPriceRev()").ToString());
			pict_q = MercatorApi.Api.ConvertMask(this.EvalMethod("EvaluateExpression", "PictValQtPrice()").ToString());
			pict_cpta = MercatorApi.Api.ConvertMask(this.EvalMethod("EvaluateExpression", "PictValAmountCompta()").ToString());

			this._Hwnd = (System.IntPtr)EvalInt("_windowsfox.hWnd");
			this._screen = new WindowWrapper(this._Hwnd);
		}

		private delegate object myDelegate(string methode, string var1);
		private delegate object myDelegate2(string methode, string var1, string var2);
		private delegate object myDelegate4(string var);
		private delegate object myDelegate5(string var, object value);

	}
}
