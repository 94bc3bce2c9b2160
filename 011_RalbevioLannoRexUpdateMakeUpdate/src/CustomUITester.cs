/*
 * Drives a custom update UI through a simulated update so its behaviour can be watched.
 * TestUpdateUI loads the assembly from bytes, then blocks while an STA thread creates the UI,
 * hooks its pause, resume and cancel requests and runs a message loop. A thread-pool runner
 * (testUI) walks through extract, prepare, execute and cleanup phases and pushes each step to the
 * UI. Pause, resume and cancel requests go through the thread pool and set flags under the lock on
 * this instance, and a manual-reset event holds the runner while paused. A failure is stored in
 * mError and rethrown on the caller's thread once the STA thread ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine;
using System.Reflection;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester.Properties;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester
{
	internal class CustomUITester
	{
        private Assembly mAssembly;
        /// <summary>
        /// mGenerateError makes the execute phase stop at step 8 and roll back with a failure;
        /// mShowYesNoDialog shows a prompt at step 6.
        /// </summary>
        private bool mAutoClose;
        private bool mGenerateError;
        private bool mShowYesNoDialog;
        
        /// <summary>
        /// Set by finish; if the message loop ends while this is still false, the test counts as
        /// closed early.
        /// </summary>
        private bool mFinished;
        /// <summary>
        /// mPausing and mCancelling are written by thread-pool callbacks under lock(this) and read
        /// by the runner between steps.
        /// </summary>
        private bool mPausing;
        private bool mCancelling;
        /// <summary>
        /// Unsignaled while paused, so the runner blocks in pauseAndCheckCancel; resume and cancel
        /// set it. It stays null until testUI creates it.
        /// </summary>
        private ManualResetEvent mPauseEvent;

        /// <summary>
        /// Last values sent through update, kept so a pause can resend the same description,
        /// progress and update state with only the UI state changed.
        /// </summary>
        private int mLastProgressValue;
        private int mLastProgressMaximum;
        private string mLastDescription;
        private UpdateUIState mLastUIState;
        private UpdateState mLastUpdateState;

        /// <summary>
        /// Written by the STA thread or the runner, and rethrown by TestUpdateUI after Join.
        /// </summary>
        private Exception mError;

		public CustomUITester()
		{
		}

        public void TestUpdateUI(byte[] assemblyBytes, bool autoClose, bool generateError, bool showYesNoDialog)
        {
            mAssembly = Assembly.Load(assemblyBytes);
            mAutoClose = autoClose;
            mGenerateError = generateError;
            mShowYesNoDialog = showYesNoDialog;

            // Windows Forms UI needs a single-threaded apartment, hence a dedicated STA thread;
            // Join makes this call block until its message loop has ended.
            Thread runner = new Thread(new ThreadStart(testUpdateUIThread));
            runner.SetApartmentState(ApartmentState.STA);
            runner.Start();
            runner.Join();

            if (mError != null)
            {
                throw mError;
            }
        }

        private void testUpdateUIThread()
        {
            IUpdateUI ui;
            try
            {
                // Failure to find or construct the UI type ends the thread before any message loop
                // starts, and the error reaches the caller.
                ui = new ThreadSafeUI(findUIType(mAssembly));
            }
            catch (Exception ex)
            {
                mError = ex;
                return;
            }
            // Hooked before the UI is opened, so a request made as soon as it shows is not lost.
            ui.RequestCancel += ui_RequestCancel;
            ui.RequestPause += ui_RequestPause;
            ui.RequestResume += ui_RequestResume;

            // Blocks until the context exits, which happens when the UI raises Closed or when the
            // runner calls Application.Exit after an exception.
            Application.Run(new UIApplicationContext(this, ui, new UpdateUIContext(0, 1)));

            // No recorded error and no finish means the window was closed mid-run.
            if (mError == null && !mFinished)
            {
                mError = new InvalidOperationException(Resources.InvalidOperationException_UpdateUIClosedEarly);
            }
        }

        private void ui_RequestCancel(object sender, EventArgs e)
        {
            // Each request is handled on the thread pool, so the UI's event handler returns
            // without taking the lock.
            ThreadPool.QueueUserWorkItem(new WaitCallback(cancel));
        }

        private void ui_RequestPause(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(pause));
        }

        private void ui_RequestResume(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(resume));
        }

        private void testUI(object state)
        {
            try
            {
                IUpdateUI ui = (IUpdateUI)state;
                lock (this)
                {
                    // Created under the lock, so pause and resume, which check for null under the
                    // same lock, see either nothing or this event.
                    mPauseEvent = new ManualResetEvent(mPausing);
                }

                Thread.Sleep(200);

                update(ui, UpdateUIState.Busy, UpdateState.None, Resources.CustomUITest_Extracting, 0, 0);

                // Thirty 100 ms checks during the busy extract step; a cancel here finishes as
                // Cancelled with no rollback.
                for (int i = 0; i < 30; i++)
                {
                    Thread.Sleep(100);
                    lock (this)
                    {
                        if (mCancelling)
                        {
                            finish(ui, UpdateResult.Cancelled, null);
                            return;
                        }
                    }
                }

                // Progress runs against 10000: prepare goes from 0 to 1080 in steps of 120,
                // execute from 1200 to 8400 in steps of 800, and cleanup from 9200 to 9920 in
                // steps of 80. For example, execute step i = 3 reports 1200 + 3 * 800 = 3600.
                int maximum = 10000;
                int progress = 0;
                bool wasCancelled = false;
                int lastPrepared = 0;
                int lastExecuted = 0;

                // Prepare
                for (int i = 0; i < 10; i++)
                {
                    update(ui, UpdateUIState.Running, UpdateState.None, 
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.CustomUITest_PrepareFormat, i + 1), 
                            progress + i * 120, maximum);
                    Thread.Sleep(150);

                    // Recorded before the pause check, so a cancel after step i rolls back step i
                    // as well.
                    lastPrepared = i;

                    if (!pauseAndCheckCancel(ui))
                    {
                        wasCancelled = true;
                        break;
                    }
                }

                // Rollback preparation.
                if (wasCancelled)
                {
                    // lastExecuted is still 0 here, so the rollback also shows one
                    // execute-rollback step for i = 0.
                    rollback(ui, lastPrepared, lastExecuted);
                    finish(ui, UpdateResult.Cancelled, null);
                    return;
                }

                // Execute
                progress = 1200;
                for (int i = 0; i < 10; i++)
                {
                    update(ui, UpdateUIState.Running, UpdateState.ExecutingCritical,
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.CustomUITest_ExecuteFormat, i + 1),
                            progress + i * 800, maximum);
                    // The prompt's answer is not used; that step skips the 500 ms delay instead.
                    if (mShowYesNoDialog && i == 5)
                    {
                        ui.ShowYesNoPrompt("Test question. Yes or no?");
                    }
                    else if (mGenerateError && i == 7)
                    {
                        // Breaking before lastExecuted is set leaves it at 6, so the error
                        // rollback walks execute steps 6 down to 0.
                        break;
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                    lastExecuted = i;

                    if (!pauseAndCheckCancel(ui))
                    {
                        wasCancelled = true;
                        break;
                    }
                }

                // Rollback execution.
                if (wasCancelled)
                {
                    rollback(ui, lastPrepared, lastExecuted);
                    finish(ui, UpdateResult.Cancelled, null);
                    return;
                }

                // Error generated
                if (mGenerateError)
                {
                    // The exception is thrown and caught so it carries a stack trace when passed
                    // to finish.
                    rollback(ui, lastPrepared, lastExecuted);
                    try
                    {
                        throw new InvalidOperationException("Test error.");
                    }
                    catch (InvalidOperationException ex)
                    {
                        finish(ui, UpdateResult.Failed, ex);
                        return;
                    }
                }

                // Cleanup
                progress = 9200;
                // Cleanup has no pause or cancel checks, so once execution is done the run ends
                // with Success unless an exception is thrown.
                for (int i = 0; i < 10; i++)
                {
                    update(ui, UpdateUIState.Running, UpdateState.ExecutingNonCritical,
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.CustomUITest_CleanupFormat, i + 1),
                            progress + i * 80, maximum);
                    Thread.Sleep(100);
                }

                // Finish
                finish(ui, UpdateResult.Success, null);
            }
            catch (Exception ex)
            {
                // Application.Exit ends the STA thread's message loop; because mError is already
                // set, testUpdateUIThread does not replace it with the closed-early error.
                mError = ex;
                Application.Exit();
            }
        }

        /// <summary>
        /// Records the sent values before forwarding them to the UI, so that pauseAndCheckCancel
        /// can repeat them.
        /// </summary>
        private void update(IUpdateUI ui, UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
        {
            mLastUIState = uiState;
            mLastUpdateState = updateState;
            mLastDescription = description;
            mLastProgressValue = progressValue;
            mLastProgressMaximum = progressMaximum;
            ui.Update(uiState, updateState, description, progressValue, progressMaximum);
        }

        private void rollback(IUpdateUI ui, int prepared, int executed)
        {
            // Mirrors the forward progress values in reverse: executed steps go from 1200 +
            // executed * 800 down to 1200, then prepared steps from prepared * 120 down to 0. Both
            // loops include index 0, so each runs at least once.
            int progress = 1200;
            int maximum = 10000;
            for (int i = executed; i >= 0; i--)
            {
                update(ui, UpdateUIState.Busy, UpdateState.ExecutingRollback, 
                    string.Format(CultureInfo.CurrentCulture,
                        Resources.CustomUITest_RollbackExecuteFormat, i + 1),
                        progress + i * 800, maximum);
                Thread.Sleep(250);
            }

            progress = 0;
            for (int i = prepared; i >= 0; i--)
            {
                update(ui, UpdateUIState.Busy, UpdateState.PreparingRollback,
                    string.Format(CultureInfo.CurrentCulture,
                        Resources.CustomUITest_RollbackPrepareFormat, i + 1),
                        progress + i * 120, maximum);
                Thread.Sleep(75);
            }
        }

        /// <summary>
        /// Returns false when the run should stop. While paused it shows the last step as Paused
        /// and waits for the event, then either reports the cancel or restores Running with the
        /// same step.
        /// </summary>
        private bool pauseAndCheckCancel(IUpdateUI ui)
        {
            bool isPausing;
            lock (this)
            {
                isPausing = mPausing;
            }
            if (isPausing)
            {
                update(ui, UpdateUIState.Paused, mLastUpdateState, mLastDescription, mLastProgressValue, mLastProgressMaximum);
                mPauseEvent.WaitOne();
                if (mCancelling)
                {
                    return false;
                }
                update(ui, UpdateUIState.Running, mLastUpdateState, mLastDescription, mLastProgressValue, mLastProgressMaximum);
            }
            else if (mCancelling)
            {
                return false;
            }

            return true;
        }

        private void finish(IUpdateUI ui, UpdateResult result, Exception error)
        {
            string message;
            if (result == UpdateResult.Cancelled)
                message = Resources.CustomUITest_FinishCancelled;
            else if (result == UpdateResult.Failed)
                message = Resources.CustomUITest_FinishFail;
            else
                message = Resources.CustomUITest_FinishSuccess;

            // Set before ui.Finish, so a close triggered from Finish already sees the run as
            // finished.
            mFinished = true;
            ui.Finish(result, message, error);
            // Failed runs always close; otherwise the window stays open for the user to close,
            // unless auto-close was asked for.
            if (mAutoClose || result == UpdateResult.Failed)
            {
                ui.Close();
            }
        }

        private void cancel(object state)
        {
            lock (this)
            {
                mCancelling = true;
                // Resuming releases a runner waiting in pauseAndCheckCancel so it can see
                // mCancelling; the lock is reentrant, so the nested lock in resume does not block.
                resume(null);
            }
        }

        private void pause(object state)
        {
            lock (this)
            {
                // If the event does not exist yet, only the flag is set.
                mPausing = true;
                ManualResetEvent pauseEvent = mPauseEvent;
                if (pauseEvent != null)
                {
                    try
                    {
                        mPauseEvent.Reset();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private void resume(object state)
        {
            lock (this)
            {
                mPausing = false;
                ManualResetEvent pauseEvent = mPauseEvent;
                if (pauseEvent != null)
                {
                    try
                    {
                        mPauseEvent.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private IUpdateUI findUIType(Assembly assembly)
        {
            Type searchType = typeof(IUpdateUI);

            foreach (Type type in assembly.GetTypes())
            {
                // Takes the first public concrete type assignable to IUpdateUI that has a public
                // parameterless constructor. Types without one are skipped, and the order among
                // several matches is whatever GetTypes returns.
                if (type.IsPublic && type != searchType && ! type.IsAbstract && searchType.IsAssignableFrom(type))
                {
                    ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
                    if (ctor != null)
                    {
                        return (IUpdateUI)ctor.Invoke(null);
                    }
                }
            }

            // No match at all fails with the assembly's full name in the message.
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                Resources.InvalidOperationException_CouldNotFindUpdateUIType, assembly.FullName));
        }

        private class UIApplicationContext : ApplicationContext
        {
            private IUpdateUI mUI;

            /// <summary>
            /// Closed is hooked before Open, and the runner is queued only after Open returns, so
            /// simulated updates start against an open UI.
            /// </summary>
            public UIApplicationContext(CustomUITester tester, IUpdateUI ui, UpdateUIContext context)
            {
                mUI = ui;
                mUI.Closed += mUI_Closed;
                mUI.Open(context);
                ThreadPool.QueueUserWorkItem(new WaitCallback(tester.testUI), ui);
            }

            private void mUI_Closed(object sender, EventArgs e)
            {
                // Unhooks itself, then ExitThread ends the message loop so Application.Run in
                // testUpdateUIThread returns.
                mUI.Closed -= mUI_Closed;
                this.ExitThread();
            }
        }
	}
}
