/*
 * Entry point through which the update engine reports into the UI. As a MarshalByRefObject it can
 * be called by reference across application-domain or remoting boundaries. Each method only
 * forwards its call to a static UpdateContext event or ready flag, so UI code subscribes to
 * UpdateContext rather than to this object.
 */
using System;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    public sealed class UIController : MarshalByRefObject
    {
        public UIController()
        {
        }

        public void ReportUpdateProgress(int progressValue, int maximumValue, string progressDescription, PauseState pauseState, Core.UpdateState updateState)
        {
            UpdateContext.OnUpdateProgressChanged(new UpdateEngineProgressEventArgs(progressValue, maximumValue, progressDescription, pauseState, updateState));
        }

        public void ReportUpdateCompleted(bool canceled, bool suppressRestart, Exception error)
        {
            // The parameter order differs from WorkCompletedEventArgs, whose constructor takes the
            // error first and cancellation last.
            UpdateContext.OnUpdateCompleted(new WorkCompletedEventArgs(error, suppressRestart, canceled));
        }

        public void SetProcessReady()
        {
            UpdateContext.ProcessIsReady = true;
        }

        public void SetProcessMonitorReady()
        {
            UpdateContext.SetProcessMonitorReady();
        }

        public void ReportExtractionStarted()
        {
            UpdateContext.OnExtractionStarted(EventArgs.Empty);
        }

        public void ReportExtractionCompleted(bool canceled)
        {
            // Extraction outcomes carry no error and never suppress a restart; only cancellation
            // is reported.
            UpdateContext.OnExtractionCompleted(new WorkCompletedEventArgs(null, false, canceled));
        }

        public void Ping()
        {
            UpdateContext.OnPing(EventArgs.Empty);
        }

        public void Pong()
        {
            UpdateContext.OnPong(EventArgs.Empty);
        }

        public void RequestYesNo(UpdateYesNoRequestEventArgs e)
        {
            UpdateContext.OnYesNoRequest(e);
        }
    }
}
