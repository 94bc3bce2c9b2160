/*
 * Saves the project after publishing. It is pushed to the server when any publish location is the
 * server location and a server session exists. Otherwise it is written to its save location, if it
 * has one.
 */
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Saves the project after publishing (it keeps a copy of each location's Director.Xml) and,
    /// for a project of the LannoRex server, pushes it to the server.
    /// </summary>
    internal class PublishAupTask : BackgroundTask {
        public PublishAupTask()
        : base(Resources.PublishAupTask_Name, false) {
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            bool isServerProject = false;
            // One matching location is enough; the loop does nothing except set the flag.
            foreach (PublishLocation location in project.PublishLocations) {
                if (location.RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION)
                    isServerProject = true;
            }

            if (isServerProject && ServerLoginManager.BuilderServer != null) {
                log.WriteLine(Resources.PublishAupTask_Log_Pushing);
                // Blocks until the push completes. A false result throws with the server's
                // message, which fails the task.
                ServerApi.ServerApiResponse<bool> result = ServerLoginManager.BuilderServer.SaveProjectAsync(project).Result;
                if (!result.Result)
                    throw new System.InvalidOperationException(result.Message);
            }
            else if (!string.IsNullOrEmpty(project.SaveLocation)) {
                log.WriteLine(Resources.PublishAupTask_Log_Saving);
                project.SaveUpdateProject(project.SaveLocation);
            }
            return true;
        }
    }
}
