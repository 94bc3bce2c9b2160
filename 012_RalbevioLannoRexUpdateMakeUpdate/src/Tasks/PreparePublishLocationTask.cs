/*
 * Checks, under the location's credential check, that the upload folder exists, and creates it
 * when missing. It then runs DownloadDirectoryTask as a sub-task with global data updating turned
 * on. The directory that sub-task leaves under "Director" is copied under the location itself as
 * the key, so each location keeps its own when several are prepared in turn.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Makes sure the location's folder exists and reads its Director.Xml, which the location's
    /// <see cref="PublishUpdateTask"/> finds under the location in the task properties.
    /// </summary>
    internal class PreparePublishLocationTask : PublishTask {
        public PreparePublishLocationTask(PublishLocation location)
        : base(Resources.VerifyPublishLocationTask_Title, location, false) {
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            string uploadDirectory = this.Location.GetUploadDirectory(project);
            log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.VerifyPublishLocationTask_Log_VerifyingLocation, this.Location.GetDisplayText()));

            FileUploader uploader = new FileUploader();
            bool exists = false;
            // CheckCancel is passed as a callback to both folder calls. A false result from the
            // credential check ends the task before the download.
            if (!this.PerformFileOperationWithCredentialCheck(this.Location, () => {
                exists = uploader.CheckFolderExists(uploadDirectory, this.Location.GetUserName(null), this.Location.GetPassword(null),
                    UserPreferences.GetUserPreferences().WebProxy, new ThreadStart(this.CheckCancel), project.ApplicationId);
                if (!exists) {
                    log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.VerifyPublishLocationTask_Log_MissingFolderFormat, uploadDirectory));
                    log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.VerifyPublishLocationTask_Log_CreatingFolderFormat, uploadDirectory));
                    uploader.EnsureFolderExists(uploadDirectory, this.Location.GetUserName(null), this.Location.GetPassword(null),
                        UserPreferences.GetUserPreferences().WebProxy, new ThreadStart(this.CheckCancel));
                }
            })) {
                return false;
            }

            this.PerformSubTask(new DownloadDirectoryTask(this.Location, true));
            // PublishUpdateTask casts the value stored under the location key to UpdateDirectory,
            // so this copy must happen before that task runs.
            properties[this.Location] = properties["Director"];

            log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.VerifyPublishLocationTask_Log_VerificationComplete, this.Location.GetDisplayText()));
            return true;
        }
    }
}
