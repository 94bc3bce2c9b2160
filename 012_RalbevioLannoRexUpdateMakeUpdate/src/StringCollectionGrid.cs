/*
 * Shows a StringCollection in a single-column DataGridView running in virtual mode, with one extra
 * trailing row for adding items. Text the user types is held in mEditingString, with its row in
 * mEditingRowIndex, until row validation writes it into the collection. A row index of -1 with a
 * null string means no edit is pending. Items are removed either by emptying a cell and pressing
 * Delete or Backspace, or through the grid's own row deletion, and every change to the collection
 * raises CollectionUpdated.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DataGridViewAutoSizeColumnMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode;
using System.Drawing;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Schema;
using System.Xml.Serialization;
using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// A grid that edits a string collection in virtual mode.
    /// </summary>
    [DefaultEvent("CollectionUpdated")]
    internal class StringCollectionGrid : DataGridView
    {
        #region Constructors

        /// <summary>
        /// Gets a new instance of the <c>StringCollectionGrid</c> class.
        /// </summary>
        public StringCollectionGrid()
            : base()
        {
            this.AllowUserToAddRows = false;
            this.AllowUserToResizeRows = false;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ColumnHeadersVisible = false;
            this.EditMode = DataGridViewEditMode.EditOnEnter;
            this.GridColor = SystemColors.InactiveBorder;
            this.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.RowHeadersVisible = false;
            this.RowTemplate.Height = 18;
            this.VirtualMode = true;

            // The grid starts with no collection and no rows, and -1 marks that no row is being
            // edited.
            this.ResetColumns(true);
            this.RowCount = 0;
            this.mEditingRowIndex = -1;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The columns are cleared before the new one is added, so the grid always ends with
        /// exactly one column filling its width.
        /// </summary>
        public void ResetColumns(bool showImage)
        {
            ExpansionTextBoxColumn col = new ExpansionTextBoxColumn();
            col.ShowImage = showImage;
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Columns.Clear();
            this.Columns.Add(col);
        }

        #endregion Methods

        #region Properties

        public StringCollection Collection
        {
            get { return this.mCollection; }
            set
            {
                if (value == this.mCollection)
                    return;

                // Any pending edit is committed against the old collection before the swap.
                this.EndEdit();

                this.mCollection = value;

                if (this.mCollection != null)
                {
                    this.AllowUserToAddRows = true;
                    // The extra row is the placeholder for adding items. For example, 3 items give
                    // a RowCount of 4.
                    this.RowCount = this.mCollection.Count + 1;
                }
                else
                {
                    this.AllowUserToAddRows = false;
                    this.RowCount = 0;
                }

                this.Refresh();
            }
        }

        #endregion Properties

        #region Wrapping fields

        private StringCollection mCollection;
        private string mEditingString;
        private int mEditingRowIndex;

        #endregion Wrapping fields

        #region DataGridView overrides

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            // The trailing placeholder row never shows a value.
            if (this.mCollection == null || e.RowIndex == this.RowCount - 1)
                return;

            if (e.RowIndex == this.mEditingRowIndex)
                e.Value = this.mEditingString;
            else if (e.RowIndex < this.mCollection.Count)
                e.Value = this.mCollection[e.RowIndex];
        }

        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            // A pushed value is only buffered, with null stored as empty; the collection changes
            // in OnRowValidated.
            this.mEditingString = e.Value as string ?? string.Empty;
            this.mEditingRowIndex = e.RowIndex;
        }

        protected override void OnNewRowNeeded(DataGridViewRowEventArgs e)
        {
            this.mEditingString = string.Empty;
            // At this point the last row is the new row that is starting to be edited.
            this.mEditingRowIndex = this.RowCount - 1;
        }

        protected override void OnRowValidated(DataGridViewCellEventArgs e)
        {
            if (this.mCollection == null)
                return;

            bool updated = false;
            // A row at or past the end of the collection that is no longer the last row is a
            // committed new row. For example, with 3 items and RowCount 5, validating row 3 gives
            // 3 >= 3 and 3 != 4, so the text is appended.
            if (e.RowIndex >= this.mCollection.Count && e.RowIndex != this.RowCount - 1)
            {
                this.mCollection.Add(this.mEditingString);
                updated = true;
            }
            else if (this.mEditingString != null && e.RowIndex < this.mCollection.Count && this.mCollection[e.RowIndex] != this.mEditingString)
            {
                this.mCollection[e.RowIndex] = this.mEditingString;
                updated = true;
            }

            if (updated)
                this.OnCollectionUpdated(EventArgs.Empty);

            this.mEditingString = null;
            this.mEditingRowIndex = -1;
        }

        protected override void OnCancelRowEdit(QuestionEventArgs e)
        {
            // If the row being cancelled is the committed new row, which is the row right after
            // the last item and before the placeholder, the row index is kept and only the text is
            // blanked.
            if (this.mEditingRowIndex == this.mCollection.Count && this.mEditingRowIndex == this.RowCount - 2)
            {
                this.mEditingString = string.Empty;
                return;
            }

            this.mEditingString = null;
            this.mEditingRowIndex = -1;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete || keyData == Keys.Back)
            {
                if (this.CurrentCell != null)
                {
                    if (this.CurrentCell.RowIndex >= 0 && this.CurrentCell.RowIndex < this.mCollection.Count)
                    {
                        // Only an existing item whose edited text is empty is removed. Otherwise
                        // the key edits text as usual.
                        if (string.IsNullOrEmpty(this.CurrentCell.EditedFormattedValue as string))
                        {
                            this.mCollection.RemoveAt(this.CurrentCell.RowIndex);
                            this.RowCount = this.mCollection.Count + 1;
                            this.RefreshEdit();
                            this.OnCollectionUpdated(EventArgs.Empty);
                            return true;
                        }
                    }
                    else if (this.CurrentCell.RowIndex == this.mEditingRowIndex && string.IsNullOrEmpty(this.CurrentCell.EditedFormattedValue as string))
                    {
                        // An empty, uncommitted new row is dropped, and returning true consumes
                        // the key.
                        this.CancelEdit();
                        return true;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            // The item is removed from the collection before the grid removes the row, which keeps
            // row indexes and item indexes aligned.
            if (e.Row.Index < this.mCollection.Count)
            {
                this.mCollection.RemoveAt(e.Row.Index);
                this.OnCollectionUpdated(EventArgs.Empty);
            }

            if (e.Row.Index == this.mEditingRowIndex)
            {
                this.mEditingString = null;
                this.mEditingRowIndex = -1;
            }
        }

        #endregion DataGridView overrides

        #region Events

        /// <summary>
        /// Static key object used to store this event's handlers in the component's Events list.
        /// </summary>
        private static readonly object CollectionUpdatedEvent = new object();

        public event EventHandler CollectionUpdated
        {
            add { this.Events.AddHandler(CollectionUpdatedEvent, value); }
            remove { this.Events.RemoveHandler(CollectionUpdatedEvent, value); }
        }

        protected virtual void OnCollectionUpdated(EventArgs e)
        {
            EventHandler eh = (EventHandler)this.Events[CollectionUpdatedEvent];
            if (eh != null)
                eh(this, e);
        }

        #endregion Events
    }
}
