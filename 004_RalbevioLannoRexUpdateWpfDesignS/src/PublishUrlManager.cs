namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Cache;
    using System.Threading;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;
    using Ralbevio.LannoRex.Update.Controller.Design;
    using System.Globalization;

    /// <summary>
    /// Delegate used for the <see cref="PublishUrlManager.CheckUrlCompleted"/>
    /// event.
    /// </summary>
    /// <param name="sender">The object sending the event.</param>
    /// <param name="e">The arguments containing the outcome of the event.</param>
    internal delegate void CheckUrlCompletedEventHandler(object sender, CheckUrlCompletedEventArgs e);

    /// <summary>
    /// Delegate used for the <see cref="PublishUrlManager.CreateDirectoryCompleted"/>
    /// event.
    /// </summary>
    /// <param name="sender">The object sending the event.</param>
    /// <param name="e">The arguments containing the outcome of the event.</param>
    internal delegate void CreateDirectoryCompletedEventHandler(object sender, CreateDirectoryCompletedEventArgs e);

    /// <summary>
    /// Delegate used for the <see cref="PublishUrlManager.TestPublicUrlCompleted"/>
    /// event.
    /// </summary>
    /// <param name="sender">The object sending the event.</param>
    /// <param name="e">The arguments containing the outcome of the event.</param>
    internal delegate void TestPublicUrlCompletedEventHandler(object sender, TestPublicUrlCompletedEventArgs e);

    /// <summary>
    /// The base implementation of a publish URL manager.
    /// </summary>
    internal class PublishUrlManager {
        /// <summary>
        /// Occurs after any asynchronous operations to determine the validity
        /// of a publish URL have completed.
        /// </summary>
        public event CheckUrlCompletedEventHandler CheckUrlCompleted;

        /// <summary>
        /// Occurs after any asynchronous operations to create a directory in
        /// the publish URL have completed.
        /// </summary>
        public event CreateDirectoryCompletedEventHandler CreateDirectoryCompleted;

        /// <summary>
        /// Occurs after any asynchronous operations to test the publish URL have
        /// completed.
        /// </summary>
        public event TestPublicUrlCompletedEventHandler TestPublicUrlCompleted;

        /// <summary>
        /// Retrieves the appropriate type of <see cref="PublishUrlManager"/> to
        /// handle the specified URL and credentials.
        /// </summary>
        /// <param name="path">The path of the URL to handle.</param>
        /// <param name="credentials">The network credentials to use if connecting to the URL.</param>
        /// <returns>
        /// A <see cref="PublishUrlManager"/> instance.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if <paramref name="path"/> is not a valid URL scheme.
        /// </exception>
        public static PublishUrlManager GetManager(string path, NetworkCredential credentials) {
            // A relative or malformed path causes a UriFormatException, which is rethrown as an
            // ArgumentException with a format message.
            try {
                Uri p = new Uri(path);
                if(!Uri.CheckSchemeName(p.Scheme)) {
                    throw new ArgumentException(Resources.InvalidDownloadPath_Scheme);
                }

                // Schemes other than http, https, ftp and file are rejected, so callers only ever
                // get one of the three concrete managers.
                if(p.Scheme==Uri.UriSchemeHttp || p.Scheme == Uri.UriSchemeHttps) {
                    return new HttpPublishUrlManager(path, credentials);
                }
                else if(p.Scheme==Uri.UriSchemeFtp) {
                    return new FtpPublishUrlManager(path, credentials); 
                }
                else if(p.Scheme==Uri.UriSchemeFile) {
                    return new FilePublishUrlManager(path, credentials); 
                }
                else {
                    throw new ArgumentException(Resources.InvalidDownloadPath_Scheme);
                }
            }
            catch(UriFormatException ex) {
                throw new ArgumentException(Resources.InvalidDownloadPath_Format, ex);
            }
        }

        /// <summary>
        /// Gets the URL being handled by this publish URL manager.
        /// </summary>
        public string Url {
            get {
                    return mPath;
            }
        }

        /// <summary>
        /// Asynchronously checks whether or not the URL has been
        /// established (marked as active) by LannoRex Update.
        /// </summary>
        public void CheckUrlAsync() {
            // Only one asynchronous operation may run at a time per instance. A second Begin call
            // before completion throws InvalidOperationException.
            beginAsync();
            CheckUrlCallback callback = new CheckUrlCallback(checkUrlWork);
            // The delegate is passed as its own async state so the callback can call EndInvoke on
            // that same instance.
            callback.BeginInvoke(mCheckUrlWorkCallbackDelegate, callback);
        }

        /// <summary>
        /// Performs the URL check and posts the result to the waiting operation.
        /// </summary>
        private void checkUrlWork() {
            // Runs on a thread-pool thread. The result is posted through the AsyncOperation so the
            // completion event fires on the caller's synchronization context.
            CheckUrlCompletedEventArgs e = this.DoCheckUrlWork();
            mActiveAsyncOperation.PostOperationCompleted(mCheckUrlCompletedDelegate, e);
        }

        /// <summary>
        /// Override this in subclasses to implement a specialized method of
        /// checking the URL.
        /// </summary>
        /// <returns>
        /// A <see cref="CheckUrlCompletedEventArgs"/> instance reflecting the
        /// result of this request.
        /// </returns>
        protected virtual CheckUrlCompletedEventArgs DoCheckUrlWork() {
            // The base implementation returns null, so subscribers receive null args unless a
            // subclass overrides this.
            return null;
        }

        private void checkUrlCompleted(object state) {
            // The operation slot is cleared before the event is raised, so a handler may start
            // another asynchronous call.
            this.completeAsync();
            if(CheckUrlCompleted!=null) {
                CheckUrlCompleted(this, (CheckUrlCompletedEventArgs)state);
            }
        }

        /// <summary>
        /// EndInvoke is required to release the asynchronous call's resources. It also rethrows any
        /// exception from the work method here, and in that case no completion event is raised and
        /// the operation slot stays occupied.
        /// </summary>
        private void checkUrlWorkCallback(IAsyncResult asyncResult) {
            CheckUrlCallback callback = (CheckUrlCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Asynchronously determines whether or not testing a specified URL is valid.
        /// </summary>
        /// <param name="publicLocation">The URL to test.</param>
        /// <param name="publicCreds">The credentials to use when testing the URL.</param>
        public void TestPublicUrlAsync(string publicLocation, NetworkCredential publicCreds) {
            beginAsync();
            TestPublicUrlCallback callback = new TestPublicUrlCallback(testPublicUrlWork);
            callback.BeginInvoke(publicLocation, publicCreds, mTestPublicUrlCallbackDelegate, callback);
        }

        /// <summary>
        /// Performs the URL test and posts the result to the waiting operation.
        /// </summary>
        /// <param name="publicUrl">The URL to test.</param>
        /// <param name="publicCreds">The credentials with which to test the URL.</param>
        private void testPublicUrlWork(string publicUrl, NetworkCredential publicCreds) {
            TestPublicUrlCompletedEventArgs e = this.DoTestPublicUrlWork(publicUrl, publicCreds);
            mActiveAsyncOperation.PostOperationCompleted(mTestPublicUrlCompletedDelegate, e);
        }

        /// <summary>
        /// Override this in subclasses to implement a specialized method
        /// of testing a URL.
        /// </summary>
        /// <param name="publicUrl">The URL to test.</param>
        /// <param name="publicCreds">The credentials with which to test the URL.</param>
        /// <remarks>
        /// Successfully testing a URL means that it's valid. The URL is
        /// not marked as being established with LannoRex Update, LannoRex Update
        /// will perform that function. 
        /// </remarks>
        /// <returns>
        /// A <see cref="TestPublicUrlCompletedEventArgs"/> instance reflecting
        /// the result of this request.
        /// </returns>
        protected virtual TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds) {
            return null;
        }

        private void testPublicUrlCompleted(object state) {
            this.completeAsync();
            if(TestPublicUrlCompleted!=null) {
                TestPublicUrlCompleted(this, (TestPublicUrlCompletedEventArgs)state);
            }
        }

        private void testPublicUrlWorkCallback(IAsyncResult asyncResult) {
            TestPublicUrlCallback callback = (TestPublicUrlCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Checks that a corresponding test file exists in a specified URL.
        /// </summary>
        /// <param name="filename">The file name to check.</param>
        /// <param name="publicUrl">The URL to check in.</param>
        /// <param name="publicCreds">The credentials to use when accessing the URL.</param>
        /// <returns>True if the test file could be read; otherwise false.</returns>
        protected static bool CheckTestFile(string filename, string publicUrl, NetworkCredential publicCreds) {
            // A manager is chosen by scheme with no credentials, and the credentials go to the
            // read call instead.
            PublishUrlManager urlManager = GetManager(publicUrl, null);
            return urlManager.ReadTestFile(filename, publicCreds);
        }

        /// <summary>
        /// Override in subclasses to implement how to read a file from a URL.
        /// </summary>
        /// <param name="fileName">The name of the file to read.</param>
        /// <param name="creds">The credentials to use when reading the file.</param>
        /// <returns>True if the file could be read; otherwise false.</returns>
        protected virtual bool ReadTestFile(string fileName, NetworkCredential creds) {
            return false;
        }

        /// <summary>
        /// Asynchronously creates a set of application directories.
        /// </summary>
        /// <param name="applicationId">The application ID to create a set of directories for.</param>
        public void CreateDirectoryAsync(Guid applicationId) {
            beginAsync();
            CreateDirectoryCallback callback = new CreateDirectoryCallback(createDirectoryWork);
            callback.BeginInvoke(applicationId, mCreateDirectoryCallbackDelegate, callback);
        }

        /// <summary>
        /// Creates the directories and posts the result to the waiting operation.
        /// </summary>
        /// <param name="applicationId">The application ID to create directories for.</param>
        private void createDirectoryWork(Guid applicationId) {
            CreateDirectoryCompletedEventArgs e = this.DoCreateDirectoryWork(applicationId);
            mActiveAsyncOperation.PostOperationCompleted(mCreateDirectoryCompletedDelegate, e);
        }

        /// <summary>
        /// Override this to include code that implements creating a set of directories for the given application ID. 
        /// </summary>
        /// <param name="applicationId">The application ID to create directories for.</param>
        /// <returns>
        /// A <see cref="CreateDirectoryCompletedEventArgs"/> instance reflecting
        /// the result of this request.
        /// </returns>
        protected virtual CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId) {
            return null;
        }

        private void createDirectoryCompleted(object state) {
            this.completeAsync();
            if(CreateDirectoryCompleted!=null) {
                CreateDirectoryCompleted(this, (CreateDirectoryCompletedEventArgs)state);
            }
        }

        private void createDirectoryWorkCallback(IAsyncResult asyncResult) {
            CreateDirectoryCallback callback = (CreateDirectoryCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }

        private delegate void CheckUrlCallback();

        private delegate void CreateDirectoryCallback(Guid applicationId);

        private delegate void TestPublicUrlCallback(string publicUrl, NetworkCredential publicCreds);

        private void beginAsync() {
            // Atomically claims the operation slot. A new AsyncOperation is created even when the
            // slot is already taken, and that instance is then discarded.
            if(Interlocked.CompareExchange(ref mActiveAsyncOperation, AsyncOperationManager.CreateOperation(null), null)!=null) {
                throw new System.InvalidOperationException(Resources.InvalidOperationException_AsyncOperationInProgress);
            }
            ensureDelegates();
        }

        /// <summary>
        /// Delegates are built once on first use and reused. All six are created together, so
        /// checking one of them is enough.
        /// </summary>
        private void ensureDelegates() {
            if(mCheckUrlCompletedDelegate==null) {
                mCheckUrlCompletedDelegate = new SendOrPostCallback(this.checkUrlCompleted);
                mCheckUrlWorkCallbackDelegate = new AsyncCallback(this.checkUrlWorkCallback);

                mCreateDirectoryCompletedDelegate = new SendOrPostCallback(this.createDirectoryCompleted);
                mCreateDirectoryCallbackDelegate = new AsyncCallback(this.createDirectoryWorkCallback);

                mTestPublicUrlCompletedDelegate = new SendOrPostCallback(this.testPublicUrlCompleted);
                mTestPublicUrlCallbackDelegate = new AsyncCallback(this.testPublicUrlWorkCallback);
            }
        }

        private void completeAsync() {
            // A plain write, not interlocked, runs on the posted completion before any handler is
            // invoked.
            mActiveAsyncOperation = null;
        }

        /// <summary>
        /// The base URL.
        /// </summary>
        protected string mPath;

        /// <summary>
        /// The credentials to use when accessing the URL.
        /// </summary>
        protected NetworkCredential mCredentials;

        /// <summary>
        /// Gets a director file to place in the user application's
        /// root directory.
        /// </summary>
        /// <param name="applicationId">The application ID to use.</param>
        /// <returns>
        /// A string containing content for a director file.
        /// </returns>
        protected string getDirector(Guid applicationId) {
            // Fills the placeholders in the resource template: this assembly's version, the
            // license type, and the application ID in "D" form (hyphenated, without braces).
            string director = Resources.NewSetup_DirectorTemplate;
            director = director.Replace("<VERSION>", System.Reflection.Assembly.GetAssembly(typeof(PublishUrlManager)).GetName().Version.ToString());
            director = director.Replace("<LICENSE TYPE>", "trial");
            director = director.Replace("<APPLICATION ID>", applicationId.ToString("D", CultureInfo.InvariantCulture));

            return director;
        }

        private AsyncCallback mCheckUrlWorkCallbackDelegate;
        private SendOrPostCallback mCheckUrlCompletedDelegate;
        private AsyncCallback mCreateDirectoryCallbackDelegate;
        private SendOrPostCallback mCreateDirectoryCompletedDelegate;
        private AsyncCallback mTestPublicUrlCallbackDelegate;
        private SendOrPostCallback mTestPublicUrlCompletedDelegate;
        private AsyncOperation mActiveAsyncOperation;
    }
}
