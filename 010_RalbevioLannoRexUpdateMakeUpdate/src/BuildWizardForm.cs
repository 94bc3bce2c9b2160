/*
 * Hosts the build wizard: the constructor stores the project in the wizard's shared data under
 * "Project" and opens the build settings page, and pages exchange results through that same
 * dictionary. On disposal the form cleans up after a build. It deletes the built update file
 * recorded under "BuiltUpdateInfo". When both a log id and a log message were stored, it appends
 * them to the project's log file and saves the project. It also tells the current page when the
 * accept button changes and sends help requests to the build wizard's help topic.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class BuildWizardForm : WizardForm
    {
        /// <summary>
        /// Accept button seen at the last UpdateDefaultButton call, so the current page is told
        /// only when the button really changes.
        /// </summary>
        private IButtonControl mLastAcceptButton;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public BuildWizardForm(UpdateProject project)
        {
            InitializeComponent();

            SharedData["Project"] = project;
            ShowPage<BuildSettingsPage>();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every key is read with a default, so a stage the build never reached yields null
                // and its cleanup or logging is skipped.
                BuiltUpdateInfo updateInfo = GetSharedDataOrDefault<BuiltUpdateInfo>("BuiltUpdateInfo");
                DeleteBuiltUpdateInfo(updateInfo);
                ProjectLogEntryId? logId = GetSharedDataOrDefault<ProjectLogEntryId?>("LogId");
                string logMessage = GetSharedDataOrDefault<string>("Log");
                byte[] projectCopy = GetSharedDataOrDefault<byte[]>("ProjectCopyData");
                // Logging needs both the id and the message; the project snapshot may be null and
                // is passed on as it is.
                if (logId != null && logMessage != null)
                    LogBuiltUpdate(logId.Value, logMessage, Project, projectCopy);

                if (components != null) 
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        public UpdateProject Project
        {
            get { return GetSharedDataOrDefault<UpdateProject>("Project"); }
        }
        #endregion

        #region Overriden Methods
        protected override void UpdateDefaultButton()
        {
            if (AcceptButton != mLastAcceptButton)
            {
                BuildWizardPage currentPage = CurrentPage as BuildWizardPage;
                if (currentPage != null)
                {
                    currentPage.HandleAcceptButtonChanged();
                }
                mLastAcceptButton = AcceptButton;
            }

            base.UpdateDefaultButton();
        }

        #endregion

        #region Staic Methods

        internal static void LogBuiltUpdate(ProjectLogEntryId entryId, string actionLog, UpdateProject project, byte[] projectCopyData)
        {
            // Without a project or a log file there is nowhere to record the build, so nothing is
            // written or saved.
            if (project == null || project.LogFile == null)
            {
                return;
            }
            project.LogFile.AppendUpdateLog(entryId, actionLog, projectCopyData);

            project.MarkDirty();
            project.EnsureSaved();
        }

        internal static void DeleteBuiltUpdateInfo(BuiltUpdateInfo updateInfo)
        {
            if (updateInfo == null)
                return;

            string updateFilePath = updateInfo.UpdateFilePath;
            if (!File.Exists(updateFilePath))
                return;

            // Any of the caught exception types leaves the file in place; disposal carries on
            // regardless.
            try
            {
                FileInfo fileInfo = new FileInfo(updateFilePath);
                // The read-only flag is cleared first because FileInfo.Delete fails on a read-only
                // file.
                fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                fileInfo.Delete();
                return;
            }
            catch (NotSupportedException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
        }
        #endregion

        #region Help Displaying

        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            HelpUtility.HandleQuickHelp(this, ActiveControl);
            // Cancelling keeps the form from entering its own click-for-help mode after quick help
            // has been shown.
            e.Cancel = true;
        }

        protected override void OnHelpRequested(HelpEventArgs e)
        {
            HelpUtility.ShowHelpTopic(HelpTopic.BuildWizard);
            // Marking the request handled stops it from bubbling up to a parent control.
            e.Handled = true;
        }
        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildWizardForm));
            this.SuspendLayout();
            // 
            // pnlAllPages
            // 
            resources.ApplyResources(this.pnlAllPages, "pnlAllPages");
            // 
            // BuildWizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.HeaderImage = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.BuildUpdate_32;
            this.HelpButton = true;
            this.Name = "BuildWizardForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
