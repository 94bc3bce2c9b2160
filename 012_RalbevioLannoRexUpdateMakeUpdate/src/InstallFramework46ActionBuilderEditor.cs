/*
 * Provides a Windows Forms panel that edits an install action's settings: where the installer
 * comes from, which installer interface to show, the restart prompt, and whether a restart flag is
 * stored in a shared property. BindAction runs after the base binding. It sets the two radio
 * groups from the action by hand, data-binds the other text boxes and check boxes to action
 * properties, and ties the Enabled state of dependent inputs to a check box or radio button. The
 * CheckedChanged handlers write the chosen enum value back to the action and invalidate the
 * builder. UnbindAction removes the bindings that BindAction added.
 */
using Ralbevio.LannoRex.Update.Engine;

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames()]
    internal class InstallFramework46ActionBuilderEditor : ActionBuilderEditor
     {

    #region Fields
        private IContainer components;
        private CheckBox chkStoreRestartNeeded;
        private ToolTip toolTip;
        private Label label2;
        private ExpansionTextBox txtRestartNeededSharedProperty;
        private Label ActionDescription;
        private Panel pnlMessage;
        private Label label1;
        private ExpansionTextBox txtRestartPrompt;
        private GroupBox groupBox1;
        private TextBox txtInstallerLocation;
        private RadioButton rdoDownloadInstaller;
        private RadioButton rdoFullInstaller;
        private RadioButton rdoWebInstaller;
        private GroupBox groupBox2;
        private RadioButton rdoAutomaticUI;
        private RadioButton rdoIntegratedUI;
        private RadioButton rdoFullUI;
        private TextBox txtDescription;
        private CheckBox chkPromptToRestart;
        private PictureBox picHelp;
    #endregion

    #region Constructor
		public InstallFramework46ActionBuilderEditor()
			{
			InitializeComponent();
			}
    #endregion

		protected override void Dispose(bool disposing)
			{
            if (disposing && components != null)
                {
                components.Dispose();
                }

			base.Dispose(disposing);
			}

	#region Methods

        protected override EditorHelpTopic HelpTopic
            {
            get
                {
                return EditorHelpTopic.InstallFramework4ActionEditor;
                }
            }

        /// <summary>
        /// Hides the base Builder with a typed view. The cast yields null when the base builder is
        /// null, and throws InvalidCastException if the base builder is of another type.
        /// </summary>
        new private InstallFramework46ActionBuilder Builder
            {
            get
                {
                    return (InstallFramework46ActionBuilder)base.Builder;
                }
            }

        protected override void BindAction()
            {
            base.BindAction();
            // Without a builder or action there is nothing to bind, so every binding below is
            // skipped.
            if (this.Builder == null || this.Builder.Action == null)
                {
                return;
                }

            this.AddDescriptionBinding(this.txtDescription);

            // Binds the location box's Enabled state to the download option's Checked state only.
            // Nothing here is stored on the action.
            ActionBuilderEditor.AddControlOnlyBinding(this.txtInstallerLocation, "Enabled", this.rdoDownloadInstaller, "Checked");

            // The installer-source radios are not data-bound. They are set from the action here,
            // and any value other than FullInstaller or DownloadedInstaller selects the web
            // option.
            if (this.Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
                {
                this.rdoFullInstaller.Checked = true;
                }
            else if (this.Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
                {
                this.rdoDownloadInstaller.Checked = true;
                }
            else
                {
                this.rdoWebInstaller.Checked = true;
                }

            this.AddActionBinding(this.txtInstallerLocation, "Text", "InstallerFileName");


            // Same mapping for the UI mode: FullUI and AutomaticUI have their own buttons, and
            // every other value selects the integrated option. Setting Checked can raise
            // rdoUI_CheckedChanged, which only writes when the derived mode differs from the
            // stored one.
            if (this.Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
                {
                this.rdoFullUI.Checked = true;
                }
            else if (this.Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
                {
                this.rdoAutomaticUI.Checked = true;
                }
            else
                {
                this.rdoIntegratedUI.Checked = true;
                }

            // The prompt-text panel stays disabled while the prompt check box is unchecked,
            // matching its designer default of Enabled = false.
            ActionBuilderEditor.AddControlOnlyBinding(this.pnlMessage, "Enabled", this.chkPromptToRestart, "Checked");
            this.AddActionBinding(this.chkPromptToRestart, "Checked", "PromptToRestart");
            this.AddActionBinding(this.txtRestartPrompt, "Text", "RestartPrompt");

            ActionBuilderEditor.AddControlOnlyBinding(this.txtRestartNeededSharedProperty, "Enabled", this.chkStoreRestartNeeded, "Checked");
            this.AddActionBinding(this.chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
            this.AddActionBinding(this.txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
            }

        /// <summary>
        /// Derives the source from the current radio states, in order Full, then Download,
        /// otherwise Web. Nothing is written when no builder or action is bound.
        /// </summary>
        private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
            {
            if (this.Builder != null && this.Builder.Action != null)
                {
                InstallerSourceType source;
                if (this.rdoFullInstaller.Checked)
                    {
                    source = InstallerSourceType.FullInstaller;
                    }
                else if (this.rdoDownloadInstaller.Checked)
                    {
                    source = InstallerSourceType.DownloadedInstaller;
                    }
                else
                    {
                    source = InstallerSourceType.WebInstaller;
                    }

                // Radio changes can raise several events for one switch. Writing and calling
                // Invalidate only when the value really differs avoids repeated invalidation.
                if (source != this.Builder.Action.InstallerSourceType)
                    {
                    this.Builder.Action.InstallerSourceType = source;
                    this.Builder.Invalidate();
                    }
                }
            }

        /// <summary>
        /// Same pattern for the UI mode: FullUI, then AutomaticUI, otherwise IntegratedUI.
        /// </summary>
        private void rdoUI_CheckedChanged(object sender, EventArgs e)
            {
            if (this.Builder != null && this.Builder.Action != null)
                {
                FrameworkInstallerUIMode mode;
                if (this.rdoFullUI.Checked)
                    {
                    mode = FrameworkInstallerUIMode.FullUI;
                    }
                else if (this.rdoAutomaticUI.Checked)
                    {
                    mode = FrameworkInstallerUIMode.AutomaticUI;
                    }
                else
                    {
                    mode = FrameworkInstallerUIMode.IntegratedUI;
                    }

                if (mode != this.Builder.Action.UIMode)
                    {
                    this.Builder.Action.UIMode = mode;
                    this.Builder.Invalidate();
                    }
                }

            }

        /// <summary>
        /// Mirrors BindAction. The radio groups were set by hand rather than bound, so they have no
        /// bindings to remove.
        /// </summary>
        protected override void UnbindAction()
            {
            base.UnbindAction();

            this.RemoveDescriptionBinding(this.txtDescription);

            this.RemoveBinding(this.txtInstallerLocation, "Enabled");
            this.RemoveBinding(this.txtInstallerLocation, "Text");


            this.RemoveBinding(this.pnlMessage, "Enabled");
            this.RemoveBinding(this.chkPromptToRestart, "Checked");
            this.RemoveBinding(this.txtRestartPrompt, "Text");

            this.RemoveBinding(this.txtRestartNeededSharedProperty, "Enabled");
            this.RemoveBinding(this.chkStoreRestartNeeded, "Checked");
            this.RemoveBinding(this.txtRestartNeededSharedProperty, "Text");
            }
    #endregion

        private void picHelp_Click(object sender, EventArgs e)
            {
            this.ShowHelp();
            }

    #region Component Designer generated code

        /// <summary>
        /// Builds the control tree between SuspendLayout and ResumeLayout so that layout is
        /// computed once at the end. Most tooltips come from the resource file, and the dependent
        /// inputs start disabled until BindAction binds their Enabled state.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InstallFramework46ActionBuilderEditor));
            this.chkStoreRestartNeeded = new CheckBox();
            this.label2 = new Label();
            this.txtRestartNeededSharedProperty = new ExpansionTextBox();
            this.ActionDescription = new Label();
            this.pnlMessage = new Panel();
            this.label1 = new Label();
            this.txtRestartPrompt = new ExpansionTextBox();
            this.groupBox1 = new GroupBox();
            this.txtInstallerLocation = new TextBox();
            this.rdoDownloadInstaller = new RadioButton();
            this.rdoFullInstaller = new RadioButton();
            this.rdoWebInstaller = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.rdoAutomaticUI = new RadioButton();
            this.rdoIntegratedUI = new RadioButton();
            this.rdoFullUI = new RadioButton();
            this.txtDescription = new TextBox();
            this.chkPromptToRestart = new CheckBox();
            this.toolTip = new ToolTip(this.components);
            this.picHelp = new PictureBox();
            this.pnlMessage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.picHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // chkStoreRestartNeeded
            // 
            this.chkStoreRestartNeeded.AutoSize = true;
            this.chkStoreRestartNeeded.ImeMode = ImeMode.NoControl;
            this.chkStoreRestartNeeded.Location = new Point(3, 341);
            this.chkStoreRestartNeeded.Name = "chkStoreRestartNeeded";
            this.chkStoreRestartNeeded.Size = new Size(369, 17);
            this.chkStoreRestartNeeded.TabIndex = 35;
            this.chkStoreRestartNeeded.Text = "Store a value indicating whether a restart is required in a shared property:\r\n";
            this.toolTip.SetToolTip(this.chkStoreRestartNeeded, resources.GetString("chkStoreRestartNeeded.ToolTip"));
            this.chkStoreRestartNeeded.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(0, 394);
            this.label2.Name = "label2";
            this.label2.Size = new Size(421, 29);
            this.label2.TabIndex = 32;
            this.label2.Text = "If the user chooses to restart, the operating system will be restarted when the update is completed.";
            // 
            // txtRestartNeededSharedProperty
            // 
            this.txtRestartNeededSharedProperty.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtRestartNeededSharedProperty.Enabled = false;
            this.txtRestartNeededSharedProperty.Location = new Point(0, 364);
            this.txtRestartNeededSharedProperty.Name = "txtRestartNeededSharedProperty";
            this.txtRestartNeededSharedProperty.Size = new Size(423, 20);
            this.txtRestartNeededSharedProperty.TabIndex = 29;
            // 
            // ActionDescription
            // 
            this.ActionDescription.AutoSize = true;
            this.ActionDescription.ImeMode = ImeMode.NoControl;
            this.ActionDescription.Location = new Point(0, 3);
            this.ActionDescription.Name = "ActionDescription";
            this.ActionDescription.Size = new Size(94, 13);
            this.ActionDescription.TabIndex = 27;
            this.ActionDescription.Text = "Action description:";
            // 
            // pnlMessage
            // 
            this.pnlMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlMessage.Controls.Add(this.label1);
            this.pnlMessage.Controls.Add(this.txtRestartPrompt);
            this.pnlMessage.Enabled = false;
            this.pnlMessage.Location = new Point(0, 292);
            this.pnlMessage.Name = "pnlMessage";
            this.pnlMessage.Size = new Size(423, 37);
            this.pnlMessage.TabIndex = 31;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(290, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Display this message: (Yes and No buttons will be displayed)";
            // 
            // txtRestartPrompt
            // 
            this.txtRestartPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtRestartPrompt.Location = new Point(0, 16);
            this.txtRestartPrompt.Name = "txtRestartPrompt";
            this.txtRestartPrompt.Size = new Size(423, 20);
            this.txtRestartPrompt.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.txtInstallerLocation);
            this.groupBox1.Controls.Add(this.rdoDownloadInstaller);
            this.groupBox1.Controls.Add(this.rdoFullInstaller);
            this.groupBox1.Controls.Add(this.rdoWebInstaller);
            this.groupBox1.Location = new Point(0, 46);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(423, 116);
            this.groupBox1.TabIndex = 33;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Installer options";
            // 
            // txtInstallerLocation
            // 
            this.txtInstallerLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtInstallerLocation.Enabled = false;
            this.txtInstallerLocation.Location = new Point(6, 89);
            this.txtInstallerLocation.Name = "txtInstallerLocation";
            this.txtInstallerLocation.Size = new Size(411, 20);
            this.txtInstallerLocation.TabIndex = 21;
            // 
            // rdoDownloadInstaller
            // 
            this.rdoDownloadInstaller.AutoSize = true;
            this.rdoDownloadInstaller.ImeMode = ImeMode.NoControl;
            this.rdoDownloadInstaller.Location = new Point(6, 66);
            this.rdoDownloadInstaller.Name = "rdoDownloadInstaller";
            this.rdoDownloadInstaller.Size = new Size(396, 17);
            this.rdoDownloadInstaller.TabIndex = 20;
            this.rdoDownloadInstaller.TabStop = true;
            this.rdoDownloadInstaller.Text = "Download the installer, if needed, during the update from the following location:";
            this.toolTip.SetToolTip(this.rdoDownloadInstaller, resources.GetString("rdoDownloadInstaller.ToolTip"));
            this.rdoDownloadInstaller.UseVisualStyleBackColor = true;
            this.rdoDownloadInstaller.CheckedChanged += new EventHandler(this.rdoInstaller_CheckedChanged);
            // 
            // rdoFullInstaller
            // 
            this.rdoFullInstaller.AutoSize = true;
            this.rdoFullInstaller.ImeMode = ImeMode.NoControl;
            this.rdoFullInstaller.Location = new Point(6, 43);
            this.rdoFullInstaller.Name = "rdoFullInstaller";
            this.rdoFullInstaller.Size = new Size(257, 17);
            this.rdoFullInstaller.TabIndex = 19;
            this.rdoFullInstaller.TabStop = true;
            this.rdoFullInstaller.Text = "Include the full installer with the udpate (64.2 MB)";
            this.toolTip.SetToolTip(this.rdoFullInstaller, resources.GetString("rdoFullInstaller.ToolTip"));
            this.rdoFullInstaller.UseVisualStyleBackColor = true;
            this.rdoFullInstaller.CheckedChanged += new EventHandler(this.rdoInstaller_CheckedChanged);
            // 
            // rdoWebInstaller
            // 
            this.rdoWebInstaller.AutoSize = true;
            this.rdoWebInstaller.ImeMode = ImeMode.NoControl;
            this.rdoWebInstaller.Location = new Point(6, 20);
            this.rdoWebInstaller.Name = "rdoWebInstaller";
            this.rdoWebInstaller.Size = new Size(267, 17);
            this.rdoWebInstaller.TabIndex = 18;
            this.rdoWebInstaller.TabStop = true;
            this.rdoWebInstaller.Text = "Include the Web installer with the update (1.42 MB)";
            this.toolTip.SetToolTip(this.rdoWebInstaller, "The Web installer will download the files it needs from Microsoft's servers when it's run. Including it will add the installer to your update, which slightly increases the size of each update.");
            this.rdoWebInstaller.UseVisualStyleBackColor = true;
            this.rdoWebInstaller.CheckedChanged += new EventHandler(this.rdoUI_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.rdoAutomaticUI);
            this.groupBox2.Controls.Add(this.rdoIntegratedUI);
            this.groupBox2.Controls.Add(this.rdoFullUI);
            this.groupBox2.Location = new Point(0, 168);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(423, 89);
            this.groupBox2.TabIndex = 34;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "User Interface";
            // 
            // rdoAutomaticUI
            // 
            this.rdoAutomaticUI.AutoSize = true;
            this.rdoAutomaticUI.ImeMode = ImeMode.NoControl;
            this.rdoAutomaticUI.Location = new Point(6, 66);
            this.rdoAutomaticUI.Name = "rdoAutomaticUI";
            this.rdoAutomaticUI.Size = new Size(198, 17);
            this.rdoAutomaticUI.TabIndex = 2;
            this.rdoAutomaticUI.TabStop = true;
            this.rdoAutomaticUI.Text = "Show the installer's passive interface";
            this.toolTip.SetToolTip(this.rdoAutomaticUI, resources.GetString("rdoAutomaticUI.ToolTip"));
            this.rdoAutomaticUI.UseVisualStyleBackColor = true;
            this.rdoAutomaticUI.CheckedChanged += new EventHandler(this.rdoUI_CheckedChanged);
            // 
            // rdoIntegratedUI
            // 
            this.rdoIntegratedUI.AutoSize = true;
            this.rdoIntegratedUI.ImeMode = ImeMode.NoControl;
            this.rdoIntegratedUI.Location = new Point(6, 20);
            this.rdoIntegratedUI.Name = "rdoIntegratedUI";
            this.rdoIntegratedUI.Size = new Size(196, 17);
            this.rdoIntegratedUI.TabIndex = 1;
            this.rdoIntegratedUI.TabStop = true;
            this.rdoIntegratedUI.Text = "Show progress as part of the update";
            this.toolTip.SetToolTip(this.rdoIntegratedUI, resources.GetString("rdoIntegratedUI.ToolTip"));
            this.rdoIntegratedUI.UseVisualStyleBackColor = true;
            this.rdoIntegratedUI.CheckedChanged += new EventHandler(this.rdoUI_CheckedChanged);
            // 
            // rdoFullUI
            // 
            this.rdoFullUI.AutoSize = true;
            this.rdoFullUI.ImeMode = ImeMode.NoControl;
            this.rdoFullUI.Location = new Point(6, 43);
            this.rdoFullUI.Name = "rdoFullUI";
            this.rdoFullUI.Size = new Size(203, 17);
            this.rdoFullUI.TabIndex = 0;
            this.rdoFullUI.TabStop = true;
            this.rdoFullUI.Text = "Show the installer's standard interface";
            this.toolTip.SetToolTip(this.rdoFullUI, resources.GetString("rdoFullUI.ToolTip"));
            this.rdoFullUI.UseVisualStyleBackColor = true;
            this.rdoFullUI.CheckedChanged += new EventHandler(this.rdoUI_CheckedChanged);
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDescription.Location = new Point(0, 19);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new Size(423, 20);
            this.txtDescription.TabIndex = 28;
            // 
            // chkPromptToRestart
            // 
            this.chkPromptToRestart.AutoSize = true;
            this.chkPromptToRestart.ImeMode = ImeMode.NoControl;
            this.chkPromptToRestart.Location = new Point(3, 269);
            this.chkPromptToRestart.Name = "chkPromptToRestart";
            this.chkPromptToRestart.Size = new Size(247, 17);
            this.chkPromptToRestart.TabIndex = 30;
            this.chkPromptToRestart.Text = "If a restart is required, prompt the user to restart\r\n";
            this.toolTip.SetToolTip(this.chkPromptToRestart, resources.GetString("chkPromptToRestart.ToolTip"));
            this.chkPromptToRestart.UseVisualStyleBackColor = true;
            // 
            // picHelp
            // 
            this.picHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.picHelp.Cursor = Cursors.Hand;
            this.picHelp.Image = Properties.Resources.Help;
            this.picHelp.ImeMode = ImeMode.NoControl;
            this.picHelp.Location = new Point(405, 0);
            this.picHelp.Name = "picHelp";
            this.picHelp.Size = new Size(16, 16);
            this.picHelp.SizeMode = PictureBoxSizeMode.AutoSize;
            this.picHelp.TabIndex = 36;
            this.picHelp.TabStop = false;
            this.picHelp.Click += new EventHandler(this.picHelp_Click);
            // 
            // InstallFramework46ActionBuilderEditor
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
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
            this.MinimumSize = new Size(423, 426);
            this.Name = "InstallFramework46ActionBuilderEditor";
            this.Size = new Size(423, 426);
            this.pnlMessage.ResumeLayout(false);
            this.pnlMessage.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((ISupportInitialize)(this.picHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            }

    #endregion

        }

    }
