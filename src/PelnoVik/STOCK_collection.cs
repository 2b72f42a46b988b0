/*
 * Presents a stock table as STOCK records and finds one by code. It searches the rows already held
 * first; then, if a UI context exists, it queries the database and imports the found row into the
 * table. Codes the query finds absent are remembered so they are not queried again, and each such
 * miss returns one shared reset record.
 */
using MercatorApi;
using MercatorController;
using ValreZo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;

namespace PelnoVik
{
    public class STOCK_Collection : RecordsCollection, IEnumerable<STOCK>
    {
        #region constructor

        public STOCK_Collection(DataTable dataTable) : base(dataTable) { }

        /// <summary>
        /// Each enumeration wraps every row in a new STOCK, so the code lookup allocates one
        /// wrapper per row it scans.
        /// </summary>
        IEnumerator<STOCK> IEnumerable<STOCK>.GetEnumerator() { foreach (DataRow dr in DataTable.Rows) yield return new STOCK(dr); }
        IEnumerator IEnumerable.GetEnumerator() { foreach (DataRow dr in DataTable.Rows) yield return new STOCK(dr); }

        #endregion

        #region indexer

        public STOCK this[int i] { get => new STOCK(DataTable.Rows[i]); }

        private STOCK notFoundStock = null;

        private ConcurrentBag<String> noHopeNotFoundS_ID = new ConcurrentBag<String>();
        public STOCK this[String s_id]
        {
            get
            {
                // Example: "A1  " becomes "A1", which matches S_ID "a1" because case is ignored.
                s_id = s_id.TrimEnd();
                STOCK res;
                lock (this.DataTable) { res = this.FirstOrDefault(s => s_id.Equals(s.S_ID, StringComparison.InvariantCultureIgnoreCase)); }
                if ((null == res) && (null != Globals.MercatorUi) && !this.noHopeNotFoundS_ID.Contains(s_id))
                {
                    var sQueryFields = Globals.MercatorUi.SigStockFieldsListForSelectRtrimNoBytes;
                    if (null != sQueryFields)
                    {
                        var ds = Api.Zselect(
                            Globals.RepData, $"select {sQueryFields} from STOCK (NOLOCK) where s_id=@s_id",
                            new MercatorApi.MercatorSqlParam("@s_id", s_id, SqlDbType.Char));

                        // A null result records nothing, so null is returned now and the same code
                        // is queried again on the next lookup.
                        if (null != ds)
                        {
                            if (0 == ds.Tables[0].Rows.Count)
                            {
                                this.noHopeNotFoundS_ID.Add(s_id);
                                if (null == this.notFoundStock)
                                {
                                    var newRow = ds.Tables[0].NewRow();
                                    Api.DataRowResetContent(newRow);
                                    this.notFoundStock = new STOCK(newRow);
                                }
                                res = this.notFoundStock;
                            }
                            else
                            {
                                // Trimmed so the Equals check below, and later in-memory lookups,
                                // compare against the code without trailing spaces.
                                ds.Tables[0].Rows[0]["s_id"] = ds.Tables[0].Rows[0]["s_id"].ToString().TrimEnd();
                                res = new STOCK(ds.Tables[0].Rows[0]);

                                // Add row only if not exists
                                lock (this.DataTable)
                                {
                                    // The lock makes the check and the import one step, so two
                                    // threads loading the same code add it once. Import errors are
                                    // swallowed, and the record is still returned.
                                    if (!this.DataTable.RowsEnumerable(dr => dr["s_id"].Equals(ds.Tables[0].Rows[0]["s_id"])).Any())
                                    {
                                        try { this.DataTable.ImportRow(ds.Tables[0].Rows[0]); }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
                else if ((null == res) && (null != this.notFoundStock) && (this.noHopeNotFoundS_ID.Contains(s_id)))
                {
                    res = this.notFoundStock;
                }
                return res;
            }
        }

        /// <summary>
        /// Matches are copied with ToArray first, because removing rows while still enumerating
        /// DataTable.Rows would break the enumeration.
        /// </summary>
        public void Remove(Func<STOCK, bool> predicate) { foreach (var stk in this.Where(predicate).ToArray()) DataTable.Rows.Remove(stk.DataRow); }

        #endregion
    }
}
