/*
 * Edits an XML action. Text bindings tie the description to the builder and the file name and
 * XPath to the action, while the target folder and the multiple-node combo are synced by hand. A
 * virtual-mode grid edits the action's namespace mappings without writing into a stored mapping
 * directly: cell edits go into a buffered copy (mEditingValue for row mEditingRowIndex), which
 * RowValidated appends or stores back and cancel or delete discards. Every committed change calls
 * Invalidate on the builder, and two virtual methods let derived editors change the combo text and
 * react to behavior changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames()]
	internal partial class XmlActionBuilderEditor : ActionBuilderEditor
	{
		#region Fields
		/// <summary>
		/// Index of the row whose buffered mapping is in mEditingValue, or -1 when no row is being
		/// edited.
		/// </summary>
		private int mEditingRowIndex;
		private NamespaceMappingInfo mEditingValue;
		#endregion

		#region Constructors
		public XmlActionBuilderEditor()
		{
			InitializeComponent();

			gridNamespaceMappings.Editor = this;

			// The combo shows DisplayText, which calls the virtual GetMultipleNodeBehaviorText,
			// and uses Behavior as the value read and written through SelectedValue.
			List<MultipleNodeBehaviorInfo> items = new List<MultipleNodeBehaviorInfo>(5);
			items.Add(new MultipleNodeBehaviorInfo(this, XmlMultipleNodeBehavior.ActOnAll));
			items.Add(new MultipleNodeBehaviorInfo(this, XmlMultipleNodeBehavior.ActOnFirst));
			items.Add(new MultipleNodeBehaviorInfo(this, XmlMultipleNodeBehavior.ActOnLast));
			items.Add(new MultipleNodeBehaviorInfo(this, XmlMultipleNodeBehavior.SkipAll));
			items.Add(new MultipleNodeBehaviorInfo(this, XmlMultipleNodeBehavior.Abort));
			cboMultipleNodeBehavior.DataSource = items;
			cboMultipleNodeBehavior.DisplayMember = "DisplayText";
			cboMultipleNodeBehavior.ValueMember = "Behavior";

			mEditingRowIndex = -1;
		}
		#endregion

		#region IDispose Implementation
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		internal int EditingRowIndex
		{
			get { return mEditingRowIndex; }
		}

		/// <summary>
		/// Narrows the base builder to XmlActionBuilder; the getter's cast throws for a builder of
		/// another type.
		/// </summary>
		internal new XmlActionBuilder Builder
		{
			get { return (XmlActionBuilder)base.Builder; }
			set { base.Builder = value; }
		}
		#endregion

		#region Methods
		protected override void BindAction()
		{
			base.BindAction();

			Binding binding = new Binding("Text", this.Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtDescription.DataBindings.Add(binding);

			binding = new Binding("Text", this.Builder.Action, "FileName", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtFileName.DataBindings.Add(binding);

			binding = new Binding("Text", this.Builder.Action, "XPath", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtXPath.DataBindings.Add(binding);

			this.ctTargetFolder.TargetFolder = this.Builder.Action.TargetFolder;
			this.ctTargetFolder.TargetFolderUpdated += this.ctTargetFolder_TargetFolderUpdated;

			this.cboMultipleNodeBehavior.SelectedValue = this.Builder.Action.MultipleNodeBehavior;

			this.resetGrid();
		}

		private void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
		{
			this.Builder.Invalidate();
		}

		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			if (this.Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
			{
				this.Builder.Invalidate();
			}
		}

		private void cboMultipleNodeBehavior_SelectedValueChanged(object sender, EventArgs e)
		{
			// Selection changes while no builder is bound are ignored.
			if (this.Builder != null)
			{
				XmlMultipleNodeBehavior newValue = (XmlMultipleNodeBehavior)this.cboMultipleNodeBehavior.SelectedValue;
				// Equal values are skipped, so setting the current behavior, as BindAction does,
				// neither invalidates the builder nor calls the hook.
				if (this.Builder.Action.MultipleNodeBehavior != newValue)
				{
					this.Builder.Action.MultipleNodeBehavior = newValue;
					this.Builder.Invalidate();
					this.OnMultipleNodeBehaviorChanged();
				}
			}
		}

		/// <summary>
		/// Called after the action's behavior has changed and the builder was invalidated; empty
		/// here.
		/// </summary>
		protected virtual void OnMultipleNodeBehaviorChanged()
		{
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();

			// The handler is removed before TargetFolder is cleared, so clearing it cannot reach
			// Invalidate through this editor.
			this.ctTargetFolder.TargetFolderUpdated -= this.ctTargetFolder_TargetFolderUpdated;
			this.ctTargetFolder.TargetFolder = null;

			this.resetGrid();

			if (this.txtDescription.DataBindings.Count > 0)
			{
				Binding binding = this.txtDescription.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtDescription.DataBindings.Remove(binding);
			}
			if (this.txtFileName.DataBindings.Count > 0)
			{
				Binding binding = this.txtFileName.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtFileName.DataBindings.Remove(binding);
			}
			if (this.txtXPath.DataBindings.Count > 0)
			{
				Binding binding = this.txtXPath.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtXPath.DataBindings.Remove(binding);
			}
		}

		private void resetGrid()
		{
			// Ends any open cell edit first, so its value is pushed before the row count changes.
			gridNamespaceMappings.EndEdit();
			if (this.Builder != null)
			{
				gridNamespaceMappings.AllowUserToAddRows = true;
				// One extra row is the blank new-row line: with 3 mappings RowCount is 4, rows 0
				// to 2 show mappings and row 3 stays empty.
				gridNamespaceMappings.RowCount = this.Builder.Action.NamespaceMappings.Count + 1;
			}
			else
			{
				gridNamespaceMappings.AllowUserToAddRows = false;
				gridNamespaceMappings.RowCount = 0;
			}
			gridNamespaceMappings.Refresh();
		}

		private void gridNamespaceMappings_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			// The last row is the blank placeholder and gets no value.
			if (this.Builder == null || e.RowIndex == gridNamespaceMappings.RowCount - 1)
			{
				return;
			}

			NamespaceMappingInfo rowValue;
			// The row under edit shows its buffer, so unsaved text survives repaints.
			if (e.RowIndex == mEditingRowIndex)
			{
				rowValue = mEditingValue;
			}
			else
			{
				// A row at index Count that is not last is a new row the user has started: with 3
				// mappings and 5 rows, row 3 gets a fresh empty buffer if no row is being edited.
				if (mEditingRowIndex == -1 && e.RowIndex == this.Builder.Action.NamespaceMappings.Count)
				{
					mEditingValue = new NamespaceMappingInfo(String.Empty, String.Empty);
					mEditingRowIndex = e.RowIndex;
					rowValue = mEditingValue;
				}
				else
				{
					rowValue = this.Builder.Action.NamespaceMappings[e.RowIndex];
				}
			}

			DataGridViewColumn column = gridNamespaceMappings.Columns[e.ColumnIndex];
			if (column == colPrefix)
			{
				e.Value = rowValue.Prefix;
			}
			else if (column == colNamespaceUri)
			{
				e.Value = rowValue.NamespaceUri;
			}
		}

		private void gridNamespaceMappings_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{
			// For a stored row the mapping is copied on the first push, so the action keeps its
			// old values until the row validates; for a new row the buffer was already created by
			// NewRowNeeded, CellValueNeeded or CancelRowEdit.
			if (e.RowIndex < this.Builder.Action.NamespaceMappings.Count)
			{
				if (mEditingValue == null)
				{
					mEditingValue = copyValue(this.Builder.Action.NamespaceMappings[e.RowIndex]);
				}
				mEditingRowIndex = e.RowIndex;
			}

			DataGridViewColumn column = gridNamespaceMappings.Columns[e.ColumnIndex];
			if (column == colPrefix)
			{
				mEditingValue.Prefix = (string)e.Value;
			}
			else if (column == colNamespaceUri)
			{
				mEditingValue.NamespaceUri = (string)e.Value;
			}
		}

		private void gridNamespaceMappings_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
		{
			mEditingValue = new NamespaceMappingInfo(String.Empty, String.Empty);
			mEditingRowIndex = gridNamespaceMappings.RowCount - 1;
		}

		private void gridNamespaceMappings_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			if (this.Builder == null)
			{
				return;
			}

			// A row past the stored mappings that is not the placeholder is a finished new row:
			// its buffer is appended and both cells are refreshed from the action.
			if (e.RowIndex >= this.Builder.Action.NamespaceMappings.Count && e.RowIndex != gridNamespaceMappings.RowCount - 1)
			{
				this.Builder.Action.NamespaceMappings.Add(mEditingValue);
				gridNamespaceMappings.UpdateCellValue(0, e.RowIndex);
				gridNamespaceMappings.UpdateCellValue(1, e.RowIndex);
				this.Builder.Invalidate();
				mEditingValue = null;
				mEditingRowIndex = -1;
				return;
			}
			else if (mEditingValue != null && e.RowIndex < this.Builder.Action.NamespaceMappings.Count && e.RowIndex == mEditingRowIndex)
			{
				// An edited stored row has its mapping replaced by the buffered copy.
				this.Builder.Action.NamespaceMappings[e.RowIndex] = mEditingValue;
				this.Builder.Invalidate();
				mEditingValue = null;
				mEditingRowIndex = -1;
				return;
			}

			// When neither case applies and focus is still in the grid, any leftover buffer is
			// dropped.
			if (gridNamespaceMappings.ContainsFocus)
			{
				mEditingValue = null;
				mEditingRowIndex = -1;
			}
		}

		private void gridNamespaceMappings_CancelRowEdit(object sender, QuestionEventArgs e)
		{
			// Cancelling a new row directly above the placeholder (index Count and RowCount - 2,
			// for example row 3 of 5 with 3 mappings) keeps it as the editing row with a blank
			// buffer; any other cancel discards the buffer.
			if (mEditingRowIndex == this.Builder.Action.NamespaceMappings.Count && mEditingRowIndex == gridNamespaceMappings.RowCount - 2)
			{
				mEditingValue = new NamespaceMappingInfo(String.Empty, String.Empty);
			}
			else
			{
				mEditingValue = null;
				mEditingRowIndex = -1;
			}
		}

		private void gridNamespaceMappings_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			this.deleteRow(e);
		}

		private void deleteRow(DataGridViewRowCancelEventArgs e)
		{
			// Only rows backed by a stored mapping remove one from the action; deleting the row
			// under edit also discards its buffer.
			if (e.Row.Index < this.Builder.Action.NamespaceMappings.Count)
			{
				this.Builder.Action.NamespaceMappings.RemoveAt(e.Row.Index);
				this.Builder.Invalidate();
			}

			if (e.Row.Index == mEditingRowIndex)
			{
				mEditingValue = null;
				mEditingRowIndex = -1;
			}
		}

		private static NamespaceMappingInfo copyValue(NamespaceMappingInfo value)
		{
			// A separate instance, so buffered edits leave the stored mapping unchanged until it
			// is replaced.
			return new NamespaceMappingInfo(value.Prefix, value.NamespaceUri);
		}

		/// <summary>
		/// The default text is the enum name; derived editors can override it.
		/// </summary>
		protected virtual string GetMultipleNodeBehaviorText(XmlMultipleNodeBehavior behavior)
		{
			return behavior.ToString();
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			this.ShowHelp();
		}

		[PreserveVisibleNames()]
		private class MultipleNodeBehaviorInfo
		{
			#region Fields
			private XmlActionBuilderEditor mOwner;
			private XmlMultipleNodeBehavior mBehavior;
			#endregion

			#region Constructors
			public MultipleNodeBehaviorInfo(XmlActionBuilderEditor owner, XmlMultipleNodeBehavior behavior)
			{
				mOwner = owner;
				mBehavior = behavior;
			}
			#endregion

			#region Properties
			public string DisplayText
			{
				// Asks the owner on each read, so an override of GetMultipleNodeBehaviorText is
				// used.
				get {return mOwner.GetMultipleNodeBehaviorText(mBehavior); }
			}

			public XmlMultipleNodeBehavior Behavior
			{
				get { return mBehavior; }
			}
			#endregion
		}
		#endregion
	}
}
