/*
 * Presents a DataTable of stock rows as a collection of STOCK objects, with a new STOCK wrapped
 * around a row on each enumeration or index access. The string indexer trims the id and searches
 * the table case-insensitively. If the id is not found, it queries the database and imports a
 * found row into the table as a cache. It also records ids the database lacks so they are not
 * queried again. Lookups and imports lock the DataTable.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using TorlevikApi;
using ValreZo;
using mcmap = TorlevikController.Globals;

namespace PelnoVik
{
    public class STOCK_Collection : RecordsCollection, System.Collections.Generic.IEnumerable<STOCK>
    {
        /// <summary>
        /// Shared blank STOCK returned for every missing id, built once from a new row of the first
        /// empty query result.
        /// </summary>
        private STOCK _stockNoRecord;
        /// <summary>
        /// Ids already known to be absent from the database; nothing in this class removes them.
        /// </summary>
        private ConcurrentBag<string> _stockMissing;

        public STOCK_Collection(DataTable dataTable) : base(dataTable)
        {
            this._stockNoRecord = null;
            this._stockMissing = new System.Collections.Concurrent.ConcurrentBag<string>();
        }

        System.Collections.Generic.IEnumerator<STOCK> System.Collections.Generic.IEnumerable<STOCK>.GetEnumerator()
        {
            foreach (DataRow dataRow in base.DataTable.Rows)
                yield return new STOCK(dataRow);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (DataRow dataRow in base.DataTable.Rows)
                yield return new STOCK(dataRow);
        }

        public STOCK this[int i]
        {
            get { return new STOCK(base.DataTable.Rows[i]); }
        }

        public STOCK this[string s_id]
        {
            get
            {
                string s_id_ = s_id;
                // Trailing spaces are trimmed because the id is sent as Char and cached ids are
                // right-trimmed, so "AB  " matches "AB".
                s_id_ = s_id_.TrimEnd();

                // check stock by cache
                STOCK r_stock;
                lock (base.DataTable) { r_stock = this.FirstOrDefault(s => s_id_.Equals(s.S_ID, StringComparison.InvariantCultureIgnoreCase)); }
                // The database is queried only on a cache miss, when a current global stock
                // collection exists and the id is not already marked missing.
                if (r_stock == null && mcmap.CurrentStockCollection != null && _stockMissing.Contains(s_id_) == false)
                {
                    string stkFields = TorlevikController.Globals.CurrentStockCollection.SigStockFieldsListForSelectRtrimNoBytes;
                    if (stkFields != null)
                    {
                        // check stock by database
                        DataSet ds = Api.Zselect(mcmap.CurrentConnectionStringSalesman(), string.Format("select {0} from STOCK (NOLOCK) where s_id=@s_id", stkFields), new TorlevikSqlParam("@s_id", s_id_, SqlDbType.Char));
                        // When Zselect returns null, r_stock stays null and the method returns
                        // null.
                        if (ds != null)
                        {
                            if (ds.Tables[0].Rows.Count == 0) // not found
                            {
                                this._stockMissing.Add(s_id_); // mark as missing
                                if (this._stockNoRecord == null)
                                {
                                    // NewRow gives a row with the query's columns that is not
                                    // attached to any table.
                                    DataRow dr = ds.Tables[0].NewRow();
                                    Api.DataRowResetContent(dr);
                                    this._stockNoRecord = new STOCK(dr);
                                }

                                r_stock = _stockNoRecord;
                            }
                            else // found
                            {
                                // The id is trimmed before caching so that later lookups and the
                                // duplicate check below compare unpadded values.
                                ds.Tables[0].Rows[0]["s_id"] = ds.Tables[0].Rows[0]["s_id"].ToString().TrimEnd();
                                r_stock = new STOCK(ds.Tables[0].Rows[0]);
                                lock (base.DataTable)
                                {
                                    // This re-check runs under the lock because another caller may
                                    // have imported the same id since the first search. Any
                                    // ImportRow exception is ignored, and the found stock is still
                                    // returned.
                                    if (base.DataTable.RowsEnumerable(dr => dr["s_id"].Equals(ds.Tables[0].Rows[0]["s_id"])).Any() == false)
                                    {
                                        try
                                        {
                                            base.DataTable.ImportRow(ds.Tables[0].Rows[0]); // cache
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else if (r_stock == null && _stockNoRecord != null && _stockMissing.Contains(s_id_))
                {
                    // An id already marked missing returns the shared blank once it exists; any
                    // other miss returns null.
                    r_stock = _stockNoRecord;
                }

                return r_stock;
            }
        }

        public void Remove(System.Func<STOCK, bool> predicate)
        {
            // ToArray collects the matches first, because removing rows while enumerating the
            // table would break the enumeration.
            foreach (STOCK stockAllflag in this.Where<STOCK>(predicate).ToArray())
                base.DataTable.Rows.Remove(stockAllflag.DataRow);
        }
    }
}
