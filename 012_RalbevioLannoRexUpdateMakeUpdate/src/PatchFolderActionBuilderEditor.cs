/*
 * Binds a patch-folder action to an editor panel. The panel holds a description, base and target
 * source folder text boxes, a recursive check box, a target folder editor and a grid of exclusion
 * filters. BindAction connects each control to the builder's action, and UnbindAction detaches
 * them, so the two run as a pair while a builder is attached. Edits from the target folder editor,
 * the filter grid or OnActionUpdated all end in Builder.Invalidate. Each browse button opens a
 * folder dialog and writes the chosen path into its bound text box.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class PatchFolderActionBuilderEditor : ActionBuilderEditor
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private System.Windows.Forms.TextBox txtBaseSourceFolder;
		private System.Windows.Forms.Button btnBrowseBaseSourceFolder;
		private System.Windows.Forms.Label label4;
		private TargetFolderEditor ctTargetFolder;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.CheckBox chkRecursive;
        private System.Windows.Forms.TextBox txtTargetSourceFolder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnBrowseTargetSourceFolder;
        private System.Windows.Forms.Label label5;
        private StringCollectionGrid gridExclusionFilters;
        private ExpansionTextBoxColumn expansionTextBoxColumn1;

		public PatchFolderActionBuilderEditor()
		{
			InitializeComponent();

			gridExclusionFilters.ResetColumns(false);
		}
		protected override void Dispose(bool disposing)
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.PatchFolderActionEditor; }
		}
		/// <summary>
		/// Casting a null base builder yields null, but a builder of any other type throws on first
		/// access.
		/// </summary>
		private PatchFolderActionBuilder Builder
		{
			get { return (PatchFolderActionBuilder) base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			AddDescriptionBinding(txtDescription);
			AddActionBinding(txtBaseSourceFolder, "Text", "BaseSourceFolder");
            AddActionBinding(txtTargetSourceFolder, "Text", "TargetSourceFolder");
			AddActionBinding(chkRecursive, "Checked", "Recursive");
            
			// The target folder editor is not data-bound: its value is assigned here, and its
			// changes come back only through the TargetFolderUpdated handler.
			ctTargetFolder.TargetFolder=this.Builder.Action.TargetFolder;
			ctTargetFolder.TargetFolderUpdated += new System.EventHandler(ctTargetFolder_TargetFolderUpdated);

			// The grid edits the action's filter list in place and reports edits through
			// CollectionUpdated.
			gridExclusionFilters.Collection = this.Builder.Action.ExclusionFilterList;
		}
		protected override void OnActionUpdated()
		{
			// The null check covers updates raised while no builder is attached. The target folder
			// handler has no check and relies on being subscribed only between bind and unbind.
			if(Builder != null)
			{
				Builder.Invalidate();
			}
		}
		void ctTargetFolder_TargetFolderUpdated(object sender, System.EventArgs e)
		{
			Builder.Invalidate();
		}
		protected override void UnbindAction()
		{
			base.UnbindAction();

			gridExclusionFilters.Collection = null;

			// Removing with a fresh delegate works because delegate equality compares target and
			// method.
			ctTargetFolder.TargetFolderUpdated-= new System.EventHandler(ctTargetFolder_TargetFolderUpdated);
			ctTargetFolder.TargetFolder = null;

			// Bindings are removed in the reverse order in which BindAction added them.
			RemoveBinding(chkRecursive, "Checked");
            RemoveBinding(txtTargetSourceFolder, "Text");
			RemoveBinding(txtBaseSourceFolder, "Text");
            RemoveDescriptionBinding(txtDescription);
		}

		private void btnBrowseBaseSourceFolder_Click(object sender, System.EventArgs e)
		{
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
			{
				// The dialog starts from the folder currently typed. The result is stored relative
				// to the project where possible, and it goes into Text so that the text binding
				// carries it to the action.
				Utilities.SetFolderBrowserStartFolder(dlg, Builder.Project, txtBaseSourceFolder.Text);

				if(dlg.ShowDialog(this) == DialogResult.OK)
				{
					this.txtBaseSourceFolder.Text = Builder.Project.GetRelativeOrAbsolutePath(dlg.SelectedPath);
				}
			}
		}
        private void btnBrowseTargetSourceFolder_Click(object sender, System.EventArgs e)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                Utilities.SetFolderBrowserStartFolder(dlg, Builder.Project, txtTargetSourceFolder.Text);

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtTargetSourceFolder.Text = Builder.Project.GetRelativeOrAbsolutePath(dlg.SelectedPath);
                }
            }
        }

        private void picHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }
        private void gridExclusionFilters_CollectionUpdated(object sender, System.EventArgs e)
        {
            this.Builder.Invalidate();
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatchFolderActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtBaseSourceFolder = new System.Windows.Forms.TextBox();
            this.btnBrowseBaseSourceFolder = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.ctTargetFolder = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.chkRecursive = new System.Windows.Forms.CheckBox();
            this.txtTargetSourceFolder = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnBrowseTargetSourceFolder = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.gridExclusionFilters = new Ralbevio.LannoRex.Update.MakeUpdate.StringCollectionGrid();
            this.expansionTextBoxColumn1 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExclusionFilters)).BeginInit();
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
            // txtBaseSourceFolder
            // 
            resources.ApplyResources(this.txtBaseSourceFolder, "txtBaseSourceFolder");
            this.txtBaseSourceFolder.Name = "txtBaseSourceFolder";
            // 
            // btnBrowseBaseSourceFolder
            // 
            resources.ApplyResources(this.btnBrowseBaseSourceFolder, "btnBrowseBaseSourceFolder");
            this.btnBrowseBaseSourceFolder.Name = "btnBrowseBaseSourceFolder";
            this.btnBrowseBaseSourceFolder.UseVisualStyleBackColor = true;
            this.btnBrowseBaseSourceFolder.Click += new System.EventHandler(this.btnBrowseBaseSourceFolder_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // ctTargetFolder
            // 
            resources.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
            this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
            this.ctTargetFolder.Name = "ctTargetFolder";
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
            // chkRecursive
            // 
            resources.ApplyResources(this.chkRecursive, "chkRecursive");
            this.chkRecursive.Name = "chkRecursive";
            this.chkRecursive.UseVisualStyleBackColor = true;
            // 
            // txtTargetSourceFolder
            // 
            resources.ApplyResources(this.txtTargetSourceFolder, "txtTargetSourceFolder");
            this.txtTargetSourceFolder.Name = "txtTargetSourceFolder";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnBrowseTargetSourceFolder
            // 
            resources.ApplyResources(this.btnBrowseTargetSourceFolder, "btnBrowseTargetSourceFolder");
            this.btnBrowseTargetSourceFolder.Name = "btnBrowseTargetSourceFolder";
            this.btnBrowseTargetSourceFolder.UseVisualStyleBackColor = true;
            this.btnBrowseTargetSourceFolder.Click += new System.EventHandler(this.btnBrowseTargetSourceFolder_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // gridExclusionFilters
            // 
            this.gridExclusionFilters.AllowUserToAddRows = false;
            this.gridExclusionFilters.AllowUserToResizeRows = false;
            resources.ApplyResources(this.gridExclusionFilters, "gridExclusionFilters");
            this.gridExclusionFilters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridExclusionFilters.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.gridExclusionFilters.Collection = null;
            this.gridExclusionFilters.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gridExclusionFilters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridExclusionFilters.ColumnHeadersVisible = false;
            this.gridExclusionFilters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.expansionTextBoxColumn1});
            this.gridExclusionFilters.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridExclusionFilters.GridColor = System.Drawing.SystemColors.InactiveBorder;
            this.gridExclusionFilters.Name = "gridExclusionFilters";
            this.gridExclusionFilters.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridExclusionFilters.RowHeadersVisible = false;
            this.gridExclusionFilters.RowTemplate.Height = 18;
            this.gridExclusionFilters.VirtualMode = true;
            this.gridExclusionFilters.CollectionUpdated += new System.EventHandler(this.gridExclusionFilters_CollectionUpdated);
            // 
            // expansionTextBoxColumn1
            // 
            this.expansionTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn1.Name = "expansionTextBoxColumn1";
            // 
            // PatchFolderActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.gridExclusionFilters);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnBrowseTargetSourceFolder);
            this.Controls.Add(this.txtTargetSourceFolder);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.chkRecursive);
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.ctTargetFolder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnBrowseBaseSourceFolder);
            this.Controls.Add(this.txtBaseSourceFolder);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.MinimumSize = new System.Drawing.Size(415, 326);
            this.Name = "PatchFolderActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExclusionFilters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
