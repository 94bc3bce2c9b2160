/*
 * Static hub between the engine-facing UIController and the UI's forms. Each On method raises one
 * event synchronously on the caller's thread with a null sender. It first copies the delegate into
 * a local, so a handler removed between the null check and the call cannot cause a null
 * invocation. The two monitor-ready events remember that they already fired and call late
 * subscribers at once. A one-shot handshake lets one thread wait for another's Acknowledge: call
 * InitializeAcknowledgement, then WaitForAcknowledgement, while the other side calls Acknowledge.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.UI;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    internal static class UpdateContext
    {
        internal static event EventHandler<UpdateEngineProgressEventArgs> UpdateProgressChanged;
        internal static event EventHandler<WorkCompletedEventArgs> UpdateCompleted;
        internal static event EventHandler ExtractionStarted;
        internal static event EventHandler<WorkCompletedEventArgs> ExtractionCompleted;
        internal static event EventHandler EngineCancelRequested;
        internal static event EventHandler EnginePauseRequested;
        internal static event EventHandler EngineUnpauseRequested;
        internal static event EventHandler Ping;
        internal static event EventHandler Pong;
        internal static event EventHandler<UpdateYesNoRequestEventArgs> YesNoRequest;
        internal static event EventHandler<UpdateYesNoRequestEventArgs> YesNoResponse;
        /// <summary>
        /// A handler added after SetProcessMonitorReady has run is invoked once immediately, so it
        /// sees readiness whatever the order of setup. It also stays registered and fires again if
        /// readiness is set again.
        /// </summary>
        internal static event EventHandler ProcessMonitorReady
        {
            add
            {
                mProcessMonitorReady += value;
                if (mProcessMonitorIsReady)
                {
                    value(null, EventArgs.Empty);
                }
            }
            remove
            {
                mProcessMonitorReady -= value;
            }
        }
        /// <summary>
        /// Same late-subscriber replay as ProcessMonitorReady, driven by SetUIMonitorReady and
        /// mUIMonitorIsReady.
        /// </summary>
        internal static event EventHandler UIMonitorReady
        {
            add
            {
                mUIMonitorReady += value;
                if (mUIMonitorIsReady)
                {
                    value(null, EventArgs.Empty);
                }
            }
            remove
            {
                mUIMonitorReady -= value;
            }
        }
        internal static event EventHandler FormClosed;

        private static bool mProcessIsReady = false;
        private static bool mProcessMonitorIsReady = false;
        private static bool mUIMonitorIsReady = false;
        /// <summary>
        /// -1 means no UI process id is known. UIIsReady tests exactly this value, so any other id,
        /// including 0, counts as ready.
        /// </summary>
        private static int mUIProcessId = -1;
        /// <summary>
        /// Exists only from InitializeAcknowledgement to the end of the following
        /// WaitForAcknowledgement. It is null otherwise, which Acknowledge treats as nothing to
        /// signal.
        /// </summary>
        private static ManualResetEvent mAcknowledgmentEvent;

        /// <summary>
        /// Backing delegates for the two events with custom accessors, which cannot be invoked
        /// through the event name.
        /// </summary>
        private static EventHandler mProcessMonitorReady;
        private static EventHandler mUIMonitorReady;

        public static bool ProcessIsReady
        {
            get { return mProcessIsReady; }
            internal set { mProcessIsReady = value; }
        }

        public static bool UIIsReady
        {
            get { return mUIProcessId != -1; }
        }

        public static int UIProcessId
        {
            get { return mUIProcessId; }
            set { mUIProcessId = value; }
        }

        /// <summary>
        /// This must run before each WaitForAcknowledgement, because the wait disposes the event and
        /// clears the field afterwards.
        /// </summary>
        public static void InitializeAcknowledgement()
        {
            mAcknowledgmentEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Blocks for up to timeout milliseconds and returns true only if Acknowledge signalled the
        /// event in time, false on timeout. The finally block closes and clears the event either
        /// way, so each wait uses up one initialization.
        /// </summary>
        public static bool WaitForAcknowledgement(int timeout)
        {
            try
            {
                return mAcknowledgmentEvent.WaitOne(timeout, false);
            }
            finally
            {
                mAcknowledgmentEvent.Close();
                mAcknowledgmentEvent = null;
            }
        }

        private static void OnProcessMonitorReady(EventArgs e)
        {
            EventHandler h = mProcessMonitorReady;
            if(h != null)
            {
                h(null, e);
            }
        }

        private static void OnUIMonitorReady(EventArgs e)
        {
            EventHandler h = mUIMonitorReady;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void SetProcessMonitorReady()
        {
            // The flag is set before raising, so a handler subscribed from here on is called by
            // the add accessor rather than missed.
            mProcessMonitorIsReady = true;
            OnProcessMonitorReady(EventArgs.Empty);
        }

        internal static void SetUIMonitorReady()
        {
            mUIMonitorIsReady = true;
            OnUIMonitorReady(EventArgs.Empty);
        }

        internal static void Acknowledge()
        {
            // The field is read once because WaitForAcknowledgement may clear it concurrently. If
            // that wait closes the event after this read, Set throws ObjectDisposedException,
            // which is ignored, so an acknowledgement arriving after the wait ended has no effect.
            ManualResetEvent e = mAcknowledgmentEvent;
            if(e != null)
            {
                try
                {
                    e.Set();
                }
                catch (ObjectDisposedException)
                {
                    // Swallow
                }
            }
        }

        internal static void OnUpdateProgressChanged(UpdateEngineProgressEventArgs e)
        {
            EventHandler<UpdateEngineProgressEventArgs> h = UpdateProgressChanged;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnUpdateCompleted(WorkCompletedEventArgs e)
        {
            EventHandler<WorkCompletedEventArgs> h = UpdateCompleted;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnEngineCancelRequested(EventArgs e)
        {
            EventHandler h = EngineCancelRequested;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnEnginePauseRequested(EventArgs e)
        {
            EventHandler h = EnginePauseRequested;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnEngineUnpauseRequested(EventArgs e)
        {
            EventHandler h = EngineUnpauseRequested;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnExtractionStarted(EventArgs e)
        {
            EventHandler h = ExtractionStarted;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnExtractionCompleted(WorkCompletedEventArgs e)
        {
            EventHandler<WorkCompletedEventArgs> h = ExtractionCompleted;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnPing(EventArgs e)
        {
            EventHandler h = Ping;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnPong(EventArgs e)
        {
            EventHandler h = Pong;
            if (h != null)
            {
                h(null, e);
            }
        }

        /// <summary>
        /// Handlers run before this returns, so any Response a handler sets is already on e when
        /// the caller reads it.
        /// </summary>
        internal static void OnYesNoRequest(UpdateYesNoRequestEventArgs e)
        {
            EventHandler<UpdateYesNoRequestEventArgs> h = YesNoRequest;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnYesNoResponse(UpdateYesNoRequestEventArgs e)
        {
            EventHandler<UpdateYesNoRequestEventArgs> h = YesNoResponse;
            if (h != null)
            {
                h(null, e);
            }
        }

        internal static void OnFormClosed(EventArgs e)
        {
            EventHandler h = FormClosed;
            if (h != null)
            {
                h(null, e);
            }
        }
    }
}
