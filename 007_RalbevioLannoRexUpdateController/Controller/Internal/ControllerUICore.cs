/*
 * Adapts an UpdateController into state that a display can bind to. Assigning UpdateController
 * moves the event handlers from the old controller to the new one. StartCheck begins a check, and
 * a check that finds an update goes straight on to a download. The completion events become State,
 * LastError, CurrentUpdate and byte counts, each raising PropertyChanged only when its value
 * changes. ControllerDisplay then maps a core's error and state to the long text a display shows.
 * StartCheck needs a controller assigned, and the handlers run wherever the controller raises its
 * events.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Controller.Properties;

namespace Ralbevio.LannoRex.Update.Controller.Internal
{
    /// <summary>
    /// The states a display shows; the numbers match the WPF UpdateState (Idle, Checking,
    /// NoUpdateAvailable, Downloading, ReadyToApply, Updating).
    /// </summary>
    internal enum ControllerUIState
    {
        /// <summary>
        /// The default value, and also the state after a cancelled operation or after an update
        /// chain ends with the application still open.
        /// </summary>
        Standby,
        Checking,
        /// <summary>
        /// Set when a completed check finds no update; the displays show the no-update text for it.
        /// </summary>
        ActionNeeded,
        Downloading,
        /// <summary>
        /// Reached only when a download completes without error or cancellation.
        /// </summary>
        ReadyToApply,
        /// <summary>
        /// Taken from the controller's CurrentAction, not from a completion event.
        /// </summary>
        Updating
    }

    /// <summary>
    /// Drives an UpdateController for a display: a check goes on to the download, and the state,
    /// error and progress are kept as properties with change notices. The controller's own
    /// notices come through as "UpdateController.&lt;name&gt;".
    /// </summary>
    internal class ControllerUICore : INotifyPropertyChanged
    {
        /// <summary>
        /// The core only attaches and removes handlers on it and never disposes it.
        /// </summary>
        private UpdateController mController;
        private ControllerUIState mState;
        private Exception mLastError;
        private UpdateInformation mCurrentUpdate;
        private long mBytesDownloaded;
        private long mTotalBytes;

        public event PropertyChangedEventHandler PropertyChanged;

        public UpdateController UpdateController
        {
            get { return mController; }
            set
            {
                // Handlers leave the old controller first, so a replaced controller no longer
                // changes this core's state.
                if (mController != null)
                {
                    mController.PropertyChanged -= controller_PropertyChanged;
                    mController.CheckForUpdateCompleted -= controller_CheckForUpdateCompleted;
                    mController.DownloadUpdateProgressChanged -= controller_DownloadUpdateProgressChanged;
                    mController.DownloadUpdateCompleted -= controller_DownloadUpdateCompleted;
                }
                mController = value;
                if (mController != null)
                {
                    mController.PropertyChanged += controller_PropertyChanged;
                    mController.CheckForUpdateCompleted += controller_CheckForUpdateCompleted;
                    mController.DownloadUpdateProgressChanged += controller_DownloadUpdateProgressChanged;
                    mController.DownloadUpdateCompleted += controller_DownloadUpdateCompleted;
                }
                // Raised even when the same controller is assigned again; its handlers are then
                // removed and attached anew, once each.
                OnPropertyChanged("UpdateController");
            }
        }

        public ControllerUIState State
        {
            get { return mState; }
            // These setters are private and compare before raising, so setting the same value
            // twice raises only one notice.
            private set { if (mState != value) { mState = value; OnPropertyChanged("State"); } }
        }

        public Exception LastError
        {
            get { return mLastError; }
            private set { if (mLastError != value) { mLastError = value; OnPropertyChanged("LastError"); } }
        }

        public UpdateInformation CurrentUpdate
        {
            get { return mCurrentUpdate; }
            private set { if (mCurrentUpdate != value) { mCurrentUpdate = value; OnPropertyChanged("CurrentUpdate"); } }
        }

        public long BytesDownloaded
        {
            get { return mBytesDownloaded; }
            private set { if (mBytesDownloaded != value) { mBytesDownloaded = value; OnPropertyChanged("BytesDownloaded"); } }
        }

        public long TotalBytes
        {
            get { return mTotalBytes; }
            private set { if (mTotalBytes != value) { mTotalBytes = value; OnPropertyChanged("TotalBytes"); } }
        }

        /// <summary>
        /// Starts a check; an update found is downloaded next.
        /// </summary>
        public void StartCheck()
        {
            // Error and progress are cleared before the state changes, so a binding that reacts to
            // State already sees the fresh values.
            LastError = null;
            BytesDownloaded = 0;
            TotalBytes = 0;
            State = ControllerUIState.Checking;
            try
            {
                mController.CheckForUpdateAsync();
            }
            catch (Exception ex)
            {
                // A synchronous throw, such as from a busy or disposed controller, is only
                // recorded: State stays Checking and no completion event follows.
                LastError = ex;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void controller_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ApplyUpdate sets CurrentAction to Updating while the launcher thread runs, and back
            // to None when that thread ends.
            if (e.PropertyName == "CurrentAction" && mController.CurrentAction == ControllerAction.Updating)
            {
                State = ControllerUIState.Updating;
            }
            else if (e.PropertyName == "CurrentAction" && mController.CurrentAction == ControllerAction.None && State == ControllerUIState.Updating)
            {
                // The launcher chain ended and the application stayed open.
                State = ControllerUIState.Standby;
            }
            // Every notice from the controller is forwarded under a prefixed name, for example
            // CurrentAction as "UpdateController.CurrentAction", so bindings can follow the
            // controller through the core.
            OnPropertyChanged("UpdateController." + e.PropertyName);
        }

        private void controller_CheckForUpdateCompleted(object sender, CheckForUpdateCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // On an error State stays Checking and only LastError signals the failure;
                // GetLongText looks at the error first.
                LastError = e.Error;
            }
            else if (e.Cancelled)
            {
                State = ControllerUIState.Standby;
            }
            else
            {
                // Copied even when nothing was found, in which case CurrentUpdate becomes null.
                CurrentUpdate = mController.CurrentUpdate;
                if (!e.Result)
                {
                    // A false Result means no update matched, so the core stops here without
                    // downloading.
                    State = ControllerUIState.ActionNeeded;
                    return;
                }
                State = ControllerUIState.Downloading;
                try
                {
                    // The download is started on the same context that raised the completion; by
                    // then the controller's CurrentAction is already None, so it is not rejected
                    // as busy.
                    mController.DownloadUpdateAsync();
                }
                catch (Exception ex)
                {
                    // As in StartCheck, a synchronous throw leaves State at Downloading with
                    // LastError set.
                    LastError = ex;
                }
            }
        }

        private void controller_DownloadUpdateProgressChanged(object sender, DownloadUpdateProgressChangedEventArgs e)
        {
            // The total is copied on every report because it can grow during a download when a
            // package's size is learned only from the response.
            TotalBytes = e.TotalBytes;
            BytesDownloaded = e.DownloadedBytes;
        }

        private void controller_DownloadUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // An error leaves State at Downloading; only LastError changes.
                LastError = e.Error;
            }
            else
            {
                State = e.Cancelled ? ControllerUIState.Standby : ControllerUIState.ReadyToApply;
            }
        }
    }

    /// <summary>
    /// The texts displays show for a state.
    /// </summary>
    internal static class ControllerDisplay
    {
        /// <summary>
        /// The long text of the core's state; withUI picks the texts that invite a click. Custom
        /// texts replace those of ReadyToApply and of no update.
        /// </summary>
        public static string GetLongText(ControllerUICore core, bool withUI, string readyToApplyText, string noUpdateText)
        {
            // An error outranks every state. With UI a generic text invites a click; without UI
            // the raw exception message is shown.
            if (core.LastError != null)
            {
                return withUI ? Resources.ControllerDisplay_LongText_ErrorWithUI : core.LastError.Message;
            }

            switch (core.State)
            {
                case ControllerUIState.Checking:
                    return Resources.ControllerDisplay_LongText_Checking;
                case ControllerUIState.ActionNeeded:
                    // A null or empty custom text falls back to the resource text.
                    return !string.IsNullOrEmpty(noUpdateText) ? noUpdateText : Resources.ControllerDisplay_LongText_NoUpdateAvailable;
                case ControllerUIState.Downloading:
                    return Resources.ControllerDisplay_LongText_Downloading;
                case ControllerUIState.ReadyToApply:
                    // A custom ready text is used whether or not the display has UI.
                    if (!string.IsNullOrEmpty(readyToApplyText))
                    {
                        return readyToApplyText;
                    }
                    return withUI ? Resources.ControllerDisplay_LongText_ReadyToApplyWithUI : Resources.ControllerDisplay_LongText_ReadyToApply;
                case ControllerUIState.Updating:
                    return Resources.ControllerDisplay_LongText_Updating;
                default:
                    // Standby, and any value outside the listed cases, take the idle texts.
                    return withUI ? Resources.ControllerDisplay_LongText_IdleWithUI : Resources.ControllerDisplay_LongText_Idle;
            }
        }
    }
}
