/*
 * Opens a password-protected Jet database whose path, user and password pieces are read from files
 * in a data folder, and wraps an OleDb parameter named by Api.Ident(). The constructor does not
 * throw for a bad folder or a failed open. It stores a French message in LastError and returns,
 * leaving Connection null or unopened, so callers must check LastError before use. Dispose closes
 * and then disposes the connection.
 */
using System;

namespace MercatorApi
{
	public class MercatorDbParam
	{
        public System.Data.OleDb.OleDbParameter pOleDb;

       public MercatorDbParam(object value, System.Data.OleDb.OleDbType type) 
        {
            pOleDb = new System.Data.OleDb.OleDbParameter(Api.Ident(), type);
            pOleDb.Value = value;
        }
        public MercatorDbParam(object value, System.Data.OleDb.OleDbType type, int size) 
        {
            pOleDb = new System.Data.OleDb.OleDbParameter(Api.Ident(), type, size);
            pOleDb.Value = value;
        }

	}

	public class MercatorDbConnection : IDisposable
	{
		private System.Data.OleDb.OleDbConnection	cnOleDb;
		private string								cLastError = "";

		public MercatorDbConnection(string RepData)
		{
            RepData = Api.AddBS(RepData);
            // Mercator.mdb is read as text, and whether it exists decides if the folder is valid.
            if (!System.IO.File.Exists(RepData + "Mercator.mdb")){
                cLastError = "Le repertoire " + RepData + "n'est pas un repertoire de données valide";
                return;
            }

            string txt     = Api.FileToStr(RepData + "Mercator.mdb");
			// The server path and the user ID are the text between fixed markers in that file. An
			// empty result after trimming rejects the file.
			string svr		= Api.StrExtract(txt,"D46C4D25-4D89-11d3-AC3C-00104B60FCAE","0A0A0A0A" ).Trim();
			if (svr == "")
			{
				cLastError = "Le fichier " + RepData  + "Mercator.mdb n'est pas un fichier de données valide";
				return;
			}
			string uid		= Api.StrExtract(txt,"59D68007-B12A-11D5-974E-506D48000000","0A0A0A0A" ).Trim();
			if (uid == "")
			{
				cLastError = "Le fichier " + RepData  + "Mercator.mdb n'est pas un fichier de données valide";
				return;
			}
			string  upwd     =  "";
			// The optional mercator.bor adds a suffix taken between characters 1 and 0. Without it
			// the suffix is empty.
			if (System.IO.File.Exists(RepData + "mercator.bor"))
			{
				txt     = Api.FileToStr(RepData + "mercator.bor");
				upwd	= Api.StrExtract(txt,Api.Chr(1),Api.Chr(0) );
			}

			string cs;
			string s1 = uid;

            string t = cs = "Provider=Microsoft.Jet.OLEDB.4.0" + ";Data Source=" + svr + ";" + "Jet OLEDB:Database User ID=" + uid + ";User ID=" + uid + ";Password=";
            string s = Api.CryptStr(s1, Api.Chr(1) + Api.Chr(2) + Api.Chr(1) + Api.Chr(0) + Api.Chr(1) + Api.Chr(2) + Api.Chr(4)+ Api.Chr(0) + Api.Chr(2) + Api.Chr(1));

			// The password is the user ID run through Api.CryptStr with a fixed key, with CR and
			// LF stripped and the suffix appended, all inside double quotes.
			cs = t + Api.Chr(34) + s.Replace("\r","").Replace("\n","") + upwd + Api.Chr(34); 


			try
			{
				cnOleDb = new System.Data.OleDb.OleDbConnection(cs);
				cnOleDb.Open();

			} 
			
			catch (System.Data.OleDb.OleDbException e)
			{
				cLastError = "Impossible d'ouvrir la connection : " + e.Message;
			}
			catch (System.Exception e)
			{
                cLastError = "Impossible d'ouvrir la connection : " + e.Message;
            }

		}

        public System.Data.OleDb.OleDbConnection Connection
        {
            get{ return cnOleDb;}
        }

        public string LastError
        {
            get { return cLastError; }
        }

        #region IDisposable Membres

        public void Dispose()
        {
            // Close errors are swallowed so the connection is still disposed.
            if (cnOleDb != null)
            {
                try
                {
                    cnOleDb.Close();
                    
                }
                catch (System.Exception)
                {
                }

                cnOleDb.Dispose();
            }
        }

        #endregion
    }
}
