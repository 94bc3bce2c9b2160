/*
 * Grid column whose button settings live on its ButtonTextBoxCell template. Each property reads
 * and writes the template, so a new value applies to cells created from the template after the
 * change. Assigning CellTemplate accepts only button cells.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class ButtonTextBoxColumn : ExpansionTextBoxColumn
    {
        public ButtonTextBoxColumn()
            : base(new ButtonTextBoxCell())
        {
        }

        [DefaultValue(true)]
        public bool ButtonVisible
        {
            get { return this.ButtonTextBoxCellTemplate.ButtonVisible; }
            set { this.ButtonTextBoxCellTemplate.ButtonVisible = value; }
        }

        [DefaultValue(true)]
        public bool ButtonEnabled
        {
            get { return this.ButtonTextBoxCellTemplate.ButtonEnabled; }
            set { this.ButtonTextBoxCellTemplate.ButtonEnabled = value; }
        }

        [DefaultValue(16)]
        public int ButtonWidth
        {
            get { return this.ButtonTextBoxCellTemplate.ButtonWidth; }
            set { this.ButtonTextBoxCellTemplate.ButtonWidth = value; }
        }

        public string ButtonText
        {
            get { return this.ButtonTextBoxCellTemplate.ButtonText; }
            set { this.ButtonTextBoxCellTemplate.ButtonText = value; }
        }

        private ButtonTextBoxCell ButtonTextBoxCellTemplate
        {
            get { return (ButtonTextBoxCell)this.CellTemplate; }
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            // Casting the incoming value throws InvalidCastException for any cell not derived from
            // ButtonTextBoxCell.
            set { base.CellTemplate = (ButtonTextBoxCell)value; }
        }

        public override object Clone()
        {
            ButtonTextBoxColumn newColumn = (ButtonTextBoxColumn)base.Clone();
            // After base.Clone, the four settings are written again through the new column's
            // template.
            newColumn.ButtonVisible = this.ButtonVisible;
            newColumn.ButtonEnabled = this.ButtonEnabled;
            newColumn.ButtonWidth = this.ButtonWidth;
            newColumn.ButtonText = this.ButtonText;
            return newColumn;
        }
    }
}
