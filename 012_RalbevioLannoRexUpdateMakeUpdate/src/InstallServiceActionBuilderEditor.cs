/*
 * Edits one install-service action in a Windows Forms panel and writes each change straight back
 * into the builder's action as the user types or picks. The constructor builds the controls and
 * fills the drop-down lists with fixed value and label pairs, then stores the builder. BindAction
 * copies the action's current values into the controls and only then attaches the change handlers.
 * Each handler copies one control's value into Builder.Action (or into Builder itself, for the top
 * description) and calls Builder.Invalidate. UnbindAction detaches those handlers and releases the
 * folder editor and dependency grid, so edits stop reaching the action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Editor panel for an InstallServiceActionBuilder. Every field maps to one property of the
    /// builder's Action, except the top description, which belongs to the builder.
    /// </summary>
    [PreserveVisibleNames()]
    internal class InstallServiceActionBuilderEditor : Ralbevio.LannoRex.Update.MakeUpdate.ActionBuilderEditor
    {
        /// <summary>
        /// Passes a null builder. BindAction and every handler read this.Builder.Action, so they
        /// need a real builder before they run.
        /// </summary>
        public InstallServiceActionBuilderEditor() : this(((InstallServiceActionBuilder)(null)))
        {
        }
        /// <summary>
        /// Lists are filled after InitializeComponent has created the combo boxes and before the
        /// builder is stored.
        /// </summary>
        public InstallServiceActionBuilderEditor(InstallServiceActionBuilder builder)
        {
            this.InitializeComponent();
            // Each value is wrapped with its label. The matching handler casts SelectedItem back
            // to SimpleValueTypeListItem of this same enum type, so any new entry must use that
            // wrapper and type or the cast will throw.
            cboTypeOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions>(Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions.own, "own"));
            cboTypeOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions>(Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions.share, "share"));
            // Six start options in display order; choosing the "delayed Auto" entry stores
            // ServiceStartOptions.delayedAuto through cboStartOptions_SelectedIndexChanged.
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.auto, "auto"));
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.boot, "boot"));
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.delayedAuto, "delayed Auto"));
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.demand, "demand"));
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.disabled, "disabled"));
            cboStartOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>(Ralbevio.LannoRex.Update.Engine.ServiceStartOptions.system, "system"));
            cboErrorOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions>(Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions.critical, "critical"));
            cboErrorOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions>(Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions.ignore, "ignore"));
            cboErrorOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions>(Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions.normal, "normal"));
            cboErrorOptions.Items.Add(new SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions>(Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions.severe, "severe"));
            // Boolean choices for RollbackOnFail. Picking "Abort the update" stores true, and
            // "Ignore and continue" stores false.
            cboOnInstallFailure.Items.Add(new SimpleValueTypeListItem<bool>(true, "Abort the update"));
            cboOnInstallFailure.Items.Add(new SimpleValueTypeListItem<bool>(false, "Ignore and continue"));
            // Same true and false pair for RollbackOnExists.
            cboOnAlreadyExists.Items.Add(new SimpleValueTypeListItem<bool>(true, "Abort the update"));
            cboOnAlreadyExists.Items.Add(new SimpleValueTypeListItem<bool>(false, "Ignore and continue"));
            // Called after InitializeComponent has added the twenty designer columns to the grid.
            this.gridDepends.ResetColumns(true);
            // Stored last, once every drop-down list holds its items, because binding selects
            // entries from those lists.
            base.Builder = builder;
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose (disposing is true) and only
        /// when it exists, then lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != this.components))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Help topic this editor reports for the install-service action.
        /// </summary>
        protected override EditorHelpTopic HelpTopic
        {
            get
            {
                return EditorHelpTopic.InstallServiceActionEditor;
            }
        }

        /// <summary>
        /// Typed view of base.Builder. The cast returns null for a null builder and throws if the
        /// base holds a builder of another type.
        /// </summary>
        private InstallServiceActionBuilder Builder
        {
            get
            {
                return ((InstallServiceActionBuilder)(base.Builder));
            }
        }
        /// <summary>
        /// Runs after the base class's own binding. It fills every control first and attaches
        /// handlers afterwards.
        /// </summary>
        protected override void BindAction()
        {
            base.BindAction();
            // Holds the action once for the reads below, and all of them come from this same
            // object.
            Ralbevio.LannoRex.Update.Engine.InstallServiceAction a = this.Builder.Action;
            // This box shows the builder's Description, while txtServiceDescription below shows
            // the action's own Description. They are two separate strings.
            this.txtDescription.Text = this.Builder.Description;
            this.cboTypeOptions.SelectedItem = a.ServiceType;
            this.txtExeName.Text = a.ExeName;
            this.txtServiceName.Text = a.ServiceName;
            this.txtDisplayName.Text = a.DisplayName;
            this.txtServiceDescription.Text = a.Description;
            this.cboStartOptions.SelectedItem = a.StartOptions;
            this.cboErrorOptions.SelectedItem = a.ErrorOptions;
            this.txtGroup.Text = a.Group;
            this.cboOnInstallFailure.SelectedItem = a.RollbackOnFail;
            this.cboOnAlreadyExists.SelectedItem = a.RollbackOnExists;
            this.txtAccount.Text = a.Account;
            this.txtPassword.Text = a.Password;
            // Handlers are attached only now, so filling the controls above neither writes values
            // back into the action nor calls Invalidate.
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            this.cboTypeOptions.SelectedIndexChanged += new System.EventHandler(this.cboTypeOptions_SelectedIndexChanged);
            this.txtExeName.TextChanged += new System.EventHandler(this.txtExeName_TextChanged);
            this.txtDisplayName.TextChanged += new System.EventHandler(this.txtDisplayName_TextChanged);
            this.txtServiceName.TextChanged += new System.EventHandler(this.txtServiceName_TextChanged);
            this.txtServiceDescription.TextChanged += new System.EventHandler(this.txtServiceDescription_TextChanged);
            this.cboStartOptions.SelectedIndexChanged += new System.EventHandler(this.cboStartOptions_SelectedIndexChanged);
            this.cboErrorOptions.SelectedIndexChanged += new System.EventHandler(this.cboErrorOptions_SelectedIndexChanged);
            this.cboOnInstallFailure.SelectedIndexChanged += new System.EventHandler(this.cboOnInstallFailure_SelectedIndexChanged);
            this.cboOnAlreadyExists.SelectedIndexChanged += new System.EventHandler(this.cboOnAlreadyExists_SelectedIndexChanged);
            this.txtGroup.TextChanged += new System.EventHandler(this.txtGroup_TextChanged);
            // The folder editor receives the action's TargetFolderInfo object itself. Changes made
            // there reach this panel only as TargetFolderUpdated.
            this.ctTargetFolder.TargetFolder = this.Builder.Action.TargetFolderInfo;
            this.ctTargetFolder.TargetFolderUpdated += new System.EventHandler(this.ctTargetFolder_TargetFolderUpdated);
            // The grid edits the action's Depend collection directly, so no handler copies
            // dependency names.
            this.gridDepends.Collection = this.Builder.Action.Depend;
            this.txtAccount.TextChanged += new System.EventHandler(this.txtAccount_TextChanged);
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
        }

        /// <summary>
        /// Every handler below follows one pattern: copy a single control value into the action,
        /// then call Builder.Invalidate.
        /// </summary>
        private void txtServiceName_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.ServiceName = this.txtServiceName.Text;
            this.Builder.Invalidate();
        }

        private void txtPassword_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.Password = this.txtPassword.Text;
            this.Builder.Invalidate();
        }

        /// <summary>
        /// Keeps the password tied to the account. With an empty account the password box is
        /// cleared and locked, and with any text it is editable again.
        /// </summary>
        private void txtAccount_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.Account = this.txtAccount.Text;
            // Example: erasing the last character of "svcUser" gives length 0, which takes this
            // branch.
            if ((0 == this.txtAccount.Text.Length))
            {
                // Setting the text raises txtPassword's TextChanged. While bound, its handler
                // writes the empty string to Action.Password, so clearing the account also clears
                // the stored password.
                this.txtPassword.Text = string.Empty;
                this.txtPassword.Enabled = false;
            }
            else
            {
                // Re-enabling keeps whatever text the box already has. A password cleared earlier
                // stays empty.
                this.txtPassword.Enabled = true;
            }
            // Called once, after both the account and any password change.
            this.Builder.Invalidate();
        }

        private void cboOnAlreadyExists_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The cast assumes the selection is one of the wrappers added in the constructor. The
            // DropDownList style restricts the user to those items.
            this.Builder.Action.RollbackOnExists = ((bool)(((SimpleValueTypeListItem<bool>)(this.cboOnAlreadyExists.SelectedItem)).Value));
            this.Builder.Invalidate();
        }

        private void cboOnInstallFailure_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // true here means "Abort the update" was chosen in cboOnInstallFailure.
            this.Builder.Action.RollbackOnFail = ((bool)(((SimpleValueTypeListItem<bool>)(this.cboOnInstallFailure.SelectedItem)).Value));
            this.Builder.Invalidate();
        }

        private void txtGroup_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.Group = this.txtGroup.Text;
            this.Builder.Invalidate();
        }

        private void cboErrorOptions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Unwraps the ServiceErrorOptions value from the selected list item.
            this.Builder.Action.ErrorOptions = ((Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions)(((SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceErrorOptions>)(this.cboErrorOptions.SelectedItem)).Value));
            this.Builder.Invalidate();
        }

        private void cboStartOptions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Unwraps the ServiceStartOptions value from the selected list item.
            this.Builder.Action.StartOptions = ((Ralbevio.LannoRex.Update.Engine.ServiceStartOptions)(((SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceStartOptions>)(this.cboStartOptions.SelectedItem)).Value));
            this.Builder.Invalidate();
        }

        private void txtServiceDescription_TextChanged(object sender, System.EventArgs e)
        {
            // Writes the action's Description, not the builder's; txtDescription_TextChanged
            // handles that one.
            this.Builder.Action.Description = this.txtServiceDescription.Text;
            this.Builder.Invalidate();
        }

        private void txtDisplayName_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.DisplayName = this.txtDisplayName.Text;
            this.Builder.Invalidate();
        }

        private void txtExeName_TextChanged(object sender, System.EventArgs e)
        {
            this.Builder.Action.ExeName = this.txtExeName.Text;
            this.Builder.Invalidate();
        }

        /// <summary>
        /// Copies nothing, since the folder editor works on the action's TargetFolderInfo. It only
        /// calls Invalidate.
        /// </summary>
        private void ctTargetFolder_TargetFolderUpdated(object sender, System.EventArgs e)
        {
            this.Builder.Invalidate();
        }

        private void txtDescription_TextChanged(object sender, System.EventArgs e)
        {
            // Writes the builder-level description, kept apart from the service description stored
            // on the action.
            this.Builder.Description = this.txtDescription.Text;
            this.Builder.Invalidate();
        }
        /// <summary>
        /// Reverses BindAction. After this, no control writes into the previous action, and the
        /// grid and folder editor drop their references to its objects.
        /// </summary>
        protected override void UnbindAction()
        {
            base.UnbindAction();
            this.txtDescription.TextChanged -= new System.EventHandler(this.txtDescription_TextChanged);
            this.cboTypeOptions.SelectedIndexChanged -= new System.EventHandler(this.cboTypeOptions_SelectedIndexChanged);
            // Detached before the folder is cleared, so clearing it cannot reach Invalidate
            // through this handler.
            this.ctTargetFolder.TargetFolderUpdated -= new System.EventHandler(this.ctTargetFolder_TargetFolderUpdated);
            this.ctTargetFolder.TargetFolder = null;
            this.txtExeName.TextChanged -= new System.EventHandler(this.txtExeName_TextChanged);
            this.txtDisplayName.TextChanged -= new System.EventHandler(this.txtDisplayName_TextChanged);
            this.txtServiceName.TextChanged -= new System.EventHandler(this.txtServiceName_TextChanged);
            this.txtServiceDescription.TextChanged -= new System.EventHandler(this.txtServiceDescription_TextChanged);
            this.cboStartOptions.SelectedIndexChanged -= new System.EventHandler(this.cboStartOptions_SelectedIndexChanged);
            this.cboErrorOptions.SelectedIndexChanged -= new System.EventHandler(this.cboErrorOptions_SelectedIndexChanged);
            this.txtGroup.TextChanged -= new System.EventHandler(this.txtGroup_TextChanged);
            this.cboOnInstallFailure.SelectedIndexChanged -= new System.EventHandler(this.cboOnInstallFailure_SelectedIndexChanged);
            this.cboOnAlreadyExists.SelectedIndexChanged -= new System.EventHandler(this.cboOnAlreadyExists_SelectedIndexChanged);
            // Releases the action's Depend collection from the grid.
            this.gridDepends.Collection = null;
            this.txtAccount.TextChanged -= new System.EventHandler(this.txtAccount_TextChanged);
            this.txtPassword.TextChanged -= new System.EventHandler(this.txtPassword_TextChanged);
        }

        /// <summary>
        /// Wired in InitializeComponent rather than BindAction, so help works whether or not an
        /// action is bound.
        /// </summary>
        private void picHelp_Click(object sender, System.EventArgs e)
        {
            this.ShowHelp();
        }

        private void cboTypeOptions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Unwraps the ServiceTypeOptions value ("own" or "share") from the selected list item.
            this.Builder.Action.ServiceType = ((Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions)(((SimpleValueTypeListItem<Ralbevio.LannoRex.Update.Engine.ServiceTypeOptions>)(this.cboTypeOptions.SelectedItem)).Value));
            this.Builder.Invalidate();
        }
        /// <summary>
        /// Container disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Edits the action's TargetFolderInfo between BindAction and UnbindAction.
        /// </summary>
        private Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor ctTargetFolder;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtExeName;
        private System.Windows.Forms.Label label2;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtDisplayName;
        private System.Windows.Forms.Label label3;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtServiceDescription;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboTypeOptions;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cboStartOptions;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cboErrorOptions;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// Edits the action's Depend strings between BindAction and UnbindAction.
        /// </summary>
        private Ralbevio.LannoRex.Update.MakeUpdate.StringCollectionGrid gridDepends;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn9;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn10;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn11;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn12;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn13;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn14;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn15;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn16;
        private Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn paintableTextBoxColumn6;
        private Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn paintableTextBoxColumn7;
        private Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn paintableTextBoxColumn8;
        private Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn paintableTextBoxColumn9;
        private Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn paintableTextBoxColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.Label label9;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtAccount;
        private System.Windows.Forms.Label label10;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtPassword;
        private System.Windows.Forms.Label label11;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn18;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn expansionTextBoxColumn20;
        private Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox txtGroup;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox cboOnInstallFailure;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox cboOnAlreadyExists;
        private ExpansionTextBoxColumn expansionTextBoxColumn1;
        private ExpansionTextBoxColumn expansionTextBoxColumn2;
        private ExpansionTextBox txtServiceName;
        private System.Windows.Forms.Label label14;
        private ExpansionTextBoxColumn expansionTextBoxColumn3;

        /// <summary>
        /// Creates and lays out the controls, taking positions and texts from the resource file
        /// keyed by each control's name. The grid runs in virtual mode with hidden headers and no
        /// user-added row. Every combo box uses DropDownList, so only the listed items can be
        /// chosen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ralbevio.LannoRex.Update.MakeUpdate.InstallServiceActionBuilderEditor));
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ctTargetFolder = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
            this.txtExeName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDisplayName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtServiceDescription = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cboTypeOptions = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cboStartOptions = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cboErrorOptions = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.gridDepends = new Ralbevio.LannoRex.Update.MakeUpdate.StringCollectionGrid();
            this.expansionTextBoxColumn3 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn2 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn1 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn20 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn18 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn9 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn10 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn11 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn12 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn13 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn14 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn15 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.expansionTextBoxColumn16 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
            this.paintableTextBoxColumn6 = new Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn();
            this.paintableTextBoxColumn7 = new Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn();
            this.paintableTextBoxColumn8 = new Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn();
            this.paintableTextBoxColumn9 = new Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn();
            this.paintableTextBoxColumn10 = new Ralbevio.LannoRex.Update.MakeUpdate.PaintableTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label9 = new System.Windows.Forms.Label();
            this.txtAccount = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtPassword = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtGroup = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cboOnInstallFailure = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cboOnAlreadyExists = new System.Windows.Forms.ComboBox();
            this.txtServiceName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
            this.label14 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDepends)).BeginInit();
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
            // ctTargetFolder
            // 
            resources.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
            this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
            this.ctTargetFolder.Name = "ctTargetFolder";
            // 
            // txtExeName
            // 
            resources.ApplyResources(this.txtExeName, "txtExeName");
            this.txtExeName.Name = "txtExeName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtDisplayName
            // 
            resources.ApplyResources(this.txtDisplayName, "txtDisplayName");
            this.txtDisplayName.Name = "txtDisplayName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txtServiceDescription
            // 
            resources.ApplyResources(this.txtServiceDescription, "txtServiceDescription");
            this.txtServiceDescription.Name = "txtServiceDescription";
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
            // cboTypeOptions
            // 
            this.cboTypeOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTypeOptions.FormattingEnabled = true;
            resources.ApplyResources(this.cboTypeOptions, "cboTypeOptions");
            this.cboTypeOptions.Name = "cboTypeOptions";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cboStartOptions
            // 
            this.cboStartOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStartOptions.FormattingEnabled = true;
            resources.ApplyResources(this.cboStartOptions, "cboStartOptions");
            this.cboStartOptions.Name = "cboStartOptions";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cboErrorOptions
            // 
            this.cboErrorOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboErrorOptions.FormattingEnabled = true;
            resources.ApplyResources(this.cboErrorOptions, "cboErrorOptions");
            this.cboErrorOptions.Name = "cboErrorOptions";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // gridDepends
            // 
            this.gridDepends.AllowUserToAddRows = false;
            this.gridDepends.AllowUserToResizeRows = false;
            resources.ApplyResources(this.gridDepends, "gridDepends");
            this.gridDepends.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridDepends.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.gridDepends.Collection = null;
            this.gridDepends.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gridDepends.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridDepends.ColumnHeadersVisible = false;
            this.gridDepends.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.expansionTextBoxColumn3,
            this.expansionTextBoxColumn2,
            this.expansionTextBoxColumn1,
            this.expansionTextBoxColumn20,
            this.expansionTextBoxColumn18,
            this.expansionTextBoxColumn9,
            this.expansionTextBoxColumn10,
            this.expansionTextBoxColumn11,
            this.expansionTextBoxColumn12,
            this.expansionTextBoxColumn13,
            this.expansionTextBoxColumn14,
            this.expansionTextBoxColumn15,
            this.expansionTextBoxColumn16,
            this.paintableTextBoxColumn6,
            this.paintableTextBoxColumn7,
            this.paintableTextBoxColumn8,
            this.paintableTextBoxColumn9,
            this.paintableTextBoxColumn10,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4});
            this.gridDepends.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridDepends.GridColor = System.Drawing.SystemColors.InactiveBorder;
            this.gridDepends.Name = "gridDepends";
            this.gridDepends.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridDepends.RowHeadersVisible = false;
            this.gridDepends.RowTemplate.Height = 18;
            this.gridDepends.VirtualMode = true;
            // 
            // expansionTextBoxColumn3
            // 
            this.expansionTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn3.Name = "expansionTextBoxColumn3";
            // 
            // expansionTextBoxColumn2
            // 
            this.expansionTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn2.Name = "expansionTextBoxColumn2";
            // 
            // expansionTextBoxColumn1
            // 
            this.expansionTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn1.Name = "expansionTextBoxColumn1";
            // 
            // expansionTextBoxColumn20
            // 
            this.expansionTextBoxColumn20.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn20.Name = "expansionTextBoxColumn20";
            // 
            // expansionTextBoxColumn18
            // 
            this.expansionTextBoxColumn18.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn18.Name = "expansionTextBoxColumn18";
            // 
            // expansionTextBoxColumn9
            // 
            this.expansionTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn9.Name = "expansionTextBoxColumn9";
            // 
            // expansionTextBoxColumn10
            // 
            this.expansionTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn10.Name = "expansionTextBoxColumn10";
            // 
            // expansionTextBoxColumn11
            // 
            this.expansionTextBoxColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn11.Name = "expansionTextBoxColumn11";
            // 
            // expansionTextBoxColumn12
            // 
            this.expansionTextBoxColumn12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn12.Name = "expansionTextBoxColumn12";
            // 
            // expansionTextBoxColumn13
            // 
            this.expansionTextBoxColumn13.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn13.Name = "expansionTextBoxColumn13";
            // 
            // expansionTextBoxColumn14
            // 
            this.expansionTextBoxColumn14.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn14.Name = "expansionTextBoxColumn14";
            // 
            // expansionTextBoxColumn15
            // 
            this.expansionTextBoxColumn15.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn15.Name = "expansionTextBoxColumn15";
            // 
            // expansionTextBoxColumn16
            // 
            this.expansionTextBoxColumn16.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.expansionTextBoxColumn16.Name = "expansionTextBoxColumn16";
            // 
            // paintableTextBoxColumn6
            // 
            this.paintableTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.paintableTextBoxColumn6.Name = "paintableTextBoxColumn6";
            // 
            // paintableTextBoxColumn7
            // 
            this.paintableTextBoxColumn7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.paintableTextBoxColumn7.Name = "paintableTextBoxColumn7";
            // 
            // paintableTextBoxColumn8
            // 
            this.paintableTextBoxColumn8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.paintableTextBoxColumn8.Name = "paintableTextBoxColumn8";
            // 
            // paintableTextBoxColumn9
            // 
            this.paintableTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.paintableTextBoxColumn9.Name = "paintableTextBoxColumn9";
            // 
            // paintableTextBoxColumn10
            // 
            this.paintableTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.paintableTextBoxColumn10.Name = "paintableTextBoxColumn10";
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // txtAccount
            // 
            resources.ApplyResources(this.txtAccount, "txtAccount");
            this.txtAccount.Name = "txtAccount";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // txtGroup
            // 
            resources.ApplyResources(this.txtGroup, "txtGroup");
            this.txtGroup.Name = "txtGroup";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cboOnInstallFailure
            // 
            this.cboOnInstallFailure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOnInstallFailure.FormattingEnabled = true;
            resources.ApplyResources(this.cboOnInstallFailure, "cboOnInstallFailure");
            this.cboOnInstallFailure.Name = "cboOnInstallFailure";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // cboOnAlreadyExists
            // 
            this.cboOnAlreadyExists.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOnAlreadyExists.FormattingEnabled = true;
            resources.ApplyResources(this.cboOnAlreadyExists, "cboOnAlreadyExists");
            this.cboOnAlreadyExists.Name = "cboOnAlreadyExists";
            // 
            // txtServiceName
            // 
            resources.ApplyResources(this.txtServiceName, "txtServiceName");
            this.txtServiceName.Name = "txtServiceName";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // InstallServiceActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtServiceName);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cboOnAlreadyExists);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cboOnInstallFailure);
            this.Controls.Add(this.txtGroup);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.txtAccount);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.gridDepends);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cboErrorOptions);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cboStartOptions);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cboTypeOptions);
            this.Controls.Add(this.txtServiceDescription);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtDisplayName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtExeName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ctTargetFolder);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Name = "InstallServiceActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDepends)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
