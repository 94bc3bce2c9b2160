/*
 * Pairs a dragged action palette item with the DragUtility.ApplicationDragId value read when the
 * struct is built.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal struct ActionDragInfo
    {
        private Engine.Core.Design.ActionPaletteItem mPaletteItem;
        private Guid mDragId;

        public ActionDragInfo(Engine.Core.Design.ActionPaletteItem paletteItem)
        {
            // The Guid is copied into the field here, so later changes to ApplicationDragId leave
            // this value unchanged.
            mPaletteItem = paletteItem;
            mDragId = DragUtility.ApplicationDragId;
        }

        public Engine.Core.Design.ActionPaletteItem PaletteItem
        {
            get { return mPaletteItem; }
        }

        public Guid DragId
        {
            get { return mDragId; }
        }
    }
}
