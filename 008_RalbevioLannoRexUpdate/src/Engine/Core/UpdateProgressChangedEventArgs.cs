using System;

namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// Progress that an action reports while it runs: a value out of a maximum, with a description.
	/// </summary>
	[Serializable]
	public class UpdateProgressChangedEventArgs : EventArgs
	{
		private readonly int mProgressValue;
		private readonly int mMaximumValue;
		private readonly string mDescription;

		public UpdateProgressChangedEventArgs(int progressValue, int maximumValue, string description)
		{
			mProgressValue = progressValue;
			mMaximumValue = maximumValue;
			mDescription = description;
		}

		public int ProgressValue
		{
			get { return mProgressValue; }
		}

		public int MaximumValue
		{
			get { return mMaximumValue; }
		}

		public string Description
		{
			get { return mDescription; }
		}
	}
}
