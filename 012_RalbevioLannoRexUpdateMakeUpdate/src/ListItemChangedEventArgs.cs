using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Names the item of a list whose state changed.
	/// </summary>
	internal class ListItemChangedEventArgs : EventArgs
	{
		private object mItem;

		public ListItemChangedEventArgs(object item)
		{
			mItem = item;
		}

		public object Item
		{
			get { return mItem; }
		}
	}
}
