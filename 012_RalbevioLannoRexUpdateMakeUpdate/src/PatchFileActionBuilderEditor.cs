/*
 * A WinForms editor panel for a patch-file action: it lets the user pick a base file and a target
 * file, edit the description and choose the target folder. It also shows the file version and
 * assembly version of each chosen file in read-only boxes. BindAction links the text boxes to the
 * action through the base class bindings and copies the action's target folder into the folder
 * editor. UnbindAction removes those bindings and the folder event subscription, so the two calls
 * are expected to come in pairs. Typing a path, or picking one with a browse button, refreshes
 * that file's version boxes through the TextChanged handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames()]
	class PatchFileActionBuilderEditor : ActionBuilderEditor
	{
		private IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private TargetFolderEditor ctTargetFolder;
		private PictureBox picHelp;
		private Button btnBrowseTargetFile;
		private TextBox txtTargetFileName;
		private Label label2;
		private Button btnBrowseBaseFile;
		private TextBox txtBaseFileName;
		private Label label5;
		private Label label9;
		private Label label10;
		private Label label6;
		private Label label3;
		private Label label4;
		private TextBox txtBaseFileAssemblyVersion;
		private TextBox txtBaseFileVersion;
		private TextBox txtTargetFileVersion;
		private TextBox txtTargetFileAssemblyVersion;
		private OpenFileDialog openFileDialog;

        public PatchFileActionBuilderEditor()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.PatchFileActionEditor; }
        }

        /// <summary>
        /// Casts the base builder to the patch-file builder. A null base builder gives null here,
        /// while a builder of any other type throws InvalidCastException.
        /// </summary>
        private PatchFileActionBuilder Builder
        {
            get { return (PatchFileActionBuilder)base.Builder; }
        }

        /// <summary>
        /// Base bindings come first so that the builder and action exist before the fields are
        /// bound. The version boxes are refreshed at the end because TextChanged is not raised when
        /// the bound text equals what the box already held, so those boxes would otherwise stay
        /// stale.
        /// </summary>
        protected override void BindAction()
        {
            base.BindAction();

            this.AddDescriptionBinding(this.txtDescription);

            this.AddActionBinding(this.txtBaseFileName, "Text", "BaseFileName");
            this.AddActionBinding(this.txtTargetFileName, "Text", "TargetFileName");

            // The target folder is copied into the folder editor rather than bound. Edits there
            // come back only through TargetFolderUpdated, which marks the builder invalid.
            this.ctTargetFolder.TargetFolder = this.Builder.Action.TargetFolder;
            this.ctTargetFolder.TargetFolderUpdated += new EventHandler(ctTargetFolder_TargetFolderUpdated);

            this.setBaseVersionLabels();
            this.setTargetVersionLabels();
        }

        private void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
        {
            this.Builder.Invalidate();
        }

        /// <summary>
        /// The null check covers an update arriving while no builder is attached.
        /// </summary>
        protected override void OnActionUpdated()
        {
            if (this.Builder != null)
            {
                this.Builder.Invalidate();
            }
        }

        /// <summary>
        /// Stored paths may be relative to the project, so they are rebuilt into a full path before
        /// the file is read.
        /// </summary>
        private void setBaseVersionLabels()
        {
            setVersionLabels(this.Builder.Project.ReconstructPath(this.txtBaseFileName.Text), this.txtBaseFileAssemblyVersion, this.txtBaseFileVersion);
        }

        private void setTargetVersionLabels()
        {
            setVersionLabels(this.Builder.Project.ReconstructPath(this.txtTargetFileName.Text), this.txtTargetFileAssemblyVersion, this.txtTargetFileVersion);
        }

        /// <summary>
        /// Fills two boxes from the file on disk. A missing file shows the missing text in both
        /// boxes. For an existing file, each version is read separately. A FileNotFoundException,
        /// such as when the file vanishes between the check and the read, gives the missing text.
        /// Any other failure, or a file with no version, gives the no-version text. For example, a
        /// native DLL with a file version but no assembly metadata shows its file version beside
        /// the no-version text.
        /// </summary>
        private static void setVersionLabels(string fileName, TextBox assemblyVersionTextBox, TextBox fileVersionTextBox)
        {
            string fileVersion = null;
            string assemblyVersion = null;

            if (File.Exists(fileName))
            {
                try
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
                    if (fileVersionInfo != null)
                    {
                        fileVersion = fileVersionInfo.FileVersion;
                    }
                }
                catch (FileNotFoundException)
                {
                    fileVersion = Resources.PatchFileActionEditor_FileMissing;
                }

                Exception exception;
                // This reader reports failure through the out exception instead of throwing, so
                // both the result and the exception are checked.
                Version assemblyVersionObj = AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(fileName, out exception);
                if ((assemblyVersionObj != null) && (exception == null))
                {
                    assemblyVersion = assemblyVersionObj.ToString();
                }
                else if (exception is FileNotFoundException)
                {
                    assemblyVersion = Resources.PatchFileActionEditor_FileMissing;
                }
            }
            else
            {
                fileVersion = Resources.PatchFileActionEditor_FileMissing;
                assemblyVersion = Resources.PatchFileActionEditor_FileMissing;
            }

            // Null here means that no version was found, or that the assembly read failed for a
            // reason other than a missing file.
            if (fileVersion == null)
            {
                fileVersion = Resources.PatchFileActionEditor_FileNoVersion;
            }

            if (assemblyVersion == null)
            {
                assemblyVersion = Resources.PatchFileActionEditor_FileNoVersion;
            }

            fileVersionTextBox.Text = fileVersion;
            assemblyVersionTextBox.Text = assemblyVersion;
        }

        private void txtBaseFileName_TextChanged(object sender, EventArgs e)
        {
            this.setBaseVersionLabels();
        }

        private void txtTargetFileName_TextChanged(object sender, EventArgs e)
        {
            this.setTargetVersionLabels();
        }

        /// <summary>
        /// Opens the dialog at the current file's folder and name. If the stored path is malformed,
        /// GetDirectoryName throws, and the dialog keeps its previous folder.
        /// </summary>
        private void btnBrowseBaseFile_Click(object sender, EventArgs e)
        {
            string fileName = this.Builder.Project.ReconstructPath(this.txtBaseFileName.Text);

            try
            {
                this.openFileDialog.InitialDirectory = Path.GetDirectoryName(fileName);
            }
            catch (ArgumentException)
            {
            }
            catch (IOException)
            {
            }

            this.openFileDialog.FileName = Path.GetFileName(fileName);
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // The chosen path is stored project-relative where possible. Setting the text
                    // updates BaseFileName through the binding and refreshes the version boxes
                    // through TextChanged. If the path cannot be converted, the text is left
                    // unchanged.
                    this.txtBaseFileName.Text = this.Builder.Project.GetRelativeOrAbsolutePath(this.openFileDialog.FileName);
                }
                catch (ArgumentException)
                {
                }
            }
        }

        /// <summary>
        /// Works like the base-file browse, but reads and writes the target file name.
        /// </summary>
        private void btnBrowseTargetFile_Click(object sender, EventArgs e)
        {
            string fileName = this.Builder.Project.ReconstructPath(this.txtTargetFileName.Text);

            try
            {
                this.openFileDialog.InitialDirectory = Path.GetDirectoryName(fileName);
            }
            catch (ArgumentException)
            {
            }
            catch (IOException)
            {
            }

            this.openFileDialog.FileName = Path.GetFileName(fileName);
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    this.txtTargetFileName.Text = this.Builder.Project.GetRelativeOrAbsolutePath(this.openFileDialog.FileName);
                }
                catch (ArgumentException)
                {
                }
            }
        }

        protected override void UnbindAction()
        {
            base.UnbindAction();

            this.RemoveDescriptionBinding(this.txtDescription);
            this.RemoveBinding(this.txtBaseFileName, "Text");
            this.RemoveBinding(this.txtTargetFileName, "Text");

            // Removing a freshly created delegate works because delegates compare equal when their
            // target and method match.
            this.ctTargetFolder.TargetFolderUpdated -= new EventHandler(ctTargetFolder_TargetFolderUpdated);
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        /// <summary>
        /// Designer layout: most sizes, positions and texts come from the form's resources, the
        /// four version boxes are borderless and read-only, and the panel cannot shrink below 420
        /// by 250.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatchFileActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ctTargetFolder = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.btnBrowseTargetFile = new System.Windows.Forms.Button();
            this.txtTargetFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnBrowseBaseFile = new System.Windows.Forms.Button();
            this.txtBaseFileName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtBaseFileAssemblyVersion = new System.Windows.Forms.TextBox();
            this.txtBaseFileVersion = new System.Windows.Forms.TextBox();
            this.txtTargetFileVersion = new System.Windows.Forms.TextBox();
            this.txtTargetFileAssemblyVersion = new System.Windows.Forms.TextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // btnBrowseTargetFile
            // 
            resources.ApplyResources(this.btnBrowseTargetFile, "btnBrowseTargetFile");
            this.btnBrowseTargetFile.Name = "btnBrowseTargetFile";
            this.btnBrowseTargetFile.UseVisualStyleBackColor = true;
            this.btnBrowseTargetFile.Click += new System.EventHandler(this.btnBrowseTargetFile_Click);
            // 
            // txtTargetFileName
            // 
            resources.ApplyResources(this.txtTargetFileName, "txtTargetFileName");
            this.txtTargetFileName.Name = "txtTargetFileName";
            this.txtTargetFileName.TextChanged += new System.EventHandler(this.txtTargetFileName_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnBrowseBaseFile
            // 
            resources.ApplyResources(this.btnBrowseBaseFile, "btnBrowseBaseFile");
            this.btnBrowseBaseFile.Name = "btnBrowseBaseFile";
            this.btnBrowseBaseFile.UseVisualStyleBackColor = true;
            this.btnBrowseBaseFile.Click += new System.EventHandler(this.btnBrowseBaseFile_Click);
            // 
            // txtBaseFileName
            // 
            resources.ApplyResources(this.txtBaseFileName, "txtBaseFileName");
            this.txtBaseFileName.Name = "txtBaseFileName";
            this.txtBaseFileName.TextChanged += new System.EventHandler(this.txtBaseFileName_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtBaseFileAssemblyVersion
            // 
            this.txtBaseFileAssemblyVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtBaseFileAssemblyVersion, "txtBaseFileAssemblyVersion");
            this.txtBaseFileAssemblyVersion.Name = "txtBaseFileAssemblyVersion";
            this.txtBaseFileAssemblyVersion.ReadOnly = true;
            // 
            // txtBaseFileVersion
            // 
            this.txtBaseFileVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtBaseFileVersion, "txtBaseFileVersion");
            this.txtBaseFileVersion.Name = "txtBaseFileVersion";
            this.txtBaseFileVersion.ReadOnly = true;
            // 
            // txtTargetFileVersion
            // 
            this.txtTargetFileVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtTargetFileVersion, "txtTargetFileVersion");
            this.txtTargetFileVersion.Name = "txtTargetFileVersion";
            this.txtTargetFileVersion.ReadOnly = true;
            // 
            // txtTargetFileAssemblyVersion
            // 
            this.txtTargetFileAssemblyVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtTargetFileAssemblyVersion, "txtTargetFileAssemblyVersion");
            this.txtTargetFileAssemblyVersion.Name = "txtTargetFileAssemblyVersion";
            this.txtTargetFileAssemblyVersion.ReadOnly = true;
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // PatchFileActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtTargetFileAssemblyVersion);
            this.Controls.Add(this.txtTargetFileVersion);
            this.Controls.Add(this.txtBaseFileVersion);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnBrowseTargetFile);
            this.Controls.Add(this.txtTargetFileName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowseBaseFile);
            this.Controls.Add(this.txtBaseFileName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.ctTargetFolder);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtBaseFileAssemblyVersion);
            this.MinimumSize = new System.Drawing.Size(420, 250);
            this.Name = "PatchFileActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
