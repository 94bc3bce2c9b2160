namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A value shown in a list or combo box under its own text.
	/// </summary>
	internal class SimpleValueTypeListItem<T>
	{
		private T mValue;
		private string mText;

		public SimpleValueTypeListItem(T value, string text)
		{
			mValue = value;
			mText = text;
		}

		public T Value
		{
			get { return mValue; }
		}

		public string Text
		{
			get { return mText; }
		}

		public override string ToString()
		{
			return mText;
		}

		/// <summary>
		/// Equal to an item of the same value and to the value itself, so that a combo box's
		/// SelectedItem can be set to the value.
		/// </summary>
		public override bool Equals(object obj)
		{
			SimpleValueTypeListItem<T> item = obj as SimpleValueTypeListItem<T>;
			return Equals(mValue, (item != null) ? (object)item.mValue : obj);
		}

		public override int GetHashCode()
		{
			return (mValue == null) ? 0 : mValue.GetHashCode();
		}
	}
}
