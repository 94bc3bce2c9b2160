/*
 * A WinForms editor panel for an insert-XML-element action, built on the shared XML action editor.
 * Three text boxes are data-bound to the action's name, value and namespace properties. The
 * placement radio buttons and the exists-behavior combo box write straight to the action. A
 * virtual-mode grid edits the action's NewAttributes list through a one-row buffer
 * (mEditingAttribute and mEditingAttributeIndex), which the cell events fill and RowValidated
 * commits. Every committed change calls Builder.Invalidate, and BindAction must run before the
 * grid or handlers can write anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate;

[PreserveVisibleNames]
internal class InsertXmlElementActionBuilderEditor : XmlActionBuilderEditor
{
	/// <summary>
	/// Pairs an exists-behavior value with the text shown for it, so the combo box can display
	/// DisplayText and return Behavior as its SelectedValue.
	/// </summary>
	[PreserveVisibleNames]
	private class ElementExistsBehaviorInfo
	{
		private XmlElementExistsBehavior mBehavior;

		/// <summary>
		/// Values without a resource string show their enum name.
		/// </summary>
		public string DisplayText => mBehavior switch
		{
			XmlElementExistsBehavior.Ignore => Properties.Resources.InsertXmlElement_ElementExistsBehavior_Ignore, 
			XmlElementExistsBehavior.RemoveExistingElement => Properties.Resources.InsertXmlElement_ElementExistsBehavior_RemoveExistingElement, 
			XmlElementExistsBehavior.SkipAddingElement => Properties.Resources.InsertXmlElement_ElementExistsBehavior_SkipAddingElement, 
			XmlElementExistsBehavior.Abort => Properties.Resources.InsertXmlElement_ElementExistsBehavior_Abort, 
			_ => mBehavior.ToString(), 
		};

		public XmlElementExistsBehavior Behavior => mBehavior;

		public ElementExistsBehaviorInfo(XmlElementExistsBehavior behavior)
		{
			mBehavior = behavior;
		}
	}

	/// <summary>
	/// Grid row index that the buffered attribute belongs to, or -1 when nothing is buffered.
	/// </summary>
	private int mEditingAttributeIndex;

	/// <summary>
	/// Working copy of the attribute in the row being edited; the action's list is left untouched
	/// until RowValidated stores this object.
	/// </summary>
	private XmlAttributeInfo mEditingAttribute;

	private System.ComponentModel.IContainer components;

	private Label label3;

	private ExpansionTextBox txtNewName;

	private RadioButton rdoLastPosition;

	private RadioButton rdoFirstPosition;

	private Label label4;

	private ComboBox cboElementExistsBehavior;

	private ExpansionTextBox txtNewValue;

	private Label label5;

	private ExpansionTextBox txtNamespaceUri;

	private Label label6;

	private ExpansionTextBoxColumn colAttributeName;

	private ExpansionTextBoxColumn colAttributeValue;

	private ExpansionTextBoxColumn colAttributeNamespaceUri;

	private AttributeInfoGrid gridNewAttributes;

	protected override EditorHelpTopic HelpTopic => EditorHelpTopic.InsertXmlElementActionEditor;

	/// <summary>
	/// Null while no action is bound, which is why most handlers test it first.
	/// </summary>
	private InsertXmlElementActionBuilder Builder => (InsertXmlElementActionBuilder)base.Builder;

	public InsertXmlElementActionBuilderEditor()
	{
		InitializeComponent();
		gridNewAttributes.Editor = this;
		List<ElementExistsBehaviorInfo> list = new List<ElementExistsBehaviorInfo>(5);
		list.Add(new ElementExistsBehaviorInfo(XmlElementExistsBehavior.Ignore));
		list.Add(new ElementExistsBehaviorInfo(XmlElementExistsBehavior.RemoveExistingElement));
		list.Add(new ElementExistsBehaviorInfo(XmlElementExistsBehavior.SkipAddingElement));
		list.Add(new ElementExistsBehaviorInfo(XmlElementExistsBehavior.Abort));
		// ValueMember "Behavior" makes SelectedValue the enum value itself, which BindAction sets
		// and the change handler casts back.
		cboElementExistsBehavior.DataSource = list;
		cboElementExistsBehavior.DisplayMember = "DisplayText";
		cboElementExistsBehavior.ValueMember = "Behavior";
		mEditingAttributeIndex = -1;
	}

	/// <summary>
	/// Supplies insert-specific wording for the multiple-node choices, deferring to the base for
	/// any other value.
	/// </summary>
	protected override string GetMultipleNodeBehaviorText(XmlMultipleNodeBehavior behavior)
	{
		return behavior switch
		{
			XmlMultipleNodeBehavior.ActOnAll => Properties.Resources.InsertXmlElement_MultiNodeBehavior_ActOnAll, 
			XmlMultipleNodeBehavior.ActOnFirst => Properties.Resources.InsertXmlElement_MultiNodeBehavior_ActOnFirst, 
			XmlMultipleNodeBehavior.ActOnLast => Properties.Resources.InsertXmlElement_MultiNodeBehavior_ActOnLast, 
			XmlMultipleNodeBehavior.SkipAll => Properties.Resources.InsertXmlElement_MultiNodeBehavior_SkipAll, 
			XmlMultipleNodeBehavior.Abort => Properties.Resources.InsertXmlElement_MultiNodeBehavior_Abort, 
			_ => base.GetMultipleNodeBehaviorText(behavior), 
		};
	}

	protected override void BindAction()
	{
		base.BindAction();
		AddActionBinding(txtNewName, "Text", "NewElementName");
		AddActionBinding(txtNewValue, "Text", "NewElementValue");
		AddActionBinding(txtNamespaceUri, "Text", "NamespaceUri");
		// Any placement other than Last checks the First button; for First or Last the change
		// handlers find the value already stored and call no Invalidate.
		if (Builder.Action.Placement == XmlNodePlacement.Last)
		{
			rdoLastPosition.Checked = true;
		}
		else
		{
			rdoFirstPosition.Checked = true;
		}
		cboElementExistsBehavior.SelectedValue = Builder.Action.ElementExistsBehavior;
		resetGrid();
	}

	/// <summary>
	/// EndEdit commits an open cell first, then sizes the grid to one row per attribute plus the
	/// trailing new-row placeholder, e.g. 2 attributes give RowCount 3; Refresh makes the grid ask
	/// for cell values again.
	/// </summary>
	private void resetGrid()
	{
		gridNewAttributes.EndEdit();
		if (Builder != null)
		{
			gridNewAttributes.AllowUserToAddRows = true;
			gridNewAttributes.RowCount = Builder.Action.NewAttributes.Count + 1;
		}
		else
		{
			gridNewAttributes.AllowUserToAddRows = false;
			gridNewAttributes.RowCount = 0;
		}
		gridNewAttributes.Refresh();
	}

	protected override void OnActionUpdated()
	{
		if (Builder != null)
		{
			Builder.Invalidate();
		}
	}

	/// <summary>
	/// Reacts only to DataSourceUpdate, i.e. a control value written into the action, not to the
	/// action being read back into a control.
	/// </summary>
	private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
	{
		if (Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
		{
			Builder.Invalidate();
		}
	}

	private void rdoLastPosition_CheckedChanged(object sender, EventArgs e)
	{
		if (Builder != null && rdoLastPosition.Checked && Builder.Action.Placement != XmlNodePlacement.Last)
		{
			Builder.Action.Placement = XmlNodePlacement.Last;
			Builder.Invalidate();
		}
	}

	private void rdoFirstPosition_CheckedChanged(object sender, EventArgs e)
	{
		if (Builder != null && rdoFirstPosition.Checked && Builder.Action.Placement != XmlNodePlacement.First)
		{
			Builder.Action.Placement = XmlNodePlacement.First;
			Builder.Invalidate();
		}
	}

	private void cboElementExistsBehavior_SelectedValueChanged(object sender, EventArgs e)
	{
		if (Builder != null)
		{
			XmlElementExistsBehavior elementExistsBehavior = (XmlElementExistsBehavior)cboElementExistsBehavior.SelectedValue;
			if (Builder.Action.ElementExistsBehavior != elementExistsBehavior)
			{
				Builder.Action.ElementExistsBehavior = elementExistsBehavior;
				Builder.Invalidate();
			}
		}
	}

	/// <summary>
	/// resetGrid runs after base.UnbindAction, so the row count reflects Builder as it is then, and
	/// with no builder the grid is emptied and locked against adding rows.
	/// </summary>
	protected override void UnbindAction()
	{
		base.UnbindAction();
		resetGrid();
		RemoveBinding(txtNewName, "Text");
		RemoveBinding(txtNewValue, "Text");
		RemoveBinding(txtNamespaceUri, "Text");
	}

	private void gridNewAttributes_CancelRowEdit(object sender, QuestionEventArgs e)
	{
		// When the cancelled row is the unsaved new row just above the placeholder (e.g. 2
		// attributes, RowCount 4, index 2), the buffer is reset to a blank attribute but keeps its
		// index, so the row stays as an empty new row; otherwise the buffer is dropped.
		if (mEditingAttributeIndex == Builder.Action.NewAttributes.Count && mEditingAttributeIndex == gridNewAttributes.RowCount - 2)
		{
			mEditingAttribute = new XmlAttributeInfo(string.Empty, string.Empty, string.Empty);
		}
		else
		{
			mEditingAttribute = null;
			mEditingAttributeIndex = -1;
		}
	}

	private void gridNewAttributes_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
	{
		deleteRow(e);
	}

	private void deleteRow(DataGridViewRowCancelEventArgs e)
	{
		// Only rows below Count map to list entries; deleting the unsaved new row removes nothing
		// from the action.
		if (e.Row.Index < Builder.Action.NewAttributes.Count)
		{
			Builder.Action.NewAttributes.RemoveAt(e.Row.Index);
			Builder.Invalidate();
		}
		if (e.Row.Index == mEditingAttributeIndex)
		{
			mEditingAttribute = null;
			mEditingAttributeIndex = -1;
		}
	}

	private void gridNewAttributes_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
	{
		// The placeholder row has no data and shows empty cells.
		if (Builder == null || e.RowIndex == gridNewAttributes.RowCount - 1)
		{
			return;
		}
		XmlAttributeInfo xmlAttributeInfo;
		// The buffered row shows its pending edits. A row at Count with no buffer gets a blank
		// buffer started for it, and every other row reads from the list.
		if (e.RowIndex == mEditingAttributeIndex)
		{
			xmlAttributeInfo = mEditingAttribute;
		}
		else if (mEditingAttributeIndex == -1 && e.RowIndex == Builder.Action.NewAttributes.Count)
		{
			mEditingAttribute = new XmlAttributeInfo(string.Empty, string.Empty, string.Empty);
			mEditingAttributeIndex = e.RowIndex;
			xmlAttributeInfo = mEditingAttribute;
		}
		else
		{
			xmlAttributeInfo = Builder.Action.NewAttributes[e.RowIndex];
		}
		DataGridViewColumn dataGridViewColumn = gridNewAttributes.Columns[e.ColumnIndex];
		if (dataGridViewColumn == colAttributeName)
		{
			e.Value = xmlAttributeInfo.Name;
			return;
		}
		if (dataGridViewColumn == colAttributeValue)
		{
			e.Value = xmlAttributeInfo.Value;
			return;
		}
		if (dataGridViewColumn == colAttributeNamespaceUri)
		{
			e.Value = xmlAttributeInfo.NamespaceUri;
		}

	}

	private void gridNewAttributes_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
	{
		// For an existing row, the first pushed value copies the list entry into the buffer, so
		// edits stay out of the action until the row is validated. Rows at or past Count rely on a
		// buffer created earlier by NewRowNeeded or CellValueNeeded.
		if (e.RowIndex < Builder.Action.NewAttributes.Count)
		{
			if (mEditingAttribute == null)
			{
				mEditingAttribute = copyValue(Builder.Action.NewAttributes[e.RowIndex]);
			}
			mEditingAttributeIndex = e.RowIndex;
		}
		DataGridViewColumn dataGridViewColumn = gridNewAttributes.Columns[e.ColumnIndex];
		if (dataGridViewColumn == colAttributeName)
		{
			mEditingAttribute.Name = (string)e.Value;
		}
		else if (dataGridViewColumn == colAttributeValue)
		{
			mEditingAttribute.Value = (string)e.Value;
		}
		else if (dataGridViewColumn == colAttributeNamespaceUri)
		{
			mEditingAttribute.NamespaceUri = (string)e.Value;
		}
	}

	/// <summary>
	/// Builds a new instance so changes to the copy never alter the stored entry.
	/// </summary>
	private static XmlAttributeInfo copyValue(XmlAttributeInfo value)
	{
		return new XmlAttributeInfo(value.Name, value.Value, value.NamespaceUri);
	}

	/// <summary>
	/// Starts a blank buffer for the row the user is opening, taking RowCount - 1 as its index.
	/// </summary>
	private void gridNewAttributes_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
	{
		mEditingAttribute = new XmlAttributeInfo(string.Empty, string.Empty, string.Empty);
		mEditingAttributeIndex = gridNewAttributes.RowCount - 1;
	}

	private void gridNewAttributes_RowValidated(object sender, DataGridViewCellEventArgs e)
	{
		if (Builder == null)
		{
			return;
		}
		// A row past the list that is not the placeholder is a new attribute and is appended, e.g.
		// 2 attributes and RowCount 4 make row 2 the third entry; the three UpdateCellValue calls
		// match the name, value and namespace column order.
		if (e.RowIndex >= Builder.Action.NewAttributes.Count && e.RowIndex != gridNewAttributes.RowCount - 1)
		{
			Builder.Action.NewAttributes.Add(mEditingAttribute);
			gridNewAttributes.UpdateCellValue(0, e.RowIndex);
			gridNewAttributes.UpdateCellValue(1, e.RowIndex);
			gridNewAttributes.UpdateCellValue(2, e.RowIndex);
			Builder.Invalidate();
			mEditingAttribute = null;
			mEditingAttributeIndex = -1;
		}
		else if (mEditingAttribute != null && e.RowIndex < Builder.Action.NewAttributes.Count && e.RowIndex == mEditingAttributeIndex)
		{
			Builder.Action.NewAttributes[e.RowIndex] = mEditingAttribute;
			Builder.Invalidate();
			mEditingAttribute = null;
			mEditingAttributeIndex = -1;
		}
		else if (gridNewAttributes.ContainsFocus)
		{
			mEditingAttribute = null;
			mEditingAttributeIndex = -1;
		}
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		// base.Dispose runs whether or not disposing is true, so the base control always releases
		// its own resources.
		base.Dispose(disposing);
	}

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertXmlElementActionBuilderEditor));
      this.label3 = new System.Windows.Forms.Label();
      this.txtNewName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.rdoLastPosition = new System.Windows.Forms.RadioButton();
      this.rdoFirstPosition = new System.Windows.Forms.RadioButton();
      this.label4 = new System.Windows.Forms.Label();
      this.cboElementExistsBehavior = new System.Windows.Forms.ComboBox();
      this.txtNewValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.txtNamespaceUri = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.gridNewAttributes = new Ralbevio.LannoRex.Update.MakeUpdate.AttributeInfoGrid();
      this.colAttributeName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
      this.colAttributeValue = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
      this.colAttributeNamespaceUri = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridNewAttributes)).BeginInit();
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
      // txtNewName
      // 
      resources.ApplyResources(this.txtNewName, "txtNewName");
      this.txtNewName.Name = "txtNewName";
      // 
      // rdoLastPosition
      // 
      resources.ApplyResources(this.rdoLastPosition, "rdoLastPosition");
      this.rdoLastPosition.Checked = true;
      this.rdoLastPosition.Name = "rdoLastPosition";
      this.rdoLastPosition.TabStop = true;
      this.rdoLastPosition.UseVisualStyleBackColor = true;
      this.rdoLastPosition.CheckedChanged += new System.EventHandler(this.rdoLastPosition_CheckedChanged);
      // 
      // rdoFirstPosition
      // 
      resources.ApplyResources(this.rdoFirstPosition, "rdoFirstPosition");
      this.rdoFirstPosition.Name = "rdoFirstPosition";
      this.rdoFirstPosition.UseVisualStyleBackColor = true;
      this.rdoFirstPosition.CheckedChanged += new System.EventHandler(this.rdoFirstPosition_CheckedChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // cboElementExistsBehavior
      // 
      this.cboElementExistsBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboElementExistsBehavior.FormattingEnabled = true;
      resources.ApplyResources(this.cboElementExistsBehavior, "cboElementExistsBehavior");
      this.cboElementExistsBehavior.Name = "cboElementExistsBehavior";
      this.cboElementExistsBehavior.SelectedValueChanged += new System.EventHandler(this.cboElementExistsBehavior_SelectedValueChanged);
      // 
      // txtNewValue
      // 
      resources.ApplyResources(this.txtNewValue, "txtNewValue");
      this.txtNewValue.Name = "txtNewValue";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // txtNamespaceUri
      // 
      resources.ApplyResources(this.txtNamespaceUri, "txtNamespaceUri");
      this.txtNamespaceUri.Name = "txtNamespaceUri";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // gridNewAttributes
      // 
      this.gridNewAttributes.AllowUserToAddRows = false;
      resources.ApplyResources(this.gridNewAttributes, "gridNewAttributes");
      this.gridNewAttributes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.gridNewAttributes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.gridNewAttributes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAttributeName,
            this.colAttributeValue,
            this.colAttributeNamespaceUri});
      this.gridNewAttributes.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
      this.gridNewAttributes.Name = "gridNewAttributes";
      this.gridNewAttributes.VirtualMode = true;
      this.gridNewAttributes.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(this.gridNewAttributes_CancelRowEdit);
      this.gridNewAttributes.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridNewAttributes_CellValueNeeded);
      this.gridNewAttributes.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridNewAttributes_CellValuePushed);
      this.gridNewAttributes.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.gridNewAttributes_NewRowNeeded);
      this.gridNewAttributes.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridNewAttributes_RowValidated);
      this.gridNewAttributes.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gridNewAttributes_UserDeletingRow);
      // 
      // colAttributeName
      // 
      resources.ApplyResources(this.colAttributeName, "colAttributeName");
      this.colAttributeName.Name = "colAttributeName";
      // 
      // colAttributeValue
      // 
      this.colAttributeValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.colAttributeValue, "colAttributeValue");
      this.colAttributeValue.Name = "colAttributeValue";
      // 
      // colAttributeNamespaceUri
      // 
      resources.ApplyResources(this.colAttributeNamespaceUri, "colAttributeNamespaceUri");
      this.colAttributeNamespaceUri.Name = "colAttributeNamespaceUri";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.gridNewAttributes);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.txtNamespaceUri);
      this.Controls.Add(this.txtNewValue);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txtNewName);
      this.Controls.Add(this.rdoLastPosition);
      this.Controls.Add(this.cboElementExistsBehavior);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.rdoFirstPosition);
      this.MinimumSize = new System.Drawing.Size(354, 536);
      this.Name = "InsertXmlElementActionBuilderEditor";
      this.Controls.SetChildIndex(this.lblNamespaceMappings, 0);
      this.Controls.SetChildIndex(this.gridNamespaceMappings, 0);
      this.Controls.SetChildIndex(this.cboMultipleNodeBehavior, 0);
      this.Controls.SetChildIndex(this.lblMultipleNodeBehavior, 0);
      this.Controls.SetChildIndex(this.rdoFirstPosition, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      this.Controls.SetChildIndex(this.label6, 0);
      this.Controls.SetChildIndex(this.cboElementExistsBehavior, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.rdoLastPosition, 0);
      this.Controls.SetChildIndex(this.txtNewName, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.lblXPath, 0);
      this.Controls.SetChildIndex(this.txtNewValue, 0);
      this.Controls.SetChildIndex(this.txtNamespaceUri, 0);
      this.Controls.SetChildIndex(this.label5, 0);
      this.Controls.SetChildIndex(this.gridNewAttributes, 0);
      ((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridNewAttributes)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
	#endregion
}
