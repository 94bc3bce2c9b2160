using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Ralbevio.LannoRex.Update.Engine.PreserveVisibleNamesAttribute()]
    internal class CreateFileShortcutActionBuilderEditor : ActionBuilderEditor
    {
        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private Label lblFileName;
        private Label ActionDescription;
        private TextBox txtDescription;
        private ToolStripMenuItem cmdAddFile;
        private ToolStripMenuItem cmdRemoveFile;
        private ExpansionTextBox txtArguments;
        private TargetFolderEditor ctShortcutTarget;
        private PictureBox picHelp;

        #region " Windows Form Designer generated code "

        public CreateFileShortcutActionBuilderEditor()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            cboExistingShortcutFoundBehavior.Items.Add(new SimpleValueTypeListItem<Engine.ExistingShortcutFoundBehavior>(Engine.ExistingShortcutFoundBehavior.Replace, Properties.Resources.ExistingShortcutFoundBehavior_Replace));
            cboExistingShortcutFoundBehavior.Items.Add(new SimpleValueTypeListItem<Engine.ExistingShortcutFoundBehavior>(Engine.ExistingShortcutFoundBehavior.Skip, Properties.Resources.ExistingShortcutFoundBehavior_Skip));
            cboExistingShortcutFoundBehavior.Items.Add(new SimpleValueTypeListItem<Engine.ExistingShortcutFoundBehavior>(Engine.ExistingShortcutFoundBehavior.Abort, Properties.Resources.ExistingShortcutFoundBehavior_Abort));

            cboInitialState.Items.Add(new SimpleValueTypeListItem<Engine.ShortcutInitialWindowState>(Engine.ShortcutInitialWindowState.Normal, Properties.Resources.ShortcutInitialWindowState_Normal));
            cboInitialState.Items.Add(new SimpleValueTypeListItem<Engine.ShortcutInitialWindowState>(Engine.ShortcutInitialWindowState.Minimized, Properties.Resources.ShortcutInitialWindowState_Minimized));
            cboInitialState.Items.Add(new SimpleValueTypeListItem<Engine.ShortcutInitialWindowState>(Engine.ShortcutInitialWindowState.Maximized, Properties.Resources.ShortcutInitialWindowState_Maximized));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties specific to action

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.CreateFileShortcutActionEditor; }
        }


        private CreateFileShortcutActionBuilder Builder
        {
            get { return (CreateFileShortcutActionBuilder)base.Builder; }
        }

        #endregion

        #region Binding

        protected override void BindAction()
        {
            base.BindAction();

            Engine.CreateFileShortcutAction action = Builder.Action;

            AddDescriptionBinding(txtDescription);
            AddActionBinding(txtArguments, "Text", "Arguments");
            AddActionBinding(txtShortcutDescription, "Text", "ShortcutDescription");
            AddActionBinding(txtIconIndex, "Text", "IconIndex");

            ctShortcutLocation.TargetFolder = action.ShortcutLocation;
            ctShortcutLocation.TargetFolderUpdated += new EventHandler(folderEditor_TargetFolderUpdated);

            ctShortcutTarget.TargetFolder = action.ShortcutTarget;
            ctShortcutTarget.TargetFolderUpdated += new EventHandler(folderEditor_TargetFolderUpdated);

            ctWorkingDirectory.TargetFolder = action.WorkingDirectory;
            ctWorkingDirectory.TargetFolderUpdated += new EventHandler(folderEditor_TargetFolderUpdated);

            ctIconSource.TargetFolder = action.IconSource;
            ctIconSource.TargetFolderUpdated += new EventHandler(folderEditor_TargetFolderUpdated);

            cboExistingShortcutFoundBehavior.SelectedItem = action.ExistingShortcutFoundBehavior;
            cboExistingShortcutFoundBehavior.SelectedIndexChanged += new EventHandler(cboExistingShortcutFoundBehavior_SelectedIndexChanged);

            cboInitialState.SelectedItem = action.InitialState;
            cboInitialState.SelectedIndexChanged += new EventHandler(cboInitialState_SelectedIndexChanged);
        }

        void folderEditor_TargetFolderUpdated(object sender, EventArgs e)
        {
            Builder.Invalidate();
        }

        protected override void OnActionUpdated()
        {
            if (Builder != null)
            {
                Builder.Invalidate();
            }
        }

        protected override void OnBindingError(BindingCompleteEventArgs e)
        {
            // Allow empty values for icon index
            if (e.Binding.Control == txtIconIndex)
            {
                e.Cancel = false;
            }
        }

        private void txtIconIndex_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Binding iconIndexBinding = txtIconIndex.DataBindings["Text"];
            if (iconIndexBinding != null)
            {
                iconIndexBinding.ReadValue();
            }
        }

        void cboInitialState_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Builder != null)
            {
                Builder.Action.InitialState = ((SimpleValueTypeListItem<Engine.ShortcutInitialWindowState>)cboInitialState.SelectedItem).Value;
                Builder.Invalidate();
            }
        }

        void cboExistingShortcutFoundBehavior_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Builder != null)
            {
                Builder.Action.ExistingShortcutFoundBehavior = ((SimpleValueTypeListItem<Engine.ExistingShortcutFoundBehavior>)cboExistingShortcutFoundBehavior.SelectedItem).Value;
                Builder.Invalidate();
            }
        }

        protected override void UnbindAction()
        {
            base.UnbindAction();

            RemoveDescriptionBinding(txtDescription);
            RemoveBinding(txtArguments, "Text");
            RemoveBinding(txtShortcutDescription, "Text");
            RemoveBinding(txtIconIndex, "Text");

            ctShortcutLocation.TargetFolderUpdated -= new EventHandler(folderEditor_TargetFolderUpdated);
            ctShortcutLocation.TargetFolder = null;

            ctShortcutTarget.TargetFolderUpdated -= new EventHandler(folderEditor_TargetFolderUpdated);
            ctShortcutTarget.TargetFolder = null;

            ctWorkingDirectory.TargetFolderUpdated -= new EventHandler(folderEditor_TargetFolderUpdated);
            ctWorkingDirectory.TargetFolder = null;

            ctIconSource.TargetFolderUpdated -= new EventHandler(folderEditor_TargetFolderUpdated);
            ctIconSource.TargetFolder = null;

            cboExistingShortcutFoundBehavior.SelectedIndexChanged -= new EventHandler(cboExistingShortcutFoundBehavior_SelectedIndexChanged);
            cboInitialState.SelectedIndexChanged -= new EventHandler(cboInitialState_SelectedIndexChanged);
        }
        #endregion

        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }
        private TargetFolderEditor ctWorkingDirectory;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboInitialState;
        private System.Windows.Forms.Label label3;
        private ExpansionTextBox txtShortcutDescription;
        private System.Windows.Forms.Label label4;
        private TargetFolderEditor ctIconSource;
        private System.Windows.Forms.Label label6;
        private ThemeBorderPanel themeBorderPanel1;
        private System.Windows.Forms.TextBox txtIconIndex;
        private TargetFolderEditor ctShortcutLocation;
        private System.Windows.Forms.Label label7;
        protected System.Windows.Forms.ComboBox cboExistingShortcutFoundBehavior;
        protected System.Windows.Forms.Label lblExistingShortcutFoundBehavior;


        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it manually.

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateFileShortcutActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtArguments = new ExpansionTextBox();
            this.ctShortcutTarget = new Update.MakeUpdate.TargetFolderEditor();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.ctWorkingDirectory = new Update.MakeUpdate.TargetFolderEditor();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cboInitialState = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtShortcutDescription = new ExpansionTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ctIconSource = new Update.MakeUpdate.TargetFolderEditor();
            this.label6 = new System.Windows.Forms.Label();
            this.themeBorderPanel1 = new Ralbevio.LannoRex.Update.MakeUpdate.ThemeBorderPanel();
            this.txtIconIndex = new System.Windows.Forms.TextBox();
            this.ctShortcutLocation = new Update.MakeUpdate.TargetFolderEditor();
            this.label7 = new System.Windows.Forms.Label();
            this.cboExistingShortcutFoundBehavior = new System.Windows.Forms.ComboBox();
            this.lblExistingShortcutFoundBehavior = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.themeBorderPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblFileName
            // 
            resources.ApplyResources(this.lblFileName, "lblFileName");
            this.lblFileName.Name = "lblFileName";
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
            // txtArguments
            // 
            resources.ApplyResources(this.txtArguments, "txtArguments");
            this.txtArguments.Name = "txtArguments";
            // 
            // ctShortcutTarget
            // 
            this.ctShortcutTarget.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.ctShortcutTarget, "ctShortcutTarget");
            this.ctShortcutTarget.Name = "ctShortcutTarget";
            this.ctShortcutTarget.PromptForPath = true;
            // 
            // picHelp
            // 
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // ctWorkingDirectory
            // 
            this.ctWorkingDirectory.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.ctWorkingDirectory, "ctWorkingDirectory");
            this.ctWorkingDirectory.Name = "ctWorkingDirectory";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cboInitialState
            // 
            resources.ApplyResources(this.cboInitialState, "cboInitialState");
            this.cboInitialState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboInitialState.FormattingEnabled = true;
            this.cboInitialState.Name = "cboInitialState";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txtShortcutDescription
            // 
            resources.ApplyResources(this.txtShortcutDescription, "txtShortcutDescription");
            this.txtShortcutDescription.Name = "txtShortcutDescription";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // ctIconSource
            // 
            this.ctIconSource.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.ctIconSource, "ctIconSource");
            this.ctIconSource.Name = "ctIconSource";
            this.ctIconSource.PromptForPath = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // themeBorderPanel1
            // 
            this.themeBorderPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.themeBorderPanel1.Controls.Add(this.txtIconIndex);
            resources.ApplyResources(this.themeBorderPanel1, "themeBorderPanel1");
            this.themeBorderPanel1.Name = "themeBorderPanel1";
            // 
            // txtIconIndex
            // 
            this.txtIconIndex.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtIconIndex, "txtIconIndex");
            this.txtIconIndex.Name = "txtIconIndex";
            this.txtIconIndex.Validating += new System.ComponentModel.CancelEventHandler(this.txtIconIndex_Validating);
            // 
            // ctShortcutLocation
            // 
            this.ctShortcutLocation.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.ctShortcutLocation, "ctShortcutLocation");
            this.ctShortcutLocation.Name = "ctShortcutLocation";
            this.ctShortcutLocation.PromptForPath = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cboExistingShortcutFoundBehavior
            // 
            resources.ApplyResources(this.cboExistingShortcutFoundBehavior, "cboExistingShortcutFoundBehavior");
            this.cboExistingShortcutFoundBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboExistingShortcutFoundBehavior.FormattingEnabled = true;
            this.cboExistingShortcutFoundBehavior.Name = "cboExistingShortcutFoundBehavior";
            // 
            // lblExistingShortcutFoundBehavior
            // 
            resources.ApplyResources(this.lblExistingShortcutFoundBehavior, "lblExistingShortcutFoundBehavior");
            this.lblExistingShortcutFoundBehavior.Name = "lblExistingShortcutFoundBehavior";
            // 
            // CreateFileShortcutActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.cboExistingShortcutFoundBehavior);
            this.Controls.Add(this.lblExistingShortcutFoundBehavior);
            this.Controls.Add(this.ctShortcutLocation);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.ctIconSource);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.themeBorderPanel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ctShortcutTarget);
            this.Controls.Add(this.txtShortcutDescription);
            this.Controls.Add(this.cboInitialState);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtArguments);
            this.Controls.Add(this.ctWorkingDirectory);
            this.MinimumSize = new System.Drawing.Size(393, 378);
            this.Name = "CreateFileShortcutActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.themeBorderPanel1.ResumeLayout(false);
            this.themeBorderPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
