/*
 * A Windows Forms editor panel that shows and edits the settings of an action which runs an msi
 * package, writing changes back to Builder.Action. The constructor fills the two combo boxes with
 * wrapped enum values and then hands over the builder. BindAction loads the action into the
 * controls, using data bindings for plain properties and event handlers for the file path and the
 * two combos; UnbindAction removes every binding and handler it added. File paths go through
 * setMapping, which turns them into a FileMappingInfo on the action.
 */
using System;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.IO;
using System.Security;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[Engine.PreserveVisibleNames]
	internal class ExecuteMsi2ActionBuilderEditor : ActionBuilderEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox picHelp;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label ActionDescription;
		private ExpansionTextBox txtDisplayName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel pnlFile;
		private System.Windows.Forms.Button btnMsiFile;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtMsiFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkQuietSwitch;
		private System.Windows.Forms.CheckBox chkPassiveSwitch;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboFailureAction;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cboRollbackBehavior;
		private ExpansionTextBox txtExitCodeSharedPropertyName;
		private System.Windows.Forms.CheckBox chkStoreExitCode;
		private System.Windows.Forms.CheckBox chkSetManagerAppDir;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtMaxWait;
		private ExpansionTextBox txtMsiExecPropertiesTag;
		private System.Windows.Forms.Label label7;

		/// <summary>
		/// Chains with a null builder; btnMsiFile_Click checks for that null before using Builder.
		/// </summary>
		public ExecuteMsi2ActionBuilderEditor()
			: this(null)
		{
		}

        public ExecuteMsi2ActionBuilderEditor(ExecuteMsi2ActionBuilder builder)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Both change handlers cast SelectedItem back to SimpleValueTypeListItem to read
            // Value, so every item added here must be of that wrapper type.
            cboFailureAction.Items.Add(new SimpleValueTypeListItem<Engine.MsiFailureBehavior>(Engine.MsiFailureBehavior.Abort, Resources.MsiFailureBehavior_Abort));
            cboFailureAction.Items.Add(new SimpleValueTypeListItem<Engine.MsiFailureBehavior>(Engine.MsiFailureBehavior.Continue, Resources.MsiFailureBehavior_Continue));
            cboRollbackBehavior.Items.Add(new SimpleValueTypeListItem<Engine.MsiRollbackBehavior>(Engine.MsiRollbackBehavior.LeaveAsInstalled, Resources.MsiRollbackBehavior_Leave));
            cboRollbackBehavior.Items.Add(new SimpleValueTypeListItem<Engine.MsiRollbackBehavior>(Engine.MsiRollbackBehavior.Uninstall, Resources.MsiRollbackBehavior_Uninstall));

            // Assigned only after the combo boxes are filled, so their items already exist when
            // the action is loaded.
            base.Builder = builder;
        }

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.ExecuteMsi2ActionEditor; }
        }

        /// <summary>
        /// Typed view over the base property; it returns null while no builder is set, and the cast
        /// fails if the base holds a builder of another type.
        /// </summary>
        private new ExecuteMsi2ActionBuilder Builder
        {
            get { return (ExecuteMsi2ActionBuilder)base.Builder; }
        }

        protected override void BindAction()
        {
            base.BindAction();

            this.AddDescriptionBinding(txtDescription);
            this.AddActionBinding(txtDisplayName, "Text", "DisplayName");

            // With no mapping the text box keeps whatever text it already has.
            if (Builder.Action.FileMapping != null)
                txtMsiFile.Text = Builder.Action.FileMapping.SourceFileName;
            // Hooked only after the initial text is set, so loading the action does not run
            // setMapping or invalidate the builder.
            txtMsiFile.TextChanged += TxtMsiFile_TextChanged;

            this.AddActionBinding(chkQuietSwitch, "Checked", "ApplyQuietSwitch");
            this.AddActionBinding(chkPassiveSwitch, "Checked", "ApplyPassiveSwitch");

            // The handler is attached after the initial selection, so loading does not write the
            // value back or call Builder.Invalidate.
            cboFailureAction.SelectedItem = Builder.Action.FailureBehavior;
            cboFailureAction.SelectedIndexChanged += cboFailureAction_SelectedIndexChanged;

            this.AddActionBinding(chkStoreExitCode, "Checked", "StoreExitCode");
            this.AddActionBinding(txtExitCodeSharedPropertyName, "Text", "ExitCodeSharedPropertyName");

            cboRollbackBehavior.SelectedItem = Builder.Action.RollbackBehavior;
            cboRollbackBehavior.SelectedIndexChanged += cboRollbackBehavior_SelectedIndexChanged;

            this.AddActionBinding(chkSetManagerAppDir, "Checked", "SetManagerAppDir");

            this.AddActionBinding(txtMaxWait, "Text", "MaxWaitForInstallerInSeconds");

            this.AddActionBinding(txtMsiExecPropertiesTag, "Text", "MsiExecPropertiesTag");
        }

        private void cboRollbackBehavior_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen enum value straight onto the action, since this combo has no data
            // binding.
            Builder.Action.RollbackBehavior = ((SimpleValueTypeListItem<Engine.MsiRollbackBehavior>)cboRollbackBehavior.SelectedItem).Value;

            Builder.Invalidate();
        }

        private void cboFailureAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            Builder.Action.FailureBehavior = ((SimpleValueTypeListItem<Engine.MsiFailureBehavior>)cboFailureAction.SelectedItem).Value;

            // Abort unchecks and disables the store-exit-code box; Continue only re-enables it and
            // leaves it unchecked, so the user must tick it again.
            if (Builder.Action.FailureBehavior == Engine.MsiFailureBehavior.Abort)
            {
                chkStoreExitCode.Checked = false;
                chkStoreExitCode.Enabled = false;
            }
            else if (Builder.Action.FailureBehavior == Engine.MsiFailureBehavior.Continue)
            {
                chkStoreExitCode.Enabled = true;
            }

            Builder.Invalidate();
        }

        private void TxtMsiFile_TextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, so a partly typed or invalid path stores an empty mapping
            // until the text forms a usable path.
            setMapping(txtMsiFile.Text);

            Builder.Invalidate(true);
        }

        /// <summary>
        /// Mirrors BindAction so that no handler or binding keeps writing into an action that is no
        /// longer being edited.
        /// </summary>
        protected override void UnbindAction()
        {
            base.UnbindAction();

            this.RemoveBinding(txtDescription, "Text");
            this.RemoveBinding(txtDisplayName, "Text");
            txtMsiFile.TextChanged -= TxtMsiFile_TextChanged;
            this.RemoveBinding(chkQuietSwitch, "Checked");
            this.RemoveBinding(chkPassiveSwitch, "Checked");
            cboFailureAction.SelectedIndexChanged -= cboFailureAction_SelectedIndexChanged;
            this.RemoveBinding(chkStoreExitCode, "Checked");
            this.RemoveBinding(txtExitCodeSharedPropertyName, "Text");
            cboRollbackBehavior.SelectedIndexChanged -= cboRollbackBehavior_SelectedIndexChanged;
            this.RemoveBinding(chkSetManagerAppDir, "Checked");
            this.RemoveBinding(txtMaxWait, "Text");
            this.RemoveBinding(txtMsiExecPropertiesTag, "Text");
        }

        private void btnMsiFile_Click(object sender, EventArgs e)
		{
			if (Builder == null)
				return;

			if (openFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				string filename = openFileDialog.FileName;

				// On success the box shows SourceFileName as stored, which comes from
				// GetRelativeOrAbsolutePath; setting Text fires TxtMsiFile_TextChanged while the
				// handler is attached, and setMapping then resolves that stored form through
				// ReconstructPath.
				if (setMapping(filename))
				{
					txtMsiFile.Text = Builder.Action.FileMapping.SourceFileName;

					// This is the editor control's own Invalidate, not Builder.Invalidate.
					Invalidate();
				}
			}
		}

        /// <summary>
        /// Returns true only when a mapping was stored; every failure stores an empty mapping, so
        /// the action never keeps the previous file after a bad path. Example: "C:\pkgs\setup.msi"
        /// gives target "setup.msi" and a source from GetRelativeOrAbsolutePath.
        /// </summary>
        private bool setMapping(string filename)
        {
            FileInfo sourceFile = null;
            try
            {
                // A relative path, as shown after browsing, is resolved against the project.
                sourceFile = new FileInfo(string.IsNullOrEmpty(filename) ? filename : Builder.Project.ReconstructPath(filename));
            }
            catch (ArgumentException) { }
            catch (SecurityException) { }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
            catch (NotSupportedException) { }

            // Null here means the FileInfo constructor threw one of the caught exceptions.
            if (sourceFile == null)
            {
                Builder.Action.FileMapping = new Engine.FileMappingInfo(string.Empty, string.Empty);
                return false;
            }
            // The target keeps only the bare file name, without any directory.
            var targetFile = sourceFile.Name;

            Engine.FileMappingInfo mapping = null;

            try
            {
                // Catches an ArgumentException thrown either by the path conversion or by the
                // FileMappingInfo constructor.
                mapping = new Engine.FileMappingInfo(Builder.Project.GetRelativeOrAbsolutePath(sourceFile.FullName), targetFile);
            }
            catch (ArgumentException) { }

            if (mapping == null)
            {
                Builder.Action.FileMapping = new Engine.FileMappingInfo(string.Empty, string.Empty);
                return false;
            }

            Builder.Action.FileMapping = mapping;
            return true;
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Designer components are disposed only on an explicit dispose, not from a finalizer,
			// and the base class is always disposed last.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDisplayName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlFile = new System.Windows.Forms.Panel();
            this.btnMsiFile = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtMsiFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkQuietSwitch = new System.Windows.Forms.CheckBox();
            this.chkPassiveSwitch = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboFailureAction = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cboRollbackBehavior = new System.Windows.Forms.ComboBox();
            this.txtExitCodeSharedPropertyName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.chkStoreExitCode = new System.Windows.Forms.CheckBox();
            this.chkSetManagerAppDir = new System.Windows.Forms.CheckBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.label6 = new System.Windows.Forms.Label();
            this.txtMaxWait = new System.Windows.Forms.TextBox();
            this.txtMsiExecPropertiesTag = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label7 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.pnlFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // picHelp
            // 
            this.picHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            this.picHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.picHelp.Location = new System.Drawing.Point(354, 0);
            this.picHelp.Name = "picHelp";
            this.picHelp.Size = new System.Drawing.Size(16, 16);
            this.picHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picHelp.TabIndex = 19;
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(0, 19);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(370, 20);
            this.txtDescription.TabIndex = 17;
            // 
            // ActionDescription
            // 
            this.ActionDescription.AutoSize = true;
            this.ActionDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ActionDescription.Location = new System.Drawing.Point(0, 3);
            this.ActionDescription.Name = "ActionDescription";
            this.ActionDescription.Size = new System.Drawing.Size(94, 13);
            this.ActionDescription.TabIndex = 18;
            this.ActionDescription.Text = "Action description:";
            // 
            // txtDisplayName
            // 
            this.txtDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDisplayName.Location = new System.Drawing.Point(0, 60);
            this.txtDisplayName.Name = "txtDisplayName";
            this.txtDisplayName.Size = new System.Drawing.Size(370, 20);
            this.txtDisplayName.TabIndex = 21;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(0, 44);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(172, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Product name for display (optional):";
            // 
            // pnlFile
            // 
            this.pnlFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFile.Controls.Add(this.btnMsiFile);
            this.pnlFile.Controls.Add(this.label3);
            this.pnlFile.Controls.Add(this.txtMsiFile);
            this.pnlFile.Location = new System.Drawing.Point(0, 85);
            this.pnlFile.Name = "pnlFile";
            this.pnlFile.Size = new System.Drawing.Size(367, 38);
            this.pnlFile.TabIndex = 23;
            // 
            // btnMsiFile
            // 
            this.btnMsiFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMsiFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnMsiFile.Location = new System.Drawing.Point(340, 14);
            this.btnMsiFile.Name = "btnMsiFile";
            this.btnMsiFile.Size = new System.Drawing.Size(27, 23);
            this.btnMsiFile.TabIndex = 2;
            this.btnMsiFile.Text = "...";
            this.btnMsiFile.UseVisualStyleBackColor = true;
            this.btnMsiFile.Click += new System.EventHandler(this.btnMsiFile_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(147, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Windows Installer (msi) to run:";
            // 
            // txtMsiFile
            // 
            this.txtMsiFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMsiFile.Location = new System.Drawing.Point(1, 16);
            this.txtMsiFile.Name = "txtMsiFile";
            this.txtMsiFile.Size = new System.Drawing.Size(340, 20);
            this.txtMsiFile.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 128);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "Options";
            // 
            // chkQuietSwitch
            // 
            this.chkQuietSwitch.AutoSize = true;
            this.chkQuietSwitch.Location = new System.Drawing.Point(20, 146);
            this.chkQuietSwitch.Name = "chkQuietSwitch";
            this.chkQuietSwitch.Size = new System.Drawing.Size(88, 17);
            this.chkQuietSwitch.TabIndex = 25;
            this.chkQuietSwitch.Text = "Quiet / Silent";
            this.chkQuietSwitch.UseVisualStyleBackColor = true;
            // 
            // chkPassiveSwitch
            // 
            this.chkPassiveSwitch.AutoSize = true;
            this.chkPassiveSwitch.Location = new System.Drawing.Point(20, 166);
            this.chkPassiveSwitch.Name = "chkPassiveSwitch";
            this.chkPassiveSwitch.Size = new System.Drawing.Size(63, 17);
            this.chkPassiveSwitch.TabIndex = 26;
            this.chkPassiveSwitch.Text = "Passive";
            this.chkPassiveSwitch.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(0, 235);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(161, 13);
            this.label4.TabIndex = 28;
            this.label4.Text = "Action to take if the installer fails:";
            // 
            // cboFailureAction
            // 
            this.cboFailureAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFailureAction.FormattingEnabled = true;
            this.cboFailureAction.Location = new System.Drawing.Point(0, 251);
            this.cboFailureAction.Name = "cboFailureAction";
            this.cboFailureAction.Size = new System.Drawing.Size(121, 21);
            this.cboFailureAction.TabIndex = 27;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(0, 324);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(285, 13);
            this.label2.TabIndex = 30;
            this.label2.Text = "Action to take if the installer succeeds, but the update fails:";
            // 
            // cboRollbackBehavior
            // 
            this.cboRollbackBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRollbackBehavior.FormattingEnabled = true;
            this.cboRollbackBehavior.Location = new System.Drawing.Point(0, 340);
            this.cboRollbackBehavior.Name = "cboRollbackBehavior";
            this.cboRollbackBehavior.Size = new System.Drawing.Size(121, 21);
            this.cboRollbackBehavior.TabIndex = 29;
            // 
            // txtExitCodeSharedPropertyName
            // 
            this.txtExitCodeSharedPropertyName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExitCodeSharedPropertyName.Location = new System.Drawing.Point(0, 299);
            this.txtExitCodeSharedPropertyName.Name = "txtExitCodeSharedPropertyName";
            this.txtExitCodeSharedPropertyName.Size = new System.Drawing.Size(369, 20);
            this.txtExitCodeSharedPropertyName.TabIndex = 33;
            // 
            // chkStoreExitCode
            // 
            this.chkStoreExitCode.AutoSize = true;
            this.chkStoreExitCode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkStoreExitCode.Location = new System.Drawing.Point(0, 277);
            this.chkStoreExitCode.Name = "chkStoreExitCode";
            this.chkStoreExitCode.Size = new System.Drawing.Size(254, 17);
            this.chkStoreExitCode.TabIndex = 32;
            this.chkStoreExitCode.Text = "Store Exit Code in the following Shared Property:";
            this.chkStoreExitCode.UseVisualStyleBackColor = true;
            // 
            // chkSetManagerAppDir
            // 
            this.chkSetManagerAppDir.AutoSize = true;
            this.chkSetManagerAppDir.Location = new System.Drawing.Point(0, 366);
            this.chkSetManagerAppDir.Name = "chkSetManagerAppDir";
            this.chkSetManagerAppDir.Size = new System.Drawing.Size(354, 17);
            this.chkSetManagerAppDir.TabIndex = 34;
            this.chkSetManagerAppDir.Text = "Set LannoRex Manager Application Directory to match Installer Directory";
            this.chkSetManagerAppDir.UseVisualStyleBackColor = true;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Msi files (*.msi)|*.msi|All files (*.*)|*.*";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(0, 388);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(253, 13);
            this.label6.TabIndex = 39;
            this.label6.Text = "Max wait for Windows Installer availability (seconds):";
            // 
            // txtMaxWait
            // 
            this.txtMaxWait.Location = new System.Drawing.Point(0, 404);
            this.txtMaxWait.Name = "txtMaxWait";
            this.txtMaxWait.Size = new System.Drawing.Size(83, 20);
            this.txtMaxWait.TabIndex = 40;
            // 
            // txtMsiExecPropertiesTag
            // 
            this.txtMsiExecPropertiesTag.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMsiExecPropertiesTag.Location = new System.Drawing.Point(77, 185);
            this.txtMsiExecPropertiesTag.Name = "txtMsiExecPropertiesTag";
            this.txtMsiExecPropertiesTag.Size = new System.Drawing.Size(290, 20);
            this.txtMsiExecPropertiesTag.TabIndex = 44;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label7.Location = new System.Drawing.Point(20, 189);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 45;
            this.label7.Text = "Variables";
            // 
            // ExecuteMsi2ActionBuilderEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtMsiExecPropertiesTag);
            this.Controls.Add(this.txtMaxWait);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.chkSetManagerAppDir);
            this.Controls.Add(this.txtExitCodeSharedPropertyName);
            this.Controls.Add(this.chkStoreExitCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboRollbackBehavior);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cboFailureAction);
            this.Controls.Add(this.chkPassiveSwitch);
            this.Controls.Add(this.chkQuietSwitch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlFile);
            this.Controls.Add(this.txtDisplayName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Name = "ExecuteMsi2ActionBuilderEditor";
            this.Size = new System.Drawing.Size(370, 434);
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.pnlFile.ResumeLayout(false);
            this.pnlFile.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
