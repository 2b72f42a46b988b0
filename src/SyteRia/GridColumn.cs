/*
 * Holds the settings for one grid column: the data field it binds to, header and cell styling,
 * sort state, custom cell markup, and anchor click handling. Plain properties carry the text and
 * style values. The per-row delegates, GetValue, CssClassPerRow, AnchorTextPerRow and OnClick, are
 * called with a single row to produce cell content or react to clicks. GetValue picks its source
 * when it is read rather than when it is set. Clone copies every setting into a new instance, and
 * the clone shares the same delegate instances as the original.
 */
using SyteRia.Delegates;
using System.Data;
using System.Linq;

namespace SyteRia
{
    public class GridColumn
    {
        /// <summary>
        /// Gets or sets the column name in the DataTable or class linked to the grid.
        /// </summary>
        public string DataMember { get; set; }

        /// <summary>
        /// Gets or sets the OrderBy clause for sorting when different from the DataMember. Only useful when the DataMember should be sortable but doesn't directly map with a column of the grid data. Template: "ColumnName @SortDirection"
        /// </summary>
        public string OrderByWhenDifferentFromDataMember { get; set; }

        //*** Header

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        public string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the header CSS class.
        /// </summary>
        public string HeaderCssClass { get; set; }

        //*** Cell

        /// <summary>
        /// Gets or sets the CSS class of the cell.
        /// </summary>
        public string CssClass { get; set; }

        /// <summary>
        /// Callback allowing to get the CSS class of the cell element.
        /// </summary>
        public DelegateStringDataRow CssClassPerRow { get; set; }

        //*** Sortable

        /// <summary>
        /// Gets or sets a value indicating whether the column is sortable.
        /// </summary>
        public bool Sortable { get; set; }

        /// <summary>
        /// Gets or sets the style attribute of the TH and TD element.
        /// </summary>
        public string? ThTdStyle { get; set; }

        /// <summary>
        /// Gets or sets the style attribute of the TD element.
        /// </summary>
        public string TdStyle { get; set; }

        /// <summary>
        /// Gets or sets the custom markup to use in the TD Cell element. Uses @DataMember, @AnchorText(PerRow), @AnchorTarget and @OnClickDataRow as placeholders available when they apply to the column.
        /// </summary>
        public string CustomFragment { get; set; }

        /// <summary>
        /// Callback allowing to get the value to show in the cell, based on the data row, when DataMember (to link the column with the data property/column) or AnchorText(PerRow) are not supplied.
        /// </summary>
        internal DelegateStringDataRow getValue = null;

        /// <summary>
        /// Reading this property never yields null, because the getter always returns a new
        /// delegate built from the current state.
        /// </summary>
        public DelegateStringDataRow GetValue
        {
            // A callback stored through the setter takes priority over DataMember. For example,
            // with DataMember "Name" and no callback, a row whose Name is 42 gives "42". With
            // neither set, every row gives an empty string.
            get
            {
                // The DataMember branch reads DataMember each time the delegate runs, not when it
                // is created, and it indexes the row by that name.
                if (getValue == null && DataMember != null)
                    return dr => dr[DataMember].ToString();
                else if (getValue != null)
                    return dr => getValue(dr);
                else
                    return dr => "";
            }
            // The setter only stores the callback. Assigning null returns GetValue to the
            // DataMember fallback, or to the empty-string fallback.
            set => getValue = value;
        }

        /// <summary>
        /// Callback for the onclick event of the anchor (when OnClick is supplied).
        /// </summary>
        public DelegateVoidDataRow OnClick { get; set; }

        /* Having both AnchorText and AnchorTextPerRow is required:
         * AnchorText is used when CustomFragment is supplied. AnchorTextPerRow is exploited passing the current data row as parameter to permit the fragment to show data for that row.
         * AnchorTextPerRow is used when CustomFragment is not supplied. It creates a default fragment.
         */

        /// <summary>
        /// Gets or sets the value to show in the default anchor element when OnClick is supplied.
        /// </summary>
        public string AnchorText { get; set; }

        /// <summary>
        /// Callback allowing to get the value to show in the default anchor element based on the data row when OnClick is supplied.
        /// </summary>
        public DelegateStringDataRow AnchorTextPerRow { get; set; }

        /// <summary>
        /// Gets or sets the anchor target attribute to apply to the default anchor element when OnClick is supplied.
        /// </summary>
        public string AnchorTarget { get; set; }

        /// <summary>
        /// Asc and Desc name the two sort directions; _none is the starting value of CurrentSort.
        /// </summary>
        public enum SortEnum { Asc, Desc, _none }
        public SortEnum CurrentSort { get; set; } = SortEnum._none;

        public bool IsMarkupString { get; set; } = false;

        /// <summary>
        /// The copy is shallow. The delegates and strings are shared with the original, and
        /// CurrentSort is copied, so the clone starts in the same sort state.
        /// </summary>
        public GridColumn Clone()
        {
            // GetValue is filled from the original's getter, so the clone's stored callback is
            // never null. Its cell values keep coming from that delegate, which reads the original
            // column's DataMember. Changing DataMember on the clone afterwards does not change
            // what its cells show.
            return new GridColumn
            {
                AnchorTarget = AnchorTarget,
                AnchorText = AnchorText,
                AnchorTextPerRow = AnchorTextPerRow,
                CssClass = CssClass,
                CssClassPerRow = CssClassPerRow,
                CurrentSort = CurrentSort,
                CustomFragment = CustomFragment,
                DataMember = DataMember,
                GetValue = GetValue,
                HeaderCssClass = HeaderCssClass,
                HeaderText = HeaderText,
                IsMarkupString = IsMarkupString,
                OnClick = OnClick,
                OrderByWhenDifferentFromDataMember = OrderByWhenDifferentFromDataMember,
                Sortable = Sortable,
                TdStyle = TdStyle,
                ThTdStyle = ThTdStyle,
            };
        }
    }
}
