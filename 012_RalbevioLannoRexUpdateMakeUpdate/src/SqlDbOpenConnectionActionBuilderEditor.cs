/*
 * A Windows Forms editor for a SQL "open connection" action that copies the action's settings into
 * its controls and writes user edits back. BindAction loads every control first and only then
 * subscribes the change handlers. Each handler updates Builder.Action and usually calls
 * Builder.Invalidate. UnbindAction removes the bindings and handlers again. The connection-string
 * source chooses the value label and whether the config-file panel is shown. A single-user timeout
 * of Timeout.Infinite stands for the "immediate" choice, and the last wait value is kept in a
 * field so it can be restored.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames()]
	internal class SqlDbOpenConnectionActionBuilderEditor : ActionBuilderEditor
	{
		/// <summary>
		/// Last wait timeout the user chose. It is restored to the action when "wait" is picked
		/// again after "immediate". It is 0 when the action was loaded with Timeout.Infinite.
		/// </summary>
		private int mSavedSingleUserTimeout;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox picHelp;
		private TargetFolderEditor ctConfigFileLocation;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ExpansionTextBox txtConfigFileName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cboConnectionStringSource;
		private ExpansionTextBox txtConnectionStringValue;
		private System.Windows.Forms.Label lblConnectionStringValue;
		private System.Windows.Forms.Panel pnlConfigFile;
		private ExpansionTextBox txtSharedPropertyName;
		private System.Windows.Forms.CheckBox chkEnsureSingleUser;
		private System.Windows.Forms.Panel pnlSingleUser;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown udSingleUserWaitSeconds;
		private System.Windows.Forms.RadioButton rdoSingleUserWait;
		private System.Windows.Forms.RadioButton rdoSingleUserImmediate;
		private System.Windows.Forms.ToolTip toolTip;

		public SqlDbOpenConnectionActionBuilderEditor()
		{
			InitializeComponent();

			cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
				DataConnectionSource.ConnectionStringConfigSection,
				Resources.DataConnectionSource_ConnectionStringConfigSection_CS));

			cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
				DataConnectionSource.AppSettingsConfigSection,
				Resources.DataConnectionSource_AppSettingsConfigSection_CS));

			cboConnectionStringSource.Items.Add(new SimpleValueTypeListItem<DataConnectionSource>(
				DataConnectionSource.Direct,
				Resources.DataConnectionSource_Direct_CS));
		}

		/// <summary>
		/// Hides the base Builder with a typed cast, which yields null when the base builder is
		/// absent or of another type. That is why every handler below checks for null first.
		/// </summary>
		private new SqlDbOpenConnectionActionBuilder Builder
		{
			get
			{
				return (base.Builder as SqlDbOpenConnectionActionBuilder);
			}
		}

		protected override EditorHelpTopic HelpTopic
		{
			get
			{
				return EditorHelpTopic.SqlDbOpenConnectionActionEditor;
			}
		}

		/// <summary>
		/// Controls are filled before any change handler is attached, so loading values here writes
		/// nothing back into the action and triggers no Invalidate.
		/// </summary>
		protected override void BindAction()
		{
			SqlDbOpenConnectionAction action = Builder.Action;

			AddDescriptionBinding(txtDescription);

			AddActionBinding(
				txtSharedPropertyName,
				"Text",
				"SharedPropertyName");

			AddActionBinding(
				txtConfigFileName,
				"Text",
				"ConfigFileName");

			ctConfigFileLocation.TargetFolder = action.ConfigFileFolder;

			cboConnectionStringSource.SelectedItem = action.ConnectionStringSource;
			updateConnectionStringLabel();

			txtConnectionStringValue.Text = action.ConnectionStringValue;

			setConfigVisibility();

			chkEnsureSingleUser.Checked = action.EnsureSingleUser;

			pnlSingleUser.Enabled = action.EnsureSingleUser;

			// Timeout.Infinite maps to the "immediate" radio button and a disabled spinner showing
			// 0. Any other value selects "wait" and is shown as-is.
			if (action.SingleUserTimeout == Timeout.Infinite)
			{
				mSavedSingleUserTimeout = 0;
				rdoSingleUserImmediate.Checked = true;
				udSingleUserWaitSeconds.Enabled = false;
			}
			else
			{
				mSavedSingleUserTimeout = action.SingleUserTimeout;
				rdoSingleUserWait.Checked = true;
				udSingleUserWaitSeconds.Enabled = true;
			}

			udSingleUserWaitSeconds.Value = mSavedSingleUserTimeout;

			ctConfigFileLocation.TargetFolderUpdated
				+= new EventHandler(ctConfigFileLocation_TargetFolderUpdated);

			cboConnectionStringSource.SelectedIndexChanged
				+= new EventHandler(cboConnectionStringSource_SelectedIndexChanged);

			txtConnectionStringValue.TextChanged
				+= new EventHandler(txtConnectionStringValue_TextChanged);

			chkEnsureSingleUser.CheckedChanged
				+= new EventHandler(chkEnsureSingleUser_CheckedChanged);

			rdoSingleUserImmediate.CheckedChanged
				+= new EventHandler(rdoSingleUserImmediate_CheckedChanged);

			rdoSingleUserWait.CheckedChanged
				+= new EventHandler(rdoSingleUserWait_CheckedChanged);

			udSingleUserWaitSeconds.ValueChanged
				+= new EventHandler(udSingleUserWaitSeconds_ValueChanged);
		}

		/// <summary>
		/// Marks the typed builder invalid after an action update, and does nothing when no builder
		/// is attached.
		/// </summary>
		protected override void OnActionUpdated()
		{
			if (Builder == null)
				return;

			Builder.Invalidate();
		}

		private void cboConnectionStringSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			// The direct cast assumes every combo item is a SimpleValueTypeListItem, which the
			// constructor's three Add calls provide.
			DataConnectionSource selected = ((SimpleValueTypeListItem<DataConnectionSource>)cboConnectionStringSource.SelectedItem).Value;

			if (selected != Builder.Action.ConnectionStringSource)
			{
				DataConnectionSource previousSelected = Builder.Action.ConnectionStringSource;

				Builder.Action.ConnectionStringSource = selected;

				// The stored value is cleared only when switching into or out of Direct, because
				// Direct expects a full connection string while both config sources expect a key.
				// For example, AppSettings to ConnectionStringConfigSection keeps the text, but
				// AppSettings to Direct clears it. Setting Text also fires TextChanged, which
				// writes the same empty string again.
				if ((previousSelected == DataConnectionSource.Direct)
					!= (selected == DataConnectionSource.Direct))
				{
					Builder.Action.ConnectionStringValue = String.Empty;
					txtConnectionStringValue.Text = String.Empty;
				}

				setConfigVisibility();
				updateConnectionStringLabel();

				Builder.Invalidate();
			}
		}

		/// <summary>
		/// Writes the text back to the action on every edit.
		/// </summary>
		private void txtConnectionStringValue_TextChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			Builder.Action.ConnectionStringValue = txtConnectionStringValue.Text;

			Builder.Invalidate();
		}

		private void setConfigVisibility()
		{
			if (Builder == null)
				return;

			// The config-file location and name only matter when the string comes from a config
			// section.
			pnlConfigFile.Visible = (Builder.Action.ConnectionStringSource
				!= DataConnectionSource.Direct);
		}

		private void updateConnectionStringLabel()
		{
			if (Builder == null)
				return;

			// The label tells the user whether the box holds a connection-string setting key, an
			// appSettings key, or the connection string itself.
			if (Builder.Action.ConnectionStringSource == DataConnectionSource.ConnectionStringConfigSection)
			{
				lblConnectionStringValue.Text
					= Resources.BeginTransactionActionEditor_ConnectionString_SettingKey;
			}
			else if (Builder.Action.ConnectionStringSource == DataConnectionSource.AppSettingsConfigSection)
			{
				lblConnectionStringValue.Text
					= Resources.BeginTransactionActionEditor_ConnectionString_AppSettingKey;
			}
			else
			{
				lblConnectionStringValue.Text
					= Resources.BeginTransactionActionEditor_ConnectionString_Direct;
			}
		}

		private void ctConfigFileLocation_TargetFolderUpdated(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			Builder.Invalidate();
		}

		/// <summary>
		/// Mirrors BindAction. A fresh delegate for the same instance method compares equal, so
		/// each -= removes the handler that BindAction attached.
		/// </summary>
		protected override void UnbindAction()
		{
			RemoveDescriptionBinding(txtDescription);
			RemoveBinding(txtSharedPropertyName, "Text");
			RemoveBinding(txtConfigFileName, "Text");

			cboConnectionStringSource.SelectedIndexChanged
				-= new System.EventHandler(cboConnectionStringSource_SelectedIndexChanged);

			txtConnectionStringValue.TextChanged
				-= new EventHandler(txtConnectionStringValue_TextChanged);

			ctConfigFileLocation.TargetFolderUpdated
				-= new EventHandler(ctConfigFileLocation_TargetFolderUpdated);

			chkEnsureSingleUser.CheckedChanged
				-= new EventHandler(chkEnsureSingleUser_CheckedChanged);

			rdoSingleUserImmediate.CheckedChanged
				-= new EventHandler(rdoSingleUserImmediate_CheckedChanged);

			rdoSingleUserWait.CheckedChanged
				-= new EventHandler(rdoSingleUserWait_CheckedChanged);

			udSingleUserWaitSeconds.ValueChanged
				-= new EventHandler(udSingleUserWaitSeconds_ValueChanged);
		}

		private void picHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}

		/// <summary>
		/// The single-user options panel is enabled only while the check box is ticked.
		/// </summary>
		private void chkEnsureSingleUser_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			Builder.Action.EnsureSingleUser = chkEnsureSingleUser.Checked;
			pnlSingleUser.Enabled = Builder.Action.EnsureSingleUser;

			Builder.Invalidate();
		}

		private void rdoSingleUserImmediate_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			// Switching radio buttons raises CheckedChanged on both of them, so each handler acts
			// only for the button that became checked. This one stores Timeout.Infinite and
			// disables the spinner.
			if (rdoSingleUserImmediate.Checked)
			{
				Builder.Action.SingleUserTimeout = Timeout.Infinite;
				udSingleUserWaitSeconds.Enabled = false;
			}
		}

		private void rdoSingleUserWait_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			if (rdoSingleUserWait.Checked)
			{
				// Restores the remembered wait value. For example, set 30, pick "immediate" (the
				// action gets Infinite), then pick "wait", and the action gets 30 back.
				Builder.Action.SingleUserTimeout = mSavedSingleUserTimeout;
				udSingleUserWaitSeconds.Enabled = true;
			}
		}

		private void udSingleUserWaitSeconds_ValueChanged(object sender, System.EventArgs e)
		{
			if (Builder == null)
				return;

			// The spinner's Maximum of int.MaxValue keeps this decimal-to-int cast in range. The
			// saved copy is updated so a later switch back to "wait" keeps this value.
			Builder.Action.SingleUserTimeout = (int)udSingleUserWaitSeconds.Value;

			mSavedSingleUserTimeout = Builder.Action.SingleUserTimeout;
		}

		/// <summary>
		/// Disposes the designer container, which owns the tooltip, before the base control
		/// disposes itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the controls from the form's resources. Layout and
		/// ISupportInitialize updates are suspended until all properties are set. The spinner
		/// allows up to int.MaxValue seconds, and picHelp's Click opens the editor help.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlDbOpenConnectionActionBuilderEditor));
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.ctConfigFileLocation = new Ralbevio.LannoRex.Update.MakeUpdate.TargetFolderEditor();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtConfigFileName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cboConnectionStringSource = new System.Windows.Forms.ComboBox();
			this.txtConnectionStringValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.lblConnectionStringValue = new System.Windows.Forms.Label();
			this.pnlConfigFile = new System.Windows.Forms.Panel();
			this.txtSharedPropertyName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.chkEnsureSingleUser = new System.Windows.Forms.CheckBox();
			this.pnlSingleUser = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.udSingleUserWaitSeconds = new System.Windows.Forms.NumericUpDown();
			this.rdoSingleUserWait = new System.Windows.Forms.RadioButton();
			this.rdoSingleUserImmediate = new System.Windows.Forms.RadioButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.pnlConfigFile.SuspendLayout();
			this.pnlSingleUser.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSingleUserWaitSeconds)).BeginInit();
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
			// pnlConfigFile
			// 
			resources.ApplyResources(this.pnlConfigFile, "pnlConfigFile");
			this.pnlConfigFile.Controls.Add(this.label1);
			this.pnlConfigFile.Controls.Add(this.ctConfigFileLocation);
			this.pnlConfigFile.Controls.Add(this.label4);
			this.pnlConfigFile.Controls.Add(this.txtConfigFileName);
			this.pnlConfigFile.Name = "pnlConfigFile";
			// 
			// txtSharedPropertyName
			// 
			resources.ApplyResources(this.txtSharedPropertyName, "txtSharedPropertyName");
			this.txtSharedPropertyName.Name = "txtSharedPropertyName";
			// 
			// chkEnsureSingleUser
			// 
			resources.ApplyResources(this.chkEnsureSingleUser, "chkEnsureSingleUser");
			this.chkEnsureSingleUser.Name = "chkEnsureSingleUser";
			this.toolTip.SetToolTip(this.chkEnsureSingleUser, resources.GetString("chkEnsureSingleUser.ToolTip"));
			this.chkEnsureSingleUser.UseVisualStyleBackColor = true;
			// 
			// pnlSingleUser
			// 
			this.pnlSingleUser.Controls.Add(this.label3);
			this.pnlSingleUser.Controls.Add(this.udSingleUserWaitSeconds);
			this.pnlSingleUser.Controls.Add(this.rdoSingleUserWait);
			this.pnlSingleUser.Controls.Add(this.rdoSingleUserImmediate);
			resources.ApplyResources(this.pnlSingleUser, "pnlSingleUser");
			this.pnlSingleUser.Name = "pnlSingleUser";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// udSingleUserWaitSeconds
			// 
			resources.ApplyResources(this.udSingleUserWaitSeconds, "udSingleUserWaitSeconds");
			this.udSingleUserWaitSeconds.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.udSingleUserWaitSeconds.Name = "udSingleUserWaitSeconds";
			// 
			// rdoSingleUserWait
			// 
			resources.ApplyResources(this.rdoSingleUserWait, "rdoSingleUserWait");
			this.rdoSingleUserWait.Name = "rdoSingleUserWait";
			this.rdoSingleUserWait.TabStop = true;
			this.rdoSingleUserWait.UseVisualStyleBackColor = true;
			// 
			// rdoSingleUserImmediate
			// 
			resources.ApplyResources(this.rdoSingleUserImmediate, "rdoSingleUserImmediate");
			this.rdoSingleUserImmediate.Name = "rdoSingleUserImmediate";
			this.rdoSingleUserImmediate.TabStop = true;
			this.rdoSingleUserImmediate.UseVisualStyleBackColor = true;
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 30000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 100;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.txtSharedPropertyName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pnlSingleUser);
			this.Controls.Add(this.chkEnsureSingleUser);
			this.Controls.Add(this.txtConnectionStringValue);
			this.Controls.Add(this.lblConnectionStringValue);
			this.Controls.Add(this.cboConnectionStringSource);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.pnlConfigFile);
			this.MinimumSize = new System.Drawing.Size(370, 340);
			this.Name = "SqlDbOpenConnectionActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.pnlConfigFile.ResumeLayout(false);
			this.pnlConfigFile.PerformLayout();
			this.pnlSingleUser.ResumeLayout(false);
			this.pnlSingleUser.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSingleUserWaitSeconds)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
