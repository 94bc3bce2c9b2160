using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Represents a <see cref="BackgroundTask"/> that builds an update.
    /// </summary>
    internal class BuildUpdateTask : BackgroundTask {
        private readonly ResolveEventHandler mResolveHandler;
        private readonly ForceElevationMode mForceElevationMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildUpdateTask"/> class.
        /// </summary>
        /// <param name="resolveHandler">The event handler class to handle loading the assembly to bootstrap an application.</param>
        /// <param name="forceElevationMode">Forces an applcation to run elevated.</param>
        public BuildUpdateTask(ResolveEventHandler resolveHandler, ForceElevationMode forceElevationMode)
        : base(Properties.Resources.BuildUpdateTask_Title, true) {
            this.mResolveHandler = resolveHandler;
            this.mForceElevationMode = forceElevationMode;
        }

        /// <summary>
        /// Performs the operation for this task.
        /// </summary>
        /// <param name="project">The project whose data should be used as a base to build from.</param>
        /// <param name="properties">A dictionary that contains task properties that can be passed from another task.</param>
        /// <param name="log">An object to write log to.</param>
        /// <returns>
        /// <see langword="true"/> if the operation was completed; <see langword="false"/> if the operation was canceled.
        /// </returns>
        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            var progressEvent = new ProgressChangedEventHandler((sender, e) => {
                this.ReportProgress(e.ProgressPercentage);
            });

            var writeOutputTextEvent = new EventHandler<WriteOutputTextEventArgs>((sender, e) => {
                log.WriteLine(e.Message);
            });

            // An earlier step must put a Version under "UpdateVersion". A missing key or a wrong
            // type throws here, and that is recorded as a failure of this critical task.
            var updateVersion = (Version)properties["UpdateVersion"];

            // report indeterminate progress (progress bar will be set to marquee mode) until we get a valid value
            this.ReportProgress(-1);

            // get the current project info for the build completion event
            properties["ProjectCopyData"] = ProjectCopyInfo.GetProjectData(project);

            // The handlers are subscribed inside the try block so the finally always detaches them
            // from the project, which outlives this task.
            try {
                // asynchronous build task, so subscribe to events
                project.AsyncProgressChanged += progressEvent;
                project.WriteOutputText += writeOutputTextEvent;

                this.CheckCancel();

                // The build polls this callback to learn about a cancel while it runs.
                CancelCheckCallback checkCancel = () => { return this.IsCanceled; };
                // Only the presence of the "IsCLIBuild" key matters; its value is ignored.
                BuiltUpdateInfo buildInfo = project.BuildUpdatePackage(updateVersion, project.IsTest, project.AllowChaining, mForceElevationMode, checkCancel, mResolveHandler, properties.ContainsKey("IsCLIBuild"));

                // CLI publish should use build info for remote server IO
                properties["BuiltUpdateInfo"] = buildInfo;

                // A cancel that arrives after the build still leaves BuiltUpdateInfo stored, but
                // the task ends as Canceled.
                this.CheckCancel();
                return true;
            }
            finally {
                // unsubscribe the events
                project.AsyncProgressChanged -= progressEvent;
                project.WriteOutputText -= writeOutputTextEvent;
            }
        }
    }
}
