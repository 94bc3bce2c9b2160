/*
 * Exposes the protected text box cell Paint method through an interface, so code holding an
 * IPaintableTextBoxCell can draw the cell with standard text box painting.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class PaintableTextBoxCell : DataGridViewTextBoxCell, IPaintableTextBoxCell
    {
        public PaintableTextBoxCell()
        {
        }

        /// <summary>
        /// Explicit implementation, so this is reached only through the interface; every argument
        /// passes unchanged to the base Paint.
        /// </summary>
        void IPaintableTextBoxCell.Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
