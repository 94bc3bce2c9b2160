using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// Tells which listed update a check has found in which state.
	/// </summary>
	internal class UpdateStateUpdatedEventArgs : EventArgs
	{
		public UpdateStateUpdatedEventArgs(int index, UpdateDirectoryUpdate update, PublishedUpdateState state)
		{
			Index = index;
			Update = update;
			State = state;
		}

		public int Index { get; private set; }

		public UpdateDirectoryUpdate Update { get; private set; }

		public PublishedUpdateState State { get; private set; }
	}
}
