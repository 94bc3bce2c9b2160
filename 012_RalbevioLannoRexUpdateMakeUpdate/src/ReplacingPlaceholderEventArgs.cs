/*
 * Event data carrying an index and the ActionBuilder meant to replace a placeholder at that index;
 * both are set once in the constructor and exposed read-only.
 */
#region Using Directives

using System;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class ReplacingPlaceholderEventArgs : EventArgs
	{
		private int mIndex;
		private Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder mNewBuilder;

		public ReplacingPlaceholderEventArgs(int index, Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder newBuilder)
		{
			mIndex = index;
			mNewBuilder = newBuilder;
		}

		public int Index
		{
			get { return mIndex; }
		}

		public Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder NewBuilder
		{
			get { return mNewBuilder; }
		}
	}
}
