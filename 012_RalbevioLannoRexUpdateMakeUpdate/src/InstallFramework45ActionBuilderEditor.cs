/*
 * Provides a Windows Forms panel for editing an action that installs the .NET Framework 4.5:
 * installer source and location, installer interface mode, an optional restart prompt and an
 * optional shared property that records whether a restart is needed. BindAction links most
 * controls to action properties by name, and it adds control-only bindings that enable a text box
 * or panel only while a radio button or check box is checked. The two radio groups are not
 * data-bound: BindAction selects them from the action's enum values, and their CheckedChanged
 * handlers write the choice back. UnbindAction removes the same bindings by control and property
 * name, so the two methods must stay matched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Editor for the action that installs the .NET Framework 4.5.
  /// </summary>
  [PreserveVisibleNames]
  class InstallFramework45ActionBuilderEditor : ActionBuilderEditor
  {
    /// <summary>
    /// Holds the tool tip so that Dispose releases it along with the panel.
    /// </summary>
    private System.ComponentModel.IContainer components;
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

    /// <summary>
    /// Initializes a new instance of the <see cref="InstallFramework45ActionBuilderEditor"/> class.
    /// </summary>
    public InstallFramework45ActionBuilderEditor()
      : base()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Releases the resources used by the editor and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets the <see cref="EditorHelpTopic"/> related to this editor.
    /// </summary>
    /// <value>The <see cref="EditorHelpTopic"/> related to this editor.</value>
    protected override EditorHelpTopic HelpTopic
    {
      get { return EditorHelpTopic.InstallFramework45ActionEditor; }
    }

    /// <summary>
    /// Gets the <see cref="InstallFramework45ActionBuilder"/> the editor is bound to.
    /// </summary>
    /// <value>The <see cref="ActionBuilder"/> the editor is bound to.</value>
    private InstallFramework45ActionBuilder Builder
    {
      // Returns null when the base builder is null, and throws InvalidCastException if it is some
      // other builder type.
      get { return (InstallFramework45ActionBuilder)base.Builder; }
    }

    /// <summary>
    /// Binds the editor controls to the action.
    /// </summary>
    protected override void BindAction()
    {
      base.BindAction();

      // The radio selection below reads the action directly, so without a builder and action the
      // method stops after the base binding.
      if (this.Builder == null || this.Builder.Action == null)
        return;

      // Add description text box binding
      this.AddDescriptionBinding(txtDescription);

      // Control-only binding: the location box is editable only while the download option is
      // selected, and no action property is touched.
      AddControlOnlyBinding(txtInstallerLocation, "Enabled", rdoDownloadInstaller, "Checked");

      // Add installer option
      if (this.Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
        rdoFullInstaller.Checked = true;
      else if (this.Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
        rdoDownloadInstaller.Checked = true;
      else
        rdoWebInstaller.Checked = true;
      // Unknown source values fall back to the web installer radio. Checking a radio above raises
      // rdoInstaller_CheckedChanged, but once the selection matches the action the handler finds
      // no change and skips Invalidate.
      AddActionBinding(txtInstallerLocation, "Text", "InstallerFileName");

      // Add user interface choice
      if (this.Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
        rdoFullUI.Checked = true;
      else if (this.Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
        rdoAutomaticUI.Checked = true;
      else
        rdoIntegratedUI.Checked = true;

      // Add restart needed option
      AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");
      AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
      AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");
      // The property-name box is editable only while the store option is checked, just as the
      // prompt panel follows the prompt check box.
      AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
      AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
      AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
    }

    /// <summary>
    /// Shared by all three installer radios, so it runs for both the button being unchecked and the
    /// one being checked. If none is checked, the result is WebInstaller.
    /// </summary>
    private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
    {
      if (this.Builder != null && this.Builder.Action != null)
      {
        InstallerSourceType newValue;
        if (rdoFullInstaller.Checked)
          newValue = InstallerSourceType.FullInstaller;
        else if (rdoDownloadInstaller.Checked)
          newValue = InstallerSourceType.DownloadedInstaller;
        else
          newValue = InstallerSourceType.WebInstaller;

        // Compares with the current value, so the repeated events of one selection change cause at
        // most one write and one Invalidate.
        if (newValue != this.Builder.Action.InstallerSourceType)
        {
          this.Builder.Action.InstallerSourceType = newValue;
          this.Builder.Invalidate();
        }
      }
    }

    /// <summary>
    /// Same pattern for the interface radios; with none checked, the result is IntegratedUI.
    /// </summary>
    private void rdoUI_CheckedChanged(object sender, EventArgs e)
    {
      if (this.Builder != null && this.Builder.Action != null)
      {
        FrameworkInstallerUIMode newValue;
        if (rdoFullUI.Checked)
          newValue = FrameworkInstallerUIMode.FullUI;
        else if (rdoAutomaticUI.Checked)
          newValue = FrameworkInstallerUIMode.AutomaticUI;
        else
          newValue = FrameworkInstallerUIMode.IntegratedUI;

        if (newValue != this.Builder.Action.UIMode)
        {
          this.Builder.Action.UIMode = newValue;
          this.Builder.Invalidate();
        }
      }
    }

    /// <summary>
    /// Unbinds the editor controls from the action.
    /// </summary>
    protected override void UnbindAction()
    {
      // Removes all eight bindings made in BindAction, matched by control and property name. The
      // radio groups have no binding to remove.
      base.UnbindAction();
      this.RemoveDescriptionBinding(txtDescription);
      this.RemoveBinding(txtInstallerLocation, "Enabled");
      this.RemoveBinding(txtInstallerLocation, "Text");
      this.RemoveBinding(pnlMessage, "Enabled");
      this.RemoveBinding(chkPromptToRestart, "Checked");
      this.RemoveBinding(txtRestartPrompt, "Text");
      this.RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
      this.RemoveBinding(chkStoreRestartNeeded, "Checked");
      this.RemoveBinding(txtRestartNeededSharedProperty, "Text");
    }

    private void picHelp_Click(object sender, EventArgs e)
    {
      this.ShowHelp();
    }

    /// <summary>
    /// Lays out the controls and subscribes the CheckedChanged and Click handlers, so the radio
    /// handlers are already live when BindAction sets the radios.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallFramework45ActionBuilderEditor));
      this.chkStoreRestartNeeded = new System.Windows.Forms.CheckBox();
      this.label2 = new System.Windows.Forms.Label();
      this.txtRestartNeededSharedProperty = new ExpansionTextBox();
      this.ActionDescription = new System.Windows.Forms.Label();
      this.pnlMessage = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.txtRestartPrompt = new ExpansionTextBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.txtInstallerLocation = new System.Windows.Forms.TextBox();
      this.rdoDownloadInstaller = new System.Windows.Forms.RadioButton();
      this.rdoFullInstaller = new System.Windows.Forms.RadioButton();
      this.rdoWebInstaller = new System.Windows.Forms.RadioButton();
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
      this.chkStoreRestartNeeded.Location = new System.Drawing.Point(3, 341);
      this.chkStoreRestartNeeded.Name = "chkStoreRestartNeeded";
      this.chkStoreRestartNeeded.Size = new System.Drawing.Size(369, 17);
      this.chkStoreRestartNeeded.TabIndex = 35;
      this.chkStoreRestartNeeded.Text = "Store a value indicating whether a restart is required in a shared property:\r\n";
      this.toolTip.SetToolTip(this.chkStoreRestartNeeded, resources.GetString("chkStoreRestartNeeded.ToolTip"));
      this.chkStoreRestartNeeded.UseVisualStyleBackColor = true;
      // 
      // label2
      // 
      this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label2.Location = new System.Drawing.Point(0, 394);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(421, 29);
      this.label2.TabIndex = 32;
      this.label2.Text = "If the user chooses to restart, the operating system will be restarted when the update is completed.";
      // 
      // txtRestartNeededSharedProperty
      // 
      this.txtRestartNeededSharedProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtRestartNeededSharedProperty.Enabled = false;
      this.txtRestartNeededSharedProperty.Location = new System.Drawing.Point(0, 364);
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
      this.pnlMessage.Location = new System.Drawing.Point(0, 292);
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
      this.groupBox1.Controls.Add(this.txtInstallerLocation);
      this.groupBox1.Controls.Add(this.rdoDownloadInstaller);
      this.groupBox1.Controls.Add(this.rdoFullInstaller);
      this.groupBox1.Controls.Add(this.rdoWebInstaller);
      this.groupBox1.Location = new System.Drawing.Point(0, 46);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(423, 116);
      this.groupBox1.TabIndex = 33;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Installer options";
      // 
      // txtInstallerLocation
      // 
      this.txtInstallerLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtInstallerLocation.Enabled = false;
      this.txtInstallerLocation.Location = new System.Drawing.Point(6, 89);
      this.txtInstallerLocation.Name = "txtInstallerLocation";
      this.txtInstallerLocation.Size = new System.Drawing.Size(411, 20);
      this.txtInstallerLocation.TabIndex = 21;
      // 
      // rdoDownloadInstaller
      // 
      this.rdoDownloadInstaller.AutoSize = true;
      this.rdoDownloadInstaller.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.rdoDownloadInstaller.Location = new System.Drawing.Point(6, 66);
      this.rdoDownloadInstaller.Name = "rdoDownloadInstaller";
      this.rdoDownloadInstaller.Size = new System.Drawing.Size(396, 17);
      this.rdoDownloadInstaller.TabIndex = 20;
      this.rdoDownloadInstaller.TabStop = true;
      this.rdoDownloadInstaller.Text = "Download the installer, if needed, during the update from the following location:";
      this.toolTip.SetToolTip(this.rdoDownloadInstaller, resources.GetString("rdoDownloadInstaller.ToolTip"));
      this.rdoDownloadInstaller.UseVisualStyleBackColor = true;
      this.rdoDownloadInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
      // 
      // rdoFullInstaller
      // 
      this.rdoFullInstaller.AutoSize = true;
      this.rdoFullInstaller.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.rdoFullInstaller.Location = new System.Drawing.Point(6, 43);
      this.rdoFullInstaller.Name = "rdoFullInstaller";
      this.rdoFullInstaller.Size = new System.Drawing.Size(257, 17);
      this.rdoFullInstaller.TabIndex = 19;
      this.rdoFullInstaller.TabStop = true;
      this.rdoFullInstaller.Text = "Include the full installer with the udpate (48.1 MB)";
      this.toolTip.SetToolTip(this.rdoFullInstaller, resources.GetString("rdoFullInstaller.ToolTip"));
      this.rdoFullInstaller.UseVisualStyleBackColor = true;
      this.rdoFullInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
      // 
      // rdoWebInstaller
      // 
      this.rdoWebInstaller.AutoSize = true;
      this.rdoWebInstaller.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.rdoWebInstaller.Location = new System.Drawing.Point(6, 20);
      this.rdoWebInstaller.Name = "rdoWebInstaller";
      this.rdoWebInstaller.Size = new System.Drawing.Size(262, 17);
      this.rdoWebInstaller.TabIndex = 18;
      this.rdoWebInstaller.TabStop = true;
      this.rdoWebInstaller.Text = "Include the Web installer with the update (869 KB)";
      this.toolTip.SetToolTip(this.rdoWebInstaller, "The Web installer will download the files it needs from Microsoft's servers when it's run. Including it will add the installer to your update, which slightly increases the size of each update.");
      this.rdoWebInstaller.UseVisualStyleBackColor = true;
      this.rdoWebInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
      // 
      // groupBox2
      // 
      this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox2.Controls.Add(this.rdoAutomaticUI);
      this.groupBox2.Controls.Add(this.rdoIntegratedUI);
      this.groupBox2.Controls.Add(this.rdoFullUI);
      this.groupBox2.Location = new System.Drawing.Point(0, 168);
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
      this.rdoAutomaticUI.Text = "Show the installer's passive interface";
      this.toolTip.SetToolTip(this.rdoAutomaticUI, resources.GetString("rdoAutomaticUI.ToolTip"));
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
      this.toolTip.SetToolTip(this.rdoIntegratedUI, resources.GetString("rdoIntegratedUI.ToolTip"));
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
      this.rdoFullUI.Text = "Show the installer's standard interface";
      this.toolTip.SetToolTip(this.rdoFullUI, resources.GetString("rdoFullUI.ToolTip"));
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
      this.chkPromptToRestart.Location = new System.Drawing.Point(3, 269);
      this.chkPromptToRestart.Name = "chkPromptToRestart";
      this.chkPromptToRestart.Size = new System.Drawing.Size(247, 17);
      this.chkPromptToRestart.TabIndex = 30;
      this.chkPromptToRestart.Text = "If a restart is required, prompt the user to restart\r\n";
      this.toolTip.SetToolTip(this.chkPromptToRestart, resources.GetString("chkPromptToRestart.ToolTip"));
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
      // InstallFramework45ActionBuilderEditor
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
      this.Name = "InstallFramework45ActionBuilderEditor";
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

  }

}
