/*
 * Edits the user's stored preferences in a three-tab dialog covering general preferences, proxy
 * settings and spell-check options. Proxy controls are data-bound through a BindingSource over the
 * preferences object. General settings and the access key are copied into controls once, and
 * change handlers write them back. Spell-check edits go to a private copy of the settings and to a
 * list box, and reach the shared settings only when OK is clicked. OK ends the binding edit, then
 * saves the preferences and then the spell-check settings; closing any other way cancels the
 * binding edit in OnClosed.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.UI;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{

    internal class OptionsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtProxyAddress;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtProxyUsername;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.TextBox txtProxyDomain;
        private System.Windows.Forms.Label lblProxyDomain;
        private System.Windows.Forms.CheckBox chkUseDefaultCredentials;
        private System.Windows.Forms.CheckBox chkBypassProxyOnLocal;
        private System.Windows.Forms.CheckBox chkAutoDetectProxy;
        private System.Windows.Forms.GroupBox grpProxySettings;
        private System.Windows.Forms.Panel pnlProxyCredentials;
        /// <summary>
        /// Loaded once in the constructor; every control on the form reads from and writes to this
        /// one object.
        /// </summary>
        private UserPreferences mUserPreferences;
        private System.Windows.Forms.BindingSource mOptionsBindingSource;
        /// <summary>
        /// Set only by the OK handler, so OnClosed knows not to roll back the binding edit.
        /// </summary>
        private bool mEditComplete;
        private System.Windows.Forms.LinkLabel lnkResetHelpDialog;
        private System.Windows.Forms.CheckBox chkAlwaysWarnBeforeRebuilding;
        private System.Windows.Forms.CheckBox chkEnableSpellCheck;
        private System.Windows.Forms.Button btnDeleteAllCustomDictionaryWords;
        private System.Windows.Forms.Button btnDeleteCustomDictionaryWord;
        private System.Windows.Forms.Button btnAddCustomDictionaryWord;
        private System.Windows.Forms.TextBox txtCustomDictionaryWord;
        private System.Windows.Forms.Label lblCustomDictionaryFull;
        private System.Windows.Forms.ListBox lstCustomDictionary;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkCheckForUpdates;
        private System.Windows.Forms.ComboBox cboDefaultDynamicActionLanguage;
        private Label label3;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        /// <summary>
        /// Holds the accept button while the word box has focus, so Leave can put it back.
        /// </summary>
        private System.Windows.Forms.IButtonControl mSavedAcceptButton;
        /// <summary>
        /// Working copy of the current spell-check settings; the checkbox edits it, and it is
        /// applied back only when OK saves.
        /// </summary>
        private SpellCheckSettings mSpellCheckSettings = null;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Label label4;
        private TextBox txtClientAccessKey;

        public OptionsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            mUserPreferences = UserPreferences.GetUserPreferences();

            // Created before the bind calls below, which attach bindings to it and read the
            // preferences to set each control's initial state.
            mOptionsBindingSource = new BindingSource();
            mOptionsBindingSource.DataSource = mUserPreferences;
            mOptionsBindingSource.CurrentItemChanged += new EventHandler(mOptionsBindingSource_CurrentItemChanged);

            // The access key is not bound, and its TextChanged handler is already wired by
            // InitializeComponent, so this assignment can write the same value straight back.
            txtClientAccessKey.Text = mUserPreferences.ClientAccessKey;

            bindPublishSettings();
            bindPreferenceSettings();
            bindSpellCheckSettings();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Unhooking first keeps the refresh handler from running while the data source is
                // reset and the controls are torn down.
                mOptionsBindingSource.CurrentItemChanged -= mOptionsBindingSource_CurrentItemChanged;
                // Assigning a type instead of an instance detaches the bindings from the
                // preferences object while keeping its property schema.
                mOptionsBindingSource.DataSource = typeof(UserPreferences);

                if (components != null) 
				{
					components.Dispose();
                }
            }
			base.Dispose( disposing );
		}

        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
        {
            // Shows quick help for the focused control in place of the title-bar help button's
            // default pointer mode; setting Cancel suppresses that default.
            HelpUtility.HandleQuickHelp(this, ActiveControl);
            e.Cancel = true;
        }

        protected override void OnHelpRequested(HelpEventArgs e)
        {
            // F1 opens this form's help topic; setting Handled stops the request from reaching
            // parent controls.
            HelpUtility.ShowHelpTopic(HelpTopic.OptionsForm);
            e.Handled = true;
        }

        private void mOptionsBindingSource_CurrentItemChanged(object sender, EventArgs e)
        {
            // Raised when a bound value changes, so the enabled state and the general-tab controls
            // follow each edit.
            handleSettingsChanged();
        }

        private void handleSettingsChanged()
        {
            handlePreferenceSettingsChanged();
            handlePublishSettingsChanged();
        }

        private void bindPublishSettings()
        {
            // OnPropertyChanged pushes every toggle and keystroke into the preferences at once.
            // That raises CurrentItemChanged and re-runs the enabling rules before OK is pressed.
            chkAutoDetectProxy.DataBindings.Add(
                new Binding("Checked", mOptionsBindingSource, "AutoDetectProxy", true, DataSourceUpdateMode.OnPropertyChanged));
            txtProxyAddress.DataBindings.Add(
                new Binding("Text", mOptionsBindingSource, "ProxyAddress", true, DataSourceUpdateMode.OnPropertyChanged));
            chkBypassProxyOnLocal.DataBindings.Add(
                new Binding("Checked", mOptionsBindingSource, "BypassProxyOnLocal", true, DataSourceUpdateMode.OnPropertyChanged));
            txtProxyUsername.DataBindings.Add(
                new Binding("Text", mOptionsBindingSource, "ProxyUserName", true, DataSourceUpdateMode.OnPropertyChanged));
            txtProxyPassword.DataBindings.Add(
                new Binding("Text", mOptionsBindingSource, "ProxyPassword", true, DataSourceUpdateMode.OnPropertyChanged));
            txtProxyDomain.DataBindings.Add(
                new Binding("Text", mOptionsBindingSource, "ProxyDomain", true, DataSourceUpdateMode.OnPropertyChanged));
            chkUseDefaultCredentials.DataBindings.Add(
                new Binding("Checked", mOptionsBindingSource, "UseDefaultProxyCredentials", true, DataSourceUpdateMode.OnPropertyChanged));

            // Sets the initial enabled state, since no binding change has fired yet.
            handlePublishSettingsChanged();
        }

        private void bindPreferenceSettings()
        {
            // The general settings are not bound; this copies them in once, and the CheckedChanged
            // and SelectedIndexChanged handlers copy edits back.
            handlePreferenceSettingsChanged();
        }

        private void bindSpellCheckSettings()
        {
            // A copy, so toggling the underline option has no effect unless OK applies it.
            mSpellCheckSettings = SpellCheckHelper.CurrentSettings.CreateCopy();

            chkEnableSpellCheck.Checked = mSpellCheckSettings.UnderlineWhileTyping;

            ArrayList customDictionaryWords = new ArrayList();
            Utilities.UserPreferences.SpellCheckSettings.CustomDictionary.ReadAll(customDictionaryWords);
            foreach (String str in customDictionaryWords)
            {
                lstCustomDictionary.Items.Add(str);
            }
            // Turning Sorted on after filling sorts the words already added and keeps later
            // additions in order.
            lstCustomDictionary.Sorted = true;

            updateSpellCheckControls();
        }

        private void updateSpellCheckControls()
        {
            // Example with limit L: at L-1 words and non-empty text, Add is enabled; at L words
            // Add is disabled and the full label appears. Delete needs exactly one selected word.
            btnAddCustomDictionaryWord.Enabled = ((txtCustomDictionaryWord.Text.Length > 0) && (lstCustomDictionary.Items.Count < SpellCheckSettings.CustomDictionaryWordLimit));
            btnDeleteCustomDictionaryWord.Enabled = (lstCustomDictionary.SelectedItems.Count == 1);
            btnDeleteAllCustomDictionaryWords.Enabled = (lstCustomDictionary.Items.Count > 0);

            lblCustomDictionaryFull.Visible = (lstCustomDictionary.Items.Count >= SpellCheckSettings.CustomDictionaryWordLimit);
        }

        private void handlePublishSettingsChanged()
        {
            // Auto-detect disables the whole proxy group, including the credentials panel inside
            // it; otherwise default credentials disable only the panel.
            grpProxySettings.Enabled = (!mUserPreferences.AutoDetectProxy);
            pnlProxyCredentials.Enabled = (!mUserPreferences.UseDefaultProxyCredentials);
        }

        private void handlePreferenceSettingsChanged()
        {
            // These controls' handlers write back into the preferences; a CheckBox set to the
            // value it already holds raises no CheckedChanged, so re-syncing settles.
            chkAlwaysWarnBeforeRebuilding.Checked = mUserPreferences.AlwaysWarnWhenRebuilding;
            chkCheckForUpdates.Checked = !mUserPreferences.SkipCheckForUpdates;
            // The enum value is used as the list index, so it must be 0 or 1 to match the two
            // resource items. The reverse cast in the change handler relies on the same order.
            cboDefaultDynamicActionLanguage.SelectedIndex = (int)(mUserPreferences.DefaultDynamicActionLanguage);
        }

        private void btnClearPassword_Click(object sender, System.EventArgs e)
        {
            mUserPreferences.PublishPassword = string.Empty;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);
            
            // Closing without OK rolls back every bound edit made since the dialog opened,
            // including proxy fields changed as the user typed. (Mono closes a dialog when OK sets
            // its result, before btnOK_Click runs.)
            if (!mEditComplete && DialogResult != DialogResult.OK)
            {
                mOptionsBindingSource.CancelEdit();
            }

            // Detached whether or not OK was pressed, so the bindings stop touching the
            // preferences once the dialog has closed.
            mOptionsBindingSource.DataSource = typeof(UserPreferences);
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // EndEdit commits pending bound values before Save reads the object; the flag then
            // keeps OnClosed from cancelling them.
            mOptionsBindingSource.EndEdit();
            mEditComplete = true;

            saveUserPreferences();
            // Runs even when the preferences save fails, since that failure is only reported.
            saveSpellCheckSettings();
        }

        private void saveSpellCheckSettings()
        {
            ArrayList words = new ArrayList();

            // Iterate through the listbox items, rather than the collection directly, as they will be sorted.
            foreach (String str in lstCustomDictionary.Items)
            {
                // Caps the stored list. With limit L and L+2 items, only the first L in sorted
                // order are kept.
                if (words.Count < SpellCheckSettings.CustomDictionaryWordLimit)
                {
                    words.Add(str);
                }
            }

            SpellCheckHelper.CurrentSettings.CustomDictionary.SaveList(words);
            // Applies the working copy, carrying the underline option back to the shared settings.
            SpellCheckHelper.CurrentSettings.ApplyCopy(mSpellCheckSettings);
        }

        private void saveUserPreferences()
        {
            try
            {
                ((Csla.BusinessBase<UserPreferences>)mUserPreferences).Save();
            }
            catch (Exception)
            {
                MessageBox.Show(Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.OptionsForm_SaveError,
                    Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Error,
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, 
                    MessageBoxOptions.RightAlign);
            }
        }

        private void lnkResetHelpDialog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clears the hidden flag for two named dialogs so they can show again.
            mUserPreferences.HiddenDialogs["NewProjectHelp"] = false;
            mUserPreferences.HiddenDialogs["EditDirectorHelp"] = false;

            MessageBox.Show(this, 
                            Resources.HelpDialog_Reset,
                            Resources.LannoRexUpdate,
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1, 
                            Utilities.MsgBoxOptions(this, default(MessageBoxOptions)));
        }

        private void chkAlwaysWarnBeforeRebuilding_CheckedChanged(object sender, EventArgs e)
        {
            mUserPreferences.AlwaysWarnWhenRebuilding = chkAlwaysWarnBeforeRebuilding.Checked;
        }

        private void txtCustomDictionaryWord_Enter(object sender, EventArgs e)
        {
            mSavedAcceptButton = this.AcceptButton;
            // While the word box has focus, Enter adds the word instead of pressing OK.
            this.AcceptButton = btnAddCustomDictionaryWord;
        }

        private void txtCustomDictionaryWord_Leave(object sender, EventArgs e)
        {
            this.AcceptButton = mSavedAcceptButton;
        }

        private void txtCustomDictionaryWord_TextChanged(object sender, EventArgs e)
        {
            updateSpellCheckControls();
        }

        private void btnAddCustomDictionaryWord_Click(object sender, EventArgs e)
        {
            try
            {
                String word = txtCustomDictionaryWord.Text;
                // Empty text or a full list leaves the list unchanged; the finally block still
                // refreshes the buttons.
                if (!String.IsNullOrEmpty(word) && (lstCustomDictionary.Items.Count < SpellCheckSettings.CustomDictionaryWordLimit))
                {
                    for (int i = lstCustomDictionary.Items.Count - 1; i >= 0; i--)
                    {
                        // The duplicate check is an exact, case-sensitive match. A duplicate is
                        // selected and its text highlighted for retyping rather than added twice.
                        if ((String)lstCustomDictionary.Items[i] == word)
                        {
                            lstCustomDictionary.SelectedIndex = i;
                            txtCustomDictionaryWord.SelectAll();
                            txtCustomDictionaryWord.Focus();

                            return;
                        }
                    }

                    lstCustomDictionary.Items.Add(word);

                    txtCustomDictionaryWord.Clear();
                    txtCustomDictionaryWord.Focus();
                }
            }
            finally
            {
                // Also runs on the early return for a duplicate, so the button states follow the
                // new selection.
                updateSpellCheckControls();
            }
        }

        private void lstCustomDictionary_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateSpellCheckControls();
        }

        private void btnDeleteCustomDictionaryWord_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and this guard skips that case.
            if (lstCustomDictionary.SelectedIndex >= 0)
            {
                lstCustomDictionary.Items.RemoveAt(lstCustomDictionary.SelectedIndex);
            }

            updateSpellCheckControls();
        }

        private void btnDeleteAllCustomDictionaryWords_Click(object sender, EventArgs e)
        {
            lstCustomDictionary.Items.Clear();

            updateSpellCheckControls();
        }

        private void chkEnableSpellCheck_CheckedChanged(object sender, EventArgs e)
        {
            // Changes only the working copy; the shared settings see it when OK applies the copy.
            mSpellCheckSettings.UnderlineWhileTyping = chkEnableSpellCheck.Checked;
        }

        private void chkCheckForUpdates_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox shows the inverse of the stored skip flag.
            mUserPreferences.SkipCheckForUpdates = !chkCheckForUpdates.Checked;
        }

        private void cboDefaultDynamicActionLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list index order must match the enum order.
            mUserPreferences.DefaultDynamicActionLanguage = (Ralbevio.LannoRex.Update.Engine.DynamicActionLanguage)(cboDefaultDynamicActionLanguage.SelectedIndex);
        }

        private void txtClientAccessKey_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke is written straight to the preferences rather than through the
            // binding source.
            mUserPreferences.ClientAccessKey = txtClientAccessKey.Text;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			this.label1 = new System.Windows.Forms.Label();
			this.txtProxyAddress = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.txtProxyUsername = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtProxyPassword = new System.Windows.Forms.TextBox();
			this.txtProxyDomain = new System.Windows.Forms.TextBox();
			this.lblProxyDomain = new System.Windows.Forms.Label();
			this.chkUseDefaultCredentials = new System.Windows.Forms.CheckBox();
			this.chkBypassProxyOnLocal = new System.Windows.Forms.CheckBox();
			this.chkAutoDetectProxy = new System.Windows.Forms.CheckBox();
			this.grpProxySettings = new System.Windows.Forms.GroupBox();
			this.pnlProxyCredentials = new System.Windows.Forms.Panel();
			this.cboDefaultDynamicActionLanguage = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chkCheckForUpdates = new System.Windows.Forms.CheckBox();
			this.chkAlwaysWarnBeforeRebuilding = new System.Windows.Forms.CheckBox();
			this.lnkResetHelpDialog = new System.Windows.Forms.LinkLabel();
			this.label6 = new System.Windows.Forms.Label();
			this.lblCustomDictionaryFull = new System.Windows.Forms.Label();
			this.btnDeleteAllCustomDictionaryWords = new System.Windows.Forms.Button();
			this.btnDeleteCustomDictionaryWord = new System.Windows.Forms.Button();
			this.btnAddCustomDictionaryWord = new System.Windows.Forms.Button();
			this.txtCustomDictionaryWord = new System.Windows.Forms.TextBox();
			this.chkEnableSpellCheck = new System.Windows.Forms.CheckBox();
			this.lstCustomDictionary = new System.Windows.Forms.ListBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.txtClientAccessKey = new System.Windows.Forms.TextBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.grpProxySettings.SuspendLayout();
			this.pnlProxyCredentials.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtProxyAddress
			// 
			resources.ApplyResources(this.txtProxyAddress, "txtProxyAddress");
			this.txtProxyAddress.Name = "txtProxyAddress";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// txtProxyUsername
			// 
			resources.ApplyResources(this.txtProxyUsername, "txtProxyUsername");
			this.txtProxyUsername.Name = "txtProxyUsername";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtProxyPassword
			// 
			resources.ApplyResources(this.txtProxyPassword, "txtProxyPassword");
			this.txtProxyPassword.Name = "txtProxyPassword";
			// 
			// txtProxyDomain
			// 
			resources.ApplyResources(this.txtProxyDomain, "txtProxyDomain");
			this.txtProxyDomain.Name = "txtProxyDomain";
			// 
			// lblProxyDomain
			// 
			resources.ApplyResources(this.lblProxyDomain, "lblProxyDomain");
			this.lblProxyDomain.Name = "lblProxyDomain";
			// 
			// chkUseDefaultCredentials
			// 
			resources.ApplyResources(this.chkUseDefaultCredentials, "chkUseDefaultCredentials");
			this.chkUseDefaultCredentials.Name = "chkUseDefaultCredentials";
			this.chkUseDefaultCredentials.UseVisualStyleBackColor = true;
			// 
			// chkBypassProxyOnLocal
			// 
			resources.ApplyResources(this.chkBypassProxyOnLocal, "chkBypassProxyOnLocal");
			this.chkBypassProxyOnLocal.Name = "chkBypassProxyOnLocal";
			this.chkBypassProxyOnLocal.UseVisualStyleBackColor = true;
			// 
			// chkAutoDetectProxy
			// 
			resources.ApplyResources(this.chkAutoDetectProxy, "chkAutoDetectProxy");
			this.chkAutoDetectProxy.Name = "chkAutoDetectProxy";
			this.chkAutoDetectProxy.UseVisualStyleBackColor = true;
			// 
			// grpProxySettings
			// 
			this.grpProxySettings.Controls.Add(this.label1);
			this.grpProxySettings.Controls.Add(this.chkBypassProxyOnLocal);
			this.grpProxySettings.Controls.Add(this.txtProxyAddress);
			this.grpProxySettings.Controls.Add(this.chkUseDefaultCredentials);
			this.grpProxySettings.Controls.Add(this.pnlProxyCredentials);
			resources.ApplyResources(this.grpProxySettings, "grpProxySettings");
			this.grpProxySettings.Name = "grpProxySettings";
			this.grpProxySettings.TabStop = false;
			// 
			// pnlProxyCredentials
			// 
			this.pnlProxyCredentials.Controls.Add(this.label2);
			this.pnlProxyCredentials.Controls.Add(this.lblProxyDomain);
			this.pnlProxyCredentials.Controls.Add(this.txtProxyUsername);
			this.pnlProxyCredentials.Controls.Add(this.txtProxyDomain);
			this.pnlProxyCredentials.Controls.Add(this.txtProxyPassword);
			resources.ApplyResources(this.pnlProxyCredentials, "pnlProxyCredentials");
			this.pnlProxyCredentials.Name = "pnlProxyCredentials";
			// 
			// cboDefaultDynamicActionLanguage
			// 
			this.cboDefaultDynamicActionLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDefaultDynamicActionLanguage.FormattingEnabled = true;
			this.cboDefaultDynamicActionLanguage.Items.AddRange(new object[] {
            resources.GetString("cboDefaultDynamicActionLanguage.Items"),
            resources.GetString("cboDefaultDynamicActionLanguage.Items1")});
			resources.ApplyResources(this.cboDefaultDynamicActionLanguage, "cboDefaultDynamicActionLanguage");
			this.cboDefaultDynamicActionLanguage.Name = "cboDefaultDynamicActionLanguage";
			this.cboDefaultDynamicActionLanguage.SelectedIndexChanged += new System.EventHandler(this.cboDefaultDynamicActionLanguage_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// chkCheckForUpdates
			// 
			resources.ApplyResources(this.chkCheckForUpdates, "chkCheckForUpdates");
			this.chkCheckForUpdates.Name = "chkCheckForUpdates";
			this.chkCheckForUpdates.UseVisualStyleBackColor = true;
			this.chkCheckForUpdates.CheckedChanged += new System.EventHandler(this.chkCheckForUpdates_CheckedChanged);
			// 
			// chkAlwaysWarnBeforeRebuilding
			// 
			resources.ApplyResources(this.chkAlwaysWarnBeforeRebuilding, "chkAlwaysWarnBeforeRebuilding");
			this.chkAlwaysWarnBeforeRebuilding.Name = "chkAlwaysWarnBeforeRebuilding";
			this.chkAlwaysWarnBeforeRebuilding.UseVisualStyleBackColor = true;
			this.chkAlwaysWarnBeforeRebuilding.CheckedChanged += new System.EventHandler(this.chkAlwaysWarnBeforeRebuilding_CheckedChanged);
			// 
			// lnkResetHelpDialog
			// 
			resources.ApplyResources(this.lnkResetHelpDialog, "lnkResetHelpDialog");
			this.lnkResetHelpDialog.Name = "lnkResetHelpDialog";
			this.lnkResetHelpDialog.TabStop = true;
			this.lnkResetHelpDialog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkResetHelpDialog_LinkClicked);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// lblCustomDictionaryFull
			// 
			resources.ApplyResources(this.lblCustomDictionaryFull, "lblCustomDictionaryFull");
			this.lblCustomDictionaryFull.Name = "lblCustomDictionaryFull";
			// 
			// btnDeleteAllCustomDictionaryWords
			// 
			resources.ApplyResources(this.btnDeleteAllCustomDictionaryWords, "btnDeleteAllCustomDictionaryWords");
			this.btnDeleteAllCustomDictionaryWords.Name = "btnDeleteAllCustomDictionaryWords";
			this.btnDeleteAllCustomDictionaryWords.UseVisualStyleBackColor = true;
			this.btnDeleteAllCustomDictionaryWords.Click += new System.EventHandler(this.btnDeleteAllCustomDictionaryWords_Click);
			// 
			// btnDeleteCustomDictionaryWord
			// 
			resources.ApplyResources(this.btnDeleteCustomDictionaryWord, "btnDeleteCustomDictionaryWord");
			this.btnDeleteCustomDictionaryWord.Name = "btnDeleteCustomDictionaryWord";
			this.btnDeleteCustomDictionaryWord.UseVisualStyleBackColor = true;
			this.btnDeleteCustomDictionaryWord.Click += new System.EventHandler(this.btnDeleteCustomDictionaryWord_Click);
			// 
			// btnAddCustomDictionaryWord
			// 
			resources.ApplyResources(this.btnAddCustomDictionaryWord, "btnAddCustomDictionaryWord");
			this.btnAddCustomDictionaryWord.Name = "btnAddCustomDictionaryWord";
			this.btnAddCustomDictionaryWord.UseVisualStyleBackColor = true;
			this.btnAddCustomDictionaryWord.Click += new System.EventHandler(this.btnAddCustomDictionaryWord_Click);
			// 
			// txtCustomDictionaryWord
			// 
			resources.ApplyResources(this.txtCustomDictionaryWord, "txtCustomDictionaryWord");
			this.txtCustomDictionaryWord.Name = "txtCustomDictionaryWord";
			this.txtCustomDictionaryWord.TextChanged += new System.EventHandler(this.txtCustomDictionaryWord_TextChanged);
			this.txtCustomDictionaryWord.Enter += new System.EventHandler(this.txtCustomDictionaryWord_Enter);
			this.txtCustomDictionaryWord.Leave += new System.EventHandler(this.txtCustomDictionaryWord_Leave);
			// 
			// chkEnableSpellCheck
			// 
			resources.ApplyResources(this.chkEnableSpellCheck, "chkEnableSpellCheck");
			this.chkEnableSpellCheck.Name = "chkEnableSpellCheck";
			this.chkEnableSpellCheck.UseVisualStyleBackColor = true;
			this.chkEnableSpellCheck.CheckedChanged += new System.EventHandler(this.chkEnableSpellCheck_CheckedChanged);
			// 
			// lstCustomDictionary
			// 
			this.lstCustomDictionary.FormattingEnabled = true;
			resources.ApplyResources(this.lstCustomDictionary, "lstCustomDictionary");
			this.lstCustomDictionary.Name = "lstCustomDictionary";
			this.lstCustomDictionary.SelectedIndexChanged += new System.EventHandler(this.lstCustomDictionary_SelectedIndexChanged);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Controls.Add(this.tabPage2);
			this.tabControl.Controls.Add(this.tabPage3);
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.txtClientAccessKey);
			this.tabPage1.Controls.Add(this.cboDefaultDynamicActionLanguage);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.lnkResetHelpDialog);
			this.tabPage1.Controls.Add(this.chkCheckForUpdates);
			this.tabPage1.Controls.Add(this.chkAlwaysWarnBeforeRebuilding);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// txtClientAccessKey
			// 
			resources.ApplyResources(this.txtClientAccessKey, "txtClientAccessKey");
			this.txtClientAccessKey.Name = "txtClientAccessKey";
			this.txtClientAccessKey.TextChanged += new System.EventHandler(this.txtClientAccessKey_TextChanged);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.chkAutoDetectProxy);
			this.tabPage2.Controls.Add(this.grpProxySettings);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label6);
			this.tabPage3.Controls.Add(this.chkEnableSpellCheck);
			this.tabPage3.Controls.Add(this.lblCustomDictionaryFull);
			this.tabPage3.Controls.Add(this.lstCustomDictionary);
			this.tabPage3.Controls.Add(this.btnDeleteAllCustomDictionaryWords);
			this.tabPage3.Controls.Add(this.txtCustomDictionaryWord);
			this.tabPage3.Controls.Add(this.btnDeleteCustomDictionaryWord);
			this.tabPage3.Controls.Add(this.btnAddCustomDictionaryWord);
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// OptionsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.grpProxySettings.ResumeLayout(false);
			this.grpProxySettings.PerformLayout();
			this.pnlProxyCredentials.ResumeLayout(false);
			this.pnlProxyCredentials.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

    }
}
