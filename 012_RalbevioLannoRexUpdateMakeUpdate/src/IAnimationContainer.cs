using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A control that shows an <see cref="Animation{T}"/>: its frames are raised on the control's thread
	/// while it is visible and not disposed.
	/// </summary>
	internal interface IAnimationContainer : ISynchronizeInvoke
	{
		bool IsDisposed { get; }

		bool Visible { get; }

		/// <summary>
		/// Whether the control can be invoked yet (its window handle exists).
		/// </summary>
		bool SupportsInvoke { get; }
	}
}
