/*
 * Runs a list of background tasks one after another on a thread-pool thread and shows their
 * progress, log output and timeline in a dialog that cannot be closed until the run ends. The
 * constructor copies the tasks and creates a BackgroundThreadManager, and OnShown queues startWork
 * with a WorkState snapshot of them. startWork hooks each task's progress and sub-task events in
 * turn, and a stack of percentages lets the bar return to a parent task's value when a sub-task
 * ends. Every outcome ends in one of finishComplete, finishCanceled or finishError, posted to the
 * UI thread; these set mCanClose and the Completed, AllCompleted and Properties results the caller
 * reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;
using System.Globalization;
using System.Threading;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Shows the progress of background tasks to the user
    /// </summary>
    internal partial class BackgroundTasksForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set to null by unhookProject when the form is disposed.
        /// </summary>
        UpdateProject mProject;
        List<BackgroundTask> mTaskList;
        BackgroundThreadManager mThreadingManager;
        /// <summary>
        /// Handed to the first task as the shared property bag; may be null, in which case
        /// startWork creates an empty one.
        /// </summary>
        Dictionary<object, object> mInitialProperties;
        /// <summary>
        /// One entry per nesting level: the bottom holds the current top-level task's last
        /// percentage and each running sub-task pushes its own. startWork replaces the stack at the
        /// start of each top-level task.
        /// </summary>
        Stack<int> mProgressStack;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundTasksForm"/> class.
        /// </summary>
        public BackgroundTasksForm(UpdateProject project, string title, System.Collections.Generic.IList<BackgroundTask> taskList) : this(project, title, null, taskList) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundTasksForm"/> class.
        /// </summary>
        public BackgroundTasksForm(UpdateProject project, string title, Dictionary<object, object> initialProperties, System.Collections.Generic.IList<BackgroundTask> taskList) : this(project, title, initialProperties, taskList, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundTasksForm"/> class.
        /// </summary>
        public BackgroundTasksForm(UpdateProject project, string title, Dictionary<object, object> initialProperties, System.Collections.Generic.IList<BackgroundTask> taskList, bool autoClose)
        {
            // Checked before InitializeComponent, so a null list fails before any control is
            // created.
            if (taskList == null)
            {
                throw new ArgumentNullException("taskList");
            }

            InitializeComponent();

            this.Text = title;
            mProject = project;
            mInitialProperties = initialProperties;
            prgProgress.Style = ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = true;
            txtLog.Clear();
            mAutoClose = autoClose;
            // With auto-close there is no Close button on a successful run, since finishComplete
            // closes the form itself; finishCanceled and finishError show it again.
            if (mAutoClose)
            {
                btnClose.Visible = false;
            }

            // The details panel starts in the state the user last left it in, because showDetails
            // and hideDetails also save that choice.
            if (Utilities.UserPreferences.ShowUpdateCreationDetails)
            {
                this.showDetails();
            }
            else
            {
                this.hideDetails();
            }

            this.hookProject(project, taskList);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // unhookProject runs before the container is disposed, which clears the timeline
                // and makes later Cancel clicks do nothing.
                this.unhookProject();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        bool mCompleted;
        /// <summary>
        /// True only if every task's Perform returned true; a failed non-critical task leaves
        /// Completed true but this false.
        /// </summary>
        bool mAllCompleted;

        /// <summary>
        /// Gets a value indicating whether the tasks were completed.
        /// </summary>
        public bool Completed { get { return mCompleted; } }

        /// <summary>
        /// Gets a value indicating whether all of the tasks completed without any being canceled or erroring.
        /// </summary>
        public bool AllCompleted { get { return mAllCompleted; } }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public Dictionary<object, object> Properties { get { return mFinalProperties; } }

        bool mCanClose;
        bool mAutoClose;
        /// <summary>
        /// Set only by finishComplete, so it stays null after a cancel or an error.
        /// </summary>
        Dictionary<object, object> mFinalProperties;

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing is vetoed until a finish method sets mCanClose; the designer also turns off
            // the control box, so the Close button is the only way out.
            e.Cancel = !mCanClose;
        }

        void hookProject(UpdateProject project, System.Collections.Generic.IList<BackgroundTask> taskList)
        {
            // The task list is copied into a new List, so later changes to the caller's list do
            // not reach the running work.
            lock (mStateLock)
            {
                mProject = project;
                mTaskList = new List<BackgroundTask>();
                mThreadingManager = new BackgroundThreadManager();

                lock (mThreadingManager.Lock)
                {
                    foreach (BackgroundTask task in taskList)
                    {
                        mTaskList.Add(task);
                    }
                    lstTimeline.Populate(mTaskList);
                }
            }
        }

        void unhookProject()
        {
            lock (mStateLock)
            {
                // Does work only while mProject is non-null, so a second call changes nothing.
                if (mProject != null)
                {
                    mProject = null;
                    lstTimeline.Populate(null);
                    mThreadingManager = null;
                    mTaskList = null;
                }
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every BackgroundTasksForm instance.
        /// </summary>
        static object mStateLock = new object();

        /// <summary>
        /// Raises the <see cref="E:Shown"/> event.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Work starts only once the form is on screen. The references are packed into a
            // WorkState, so the worker reads these copies rather than the form's fields that
            // unhookProject later sets to null.
            System.Threading.ThreadPool.QueueUserWorkItem(this.startWork, new WorkState(mTaskList, mProject, mThreadingManager, mInitialProperties));
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            lock (mStateLock)
            {
                // Cancellation only sets a flag on the manager; startWork checks it before each
                // task and passes the manager to Perform.
                if (mThreadingManager != null)
                {
                    mThreadingManager.Cancel();
                }
            }
        }

        /// <summary>
        /// Represents the state to assume when doing work.
        /// </summary>
        class WorkState
        {
            /// <summary>
            /// Fields are copied once in OnShown and read only by startWork.
            /// </summary>
            public List<BackgroundTask> TaskList;
            public UpdateProject Project;
            public BackgroundThreadManager ThreadingManager;
            public Dictionary<object, object> InitialSharedProperties;

            public WorkState(List<BackgroundTask> taskList, UpdateProject project, BackgroundThreadManager threadingManager, Dictionary<Object, Object> initialSharedProperties)
            {
                this.TaskList = taskList;
                this.Project = project;
                this.ThreadingManager = threadingManager;
                this.InitialSharedProperties = initialSharedProperties;
            }
        }

        /// <summary>
        /// Raised by the expander; routing both directions through showDetails and hideDetails
        /// keeps the panel and the saved preference in step.
        /// </summary>
        private void expDetails_ExpandedChanged(object sender, EventArgs e)
        {
            if (expDetails.Expanded)
            {
                this.showDetails();
            }
            else
            {
                this.hideDetails();
            }
        }

        void showDetails() {
            expDetails.Expanded = true;
            pnlDetails.Visible = true;
            Utilities.UserPreferences.ShowUpdateCreationDetails = true;
        }

        void hideDetails() {
            expDetails.Expanded = false;
            pnlDetails.Visible = false;
            Utilities.UserPreferences.ShowUpdateCreationDetails = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so every UI change goes through Invoke or BeginInvoke.
        /// </summary>
        void startWork(object state) {
            WorkState loc = (WorkState) state;
            lock (mStateLock)
            {
                // A cancel clicked before the worker began ends the run at once, without creating
                // a logger or touching any task.
                if (loc.ThreadingManager.IsCanceled)
                {
                    this.BeginInvoke(new ThreadStart(this.finishCanceled));
                    return;
                }
            }


BackgroundTaskLogger log = new BackgroundTaskLogger(null);
try {
log.LineWritten += new EventHandler<WriteOutputTextEventArgs>(this.log_LineWritten);

        bool allFinished = true;

// An initial dictionary is used as it is, not copied, so tasks write into the caller's own object,
// and the same object is later returned through Properties.
Dictionary<object, object> sharedProps = (loc.InitialSharedProperties ?? new Dictionary<object, object>());

foreach (BackgroundTask task in loc.TaskList) {
// Checked before each task; the thrown exception is caught below and turned into finishCanceled.
if (loc.ThreadingManager.IsCanceled)
{
    throw new AsyncCanceledException();
}
// A fresh stack with one zero entry per top-level task, so leftovers from an earlier task cannot
// affect the bar.
mProgressStack = new Stack<int>();
mProgressStack.Push(0);
this.resetProgress(0);

try {
    this.hookTask(task);
    
    // An error already recorded on the task before it runs is written to the log first.
    if (task.Error != null) {
        log.WriteLine(string.Format(CultureInfo.CurrentCulture, global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Log_ErrorFormat, task.Error.Message));
    }
    
    // A false result from a non-critical task is only recorded in allFinished and the loop moves
    // on to the next task.
    if (!task.Perform(loc.ThreadingManager, loc.Project, this, sharedProps, log))
    {
        allFinished = false;
        if (task.IsCritical) {
            lock (mStateLock)
            {
                        // A critical failure stops the run: a task left in the Canceled state ends
                        // as a cancel, any other as an error carrying task.Error, which may be
                        // null. The finally below still unhooks the task.
                        if (task.State == BackgroundTaskState.Canceled)
                        {
                            this.BeginInvoke(new ThreadStart(this.finishCanceled));
                        }
                        else
                        {
                            this.BeginInvoke(new Action<Exception>(this.finishError), task.Error);
                        }
                        return;
            }
        }

        }
            }
            finally
            {
                this.unhookTask(task);
            }
            
            // Reached only for tasks that did not stop the run; the bar shows full before the next
            // task resets it to 0.
            this.resetProgress(100);
}

        
        lock (mStateLock)
    {
    // After the loop, completion is reported even if some non-critical tasks failed; allFinished
    // tells the two cases apart.
    this.BeginInvoke(new FinishCallback(this.finishComplete), sharedProps, allFinished);
            return;
    }

}
            catch (Exception ex) {
                // These three are rethrown rather than shown in the log.
                if (ex is StackOverflowException || ex is OutOfMemoryException || ex is ThreadAbortException)
                {
                    throw;
                }
                lock (mStateLock)
                {
                if (ex is AsyncCanceledException)
                {
                    this.BeginInvoke(new ThreadStart(this.finishCanceled));
                }
                else
                {
                    this.BeginInvoke(new Action<Exception>(this.finishError), ex);
                }
                return;
                }
                }
                finally {
                        // Runs on every exit path, including the early returns, so the logger no
                        // longer calls into the form.
                        log.LineWritten -= new EventHandler<WriteOutputTextEventArgs>(this.log_LineWritten);
                }
                }


void hookTask(BackgroundTask task) {
task.ProgressChanged += new ProgressChangedEventHandler(this.task_ProgressChanged);
task.SubTaskStarting += new EventHandler<SubTaskEventArgs>(this.task_SubTaskStarting);
task.SubTaskFinished += new EventHandler<SubTaskEventArgs>(this.task_SubTaskFinished);
            }


void unhookTask(BackgroundTask task)
{
    task.ProgressChanged -= new ProgressChangedEventHandler(this.task_ProgressChanged);
    task.SubTaskStarting -= new EventHandler<SubTaskEventArgs>(this.task_SubTaskStarting);
    task.SubTaskFinished -= new EventHandler<SubTaskEventArgs>(this.task_SubTaskFinished);
}

/// <summary>
/// On sub-task start, the parent keeps only its SubTaskFinished handler and the sub-task gets all
/// three. A parent progress report is then ignored while its child runs, and a nested sub-task is
/// handled the same way one level down.
/// </summary>
void task_SubTaskStarting(object sender, SubTaskEventArgs e)
        {
            this.unhookTask(e.ParentTask);
            // The parent raises the end of its sub-task, so that handler stays on it.
            e.ParentTask.SubTaskFinished += new EventHandler<SubTaskEventArgs>(this.task_SubTaskFinished);
            this.hookTask(e.SubTask);
            // Opens a new level for the sub-task, starting at 0, while the parent's last value
            // stays below it.
            mProgressStack.Push(0);
            this.resetProgress(0);
        }

        void task_SubTaskFinished(object sender, SubTaskEventArgs e)
        {
            this.unhookTask(e.SubTask);
            // Removing the parent's extra SubTaskFinished handler before hookTask adds all three
            // back leaves it with exactly one of each.
            e.ParentTask.SubTaskFinished -= new EventHandler<SubTaskEventArgs>(this.task_SubTaskFinished);
            this.hookTask(e.ParentTask);
            // Example: parent reported 40, sub-task pushed 0 and reached 70, so the stack is [40,
            // 70]; popping leaves 40 and the bar shows 40. A parent value of -1 (marquee) is
            // clamped to 0.
            mProgressStack.Pop();
            this.resetProgress(Math.Max(0, Math.Min(100, mProgressStack.Peek())));
        }

void task_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Invoke, not BeginInvoke, so the task waits until the stack and bar are updated.
            if (this.InvokeRequired)
            {
                this.Invoke(new ProgressChangedEventHandler(this.task_ProgressChanged), sender, e);
                return;
            }

            // Replaces the top entry, the current task's level, so the value can be restored when
            // a sub-task above it finishes.
            mProgressStack.Pop();
            mProgressStack.Push(e.ProgressPercentage);

            // A negative percentage switches the bar to marquee and leaves Value unchanged;
            // resetProgress switches back to Blocks.
            if (e.ProgressPercentage < 0)
            {
                prgProgress.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                // Values above 100 are capped at 100 before they reach the ProgressBar.
                int value = Math.Min(100, e.ProgressPercentage);
                prgProgress.Value = value;
            }
        }


/// <summary>
/// Sets the value and also leaves marquee mode; marshals to the UI thread when called from the
/// worker.
/// </summary>
void resetProgress(int value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<int>(this.resetProgress), value);
                return;
            }
            prgProgress.Value = value;
            prgProgress.Style = ProgressBarStyle.Blocks;
        }

        /// <summary>
        /// Raised on the worker thread for each log line and appended to the read-only log box on
        /// the UI thread.
        /// </summary>
        void log_LineWritten(object sender, WriteOutputTextEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<WriteOutputTextEventArgs>(this.log_LineWritten), sender, e);
                return;
            }

            txtLog.AppendText(e.Message + Environment.NewLine);
        }

        /// <summary>
        /// Runs on the UI thread via BeginInvoke; leaves Completed false and Properties null, and
        /// shows the Close button even when auto-close hid it.
        /// </summary>
        void finishCanceled()
        {
            txtLog.AppendText(global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.OperationCanceledByUser + Environment.NewLine);
            prgProgress.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = false;
            mCanClose = true;
            btnClose.Enabled = true;
            btnClose.Visible = true;
        }

        /// <summary>
        /// error may be null when a critical task failed without setting Error; then nothing is
        /// logged but the form still becomes closable.
        /// </summary>
        void finishError(Exception error)
        {
            if (error != null) {
                txtLog.AppendText(error.ToString() + Environment.NewLine);
            }
            prgProgress.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            prgProgress.Value = 0;
            btnCancel.Enabled = false;
            mCanClose = true;
            btnClose.Enabled = true;
            btnClose.Visible = true;
        }

        delegate void FinishCallback(Dictionary<object, object> properties, bool allFinished);
        /// <summary>
        /// The only place that sets Completed and Properties; the bar is forced to 100 whatever the
        /// last task reported.
        /// </summary>
        void finishComplete(Dictionary<object, object> properties, bool allCompleted)
        {
            prgProgress.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            prgProgress.Value = 100;
            btnCancel.Enabled = false;
            mFinalProperties = properties;
            mCanClose = true;
            mCompleted = true;
            mAllCompleted = allCompleted;
            btnClose.Enabled = true;

            // Auto-close happens only on this path; a cancel or error always waits for the user.
            if (mAutoClose) this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
