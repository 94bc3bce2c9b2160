/*
 * Publishes one built update to one location. The package is uploaded first, and the directory is
 * changed and uploaded only afterwards, so a failed or refused package upload leaves the
 * location's directory untouched. Both uploads run under the credential check with CheckCancel as
 * a callback. The directory is also saved locally through the project before it is uploaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Uploads the built package ("BuiltUpdateInfo") to a location as "&lt;version&gt;.zip" and
    /// then the location's Director.Xml (read by <see cref="PreparePublishLocationTask"/>) with the
    /// update added; the project keeps a copy of that Director.Xml.
    /// </summary>
    internal class PublishUpdateTask : PublishTask {
        public PublishUpdateTask(PublishLocation location)
        : base(Resources.PublishUpdateTask_TitleFormat, location, false) {
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            // Both entries must be present: BuiltUpdateInfo from the build, and the directory that
            // PreparePublishLocationTask stored under this location. A missing key throws
            // KeyNotFoundException.
            BuiltUpdateInfo builtUpdate = (BuiltUpdateInfo)properties["BuiltUpdateInfo"];
            UpdateDirectory director = (UpdateDirectory)properties[this.Location];
            string uploadDirectory = this.Location.GetUploadDirectory(project);
            FileUploader uploader = new FileUploader();

            log.WriteLine(Resources.PublishUpdateTask_Log_Uploading);
            if (!this.PerformFileOperationWithCredentialCheck(this.Location, () => {
                // For version 1.2.0, the package goes to "1.2.0.zip" in the upload directory.
                uploader.UploadFile(builtUpdate.UpdateFilePath, FileTransferHelper.AppendPath(uploadDirectory, builtUpdate.Update.Version + ".zip"),
                    this.Location.GetUserName(null), this.Location.GetPassword(null), UserPreferences.GetUserPreferences().WebProxy,
                    new ThreadStart(this.CheckCancel), project.ApplicationId);
            })) {
                return false;
            }

            director.AddOrReplaceUpdate(builtUpdate.Update);

            log.WriteLine(Resources.PublishUpdateTask_Log_BackingUp);
            project.SaveDirectorFile(uploadDirectory, director);

            this.CheckCancel();
            using (MemoryStream stream = new MemoryStream()) {
                // The second argument is true only when the upload directory is the server's
                // publish location.
                director.Save(stream, uploadDirectory == ServerLoginManager.PUBLISHLOCATION);
                if (!this.PerformFileOperationWithCredentialCheck(this.Location, () => {
                    // The stream is rewound inside the operation, so each run of it sends the
                    // whole document from the start.
                    stream.Seek(0, SeekOrigin.Begin);
                    uploader.UploadFile(stream, FileTransferHelper.AppendPath(uploadDirectory, "Director.Xml"),
                        this.Location.GetUserName(null), this.Location.GetPassword(null), UserPreferences.GetUserPreferences().WebProxy,
                        new ThreadStart(this.CheckCancel), project.ApplicationId);
                })) {
                    return false;
                }
            }

            log.WriteLine(Resources.PublishUpdateTask_Log_Complete);
            return true;
        }
    }
}
