/*
 * Binding list of assembly references that throws on null and silently drops any item equal to one
 * already present. It records whether its contents changed since the last MarkClean: each accepted
 * insert, replacement or removal sets the flag, and a clear sets it according to whether anything
 * was removed.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Serializable()]
    internal class AssemblyReferenceCollection : BindingList<AssemblyReference>
    {
        private bool mIsDirty;

        public AssemblyReferenceCollection()
            : base()
        {
        }

        internal bool IsDirty
        {
            get { return this.mIsDirty; }
        }

        internal void MarkClean()
        {
            this.mIsDirty = false;
        }

        protected override void InsertItem(int index, AssemblyReference item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Contains uses AssemblyReference.Equals, so a reference with a matching assembly name
            // is ignored and the dirty flag is not touched.
            if (this.Contains(item))
                return;

            base.InsertItem(index, item);

            this.mIsDirty = true;
        }

        protected override void SetItem(int index, AssemblyReference item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // A replacement equal to any item already in the list, including the one at index, is
            // ignored.
            if (this.Contains(item))
                return;

            base.SetItem(index, item);

            this.mIsDirty = true;
        }

        protected override void ClearItems()
        {
            int oldCount = this.Count;

            base.ClearItems();

            // The flag is assigned, not accumulated: clearing 3 items sets it true, and clearing
            // an empty list sets it false.
            this.mIsDirty = oldCount > 0;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            this.mIsDirty = true;
        }
    }
}
