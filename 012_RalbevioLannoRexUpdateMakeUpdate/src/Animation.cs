/*
 * A frame animation driven by a background thread. The thread ticks every 50 ms and raises Animate
 * on the owner's UI thread. The thread waits on mWaitEvent, which is set only while it is not
 * stopped and the data has more than one frame. Otherwise the thread blocks for up to 30 seconds
 * before checking again. The owner is held through a WeakReference, and the loop ends once the
 * owner is collected or disposed or Dispose is called. mLock guards the frame state, which is
 * shared between the thread, the Data setter and CurrentFrame.
 */
using System;
using System.Threading;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class Animation<T> : IDisposable
		where T : class
	{
		private const int Delay = 50;

		private WeakReference mOwner;
		private AnimationData<T> mData;
		private int mFrame;
		private int mCurrentFrameDelay;
		private Boolean mIsStopped;
		private ManualResetEvent mWaitEvent;
		private Object mLock;

		public Animation(IAnimationContainer owner)
		{
			mOwner = new WeakReference(owner);

			mLock = new Object();
			mWaitEvent = new ManualResetEvent(false);

			Thread thread = new Thread(new ThreadStart(animate));
			thread.IsBackground = true;

			thread.Start();
		}

		~Animation()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		private void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				lock (mLock)
				{
					mIsStopped = true;
					// Setting the event wakes a waiting thread, so it sees mIsStopped and leaves
					// its loop.
					mWaitEvent.Set();
				}
			}
			else
			{
				Object thisLock = mLock;
				ManualResetEvent localWaitEvent = mWaitEvent;

				if (thisLock != null && localWaitEvent != null)
				{
					lock (thisLock)
					{
						mIsStopped = true;
						localWaitEvent.Set();
					}
				}
			}
		}

		public AnimationData<T> Data
		{
			get
			{
				return mData;
			}
			set
			{
				if (value != mData)
				{
					lock (mLock)
					{
						if (value != mData)
						{
							mData = value;
							// Replacing the data restarts at frame 0 with no delay built up.
							mFrame = 0;
							mCurrentFrameDelay = 0;

							if (!mIsStopped && value != null && value.FrameCount > 1) mWaitEvent.Set();
							else mWaitEvent.Reset();
						}
					}
				}
			}
		}

		public T CurrentFrame
		{
			get
			{
				lock (mLock)
				{
					if (mData != null && mData.FrameCount > 0) return mData.GetFrame(mFrame);

					return null;
				}
			}
		}

		private void animate()
		{
			while (true)
			{
				mWaitEvent.WaitOne(30000, true);

				lock (mLock)
				{
					IAnimationContainer container = mOwner.Target as IAnimationContainer;

					if (mIsStopped || container == null || container.IsDisposed) break;

					if (mData != null && mData.FrameCount > 1)
					{
						// The delay builds up in 50 ms steps. With a FrameDelay of 120, the frame
						// advances on the third tick (150 ms ≥ 120).
						mCurrentFrameDelay += Delay;

						if (mCurrentFrameDelay >= mData.FrameDelay)
						{
							mFrame++;

							if (mFrame >= mData.FrameCount) mFrame = 0;

							mCurrentFrameDelay = 0;

							try
							{
								AnimationEventArgs<T> args = new AnimationEventArgs<T>(mData, mData.GetFrame(mFrame));

								if (container.SupportsInvoke)
								{
									try
									{
										if (container.InvokeRequired) container.BeginInvoke((RaiseAnimateCallback)raiseAnimate, new Object[] { args });
										else raiseAnimate(args);
									}
									catch (InvalidOperationException)
									{
									}
								}
							}
							catch (ObjectDisposedException)
							{
								break;
							}
						}
					}

				}

				Thread.Sleep(Delay);
			}
		}

		private void raiseAnimate(AnimationEventArgs<T> e)
		{
			IAnimationContainer container = mOwner.Target as IAnimationContainer;

			lock (mLock)
			{
				// The check e.Animation == mData drops frames that were queued before Data was
				// replaced.
				if (!mIsStopped && container != null && !container.IsDisposed && container.Visible && e.Animation == mData) OnAnimate(e);
			}
		}

		private void OnAnimate(AnimationEventArgs<T> e)
		{
			EventHandler<AnimationEventArgs<T>> handler = Animate;
			if (handler != null) handler(this, e);
		}

		private delegate void RaiseAnimateCallback(AnimationEventArgs<T> e);

		public event EventHandler<AnimationEventArgs<T>> Animate;
	}
}
