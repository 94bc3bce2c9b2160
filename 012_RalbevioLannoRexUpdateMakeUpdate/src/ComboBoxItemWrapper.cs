namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// An item of a combo box with a display name and a description (the item's tooltip).
	/// </summary>
	internal class ComboBoxItemWrapper<T>
	{
		private T mItem;

		public ComboBoxItemWrapper(T item)
		{
			mItem = item;
		}

		public T Item
		{
			get { return mItem; }
		}

		public virtual string DisplayName
		{
			get { return mItem.ToString(); }
		}

		public virtual string Description
		{
			get { return DisplayName; }
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
