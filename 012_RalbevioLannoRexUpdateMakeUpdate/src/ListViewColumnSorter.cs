/*
 * Compares two ListView items by the sub-item in a chosen column, so it can serve as a list view's
 * item sorter. When both sub-items carry tags, tags that implement IComparable are compared by
 * their own order and other tags case-insensitively. Without tags on both, the sub-item text is
 * compared case-insensitively under the current culture. The result is negated for Descending and
 * forced to zero for None, which is the initial order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class ListViewColumnSorter : IComparer
    {
        public ListViewColumnSorter()
        {
            this.OrderOfSort = SortOrder.None;
            this.ObjectCompare = new CaseInsensitiveComparer(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Arguments are cast directly, so anything but a ListViewItem throws, and ColumnToSort
        /// must be a valid sub-item index in both items.
        /// </summary>
        public Int32 Compare(Object x, Object y)
        {
            Int32 compareResult;
            ListViewItem listviewX = (ListViewItem)x;
            ListViewItem listviewY = (ListViewItem)y;

            ListViewItem.ListViewSubItem subItemX = listviewX.SubItems[this.ColumnToSort];
            ListViewItem.ListViewSubItem subItemY = listviewY.SubItems[this.ColumnToSort];
            // Tags are used only when both are set, so numeric tags 9 and 10 sort as 9 then 10,
            // while the texts "10" and "9" would sort "10" first.
            if (subItemX.Tag != null && subItemY.Tag != null)
            {
                IComparable tagX = subItemX.Tag as IComparable;
                IComparable tagY = subItemY.Tag as IComparable;
                if (tagX != null && tagY != null)
                {
                    compareResult = tagX.CompareTo(tagY);
                }
                else
                {
                    compareResult = this.ObjectCompare.Compare(subItemX.Tag, subItemY.Tag);
                }
            }
            else
            {
                compareResult = this.ObjectCompare.Compare(subItemX.Text, subItemY.Text);
            }

            if (this.OrderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (this.OrderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
            }
            else
            {
                // With no order, every pair compares equal, so no order is imposed.
                return 0;
            }
        }

        public Int32 SortColumn
        {
            set
            {
                this.ColumnToSort = value;
            }

            get
            {
                return this.ColumnToSort;
            }
        }

        public SortOrder Order
        {
            set
            {
                this.OrderOfSort = value;
            }

            get
            {
                return this.OrderOfSort;
            }
        }

        private Int32 ColumnToSort;
        private SortOrder OrderOfSort;
        private CaseInsensitiveComparer ObjectCompare;
    }
}
