namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	partial class XmlActionBuilderEditor
	{
		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlActionBuilderEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtFileName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.ctTargetFolder = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
			this.lblMultipleNodeBehavior = new System.Windows.Forms.Label();
			this.lblXPath = new System.Windows.Forms.Label();
			this.txtXPath = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.cboMultipleNodeBehavior = new System.Windows.Forms.ComboBox();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.lblNamespaceMappings = new System.Windows.Forms.Label();
			this.gridNamespaceMappings = new Ralbevio.LannoRex.Update.MakeUpdate.NamespaceMappingGrid();
			this.colPrefix = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.colNamespaceUri = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cmdAddFile
			// 
			this.cmdAddFile.Name = "cmdAddFile";
			resources.ApplyResources(this.cmdAddFile, "cmdAddFile");
			// 
			// cmdRemoveFile
			// 
			this.cmdRemoveFile.Name = "cmdRemoveFile";
			resources.ApplyResources(this.cmdRemoveFile, "cmdRemoveFile");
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
			// txtFileName
			// 
			resources.ApplyResources(this.txtFileName, "txtFileName");
			this.txtFileName.Name = "txtFileName";
			// 
			// ctTargetFolder
			// 
			resources.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
			this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
			this.ctTargetFolder.Name = "ctTargetFolder";
			// 
			// lblMultipleNodeBehavior
			// 
			resources.ApplyResources(this.lblMultipleNodeBehavior, "lblMultipleNodeBehavior");
			this.lblMultipleNodeBehavior.Name = "lblMultipleNodeBehavior";
			// 
			// lblXPath
			// 
			resources.ApplyResources(this.lblXPath, "lblXPath");
			this.lblXPath.Name = "lblXPath";
			// 
			// txtXPath
			// 
			resources.ApplyResources(this.txtXPath, "txtXPath");
			this.txtXPath.Name = "txtXPath";
			// 
			// cboMultipleNodeBehavior
			// 
			this.cboMultipleNodeBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboMultipleNodeBehavior.FormattingEnabled = true;
			resources.ApplyResources(this.cboMultipleNodeBehavior, "cboMultipleNodeBehavior");
			this.cboMultipleNodeBehavior.Name = "cboMultipleNodeBehavior";
			this.cboMultipleNodeBehavior.SelectedValueChanged += new System.EventHandler(this.cboMultipleNodeBehavior_SelectedValueChanged);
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
			// lblNamespaceMappings
			// 
			resources.ApplyResources(this.lblNamespaceMappings, "lblNamespaceMappings");
			this.lblNamespaceMappings.Name = "lblNamespaceMappings";
			// 
			// gridNamespaceMappings
			// 
			this.gridNamespaceMappings.AllowUserToAddRows = false;
			resources.ApplyResources(this.gridNamespaceMappings, "gridNamespaceMappings");
			this.gridNamespaceMappings.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridNamespaceMappings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridNamespaceMappings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPrefix,
            this.colNamespaceUri});
			this.gridNamespaceMappings.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.gridNamespaceMappings.Name = "gridNamespaceMappings";
			this.gridNamespaceMappings.VirtualMode = true;
			this.gridNamespaceMappings.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gridNamespaceMappings_UserDeletingRow);
			this.gridNamespaceMappings.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(this.gridNamespaceMappings_CancelRowEdit);
			this.gridNamespaceMappings.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridNamespaceMappings_CellValueNeeded);
			this.gridNamespaceMappings.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridNamespaceMappings_RowValidated);
			this.gridNamespaceMappings.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridNamespaceMappings_CellValuePushed);
			this.gridNamespaceMappings.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.gridNamespaceMappings_NewRowNeeded);
			// 
			// colPrefix
			// 
			resources.ApplyResources(this.colPrefix, "colPrefix");
			this.colPrefix.Name = "colPrefix";
			// 
			// colNamespaceUri
			// 
			this.colNamespaceUri.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.colNamespaceUri, "colNamespaceUri");
			this.colNamespaceUri.Name = "colNamespaceUri";
			// 
			// XmlActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.lblNamespaceMappings);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.cboMultipleNodeBehavior);
			this.Controls.Add(this.txtXPath);
			this.Controls.Add(this.gridNamespaceMappings);
			this.Controls.Add(this.lblXPath);
			this.Controls.Add(this.lblMultipleNodeBehavior);
			this.Controls.Add(this.ctTargetFolder);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.MinimumSize = new System.Drawing.Size(354, 306);
			this.Name = "XmlActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private ExpansionTextBox txtFileName;
		private TargetFolderEditor ctTargetFolder;
		protected System.Windows.Forms.Label lblXPath;
		private ExpansionTextBox txtXPath;
		protected System.Windows.Forms.Label lblMultipleNodeBehavior;
		protected System.Windows.Forms.ComboBox cboMultipleNodeBehavior;
		private System.Windows.Forms.PictureBox picHelp;
		protected System.Windows.Forms.Label label2;
		private ExpansionTextBoxColumn colPrefix;
		private ExpansionTextBoxColumn colNamespaceUri;
		protected System.Windows.Forms.Label lblNamespaceMappings;
		protected NamespaceMappingGrid gridNamespaceMappings;

	}
}
