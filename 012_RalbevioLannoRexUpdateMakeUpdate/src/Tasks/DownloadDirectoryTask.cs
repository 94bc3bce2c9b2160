/*
 * Fetches the location's update directory through an UpdateDirectoryChecker, under the task's
 * credential check, and then settles which directory to keep. A missing directory is replaced by a
 * new one built from the project's global data. A directory with another application id stops the
 * task with an exception. An existing directory may have its global data replaced. The result goes
 * under the "Director" key of the shared task properties for later tasks.
 */
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Reads the Director.Xml of a location into the "Director" property: a new one for the project
    /// when the location has none. With updateGlobalData, the texts shared by all updates are taken
    /// from the project unless the location says to leave them.
    /// </summary>
    internal class DownloadDirectoryTask : PublishTask {
        private readonly bool mUpdateGlobalData;

        public DownloadDirectoryTask(PublishLocation location, bool updateGlobalData)
        : this(location, updateGlobalData, Resources.DownloadDirectoryTask_Title) {
        }

        public DownloadDirectoryTask(PublishLocation location, bool updateGlobalData, string nameFormat)
        : base(nameFormat, location, true) {
            this.mUpdateGlobalData = updateGlobalData;
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            string uploadDirectory = this.Location.GetUploadDirectory(project);
            UpdateDirectory director = null;
            bool isPresent = false;
            log.WriteLine(Resources.DownloadDirectoryTask_Log_ReadingDirectory);
            // The lambda fills isPresent and director. A false result means the login failed, and
            // both keep their initial values.
            bool loggedIn = this.PerformFileOperationWithCredentialCheck(this.Location, () => {
                using (UpdateDirectoryChecker checker = new UpdateDirectoryChecker()) {
                    try {
                        checker.DownloadDirector(uploadDirectory, project.ApplicationId, this.Location.GetUserName(null), this.Location.GetPassword(null),
                            UserPreferences.GetUserPreferences().WebProxy, this.Location.UseKeepAlive);
                    }
                    catch (UpdateDirectoryLoadException ex) {
                        // The log prefers the inner exception's message. The exception is then
                        // rethrown, so the task fails.
                        log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.DownloadDirectoryTask_Log_CannotReadDirectoryFormat, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                        throw;
                    }
                    isPresent = checker.DirectoryIsPresent;
                    director = checker.Directory;
                }
            });
            // A login failure ends the task without a result instead of throwing.
            if (!loggedIn) {
                log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.DownloadDirectoryTask_Log_LoginRequiredFormat, this.Location.GetDisplayText()));
                return false;
            }

            // Built from the project, both to create a missing directory and to compare against an
            // existing one.
            UpdateDirectoryGlobalData projectData = UpdateDirectoryGlobalData.CreateForProject(project);
            if (!isPresent) {
                log.WriteLine(Resources.DownloadDirectoryTask_Log_NoDirectoryFound);
                log.WriteLine(Resources.DownloadDirectoryTask_Log_CreatingDirectory);
                // A new directory takes the project's data whatever updateGlobalData says.
                director = UpdateDirectory.CreateNew(projectData);
            }
            else if (director.GlobalData.ApplicationId != project.ApplicationId) {
                // A directory of another application is never overwritten; the task stops here.
                throw new ApplicationIdMismatchException(Resources.DownloadDirectoryTask_Log_OtherProjectDirectoryFound);
            }
            else if (this.mUpdateGlobalData && director.GlobalData != projectData) {
                log.WriteLine(Resources.DownloadDirectoryTask_Log_DirectoryGlobalDataOutOfDate);
                if (this.Location.DoNotUpdateGlobalData) {
                    log.WriteLine(Resources.DownloadDirectoryTask_Log_NotUpdatingGlobalData);
                }
                else {
                    log.WriteLine(Resources.DownloadDirectoryTask_Log_UpdatingGlobalData);
                    director.ReplaceGlobalData(projectData);
                }
            }

            // Every download overwrites this key, so a caller handling several locations must copy
            // the value elsewhere.
            properties["Director"] = director;
            return true;
        }
    }
}
