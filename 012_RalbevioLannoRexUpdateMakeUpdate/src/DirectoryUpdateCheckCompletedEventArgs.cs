using System;
using System.Xml.XPath;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Provides information about an update check that has completed.
    /// </summary>
    internal class DirectoryUpdateCheckCompletedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Every value is set once in the constructor and is only exposed through read-only
        /// properties.
        /// </summary>
        int mUpdateIndex;
        UpdateDirectoryUpdate mUpdate;
        PublishedUpdateState mState;
        Exception mError;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the DirectoryUpdateCheckCompletedEventArgs class.
        /// </summary>
        /// <param name="updateIndex">Index of the update.</param>
        /// <param name="update">The downloaded update.</param>
        /// <param name="state">The downloaded update's state.</param>
        /// <param name="error">Any error that occurred during the check.</param>
        public DirectoryUpdateCheckCompletedEventArgs(int updateIndex, UpdateDirectoryUpdate update, PublishedUpdateState state, Exception error) : base()
        {
            // UpdateIndex identifies the position of the update within the checker's collection,
            // so handlers can match this result to the update that was checked.
            this.mUpdateIndex = updateIndex;
            this.mUpdate = update;
            this.mState = state;
            this.mError = error;
        }

        #region Public Properties

        /// <summary>
        /// Gets the index of the update in the UpdateChecker's collection.
        /// </summary>
        public int UpdateIndex
        {
            get { return this.mUpdateIndex; }
        }

        /// <summary>
        /// Gets the downloaded update.
        /// </summary>
        public UpdateDirectoryUpdate Update
        {
            get { return this.mUpdate; }
        }

        /// <summary>
        /// Gets the updated update's state.
        /// </summary>
        public PublishedUpdateState State
        {
            get { return this.mState; }
        }

        /// <summary>
        /// Gets any error that occurred during the check.
        /// </summary>
        public Exception Error
        {
            get { return this.mError; }
        }

        #endregion Public Properties
    }
}
