using Ralbevio.LannoRex.Update.Engine;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Represents a grid that displays and edits the namespace mappings of an XML action.
    /// </summary>
    [Designer("System.Windows.Forms.Design.ControlDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    internal class NamespaceMappingGrid : DataGridView
    {
        /// <summary>
        /// The editor that owns this grid.
        /// </summary>
        public XmlActionBuilderEditor Editor;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamespaceMappingGrid"/> class.
        /// </summary>
        public NamespaceMappingGrid()
        {
        }

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="msg">The <see cref="Message" />, passed by reference, that represents the Win32 message to process.</param>
        /// <param name="keyData">A <see cref="Keys" /> value that specifies the command key to process.</param>
        /// <returns><b>true</b> to suppress further processing of the command key; otherwise, <b>false</b>.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool processed = false;

            // Only Delete and Backspace with at least one selected row are handled here; every
            // other key goes on to the grid's standard command-key processing.
            if ((keyData == Keys.Delete) || (keyData == Keys.Back))
            {
                DataGridViewSelectedRowCollection selection = this.SelectedRows;
                if (selection.Count > 0)
                {
                    // Remove from the highest index down so earlier removals do not shift later ones.
                    List<int> indices = new List<int>();
                    foreach (DataGridViewRow selectedRow in selection)
                    {
                        indices.Add(selectedRow.Index);
                    }
                    indices.Sort();
                    indices.Reverse();
                    foreach (int index in indices)
                    {
                        // The grid keeps one extra row past the mapping count for new input, so a
                        // selected row at that index has no mapping to remove.
                        if (index < Editor.Builder.Action.NamespaceMappings.Count)
                        {
                            Editor.Builder.Action.NamespaceMappings.RemoveAt(index);
                            Editor.Builder.Invalidate();
                            // The row count is reset after each removal to the mapping count plus
                            // that one trailing new-entry row.
                            this.RowCount = Editor.Builder.Action.NamespaceMappings.Count + 1;
                            this.RefreshEdit();
                            processed = true;
                        }
                        // This check runs even when nothing was removed, so selecting only the
                        // new-entry row while it is being edited still cancels the edit.
                        if (index == Editor.EditingRowIndex)
                        {
                            // Cancelling edit if currently editing 
                            // a row that's been deleted
                            this.CancelEdit();
                            processed = true;
                        }
                    }
                }
                else
                {
                    processed = false;
                }
            }
            else
            {
                processed = false;
            }

            return processed || base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
