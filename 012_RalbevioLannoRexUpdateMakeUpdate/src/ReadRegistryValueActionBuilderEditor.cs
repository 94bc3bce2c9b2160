/*
 * A WinForms editor panel for a builder whose action reads a registry value. BindAction connects
 * the description, value name, property name and default value boxes to the action, and gives the
 * key editor control the action's key. Edits made in the key control or the failure-action combo
 * are written into the action, followed by a call to Builder.Invalidate. The default-value panel
 * is shown only while the failure action is UseDefaultValue. UnbindAction detaches the same
 * handlers and bindings so the editor can be bound to a different action.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	#region ReadRegistryValueActionBuilderEditor
	[PreserveVisibleNames]
	class ReadRegistryValueActionBuilderEditor : ActionBuilderEditor
	{
		public ReadRegistryValueActionBuilderEditor() : base()
		{
			InitializeComponent();

			// The two failure choices are added in code, not by the designer. Each item pairs an
			// enum value with localized display text. cboFailureAction_SelectedIndexChanged casts
			// SelectedItem back to this item type to read that value.
			this.cboFailureAction.Items.Add
			(
				new SimpleValueTypeListItem<DataReadFailureAction>
				(
					DataReadFailureAction.UseDefaultValue,
					Properties.Resources.DataReadFailureAction_UseDefaultValue
				)
			);
			this.cboFailureAction.Items.Add
			(
				new SimpleValueTypeListItem<DataReadFailureAction>
				(
					DataReadFailureAction.AbortUpdate,
					Properties.Resources.DataReadFailureAction_AbortUpdate
				)
			);
		}
		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private RegistryKeyEditor ctRegistryKey;
		private System.Windows.Forms.PictureBox picHelp;
		private System.Windows.Forms.Label label2;
		private ExpansionGhostValueTextBox txtValueName;
		private System.Windows.Forms.Label label3;
		private ExpansionTextBox txtPropertyName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboFailureAction;
		private ExpansionTextBox txtDefaultValue;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Holds label5 and txtDefaultValue so that hiding this one panel hides both of them
		/// together.
		/// </summary>
		private System.Windows.Forms.Panel pnlDefaultValue;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadRegistryValueActionBuilderEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.ctRegistryKey = new RegistryKeyEditor();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtValueName = new ExpansionGhostValueTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPropertyName = new ExpansionTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cboFailureAction = new System.Windows.Forms.ComboBox();
			this.txtDefaultValue = new ExpansionTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pnlDefaultValue = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.pnlDefaultValue.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// ctRegistryKey
			// 
			resources.ApplyResources(this.ctRegistryKey, "ctRegistryKey");
			this.ctRegistryKey.BackColor = System.Drawing.SystemColors.Window;
			this.ctRegistryKey.Name = "ctRegistryKey";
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
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtValueName
			// 
			resources.ApplyResources(this.txtValueName, "txtValueName");
			this.txtValueName.GhostText = "(default)";
			this.txtValueName.Name = "txtValueName";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtPropertyName
			// 
			resources.ApplyResources(this.txtPropertyName, "txtPropertyName");
			this.txtPropertyName.Name = "txtPropertyName";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cboFailureAction
			// 
			this.cboFailureAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFailureAction.FormattingEnabled = true;
			resources.ApplyResources(this.cboFailureAction, "cboFailureAction");
			this.cboFailureAction.Name = "cboFailureAction";
			// 
			// txtDefaultValue
			// 
			resources.ApplyResources(this.txtDefaultValue, "txtDefaultValue");
			this.txtDefaultValue.Name = "txtDefaultValue";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pnlDefaultValue
			// 
			resources.ApplyResources(this.pnlDefaultValue, "pnlDefaultValue");
			this.pnlDefaultValue.Controls.Add(this.txtDefaultValue);
			this.pnlDefaultValue.Controls.Add(this.label5);
			this.pnlDefaultValue.Name = "pnlDefaultValue";
			// 
			// ReadRegistryValueActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.cboFailureAction);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtPropertyName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtValueName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.ctRegistryKey);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlDefaultValue);
			this.MinimumSize = new System.Drawing.Size(362, 251);
			this.Name = "ReadRegistryValueActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.pnlDefaultValue.ResumeLayout(false);
			this.pnlDefaultValue.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.ReadRegistryValueActionEditor; }
		}

		/// <summary>
		/// Narrows base.Builder to the registry builder type. The cast yields null when
		/// base.Builder is null, which is the case OnActionUpdated guards against.
		/// </summary>
		private ReadRegistryValueActionBuilder Builder
		{
			get { return (ReadRegistryValueActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();
			AddDescriptionBinding(txtDescription);
			AddActionBinding(txtValueName, "Text", "ValueName");
			AddActionBinding(txtPropertyName, "Text", "PropertyName");
			AddActionBinding(txtDefaultValue, "Text", "DefaultValue");

			// The key editor works on the action's key object directly rather than through a data
			// binding, so its edits are reported only through RegistryKeyUpdated.
			ctRegistryKey.RegistryKey = Builder.Action.Key;
			ctRegistryKey.RegistryKeyUpdated +=
				new System.EventHandler(ctRegistryKey_RegistryKeyUpdated);

			// SelectedItem is assigned before the handler is attached, so setting the initial
			// selection does not write back into the action or invalidate the builder.
			this.cboFailureAction.SelectedItem = Builder.Action.FailureAction;
			this.cboFailureAction.SelectedIndexChanged +=
				new EventHandler(cboFailureAction_SelectedIndexChanged);

			this.pnlDefaultValue.Visible =
				(this.Builder.Action.FailureAction == DataReadFailureAction.UseDefaultValue);
		}

		private void cboFailureAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Writes the chosen enum value into the action, then invalidates the builder so the
			// change is picked up.
			this.Builder.Action.FailureAction =
				((SimpleValueTypeListItem<DataReadFailureAction>)this.cboFailureAction.SelectedItem).Value;
			this.Builder.Invalidate();

			this.pnlDefaultValue.Visible =
				(this.Builder.Action.FailureAction == DataReadFailureAction.UseDefaultValue);
		}

		protected override void OnActionUpdated()
		{
			if (Builder != null) Builder.Invalidate();
		}

		private void ctRegistryKey_RegistryKeyUpdated(object sender, EventArgs e)
		{
			this.Builder.Invalidate();
		}

		protected override void UnbindAction()
		{
			// Passing a new delegate still removes the handler, because delegates compare equal by
			// target and method. Clearing the key afterwards releases the control's hold on the
			// old action's key.
			ctRegistryKey.RegistryKeyUpdated -=
				new System.EventHandler(ctRegistryKey_RegistryKeyUpdated);
			ctRegistryKey.RegistryKey = null;

			RemoveBinding(txtDescription, "Text");
			RemoveBinding(txtValueName, "Text");
			RemoveBinding(txtPropertyName, "Text");
			RemoveBinding(this.txtDefaultValue, "Text");

			this.cboFailureAction.SelectedIndexChanged -=
				new EventHandler(cboFailureAction_SelectedIndexChanged);
		}

		private void picHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
	}
	#endregion
}
