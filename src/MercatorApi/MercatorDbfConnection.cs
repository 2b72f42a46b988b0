/*
 * Opens an OleDb connection through the VFPOLEDB provider on a data folder, after checking that
 * the folder holds MercatorHistory.mdb. Failures set LastError instead of throwing and leave
 * Connection null or unopened.
 */
using System;

namespace MercatorApi
{
	public class MercatorDbfConnection : IDisposable
	{
		private System.Data.OleDb.OleDbConnection	cnOleDb;
		private string								cLastError = "";

		public MercatorDbfConnection(string RepData)
		{
            // The file only marks a valid folder and is not opened here.
            if (!System.IO.File.Exists(Api.AddBS(RepData) + "MercatorHistory.mdb"))
            {
                cLastError = "Le repertoire " + Api.AddBS(RepData) + "n'est pas un repertoire pour les fichiers DBF valide";
                return;
            }


            string cs = "Provider=VFPOLEDB.1;Data Source=" + Api.AddBS(RepData) + ";";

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
            get { return cnOleDb; }
        }

        public string LastError
        {
            get { return cLastError; }
        }

        #region IDisposable Membres

        public void Dispose()
        {
            // Close errors are ignored so Dispose still runs. When the constructor failed early,
            // cnOleDb is null and nothing is released.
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
