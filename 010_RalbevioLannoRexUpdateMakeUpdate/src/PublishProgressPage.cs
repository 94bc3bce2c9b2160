/*
 * Builds an ordered list of background tasks from the wizard's shared data, runs them one by one
 * on a thread-pool thread, and mirrors their progress and log lines onto this page. hookProject
 * builds the list when the page is about to show. OnShown queues startPublish with a PublishState
 * snapshot. The worker then uses Invoke to call one of three finish methods on the UI thread.
 * Those methods merge the results into SharedData: the built update, the project copy, the
 * accumulated log and any failure info. Later pages and retry runs read these entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class PublishProgressPage : BuildWizardPage
    {
        /// <summary>
        /// Static, so every instance shares it. It is held while hookProject and unhookProject
        /// replace the project, task list and manager fields, and by the worker around its
        /// cancellation check and each Invoke of a finish method.
        /// </summary>
        private static readonly object mStateLock = new object();
        private UpdateProject mProject;
        /// <summary>
        /// Tasks in the order they run. Besides the worker, updateUpdateInfo and finishComplete
        /// read it on the UI thread after the run ends.
        /// </summary>
        private List<BackgroundTask> mTaskList;
        /// <summary>
        /// One manager per run, created in hookProject. The worker polls its IsCanceled, and the
        /// Cancel button sets it.
        /// </summary>
        private BackgroundThreadManager mThreadingManager;
        /// <summary>
        /// One entry per nesting level of the running task; the top holds the latest percentage of
        /// whichever task or subtask currently reports progress.
        /// </summary>
        private Stack<int> mProgressStack;

        private IContainer components;
        private ProgressBar prgProgress;
        private Button btnCancel;
        private Label label1;
        private Label label2;
        private Label label3;
        private PublishTimelineList lstTimeline;
        private TextBox txtLog;
        private Panel panel1;
        private Panel pnlDetails;
        private Panel panel3;
        private ExpanderControl expDetails;

        public PublishProgressPage()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the run state and empties the timeline before the child controls are
                // disposed.
                unhookProject();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnShowing(EventArgs e)
        {
            base.OnShowing(e);

            // The page can be shown again after a cancel or failure, so the bar, log and Cancel
            // button are reset here. All navigation stays off until a finish method turns some of
            // it back on.
            prgProgress.Style = ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = true;
            txtLog.Clear();

            CanMoveToPreviousPage = false;
            CanMoveToNextPage = false;
            CanCancel = false;
            CanFinish = false;

            if (Utilities.UserPreferences.ShowUpdateCreationDetails)
                showDetails();
            else
                hideDetails();

            // The normal, non-retry path reads script, mode and location properties from this
            // project, so it needs a "Project" entry in SharedData.
            hookProject(GetSharedDataOrDefault<UpdateProject>("Project"));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            BuiltUpdateInfo retryBuiltUpdate;
            Version setUpdateVersion;
            PublishFailureInfo failureInfo = GetSharedDataOrDefault<PublishFailureInfo>("FailureInfo");

            // Uses the same test as hookProject, so a retry task list is always paired with a
            // retry start state.
            if (failureInfo != null && GetSharedDataOrDefault<List<PublishLocation>>("RetryLocations") != null)
            {
                retryBuiltUpdate = failureInfo.BuiltUpdate;
                // A retry reuses the update that was already built, so it publishes under that
                // update's version instead of computing a new one.
                setUpdateVersion = failureInfo.BuiltUpdate.Update.Version;
            }
            else
            {
                retryBuiltUpdate = null;
                // A version is given up front only in Direct mode. Otherwise this stays
                // null and SetUpdateVersionTask, added in hookProject, supplies it.
                setUpdateVersion = (mProject.PublishVersionMode == PublishVersionMode.Direct)
                    ? mProject.PublishVersion
                    : null;
            }

            // The PublishState captures the current list, project and manager. The worker keeps
            // these references even if unhookProject later nulls the fields.
            ThreadPool.QueueUserWorkItem(startPublish, new PublishState(mTaskList, mProject, mThreadingManager,
                retryBuiltUpdate, setUpdateVersion));
        }

        protected override void OnHidden(EventArgs e)
        {
            base.OnHidden(e);

            // Leaving the page drops the run state. A later showing rebuilds it through
            // hookProject.
            unhookProject();
        }

        protected override void OnMovingToPreviousPage(GetPageEventArgs e)
        {
            base.OnMovingToPreviousPage(e);

            // Going back discards the retry data, so the next showing builds a full fresh task
            // list instead of a retry list.
            SharedData["FailureInfo"] = null;
            SharedData["RetryLocations"] = null;
        }

        protected override void OnMovingToNextPage(GetPageEventArgs e)
        {
            base.OnMovingToNextPage(e);

            // Forward leads only to the errors page. finishComplete enables it only when some task
            // did not end Complete.
            e.Page = GetPage<BuildErrorsPage>();
        }

        private void hookProject(UpdateProject project)
        {
            lock (mStateLock)
            {
                mProject = project;

                mTaskList = new List<BackgroundTask>();
                mThreadingManager = new BackgroundThreadManager();
                // The new manager's Lock is held while the tasks are created and the timeline is
                // filled.
                lock (mThreadingManager.Lock)
                {
                    PublishFailureInfo failureInfo = GetSharedDataOrDefault<PublishFailureInfo>("FailureInfo");
                    List<PublishLocation> retryLocations = GetSharedDataOrDefault<List<PublishLocation>>("RetryLocations");
                    // Retry path: only prepare and publish tasks for the active retry locations.
                    // No build task is added, because the built update reaches the tasks through
                    // the properties dictionary seeded from OnShown.
                    if (failureInfo != null && retryLocations != null)
                    {
                        foreach (PublishLocation location in retryLocations)
                        {
                            if (location.IsActive)
                                mTaskList.Add(new PreparePublishLocationTask(location));
                        }

                        // This is a second pass, so every location is prepared before any publish
                        // task runs.
                        foreach (PublishLocation location in retryLocations)
                        {
                            if (location.IsActive)
                                mTaskList.Add(new PublishUpdateTask(location));
                        }
                    }
                    else
                    {
                        // Default is used when no elevation mode has been stored.
                        ForceElevationMode fem = SharedData.ContainsKey("ForceElevationMode") ? (ForceElevationMode)SharedData["ForceElevationMode"] : ForceElevationMode.Default;

                        // Fresh order: pre-build script, version, latest-release target, build,
                        // post-build script, prepare each location, publish each location, Aup,
                        // then an optional notice. Example: Direct mode, no scripts, not
                        // LatestRelease, locations A and B active and C inactive gives Build,
                        // Prepare A, Prepare B, Publish A, Publish B, PublishAup, which is six
                        // tasks.
                        if (!string.IsNullOrEmpty(project.PreBuildScript))
                            mTaskList.Add(new RunPreBuildScriptTask());

                        if (project.PublishVersionMode != PublishVersionMode.Direct)
                            mTaskList.Add(new SetUpdateVersionTask());

                        if (project.TargetMode == UpdateTargetMode.LatestRelease)
                        {
                            // filter out non-active locations
                            List<PublishLocation> activeLocations = new List<PublishLocation>(
                                project.PublishLocations.Count);
                            foreach (PublishLocation location in project.PublishLocations)
                            {
                                if (location.IsActive)
                                    activeLocations.Add(location);
                            }

                            // set target so it looks up last published version
                            mTaskList.Add(new SetTargetToLastPublishedVersionTask(activeLocations, project.IsTest));
                        }

                        // The build task gets the program's assembly-resolve handler and the
                        // stored elevation mode.
                        mTaskList.Add(new BuildUpdateTask(Program.AppDomain_AssemblyResolve, fem));

                        if (!string.IsNullOrEmpty(project.PostBuildScript))
                            mTaskList.Add(new RunPostBuildScriptTask());

                        foreach (PublishLocation location in mProject.PublishLocations)
                        {
                            if (location.IsActive)
                                mTaskList.Add(new PreparePublishLocationTask(location));
                        }

                        foreach (PublishLocation location in mProject.PublishLocations)
                        {
                            if (location.IsActive)
                                mTaskList.Add(new PublishUpdateTask(location));
                        }

                        mTaskList.Add(new PublishAupTask());

                        // Happens when no location is active. The run then ends with a task that
                        // only logs that nothing was published.
                        if(!mTaskList.Exists(task => task is PublishUpdateTask))
                        {
                            mTaskList.Add(new NotifyNoUpdatePublishedTask());
                        }
                    }

                    // The timeline gets this same list, so its rows line up with the tasks that
                    // run.
                    lstTimeline.Populate(mTaskList);
                }

            }
        }

        private void unhookProject()
        {
            lock (mStateLock)
            {
                // The null check makes repeat calls harmless. Dispose after OnHidden finds
                // mProject already null and does nothing.
                if (mProject != null)
                {
                    mProject = null;

                    lstTimeline.Populate(null);

                    mThreadingManager = null;
                    mTaskList = null;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only flags cancellation. The worker checks the flag before each task, and each
            // running task receives the same manager.
            if (mThreadingManager != null)
                mThreadingManager.Cancel();
        }

        private void expDetails_ExpandedChanged(object sender, EventArgs e)
        {
            if (expDetails.Expanded)
                showDetails();
            else
                hideDetails();
        }

        private void showDetails()
        {
            expDetails.Expanded = true;
            pnlDetails.Visible = true;

            // Stores the choice. OnShowing reads it to open or close the details panel next time.
            Utilities.UserPreferences.ShowUpdateCreationDetails = true;
        }

        private void hideDetails()
        {
            expDetails.Expanded = false;
            pnlDetails.Visible = false;

            Utilities.UserPreferences.ShowUpdateCreationDetails = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Every finish path goes through Invoke, so finish methods
        /// always run on the UI thread, and only one of them runs per call.
        /// </summary>
        private void startPublish(object state)
        {
            PublishState publishState = (PublishState) state;

            lock (mStateLock)
            {
                // Cancel may be pressed between OnShown and this thread starting. The retry update
                // is then still passed on so SharedData keeps it.
                if (publishState.ThreadingManager.IsCanceled)
                {
                    Invoke(new FinishTasksCallback(finishCanceled),
                        publishState.RetryBuiltUpdate, null);
                    return;
                }
            }

            BuiltUpdateInfo builtUpdateInfo = null;
            byte[] projectCopyData = null;
            // Lines written to this logger reach txtLog through log_LineWritten. The handler is
            // removed in the finally block whichever way the run ends.
            BackgroundTaskLogger log = new BackgroundTaskLogger(null);
            try
            {
                log.LineWritten += log_LineWritten;

                // set the two shared variables we know about up front
                Dictionary<object, object> properties = new Dictionary<object, object>();
                // One dictionary is passed to every task in turn. Tasks read the keys earlier
                // tasks set, such as "UpdateVersion", and write keys such as "BuiltUpdateInfo" and
                // "ProjectCopyData".
                if (publishState.RetryBuiltUpdate != null)
                    properties.Add("BuiltUpdateInfo", publishState.RetryBuiltUpdate);
                if (publishState.SetUpdateVersion != null)
                    properties.Add("UpdateVersion", publishState.SetUpdateVersion);

                foreach (BackgroundTask task in publishState.TaskList)
                {
                    // Cancellation is only noticed between tasks. The throw is caught below and
                    // ends in finishCanceled.
                    if (publishState.ThreadingManager.IsCanceled)
                        throw new AsyncCanceledException();

                    // A new stack with one zero level for each top-level task. The subtask
                    // handlers push and pop above it.
                    mProgressStack = new Stack<int>();
                    mProgressStack.Push(0);
                    resetProgress(0);

                    try
                    {
                        hookTask(task);


                        // Progress and subtask events fire while this runs. They are hooked just
                        // before the call and unhooked in the finally block, even if Perform
                        // throws.
                        bool success = task.Perform(publishState.ThreadingManager, publishState.Project, this, properties, log);

                        // record built update file
                        if (builtUpdateInfo == null && properties.ContainsKey("BuiltUpdateInfo"))
                            builtUpdateInfo = properties["BuiltUpdateInfo"] as BuiltUpdateInfo;

                        // record project file
                        if (projectCopyData == null && properties.ContainsKey("ProjectCopyData"))
                            projectCopyData = properties["ProjectCopyData"] as byte[];

                        // An error is written to the visible log whether or not the task counts as
                        // a failure.
                        if(task.Error != null)
                        {
                            log.WriteLine(string.Format(CultureInfo.CurrentCulture,
                                Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Log_ErrorFormat,
                                task.Error.Message));
                        }

                        // don't consider partial failure critical, but clean it up
                        // notifications will show up as cancelled so don't stop
                        if (!success && task.IsCritical)
                        {
                            // A critical failure stops the run here. A Canceled state ends through
                            // finishCanceled and any other state through finishError, and no later
                            // task runs.
                            lock (mStateLock)
                            {
                                if (task.State == BackgroundTaskState.Canceled)
                                {
                                    Invoke(new FinishTasksCallback(finishCanceled),
                                        builtUpdateInfo, projectCopyData);
                                }
                                else
                                {
                                    Invoke(new FinishTasksCallback(finishError),
                                        builtUpdateInfo, projectCopyData);
                                }
                            }
                            return;
                        }
                    }
                    finally
                    {
                        unhookTask(task);
                    }

                    // Shows a full bar at the end of each task. The next task resets it to zero.
                    resetProgress(100);
                }

                lock (mStateLock)
                {
                    // Reached after the last task even if non-critical tasks failed.
                    // finishComplete then inspects each task's state.
                    Invoke(new FinishTasksCallback(finishComplete),
                        builtUpdateInfo, projectCopyData);
                }

            }
            catch (Exception e)
            {
                // These three are rethrown rather than turned into a failed publish. Any other
                // exception ends in finishCanceled or finishError.
                if (e is StackOverflowException || e is OutOfMemoryException ||
                    e is ThreadAbortException)
                {
                    throw;
                }

                lock (mStateLock)
                {
                    if (e is AsyncCanceledException)
                    {
                        Invoke(new FinishTasksCallback(finishCanceled),
                            builtUpdateInfo, projectCopyData);
                    }
                    else
                    {
                        Invoke(new FinishTasksCallback(finishError),
                            builtUpdateInfo, projectCopyData);
                    }
                }
            }
            finally
            {
                log.LineWritten -= log_LineWritten;
            }
        }

        private void hookTask(BackgroundTask task)
        {
            task.ProgressChanged += task_ProgressChanged;
            task.SubTaskStarting += task_SubTaskStarting;
            task.SubTaskFinished += task_SubTaskFinished;
        }

        private void unhookTask(BackgroundTask task)
        {
            task.ProgressChanged -= task_ProgressChanged;
            task.SubTaskStarting -= task_SubTaskStarting;
            task.SubTaskFinished -= task_SubTaskFinished;
        }

        /// <summary>
        /// Moves the progress hooks from the parent to the subtask. The parent keeps its
        /// SubTaskFinished handler, and a new zero level is pushed for the subtask.
        /// </summary>
        private void task_SubTaskStarting(object sender, SubTaskEventArgs e)
        {
            unhookTask(e.ParentTask);
            // The parent raises the end of its subtask, so that handler stays on it.
            e.ParentTask.SubTaskFinished += task_SubTaskFinished;
            hookTask(e.SubTask);

            mProgressStack.Push(0);
            resetProgress(0);
        }

        /// <summary>
        /// Reverses task_SubTaskStarting and restores the parent's last percentage, clamped to
        /// 0..100. Example: the parent reports 40, the subtask pushes 0 and reports 75; the pop
        /// removes 75 and the bar goes back to 40. A parent at -1 shows as 0 in block style.
        /// </summary>
        private void task_SubTaskFinished(object sender, SubTaskEventArgs e)
        {
            unhookTask(e.SubTask);
            e.ParentTask.SubTaskFinished -= task_SubTaskFinished;
            hookTask(e.ParentTask);

            mProgressStack.Pop();
            resetProgress(Math.Max(0, Math.Min(100, mProgressStack.Peek())));
        }

        private void task_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Tasks report from the worker thread, so the call is marshalled to the UI thread
            // before the bar and stack are touched.
            if (InvokeRequired)
            {
                Invoke(new ProgressChangedEventHandler(task_ProgressChanged), sender, e);
                return;
            }

            // Replaces rather than pushes, so the stack depth still matches the nesting depth.
            mProgressStack.Pop();
            mProgressStack.Push(e.ProgressPercentage);

            // A negative percentage switches the bar to marquee and leaves its value unchanged.
            // Values above 100 are capped at 100.
            if (e.ProgressPercentage < 0)
            {
                prgProgress.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                prgProgress.Style = ProgressBarStyle.Blocks;
                prgProgress.Value = Math.Min(100, e.ProgressPercentage);
            }
        }

        private void resetProgress(int value)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(resetProgress), value);
                return;
            }

            // The value is set before the style, which returns the bar to blocks if it was in
            // marquee.
            prgProgress.Value = value;
            prgProgress.Style = ProgressBarStyle.Blocks;
        }

        private void log_LineWritten(object sender, WriteOutputTextEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler<WriteOutputTextEventArgs>(log_LineWritten), sender, e);
                return;
            }

            // Only called on the UI thread, because the handler re-invokes itself from the worker
            // thread.
            txtLog.AppendText(e.Message + Environment.NewLine);
        }

        /// <summary>
        /// Shared signature of finishCanceled, finishError and finishComplete, so the worker can
        /// Invoke any of them with the same arguments.
        /// </summary>
        private delegate void FinishTasksCallback(BuiltUpdateInfo builtUpdateInfo, byte[] projectCopyData);

        /// <summary>
        /// A null newInfo leaves every SharedData entry unchanged, including the log. Otherwise it
        /// stores the new built update and folds this run's task logs into the saved "Log" entry.
        /// </summary>
        private void updateUpdateInfo(BuiltUpdateInfo newInfo, byte[] projectCopyData)
        {
            if (newInfo != null)
            {
                BuiltUpdateInfo oldInfo = GetSharedDataOrDefault<BuiltUpdateInfo>("BuiltUpdateInfo");
                // Replacing a built update whose file path differs deletes the old one. An update
                // with the same path is kept.
                if (oldInfo != null && oldInfo.UpdateFilePath != newInfo.UpdateFilePath)
                    BuildWizardForm.DeleteBuiltUpdateInfo(oldInfo); // free up wasted disk space

                SharedData["BuiltUpdateInfo"] = newInfo;

                // Only the first project copy is stored; later runs never replace it.
                if (projectCopyData != null && !SharedData.ContainsKey("ProjectCopyData"))
                    SharedData.Add("ProjectCopyData", projectCopyData);

                // log update
                ProjectLogEntryId entryId =
                    new ProjectLogEntryId(newInfo.Update.Version, newInfo.Update.PostedDateUtc, newInfo.Update.Signature);

                ProjectLogEntryId? oldEntryId = GetSharedDataOrDefault<ProjectLogEntryId?>("LogId");
                string oldLog = GetSharedDataOrDefault<string>("Log");

                // The log is keyed by the update's version, posted date and signature. If that key
                // changed, the old log is written out for the old entry and a new log starts. If
                // it is the same, as on a retry of the same built update, this run is appended to
                // the old log.
                if (oldEntryId.HasValue && oldLog != null && oldEntryId.Value != entryId)
                {
                    BuildWizardForm.LogBuiltUpdate(oldEntryId.Value, oldLog,
                        GetSharedDataOrDefault<UpdateProject>("Project"),
                        GetSharedDataOrDefault<byte[]>("ProjectCopyData"));
                    oldLog = null; // not needed anymore, so free memory
                }

                SharedData["LogId"] = entryId;

                StringBuilder builder = new StringBuilder(oldLog ?? String.Empty);
                foreach (BackgroundTask task in mTaskList)
                {
                    // Tasks run in list order, so the first NotStarted task means no later task
                    // ran either.
                    if (task.State == BackgroundTaskState.NotStarted)
                        break;

                    builder.AppendLine(task.Name);

                    using (StringReader reader = new StringReader(task.Log))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Each task's log lines are indented two spaces under its name.
                            builder.Append(' ', 2);
                            builder.AppendLine(line);
                        }
                    }

                    if (task.Error != null)
                    {
                        builder.AppendLine(string.Format(CultureInfo.CurrentCulture,
                                    Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Log_ErrorFormat,
                                    task.Error.Message));
                    }

                    // A Canceled or Failed state with no Error object still gets a line, so the
                    // stored log shows why the task stopped.
                    if (task.State == BackgroundTaskState.Canceled)
                        builder.AppendLine(Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.OperationCanceledByUser);
                    else if (task.State == BackgroundTaskState.Failed && task.Error == null)
                        builder.AppendLine(Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Log_Error);
                }
                SharedData["Log"] = builder.ToString();
            }
        }

        private void finishCanceled(BuiltUpdateInfo builtUpdateInfo, byte[] projectCopyData)
        {
            updateUpdateInfo(builtUpdateInfo, projectCopyData);

            // Unlike finishError, this adds a cancel notice to the visible log.
            txtLog.AppendText(Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.OperationCanceledByUser + Environment.NewLine);

            prgProgress.Style = ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = false;

            // Only the wizard's cancel and back are re-enabled. Next and Finish stay off from
            // OnShowing.
            CanCancel = true;
            CanMoveToPreviousPage = true;
        }

        private void finishError(BuiltUpdateInfo builtUpdateInfo, byte[] projectCopyData)
        {
            // Same end state as a cancel, without the notice. The error was already written to the
            // log by the worker.
            updateUpdateInfo(builtUpdateInfo, projectCopyData);

            prgProgress.Style = ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = false;

            CanCancel = true;
            CanMoveToPreviousPage = true;
        }

        private void finishComplete(BuiltUpdateInfo builtUpdateInfo, byte[] projectCopyData)
        {
            updateUpdateInfo(builtUpdateInfo, projectCopyData);

            prgProgress.Style = ProgressBarStyle.Blocks;
            // All tasks ran, but non-critical ones may still have failed, so navigation is decided
            // from task states below.
            prgProgress.Value = 100;
            btnCancel.Enabled = false;

            CanCancel = true;
            CanMoveToPreviousPage = true;
            CanMoveToNextPage = false;

            // record failure information, note that both may be empty
            List<BackgroundTask> backgroundTasks = new List<BackgroundTask>();
            List<PublishLocation> failedLocations = new List<PublishLocation>();

            bool hasError = false;
            // The list can already have been cleared by unhookProject when this runs.
            if (mTaskList != null)
            {
                foreach (BackgroundTask task in mTaskList)
                {
                    backgroundTasks.Add(task);
                    // Any task not in the Complete state counts as an error, including
                    // non-critical failures. For PublishTask instances, their location is
                    // collected once, even if several of its tasks failed.
                    if (task.State != BackgroundTaskState.Complete)
                    {
                        hasError = true;

                        PublishTask publishTask = task as PublishTask;
                        if (publishTask != null && !failedLocations.Contains(publishTask.Location))
                            failedLocations.Add(publishTask.Location);
                    }
                }
            }

            if (!hasError)
            {
                // A clean run allows Finish and turns off cancel. Otherwise Next leads to the
                // errors page with the failure info stored for it.
                CanFinish = true;
                CanCancel = false;
            }
            else
            {
                CanMoveToNextPage = true;
                SharedData["FailureInfo"] = new PublishFailureInfo(builtUpdateInfo,
                    failedLocations, backgroundTasks);
            }
        }

        /// <summary>
        /// Builds the controls and applies sizes and texts from the page's resources. The event
        /// hooks wired here drive Cancel and the details toggle.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PublishProgressPage));
            prgProgress = new ProgressBar();
            btnCancel = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            lstTimeline = new PublishTimelineList();
            txtLog = new TextBox();
            panel1 = new Panel();
            pnlDetails = new Panel();
            panel3 = new Panel();
            expDetails = new ExpanderControl();
            panel1.SuspendLayout();
            pnlDetails.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            //
            // prgProgress
            //
            resources.ApplyResources(prgProgress, "prgProgress");
            prgProgress.Name = "prgProgress";
            //
            // btnCancel
            //
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // label3
            //
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            //
            // lstTimeline
            //
            resources.ApplyResources(lstTimeline, "lstTimeline");
            lstTimeline.DrawMode = DrawMode.OwnerDrawVariable;
            lstTimeline.FormattingEnabled = true;
            lstTimeline.Name = "lstTimeline";
            //
            // txtLog
            //
            txtLog.BackColor = SystemColors.Window;
            resources.ApplyResources(txtLog, "txtLog");
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            //
            // panel1
            //
            panel1.Controls.Add(lstTimeline);
            panel1.Controls.Add(label2);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            //
            // pnlDetails
            //
            pnlDetails.Controls.Add(txtLog);
            pnlDetails.Controls.Add(label3);
            resources.ApplyResources(pnlDetails, "pnlDetails");
            pnlDetails.Name = "pnlDetails";
            //
            // panel3
            //
            panel3.Controls.Add(panel1);
            panel3.Controls.Add(pnlDetails);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            //
            // expDetails
            //
            resources.ApplyResources(expDetails, "expDetails");
            expDetails.Name = "expDetails";
            expDetails.Reverse = true;
            expDetails.ExpandedChanged += expDetails_ExpandedChanged;
            //
            // PublishProgressPage
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CanCancel = false;
            CanMoveToPreviousPage = false;
            Controls.Add(expDetails);
            Controls.Add(panel3);
            Controls.Add(label1);
            Controls.Add(btnCancel);
            Controls.Add(prgProgress);
            DescriptionText = "Please wait while your update is created and published.";
            MainText = "Creating the Update";
            Name = "PublishProgressPage";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            pnlDetails.ResumeLayout(false);
            pnlDetails.PerformLayout();
            panel3.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Worker argument for startPublish, filled once in OnShown from the fields and the retry
        /// or version choice.
        /// </summary>
        private class PublishState
        {
            public List<BackgroundTask> TaskList;
            public UpdateProject Project;
            public BackgroundThreadManager ThreadingManager;
            public BuiltUpdateInfo RetryBuiltUpdate;
            public Version SetUpdateVersion;

            public PublishState(List<BackgroundTask> taskList, UpdateProject project, BackgroundThreadManager threadingManager, BuiltUpdateInfo retryBuiltUpdate, Version setUpdateVersion)
            {
                TaskList = taskList;
                Project = project;
                ThreadingManager = threadingManager;
                RetryBuiltUpdate = retryBuiltUpdate;
                SetUpdateVersion = setUpdateVersion;
            }
        }

        /// <summary>
        /// Added only when no location is published to. It only writes a log line
        /// saying no update was published.
        /// </summary>
        private class NotifyNoUpdatePublishedTask : BackgroundTask
        {
            public NotifyNoUpdatePublishedTask()
                : base(Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.PublishProgressPage_NoUpdatePublishedText, false)
            {

            }

            /// <summary>
            /// Always returns true, so this task never stops the run.
            /// </summary>
            protected override bool PerformCore(UpdateProject project, Dictionary<object,object> properties, Engine.Core.IUpdateLog log)
            {
                LogHelper.WriteLine(log, Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.PublishProgressPage_NoUpdatePublishedLog);
                return true;
            }
        }
    }
}
