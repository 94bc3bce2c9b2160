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
	}
}
