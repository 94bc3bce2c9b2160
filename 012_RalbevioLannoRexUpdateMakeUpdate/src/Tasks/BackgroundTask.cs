using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Represents a generic task that is performed on background thread.
    /// </summary>
    internal abstract class BackgroundTask {
        /// <summary>
        /// Context fields below are set only while the task is performing and cleared afterwards,
        /// so the protected helpers that read them (IsCanceled, CheckCancel, the sub-task methods)
        /// may be called only from within PerformCore.
        /// </summary>
        private BackgroundTaskState mState;
        private readonly string mName;
        private Exception mError;
        private readonly bool mIsCritical;
        private string mLog;
        private BackgroundThreadManager mThreadingManager;
        private IUpdateLog mChildLog;
        private Dictionary<object, object> mProperties;
        private Control mDialogOwner;
        private UpdateProject mProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundTask"/> class.
        /// </summary>
        /// <param name="name">Name of the task.</param>
        /// <param name="isCritical">Indicates whether to abort if task fails.</param>
        protected BackgroundTask(string name, bool isCritical) {
            // Every task needs a name because it is written as the header line of the task's log
            // section.
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            this.mName = name;
            this.mIsCritical = isCritical;
        }

        /// <summary>
        /// Occurs when the task's state changes.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Occurs when a line of log text is written on a <see cref="IUpdateLog"/> that is passed to the
        /// <see cref="PerformCore"/> method of the task.
        /// </summary>
        public event EventHandler<WriteOutputTextEventArgs> LogLineWritten;

        /// <summary>
        /// Occurs when progress of the task has changed.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Occurs when a sub-task is being started.
        /// </summary>
        public event EventHandler<SubTaskEventArgs> SubTaskStarting;

        /// <summary>
        /// Occurs when a sub-task has finished.
        /// </summary>
        public event EventHandler<SubTaskEventArgs> SubTaskFinished;

        /// <summary>
        /// Gets the name of the task.
        /// </summary>
        public string Name {
            get {
                return this.mName;
            }
        }

        /// <summary>
        /// Gets the current state of the task.
        /// </summary>
        public BackgroundTaskState State {
            get {
                return this.mState;
            }
        }

        /// <summary>
        /// Gets the log that this task has had written to it. This property will not be populated until the task
        /// has at least started performing.
        /// </summary>
        public string Log {
            get {
                return this.mLog ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the error that occurred while performing the task; or <see langword="null"/> if no error occurred.
        /// </summary>
        public Exception Error {
            get {
                return this.mError;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to abort the entire publish process if the task has failed.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the publish process is to be aborted upon failure; otherwise, <see langword="false"/>.
        /// </value>
        public bool IsCritical {
            get {
                return this.mIsCritical;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the task should be emphasized/highlighted, for example with a different color.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the task should be highlighted; otherwise, <see langword="false"/>.
        /// </value>
        public virtual bool Highlight {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the background operation has been canceled by the user.
        /// </summary>
        protected bool IsCanceled {
            get {
                return this.mThreadingManager.IsCanceled;
            }
        }

        /// <summary>
        /// Performs the task.
        /// </summary>
        /// <param name="threadManager">Manages the task thread.</param>
        /// <param name="project">The project whose data should be used as a base to build from.</param>
        /// <param name="dialogOwner">A control whose window should be used as the owner of UI.</param>
        /// <param name="properties">A dictionary that contains task properties that can be passed from another task.</param>
        /// <param name="log">An object to write log to.</param>
        /// <returns>
        /// <see langword="true"/> if the task was completed; <see langword="false"/> if the task was canceled.
        /// </returns>
        public bool Perform(BackgroundThreadManager threadManager, UpdateProject project, Control dialogOwner,
        Dictionary<object, object> properties, IUpdateLog log) {
            if (project == null) {
                throw new ArgumentNullException("project");
            }

            if (dialogOwner == null) {
                throw new ArgumentNullException("dialogOwner");
            }

            if (properties == null) {
                throw new ArgumentNullException("propertyTable");
            }

            if (threadManager == null) {
                throw new ArgumentNullException("threadManager");
            }

            if (log == null) {
                throw new ArgumentNullException("log");
            }

            return this.performInternal(threadManager, project, dialogOwner, properties, log);
        }

        /// <summary>
        /// Performs the task, without any user interaction. Dialogs and credential checks are skipped. If an error
        /// occurs, the task with fail immediately without retry or prompt.
        /// </summary>
        /// <param name="threadManager">Manages the task thread.</param>
        /// <param name="project">The project whose data should be used as a base to build from.</param>
        /// <param name="properties">A dictionary that contains task properties that can be passed from another task.</param>
        /// <param name="log">An object to write log to.</param>
        /// <returns>
        /// <see langword="true"/> if the task was completed; <see langword="false"/> if the task was canceled.
        /// </returns>
        public bool PerformNonInteractive(BackgroundThreadManager threadManager, UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            if (project == null) {
                throw new ArgumentNullException("project");
            }

            if (properties == null) {
                throw new ArgumentNullException("propertyTable");
            }

            if (threadManager == null) {
                throw new ArgumentNullException("threadManager");
            }

            if (log == null) {
                throw new ArgumentNullException("log");
            }

            return this.performInternal(threadManager, project, null, properties, log);
        }

        /// <summary>
        /// Performs the task.
        /// </summary>
        /// <param name="threadManager">Manages the task thread.</param>
        /// <param name="project">The project whose data should be used as a base to build from.</param>
        /// <param name="dialogOwner">A control whose window should be used as the owner of UI.</param>
        /// <param name="properties">A dictionary that contains task properties that can be passed from another task.</param>
        /// <param name="log">An object to write log to.</param>
        /// <returns>
        /// <see langword="true"/> if the task was completed; <see langword="false"/> if the task was canceled.
        /// </returns>
        private bool performInternal(BackgroundThreadManager threadManager, UpdateProject project, Control dialogOwner,
            Dictionary<object, object> properties, IUpdateLog log) {

            // These are stored before the cancel check because CheckCancel reads
            // mThreadingManager.
            this.mThreadingManager = threadManager;
            this.mProject = project;
            this.mProperties = properties;

            // This check is outside the try block, so a cancel that was already requested throws
            // AsyncCanceledException to the caller, and the state never moves to InProgress.
            this.CheckCancel();

            this.mState = BackgroundTaskState.InProgress;
            this.OnStateChanged(EventArgs.Empty);

            try {
                // The header goes out at the caller's indent and the body one level deeper; the
                // Unindent in the outer finally restores the level even when the task fails.
                log.WriteLine(this.Name);
                log.Indent();

                // The child logger keeps its own copy of every line, so Log holds only this task's
                // output while each line still reaches the outer log.
                var childLog = new BackgroundTaskLogger(log);
                this.mChildLog = childLog;

                bool completed;
                try {
                    // The owner is set only while PerformCore runs, so ShowDialog outside that
                    // window, or with a null owner, returns its default result.
                    this.mDialogOwner = dialogOwner;

                    childLog.LineWritten += this.mChildLog_LineWritten;
                    completed = this.PerformCore(project, properties, this.mChildLog);
                }
                finally {
                    this.mDialogOwner = null;

                    // The handler is detached and the text captured in a finally block, so Log is
                    // filled even when PerformCore throws.
                    childLog.LineWritten -= this.mChildLog_LineWritten;
                    this.mLog = childLog.GetText();
                }

                if (completed) {
                    this.setState(BackgroundTaskState.Complete);
                }
                else {
                    this.setState(BackgroundTaskState.Canceled);
                }

                return completed;
            }
            catch (Exception ex) {
                // These exceptions are rethrown instead of being recorded as a task failure.
                if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException) {
                    throw;
                }

                // A cancel raised through CheckCancel ends in the Canceled state, not Failed, and
                // Error stays null.
                if (ex is AsyncCanceledException) {
                    this.setState(BackgroundTaskState.Canceled);
                    return false;
                }

                this.mError = ex;
                this.setState(BackgroundTaskState.Failed);
                // A failed non-critical task returns true so the caller carries on. A failed
                // critical task returns false, the same value as a cancel; callers tell the two
                // apart by Error.
                return !this.IsCritical;
            }
            finally {
                log.Unindent();

                // Once these are cleared, IsCanceled or CheckCancel on this task would dereference
                // null until it is performed again.
                this.mThreadingManager = null;
                this.mProject = null;
                this.mProperties = null;
                this.mChildLog = null;
            }
        }

        private void setState(BackgroundTaskState state) {
            // The state change and the StateChanged handlers run while the manager lock is held. A
            // handler that waits on another thread that needs this lock would deadlock.
            lock (this.mThreadingManager.Lock) {
                this.mState = state;
                this.OnStateChanged(EventArgs.Empty);
            }
        }

        private delegate DialogResult ShowDialogCallback(Form form, DialogResult defaultResult);

        /// <summary>
        /// Shows a dialog window. The dialog window must have been designed with a DialogResult value of None set at
        /// its buttons in order for this call to function.
        /// </summary>
        /// <param name="form">The form to show.</param>
        /// <param name="defaultResult">The result to return in the event that UI is inaccessible.</param>
        /// <returns>The <see cref="DialogResult"/> for the form.</returns>
        protected DialogResult ShowDialog(Form form, DialogResult defaultResult) {
            if (form == null) {
                throw new ArgumentNullException("form");
            }

            // A null owner means the task runs non-interactively, so the caller's default stands
            // in for the user's answer.
            if (this.mDialogOwner == null) {
                return defaultResult;
            }

            // The call is marshalled to the UI thread and re-enters this method there, where
            // InvokeRequired is false and the dialog is shown directly.
            if (this.mDialogOwner.InvokeRequired) {
                var callback = new ShowDialogCallback(this.ShowDialog);
                return (DialogResult)this.mDialogOwner.Invoke(callback, new object[] { form, defaultResult });
            }

            return form.ShowDialog(this.mDialogOwner);
        }

        /// <summary>
        /// Reports a progress for this task.
        /// </summary>
        /// <param name="progressPercentage">The new percent complete for this task.</param>
        protected void ReportProgress(int progressPercentage) {
            // Callers pass -1 to request indeterminate (marquee) progress.
            this.OnProgressChanged(new ProgressChangedEventArgs(progressPercentage, null));
        }

        /// <summary>
        /// Raises an exception if this background operation has been canceled by the user.
        /// </summary>
        protected void CheckCancel() {
            if (this.mThreadingManager.IsCanceled) {
                throw new AsyncCanceledException();
            }
        }

        /// <summary>
        /// Runs a task inline with this task's context. Its lines go straight to the given log,
        /// with no header and no indent. No sub-task events are raised, exceptions propagate
        /// without setting Failed, and the inner task's Log is left unchanged.
        /// </summary>
        protected bool PerformTaskDirect(BackgroundTask task, IUpdateLog log) {
            task.mThreadingManager = this.mThreadingManager;
            task.mProject = this.mProject;
            task.mChildLog = this.mChildLog;
            task.mProperties = this.mProperties;

            task.CheckCancel();

            task.mState = BackgroundTaskState.InProgress;
            task.OnStateChanged(EventArgs.Empty);

            try {
                bool completed;
                try {
                    task.mDialogOwner = this.mDialogOwner;
                    completed = task.PerformCore(this.mProject, this.mProperties, log);
                }
                finally {
                    task.mDialogOwner = null;
                }

                if (completed) {
                    task.setState(BackgroundTaskState.Complete);
                }
                else {
                    task.setState(BackgroundTaskState.Canceled);
                }

                return completed;
            }
            finally {
                task.mThreadingManager = null;
                task.mProject = null;
                task.mProperties = null;
                task.mChildLog = null;
            }
        }

        /// <summary>
        /// Performs a sub task.
        /// </summary>
        /// <param name="task">The task to perform.</param>
        protected void PerformSubTask(BackgroundTask task) {
            try {
                this.OnSubTaskStarting(new SubTaskEventArgs(this, task));
                // The sub task writes into this task's child log, so its lines also appear in this
                // task's Log. A non-critical sub task that fails returns true, so nothing is
                // thrown for it here.
                if (!task.performInternal(this.mThreadingManager, this.mProject, this.mDialogOwner, this.mProperties, this.mChildLog)) {
                    if (task.Error != null) {
                        // The sub task's recorded failure is rethrown, so it fails this task in
                        // turn.
                        throw task.Error;
                    }
                    // A false result without an Error means the sub task was canceled.
                    throw new AsyncCanceledException();
                }
            }
            finally {
                // SubTaskFinished is raised even when the sub task throws.
                this.OnSubTaskFinished(new SubTaskEventArgs(this, task));
            }
        }

        /// <summary>
        /// Failures inside the sub task are caught by performInternal itself, so they show up here
        /// as a false result with task.Error set, while error stays null. A cancel is rethrown
        /// rather than reported.
        /// </summary>
        protected bool TryPerformSubTask(BackgroundTask task, out Exception error) {
            try {
                this.OnSubTaskStarting(new SubTaskEventArgs(this, task));
                try {
                    error = null;
                    return task.performInternal(this.mThreadingManager, this.mProject, this.mDialogOwner, this.mProperties, this.mChildLog);
                }
                catch (Exception ex) {
                    if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException) {
                        throw;
                    }

                    if (ex is AsyncCanceledException) {
                        throw;
                    }

                    error = ex;
                    return false;
                }
            }
            finally {
                this.OnSubTaskFinished(new SubTaskEventArgs(this, task));
            }
        }

        /// <summary>
        /// Retries the operation until it succeeds. On a credentials error the user is prompted,
        /// and any answer other than Cancel retries. Returns true when the operation ran and false
        /// when the login was declined. Other errors propagate, and a user cancel is checked before
        /// each attempt.
        /// </summary>
        protected bool PerformFileOperationWithCredentialCheck(PublishLocation location, System.Threading.ThreadStart operation) {
            if (operation == null) {
                throw new ArgumentNullException("operation");
            }

            var success = false;
            while (!success) {
                this.CheckCancel();

                try {
                    operation();
                    break;
                }
                catch (Exception ex) {
                    if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException) {
                        throw;
                    }

                    if (FileTransferHelper.IsCredentialsError(ex)) {
                        using (var dialog = new PublishErrorCredentialsForm(location)) {
                            // With no dialog owner the default Cancel applies, so a
                            // non-interactive run stops after the first credentials error.
                            var result = this.ShowDialog(dialog, DialogResult.Cancel);
                            if (result == DialogResult.Cancel) {
                                if (this.mChildLog != null) {
                                    this.mChildLog.WriteLine(Properties.Resources.BackgroundTask_LoginCanceled);
                                }
                                // Here success means stop retrying; it is inverted on return, so
                                // the caller sees false.
                                success = true;
                            }
                        }
                    }
                    else {
                        throw;
                    }
                }
            }

            return !success;
        }

        /// <summary>
        /// When overridden, performs the actual operation for this task.
        /// </summary>
        /// <param name="project">The project whose data should be used as a base to build from.</param>
        /// <param name="properties">A dictionary with property objects passed in from an external caller or another task.</param>
        /// <param name="log">An object to write log to.</param>
        /// <returns>
        /// <see langword="true"/> if the task was completed; <see langword="false"/> if the task was canceled.
        /// </returns>
        protected abstract bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log);

        private void mChildLog_LineWritten(object sender, WriteOutputTextEventArgs e) {
            this.OnLogLineWritten(e);
        }

        /// <summary>
        /// Raises the <see cref="StateChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains event data.</param>
        protected virtual void OnStateChanged(EventArgs e) {
            EventHandler handler = this.StateChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="LogLineWritten"/> event.
        /// </summary>
        /// <param name="e">A <see cref="WriteOutputTextEventArgs"/> that contains event data.</param>
        protected virtual void OnLogLineWritten(WriteOutputTextEventArgs e) {
            EventHandler<WriteOutputTextEventArgs> handler = this.LogLineWritten;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ProgressChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="ProgressChangedEventArgs"/> that contains event data.</param>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e) {
            ProgressChangedEventHandler handler = this.ProgressChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SubTaskStarting"/> event.
        /// </summary>
        /// <param name="e">A <see cref="SubTaskEventArgs"/> that contains event data.</param>
        protected virtual void OnSubTaskStarting(SubTaskEventArgs e) {
            EventHandler<SubTaskEventArgs> handler = this.SubTaskStarting;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SubTaskFinished"/> event.
        /// </summary>
        /// <param name="e">A <see cref="SubTaskEventArgs"/> that contains event data.</param>
        protected virtual void OnSubTaskFinished(SubTaskEventArgs e) {
            EventHandler<SubTaskEventArgs> handler = this.SubTaskFinished;
            if (handler != null) {
                handler(this, e);
            }
        }
    }

    internal class BackgroundTaskLogger : IUpdateLog {
        private int mIndentLevel;
        private readonly IUpdateLog mOuterLog;
        private readonly System.Text.StringBuilder mLogBuilder;

        public event EventHandler<WriteOutputTextEventArgs> LineWritten;

        public BackgroundTaskLogger(IUpdateLog outerLog) {
            this.mLogBuilder = new System.Text.StringBuilder();
            this.mOuterLog = outerLog;
        }

        public int IndentLevel {
            get {
                return this.mIndentLevel;
            }

            set {
                // The level is clamped at zero, so an extra Unindent has no effect.
                this.mIndentLevel = Math.Max(0, value);
            }
        }

        public void Indent() {
            this.IndentLevel++;
        }

        public void Unindent() {
            this.IndentLevel--;
        }

        public void WriteLine(string content) {
            // Each level adds two spaces; at level 3 a line is prefixed with six spaces.
            var indentedText = new string(' ', this.mIndentLevel * 2) + content;
            this.mLogBuilder.AppendLine(indentedText);

            if (this.mOuterLog != null) {
                this.mOuterLog.WriteLine(indentedText);
            }

            this.OnLineWritten(new WriteOutputTextEventArgs(indentedText));
        }

        public string GetText() {
            return this.mLogBuilder.ToString();
        }

        protected virtual void OnLineWritten(WriteOutputTextEventArgs e) {
            EventHandler<WriteOutputTextEventArgs> handler = this.LineWritten;
            if (handler != null) {
                handler(this, e);
            }
        }
    }
}
