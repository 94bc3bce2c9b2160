/*
 * A WinForms editor for a builder whose action reads text from XML nodes. It extends the XML
 * editor base and adds a property name, a default value and a failure-action choice. The
 * constructor removes the first entry from the base's multiple-node-behavior list.
 * GetMultipleNodeBehaviorText supplies wording specific to this action for that list. The
 * default-value panel is shown when the failure action is UseDefaultValue or the multiple-node
 * behavior is SkipAll, and it is re-checked whenever either of those settings changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	#region ReadXmlNodeTextActionBuilderEditor
	[PreserveVisibleNames]
	class ReadXmlNodeTextActionBuilderEditor : XmlActionBuilderEditor
	{
		public ReadXmlNodeTextActionBuilderEditor() : base()
		{
			InitializeComponent();

			// The combo's data source, display member and value member are all read before
			// DataSource is cleared, so that they can be restored once the list has been edited.
			var bindingList = (System.Collections.IList)cboMultipleNodeBehavior.DataSource;
			string display = cboMultipleNodeBehavior.DisplayMember;
			string value = cboMultipleNodeBehavior.ValueMember;

			cboMultipleNodeBehavior.DataSource = null;
			// The list is edited while it is detached from the combo. Reassigning DataSource
			// afterwards makes the combo show the shortened list.
			bindingList.RemoveAt(0);
			cboMultipleNodeBehavior.DataSource = bindingList;
			cboMultipleNodeBehavior.DisplayMember = display;
			cboMultipleNodeBehavior.ValueMember = value;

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

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.ReadXmlNodeTextActionEditor; }
		}

		private ReadXmlNodeTextActionBuilder Builder
		{
			get { return (ReadXmlNodeTextActionBuilder)base.Builder; }
		}

		/// <summary>
		/// Four behaviors get wording written for reading node text. Any other value falls back to
		/// the base class's text.
		/// </summary>
		protected override string GetMultipleNodeBehaviorText(XmlMultipleNodeBehavior behavior)
		{
			switch (behavior)
			{
				case XmlMultipleNodeBehavior.ActOnFirst:
					return Properties.Resources.ReadXmlNodeText_MultiNodeBehavior_ActOnFirst;

				case XmlMultipleNodeBehavior.ActOnLast:
					return Properties.Resources.ReadXmlNodeText_MultiNodeBehavior_ActOnLast;

				case XmlMultipleNodeBehavior.SkipAll:
					return Properties.Resources.ReadXmlNodeText_MultiNodeBehavior_SkipAll;

				case XmlMultipleNodeBehavior.Abort:
					return Properties.Resources.ReadXmlNodeText_MultiNodeBehavior_Abort;

				default:
					return base.GetMultipleNodeBehaviorText(behavior);
			}
		}

		protected override void BindAction()
		{
			base.BindAction();
			AddActionBinding(txtPropertyName, "Text", "PropertyName");
			AddActionBinding(this.txtDefaultValue, "Text", "DefaultValue");

			// As in the other editors, the initial selection is made before the change handler is
			// attached, so binding does not invalidate the builder.
			this.cboFailureAction.SelectedItem = Builder.Action.FailureAction;
			this.cboFailureAction.SelectedIndexChanged +=
				new EventHandler(cboFailureAction_SelectedIndexChanged);

			showHideDefaultValue();
		}

		private void showHideDefaultValue()
		{
			// Two cases need a default value: a read failure when UseDefaultValue is chosen, and
			// SkipAll, which reads no node. For example, FailureAction AbortUpdate with SkipAll
			// still shows the panel.
			this.pnlDefaultValue.Visible =
				(this.Builder.Action.FailureAction == DataReadFailureAction.UseDefaultValue ||
				this.Builder.Action.MultipleNodeBehavior == XmlMultipleNodeBehavior.SkipAll);
		}

		private void cboFailureAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.Builder.Action.FailureAction =
				((SimpleValueTypeListItem<DataReadFailureAction>)this.cboFailureAction.SelectedItem).Value;
			this.Builder.Invalidate();

			showHideDefaultValue();
		}

		/// <summary>
		/// The base class calls this when the multiple-node behavior changes, because that setting
		/// also decides whether the panel is visible.
		/// </summary>
		protected override void OnMultipleNodeBehaviorChanged()
		{
			showHideDefaultValue();
		}

		protected override void OnActionUpdated()
		{
			if (Builder != null) Builder.Invalidate();
		}

		protected override void UnbindAction()
		{
			// The base unbinding runs first, then the bindings and handler added in BindAction are
			// removed.
			base.UnbindAction();
			RemoveBinding(txtPropertyName, "Text");
			RemoveBinding(txtDefaultValue, "Text");
			this.cboFailureAction.SelectedIndexChanged -=
				new EventHandler(cboFailureAction_SelectedIndexChanged);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label3;
		private ExpansionTextBox txtPropertyName;
		private System.Windows.Forms.ComboBox cboFailureAction;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Groups label5 and txtDefaultValue so that showHideDefaultValue can toggle both at once.
		/// </summary>
		private System.Windows.Forms.Panel pnlDefaultValue;
		private ExpansionTextBox txtDefaultValue;
		private System.Windows.Forms.Label label5;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadXmlNodeTextActionBuilderEditor));
			this.label3 = new System.Windows.Forms.Label();
			this.txtPropertyName = new ExpansionTextBox();
			this.cboFailureAction = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pnlDefaultValue = new System.Windows.Forms.Panel();
			this.txtDefaultValue = new ExpansionTextBox();
			this.label5 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).BeginInit();
			this.pnlDefaultValue.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblXPath
			// 
			resources.ApplyResources(this.lblXPath, "lblXPath");
			// 
			// lblMultipleNodeBehavior
			// 
			resources.ApplyResources(this.lblMultipleNodeBehavior, "lblMultipleNodeBehavior");
			// 
			// cboMultipleNodeBehavior
			// 
			resources.ApplyResources(this.cboMultipleNodeBehavior, "cboMultipleNodeBehavior");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			// 
			// lblNamespaceMappings
			// 
			resources.ApplyResources(this.lblNamespaceMappings, "lblNamespaceMappings");
			// 
			// gridNamespaceMappings
			// 
			resources.ApplyResources(this.gridNamespaceMappings, "gridNamespaceMappings");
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
			// cboFailureAction
			// 
			this.cboFailureAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFailureAction.FormattingEnabled = true;
			resources.ApplyResources(this.cboFailureAction, "cboFailureAction");
			this.cboFailureAction.Name = "cboFailureAction";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// pnlDefaultValue
			// 
			resources.ApplyResources(this.pnlDefaultValue, "pnlDefaultValue");
			this.pnlDefaultValue.Controls.Add(this.txtDefaultValue);
			this.pnlDefaultValue.Controls.Add(this.label5);
			this.pnlDefaultValue.Name = "pnlDefaultValue";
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
			// ReadXmlNodeTextActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.cboFailureAction);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pnlDefaultValue);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtPropertyName);
			this.MinimumSize = new System.Drawing.Size(360, 376);
			this.Name = "ReadXmlNodeTextActionBuilderEditor";
			this.Controls.SetChildIndex(this.lblNamespaceMappings, 0);
			this.Controls.SetChildIndex(this.gridNamespaceMappings, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.txtPropertyName, 0);
			this.Controls.SetChildIndex(this.lblMultipleNodeBehavior, 0);
			this.Controls.SetChildIndex(this.cboMultipleNodeBehavior, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.lblXPath, 0);
			this.Controls.SetChildIndex(this.pnlDefaultValue, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.cboFailureAction, 0);
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).EndInit();
			this.pnlDefaultValue.ResumeLayout(false);
			this.pnlDefaultValue.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
	#endregion
}
