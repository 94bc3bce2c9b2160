/*
 * Edits a stored-procedure action: the procedure name, the output-property flag and name, a
 * timeout and a list of parameters, each written back to Builder.Action with a call to
 * Builder.Invalidate(false). The parameter grid runs in virtual mode. CellValueNeeded reads each
 * row from Parameters or from the pending copy mEditingValue held for row mEditingRowIndex,
 * CellValuePushed writes only into that copy, and RowValidated adds or replaces it in Parameters.
 * The grid always has Parameters.Count + 1 rows, the last being the new-row placeholder.
 * BindAction attaches the handlers and fills the grid, and UnbindAction detaches them and empties
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal partial class TransactedStoredProcedureActionBuilderEditor : TransactedDataActionBuilderEditor
    {
        /// <summary>
        /// Grid row whose values sit in mEditingValue, or -1 when nothing is pending; it can equal
        /// Parameters.Count while a new row is being filled.
        /// </summary>
        private int mEditingRowIndex;
        /// <summary>
        /// Pending parameter for row mEditingRowIndex, either a Clone of a stored one or a fresh
        /// instance for a new row; Parameters only sees it once RowValidated commits it.
        /// </summary>
        private Ralbevio.LannoRex.Update.Engine.DbParameterInfo mEditingValue;
        
        public TransactedStoredProcedureActionBuilderEditor()
            : base()
        {
            InitializeComponent();

            // DbParameterGrid reaches Builder and mEditingRowIndex through this back reference
            // when handling Delete and Backspace.
            gridParameters.Editor = this;
            mEditingRowIndex = -1;

            //Load列表項目
            #region DbType列表項目
            colType.ValueType = typeof(DbType);
            // Cells hold the DbType from each item's Value, while the dropdown shows its localized
            // Text.
            colType.DisplayMember = "Text";
            colType.ValueMember = "Value";
            //Load列表項目
            List<SimpleValueTypeListItem<DbType>> lis = new List<SimpleValueTypeListItem<DbType>>();
            foreach (DbType type in Enum.GetValues(typeof(DbType)))
            {
                // Labels come from the project resources under "DbType_" plus the enum member
                // name.
                lis.Add(new SimpleValueTypeListItem<DbType>(type, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ResourceManager.GetString("DbType_" + type.ToString())));
            }
            //按 Text 屬性的英文字母排序
            lis.Sort(delegate(SimpleValueTypeListItem<DbType> a, SimpleValueTypeListItem<DbType> b)
            {
                // Sorted by the shown label, case-insensitive in the current culture, so the order
                // follows the translated text rather than the enum values.
                return String.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
            });
            //新增至列表項目
            colType.Items.AddRange(lis.ToArray());
            #endregion
            #region ParameterDirection列表項目
            // Built the same way as the type column, with resource keys "ParameterDirection_" plus
            // the member name.
            colDirection.ValueType = typeof(ParameterDirection);
            colDirection.DisplayMember = "Text";
            colDirection.ValueMember = "Value";
            //Load列表項目
            List<SimpleValueTypeListItem<ParameterDirection>> direction = new List<SimpleValueTypeListItem<ParameterDirection>>();
            foreach (ParameterDirection item in Enum.GetValues(typeof(ParameterDirection)))
            {
                direction.Add(new SimpleValueTypeListItem<ParameterDirection>(item, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ResourceManager.GetString("ParameterDirection_" + item.ToString())));
            }
            //按 Text 屬性的英文字母排序
            direction.Sort(delegate(SimpleValueTypeListItem<ParameterDirection> a, SimpleValueTypeListItem<ParameterDirection> b)
            {
                return String.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
            });
            //新增至列表項目
            colDirection.Items.AddRange(direction.ToArray());
            #endregion
        }
        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.TransactedStoredProcedureActionEditor; }
        }
        private TransactedStoredProcedureActionBuilder Builder
        {
            // Null when the base builder is unset or of another type; CellValueNeeded and
            // RowValidated test for that.
            get { return base.Builder as TransactedStoredProcedureActionBuilder; }
        }
        protected override void BindAction()
        {
            base.BindAction();

            // Text is set before the handler is attached, so loading does not write back or
            // invalidate the builder.
            txtStoredProcedureName.Text = Builder.Action.StoredProcedureName;
            txtStoredProcedureName.TextChanged += new EventHandler(txtStoredProcedureName_TextChanged);

            chkUseOutputPropertyName.Checked = Builder.Action.UseOutputPropertyName;
            txtOutputPropertyName.Text = Builder.Action.OutputPropertyName;
            // With the flag off, the stored name is cleared as well, so a bound action never keeps
            // a name while its flag is false.
            txtOutputPropertyName.Enabled = chkUseOutputPropertyName.Checked;
            if (!txtOutputPropertyName.Enabled)
            {
                Builder.Action.OutputPropertyName = String.Empty;
                txtOutputPropertyName.Text = String.Empty;
            }

            // Timeout goes through the base class's data binding rather than an event handler, and
            // UnbindAction removes it with RemoveBinding.
            AddActionBinding(udTimeout, "Value", "Timeout");
            

            chkUseOutputPropertyName.CheckedChanged += new EventHandler(chkUseOutputPropertyName_CheckedChanged);
            txtOutputPropertyName.TextChanged += new EventHandler(txtOutputPropertyName_TextChanged);

            // Sizes the grid to Parameters.Count + 1 only after all handlers are attached.
            resetGrid(true);
        }
        
        private void txtStoredProcedureName_TextChanged(object sender, EventArgs e)
        {
            Builder.Action.StoredProcedureName = txtStoredProcedureName.Text;

            // Each field edit reports the change with Invalidate(false).
            Builder.Invalidate(false);
        }
        private void chkUseOutputPropertyName_CheckedChanged(object sender, EventArgs e)
        {
            Builder.Action.UseOutputPropertyName = chkUseOutputPropertyName.Checked;

            Builder.Invalidate(false);

            // Clearing the text while unchecked also fires txtOutputPropertyName_TextChanged,
            // which stores the empty string again and invalidates once more.
            txtOutputPropertyName.Enabled = chkUseOutputPropertyName.Checked;
            if (!txtOutputPropertyName.Enabled)
            {
                Builder.Action.OutputPropertyName = String.Empty;
                txtOutputPropertyName.Text = String.Empty;
            }
        }
        private void txtOutputPropertyName_TextChanged(object sender, EventArgs e)
        {
            Builder.Action.OutputPropertyName = txtOutputPropertyName.Text;

            Builder.Invalidate(false);
        }

        protected override void UnbindAction()
        {
            base.UnbindAction();

            // Removing through a new delegate works because delegates compare equal by target and
            // method.
            txtStoredProcedureName.TextChanged -= new EventHandler(txtStoredProcedureName_TextChanged);

            RemoveBinding(udTimeout, "Value");

            chkUseOutputPropertyName.CheckedChanged -= new EventHandler(chkUseOutputPropertyName_CheckedChanged);
            txtOutputPropertyName.TextChanged -= new EventHandler(txtOutputPropertyName_TextChanged);

            // Empties the grid so no cell values are requested for the old action.
            resetGrid(false);
        }

        #region DbParameterGrid Style
        private class DbParameterGrid : DataGridView
        {
            public TransactedStoredProcedureActionBuilderEditor Editor;

            public DbParameterGrid()
                : base()
            {
            }
            /// <summary>
            /// Delete and Backspace remove the selected stored rows here instead of using the
            /// grid's own row deletion. RowCount is reset to Parameters.Count + 1 to keep the
            /// trailing new row. Any other key goes on to base.ProcessCmdKey.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                bool processed = false;
                if (keyData == Keys.Delete || keyData == Keys.Back)
                {
                    DataGridViewSelectedRowCollection sRows = this.SelectedRows;
                    if (sRows.Count > 0)
                    {
                        // Removed from the highest index down so earlier removals do not shift later ones.
                        List<int> indices = new List<int>();
                        foreach (DataGridViewRow row in sRows)
                            indices.Add(row.Index);
                        indices.Sort();
                        indices.Reverse();
                        foreach (int index in indices)
                        {
                            // Indexes at or past Parameters.Count belong to the new row and remove
                            // nothing stored. With 3 parameters, selecting rows 1 and 3 gives the
                            // order 3, 1: row 3 is skipped here, then row 1 is removed and
                            // RowCount becomes 3.
                            if (index < Editor.Builder.Action.Parameters.Count)
                            {
                                Editor.Builder.Action.Parameters.RemoveAt(index);
                                Editor.Builder.Invalidate(false);
                                // RowCount is reset after every removal so the placeholder row
                                // stays last.
                                this.RowCount = Editor.Builder.Action.Parameters.Count + 1;
                                this.RefreshEdit();
                                processed = true;
                            }

                            // If the removed or placeholder row held the pending edit, it is
                            // cancelled so the grid drops the half-entered values.
                            if (index == Editor.mEditingRowIndex)
                            {
                                this.CancelEdit();
                                processed = true;
                            }
                        }
                    }
                }

                // When no selected row was acted on, the key goes on to the base grid.
                return processed || base.ProcessCmdKey(ref msg, keyData);
            }
        }
        /// <summary>
        /// EndEdit runs first so a value still in a cell editor is pushed before the rows change.
        /// </summary>
        private void resetGrid(bool enable)
        {
            //先編輯中的值
            gridParameters.EndEdit();

            //3.重設Grid
            if (enable)
            {
                //啟用增列時可編輯
                gridParameters.AllowUserToAddRows = true;
                //需注意rowCount=參數數量+1
                gridParameters.RowCount = Builder.Action.Parameters.Count + 1;
            }
            else
            {
                // Under Mono the grid can hold a current cell outside every column (ColumnIndex -1),
                // and removing its row then throws; the next bind resets the grid anyway.
                if (gridParameters.CurrentCell != null && gridParameters.CurrentCell.ColumnIndex < 0)
                    return;
                //停用增列時不可編輯
                gridParameters.AllowUserToAddRows = false;
                // Dropping every row stops CellValueNeeded calls until the next bind.
                gridParameters.RowCount = 0;//Reset
            }

            //增加重新整理
            gridParameters.Refresh();
        }

        //刪除
        private void deleteRow(DataGridViewRowCancelEventArgs e)
        {
            //異動資料集合
            if (e.Row.Index < Builder.Action.Parameters.Count)
            {
                // Only stored rows are removed; deleting the placeholder changes nothing in
                // Parameters.
                Builder.Action.Parameters.RemoveAt(e.Row.Index);
                Builder.Invalidate(false);
            }

            //清除編輯中的值
            if (e.Row.Index == mEditingRowIndex)
            {
                // The pending edit belonged to the deleted row, so it is dropped.
                mEditingValue = null;
                mEditingRowIndex = -1;
            }
        }

        private void gridParameters_CancelRowEdit(object sender, System.Windows.Forms.QuestionEventArgs e)
        {
            // True for the row that NewRowNeeded started, just after the stored parameters and
            // just before the placeholder. With 2 parameters and RowCount 4, row 2 matches: 2 ==
            // Count and 2 == 4 - 2, so it gets a blank item again. Any other row drops its pending
            // copy and shows the stored values.
            if (mEditingRowIndex == Builder.Action.Parameters.Count && mEditingRowIndex == gridParameters.RowCount - 2)
            {
                //處於異動虛擬列則異動記錄為new
                mEditingValue = new Ralbevio.LannoRex.Update.Engine.DbParameterInfo();
            }
            else
            {
                mEditingValue = null;
                mEditingRowIndex = -1;
            }
        }
        private void gridParameters_UserDeletingRow(object sender, System.Windows.Forms.DataGridViewRowCancelEventArgs e)
        {
            deleteRow(e);
        }
        private void gridParameters_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // The last row is the placeholder and shows no values; Builder is null between
            // bindings.
            if (Builder == null || e.RowIndex == gridParameters.RowCount - 1)
                return;

            Ralbevio.LannoRex.Update.Engine.DbParameterInfo item;
            //使用異動物件
            if (e.RowIndex == mEditingRowIndex)
            {
                item = mEditingValue;
            }
            else if (mEditingRowIndex == -1 && e.RowIndex == Builder.Action.Parameters.Count)
            {
                //異動中虛擬列則產生新異動物件
                mEditingValue = new Ralbevio.LannoRex.Update.Engine.DbParameterInfo();
                mEditingRowIndex = e.RowIndex;
                item = mEditingValue;
            }
            else
            {
                //僅顯示
                item = Builder.Action.Parameters[e.RowIndex];
            }
            DataGridViewColumn col = gridParameters.Columns[e.ColumnIndex];
            if (col == colName)
            {
                e.Value = item.Name;
            }
            else if (col == colType)
            {
                e.Value = item.Type;
            }
            else if (col == colValue)
            {
                e.Value = item.ValueText;
            }
            else if (col == colIsNull)
            {
                e.Value = item.IsNull;
            }
            else if (col == colSize)
            {
                // Size is shown as current-culture text and parsed back with the same culture in
                // CellValuePushed.
                e.Value = item.Size.ToString(CultureInfo.CurrentCulture);
            }
            else if (col == colDirection)
            {
                e.Value = item.Direction;
            }
            else if (col == colOutputPropertyName)
            {
                e.Value = item.OutputPropertyName;
            }
        }
        private void gridParameters_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            // On a stored row, the first pushed cell clones the stored parameter, so edits stay
            // off Parameters until RowValidated. A new row already has its item from NewRowNeeded
            // or CellValueNeeded.
            if (e.RowIndex < Builder.Action.Parameters.Count)
            {
                //異動時Clone                
                if (mEditingValue == null)
                {
                    mEditingValue = Builder.Action.Parameters[e.RowIndex].Clone();
                }

                mEditingRowIndex = e.RowIndex;
            }

            DataGridViewColumn col = gridParameters.Columns[e.ColumnIndex];
            if (col == colName)
            {
                mEditingValue.Name = (string)e.Value;
            }
            else if (col == colType)
            {
                mEditingValue.Type = (DbType)e.Value;
                // Refreshes the Value cell so it reads the item again after the type changes.
                gridParameters.UpdateCellValue(colValue.Index, e.RowIndex);
            }
            else if (col == colValue)
            {
                try
                {
                    // Exceptions from the ValueText assignment are caught; only stack overflow,
                    // null reference, out-of-memory and thread abort are rethrown.
                    mEditingValue.ValueText = (string)e.Value;
                }
                catch (Exception ex)
                {
                    if (ex is StackOverflowException || ex is NullReferenceException || ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException)
                    {
                        throw;
                    }
                }
                // Redraws IsNull from the item after a value change, as the IsNull branch redraws
                // Value, so both cells show the item's current state.
                gridParameters.UpdateCellValue(colIsNull.Index, e.RowIndex);
            }
            else if (col == colIsNull)
            {
                mEditingValue.IsNull = (bool)e.Value;
                gridParameters.UpdateCellValue(colValue.Index, e.RowIndex);
            }
            else if (col == colSize && int.TryParse((string)e.Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out int num))
            {
                // Reached only when the text parses as an integer; other text leaves Size as it
                // was.
                mEditingValue.Size = num;
            }
            else if (col == colDirection)
            {
                mEditingValue.Direction = (ParameterDirection)e.Value;
            }
            else if (col == colOutputPropertyName)
            {
                mEditingValue.OutputPropertyName = (string)e.Value;
            }
        }
        #endregion

        /// <summary>
        /// The new row's index is RowCount - 1 as this event fires, and it gets a blank pending
        /// item.
        /// </summary>
        private void gridParameters_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
        {
            //新增row時異動記錄為空
            mEditingValue = new Ralbevio.LannoRex.Update.Engine.DbParameterInfo();
            //異動虛擬列則異動記錄為new
            mEditingRowIndex = gridParameters.RowCount - 1;
        }

        private void gridParameters_RowValidated(object sender, DataGridViewCellEventArgs e)
        {           
            if (Builder != null)
            {

                //驗證虛擬列，先加入(不啟用異動重設)，再更新其他row
                if (e.RowIndex >= Builder.Action.Parameters.Count && e.RowIndex != gridParameters.RowCount - 1)
                {
                    // A row at or past Parameters.Count other than the placeholder is new and is
                    // appended. With 2 parameters and RowCount 4, validating row 2 appends it and
                    // Count becomes 3.
                    Builder.Action.Parameters.Add(mEditingValue);
                    Builder.Invalidate(false);
                    mEditingValue = null;
                    mEditingRowIndex = -1;
                }
                else if (mEditingValue != null && e.RowIndex < Builder.Action.Parameters.Count && e.RowIndex == mEditingRowIndex)
                {
                    // A stored row with a pending clone is replaced by that clone.
                    Builder.Action.Parameters[e.RowIndex] = mEditingValue;
                    Builder.Invalidate(false);
                    mEditingValue = null;
                    mEditingRowIndex = -1;
                }
                else
                {
                    // Otherwise the pending state is cleared only while the grid holds focus; when
                    // validation comes as focus leaves the grid, it is kept.
                    if (gridParameters.ContainsFocus)
                    {
                        mEditingValue = null;
                        mEditingRowIndex = -1;
                    }
                }
            }
        }
        
        /// <summary>
        /// 編輯時可顯示多行文字
        /// </summary>
        private void gridParameters_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Index 2 is colValue, going by the order of the grid's column AddRange.
            if (gridParameters.CurrentCell.ColumnIndex == 2)
            {
                // The cast expects the Value column's editor to be an
                // ExpansionTextBoxEditingControl.
                ExpansionTextBoxEditingControl txtValue = (ExpansionTextBoxEditingControl)e.Control;
                //使用異動物件
                Ralbevio.LannoRex.Update.Engine.DbParameterInfo item;
                // Prefers the pending copy so the choice follows a type just picked but not yet
                // committed.
                if (gridParameters.CurrentCell.RowIndex == mEditingRowIndex && mEditingValue != null)
                {
                    item = mEditingValue;
                }
                else if(gridParameters.CurrentCell.RowIndex >= 0 && gridParameters.CurrentCell.RowIndex < Builder.Action.Parameters.Count)
                {
                    item = Builder.Action.Parameters[gridParameters.CurrentCell.RowIndex];
                }
                else
                {
                    item = null;
                }

                if (item != null)
                {
                    // ShowImage is turned on for the string-like types, Xml and Object, and off
                    // for every other type.
                    switch (item.Type)
                    {
                        case System.Data.DbType.AnsiString:
                        case System.Data.DbType.Object:
                        case System.Data.DbType.String:
                        case System.Data.DbType.AnsiStringFixedLength:
                        case System.Data.DbType.StringFixedLength:
                        case System.Data.DbType.Xml:
                            txtValue.ShowImage = true;
                            break;
                        default:
                            txtValue.ShowImage = false;
                            break;
                    }
                }
            }
        }
    }
}
