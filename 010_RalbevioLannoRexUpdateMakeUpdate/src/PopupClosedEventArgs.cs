/*
 * Event data for a closed popup, holding the close reason passed to the constructor as a read-only
 * property.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class PopupClosedEventArgs : EventArgs
    {
        private PopupCloseReason mReason;

        public PopupClosedEventArgs(PopupCloseReason reason)
        {
            mReason = reason;
        }

        public PopupCloseReason Reason
        {
            get{ return mReason; }
        }
    }
}
