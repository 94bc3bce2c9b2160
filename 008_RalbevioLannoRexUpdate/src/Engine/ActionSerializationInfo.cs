namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// What is stored with an action besides its properties: its description and its condition.
	/// </summary>
	public class ActionSerializationInfo
	{
		private readonly string mDescription;
		private readonly bool mUseCondition;
		private readonly string mCondition;

		public ActionSerializationInfo(string description, bool useCondition, string condition)
		{
			mDescription = description;
			mUseCondition = useCondition;
			mCondition = condition;
		}

		public string Description
		{
			get { return mDescription; }
		}

		public bool UseCondition
		{
			get { return mUseCondition; }
		}

		public string Condition
		{
			get { return mCondition; }
		}
	}
}
