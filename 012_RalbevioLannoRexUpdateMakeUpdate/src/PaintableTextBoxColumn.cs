using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Represents a text box column whose cells are <see cref="PaintableTextBoxCell"/> instances.
    /// </summary>
    internal sealed class PaintableTextBoxColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaintableTextBoxColumn"/> class.
        /// </summary>
        public PaintableTextBoxColumn()
        {
            // New cells in this column are clones of this template, so they are paintable text box
            // cells.
            this.CellTemplate = new PaintableTextBoxCell();
        }
    }
}
