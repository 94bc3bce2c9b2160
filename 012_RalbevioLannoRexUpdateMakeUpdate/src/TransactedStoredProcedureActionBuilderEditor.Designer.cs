namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    partial class TransactedStoredProcedureActionBuilderEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactedStoredProcedureActionBuilderEditor));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.txtStoredProcedureName = new ExpansionTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gridParameters = new TransactedStoredProcedureActionBuilderEditor.DbParameterGrid();
            this.colName = new ExpansionTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colValue = new ExpansionTextBoxColumn();
            this.colIsNull = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDirection = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colOutputPropertyName = new ExpansionTextBoxColumn();
            this.chkUseOutputPropertyName = new System.Windows.Forms.CheckBox();
            this.txtOutputPropertyName = new ExpansionTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.udTimeout = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // txtDescription
            // 
            resources.ApplyResources(this.txtDescription, "txtDescription");
            // 
            // cboTransactionName
            // 
            resources.ApplyResources(this.cboTransactionName, "cboTransactionName");
            // 
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // txtStoredProcedureName
            // 
            resources.ApplyResources(this.txtStoredProcedureName, "txtStoredProcedureName");
            this.txtStoredProcedureName.Name = "txtStoredProcedureName";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // gridParameters
            // 
            this.gridParameters.AllowUserToAddRows = false;
            resources.ApplyResources(this.gridParameters, "gridParameters");
            this.gridParameters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridParameters.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.gridParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridParameters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colType,
            this.colValue,
            this.colIsNull,
            this.colSize,
            this.colDirection,
            this.colOutputPropertyName});
            this.gridParameters.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridParameters.Name = "gridParameters";
            this.gridParameters.RowTemplate.Height = 20;
            this.gridParameters.VirtualMode = true;
            this.gridParameters.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(this.gridParameters_CancelRowEdit);
            this.gridParameters.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridParameters_CellValueNeeded);
            this.gridParameters.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridParameters_CellValuePushed);
            this.gridParameters.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.gridParameters_EditingControlShowing);
            this.gridParameters.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.gridParameters_NewRowNeeded);
            this.gridParameters.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridParameters_RowValidated);
            this.gridParameters.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gridParameters_UserDeletingRow);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            // 
            // colType
            // 
            resources.ApplyResources(this.colType, "colType");
            this.colType.Name = "colType";
            this.colType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // colValue
            // 
            this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colValue, "colValue");
            this.colValue.Name = "colValue";
            this.colValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // colIsNull
            // 
            resources.ApplyResources(this.colIsNull, "colIsNull");
            this.colIsNull.Name = "colIsNull";
            this.colIsNull.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colSize
            // 
            resources.ApplyResources(this.colSize, "colSize");
            this.colSize.Name = "colSize";
            // 
            // colDirection
            // 
            resources.ApplyResources(this.colDirection, "colDirection");
            this.colDirection.Name = "colDirection";
            // 
            // colOutputPropertyName
            // 
            resources.ApplyResources(this.colOutputPropertyName, "colOutputPropertyName");
            this.colOutputPropertyName.Name = "colOutputPropertyName";
            // 
            // chkUseOutputPropertyName
            // 
            resources.ApplyResources(this.chkUseOutputPropertyName, "chkUseOutputPropertyName");
            this.chkUseOutputPropertyName.Name = "chkUseOutputPropertyName";
            this.chkUseOutputPropertyName.UseVisualStyleBackColor = true;
            // 
            // txtOutputPropertyName
            // 
            resources.ApplyResources(this.txtOutputPropertyName, "txtOutputPropertyName");
            this.txtOutputPropertyName.Name = "txtOutputPropertyName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // udTimeout
            // 
            resources.ApplyResources(this.udTimeout, "udTimeout");
            this.udTimeout.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.udTimeout.Name = "udTimeout";
            // 
            // TransactedStoredProcedureActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.udTimeout);
            this.Controls.Add(this.chkUseOutputPropertyName);
            this.Controls.Add(this.txtOutputPropertyName);
            this.Controls.Add(this.gridParameters);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtStoredProcedureName);
            this.Controls.Add(this.label4);
            this.MinimumSize = new System.Drawing.Size(513, 291);
            this.Name = "TransactedStoredProcedureActionBuilderEditor";
            this.Controls.SetChildIndex(this.picHelp, 0);
            this.Controls.SetChildIndex(this.txtDescription, 0);
            this.Controls.SetChildIndex(this.cboTransactionName, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.txtStoredProcedureName, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.gridParameters, 0);
            this.Controls.SetChildIndex(this.txtOutputPropertyName, 0);
            this.Controls.SetChildIndex(this.chkUseOutputPropertyName, 0);
            this.Controls.SetChildIndex(this.udTimeout, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private DbParameterGrid gridParameters;
        private ExpansionTextBox txtStoredProcedureName;
        private System.Windows.Forms.CheckBox chkUseOutputPropertyName;
        private ExpansionTextBox txtOutputPropertyName;
        private ExpansionTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewComboBoxColumn colType;
        private ExpansionTextBoxColumn colValue;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colIsNull;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSize;
        private System.Windows.Forms.DataGridViewComboBoxColumn colDirection;
        private ExpansionTextBoxColumn colOutputPropertyName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown udTimeout;
    }
}
