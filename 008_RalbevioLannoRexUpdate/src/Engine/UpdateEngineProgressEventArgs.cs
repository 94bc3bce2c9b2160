using System;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Progress of a running update. <see cref="PauseState"/> is NoPause for ordinary progress, and
	/// Paused or Running when the update stops for a pause or goes on after it.
	/// </summary>
	[Serializable]
	public class UpdateEngineProgressEventArgs : EventArgs
	{
		private readonly int mProgressValue;
		private readonly int mMaximumValue;
		private readonly string mProgressDescription;
		private readonly PauseState mPauseState;
		private readonly UpdateState mUpdateState;

		public UpdateEngineProgressEventArgs(int progressValue, int maximumValue, string progressDescription, PauseState pauseState, UpdateState updateState)
		{
			mProgressValue = progressValue;
			mMaximumValue = maximumValue;
			mProgressDescription = progressDescription;
			mPauseState = pauseState;
			mUpdateState = updateState;
		}

		public int ProgressValue
		{
			get { return mProgressValue; }
		}

		public int MaximumValue
		{
			get { return mMaximumValue; }
		}

		public string ProgressDescription
		{
			get { return mProgressDescription; }
		}

		public PauseState PauseState
		{
			get { return mPauseState; }
		}

		public UpdateState UpdateState
		{
			get { return mUpdateState; }
		}
	}

	public enum PauseState
	{
		NoPause,
		Running,
		Paused
	}

	/// <summary>
	/// How much of an error the error window shows.
	/// </summary>
	public enum ErrorDisplayLevel
	{
		ShowExceptionMessage,
		All
	}
}
