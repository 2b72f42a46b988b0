/*
 * Describes one column of a data-bound grid: header text and CSS, sorting state, optional anchor
 * and click handler, and how each cell's text is taken from a DataRow. Cell text comes from a
 * settable delegate, falling back to reading the DataMember field, and Clone copies every setting
 * into a new column.
 */
using System.Data;

namespace SyteRia
{
    public class GridColumn
    {
        /// <summary>
        /// Backing field for GetValue; null means no custom extractor was set.
        /// </summary>
        internal Delegates.DelegateStringDataRow getValue;

        #region Public properties
        public string DataMember { get; set; }
        public string OrderByWhenDifferentFromDataMember { get; set; }//optional
        public string HeaderText { get; set; }
        public string HeaderCssClass { get; set; }
        public string CssClass { get; set; }
        public Delegates.DelegateStringDataRow CssClassPerRow { get; set; }
        public bool Sortable { get; set; }
        public enum SortEnum { Asc, Desc , _none };
        public SortEnum CurrentSort { get; set; }
        public string ThTdStyle { get; set; }//optional, view https://www.w3schools.com/cssref/pr_border-top.asp
        public string TdStyle { get; set; }//optional, view https://www.w3schools.com/cssref/pr_border-top.asp
        public string CustomFragment { get; set; }
        /// <summary>
        /// The getter always returns a non-null delegate: the custom extractor when set, else a
        /// reader of the DataMember column via ToString, else one returning an empty string. The
        /// DataMember reader captures this instance, so it reads DataMember as it is when invoked.
        /// </summary>
        public Delegates.DelegateStringDataRow GetValue
        {
            get
            {
                if ((getValue == null) && (DataMember != null))
                    return dr => dr[DataMember].ToString();
                else if (getValue != null)
                    return dr => getValue(dr);
                else
                    return dr => string.Empty;
            }
            set
            {
                getValue = value;
            }
        }// if missing, use DataMember
        public Delegates.DelegateVoidDataRow OnClick
        {
            get; set;
        }
        public string AnchorText { get; set; }
        public Delegates.DelegateStringDataRow AnchorTextPerRow { get; set; }
        public string AnchorTarget { get; set; }
        public bool IsMarkupString { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Copies each property by reference. Because GetValue is read through its getter, the
        /// clone always gets a non-null extractor, and for a DataMember-based column it still reads
        /// the source column's DataMember, so later changing the clone's DataMember leaves its cell
        /// values unchanged.
        /// </summary>
        public GridColumn Clone()
        {
            return new GridColumn()
            {
                AnchorTarget = this.AnchorTarget,
                AnchorText = this.AnchorText,
                AnchorTextPerRow = this.AnchorTextPerRow,
                CssClass = this.CssClass,
                CssClassPerRow = this.CssClassPerRow,
                CurrentSort = this.CurrentSort,
                CustomFragment = this.CustomFragment,
                DataMember = this.DataMember,
                GetValue = this.GetValue,
                HeaderCssClass = this.HeaderCssClass,
                HeaderText = this.HeaderText,
                IsMarkupString = this.IsMarkupString,
                OnClick = this.OnClick,
                OrderByWhenDifferentFromDataMember = this.OrderByWhenDifferentFromDataMember,
                Sortable = this.Sortable,
                TdStyle = this.TdStyle,
                ThTdStyle = this.ThTdStyle
            };
        }
        public GridColumn()
        {
            // Starts unsorted instead of with the enum's first value, Asc.
            CurrentSort = SortEnum._none;
        }
        #endregion
    }
}
