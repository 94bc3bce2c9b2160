/*
 * Keeps an ordered list of cultures in which no two entries share a name, compared
 * case-insensitively. Entries added through Add or Insert must also appear in a static set of
 * allowed cultures. The public collection passes a private list to its base constructor, so the
 * inherited Add, Insert, Remove and indexer calls run through that list's checks. ResetCultures
 * loads the allowed set, which all instances share, and must run before the first insert because
 * Insert loops over that set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Collections;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="This class is instantiated via reflection.")]
    internal class CultureInfoCollection : Collection<CultureInfo>
    {
        /// <summary>
        /// The CultureList becomes the backing store, so every insertion made through the inherited
        /// members goes through its duplicate and allowed-culture checks.
        /// </summary>
        internal CultureInfoCollection() : base(new CultureList())
        { }

        /// <summary>
        /// Looks up a culture by name string, so no CultureInfo instance is needed; "de-DE" and
        /// "DE-de" match. An empty collection returns false.
        /// </summary>
        internal bool Contains(string name)
        {
            for (int i = this.Items.Count - 1; i >= 0; i--)
            {
                if (string.Compare(this.Items[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the allowed set used by every instance; cultures already stored are not checked
        /// again against the new set.
        /// </summary>
        internal static void ResetCultures()
        {
            CultureList.ResetCultures();
        }

        [PreserveVisibleNames]
        [Serializable]
        private class CultureList : IList<CultureInfo>
        {
            /// <summary>
            /// Static, so one allowed set serves every list; it stays null until ResetCultures
            /// assigns it.
            /// </summary>
            private static CultureInfo[] mAllowedCultures;
            private List<CultureInfo> mCultures;

            public CultureList()
            {
                mCultures = new List<CultureInfo>();
            }

            internal static void ResetCultures()
            {
                mAllowedCultures = Ralbevio.LannoRex.Update.MakeUpdate.UpdateProject.GetSupportedCultures();
            }

            #region IList<CultureInfo> Members

            /// <summary>
            /// Matches on Name rather than on reference, so two separate CultureInfo objects for
            /// "en-US" count as the same item. The scan starts at the last entry, and a null item
            /// returns -1.
            /// </summary>
            public int IndexOf(CultureInfo item)
            {
                if (item != null)
                {
                    string name = item.Name;
                    for (int i = mCultures.Count - 1; i >= 0; i--)
                    {
                        if (string.Compare(mCultures[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                            return i;
                    }
                }
                return -1; // item not found
            }

            /// <summary>
            /// Checks run in this order: null, then duplicate name, then membership in the allowed
            /// set. The item is stored only inside the loop on a name match, so leaving the loop
            /// means the culture is unsupported. List.Insert checks the index range.
            /// </summary>
            public void Insert(int index, CultureInfo item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                if (this.IndexOf(item) != -1)
                    throw new ArgumentException(Properties.Resources.ArgumentException_DuplicateCulture, "item");
                // ensure supported culture
                foreach (CultureInfo info in mAllowedCultures)
                {
                    if (string.Compare(item.Name, info.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        mCultures.Insert(index, item);
                        return;
                    }
                }
                throw new ArgumentException(Properties.Resources.ArgumentException_UnsupportedLanguage);
            }

            public void RemoveAt(int index)
            {
                mCultures.RemoveAt(index);
            }

            public CultureInfo this[int index]
            {
                get
                {
                    return mCultures[index];
                }
                set
                {
                    // If the same name is already at this slot, the setter returns without storing
                    // the new object, so the existing instance stays. The same name at any other
                    // slot throws.
                    int pos = this.IndexOf(value);
                    if (pos == index)
                        return;
                    if (pos != -1)
                        throw new ArgumentException(Properties.Resources.ArgumentException_DuplicateCulture, "value");
                    mCultures[index] = value;
                }
            }

            #endregion

            #region ICollection<CultureInfo> Members

            /// <summary>
            /// Appends by inserting at the current count, so Add gets the same checks as Insert.
            /// </summary>
            public void Add(CultureInfo item)
            {
                this.Insert(mCultures.Count, item);
            }

            public void Clear()
            {
                mCultures.Clear();
            }

            public bool Contains(CultureInfo item)
            {
                return (this.IndexOf(item) != -1);
            }

            public void CopyTo(CultureInfo[] array, int arrayIndex)
            {
                mCultures.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return mCultures.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Removes by name, so a different CultureInfo instance with a matching name removes
            /// the stored entry. Returns false when no name matches.
            /// </summary>
            public bool Remove(CultureInfo item)
            {
                int pos = this.IndexOf(item);
                if (pos != -1)
                {
                    mCultures.RemoveAt(pos);
                    return true;
                }
                return false;
            }

            #endregion

            #region IEnumerable<CultureInfo> Members

            public IEnumerator<CultureInfo> GetEnumerator()
            {
                return mCultures.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return mCultures.GetEnumerator();
            }

            #endregion
        }
   }
}
