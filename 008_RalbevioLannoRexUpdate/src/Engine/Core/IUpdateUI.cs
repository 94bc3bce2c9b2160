using System;

namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// The window (or other front end) that shows an update while the engine applies it. The engine
	/// opens it, reports progress through <see cref="Update"/>, ends it with <see cref="Finish"/> and
	/// closes it; the UI asks the engine to cancel, pause or resume through its events.
	/// </summary>
	public interface IUpdateUI
	{
		event EventHandler Closed;

		event EventHandler RequestCancel;

		event EventHandler RequestPause;

		event EventHandler RequestResume;

		void Open(UpdateUIContext context);

		void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum);

		void Finish(UpdateResult result, string description, Exception updateError);

		YesNoResponse ShowYesNoPrompt(string message);

		void Close();
	}

	/// <summary>
	/// Where the update being shown stands in a chain of updates applied one after another.
	/// </summary>
	[Serializable]
	public struct UpdateUIContext
	{
		private readonly int mChainedUpdateIndex;
		private readonly int mChainedUpdateCount;

		public UpdateUIContext(int chainedUpdateIndex, int chainedUpdateCount)
		{
			mChainedUpdateIndex = chainedUpdateIndex;
			mChainedUpdateCount = chainedUpdateCount;
		}

		public int ChainedUpdateIndex
		{
			get { return mChainedUpdateIndex; }
		}

		public int ChainedUpdateCount
		{
			get { return mChainedUpdateCount; }
		}
	}

	/// <summary>
	/// What the update UI should let the user do.
	/// </summary>
	[Serializable]
	public enum UpdateUIState
	{
		/// <summary>The package is being extracted; the actions have not started.</summary>
		NotStarted,
		/// <summary>The actions are running and may be paused or cancelled.</summary>
		Running,
		/// <summary>The update is paused.</summary>
		Paused,
		/// <summary>Work is going on that cannot be cancelled, such as a rollback.</summary>
		Busy
	}

	/// <summary>
	/// The phase of the update that the engine is in.
	/// </summary>
	[Serializable]
	public enum UpdateState
	{
		None,
		Extracting,
		ExecutingCritical,
		ExecutingNonCritical,
		PreparingRollback,
		ExecutingRollback
	}

	/// <summary>
	/// How an update ended.
	/// </summary>
	[Serializable]
	public enum UpdateResult
	{
		Success,
		Cancelled,
		Failed
	}

	[Serializable]
	public enum YesNoResponse
	{
		Yes,
		No
	}
}
