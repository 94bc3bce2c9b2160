namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.ComponentModel;
  using System.Data;
  using System.Drawing;
  using System.Windows.Forms;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

  /// <summary>
  /// Provides editing support for the <see cref="BeginTransactionActionBuilder"/> class.
  /// </summary>
  /// <remarks><note type="note">This type supports the Microsoft .NET Framework infrastructure and is not intended to be used directly from your code.</note></remarks>
  [PreserveVisibleNames]
  internal class BeginTransactionActionBuilderEditor : ActionBuilderEditor
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="BeginTransactionActionBuilderEditor"/> class.
    /// </summary>
    public BeginTransactionActionBuilderEditor() : base()
    {
      // This call is required by the Windows Form Designer.
      this.InitializeComponent();

      // Populate the isolation level combo box
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Unspecified, Resources.IsolationLevel_Unspecified));
      // Items appear in the drop-down in the order they are added here.
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Chaos, Resources.IsolationLevel_Chaos));
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.ReadCommitted, Resources.IsolationLevel_ReadCommitted));
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.ReadUncommitted, Resources.IsolationLevel_ReadUncommitted));
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.RepeatableRead, Resources.IsolationLevel_RepeatableRead));
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Serializable, Resources.IsolationLevel_Serializable));
      this.cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Snapshot, Resources.IsolationLevel_Snapshot));

      // Populate the connection string source combo box
      this.cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.ConnectionStringConfigSection, Resources.DataConnectionSource_ConnectionStringConfigSection_CS));
      // The source combo boxes list the config-file options before Direct. Each source has its own
      // resource text, with separate wording for the connection string and the data provider.
      this.cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.AppSettingsConfigSection, Resources.DataConnectionSource_AppSettingsConfigSection_CS));
      this.cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.Direct, Resources.DataConnectionSource_Direct_CS));

      // Populate the data provider source combo box
      this.cboDataProviderSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.ConnectionStringConfigSection, Resources.DataConnectionSource_ConnectionStringConfigSection_DP));
      this.cboDataProviderSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.AppSettingsConfigSection, Resources.DataConnectionSource_AppSettingsConfigSection_DP));
      this.cboDataProviderSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
        DataConnectionSource.Direct, Resources.DataConnectionSource_Direct_DP));
    }

    /// <summary>
    /// Gets the builder object, strongly typed.
    /// </summary>
    /// <value>A <see cref="BeginTransactionActionBuilder"/> object representing the builder object being edited.</value>
    private BeginTransactionActionBuilder Builder
    {
      get
      {
        // An "as" cast yields null when the base builder is some other type. Every member below
        // then fails on first use, so this editor must only be given a
        // BeginTransactionActionBuilder.
        return base.Builder as BeginTransactionActionBuilder;
      }
    }

    /// <summary>
    /// Gets a direct link to the help topic to provide for the editor.
    /// </summary>
    /// <value>An <see cref="EditorHelpTopic"/> value.</value>
    protected override EditorHelpTopic HelpTopic
    {
      get
      {
        return EditorHelpTopic.BeginTransactionActionEditor;
      }
    }

    /// <summary>
    /// Gets the visible data provider value control.
    /// </summary>
    /// <value>A <see cref="Control"/> object.</value>
    private Control VisibleDataProviderValueControl
    {
      get
      {
        // The combo box is used only for the Direct source, where a provider name is entered or
        // picked. Any config-file source uses the text box, which holds a setting key. This
        // property and InvisibleDataProviderValueControl always name opposite controls.
        return ((this.Builder.Action.DataProviderSource == DataConnectionSource.Direct) ? this.cboDataProviderValue : (Control)this.txtDataProviderValue);
      }
    }

    /// <summary>
    /// Gets the invisible data provider value control.
    /// </summary>
    /// <value>A <see cref="Control"/> object.</value>
    private Control InvisibleDataProviderValueControl
    {
      get
      {
        // This always names the control that VisibleDataProviderValueControl does not, so the pair
        // swaps together whenever DataProviderSource changes.
        return ((this.Builder.Action.DataProviderSource == DataConnectionSource.Direct) ? (Control)this.txtDataProviderValue : this.cboDataProviderValue);
      }
    }

    /// <summary>
    /// Transfers properties from the action into the editor's controls for editing.
    /// </summary>
    /// <remarks>
    ///   <para>Implementations should ensure this method is safe to be called multiple times during the lifetime of the editor.</para>
    /// </remarks>
    protected override void BindAction()
    {
      // Get a reference to the action
      var action = this.Builder.Action;

      // Assign each value to its corresponding user interface control
      this.txtDescription.Text = this.Builder.Description;
      // Values are assigned while no change handlers are attached, so this method can run again
      // after UnbindAction without feeding its own writes back.
      this.txtTransactionKey.Text = action.TransactionKey;
      this.cboIsolationLevel.SelectedItem = action.IsolationLevel;
      this.ctConfigFileLocation.TargetFolder = action.ConfigFileFolder;
      this.txtConfigFileName.Text = action.ConfigFileName;
      this.cboConnectionStringSource.SelectedItem = action.ConnectionStringSource;
      // The label is refreshed from the action's source so its wording (setting key, app setting
      // key or direct value) matches what the text box below is expected to hold.
      this.updateConnectionStringLabel();
      this.txtConnectionStringValue.Text = action.ConnectionStringValue;
      this.cboDataProviderSource.SelectedItem = action.DataProviderSource;
      // The label is set before the value control is chosen, and both follow the same
      // DataProviderSource.
      this.updateDataProviderLabel();
      // Controls are filled before any handler is wired, so loading values into them writes
      // nothing back to the action and does not invalidate the builder.
      this.VisibleDataProviderValueControl.Text = action.DataProviderValue;
      // Both visibility flags are set explicitly because BindAction may run more than once and the
      // previous source may have left the other control showing.
      this.VisibleDataProviderValueControl.Visible = true;
      this.InvisibleDataProviderValueControl.Visible = false;
      // This runs after both sources are loaded because the panel's visibility depends on the two
      // of them together.
      this.setConfigVisibility();

      // Wire the event handlers
      this.txtDescription.TextChanged += new EventHandler(this.txtDescription_TextChanged);
      this.txtTransactionKey.TextChanged += new EventHandler(this.txtTransactionKey_TextChanged);
      this.cboIsolationLevel.SelectedIndexChanged += new EventHandler(this.cboIsolationLevel_SelectedIndexChanged);
      this.txtConfigFileName.TextChanged += new EventHandler(this.txtConfigFileName_TextChanged);
      this.cboConnectionStringSource.SelectedIndexChanged += new EventHandler(this.cboConnectionStringSource_SelectedIndexChanged);
      this.txtConnectionStringValue.TextChanged += new EventHandler(this.txtConnectionStringValue_TextChanged);
      this.cboDataProviderSource.SelectedIndexChanged += new EventHandler(this.cboDataProviderSource_SelectedIndexChanged);
      // The handler goes only on the control visible at bind time. UnbindAction and the
      // source-change handler find it again through the same property, so DataProviderSource must
      // only change while that handler is moved with it.
      this.VisibleDataProviderValueControl.TextChanged += new EventHandler(this.visibleDataProviderValueControl_TextChanged);
    }

    /// <summary>
    /// Handles the TextChanged event of the txtDescription control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void txtDescription_TextChanged(object sender, EventArgs e)
    {
      this.Builder.Description = this.txtDescription.Text;
      // Invalidate(false) follows each change so the builder reflects the edit.
      this.Builder.Invalidate(false);
    }

    /// <summary>
    /// Handles the TextChanged event of the txtTransactionKey control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void txtTransactionKey_TextChanged(object sender, EventArgs e)
    {
      // The transaction key goes through the builder's own setter rather than being assigned to
      // the action, and no Invalidate call follows here.
      this.Builder.SetTransactionKey(this.txtTransactionKey.Text);
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the cboIsolationLevel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void cboIsolationLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The cast relies on every item in this combo box being a SimpleValueTypeListItem of
      // IsolationLevel, as the constructor adds them. An item of any other type would throw here.
      this.Builder.Action.IsolationLevel = ((SimpleValueTypeListItem<IsolationLevel>)this.cboIsolationLevel.SelectedItem).Value;
      this.Builder.Invalidate(false);
    }

    /// <summary>
    /// Handles the TextChanged event of the txtConfigFileName control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void txtConfigFileName_TextChanged(object sender, EventArgs e)
    {
      this.Builder.Action.ConfigFileName = this.txtConfigFileName.Text;
      this.Builder.Invalidate(false);
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the cboConnectionStringSource control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void cboConnectionStringSource_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Get the user's selection
      var newSource = ((SimpleValueTypeListItem<DataConnectionSource>)this.cboConnectionStringSource.SelectedItem).Value;
      // Reselecting the current source does nothing, so a typed value is not cleared and no
      // invalidation is raised.
      if (newSource != this.Builder.Action.ConnectionStringSource)
      {
        // Store the old settings
        var oldSource = this.Builder.Action.ConnectionStringSource;

        // Update the action with the new settings
        this.Builder.Action.ConnectionStringSource = newSource;

        // If we are changing to or from the direct option, clear the value
        if ((oldSource == DataConnectionSource.Direct) != (newSource == DataConnectionSource.Direct))
        {
          // The action is cleared before the text box. The text box change then raises
          // TextChanged, which writes the same empty string back and invalidates once more.
          this.Builder.Action.ConnectionStringValue = string.Empty;
          this.txtConnectionStringValue.Text = string.Empty;
        }

        // Update the visibility of the config file panel
        this.setConfigVisibility();

        // Update the lable for the connection string value text box
        this.updateConnectionStringLabel();

        // Raise the event
        this.Builder.Invalidate(false);
      }
    }

    /// <summary>
    /// Handles the TextChanged event of the txtConnectionStringValue control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void txtConnectionStringValue_TextChanged(object sender, EventArgs e)
    {
      this.Builder.Action.ConnectionStringValue = this.txtConnectionStringValue.Text;
      this.Builder.Invalidate(false);
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the cboDataProviderSource control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void cboDataProviderSource_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Get the user's selection
      var newSource = ((SimpleValueTypeListItem<DataConnectionSource>)this.cboDataProviderSource.SelectedItem).Value;
      // Without this check, reselecting the same provider source would clear the entered value and
      // needlessly move the TextChanged handler.
      if (newSource != this.Builder.Action.DataProviderSource)
      {
        // Unbind the text changed handler from the current visible control
        this.VisibleDataProviderValueControl.TextChanged -= new EventHandler(visibleDataProviderValueControl_TextChanged);

        // Update the builder action with the new settings
        this.Builder.Action.DataProviderSource = newSource;
        // The stored value and both controls are cleared because a provider name typed directly
        // and a config setting key are different kinds of value, so neither carries over when the
        // source changes. Setting Text here raises TextChanged, but no control has the handler at
        // this point. The old control was unbound above and the new one is bound below, so these
        // writes never reach the action.
        this.Builder.Action.DataProviderValue = string.Empty;
        this.VisibleDataProviderValueControl.Text = string.Empty;
        this.InvisibleDataProviderValueControl.Text = string.Empty;
        this.VisibleDataProviderValueControl.Visible = true;
        this.InvisibleDataProviderValueControl.Visible = false;

        // Bind the text changed handler to the new visible control
        this.VisibleDataProviderValueControl.TextChanged += new EventHandler(visibleDataProviderValueControl_TextChanged);

        // Update the visibility of the config file panel
        this.setConfigVisibility();

        // Update the label for the data provider value control
        this.updateDataProviderLabel();

        // Raise the event
        this.Builder.Invalidate(false);
      }
    }

    /// <summary>
    /// Sets the config file location panel visibility.
    /// </summary>
    private void setConfigVisibility()
    {
      // The config file panel shows when either the connection string or the data provider is read
      // from a config file, and it is hidden only when both are Direct.
      this.pnlConfigFile.Visible =
        this.Builder.Action.DataProviderSource != DataConnectionSource.Direct ||
        this.Builder.Action.ConnectionStringSource != DataConnectionSource.Direct;
    }

    /// <summary>
    /// Handles the TextChanged event of the visibleDataProviderValueControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void visibleDataProviderValueControl_TextChanged(object sender, EventArgs e)
    {
      // The sender is read instead of a fixed field because this handler serves whichever of the
      // two value controls is currently visible.
      this.Builder.Action.DataProviderValue = ((Control)sender).Text;
      this.Builder.Invalidate(false);
    }

    /// <summary>
    /// Updates the connection string label.
    /// </summary>
    private void updateConnectionStringLabel()
    {
      // Any source other than the two config-file sections gets the Direct wording, including
      // values added to DataConnectionSource later.
      if (this.Builder.Action.ConnectionStringSource == DataConnectionSource.ConnectionStringConfigSection)
        this.lblConnectionStringValue.Text = Resources.BeginTransactionActionEditor_ConnectionString_SettingKey;
      else if (this.Builder.Action.ConnectionStringSource == DataConnectionSource.AppSettingsConfigSection)
        this.lblConnectionStringValue.Text = Resources.BeginTransactionActionEditor_ConnectionString_AppSettingKey;
      else
        this.lblConnectionStringValue.Text = Resources.BeginTransactionActionEditor_ConnectionString_Direct;
    }

    /// <summary>
    /// Updates the data provider label.
    /// </summary>
    private void updateDataProviderLabel()
    {
      // As with the connection string label, anything that is not one of the two config-file
      // sections is treated as Direct.
      if (this.Builder.Action.DataProviderSource == DataConnectionSource.ConnectionStringConfigSection)
        this.lblDataProviderValue.Text = Resources.BeginTransactionActionEditor_DataProvider_SettingKey;
      else if (this.Builder.Action.DataProviderSource == DataConnectionSource.AppSettingsConfigSection)
        this.lblDataProviderValue.Text = Resources.BeginTransactionActionEditor_DataProvider_AppSettingKey;
      else
        this.lblDataProviderValue.Text = Resources.BeginTransactionActionEditor_DataProvider_Direct;
    }

    /// <summary>
    /// Unbinds event handlers from the action's properties.
    /// </summary>
    /// <remarks>
    ///   <para>Implementations should call base implementation first, ensure the method is safe to be called
    ///   multiple times, and is ready to be called after <see cref="BindAction"/>.</para>
    /// </remarks>
    protected override void UnbindAction()
    {
      // Each removal mirrors a subscription in BindAction. Removing a handler that is not attached
      // does nothing, so this is safe to repeat.
      this.txtDescription.TextChanged -= new EventHandler(this.txtDescription_TextChanged);
      this.txtTransactionKey.TextChanged -= new EventHandler(this.txtTransactionKey_TextChanged);
      this.cboIsolationLevel.SelectedIndexChanged -= new EventHandler(this.cboIsolationLevel_SelectedIndexChanged);
      this.txtConfigFileName.TextChanged -= new EventHandler(this.txtConfigFileName_TextChanged);
      this.cboConnectionStringSource.SelectedIndexChanged -= new EventHandler(this.cboConnectionStringSource_SelectedIndexChanged);
      this.txtConnectionStringValue.TextChanged -= new EventHandler(this.txtConnectionStringValue_TextChanged);
      this.cboDataProviderSource.SelectedIndexChanged -= new EventHandler(this.cboDataProviderSource_SelectedIndexChanged);
      // This removes the handler from the control chosen by the current DataProviderSource. That
      // matches the control bound in BindAction or in the last source change, because both keep
      // the handler on the visible control.
      this.VisibleDataProviderValueControl.TextChanged -= new EventHandler(this.visibleDataProviderValueControl_TextChanged);
    }

    /// <summary>
    /// Handles the Click event of the picHelp control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void picHelp_Click(object sender, System.EventArgs e)
    {
      // This opens the topic given by HelpTopic.
      this.ShowHelp();
    }

    #region Code Generated by Windows Form Designer

    /// <summary>
    /// Disposes the control and any child controls.
    /// </summary>
    /// <param name="disposing">A value indicating whether the object is disposing.</param>
    protected override void Dispose(bool disposing)
    {
      // This is used by the designer
      if (disposing && this.components != null)
        this.components.Dispose();

      // Pass up the call with the current disposing value
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeginTransactionActionBuilderEditor));
      this.picHelp = new System.Windows.Forms.PictureBox();
      this.ctConfigFileLocation = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
      this.txtDescription = new System.Windows.Forms.TextBox();
      this.ActionDescription = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.txtTransactionKey = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.cboIsolationLevel = new System.Windows.Forms.ComboBox();
      this.txtConfigFileName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.cboConnectionStringSource = new System.Windows.Forms.ComboBox();
      this.txtConnectionStringValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.lblConnectionStringValue = new System.Windows.Forms.Label();
      this.txtDataProviderValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.lblDataProviderValue = new System.Windows.Forms.Label();
      this.cboDataProviderSource = new System.Windows.Forms.ComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.cboDataProviderValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionComboBox();
      this.pnlConfigFile = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
      this.pnlConfigFile.SuspendLayout();
      this.SuspendLayout();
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
      // ctConfigFileLocation
      // 
      resources.ApplyResources(this.ctConfigFileLocation, "ctConfigFileLocation");
      this.ctConfigFileLocation.BackColor = System.Drawing.SystemColors.Window;
      this.ctConfigFileLocation.Name = "ctConfigFileLocation";
      // 
      // txtDescription
      // 
      resources.ApplyResources(this.txtDescription, "txtDescription");
      this.txtDescription.Name = "txtDescription";
      // 
      // ActionDescription
      // 
      resources.ApplyResources(this.ActionDescription, "ActionDescription");
      this.ActionDescription.Name = "ActionDescription";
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
      // txtTransactionKey
      // 
      resources.ApplyResources(this.txtTransactionKey, "txtTransactionKey");
      this.txtTransactionKey.Name = "txtTransactionKey";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // cboIsolationLevel
      // 
      resources.ApplyResources(this.cboIsolationLevel, "cboIsolationLevel");
      this.cboIsolationLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboIsolationLevel.FormattingEnabled = true;
      this.cboIsolationLevel.Name = "cboIsolationLevel";
      // 
      // txtConfigFileName
      // 
      resources.ApplyResources(this.txtConfigFileName, "txtConfigFileName");
      this.txtConfigFileName.Name = "txtConfigFileName";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // cboConnectionStringSource
      // 
      resources.ApplyResources(this.cboConnectionStringSource, "cboConnectionStringSource");
      this.cboConnectionStringSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboConnectionStringSource.FormattingEnabled = true;
      this.cboConnectionStringSource.Name = "cboConnectionStringSource";
      // 
      // txtConnectionStringValue
      // 
      resources.ApplyResources(this.txtConnectionStringValue, "txtConnectionStringValue");
      this.txtConnectionStringValue.Name = "txtConnectionStringValue";
      // 
      // lblConnectionStringValue
      // 
      resources.ApplyResources(this.lblConnectionStringValue, "lblConnectionStringValue");
      this.lblConnectionStringValue.Name = "lblConnectionStringValue";
      // 
      // txtDataProviderValue
      // 
      resources.ApplyResources(this.txtDataProviderValue, "txtDataProviderValue");
      this.txtDataProviderValue.Name = "txtDataProviderValue";
      // 
      // lblDataProviderValue
      // 
      resources.ApplyResources(this.lblDataProviderValue, "lblDataProviderValue");
      this.lblDataProviderValue.Name = "lblDataProviderValue";
      // 
      // cboDataProviderSource
      // 
      resources.ApplyResources(this.cboDataProviderSource, "cboDataProviderSource");
      this.cboDataProviderSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboDataProviderSource.FormattingEnabled = true;
      this.cboDataProviderSource.Name = "cboDataProviderSource";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // cboDataProviderValue
      // 
      resources.ApplyResources(this.cboDataProviderValue, "cboDataProviderValue");
      this.cboDataProviderValue.FormattingEnabled = true;
      this.cboDataProviderValue.Items.AddRange(new object[] {
            resources.GetString("cboDataProviderValue.Items"),
            resources.GetString("cboDataProviderValue.Items1"),
            resources.GetString("cboDataProviderValue.Items2")});
      this.cboDataProviderValue.Name = "cboDataProviderValue";
      // 
      // pnlConfigFile
      // 
      resources.ApplyResources(this.pnlConfigFile, "pnlConfigFile");
      this.pnlConfigFile.Controls.Add(this.label1);
      this.pnlConfigFile.Controls.Add(this.ctConfigFileLocation);
      this.pnlConfigFile.Controls.Add(this.label4);
      this.pnlConfigFile.Controls.Add(this.txtConfigFileName);
      this.pnlConfigFile.Name = "pnlConfigFile";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.txtConnectionStringValue);
      this.Controls.Add(this.lblConnectionStringValue);
      this.Controls.Add(this.cboConnectionStringSource);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.cboDataProviderValue);
      this.Controls.Add(this.txtDataProviderValue);
      this.Controls.Add(this.lblDataProviderValue);
      this.Controls.Add(this.cboDataProviderSource);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.cboIsolationLevel);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txtTransactionKey);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.picHelp);
      this.Controls.Add(this.txtDescription);
      this.Controls.Add(this.ActionDescription);
      this.Controls.Add(this.pnlConfigFile);
      this.MinimumSize = new System.Drawing.Size(370, 340);
      this.Name = "BeginTransactionActionBuilderEditor";
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
      this.pnlConfigFile.ResumeLayout(false);
      this.pnlConfigFile.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
    /// <summary>
    /// The container for components in this instance.
    /// </summary>
    private IContainer components = null;
    /// <summary>
    /// A picture box control for the help button.
    /// </summary>
    private PictureBox picHelp;
    /// <summary>
    /// A config file location editor control.
    /// </summary>
    private TargetFolderEditor ctConfigFileLocation;
    /// <summary>
    /// A multiline text box control for entering an action description.
    /// </summary>
    private TextBox txtDescription;
    /// <summary>
    /// A label control for the action description.
    /// </summary>
    private Label ActionDescription;
    /// <summary>
    /// A label control that describes the configuration file setting.
    /// </summary>
    private Label label1;
    /// <summary>
    /// A label control that describes the transaction key setting.
    /// </summary>
    private Label label2;
    /// <summary>
    /// A text box control that allows entering the transaction key.
    /// </summary>
    private TextBox txtTransactionKey;
    /// <summary>
    /// A label control that describes the isolation level setting.
    /// </summary>
    private Label label3;
    /// <summary>
    /// A combo box control which allows selecting the isolation level.
    /// </summary>
    private ComboBox cboIsolationLevel;
    /// <summary>
    /// A text box control that allows entering the configuration file name.
    /// </summary>
    private ExpansionTextBox txtConfigFileName;
    /// <summary>
    /// A label control that describes the configuration file name setting.
    /// </summary>
    private Label label4;
    /// <summary>
    /// A label control that describes the connection string source setting.
    /// </summary>
    private Label label5;
    /// <summary>
    /// A combo box control which allows selecting the connection string source.
    /// </summary>
    private ComboBox cboConnectionStringSource;
    /// <summary>
    /// A text box control that contains the connection string value entered or selected.
    /// </summary>
    private ExpansionTextBox txtConnectionStringValue;
    /// <summary>
    /// A label control that describes the connection string value setting.
    /// </summary>
    private Label lblConnectionStringValue;
    /// <summary>
    /// A text box control that contains the data provider value entered.
    /// </summary>
    private ExpansionTextBox txtDataProviderValue;
    /// <summary>
    /// A label control that describes the data provider value setting.
    /// </summary>
    private Label lblDataProviderValue;
    /// <summary>
    /// A combo box control which allows selecting the data provider source.
    /// </summary>
    private ComboBox cboDataProviderSource;
    /// <summary>
    /// A label control that describes the data provider source setting.
    /// </summary>
    private Label label7;
    /// <summary>
    /// A combo box control which allows entering or selecting the data provider value.
    /// </summary>
    private ExpansionComboBox cboDataProviderValue;
    /// <summary>
    /// A panel control that contains the configuration file setting controls.
    /// </summary>
    private Panel pnlConfigFile;
  }
}
