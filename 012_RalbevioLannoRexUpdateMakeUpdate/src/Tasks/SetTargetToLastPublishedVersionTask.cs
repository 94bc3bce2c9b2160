/*
 * Finds the newest version published at each location and makes it the project's only update
 * target. Each pass runs a DownloadDirectoryTask as a sub-task and then reads the downloaded
 * directory from properties under "Director", so that read must come after the sub-task of the
 * same pass. The project's targets change only once every location has been read and all of them
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Sets the project's target to the version published last at the locations (all versions when
    /// none is published yet); the locations must agree. A release looks only at releases, a test
    /// update also at test updates.
    /// </summary>
    internal class SetTargetToLastPublishedVersionTask : BackgroundTask {
        private readonly List<PublishLocation> mLocations;
        private readonly bool mIsTest;

        public SetTargetToLastPublishedVersionTask(List<PublishLocation> locations, bool isTest)
        : base(Resources.SetTargetToLastPublishedVersionTask_Name, true) {
            this.mLocations = locations;
            this.mIsTest = isTest;
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            Version lastVersion = null;
            for (int i = 0; i < this.mLocations.Count; i++) {
                this.PerformSubTask(new DownloadDirectoryTask(this.mLocations[i], false));
                // A missing "Director" key makes the Dictionary indexer throw
                // KeyNotFoundException.
                UpdateDirectory director = (UpdateDirectory)properties["Director"];

                Version locationVersion = null;
                foreach (UpdateDirectoryUpdate update in director.Updates) {
                    // Example: updates 1.0 and 1.1 plus a test update 1.2 give 1.1 for a release
                    // and 1.2 for a test update. No matching update leaves null.
                    if ((this.mIsTest || !update.IsTest) && (locationVersion == null || update.Version > locationVersion))
                        locationVersion = update.Version;
                }

                if (locationVersion != null)
                    log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.FindLastPublishedVersionTask_FoundUpdateFormat, locationVersion, this.mLocations[i].GetDisplayText()));
                else
                    log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.FindLastPublishedVersionTask_NoUpdateFound, this.mLocations[i].GetDisplayText()));

                // Version's != compares values, so two locations both at 1.1 agree, while 1.1 at
                // one location and null at another throw. The first location (i == 0) has nothing
                // to compare with.
                if (i > 0 && locationVersion != lastVersion)
                    throw new InvalidOperationException(Resources.FindLastPublishedVersionTask_VersionConflict);
                lastVersion = locationVersion;
            }

            project.Targets.Clear();
            if (lastVersion != null) {
                project.Targets.Add(new TargetVersion(lastVersion, false));
                log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.SetProjectUpdateTargetTask_VersionFormat, lastVersion));
            }
            else {
                // Also reached when the location list is empty, because then the loop never runs.
                project.Targets.Add(TargetVersion.AllVersions);
                log.WriteLine(Resources.SetProjectUpdateTargetTask_AllVersions);
            }
            return true;
        }
    }
}
