/*
 * Defines an abstract customizer base that adds line-level extension points on top of
 * BaseEditCustomizer: an accessor for the line table, plus overridable hooks around inserting an
 * item and adding, changing and deleting a line. Each hook comes as a synchronous method and a
 * Task-returning twin. Both default to doing nothing, so a subclass overrides only the ones it
 * needs. Nested event-argument classes carry each hook's data. Their writable members (cancel
 * flags, ReqSql2, Item, NewValue, IgnoreCheckDispo) are the only channel through which an override
 * can hand a decision or a replacement value back; everything else is fixed at construction.
 */
using CalvoRia;
using CalvoRia.EditCustomizers;
using System;
using System.Collections.Generic;
using System.Data;

namespace CalvoRia.EditCustomizers
{
	public abstract class BaseEditCustomizerWithLines : BaseEditCustomizer
    {
        /// <summary>
        /// Each read calls commonDelegate() again and returns its Lignes, so nothing is cached here
        /// and the result follows whatever that call yields at the moment of access.
        /// </summary>
        public IDataTableContainer Lignes
        {
            get { return commonDelegate().Lignes; }
        }

        /// <summary>
        /// The sync and async forms of a hook are independent virtuals: overriding one leaves its
        /// twin as a no-op, and the async defaults return Task.CompletedTask so awaiting them
        /// finishes at once.
        /// </summary>
        public virtual void OnBeforeInsertItem(BeforeInsertItemEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnBeforeInsertItemAsync(BeforeInsertItemEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnAfterInsertItem(AfterInsertItemEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnAfterInsertItemAsync(AfterInsertItemEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnBeforeAddLine(BeforeAddLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnBeforeAddLineAsync(BeforeAddLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnAfterAddLine(AfterAddLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnAfterAddLineAsync(AfterAddLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnBeforeChangeLine(BeforeChangeLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnBeforeChangeLineAsync(BeforeChangeLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnAfterChangeLine(AfterChangeLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnAfterChangeLineAsync(AfterChangeLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnBeforeDeleteLine(BeforeDeleteLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnBeforeDeleteLineAsync(BeforeDeleteLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;
		public virtual void OnAfterDeleteLine(AfterDeleteLineEventArgs e) { }
		public virtual System.Threading.Tasks.Task OnAfterDeleteLineAsync(AfterDeleteLineEventArgs e) => System.Threading.Tasks.Task.CompletedTask;

		/// <summary>
		/// Protected so that only derived customizers can be constructed; the class itself is
		/// abstract anyway.
		/// </summary>
		protected BaseEditCustomizerWithLines()
		{ }

        /// <summary>
        /// Arguments for the hook before an item is inserted. EntryArt and the parameter dictionary
        /// are set once, while the SQL text stays replaceable by a handler.
        /// </summary>
        public class BeforeInsertItemEventArgs : EventArgs
        {
            private readonly IEditEntry entryArt;
            private string reqSql;
            private readonly Dictionary<string, object> reqParams; 
            public IEditEntry EntryArt
            {
                get { return entryArt; }
            }
            public string ReqSql2
            {
                get { return reqSql; }
                set
                {
                    reqSql = value;
                }
            }
            /// <summary>
            /// Returns the very dictionary instance given to the constructor, not a copy, so a
            /// handler adding or removing entries changes the caller's dictionary; it is null if
            /// null was passed.
            /// </summary>
            public Dictionary<string, object> Params2
            {
                get { return reqParams; }
            }

            public BeforeInsertItemEventArgs(IEditEntry entryArt, string reqSql2, Dictionary<string, object> params2)
			{
                this.entryArt = entryArt;
                // Goes through the ReqSql2 setter, which only stores the value, so this is
                // equivalent to assigning the field directly.
                ReqSql2 = reqSql2;
                reqParams = params2;
            }
        }

        /// <summary>
        /// Arguments for the hook after an item is inserted. The cancel flag starts false and only
        /// becomes true if a handler sets it, and Item is writable so a handler can swap in a
        /// different row.
        /// </summary>
        public class AfterInsertItemEventArgs : EventArgs
        {
            private bool cancelInsertItem;
            private readonly IEditEntry entryArt;
            private DataRow item;
            public bool CancelInsertItem
            {
                get { return cancelInsertItem; }
                set { cancelInsertItem = value; }
            }
            public IEditEntry EntryArt
            {
                get { return entryArt; }
            }
            public DataRow Item
            {
                get { return item; }
                set { item = value; }
            }

            public AfterInsertItemEventArgs(IEditEntry entryArt, DataRow item)
			{
                CancelInsertItem = false;
                this.entryArt = entryArt;
                Item = item;
            }
        }

        /// <summary>
        /// Arguments for the hook before a line is added. Both flags start false, so with no
        /// handler the add neither cancels nor skips the availability check; the entry, button,
        /// item row and link descriptor are read-only.
        /// </summary>
        public class BeforeAddLineEventArgs : EventArgs
        {
            private bool cancelAddLine;
            private bool ignoreCheckDispo;
            private readonly IEditEntry entryArt;
            private readonly IEditAddLineButton addLineButton;
            private readonly DataRow item;
            private readonly IArtLiensDescriptor artLiensDescriptor;
            public bool CancelAddLine
            {
                get { return cancelAddLine; }
                set { cancelAddLine = value; }
            }
            /// <summary>
            /// A second opt-out, separate from CancelAddLine: setting it does not cancel the add,
            /// it only marks that the availability check should be skipped.
            /// </summary>
            public bool IgnoreCheckDispo
            {
                get { return ignoreCheckDispo; }
                set { ignoreCheckDispo = value; }
            }
            public IEditEntry EntryArt
            {
                get { return entryArt; }
            }
            public IEditAddLineButton AddLineButton
            {
                get { return addLineButton; }
            }
            public DataRow Item
            {
                get { return item; }
            }
            public IArtLiensDescriptor ArtLiensDescriptor
            {
                get { return artLiensDescriptor; }
            }

            public BeforeAddLineEventArgs(IEditEntry entryArt, IEditAddLineButton addLineButton, DataRow item, IArtLiensDescriptor artLiensDescriptor)
			{
                CancelAddLine = false;
                IgnoreCheckDispo = false;
                this.entryArt = entryArt;
                this.addLineButton = addLineButton;
                this.item = item;
                this.artLiensDescriptor = artLiensDescriptor;
            }
        }

        /// <summary>
        /// Arguments for the hook after a line is added. Everything is read-only and fixed at
        /// construction. It carries both the source item row (Item) and the resulting line row
        /// (Ligne), so a handler can copy values from one to the other.
        /// </summary>
        public class AfterAddLineEventArgs : EventArgs
        {
            private readonly IEditEntry entryArt;
            private readonly IEditAddLineButton addLineButton;
            private readonly DataRow item;
            private readonly DataRow ligne;
            private readonly IArtLiensDescriptor artLiensDescriptor;
            public IEditEntry EntryArt
            {
                get { return entryArt; }
            }
            public IEditAddLineButton AddLineButton
            {
                get { return addLineButton; }
            }
            public DataRow Item
            {
                get { return item; }
            }
            public DataRow Ligne
            {
                get { return ligne; }
            }
            public IArtLiensDescriptor ArtLiensDescriptor
            {
                get { return artLiensDescriptor; }
            }

            public AfterAddLineEventArgs(IEditEntry entryArt, IEditAddLineButton addLineButton, DataRow item, DataRow ligne, IArtLiensDescriptor artLiensDescriptor)
			{
                this.entryArt = entryArt;
                this.addLineButton = addLineButton;
                this.item = item;
                this.ligne = ligne;
                this.artLiensDescriptor = artLiensDescriptor;
            }
        }

        /// <summary>
        /// Arguments for the hook before a column of a line changes. NewValue is an untyped object
        /// that a handler may replace, and CancelChangeLine starts false. The target row and column
        /// name cannot be changed.
        /// </summary>
        public class BeforeChangeLineEventArgs : EventArgs
        {
            private bool cancelChangeLine;
            private readonly string columnToChange;
            private readonly DataRow line;
            private object newValue;
            public bool CancelChangeLine
            {
                get { return cancelChangeLine; }
                set { cancelChangeLine = value; }
            }
            public string ColumnToChange
            {
                get { return columnToChange; }
            }
            public DataRow Line
            {
                get { return line; }
            }
            /// <summary>
            /// Writable so a handler can substitute the value, for example rounding 2.456 to 2.46.
            /// Being typed as object, nothing here checks that the replacement matches the column's
            /// type.
            /// </summary>
            public object NewValue
            {
                get { return newValue; }
                set { newValue = value; }
            }

            public BeforeChangeLineEventArgs(string columnToChange, DataRow line, object newValue)
			{
                CancelChangeLine = false;
                this.columnToChange = columnToChange;
                this.line = line;
                NewValue = newValue;
            }
        }

        /// <summary>
        /// Arguments for the hook after a column change. OldValue keeps the value from before the
        /// change, while the row itself can be read for the current one; all members are read-only.
        /// </summary>
        public class AfterChangeLineEventArgs : EventArgs
        {
            private readonly string columnToChange;
            private readonly DataRow line;
            private readonly object oldValue;
            public string ColumnToChange
            {
                get { return columnToChange; }
            }
            public DataRow Line
            {
                get { return line; }
            }
            public object OldValue
            {
                get { return oldValue; }
            }

            public AfterChangeLineEventArgs(string columnToChange, DataRow line, object oldValue)
			{
                this.columnToChange = columnToChange;
                this.line = line;
                this.oldValue = oldValue;
            }
        }

        /// <summary>
        /// Arguments for the hook before a line is deleted. Only the row and a cancel flag that
        /// starts false; a handler vetoes the deletion by setting CancelDeleteLine to true.
        /// </summary>
        public class BeforeDeleteLineEventArgs : EventArgs
        {            
            private bool cancelDeleteLine;
            private readonly DataRow ligne;
            public bool CancelDeleteLine
            {
                get { return cancelDeleteLine; }
                set { cancelDeleteLine = value; }
            }
            public DataRow Ligne
            {
                get { return ligne; }
            }

            public BeforeDeleteLineEventArgs(DataRow ligne)
			{
                CancelDeleteLine = false;
                this.ligne = ligne;
            }
        }

        /// <summary>
        /// Carries no data at all; the hook receiving it only signals that a deletion happened,
        /// without saying which row was removed.
        /// </summary>
        public class AfterDeleteLineEventArgs : EventArgs
        {
        }
    }
}
