namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Holds a one-way cancel flag shared by all tasks of a run. Its Lock object also guards task
    /// state changes in BackgroundTask.
    /// </summary>
    class BackgroundThreadManager {
        private readonly object mLock;
        private volatile bool mIsCanceled;

        public BackgroundThreadManager() {
            this.mLock = new object();
        }

        public bool IsCanceled {
            get {
                lock (this.mLock) {
                    return this.mIsCanceled;
                }
            }
        }

        public object Lock {
            get {
                return this.mLock;
            }
        }

        /// <summary>
        /// Nothing resets the flag, so a run needs a new manager after it is canceled. It is set
        /// without the lock: the window's thread calls this while a task may hold the lock and
        /// wait for that thread to show its state change.
        /// </summary>
        public void Cancel() {
            this.mIsCanceled = true;
        }
    }
}
