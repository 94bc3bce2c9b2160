using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.Linq;
using Newtonsoft.Json;
using Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks
{
    /// <summary>
    /// CLI Task for uploading to the update server 
    /// </summary>
    internal class CLIPublishTask : BackgroundTask
    {
        /// <summary>
        /// Publishes the package built by BuildUpdateTask, which is read from the shared
        /// "BuiltUpdateInfo" property.
        /// </summary>
        private readonly Guid mAppId;
        private readonly Guid mCLIToken;
        private readonly string mUsername;
        private readonly List<string> mAccessLists;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLIPublishTask"/> class.
        /// </summary>
        /// <param name="appId">The local app id we get from previous tasks (Project should contain the app id).</param>
        /// <param name="cliToken">The CLI token we get from previous task.</param>
        /// <param name="username">The email of the user we will upload the app for error reporting on the server.</param>
        public CLIPublishTask(Guid appId, Guid cliToken, string username, List<string> accessLists = null)
        : base(Resources.CLIPublishTask_Title, true)
        {
            this.mAppId = appId;
            this.mCLIToken = cliToken;
            this.mUsername = username;
            this.mAccessLists = accessLists;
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
        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
        {
            this.ReportProgress(-1); // indeterminate progress because the progress bar will be set to marquee mode
            log.WriteLine("Publishing update to server...");

            // A missing key throws here. A value of another type becomes null and is passed on to
            // the server call.
            var buildInfo = properties["BuiltUpdateInfo"] as BuiltUpdateInfo;

            // for uploading to the server, we need access list
            List<string> accessLists = this.mAccessLists;
            // Access lists in the shared properties take precedence over the ones given to the task.
            if (properties.ContainsKey("AccessLists")) accessLists = (List<string>)properties["AccessLists"];

            // Cancellation is not checked during the upload.
            var cliJsonResponse = ServerLoginManager.BuilderServer.PublishPackageForCLI(mAppId, mUsername, mCLIToken, buildInfo, accessLists);

            // A server rejection throws with the server's message, so the task ends Failed with it
            // as its Error.
            if (cliJsonResponse.Result)
            {
                log.WriteLine("Publish successful");
                return true;
            }
            else
            {
                log.WriteLine("Publish failed");
                log.WriteLine(cliJsonResponse.Message);
                throw new InvalidOperationException(cliJsonResponse.Message);
            }
        }
    }
}
