/*
 * Wraps a background task and keeps the property dictionary it runs with. On Dispose, that
 * dictionary goes to a callback if the task reached Complete. The caller runs the wrapper exposed
 * by Task, then disposes the loader to receive the results.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Utility class to perform long-running task and return cached files to publish from
    /// </summary>
    class UpdateFileCacheLoader : IDisposable
    {
        //wraps the inner task and captures its properties
        class WrapperTask : BackgroundTask
        {
            private UpdateFileCacheLoader mLoader;
            private BackgroundTask mInnerTask;

            /// <summary>
            /// The wrapper takes the inner task's name and critical flag, so it is reported like
            /// the task it wraps.
            /// </summary>
            public WrapperTask(UpdateFileCacheLoader loader, BackgroundTask innerTask)
                : base(innerTask.Name, innerTask.IsCritical)
            {
                mLoader = loader;
                mInnerTask = innerTask;
            }

            /// <summary>
            /// Runs the inner task directly and then stores the reference to the properties
            /// dictionary on the loader, which is how the results reach Dispose. The inner task's
            /// result is returned unchanged.
            /// </summary>
            protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
            {
                //perform the task
                bool result = PerformTaskDirect(mInnerTask, log);

                //update the properties
                mLoader.mProperties = properties;

                return result;
            }
        }

        BackgroundTask mTask;
        Action<Dictionary<object, object>> mFinishedCallback;
        Dictionary<object, object> mProperties;

        public UpdateFileCacheLoader(BackgroundTask task, Action<Dictionary<object, object>> finishedCallback)
        {
            mTask = new WrapperTask(this, task);
            mFinishedCallback = finishedCallback;
        }

        public BackgroundTask Task
        {
            get
            {
                return mTask;
            }
        }

        public void Dispose()
        {
            // The callback is skipped unless the task completed. It receives whatever PerformCore
            // stored, which stays null if PerformCore never ran.
            if (mTask.State == BackgroundTaskState.Complete)
                mFinishedCallback(mProperties);
        }
    }
}
