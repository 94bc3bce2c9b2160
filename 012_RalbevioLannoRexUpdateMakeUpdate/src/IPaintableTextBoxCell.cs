using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// A grid cell whose text-box painting others can call (SetRegistryValuesActionBuilderEditor
    /// paints the default value's cell through it).
    /// </summary>
    internal interface IPaintableTextBoxCell
    {
        void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts);
    }
}
