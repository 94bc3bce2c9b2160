namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {

  using Properties;

  using System;
  using System.Threading;
  using System.ComponentModel;

  /// <summary>
  /// Debounces an event: each call restarts the delay, and only the last sender and args are
  /// raised, once, on the context captured at construction.
  /// </summary>
  internal sealed class DelayedEvent<TArgs> : IDisposable where TArgs : EventArgs {

    private object mLock;
    private TimeSpan mDelay;
    private Delegate mFinalHandler;
    private AsyncOperation mAsyncOperation;
    private Timer mTimer;
    private SendOrPostCallback mTimerElapsed;
    private object mSender;
    private TArgs mEventArgs;
    private bool mEventReady;
    private bool mDisposed;

    /// <summary>
    /// Creates a new instance with the final event handler delegate and delay.
    /// </summary>
    /// <param name="finalHandler">The final event handler delegate that should be called after the delay</param>
    /// <param name="millisecondDelay">The delay in milliseconds</param>
    public DelayedEvent(EventHandler<TArgs> finalHandler, int millisecondDelay)
      : this(finalHandler, TimeSpan.FromMilliseconds(millisecondDelay)) { }

    /// <summary>
    /// Creates a new instance with the final event handler delegate and delay.
    /// </summary>
    /// <param name="finalHandler">The final event handler delegate that should be called after the delay</param>
    /// <param name="delay">The delay</param>
    public DelayedEvent(EventHandler<TArgs> finalHandler, TimeSpan delay) {
      if (finalHandler == null) {
        throw new ArgumentNullException("finalHandler");
      }

      // Zero is allowed; the timer then fires as soon as possible after each call.
      if (delay < TimeSpan.FromMilliseconds(0)) {
        throw new ArgumentOutOfRangeException("delay", delay, Resources.ArgumentOutOfRangeException_DelayMustBeAtLeast0);
      }

      mLock = new object();
      mFinalHandler = finalHandler;
      mDelay = delay;
      // Captures the synchronization context of the constructing thread, so construct on the UI
      // thread to have the final handler run there.
      mAsyncOperation = AsyncOperationManager.CreateOperation(null);
      mTimerElapsed = new SendOrPostCallback(syncedTimerElapsed);
    }

    /// <summary>
    /// The event handler delegate to be subscribed to be debounced.  Whenever the delegate is called, it will reset the timer delay.
    /// </summary>
    /// <param name="sender">Event senser</param>
    /// <param name="e">Event args</param>
    public void Handler(object sender, TArgs e) {
      lock (mLock) {
        if (mDisposed) {
          return;
        }

        // create the timer if it hasnt been already
        if (mTimer == null) {
          // Created lazily, so an instance that never receives an event never owns a timer.
          mTimer = new Timer(new TimerCallback(mTimer_Elapsed));
        }

        // Each call overwrites the pending args; earlier ones in the same delay window are
        // dropped.
        mEventArgs = e;
        mSender = sender;
        mEventReady = true;

        // reset the timer delay
        mTimer.Change(mDelay, TimeSpan.FromMilliseconds(Timeout.Infinite));
      }
    }

    /// <summary>
    /// Call this method to clean up the underlying timer resources.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Implementation of IDisposable pattern
    /// </summary>
    /// <param name="disposing">true when called from Dispose()</param>
    private void Dispose(bool disposing) {
      if (disposing) {
        lock (mLock) {
          if (mTimer != null) {
            // Destroy the timer
            mTimer.Dispose();
            mTimer = null;
          }
        }

        // Set outside the lock, but the timer is already gone, so callbacks still queued see
        // either no pending work or this flag.
        mDisposed = true;
      }
    }

    /// <summary>
    /// Callback for the timer that was elapsed
    /// </summary>
    /// <param name="data"></param>
    private void mTimer_Elapsed(object data) {
      lock (mLock) {
        if (mDisposed) {
          return;
        }

        // this would only happen if the event handler was set to be hooked more than once.
        if (!mEventReady) {
          return;
        }

        // capture the EventArgs so we can clear them
        TArgs e = mEventArgs;
        object sender = mSender;

        // Cleared under the lock so a call arriving during the post starts a fresh burst.
        mSender = mEventArgs = null;
        mEventReady = false;

        // pass the EventArgs into the AsyncOperation delegate to be handed off to a callback thread
        mAsyncOperation.Post(mTimerElapsed, new AsyncCompletedEventArgs(null, false, new EventData(sender, e)));
      }
    }

    /// <summary>
    /// UserState data to be handed off to ThreadPool or other thread
    /// </summary>
    private class EventData {
      public object Sender;
      public TArgs E;
      public EventData(object sender, TArgs e) {
        Sender = sender;
        E = e;
      }
    }

    /// <summary>
    /// Callback from synchronization context
    /// </summary>
    /// <param name="data"></param>
    private void syncedTimerElapsed(object data) {
      EventData eventData = (EventData)((AsyncCompletedEventArgs)data).UserState;
      // DynamicInvoke wraps exceptions from the handler in TargetInvocationException.
      mFinalHandler.DynamicInvoke(eventData.Sender, eventData.E);
    }

  }

}
