/*
 * Records a move out of one action build list: that list's index, the moved item indexes, and the
 * application drag id read at construction.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal struct ActionBuildListMoveInfo
    {
        private int mSourceListIndex;
        private int[] mSourceIndexes;
        private Guid mDragId;

        public int SourceListIndex
        {
            get { return mSourceListIndex; }
        }

        public int[] GetSourceIndexes()
        {
            return (int[])((ICloneable)mSourceIndexes).Clone();
        }

        internal Guid DragId
        {
            get { return mDragId; }
        }

        public ActionBuildListMoveInfo(int sourceListIndex, int[] sourceIndexes)
        {
            mSourceListIndex = sourceListIndex;
            mSourceIndexes = sourceIndexes;
            mDragId = DragUtility.ApplicationDragId;
        }
    }
}
