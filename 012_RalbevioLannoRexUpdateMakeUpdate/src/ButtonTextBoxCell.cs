/*
 * Grid cell that adds a button to the expansion text box cell, keeping the button's visibility,
 * enabled state, width and text on the cell itself. While this cell is being edited, the grid's
 * ButtonTextBoxEditingControl receives those settings in InitializeEditingControl, and any later
 * change arrives through the property setters. A click on the control's button comes back through
 * the grid's CellContentClick, carrying ButtonTextBoxCellButtonClickedEventArgs.
 * DetachEditingControl drops the link when editing ends, and Clone copies the four settings so
 * that cells made from a template inherit them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class ButtonTextBoxCell : ExpansionTextBoxCell
    {
        #region Initialization (On Demand)

        private bool mButtonVisible;
        private bool mButtonEnabled;
        private int mButtonWidth;
        private string mButtonText;
        /// <summary>
        /// This is non-null only between InitializeEditingControl and DetachEditingControl for this
        /// cell.
        /// </summary>
        private ButtonTextBoxEditingControl mActiveControl;

        #endregion

        #region Constructors/Destructors/Finalizers (Public/Protected)

        public ButtonTextBoxCell()
            : base()
        {
            // The DefaultValue attributes below only describe these starting values; these
            // assignments are what set them.
            this.mButtonVisible = true;
            this.mButtonEnabled = true;
            this.mButtonWidth = 16;
        }

        #endregion

        #region Properties (Public/Protected)

        [DefaultValue(true)]
        public bool ButtonVisible
        {
            get { return this.mButtonVisible; }
            set
            {
                if (this.mButtonVisible == value)
                    return;

                this.mButtonVisible = value;

                // A change made during editing is pushed straight to the live editing control; the
                // other button setters work the same way.
                if (this.mActiveControl != null)
                    this.mActiveControl.ButtonVisible = value;
            }
        }

        [DefaultValue(true)]
        public bool ButtonEnabled
        {
            get { return this.mButtonEnabled; }
            set
            {
                if (this.mButtonEnabled == value)
                    return;

                this.mButtonEnabled = value;

                if (this.mActiveControl != null)
                    this.mActiveControl.ButtonEnabled = value;
            }
        }

        [DefaultValue(16)]
        public int ButtonWidth
        {
            get { return this.mButtonWidth; }
            set
            {
                if (this.mButtonWidth == value)
                    return;

                this.mButtonWidth = value;

                if (this.mActiveControl != null)
                    this.mActiveControl.ButtonWidth = value;
            }
        }

        public string ButtonText
        {
            get { return this.mButtonText; }
            set
            {
                if (this.mButtonText == value)
                    return;

                this.mButtonText = value;

                if (this.mActiveControl != null)
                    this.mActiveControl.ButtonText = value;
            }
        }

        #endregion

        #region Properties (Hidden)

        public override Type EditType
        {
            // When the cell enters edit mode, the grid supplies an editing control of this type,
            // which InitializeEditingControl relies on in its cast.
            get { return typeof(ButtonTextBoxEditingControl); }
        }

        #endregion

        #region Methods (Public/Protected)

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            ButtonTextBoxEditingControl control = (ButtonTextBoxEditingControl)this.DataGridView.EditingControl;
            control.ButtonVisible = this.mButtonVisible;
            control.ButtonEnabled = this.mButtonEnabled;
            control.ButtonWidth = this.mButtonWidth;
            control.ButtonText = this.mButtonText;

            // Removing any handler left from an earlier edit before subscribing keeps one click
            // from being raised twice.
            if (this.mActiveControl != null)
                this.mActiveControl.ButtonClick -= this.mActiveControl_ButtonClick;
            this.mActiveControl = control;
            this.mActiveControl.ButtonClick += this.mActiveControl_ButtonClick;
        }

        public override void DetachEditingControl()
        {
            base.DetachEditingControl();

            // This assumes InitializeEditingControl ran for this cell, because mActiveControl is
            // used without a null check.
            this.mActiveControl.ButtonClick -= this.mActiveControl_ButtonClick;
            this.mActiveControl = null;
        }

        private void mActiveControl_ButtonClick(object sender, EventArgs e)
        {
            // Handlers of CellContentClick tell a button press apart from other content clicks by
            // testing the type of the event args.
            this.RaiseCellContentClick(new ButtonTextBoxCellButtonClickedEventArgs(this.ColumnIndex, this.RowIndex));
        }

        #endregion

        public override object Clone()
        {
            // The button settings are private fields of this class, so they are copied by hand
            // onto the clone.
            ButtonTextBoxCell newCell = (ButtonTextBoxCell)base.Clone();
            newCell.mButtonVisible = this.mButtonVisible;
            newCell.mButtonEnabled = this.mButtonEnabled;
            newCell.mButtonWidth = this.mButtonWidth;
            newCell.mButtonText = this.mButtonText;
            return newCell;
        }
    }

    /// <summary>
    /// Event args whose only role is to mark a button click; they carry just the column and row of
    /// the cell.
    /// </summary>
    internal class ButtonTextBoxCellButtonClickedEventArgs : DataGridViewCellEventArgs
    {
        public ButtonTextBoxCellButtonClickedEventArgs(int columnIndex, int rowIndex)
            : base(columnIndex, rowIndex)
        {
        }
    }
}
