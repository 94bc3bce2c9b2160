/*
 * Runs tasks one at a time off the caller's thread, across all instances, through static state
 * guarded by lockObject. Enqueue binds the instance's Task override to a delegate. If nothing is
 * running, it starts the delegate with BeginInvoke; otherwise it appends the delegate to the
 * shared queue. When a task ends, TaskCallback calls NextTask, which starts the next queued
 * delegate, or clears busy and wakes WaitUntilIdle waiters.
 */
using System;
using System.Collections;

namespace Ralbevio.AspNet.ReportingUI
{
    /// <summary>
    /// Enforces non-blocking, sequential calls to a given delegate
    /// </summary>
    public abstract class TaskQueue
    {
        #region Data

        private static Queue mQueue = new Queue();

        /// <summary>
        /// True from the start of a task until NextTask finds the queue empty.
        /// </summary>
        private static bool busy = false;

        private static object lockObject = new object();

        #endregion //Data

        #region Tuneables

        public delegate void TaskDelegate();

        protected abstract void Task();

        #endregion

        public object UserData { get; protected set; }
        public TaskDelegate TaskDlgt { get; private set; }


        #region Operations

        public TaskQueue(object Data)
        {   
            this.UserData = Data;
        }

        //Enqueue a TaskDelegate
        public void Enqueue()
        {
            // Each call replaces TaskDlgt, so the property holds only this instance's latest
            // delegate.
            this.TaskDlgt =  new TaskDelegate(Task);

            lock (lockObject)
            {
                // The check and the enqueue happen under one lock, so NextTask cannot clear busy
                // in between and leave this delegate queued with nothing to start it.
                if (busy)
                {
                    mQueue.Enqueue(TaskDlgt);
                }
                else
                {
                    busy = true;
                    TaskDlgt.BeginInvoke(new AsyncCallback(TaskCallback), TaskDlgt);
                }
            }
        }

        void NextTask()
        {
            lock (lockObject)
            {
                if (mQueue.Count > 0)
                {
                    TaskDelegate td = (TaskDelegate)(mQueue.Dequeue());
                    // busy stays true across the handover, so a concurrent Enqueue queues behind
                    // this task.
                    td.BeginInvoke(new AsyncCallback(TaskCallback), td);
                }
                else
                {
                    busy = false;
                    // Wakes threads blocked in WaitUntilIdle.
                    System.Threading.Monitor.PulseAll(lockObject);
                }
            }
        }

        /// <summary>
        /// Waits until every queued task has run, or the timeout has passed.
        /// </summary>
        internal static void WaitUntilIdle(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (lockObject)
            {
                TimeSpan left;
                // Remaining time is recomputed each pass. With a 10 s timeout, a wake after 4 s
                // while still busy waits at most 6 s more.
                while (busy && (left = end - DateTime.UtcNow) > TimeSpan.Zero)
                    System.Threading.Monitor.Wait(lockObject, left);
            }
        }

        public void Clear()
        {           
            lock (lockObject)
            {
                // A task already running is unaffected. Finish calls this so stale queued reports
                // are dropped before the final one.
                mQueue.Clear();
            }
        }

        void TaskCallback(IAsyncResult ar)
        {
            TaskDelegate dlgt = (TaskDelegate)ar.AsyncState;

            if (dlgt.Equals(this.TaskDlgt))
                dlgt.EndInvoke(ar);      

            // Runs when each task completes and chains to the next, so tasks never overlap.
            NextTask();
        }

        #endregion //Operations
    }
}
