using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.MSBuild;

[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]

namespace Ralbevio.LannoRex.Update.LannoRexUpdateCmd {
    /// <summary>
    /// Builds a project's update and publishes it to each location given (else to the project's
    /// active locations) through the editor's publish tasks, writing the log to the console.
    /// Exit code: 0 done, 1 the build or a publish failed, 2 a wrong command line.
    /// </summary>
    internal static class Program {
        [STAThread]
        private static int Main(string[] args) {
            CommandLineOptions options;
            try {
                options = CommandLineOptions.Parse(args);
            }
            catch (ArgumentException ex) {
                Console.WriteLine(ex.Message);
                Console.WriteLine(CommandLineOptions.Usage);
                return 2;
            }

            // A silent run writes the log only when it fails.
            BackgroundTaskLogger log = new BackgroundTaskLogger(null);
            if (!options.Silent) {
                log.LineWritten += (sender, e) => Console.WriteLine(e.Message);
            }
            bool done;
            try {
                done = Run(options, log);
            }
            catch (Exception ex) {
                log.WriteLine("Error: " + ex.Message);
                done = false;
            }
            if (!done && options.Silent) {
                Console.Write(log.GetText());
            }
            return done ? 0 : 1;
        }

        /// <summary>
        /// The editor's publish run (PublishProgressPage) with the command line's settings; it stops at
        /// the first task that does not complete.
        /// </summary>
        internal static bool Run(CommandLineOptions options, IUpdateLog log) {
            using (UpdateProject project = UpdateProject.LoadUpdateProject(options.ProjectFile, null)) {
                if (options.ActionBaseDirectory != null) project.ActionBaseDirectory = options.ActionBaseDirectory;
                if (options.SummaryFile != null) project.CurrentPlainSummary = File.ReadAllText(options.SummaryFile);
                if (options.CustomDataFile != null) project.CurrentCustomData = File.ReadAllText(options.CustomDataFile);
                if (options.IsTest.HasValue) project.IsTest = options.IsTest.Value;
                // The locations given stand for the project's own (which the file keeps only for the server).
                if (options.Locations.Count > 0) {
                    project.PublishLocations.Clear();
                    project.PublishLocations.AddRange(options.Locations);
                }
                List<PublishLocation> locations = project.PublishLocations.FindAll(l => l.IsActive);

                // Only the presence of "IsCLIBuild" counts (BuildUpdateTask).
                Dictionary<object, object> properties = new Dictionary<object, object> { { "IsCLIBuild", true } };
                List<BackgroundTask> tasks = new List<BackgroundTask>();
                if (!string.IsNullOrEmpty(project.PreBuildScript)) tasks.Add(new RunPreBuildScriptTask());
                if (options.Version != null) properties["UpdateVersion"] = options.Version;
                else tasks.Add(new SetUpdateVersionTask());

                if (options.TargetType == TargetType.All || options.TargetType == TargetType.Custom) {
                    project.Targets.Clear();
                    if (options.TargetType == TargetType.All) project.Targets.Add(TargetVersion.AllVersions);
                    foreach (Version version in options.CustomTargets) project.Targets.Add(new TargetVersion(version, false));
                }
                else if (options.TargetType == TargetType.Last || project.TargetMode == UpdateTargetMode.LatestRelease) {
                    tasks.Add(new SetTargetToLastPublishedVersionTask(locations, project.IsTest));
                }

                tasks.Add(new BuildUpdateTask(null, options.Elevation));
                if (!string.IsNullOrEmpty(project.PostBuildScript)) tasks.Add(new RunPostBuildScriptTask());

                // The LannoRex server takes the package through its command-line call, with the
                // password as the user's command-line token; other locations as in the editor.
                foreach (PublishLocation location in locations) {
                    if (location.RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION) {
                        if (ServerLoginManager.BuilderServer == null) ServerLoginManager.BuilderServer = new LannoRexServer(location.RawUploadDirectory, UserPreferences.GetUserPreferences().WebProxy);
                        tasks.Add(new CLIPublishTask(project.ApplicationId, new Guid(location.GetPassword(null)), location.GetUserName(null)));
                    }
                    else tasks.Add(new PreparePublishLocationTask(location));
                }
                foreach (PublishLocation location in locations) {
                    if (location.RawUploadDirectory != ServerLoginManager.PUBLISHLOCATION) tasks.Add(new PublishUpdateTask(location));
                }

                BackgroundThreadManager manager = new BackgroundThreadManager();
                foreach (BackgroundTask task in tasks) {
                    task.PerformNonInteractive(manager, project, properties, log);
                    if (task.State != BackgroundTaskState.Complete) {
                        log.WriteLine("Error: " + (task.Error != null ? task.Error.Message : task.Name + " did not complete."));
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
