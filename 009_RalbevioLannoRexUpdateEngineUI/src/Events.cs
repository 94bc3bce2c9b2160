/*
 * Event-argument types passed from the update engine to UI handlers. UpdateYesNoRequestEventArgs
 * carries a question and a nullable answer that a handler can fill in. WorkCompletedEventArgs
 * reports how a piece of work ended, with any error, a restart-suppression flag and a cancellation
 * flag.
 */
using System;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    [Serializable]
    public class UpdateYesNoRequestEventArgs : EventArgs
    {
        private string mMessage;
        /// <summary>
        /// Stays null, meaning no answer, unless the two-argument constructor or a handler supplies
        /// one.
        /// </summary>
        private bool? mResponse;

        public UpdateYesNoRequestEventArgs(string message)
            : this(message, null)
        {
        }

        public UpdateYesNoRequestEventArgs(string message, bool? response)
        {
            mMessage = message;
            mResponse = response;
        }

        public string Message
        {
            get { return mMessage; }
        }

        public bool? Response
        {
            get { return mResponse; }
            set { mResponse = value; }
        }
    }

    [Serializable]
    internal class WorkCompletedEventArgs : EventArgs
    {
        private Exception mError;
        private bool mSuppressRestart;
        private bool mCancelled;

        public WorkCompletedEventArgs(Exception error, bool suppressRestart, bool cancelled)
        {
            mError = error;
            mSuppressRestart = suppressRestart;
            mCancelled = cancelled;
        }

        public bool Cancelled
        {
            get { return mCancelled; }
        }

        public bool SuppressRestart
        {
            get { return mSuppressRestart; }
        }

        public Exception Error
        {
            get { return mError; }
        }
    }
}
