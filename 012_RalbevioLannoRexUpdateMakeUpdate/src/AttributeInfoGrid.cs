/*
 * A grid that edits the new attributes of the editor's InsertXmlElementAction.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[System.ComponentModel.Designer("System.Windows.Forms.Design.ControlDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	internal class AttributeInfoGrid : DataGridView
	{
		public InsertXmlElementActionBuilderEditor Editor;

		public AttributeInfoGrid()
		{
		}

		private InsertXmlElementAction Action
		{
			get
			{
				return (InsertXmlElementAction)Editor.Builder.Action;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			Boolean handled = false;

			if (keyData == Keys.Delete || keyData == Keys.Back)
			{
				DataGridViewSelectedRowCollection rows = SelectedRows;

				if (rows.Count > 0)
				{
					int[] indices = new int[rows.Count];
					for (int i = 0; i < rows.Count; i++)
						indices[i] = rows[i].Index;
					// Indices are removed from highest to lowest, so earlier removals do not shift
					// the rest. With rows 1 and 3 selected, 3 is removed first, then 1.
					Array.Sort(indices);
					Array.Reverse(indices);

					foreach (int index in indices)
					{
						if (index < Action.NewAttributes.Count)
						{
							Action.NewAttributes.RemoveAt(index);
							Editor.Builder.Invalidate();

							// RowCount is set one row above the attribute count. An index equal to
							// the count is that extra row: nothing is removed for it, and only an
							// edit in progress there is cancelled.
							RowCount = Action.NewAttributes.Count + 1;
							RefreshEdit();

							handled = true;
						}

						if (index == Editor.EditingRowIndex)
						{
							CancelEdit();
							handled = true;
						}
					}
				}
			}

			return handled || base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
