/*
 * A Windows Forms editor for a file-deletion action. BindAction connects the description box to
 * the builder, the folder editor to the action's TargetFolder, and the grid to FileNames.
 * UnbindAction undoes each of those connections. Every edit calls Builder.Invalidate, which passes
 * true only when the file list changes, so the file-name scan reruns only when files are edited.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class DeleteFilesActionBuilderEditor : ActionBuilderEditor
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private TargetFolderEditor ctTargetFolder;
		private StringCollectionGrid gridFileNames;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private PaintableTextBoxColumn paintableTextBoxColumn1;
		private PaintableTextBoxColumn paintableTextBoxColumn2;
		private System.Windows.Forms.PictureBox picHelp;
		private ExpansionTextBoxColumn expansionTextBoxColumn1;

		/// <summary>
		/// Leaves the builder null. StartEditingAction assigns it afterwards through the base
		/// Builder property.
		/// </summary>
		public DeleteFilesActionBuilderEditor()
			: this(null)
		{
		}

		public DeleteFilesActionBuilderEditor(DeleteFilesActionBuilder builder) : base()
		{
			InitializeComponent();

			// Runs after InitializeComponent so the grid and its designer-added columns already
			// exist.
			gridFileNames.ResetColumns(true);

			base.Builder = builder;
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.DeleteFilesActionEditor; }
		}

		private DeleteFilesActionBuilder Builder
		{
			get { return (DeleteFilesActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			// OnPropertyChanged pushes each keystroke into Builder.Description, and
			// BindingComplete then revalidates.
			Binding binding = new Binding("Text", Builder, "Description",
				true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(binding_BindingComplete);
			txtDescription.DataBindings.Add(binding);

			ctTargetFolder.TargetFolder = Builder.Action.TargetFolder;
			ctTargetFolder.TargetFolderUpdated += new EventHandler(ctTargetFolder_TargetFolderUpdated);
			gridFileNames.Collection = Builder.Action.FileNames;
		}

		/// <summary>
		/// A folder change does not alter the file names, so the cached file results are reused.
		/// </summary>
		void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
		{
			Builder.Invalidate(false);
		}

		void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Reacts only when text has been written into the builder, not when the control is
			// refreshed from it.
			if (Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
			{
				Builder.Invalidate(false);
			}
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();

			// Detaches the handlers before clearing references so the previous builder gets no
			// further updates from this control.
			gridFileNames.Collection = null;
			ctTargetFolder.TargetFolderUpdated -= new EventHandler(ctTargetFolder_TargetFolderUpdated);
			ctTargetFolder.TargetFolder = null;

			// The guard covers an unbind with no binding in place. The binding is found by its
			// "Text" property name.
			if (txtDescription.DataBindings.Count > 0)
			{
				Binding binding = txtDescription.DataBindings["Text"];
				binding.BindingComplete -= new BindingCompleteEventHandler(binding_BindingComplete);
				txtDescription.DataBindings.Remove(binding);
			}
		}
		
		private void gridFileNames_CollectionUpdated(object sender, System.EventArgs e)
		{
			// An edited file list requires a full rescan for duplicates and bad characters.
			Builder.Invalidate(true);
		}
		
		private void picHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		
		#region Component Designer generated code
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteFilesActionBuilderEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.ctTargetFolder = new TargetFolderEditor();
			this.gridFileNames = new StringCollectionGrid();
			this.expansionTextBoxColumn1 = new ExpansionTextBoxColumn();
			this.paintableTextBoxColumn2 = new PaintableTextBoxColumn();
			this.paintableTextBoxColumn1 = new PaintableTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.picHelp = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.gridFileNames)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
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
			// ctTargetFolder
			// 
			resources.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
			this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
			this.ctTargetFolder.Name = "ctTargetFolder";
			// 
			// gridFileNames
			// 
			this.gridFileNames.AllowUserToAddRows = false;
			this.gridFileNames.AllowUserToResizeRows = false;
			resources.ApplyResources(this.gridFileNames, "gridFileNames");
			this.gridFileNames.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridFileNames.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.gridFileNames.Collection = null;
			this.gridFileNames.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.gridFileNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridFileNames.ColumnHeadersVisible = false;
			this.gridFileNames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.expansionTextBoxColumn1,
            this.paintableTextBoxColumn2,
            this.paintableTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn1});
			this.gridFileNames.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.gridFileNames.GridColor = System.Drawing.SystemColors.InactiveBorder;
			this.gridFileNames.Name = "gridFileNames";
			this.gridFileNames.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.gridFileNames.RowHeadersVisible = false;
			this.gridFileNames.RowTemplate.Height = 18;
			this.gridFileNames.VirtualMode = true;
			this.gridFileNames.CollectionUpdated += new System.EventHandler(this.gridFileNames_CollectionUpdated);
			// 
			// expansionTextBoxColumn1
			// 
			this.expansionTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn1.Name = "expansionTextBoxColumn1";
			// 
			// paintableTextBoxColumn2
			// 
			this.paintableTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.paintableTextBoxColumn2.Name = "paintableTextBoxColumn2";
			// 
			// paintableTextBoxColumn1
			// 
			this.paintableTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.paintableTextBoxColumn1.Name = "paintableTextBoxColumn1";
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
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
			// DeleteFilesActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.gridFileNames);
			this.Controls.Add(this.ctTargetFolder);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.MinimumSize = new System.Drawing.Size(300, 177);
			this.Name = "DeleteFilesActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.gridFileNames)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
