using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal class InstallFramework5ActionBuilderEditor : ActionBuilderEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private System.Windows.Forms.CheckBox chkStoreRestartNeeded;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label2;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtRestartNeededSharedProperty;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.Panel pnlMessage;
        private System.Windows.Forms.Label label1;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtRestartPrompt;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rdoRuntimeAspNet;
        private System.Windows.Forms.RadioButton rdoRuntimeDesktop;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rdoAutomaticUI;
        private System.Windows.Forms.RadioButton rdoIntegratedUI;
        private System.Windows.Forms.RadioButton rdoFullUI;
        private TextBox txtDescription;
        private CheckBox chkPromptToRestart;
        private PictureBox picHelp;
        private CheckBox chkIncludeInstallers;

        public InstallFramework5ActionBuilderEditor()
        {
            //This call is required by the designer.
            InitializeComponent();

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.InstallFramework5ActionEditor; }
        }

        private InstallFramework5ActionBuilder Builder
        {
            get { return (InstallFramework5ActionBuilder)base.Builder; }
        }

        protected override void BindAction()
        {
            base.BindAction();

            if (Builder == null || Builder.Action == null)
                return;

            AddDescriptionBinding(txtDescription);

            if (Builder.Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
                rdoRuntimeAspNet.Checked = true;
            else
                rdoRuntimeDesktop.Checked = true;

            if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
                chkIncludeInstallers.Checked = false;
            else
                chkIncludeInstallers.Checked = true;

            if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
                rdoFullUI.Checked = true;
            else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
                rdoAutomaticUI.Checked = true;
            else
                rdoIntegratedUI.Checked = true;

            AddControlOnlyBinding(pnlMessage, nameof(Enabled), chkPromptToRestart, nameof(CheckBox.Checked));
            AddActionBinding(chkPromptToRestart, nameof(CheckBox.Checked), "PromptToRestart");
            AddActionBinding(txtRestartPrompt, nameof(TextBox.Text), "RestartPrompt");


            AddControlOnlyBinding(txtRestartNeededSharedProperty, nameof(Enabled), chkStoreRestartNeeded, nameof(CheckBox.Checked));
            AddActionBinding(chkStoreRestartNeeded, nameof(CheckBox.Checked), "StoreRestartNeededInSharedProperty");
            AddActionBinding(txtRestartNeededSharedProperty, nameof(TextBox.Text), "RestartNeededSharedPropertyName");
        }

        private void rdoInstaller_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkRuntimeMode mode;
                if (rdoRuntimeAspNet.Checked)
                    mode = FrameworkRuntimeMode.AspNetCore;
                else
                    mode = FrameworkRuntimeMode.Desktop;

                if (mode != Builder.Action.RuntimeMode)
                {
                    Builder.Action.RuntimeMode = mode;
                    Builder.Invalidate();
                }
            }
        }

        private void chkIncludeInstallers_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                InstallerSourceType mode;
                if (chkIncludeInstallers.Checked)
                    mode = InstallerSourceType.FullInstaller;
                else
                    mode = InstallerSourceType.DownloadedInstaller;

                if (mode != Builder.Action.InstallerSourceType)
                {
                    Builder.Action.InstallerSourceType = mode;
                    Builder.Invalidate();
                }
            }
        }

        private void rdoUI_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkInstallerUIMode mode;
                if (rdoFullUI.Checked)
                    mode = FrameworkInstallerUIMode.FullUI;
                else if (rdoAutomaticUI.Checked)
                    mode = FrameworkInstallerUIMode.AutomaticUI;
                else
                    mode = FrameworkInstallerUIMode.IntegratedUI;

                if (mode != Builder.Action.UIMode)
                {
                    Builder.Action.UIMode = mode;
                    Builder.Invalidate();
                }
            }
        }

        protected override void UnbindAction()
        {
            base.UnbindAction();

            RemoveDescriptionBinding(txtDescription);
            RemoveBinding(pnlMessage, nameof(Enabled));
            RemoveBinding(chkPromptToRestart, nameof(CheckBox.Checked));
            RemoveBinding(txtRestartPrompt, nameof(TextBox.Text));

            RemoveBinding(txtRestartNeededSharedProperty, nameof(Enabled));
            RemoveBinding(chkStoreRestartNeeded, nameof(CheckBox.Checked));
            RemoveBinding(txtRestartNeededSharedProperty, nameof(TextBox.Text));
        }

        private void picHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }


        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallFramework5ActionBuilderEditor));
            this.chkStoreRestartNeeded = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtRestartNeededSharedProperty = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.pnlMessage = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtRestartPrompt = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkIncludeInstallers = new System.Windows.Forms.CheckBox();
            this.rdoRuntimeAspNet = new System.Windows.Forms.RadioButton();
            this.rdoRuntimeDesktop = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rdoAutomaticUI = new System.Windows.Forms.RadioButton();
            this.rdoIntegratedUI = new System.Windows.Forms.RadioButton();
            this.rdoFullUI = new System.Windows.Forms.RadioButton();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.chkPromptToRestart = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.pnlMessage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // chkStoreRestartNeeded
            // 
            this.chkStoreRestartNeeded.AutoSize = true;
            this.chkStoreRestartNeeded.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkStoreRestartNeeded.Location = new System.Drawing.Point(3, 315);
            this.chkStoreRestartNeeded.Name = "chkStoreRestartNeeded";
            this.chkStoreRestartNeeded.Size = new System.Drawing.Size(369, 17);
            this.chkStoreRestartNeeded.TabIndex = 35;
            this.chkStoreRestartNeeded.Text = "Store a value indicating whether a restart is required in a shared property:\r\n";
            toolTip.SetToolTip(this.chkStoreRestartNeeded, resources.GetString("chkStoreRestartNeeded.ToolTip"));
            this.chkStoreRestartNeeded.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top |
                        System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(0, 368);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(421, 29);
            this.label2.TabIndex = 32;
            this.label2.Text = "If the user chooses to restart, the operating system will be restarted when the up" +
    "date is completed.";
            // 
            // txtRestartNeededSharedProperty
            // 
            this.txtRestartNeededSharedProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRestartNeededSharedProperty.Enabled = false;
            this.txtRestartNeededSharedProperty.Location = new System.Drawing.Point(0, 338);
            this.txtRestartNeededSharedProperty.Name = "txtRestartNeededSharedProperty";
            this.txtRestartNeededSharedProperty.Size = new System.Drawing.Size(423, 20);
            this.txtRestartNeededSharedProperty.TabIndex = 29;
            // 
            // ActionDescription
            // 
            this.ActionDescription.AutoSize = true;
            this.ActionDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ActionDescription.Location = new System.Drawing.Point(0, 3);
            this.ActionDescription.Name = "ActionDescription";
            this.ActionDescription.Size = new System.Drawing.Size(94, 13);
            this.ActionDescription.TabIndex = 27;
            this.ActionDescription.Text = "Action description:";
            // 
            // pnlMessage
            // 
            this.pnlMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMessage.Controls.Add(this.label1);
            this.pnlMessage.Controls.Add(this.txtRestartPrompt);
            this.pnlMessage.Enabled = false;
            this.pnlMessage.Location = new System.Drawing.Point(0, 266);
            this.pnlMessage.Name = "pnlMessage";
            this.pnlMessage.Size = new System.Drawing.Size(423, 37);
            this.pnlMessage.TabIndex = 31;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(290, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Display this message: (Yes and No buttons will be displayed)";
            // 
            // txtRestartPrompt
            // 
            this.txtRestartPrompt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRestartPrompt.Location = new System.Drawing.Point(0, 16);
            this.txtRestartPrompt.Name = "txtRestartPrompt";
            this.txtRestartPrompt.Size = new System.Drawing.Size(423, 20);
            this.txtRestartPrompt.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.chkIncludeInstallers);
            this.groupBox1.Controls.Add(this.rdoRuntimeAspNet);
            this.groupBox1.Controls.Add(this.rdoRuntimeDesktop);
            this.groupBox1.Location = new System.Drawing.Point(0, 46);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(423, 90);
            this.groupBox1.TabIndex = 33;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Installer options";
            // 
            // chkIncludeInstallers
            // 
            this.chkIncludeInstallers.AutoSize = true;
            this.chkIncludeInstallers.Location = new System.Drawing.Point(7, 67);
            this.chkIncludeInstallers.Name = "chkIncludeInstallers";
            this.chkIncludeInstallers.Size = new System.Drawing.Size(238, 17);
            this.chkIncludeInstallers.TabIndex = 20;
            this.chkIncludeInstallers.Text = "Include the installers in the update package. ";
            toolTip.SetToolTip(this.chkIncludeInstallers, resources.GetString("chkIncludeInstallers.ToolTip"));
            this.chkIncludeInstallers.UseVisualStyleBackColor = true;
            this.chkIncludeInstallers.CheckedChanged += new System.EventHandler(this.chkIncludeInstallers_CheckedChanged);
            // 
            // rdoRuntimeAspNet
            // 
            this.rdoRuntimeAspNet.AutoSize = true;
            this.rdoRuntimeAspNet.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoRuntimeAspNet.Location = new System.Drawing.Point(6, 43);
            this.rdoRuntimeAspNet.Name = "rdoRuntimeAspNet";
            this.rdoRuntimeAspNet.Size = new System.Drawing.Size(278, 17);
            this.rdoRuntimeAspNet.TabIndex = 19;
            this.rdoRuntimeAspNet.TabStop = true;
            this.rdoRuntimeAspNet.Text = "Install the Asp.Net runtime (Hosting Bundle) (63.1 MB)";
            toolTip.SetToolTip(this.rdoRuntimeAspNet, resources.GetString("rdoRuntimeAspNet.ToolTip"));
            this.rdoRuntimeAspNet.UseVisualStyleBackColor = true;
            this.rdoRuntimeAspNet.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
            // 
            // rdoRuntimeDesktop
            // 
            this.rdoRuntimeDesktop.AutoSize = true;
            this.rdoRuntimeDesktop.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoRuntimeDesktop.Location = new System.Drawing.Point(6, 20);
            this.rdoRuntimeDesktop.Name = "rdoRuntimeDesktop";
            this.rdoRuntimeDesktop.Size = new System.Drawing.Size(236, 17);
            this.rdoRuntimeDesktop.TabIndex = 18;
            this.rdoRuntimeDesktop.TabStop = true;
            this.rdoRuntimeDesktop.Text = "Install the .Net 5 Desktop Runtime (99.3 MB)";
            this.toolTip.SetToolTip(this.rdoRuntimeDesktop, "The installer will download the files it needs from Microsoft\'s servers when it\'" +
        "s run. Including it will add the installer to your update, which increases the " +
        "size of each update.");
            this.rdoRuntimeDesktop.UseVisualStyleBackColor = true;
            this.rdoRuntimeDesktop.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.rdoAutomaticUI);
            this.groupBox2.Controls.Add(this.rdoIntegratedUI);
            this.groupBox2.Controls.Add(this.rdoFullUI);
            this.groupBox2.Location = new System.Drawing.Point(0, 142);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(423, 89);
            this.groupBox2.TabIndex = 34;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "User Interface";
            // 
            // rdoAutomaticUI
            // 
            this.rdoAutomaticUI.AutoSize = true;
            this.rdoAutomaticUI.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoAutomaticUI.Location = new System.Drawing.Point(6, 66);
            this.rdoAutomaticUI.Name = "rdoAutomaticUI";
            this.rdoAutomaticUI.Size = new System.Drawing.Size(198, 17);
            this.rdoAutomaticUI.TabIndex = 2;
            this.rdoAutomaticUI.TabStop = true;
            this.rdoAutomaticUI.Text = "Show the installer\'s passive interface";
            toolTip.SetToolTip(this.rdoAutomaticUI, resources.GetString("rdoAutomaticUI.ToolTip"));
            this.rdoAutomaticUI.UseVisualStyleBackColor = true;
            this.rdoAutomaticUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
            // 
            // rdoIntegratedUI
            // 
            this.rdoIntegratedUI.AutoSize = true;
            this.rdoIntegratedUI.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoIntegratedUI.Location = new System.Drawing.Point(6, 20);
            this.rdoIntegratedUI.Name = "rdoIntegratedUI";
            this.rdoIntegratedUI.Size = new System.Drawing.Size(196, 17);
            this.rdoIntegratedUI.TabIndex = 1;
            this.rdoIntegratedUI.TabStop = true;
            this.rdoIntegratedUI.Text = "Show progress as part of the update";
            toolTip.SetToolTip(this.rdoIntegratedUI, resources.GetString("rdoIntegratedUI.ToolTip"));
            this.rdoIntegratedUI.UseVisualStyleBackColor = true;
            this.rdoIntegratedUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
            // 
            // rdoFullUI
            // 
            this.rdoFullUI.AutoSize = true;
            this.rdoFullUI.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoFullUI.Location = new System.Drawing.Point(6, 43);
            this.rdoFullUI.Name = "rdoFullUI";
            this.rdoFullUI.Size = new System.Drawing.Size(203, 17);
            this.rdoFullUI.TabIndex = 0;
            this.rdoFullUI.TabStop = true;
            this.rdoFullUI.Text = "Show the installer\'s standard interface";
            toolTip.SetToolTip(this.rdoFullUI, resources.GetString("rdoFullUI.ToolTip"));
            this.rdoFullUI.UseVisualStyleBackColor = true;
            this.rdoFullUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(0, 19);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(423, 20);
            this.txtDescription.TabIndex = 28;
            // 
            // chkPromptToRestart
            // 
            this.chkPromptToRestart.AutoSize = true;
            this.chkPromptToRestart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkPromptToRestart.Location = new System.Drawing.Point(3, 243);
            this.chkPromptToRestart.Name = "chkPromptToRestart";
            this.chkPromptToRestart.Size = new System.Drawing.Size(247, 17);
            this.chkPromptToRestart.TabIndex = 30;
            this.chkPromptToRestart.Text = "If a restart is required, prompt the user to restart\r\n";
            toolTip.SetToolTip(this.chkPromptToRestart, resources.GetString("chkPromptToRestart.ToolTip"));
            this.chkPromptToRestart.UseVisualStyleBackColor = true;
            // 
            // picHelp
            // 
            this.picHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            this.picHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.picHelp.Location = new System.Drawing.Point(405, 0);
            this.picHelp.Name = "picHelp";
            this.picHelp.Size = new System.Drawing.Size(16, 16);
            this.picHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picHelp.TabIndex = 36;
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // InstallFramework5ActionBuilderEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.chkStoreRestartNeeded);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtRestartNeededSharedProperty);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.pnlMessage);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.chkPromptToRestart);
            this.MinimumSize = new System.Drawing.Size(423, 426);
            this.Name = "InstallFramework5ActionBuilderEditor";
            this.Size = new System.Drawing.Size(423, 426);
            this.pnlMessage.ResumeLayout(false);
            this.pnlMessage.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
