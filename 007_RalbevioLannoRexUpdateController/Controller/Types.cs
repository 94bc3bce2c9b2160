using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.Controller
{
    /// <summary>
    /// How the launcher is to gain the rights an update needs. Callers that named these otherwise:
    /// UAC is 003's AlwaysIfNeeded, 004's FullTrust and 007's UAC choice; LannoRexUpdateService is
    /// 004's AssemblyDotMfest and 007's Required.
    /// </summary>
    public enum UpdateElevationType
    {
        /// <summary>The update runs with the rights of the user.</summary>
        None,
        /// <summary>The update asks for elevation through UAC.</summary>
        UAC,
        /// <summary>The update runs through the LannoRex Update service.</summary>
        LannoRexUpdateService
    }

    /// <summary>
    /// Options of ApplyUpdate and UpdateInteractive. The low bits stay free for the engine's own
    /// ApplyUpdateOptions (AutoClose 1, NoUpdateWindow 2).
    /// </summary>
    [Flags]
    public enum ApplyUpdateOptions
    {
        Default = 0,
        /// <summary>The host application is not closed when the update starts.</summary>
        KeepOpen = 4,
        /// <summary>UpdateInteractive checks again even when an update is already known.</summary>
        ForceCheck = 8
    }

    /// <summary>
    /// The states of an update as the displays show them (the same order as the WPF UpdateState).
    /// </summary>
    public enum UpdateState
    {
        Idle,
        Checking,
        NoUpdateAvailable,
        Downloading,
        ReadyToApply,
        Updating
    }

    /// <summary>
    /// What the controller is doing.
    /// </summary>
    public enum ControllerAction
    {
        None,
        Checking,
        Downloading,
        Updating
    }

    public enum ControllerDisplayMode
    {
        Loose,
        IconOnly,
        ShortText,
        ShortTextAndIcon,
        LongText,
        LongTextAndIcon
    }

    public enum UpdateControlClickAction
    {
        CheckOrApply,
        ShowForm,
        BackgroundUpdate
    }

    public enum UpdateStartingResponse
    {
        Continue,
        Cancel
    }

    /// <summary>
    /// The result of a check: Result is true when an update was found (CurrentUpdate).
    /// </summary>
    public class CheckForUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly bool mResult;

        public CheckForUpdateCompletedEventArgs(Exception error, bool cancelled, object userState, bool result)
            : base(error, cancelled, userState)
        {
            mResult = result;
        }

        public bool Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return mResult;
            }
        }
    }

    public delegate void CheckForUpdateCompletedEventHandler(object sender, CheckForUpdateCompletedEventArgs e);

    public class DownloadUpdateProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public DownloadUpdateProgressChangedEventArgs(int progressPercentage, long downloadedBytes, long totalBytes, object userState)
            : base(progressPercentage, userState)
        {
            DownloadedBytes = downloadedBytes;
            TotalBytes = totalBytes;
        }

        public long DownloadedBytes { get; private set; }

        public long TotalBytes { get; private set; }
    }

    public delegate void DownloadUpdateProgressChangedEventHandler(object sender, DownloadUpdateProgressChangedEventArgs e);

    /// <summary>
    /// Raised before the launcher starts; a Cancel response stops the update.
    /// </summary>
    public class UpdateStartingEventArgs : EventArgs
    {
        public UpdateStartingEventArgs(bool isInitiatingController)
        {
            IsInitiatingController = isInitiatingController;
        }

        public bool IsInitiatingController { get; private set; }

        public UpdateStartingResponse Response { get; set; }
    }

    public delegate void UpdateStartingEventHandler(object sender, UpdateStartingEventArgs e);

    /// <summary>
    /// What the engine wrote to the registry about the last update of the application.
    /// </summary>
    public class LastUpdate
    {
        public Version StartingVersion { get; internal set; }

        public Version UpdateVersion { get; internal set; }

        public DateTime CompletedTime { get; internal set; }

        public string LogPath { get; internal set; }

        /// <summary>SUCCESS, FAIL or CANCEL.</summary>
        public string Result { get; internal set; }

        public string ErrorText { get; internal set; }
    }

    /// <summary>
    /// A display that drives an UpdateController.
    /// </summary>
    public interface IUpdateControl
    {
        string ApplicationName { get; }

        event EventHandler ApplicationNameChanged;

        void ApplyUpdate();

        void BeginCheck();

        void CancelOperation();

        void ShowDetailsForm();
    }

    /// <summary>
    /// An update could not be checked, downloaded or applied.
    /// </summary>
    [Serializable]
    public class UpdateException : Exception
    {
        public UpdateException() { }

        public UpdateException(string message) : base(message) { }

        public UpdateException(string message, Exception innerException) : base(message, innerException) { }

        protected UpdateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// A downloaded package does not match what Director.Xml and the public key say.
    /// </summary>
    [Serializable]
    public class ValidationException : UpdateException
    {
        public ValidationException() { }

        public ValidationException(string message) : base(message) { }

        public ValidationException(string message, Exception innerException) : base(message, innerException) { }

        protected ValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An operation was started on a controller that has been disposed.
    /// </summary>
    [Serializable]
    public class InstanceShutdownException : UpdateException
    {
        public InstanceShutdownException() { }

        public InstanceShutdownException(string message) : base(message) { }

        public InstanceShutdownException(string message, Exception innerException) : base(message, innerException) { }

        protected InstanceShutdownException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
