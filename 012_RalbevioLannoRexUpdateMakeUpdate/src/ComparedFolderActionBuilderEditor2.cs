/*
 * Edits a compared-folder action through its builder: description, base and compare folders,
 * recursion, deletion of removed files, target folder, comparison mode and exclusion filters.
 * BindAction ties the text boxes and check boxes to the builder and its action with two-way
 * bindings. Every value they write back, every target folder or filter grid change, and every
 * OnActionUpdated call ends in the builder's Invalidate. The preview button tracks the builder's
 * IsValid through IsValidChanged. UnbindAction detaches these handlers and bindings from
 * this.Builder, so it must run while the same builder that BindAction used is still attached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class ComparedFolderActionBuilderEditor2 : ActionBuilderEditor
	{
		private IContainer components;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label ActionDescription;

		private System.Windows.Forms.TextBox txtDescription;

		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;

		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;

		private System.Windows.Forms.TextBox txtBaseFolder;

		private System.Windows.Forms.Button btnBrowseBaseFolder;

		private System.Windows.Forms.Label label4;

		private TargetFolderEditor ctTargetFolder;

		private System.Windows.Forms.Button btnBrowseCompareFolder;

		private System.Windows.Forms.TextBox txtCompareFolder;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.CheckBox chkRecursive;

		private System.Windows.Forms.PictureBox picHelp;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.RadioButton rdoCompareByDate;

		private System.Windows.Forms.RadioButton rdoCompareByContent;

		private System.Windows.Forms.Button btnPreview;

		private StringCollectionGrid gridExcludedFilters;

		private ExpansionTextBoxColumn expansionTextBoxColumn1;

		private ExpansionTextBoxColumn expansionTextBoxColumn2;

		private ExpansionTextBoxColumn expansionTextBoxColumn3;

		private ExpansionTextBoxColumn expansionTextBoxColumn4;

		private CheckBox chkDeleteRemovedFiles;

		private ExpansionTextBoxColumn expansionTextBoxColumn5;

		protected override EditorHelpTopic HelpTopic
		{
			get
			{
				return EditorHelpTopic.ComparedFolderActionEditor;
			}
		}

		/// <summary>
		/// A parenthesised cast, so a null base builder gives null, which the handlers below check
		/// for, while a builder of another type throws InvalidCastException.
		/// </summary>
		private ComparedFolderActionBuilder2 Builder
		{
			get
			{
				return (ComparedFolderActionBuilder2)base.Builder;
			}
		}

		public ComparedFolderActionBuilderEditor2()
		{
			this.InitializeComponent();
			// Runs after InitializeComponent has added the grid's five columns, so the reset acts
			// on a fully built grid.
			this.gridExcludedFilters.ResetColumns(false);
		}

		protected override void BindAction()
		{
			// OnPropertyChanged pushes each edit into the source as it is typed rather than on
			// validation, so the builder is invalidated per keystroke.
			Binding binding = new Binding("Text", this.Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			this.txtDescription.DataBindings.Add(binding);
			binding = new Binding("Text", this.Builder.Action, "BaseFolder", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			this.txtBaseFolder.DataBindings.Add(binding);
			binding = new Binding("Text", this.Builder.Action, "CompareFolder", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			this.txtCompareFolder.DataBindings.Add(binding);
			binding = new Binding("Checked", this.Builder.Action, "Recursive", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			this.chkRecursive.DataBindings.Add(binding);
			binding = new Binding("Checked", this.Builder.Action, "DeleteRemovedFiles", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			this.chkDeleteRemovedFiles.DataBindings.Add(binding);
			// The target folder is not data-bound; the editor gets the action's TargetFolder
			// object directly and reports edits through TargetFolderUpdated.
			this.ctTargetFolder.TargetFolder = ((FolderAction)this.Builder.Action).TargetFolder;
			this.ctTargetFolder.TargetFolderUpdated += new EventHandler(this.ctTargetFolder_TargetFolderUpdated);
			// Checking a radio button that was unchecked raises its CheckedChanged handler, which
			// writes the matching mode back to the action, so any mode other than Content can end
			// up stored as Date.
			if (this.Builder.Action.ComparisonMode == FileComparisonMode.Content)
			{
				this.rdoCompareByContent.Checked = true;
			}
			else
			{
				this.rdoCompareByDate.Checked = true;
			}
			this.gridExcludedFilters.Collection = this.Builder.Action.ExclusionFilterList;
			// IsValidChanged only reports later changes, so the button's starting state is set
			// from IsValid right after subscribing.
			this.Builder.IsValidChanged += new EventHandler(this.Builder_IsValidChanged);
			this.btnPreview.Enabled = this.Builder.IsValid;
		}

		/// <summary>
		/// BindingComplete fires both when a control is filled from the source and when it writes
		/// back; only DataSourceUpdate, the write-back, invalidates, so binding alone does not.
		/// </summary>
		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			if (this.Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
			{
				this.Builder.Invalidate();
			}
		}

		private void btnBrowseBaseFolder_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				// The dialog opens at a folder derived from the current text, and the chosen path
				// is stored project-relative or absolute; setting Text then flows through the
				// active binding into the action's BaseFolder.
				Utilities.SetFolderBrowserStartFolder(folderBrowserDialog, this.Builder.Project, this.txtBaseFolder.Text);
				if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
				{
					this.txtBaseFolder.Text = this.Builder.Project.GetRelativeOrAbsolutePath(folderBrowserDialog.SelectedPath);
				}
			}
		}

		private void btnBrowseCompareFolder_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				// Same flow as the base folder browser, ending in the action's CompareFolder
				// through its binding.
				Utilities.SetFolderBrowserStartFolder(folderBrowserDialog, this.Builder.Project, this.txtCompareFolder.Text);
				if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
				{
					this.txtCompareFolder.Text = this.Builder.Project.GetRelativeOrAbsolutePath(folderBrowserDialog.SelectedPath);
				}
			}
		}

		private void btnPreview_Click(object sender, EventArgs e)
		{
			// IsValid is checked again here rather than relying only on the button's Enabled
			// state; the dialog is owned by the form that hosts this control.
			if (this.Builder != null && this.Builder.IsValid)
			{
				using (ActionPreviewDialog actionPreviewDialog = new ActionPreviewDialog(this.Builder, null))
				{
					actionPreviewDialog.ShowDialog(this.FindForm());
				}
			}
		}

		private void Builder_IsValidChanged(object sender, EventArgs e)
		{
			this.btnPreview.Enabled = (this.Builder != null && this.Builder.IsValid);
		}

		private void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
		{
			this.Builder.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void gridExcludedFilters_CollectionUpdated(object sender, EventArgs e)
		{
			this.Builder.Invalidate();
		}

		/// <summary>
		/// Sizes, positions and texts come from the resource file through ApplyResources. The grid
		/// runs in virtual mode with no user-added rows and five fill-width columns, and its
		/// CollectionUpdated event is wired to invalidate the builder.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ComparedFolderActionBuilderEditor2));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtBaseFolder = new System.Windows.Forms.TextBox();
			this.btnBrowseBaseFolder = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.ctTargetFolder = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
			this.btnBrowseCompareFolder = new System.Windows.Forms.Button();
			this.txtCompareFolder = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chkRecursive = new System.Windows.Forms.CheckBox();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.rdoCompareByDate = new System.Windows.Forms.RadioButton();
			this.rdoCompareByContent = new System.Windows.Forms.RadioButton();
			this.btnPreview = new System.Windows.Forms.Button();
			this.gridExcludedFilters = new Ralbevio.LannoRex.Update.MakeUpdate.StringCollectionGrid();
			this.expansionTextBoxColumn5 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.expansionTextBoxColumn4 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.expansionTextBoxColumn3 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.expansionTextBoxColumn2 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.expansionTextBoxColumn1 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
			this.chkDeleteRemovedFiles = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)this.picHelp).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.gridExcludedFilters).BeginInit();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.cmdAddFile.Name = "cmdAddFile";
			componentResourceManager.ApplyResources(this.cmdAddFile, "cmdAddFile");
			this.cmdRemoveFile.Name = "cmdRemoveFile";
			componentResourceManager.ApplyResources(this.cmdRemoveFile, "cmdRemoveFile");
			componentResourceManager.ApplyResources(this.ActionDescription, "ActionDescription");
			this.ActionDescription.Name = "ActionDescription";
			componentResourceManager.ApplyResources(this.txtDescription, "txtDescription");
			this.txtDescription.Name = "txtDescription";
			componentResourceManager.ApplyResources(this.txtBaseFolder, "txtBaseFolder");
			this.txtBaseFolder.Name = "txtBaseFolder";
			componentResourceManager.ApplyResources(this.btnBrowseBaseFolder, "btnBrowseBaseFolder");
			this.btnBrowseBaseFolder.Name = "btnBrowseBaseFolder";
			this.btnBrowseBaseFolder.UseVisualStyleBackColor = true;
			this.btnBrowseBaseFolder.Click += new System.EventHandler(this.btnBrowseBaseFolder_Click);
			componentResourceManager.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			componentResourceManager.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
			this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
			this.ctTargetFolder.Name = "ctTargetFolder";
			componentResourceManager.ApplyResources(this.btnBrowseCompareFolder, "btnBrowseCompareFolder");
			this.btnBrowseCompareFolder.Name = "btnBrowseCompareFolder";
			this.btnBrowseCompareFolder.UseVisualStyleBackColor = true;
			this.btnBrowseCompareFolder.Click += new System.EventHandler(this.btnBrowseCompareFolder_Click);
			componentResourceManager.ApplyResources(this.txtCompareFolder, "txtCompareFolder");
			this.txtCompareFolder.Name = "txtCompareFolder";
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this.chkRecursive, "chkRecursive");
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.picHelp, "picHelp");
			this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picHelp.Image = Properties.Resources.Help;
			this.picHelp.Name = "picHelp";
			this.picHelp.TabStop = false;
			this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
			componentResourceManager.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			componentResourceManager.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			componentResourceManager.ApplyResources(this.rdoCompareByDate, "rdoCompareByDate");
			this.rdoCompareByDate.Name = "rdoCompareByDate";
			this.rdoCompareByDate.TabStop = true;
			this.rdoCompareByDate.UseVisualStyleBackColor = true;
			this.rdoCompareByDate.CheckedChanged += new System.EventHandler(this.rdoCompareByDate_CheckedChanged);
			componentResourceManager.ApplyResources(this.rdoCompareByContent, "rdoCompareByContent");
			this.rdoCompareByContent.Name = "rdoCompareByContent";
			this.rdoCompareByContent.TabStop = true;
			this.rdoCompareByContent.UseVisualStyleBackColor = true;
			this.rdoCompareByContent.CheckedChanged += new System.EventHandler(this.rdoCompareByContent_CheckedChanged);
			componentResourceManager.ApplyResources(this.btnPreview, "btnPreview");
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			this.gridExcludedFilters.AllowUserToAddRows = false;
			this.gridExcludedFilters.AllowUserToResizeRows = false;
			componentResourceManager.ApplyResources(this.gridExcludedFilters, "gridExcludedFilters");
			this.gridExcludedFilters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridExcludedFilters.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.gridExcludedFilters.Collection = null;
			this.gridExcludedFilters.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.gridExcludedFilters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridExcludedFilters.ColumnHeadersVisible = false;
			this.gridExcludedFilters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.expansionTextBoxColumn5, this.expansionTextBoxColumn4, this.expansionTextBoxColumn3, this.expansionTextBoxColumn2, this.expansionTextBoxColumn1 });
			this.gridExcludedFilters.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.gridExcludedFilters.GridColor = System.Drawing.SystemColors.InactiveBorder;
			this.gridExcludedFilters.Name = "gridExcludedFilters";
			this.gridExcludedFilters.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.gridExcludedFilters.RowHeadersVisible = false;
			this.gridExcludedFilters.RowTemplate.Height = 18;
			this.gridExcludedFilters.VirtualMode = true;
			this.gridExcludedFilters.CollectionUpdated += new System.EventHandler(this.gridExcludedFilters_CollectionUpdated);
			this.expansionTextBoxColumn5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn5.Name = "expansionTextBoxColumn5";
			this.expansionTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn4.Name = "expansionTextBoxColumn4";
			this.expansionTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn3.Name = "expansionTextBoxColumn3";
			this.expansionTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn2.Name = "expansionTextBoxColumn2";
			this.expansionTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.expansionTextBoxColumn1.Name = "expansionTextBoxColumn1";
			componentResourceManager.ApplyResources(this.chkDeleteRemovedFiles, "chkDeleteRemovedFiles");
			this.chkDeleteRemovedFiles.Name = "chkDeleteRemovedFiles";
			this.chkDeleteRemovedFiles.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.chkDeleteRemovedFiles);
			base.Controls.Add(this.gridExcludedFilters);
			base.Controls.Add(this.btnPreview);
			base.Controls.Add(this.rdoCompareByContent);
			base.Controls.Add(this.rdoCompareByDate);
			base.Controls.Add(this.label7);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.picHelp);
			base.Controls.Add(this.chkRecursive);
			base.Controls.Add(this.btnBrowseCompareFolder);
			base.Controls.Add(this.txtCompareFolder);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.ctTargetFolder);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.btnBrowseBaseFolder);
			base.Controls.Add(this.txtBaseFolder);
			base.Controls.Add(this.txtDescription);
			base.Controls.Add(this.ActionDescription);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.label2);
			this.MinimumSize = new System.Drawing.Size(354, 318);
			base.Name = "ComparedFolderActionBuilderEditor2";
			((System.ComponentModel.ISupportInitialize)this.picHelp).EndInit();
			((System.ComponentModel.ISupportInitialize)this.gridExcludedFilters).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			this.ShowHelp();
		}

		/// <summary>
		/// CheckedChanged fires on both the button being cleared and the one being set, so only the
		/// newly checked button writes a mode; the null checks cover changes made while no builder
		/// or action is attached.
		/// </summary>
		private void rdoCompareByContent_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdoCompareByContent.Checked && this.Builder != null && this.Builder.Action != null)
			{
				this.Builder.Action.ComparisonMode = FileComparisonMode.Content;
			}
		}

		private void rdoCompareByDate_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdoCompareByDate.Checked && this.Builder != null && this.Builder.Action != null)
			{
				this.Builder.Action.ComparisonMode = FileComparisonMode.Date;
			}
		}

		/// <summary>
		/// Undoes BindAction. Each binding is looked up by its property name and removed only if
		/// the control still has one, after its BindingComplete handler is detached.
		/// </summary>
		protected override void UnbindAction()
		{
			base.UnbindAction();
			this.gridExcludedFilters.Collection = null;
			this.Builder.IsValidChanged -= new EventHandler(this.Builder_IsValidChanged);
			this.ctTargetFolder.TargetFolderUpdated -= new EventHandler(this.ctTargetFolder_TargetFolderUpdated);
			// The update handler is removed first, so any update event raised while the editor is
			// cleared no longer reaches the builder.
			this.ctTargetFolder.TargetFolder = null;
			if (this.txtDescription.DataBindings.Count > 0)
			{
				Binding descriptionBinding = this.txtDescription.DataBindings["Text"];
				descriptionBinding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);
				this.txtDescription.DataBindings.Remove(descriptionBinding);
			}
			if (this.txtBaseFolder.DataBindings.Count > 0)
			{
				Binding baseFolderBinding = this.txtBaseFolder.DataBindings["Text"];
				baseFolderBinding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);
				this.txtBaseFolder.DataBindings.Remove(baseFolderBinding);
			}
			if (this.txtCompareFolder.DataBindings.Count > 0)
			{
				Binding compareFolderBinding = this.txtCompareFolder.DataBindings["Text"];
				compareFolderBinding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);
				this.txtCompareFolder.DataBindings.Remove(compareFolderBinding);
			}
			if (this.chkRecursive.DataBindings.Count > 0)
			{
				Binding recursiveBinding = this.chkRecursive.DataBindings["Checked"];
				recursiveBinding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);
				this.chkRecursive.DataBindings.Remove(recursiveBinding);
			}
			if (this.chkDeleteRemovedFiles.DataBindings.Count > 0)
			{
				Binding deleteRemovedFilesBinding = this.chkDeleteRemovedFiles.DataBindings["Checked"];
				deleteRemovedFilesBinding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);
				this.chkDeleteRemovedFiles.DataBindings.Remove(deleteRemovedFilesBinding);
			}
		}

		/// <summary>
		/// Forwards an action update to the builder as an Invalidate, as the bound controls do,
		/// skipping it when no builder is attached.
		/// </summary>
		protected override void OnActionUpdated()
		{
			if (this.Builder != null)
			{
				this.Builder.Invalidate();
			}
		}
	}
}
