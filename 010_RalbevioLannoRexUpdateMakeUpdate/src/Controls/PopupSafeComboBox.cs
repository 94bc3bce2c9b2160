using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    /// <summary>
    /// Combo box that registers its drop-down list window with the containing PopupForm while the list is open.
    /// </summary>
    internal class PopupSafeComboBox : ComboBox
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PopupSafeComboBox() : base()
        {
        }


        nint mListHandle;
        PopupForm mPopupForm;

        protected override void OnDropDown(EventArgs e)
        {

            base.OnDropDown(e);

            // The native list handle can only be queried once the combo box has its own window
            // handle.
            if (!IsHandleCreated)
                return;

            // This should return either a PopupForm object, or null:
            //    Normal combo boxes will not be inside our PopupForm, returning null.
            //    Combo boxes in the recipient list should return a reference to the PopupForm object.
            var popupForm = this.FindForm() as PopupForm;

            // Outside a PopupForm nothing is registered, and mPopupForm keeps its last value.
            if (popupForm is null)
                return;

            // Obtain the native information
            var cbi = new NativeMethods.COMBOBOXINFO();
            // The native call requires cbSize to be set to the structure size before it fills the
            // rest.
            cbi.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(cbi);
            NativeMethods.GetComboBoxInfo(new System.Runtime.InteropServices.HandleRef(this, Handle), ref cbi);

            // Extract the list portion of the control:
            //   It is a separate window with a different window handle,
            //   so we need to notify the window handling code.
            mListHandle = cbi.hwndList;

            mPopupForm = popupForm;
            // The list opens as a separate top-level window, so the form is told its handle while
            // it is open.
            mPopupForm.RegisterPopupControlHandle(mListHandle);

        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            if (mPopupForm != null)
            {
                // Unregisters the same handle that was registered on open before it is cleared.
                mPopupForm.UnregisterPopupControlHandle(mListHandle);
            }
            mListHandle = IntPtr.Zero;
        }
    }
}
