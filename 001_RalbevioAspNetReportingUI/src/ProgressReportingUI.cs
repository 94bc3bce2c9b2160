using Ralbevio.LannoRex.Update.Engine.Core;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;

namespace Ralbevio.AspNet.ReportingUI
{
    /// <summary>
    /// Payload serialized by JavaScriptSerializer and posted as the JSON body, so property names
    /// here become the JSON field names the server reads.
    /// </summary>
    public class ProgressData
    {
        public int UpdateNumber { get; set; }
        public int TotalUpdates { get; set; }
        public string Summary { get; set; }
        public int PercentComplete { get; set; }
        public string ExecutionId { get; set; }

        public ProgressData()
        {
            // Defaults to empty rather than null so a payload built without setting these still
            // carries strings.
            Summary = string.Empty;
            ExecutionId = string.Empty;
        }
    }

    /// <summary>
    /// Implementation of IUpdateUI optimized for ASP.NET Webapps.  Calling Update posts the progress as Json
    /// to the reporting URI.
    /// </summary>
    public class ProgressReportingUI : IUpdateUI
    {
        #region Interface events

        /// <summary>
        /// Invoked when the UI is requested to close.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Invoked when the UI is requested to cancel the update.
        /// </summary>
        public event EventHandler RequestCancel;

        /// <summary>
        /// Invoked when the promp UI is requested to pause the update.
        /// </summary>
        public event EventHandler RequestPause;

        /// <summary>
        /// Invoked from the UI to allow the UI to resume the update.
        /// </summary>
        public event EventHandler RequestResume;

        #endregion

        #region Interface methods

        /// <summary>
        /// Closes the update UI.
        /// </summary>
        public void Close()
        {
            // The engine ends its process once the UI has closed, so the reports still queued
            // (the finish report above all) are sent first.
            TaskQueue.WaitUntilIdle(TimeSpan.FromSeconds(10));
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Completes the update process and shows update UI state accordingly.
        /// </summary>
        /// <param name="result">Indicates the result of the update - if the update succeeds, fails, or is cancelled.</param>
        /// <param name="description">UI-visible description of the state of the update.</param>
        /// <param name="updateError">If not <b>null</b>, indicates that the update failed accompanied by the exception of the error.</param>
        public void Finish(Ralbevio.LannoRex.Update.Engine.Core.UpdateResult result, string description, Exception updateError)
        {
            string summary = string.Empty;
            // Any other result leaves the summary empty.
            if (result == UpdateResult.Success)
            {
                summary = "Update finished";
            }
            else if (result == UpdateResult.Cancelled)
            {
                summary = "Update cancelled";
            }
            else if (result == UpdateResult.Failed)
            {
                summary = "Update failed";
            }

            // Clear drops queued but unsent reports so the final state is not delayed behind stale
            // progress; a post already in flight still completes.
            ProgressReportListener listener = new ProgressReportListener();
            listener.Clear();
            //Enqueue finished state at 100%.
            ProgressData data = new ProgressData
            {
                ExecutionId = mExecutionId.ToString(),
                PercentComplete = 100,
                Summary = summary,
                TotalUpdates = mUpdateCount,
                UpdateNumber = mUpdateIndex
            };
            listener.ReportProgress(data);
        }

        /// <summary>
        /// Prompts the user with a yes-no question.
        /// </summary>
        /// <remarks>
        /// ProgressReportingUI status always answers yes to all prompts.
        /// </remarks>
        /// <param name="message">The question to answer.</param>
        /// <returns>Always <see cref="YesNoResponse.Yes"/>.</returns>
        public YesNoResponse ShowYesNoPrompt(string message)
        {
            return YesNoResponse.Yes;           
        }

        #endregion

        #region Tuneables

        /// <summary>
        /// Raises the <see cref="RequestCancel"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnRequestCancel(EventArgs e)
        {
            if (RequestCancel != null)
            {
                RequestCancel(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="RequestPause"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnRequestPause(EventArgs e)
        {
            if (RequestPause != null)
            {
                RequestPause(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="RequestResume"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnRequestResume(EventArgs e)
        {
            if (RequestResume != null)
            {
                RequestResume(this, e);
            }
        }

        #endregion

        #region TuneablesOverride

        /// <summary>
        /// Opens the UI and records the position of the update in the chain.
        /// </summary>
        /// <param name="context">Context information for the update.</param>
        public void Open(UpdateUIContext context)
        {
            // Index and count are stored so every report, including the final one, names the
            // position in the chain.
            mUpdateIndex = context.ChainedUpdateIndex;
            mUpdateCount = context.ChainedUpdateCount;
        } 

        #endregion

        #region StatusBarGUIHandling

        /// <summary>
        /// Updates limited UI
        /// </summary>
        /// <param name="uiState">The current <see cref="UpdateUIState"/> to be represented</param>
        /// <param name="updateState">The current <see cref="UpdateState"/> to be represented.</param>
        /// <param name="description">Description of the update state.</param>
        /// <param name="progressValue">The current progress between 0 and <paramref name="progressMaximum" />.</param>
        /// <param name="progressMaximum">Value representing the progress of the update</param>
        public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
        {
            try
            {
                if (description != null && description.StartsWith("ExecutionId"))
                {
                    // Takes everything after the first colon as the Guid text; a malformed value
                    // throws here and is only logged by the catch below. The id is static, so it
                    // carries over to every later instance in the process.
                    mExecutionId = new Guid(description.Substring(description.IndexOf(":") + 1));
                }

                // Only the first ReportingUri message takes effect; later ones are ignored once
                // the static URI is set, so the endpoint cannot be changed mid-run.
                if (description != null && description.StartsWith("ReportingUri") && string.IsNullOrEmpty(ProgressReportListener.ReportingURI))
                {
                      ProgressReportListener.ReportingURI = description.Substring(description.IndexOf(":") + 1).Trim();
                }

                // Nothing is reported until an ExecutionId message has arrived, so the server
                // never receives progress without a run id.
                if (mExecutionId != Guid.Empty)
                {
                    int percentComplete;
                    // Guards against division by zero when the engine sends no maximum; progress
                    // then reads 0%.
                    if (progressMaximum > 0)
                    {
                        // Integer division truncates, e.g. 2 of 3 gives 200 / 3 = 66. The multiply
                        // happens first, so values above int.MaxValue / 100 would overflow.
                        percentComplete = (progressValue * 100) / progressMaximum;
                    }
                    else
                    {
                        percentComplete = 0;
                    }

                    string desc = string.Empty;

                    if (uiState == UpdateUIState.NotStarted)
                    {
                        desc = "Extracting...";
                    }
                    else if (uiState == UpdateUIState.Running)
                    {
                        desc = string.Format(CultureInfo.CurrentCulture, "Applying: {0}%", percentComplete);
                    }
                    else if (uiState == UpdateUIState.Paused)
                    {
                        desc = string.Format(CultureInfo.CurrentCulture, "Paused: {0}%", percentComplete);
                    }

                    // Any non-empty engine description replaces the state text, so the state text
                    // is sent only when the description is empty or null.
                    if (!string.IsNullOrEmpty(description))
                    {
                        desc = description;
                    }

                    //Report progress back to the server.
                    ProgressData data = new ProgressData();
                    data.ExecutionId = mExecutionId.ToString();
                    data.UpdateNumber = mUpdateIndex;
                    data.TotalUpdates = mUpdateCount;
                    data.Summary = desc;
                    data.PercentComplete = percentComplete;
                    ProgressReportListener listener = new ProgressReportListener();
                    listener.ReportProgress(data);
                }
            }
            catch (Exception ex)
            {
                // All failures, including a bad Guid, end here, so the update engine never sees an
                // exception from Update. Writing to the event log can itself throw if the source
                // cannot be used.
                System.Diagnostics.EventLog.WriteEntry("IISWebUpdateProgressReportingUI", ex.Message);
            }
        } 

        #endregion

        #region private Data

        /// <summary>
        /// Static so the run id seen by one UI instance is shared with any later instances in the
        /// same process.
        /// </summary>
        private static Guid mExecutionId = Guid.Empty;

        private int mUpdateIndex;
        private int mUpdateCount;

        #endregion

    }
}
