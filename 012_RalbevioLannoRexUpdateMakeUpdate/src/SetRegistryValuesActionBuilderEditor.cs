/*
 * Edits a set-registry-values action in a Windows Forms control that has a description box bound
 * to the builder, a registry key editor and a virtual-mode grid. The grid stores nothing:
 * CellValueNeeded reads Builder.Action.Values, and cell edits go into a working value
 * (mEditingValue for the row at mEditingRowIndex) that RowValidated appends or writes back. The
 * grid keeps one more row than there are values, for adding. BindAction and UnbindAction attach
 * and detach handlers and resize the grid, and each committed change calls Builder.Invalidate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal class SetRegistryValuesActionBuilderEditor : ActionBuilderEditor
    {
        #region Constructors

        /// <summary>
        /// Starts without a builder; StartEditingAction assigns one later through the base Builder
        /// property.
        /// </summary>
        public SetRegistryValuesActionBuilderEditor()
            : this(null)
        { }

        public SetRegistryValuesActionBuilderEditor(SetRegistryValuesActionBuilder builder)
        {
            InitializeComponent();

            base.Builder = builder;
            // Gives the grid a back-reference so its Delete-key handling can reach the value list
            // and the row being edited.
            this.gridValues.Editor = this;

            // The column stores RegistryValueKind values and shows each wrapper's DisplayName;
            // only the six kinds below can be picked.
            colKind.ValueType = typeof(RegistryValueKind);
            colKind.DisplayMember = "DisplayName";
            colKind.ValueMember = "Kind";

            // common
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.String));
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.ExpandString));
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.MultiString));
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.DWord));
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.QWord));
            colKind.Items.Add(new RegistryValueKindWrapper(RegistryValueKind.Binary));

            // -1 means no row has a working value.
            this.mEditingRowIndex = -1;
        }
        #endregion
        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override EditorHelpTopic HelpTopic
        {
            get
            {
                return EditorHelpTopic.SetRegistryValuesActionEditor;
            }
        }
        /// <summary>
        /// Typed, read-only view of the base Builder; null while no builder is set.
        /// </summary>
        SetRegistryValuesActionBuilder Builder
        {
            get
            {
                return (SetRegistryValuesActionBuilder)base.Builder;
            }
        }
        protected override void BindAction()
        {
            base.BindAction();

            // Formatting is enabled and Description is updated on every text change, not only on
            // leaving the box.
            System.Windows.Forms.Binding allowMarqueeSelectBinding = new System.Windows.Forms.Binding(
                "Text", this.Builder, "Description", true,
                 System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            allowMarqueeSelectBinding.BindingComplete +=
                new System.Windows.Forms.BindingCompleteEventHandler(
                        this.binding_BindingComplete);
            this.txtDescription.DataBindings.Add(allowMarqueeSelectBinding);

            ctRegistryKey.RegistryKey = Builder.Action.Key;
            // Any key change marks the builder as changed.
            ctRegistryKey.RegistryKeyUpdated += ctRegistryKey_RegistryKeyUpdated;

            resetGrid();
        }

        /// <summary>
        /// Undoes BindAction; the key handler is removed before the key is cleared.
        /// </summary>
        protected override void UnbindAction()
        {
            ctRegistryKey.RegistryKeyUpdated -= ctRegistryKey_RegistryKeyUpdated;
            ctRegistryKey.RegistryKey = null;

            resetGrid();


            if (this.txtDescription.DataBindings.Count > 0) {
                System.Windows.Forms.Binding bind =
                    this.txtDescription.DataBindings["Text"];

                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in BindAction.
                bind.BindingComplete -=
                    new System.Windows.Forms.BindingCompleteEventHandler(
                        this.binding_BindingComplete);
                this.txtDescription.DataBindings.Remove(bind);
            }
        }
        void ctRegistryKey_RegistryKeyUpdated(object sender, EventArgs e)
        {
            Builder.Invalidate();
        }
        /// <summary>
        /// Only pushes from the text box into Description mark the builder changed; updates flowing
        /// to the control are ignored.
        /// </summary>
        private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            if (Builder != null
                && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate) {
                Builder.Invalidate();
            }
        }
        #endregion
        #region Grid
        /// <summary>
        /// EndEdit first commits a pending cell edit. Example: 3 values give 4 rows, rows 0–2 for
        /// the values and row 3 as the new row; without a builder the grid is empty and cannot add
        /// rows.
        /// </summary>
        void resetGrid()
        {
            gridValues.EndEdit();

            if (Builder != null) {
                gridValues.AllowUserToAddRows = true;
                gridValues.RowCount = Builder.Action.Values.Count + 1;
            }
            else {
                gridValues.AllowUserToAddRows = false;
                gridValues.RowCount = 0;
            }
            gridValues.Refresh();
        }
        void gridValues_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // The last row is the empty new row and shows no values.
            if (Builder == null || e.RowIndex == gridValues.RowCount - 1) { return; } // new row

            RegistryValue value;

            if (e.RowIndex == this.mEditingRowIndex) {
                value = this.mEditingValue;
            }
            else {
                // new row
                if (this.mEditingRowIndex == -1 && e.RowIndex == Builder.Action.Values.Count) {
                    this.mEditingValue = RegistryValue.Create(RegistryValueKind.String); // default
                    this.mEditingRowIndex = e.RowIndex;
                    value = this.mEditingValue;
                }
                else {
                    value = Builder.Action.Values[e.RowIndex];
                }
            }

            // Columns are matched by reference; the kind column takes the enum, which matches its
            // ValueMember.
            DataGridViewColumn col = this.gridValues.Columns[e.ColumnIndex];
            if (col == this.colName) {
                e.Value = value.Name;
                return;
            }
            if (col == this.colKind) {
                e.Value = value.ValueKind;
                return;
            }
            if (col == this.colValue) {
                e.Value = value.ValueText;
                return;
            }
        }

        void gridValues_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            // For a stored row, the first pushed cell makes a working value so later pushes leave
            // the list untouched until RowValidated; new rows already have one from NewRowNeeded
            // or CellValueNeeded.
            if (e.RowIndex < Builder.Action.Values.Count) {
                if (this.mEditingValue == null) {
                    this.mEditingValue = copyValue(Builder.Action.Values[e.RowIndex]);
                }
                this.mEditingRowIndex = e.RowIndex;
            }

            DataGridViewColumn col = this.gridValues.Columns[e.ColumnIndex];
            if (col == this.colName) {
                this.mEditingValue.Name = (string)e.Value;
                return;
            }
            if (col == this.colKind) {
                RegistryValueKind kind = (RegistryValueKind)e.Value;
                // Converts the working value to the new kind; if that throws, a default value of
                // the new kind keeps the old name, while the rethrown exceptions pass through.
                try {
                    this.mEditingValue = this.mEditingValue.ConvertToKind(kind);
                }
                catch (Exception ex) {
                    if (ex is StackOverflowException ||
                        ex is NullReferenceException ||
                        ex is OutOfMemoryException ||
                        ex is System.Threading.ThreadAbortException) {
                        throw;
                    }
                    // couldn't convert... reset the value with the default value of the new kind
                    string name = this.mEditingValue.Name;

                    // this only resets the editing value, not the real value in the Grid, so don't bother calling
                    // BeginEdit on the editing control to clear the value. 
                    mEditingValue = RegistryValue.Create(kind);
                    mEditingValue.Name = name;
                }
                // Column 2 is colValue, repainted so its text matches the new kind.
                this.gridValues.UpdateCellValue(2, e.RowIndex);
                return;
            }
            if (col == this.colValue) {
                this.mEditingValue.ValueText = (string)e.Value;
                return;
            }
        }

        void gridValues_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
        {
            this.mEditingValue = RegistryValue.Create(RegistryValueKind.String); // default
            // The new row's working value is a String, kept for the grid's current last row.
            this.mEditingRowIndex = this.gridValues.RowCount - 1;
        }

        void gridValues_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (Builder == null) { return; }

            // Example: 3 values and 5 rows; leaving row 3 gives 3 >= 3 and 3 != 4, so its working
            // value is appended as the fourth value and columns 0 and 2 are repainted.
            if (e.RowIndex >= Builder.Action.Values.Count
                && e.RowIndex != this.gridValues.RowCount - 1) {
                Builder.Action.Values.Add(this.mEditingValue);
                this.gridValues.UpdateCellValue(0, e.RowIndex);
                this.gridValues.UpdateCellValue(2, e.RowIndex);
                Builder.Invalidate();
                this.mEditingValue = null;
                this.mEditingRowIndex = -1;
            }
            else if (this.mEditingValue != null
                && e.RowIndex < Builder.Action.Values.Count
                && e.RowIndex == this.mEditingRowIndex) {
                Builder.Action.Values[e.RowIndex] = this.mEditingValue;

                Builder.Invalidate();

                this.mEditingValue = null;
                this.mEditingRowIndex = -1;
            }
            else if (gridValues.ContainsFocus) {
                this.mEditingValue = null;
                this.mEditingRowIndex = -1;
            }
        }
        void gridValues_CancelRowEdit(object sender, QuestionEventArgs e)
        {
            // Example: 3 values and 5 rows with row 3 being edited: this is the new row just above
            // the empty last row, so its working value resets to a default String and its index
            // stays.
            if (this.mEditingRowIndex == Builder.Action.Values.Count
                && this.mEditingRowIndex == gridValues.RowCount - 2) {
                // currently editing the new row,
                // reset its values
                this.mEditingValue = RegistryValue.Create(RegistryValueKind.String); // default
            }
            else {
                this.mEditingValue = null;
                this.mEditingRowIndex = -1;
            }
        }

        void gridValues_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            deleteRow(e);
        }

        /// <summary>
        /// Only rows backed by the list are removed from it; a working value for the deleted row is
        /// discarded too.
        /// </summary>
        void deleteRow(DataGridViewRowCancelEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("deleting row " + e.Row.Index);
            if (e.Row.Index < Builder.Action.Values.Count) {
                Builder.Action.Values.RemoveAt(e.Row.Index);
                Builder.Invalidate();
            }
            if (e.Row.Index == this.mEditingRowIndex) {
                this.mEditingValue = null;
                this.mEditingRowIndex = -1;
            }
        }


        void gridValues_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Sets up the value editor by kind: MultiString is read-only and shows the button,
            // String, ExpandString and DWord are editable with the image, Binary and QWord
            // editable without it. A row with no value leaves the control's settings unchanged.
            if (gridValues.CurrentCell.ColumnIndex == 2) {
                ButtonTextBoxEditingControl ctrl = (ButtonTextBoxEditingControl)e.Control;
                RegistryValue val;
                if (gridValues.CurrentCell.RowIndex == mEditingRowIndex && this.mEditingValue != null) {
                    val = this.mEditingValue;
                }
                else if (gridValues.CurrentCell.RowIndex >= 0 && gridValues.CurrentCell.RowIndex < Builder.Action.Values.Count) {
                    val = Builder.Action.Values[gridValues.CurrentCell.RowIndex];
                }
                else {
                    val = null; // default value isn't editable
                }

                if (val != null) {
                    if (val.ValueKind == RegistryValueKind.MultiString) {
                        ctrl.ButtonVisible = true;
                        ctrl.ReadOnly = true;
                        ctrl.ShowImage = false;
                    }
                    else if (val.ValueKind == RegistryValueKind.DWord ||
                        val.ValueKind == RegistryValueKind.String ||
                        val.ValueKind == RegistryValueKind.ExpandString) {
                        ctrl.ButtonVisible = false;
                        ctrl.ReadOnly = false;
                        ctrl.ShowImage = true;
                    }
                    else {
                        // Binary | QWord
                        ctrl.ButtonVisible = false;
                        ctrl.ReadOnly = false;
                        ctrl.ShowImage = false;
                    }
                }
            }
        }

        void gridValues_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Handles only the button in the value column; the dialog gets the current text.
            if (e is ButtonTextBoxCellButtonClickedEventArgs && e.ColumnIndex == 2) {
                using (EditMultiStringForm frm = new EditMultiStringForm()) {
                    RegistryValue val;
                    if (e.RowIndex == mEditingRowIndex && this.mEditingValue != null) {
                        val = this.mEditingValue;
                    }
                    else {
                        val = Builder.Action.Values[e.RowIndex];
                    }

                    string oldValue = val.ValueText;
                    frm.ValueText = oldValue;
                    // Only an OK with changed text is kept: it goes into the working value or
                    // straight into the stored value, then into the open editing control, and the
                    // builder is marked changed.
                    if (frm.ShowDialog(this) == DialogResult.OK && oldValue != frm.ValueText) {
                        val.ValueText = frm.ValueText;
                        ((ButtonTextBoxEditingControl)gridValues.EditingControl).Text = val.ValueText;
                        Builder.Invalidate();
                    }
                }
                return;
            }
        }

        void gridValues_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only stored rows that are not being edited are checked, and only in the name column.
            if (Builder != null && e.ColumnIndex == 0 && e.RowIndex != mEditingRowIndex) {
                RegistryValue val;
                if (e.RowIndex >= 0 && e.RowIndex < Builder.Action.Values.Count) {
                    val = Builder.Action.Values[e.RowIndex];
                }
                else {
                    return;
                }
                // An empty name is drawn as the default-value text, grey unless the row is
                // selected; the style is cloned before recolouring, and Handled stops the grid's
                // own drawing.
                if (string.IsNullOrEmpty(val.Name)) {
                    DataGridViewCellStyle style = e.CellStyle;

                    if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected) {
                        style = style.Clone();
                        style.ForeColor = SystemColors.GrayText;
                    }
                    ((IPaintableTextBoxCell)gridValues.Rows[e.RowIndex].Cells[e.ColumnIndex]).Paint(e.Graphics, e.ClipBounds, e.CellBounds, e.RowIndex, e.State, e.Value, Resources.RegistryValue_Default, e.ErrorText, style, e.AdvancedBorderStyle, e.PaintParts);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Makes a working value by converting to the value's current kind; edits then go to the
        /// returned object until RowValidated stores it.
        /// </summary>
        static RegistryValue copyValue(RegistryValue value)
        {
            return value.ConvertToKind(value.ValueKind);
        }
        #endregion

        #region Help
        private void picHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        #endregion
        #region Fields
        int mEditingRowIndex;
        RegistryValue mEditingValue;
        #endregion

        #region Nested Types

        /// <summary>
        /// Pairs a kind with its display name for the kind column; Kind and DisplayName are looked
        /// up by the strings set in the constructor, so renaming them breaks the column.
        /// </summary>
        [PreserveVisibleNames]
        private class RegistryValueKindWrapper
        {
            #region constructors

            public RegistryValueKindWrapper(RegistryValueKind kind)
            {
                mKind = kind;
            }

            #endregion

            public RegistryValueKind Kind
            {
                get { return mKind; }
            }

            public string DisplayName
            {
                get
                {
                    switch (mKind) {
                        case RegistryValueKind.String:
                            return Resources.RegistryValueKind_String;
                        case RegistryValueKind.ExpandString:
                            return Resources.RegistryValueKind_ExpandString;
                        case RegistryValueKind.MultiString:
                            return Resources.RegistryValueKind_MultiString;
                        case RegistryValueKind.DWord:
                            return Resources.RegistryValueKind_DWord;
                        case RegistryValueKind.QWord:
                            return Resources.RegistryValueKind_QWord;
                        case RegistryValueKind.Binary:
                            return Resources.RegistryValueKind_Binary;
                        // Only the six kinds offered are expected; anything else is asserted to be
                        // Unknown and shown with that literal text.
                        default:
                            Debug.Assert(mKind == RegistryValueKind.Unknown);
                            return "Unknown";
                    }
                }
            }
            #region fields

            RegistryValueKind mKind;

            #endregion
        }
        /// <summary>
        /// Deletes selected stored rows on Delete or Backspace, highest index first. Example: with
        /// 5 values and rows 1 and 3 selected it removes 3, then 1; ascending order would remove 1
        /// and then the old row 4. After each removal the row count is reset to values + 1, and an
        /// edit of a deleted row is cancelled.
        /// </summary>
        private class RegistryValueGrid : DataGridView
        {
            /// <summary>
            /// Set by the editor's constructor.
            /// </summary>
            public SetRegistryValuesActionBuilderEditor Editor;
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                bool handled = false;
                if (keyData == Keys.Delete || keyData == Keys.Back) {
                    DataGridViewSelectedRowCollection selectedRows = this.SelectedRows;

                    if (selectedRows.Count > 0) {
                        List<int> indices = new List<int>();
                        foreach (DataGridViewRow row in selectedRows) {
                            indices.Add(row.Index);
                        }
                        indices.Sort();
                        indices.Reverse();
                        foreach (int index in indices) {
                            if (index < Editor.Builder.Action.Values.Count) {
                                Editor.Builder.Action.Values.RemoveAt(index);
                                Editor.Builder.Invalidate();
                                this.RowCount = Editor.Builder.Action.Values.Count + 1;
                                this.RefreshEdit();
                                handled = true;
                            }
                            if (index == Editor.mEditingRowIndex) {
                                this.CancelEdit();
                                handled = true;
                            }
                        }
                    }
                }
                // Unhandled keys go on to the grid's standard command-key processing.
                return handled || base.ProcessCmdKey(ref msg, keyData);
            }
        }

        #endregion


        #region Windows Form Designer generated code
        //This method is required by the Windows Form Designer.
        //Do not modify the method contents using the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetRegistryValuesActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ctRegistryKey = new Ralbevio.LannoRex.Update.MakeUpdate.RegistryKeyEditor();
            this.gridValues = new Ralbevio.LannoRex.Update.MakeUpdate.SetRegistryValuesActionBuilderEditor.RegistryValueGrid();
            this.colName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.colKind = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colValue = new Ralbevio.LannoRex.Update.MakeUpdate.ButtonTextBoxColumn();
            this.picHelp = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.gridValues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ActionDescription
            // 
            resources.ApplyResources(this.ActionDescription, "ActionDescription");
            this.ActionDescription.Name = "ActionDescription";
            // 
            // txtDescription
            // 
            resources.ApplyResources(this.txtDescription, "txtDescription");
            this.txtDescription.Name = "txtDescription";
            // 
            // ctRegistryKey
            // 
            resources.ApplyResources(this.ctRegistryKey, "ctRegistryKey");
            this.ctRegistryKey.BackColor = System.Drawing.SystemColors.Window;
            this.ctRegistryKey.Name = "ctRegistryKey";
            // 
            // gridValues
            // 
            this.gridValues.AllowUserToAddRows = false;
            resources.ApplyResources(this.gridValues, "gridValues");
            this.gridValues.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridValues.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridValues.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colKind,
            this.colValue});
            this.gridValues.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridValues.Name = "gridValues";
            this.gridValues.RowTemplate.Height = 20;
            this.gridValues.VirtualMode = true;
            this.gridValues.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gridValues_UserDeletingRow);
            this.gridValues.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(this.gridValues_CancelRowEdit);
            this.gridValues.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridValues_CellValueNeeded);
            this.gridValues.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridValues_RowValidated);
            this.gridValues.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.gridValues_CellPainting);
            this.gridValues.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridValues_CellValuePushed);
            this.gridValues.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.gridValues_EditingControlShowing);
            this.gridValues.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.gridValues_NewRowNeeded);
            this.gridValues.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridValues_CellContentClick);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            // 
            // colKind
            // 
            resources.ApplyResources(this.colKind, "colKind");
            this.colKind.Name = "colKind";
            // 
            // colValue
            // 
            this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colValue.ButtonText = "...";
            this.colValue.ButtonWidth = 20;
            resources.ApplyResources(this.colValue, "colValue");
            this.colValue.Name = "colValue";
            // 
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // SetRegistryValuesActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.gridValues);
            this.Controls.Add(this.ctRegistryKey);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(285, 186);
            this.Name = "SetRegistryValuesActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.gridValues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private RegistryKeyEditor ctRegistryKey;
        private RegistryValueGrid gridValues;
        private ExpansionTextBoxColumn colName;
        private DataGridViewComboBoxColumn colKind;
        private ButtonTextBoxColumn colValue;
        private PictureBox picHelp;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
