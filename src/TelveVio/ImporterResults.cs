/*
 * Pairs an import's error text with its DataTable. The constructor is the only place either value
 * is set, and both are exposed read-only. Importer's XML path gives a null table on failure.
 */
using System;
using System.Data;

namespace TelveVio
{
	public class ImporterResults
    {
        #region Constructor
        public ImporterResults ( String lastError, DataTable result )
        {
            _lastError = lastError;
            _result = result;
        }
        #endregion

        #region Public Property
        public String LastError
        {
            get { return _lastError; }
        }
        public DataTable Result
        {
            get { return _result; }
        }
        #endregion

        private String _lastError;
        private DataTable _result;
    }
}
