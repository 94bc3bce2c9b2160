/*
 * Event data that pairs a frame with the AnimationData it came from, so handlers can tell when a
 * frame belongs to data that has since been replaced.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class AnimationEventArgs<T> : EventArgs
		where T : class
	{
		private AnimationData<T> mAnimation;
		private T mFrame;

		public AnimationEventArgs(AnimationData<T> animation, T frame)
		{
			mAnimation = animation;
			mFrame = frame;
		}

		public AnimationData<T> Animation
		{
			get
			{
				return mAnimation;
			}
		}

		public T Frame
		{
			get
			{
				return mFrame;
			}
		}
	}
}
