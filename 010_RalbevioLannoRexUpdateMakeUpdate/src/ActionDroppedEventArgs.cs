/*
 * Event data for a dropped action: its Type and the index it was dropped at, both set in the
 * constructor and read-only afterwards.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class ActionDroppedEventArgs : EventArgs
    {
        private Type mActionType;
        private int mDropIndex;

        public ActionDroppedEventArgs(Type actionType, int dropIndex)
        {
            mActionType = actionType;
            mDropIndex = dropIndex;
        }

        public Type ActionType
        {
            get { return mActionType; }
        }

        public int DropIndex
        {
            get { return mDropIndex; }
        }
    }
}
