/*
 * Checks, prepares and verifies a publish location given as a URL, picking an HTTP, FTP or
 * file-system implementation from the URL scheme. The base class runs three operations on a
 * thread-pool thread through asynchronous delegate invocation: check that the location exists,
 * create it and write a director XML file into it, and test that a second public URL can read
 * files written there. When an operation finishes, the base class raises its completed event on
 * the synchronization context captured when the operation began. Subclasses supply only the
 * synchronous Do...Work overrides and ReadTestFile, while the base allows one operation at a time
 * per instance. The public-URL test writes a uniquely named text file through this manager, builds
 * a second manager for the public URL to read it back, and then deletes it. The file-system
 * variant runs its I/O under Windows impersonation when a user name is supplied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using Ralbevio.LannoRex.Update.Controller.Design.Properties;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    internal class PublishUrlManager
    {
        /// <summary>
        /// Gets the publish URL manager that handles the scheme of the specified path.
        /// </summary>
        /// <param name="path">The download URL.</param>
        /// <param name="credentials">The credentials used to access the path.</param>
        /// <exception cref="ArgumentException"><paramref name="path"/> is not a valid URI.</exception>
        public static PublishUrlManager GetManager(string path, NetworkCredential credentials)
        {
            // A relative or malformed string makes the Uri constructor throw UriFormatException,
            // which the catch below rewraps as ArgumentException with the original as inner
            // exception. A null path throws ArgumentNullException from the constructor, and that
            // is not caught here.
            try
            {
                Uri uri = new Uri(path);
                if (!Uri.CheckSchemeName(uri.Scheme))
                {
                    throw new ArgumentException(Resources.InvalidDownloadPath_Scheme);
                }
                else
                {
                    if( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {
                        return new HttpPublishUrlManager(path, credentials);
                    }
                    else if (uri.Scheme == Uri.UriSchemeFtp)
                    {
                        return new FtpPublishUrlManager(path, credentials);
                    }
                    else if (uri.Scheme == Uri.UriSchemeFile)
                    {
                        return new FilePublishUrlManager(path, credentials);
                    }
                    else
                    {
                        // Unsupported URL. Throw an error.
                        throw new ArgumentException(Resources.InvalidDownloadPath_Scheme);
                    }
                }
            }
            catch (UriFormatException e)
            {
                throw new ArgumentException(Resources.InvalidDownloadPath_Format, e);
            }
        }

        /// <summary>
        /// Holds the publish location as stored by the subclass constructor. The FTP constructor
        /// adds a trailing slash, so Url can differ from the string given to GetManager.
        /// </summary>
        protected string mPath = null;
        public string Url
        {
            get { return mPath; }
        }

        /// <summary>
        /// May be null. Each subclass decides what no credentials means: no impersonation for
        /// files, and anonymous login or the request's own credentials for FTP.
        /// </summary>
        protected NetworkCredential mCredentials = null;

        #region CheckUrl
        /// <summary>
        /// Each operation region follows one pattern: a delegate type used for BeginInvoke, an
        /// AsyncCallback that calls EndInvoke, and a SendOrPostCallback posted back to the caller's
        /// context. The callback fields stay null until ensureDelegates fills them on the first
        /// Begin call.
        /// </summary>
        private delegate void CheckUrlCallback();
        private AsyncCallback mCheckUrlWorkCallbackDelegate = null;
        private SendOrPostCallback mCheckUrlCompletedDelegate = null;

        public event CheckUrlCompletedEventHandler CheckUrlCompleted;

        /// <summary>
        /// Returns at once, and the result arrives through CheckUrlCompleted. While any other
        /// operation of this instance is in progress, beginAsync throws InvalidOperationException
        /// instead.
        /// </summary>
        public void CheckUrlAsync()
        {
            beginAsync();
            CheckUrlCallback callback = new CheckUrlCallback(checkUrlWork);
            // The delegate itself is passed as the state object, so checkUrlWorkCallback can
            // recover it and call EndInvoke on the same instance.
            callback.BeginInvoke(mCheckUrlWorkCallbackDelegate, callback);
        }

        /// <summary>
        /// Runs on a thread-pool thread. PostOperationCompleted marshals checkUrlCompleted to the
        /// context captured in beginAsync and ends that AsyncOperation, so it can be posted to only
        /// once.
        /// </summary>
        private void checkUrlWork()
        {
            CheckUrlCompletedEventArgs args = DoCheckUrlWork();
            mActiveAsyncOperation.PostOperationCompleted(mCheckUrlCompletedDelegate, args);
        }

        /// <summary>
        /// Overrides must work synchronously and catch their own exceptions, reporting them inside
        /// the returned args. An exception escaping here would skip PostOperationCompleted and
        /// leave the active operation set, so later Begin calls would throw. The base returns null,
        /// which handlers receive as is.
        /// </summary>
        protected virtual CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            return null;
        }

        /// <summary>
        /// Runs on the captured context. The active operation is cleared before the event is
        /// raised, so a handler can start the next operation from inside the event.
        /// </summary>
        private void checkUrlCompleted(object state)
        {
            completeAsync();
            if (CheckUrlCompleted != null)
            {
                CheckUrlCompleted(this, (CheckUrlCompletedEventArgs)state);
            }
        }

        /// <summary>
        /// EndInvoke completes the asynchronous delegate call and releases its resources. It would
        /// also rethrow, on the pool thread, any exception that escaped checkUrlWork.
        /// </summary>
        private void checkUrlWorkCallback(IAsyncResult asyncResult)
        {
            CheckUrlCallback callback = (PublishUrlManager.CheckUrlCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }
        #endregion

        #region TestPublicUrl
        private delegate void TestPublicUrlCallback(string publicUrl, NetworkCredential publicCreds);
        private AsyncCallback mTestPublicUrlCallbackDelegate = null;
        private SendOrPostCallback mTestPublicUrlCompletedDelegate = null;

        public event TestPublicUrlCompletedEventHandler TestPublicUrlCompleted;

        /// <summary>
        /// Follows the same single-operation rule as CheckUrlAsync. publicCreds are the credentials
        /// for reading the public location and are kept apart from this manager's own.
        /// </summary>
        public void TestPublicUrlAsync(string publicLocation, NetworkCredential publicCreds)
        {
            beginAsync();
            TestPublicUrlCallback callback = new TestPublicUrlCallback(testPublicUrlWork);
            callback.BeginInvoke(publicLocation, publicCreds, mTestPublicUrlCallbackDelegate, callback);
        }

        private void testPublicUrlWork(string publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs args = DoTestPublicUrlWork(publicUrl, publicCreds);

            mActiveAsyncOperation.PostOperationCompleted(mTestPublicUrlCompletedDelegate, args);
        }

        /// <summary>
        /// Overrides put true in the args when a file written through this manager can be read at
        /// publicUrl.
        /// </summary>
        protected virtual TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds)
        {
            return null;
        }

        private void testPublicUrlCompleted(object state)
        {
            completeAsync();
            if (TestPublicUrlCompleted != null)
            {
                TestPublicUrlCompleted(this, (TestPublicUrlCompletedEventArgs)state);
            }
        }

        private void testPublicUrlWorkCallback(IAsyncResult asyncResult)
        {
            TestPublicUrlCallback callback = (PublishUrlManager.TestPublicUrlCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Builds a second manager chosen by the public URL's scheme, with no credentials of its
        /// own, and hands publicCreds to its ReadTestFile; inside that call mPath is the public
        /// location. The schemes can differ, for example a file share for publishing and HTTP for
        /// the public side. GetManager's ArgumentException for a bad public URL propagates to the
        /// caller.
        /// </summary>
        protected static bool CheckTestFile(string filename, string publicUrl, NetworkCredential publicCreds)
        {
            PublishUrlManager publicUrlManager = GetManager(publicUrl, null);
            return publicUrlManager.ReadTestFile(filename, publicCreds);
        }

        /// <summary>
        /// Overrides report whether fileName can be read under mPath using creds. The base always
        /// reports false.
        /// </summary>
        protected virtual bool ReadTestFile(string fileName, NetworkCredential creds)
        {
            return false;
        }
        #endregion

        #region CreateDirectory
        private delegate void CreateDirectoryCallback(Guid applicationId);
        private AsyncCallback mCreateDirectoryCallbackDelegate = null;
        private SendOrPostCallback mCreateDirectoryCompletedDelegate = null;

        public event CreateDirectoryCompletedEventHandler CreateDirectoryCompleted;

        public void CreateDirectoryAsync(Guid applicationId)
        {
            beginAsync();
            CreateDirectoryCallback callback = new CreateDirectoryCallback(createDirectoryWork);
            callback.BeginInvoke(applicationId, mCreateDirectoryCallbackDelegate, callback);
        }

        private void createDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs args = DoCreateDirectoryWork(applicationId);

            mActiveAsyncOperation.PostOperationCompleted(mCreateDirectoryCompletedDelegate, args);
        }

        protected virtual CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            return null;
        }

        private void createDirectoryCompleted(object state)
        {
            completeAsync();
            if (CreateDirectoryCompleted != null)
            {
                CreateDirectoryCompleted(this, (CreateDirectoryCompletedEventArgs)state);
            }
        }

        private void createDirectoryWorkCallback(IAsyncResult asyncResult)
        {
            CreateDirectoryCallback callback = (PublishUrlManager.CreateDirectoryCallback)asyncResult.AsyncState;
            callback.EndInvoke(asyncResult);
        }

        #endregion

        #region Sync/Async Helpers

        /// <summary>
        /// CompareExchange stores a new AsyncOperation only when none is active, so the check and
        /// the set happen atomically across threads. The new operation captures the current
        /// synchronization context, which decides where the completed events are raised. One field
        /// guards all three operation kinds, so a CheckUrl in progress also blocks CreateDirectory
        /// and TestPublicUrl.
        /// </summary>
        private void beginAsync()
        {
            if (Interlocked.CompareExchange(ref mActiveAsyncOperation, AsyncOperationManager.CreateOperation(null), null) != null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_AsyncInProgress);
            }

            ensureDelegates();
        }

        /// <summary>
        /// All six delegates are created together on the first call, so testing one field is
        /// enough.
        /// </summary>
        private void ensureDelegates()
        {
            if (mCheckUrlCompletedDelegate == null)
            {
                mCheckUrlCompletedDelegate = new SendOrPostCallback(this.checkUrlCompleted);
                mCheckUrlWorkCallbackDelegate = new AsyncCallback(this.checkUrlWorkCallback);
                mCreateDirectoryCompletedDelegate = new SendOrPostCallback(this.createDirectoryCompleted);
                mCreateDirectoryCallbackDelegate = new AsyncCallback(this.createDirectoryWorkCallback);
                mTestPublicUrlCompletedDelegate = new SendOrPostCallback(this.testPublicUrlCompleted);
                mTestPublicUrlCallbackDelegate = new AsyncCallback(this.testPublicUrlWorkCallback);
            }
        }

        /// <summary>
        /// Called only from the completed handlers, on the captured context, after the worker has
        /// posted its result.
        /// </summary>
        private void completeAsync()
        {
            mActiveAsyncOperation = null;
        }

        /// <summary>
        /// Set by beginAsync and cleared by completeAsync, so it is non-null from the start of an
        /// operation until its completed handler runs.
        /// </summary>
        private AsyncOperation mActiveAsyncOperation;
        #endregion

        /// <summary>
        /// Generate the XML director for publishing.
        /// </summary>
        protected string getDirector(Guid applicationId)
        {
            // Fills the placeholders in the template resource with three values. The first is the
            // version of the assembly containing this class, the second is the fixed text trial,
            // and the third is the application id in D format (hex digits in hyphenated 8-4-4-4-12
            // groups, invariant culture). A placeholder missing from the template is simply left
            // unreplaced.
            string director = Resources.NewSetup_DirectorTemplate;
            director = director.Replace("<VERSION>", Assembly.GetAssembly(typeof(PublishUrlManager)).GetName().Version.ToString());

            director = director.Replace("<LICENSE TYPE>", "trial");
            director = director.Replace("<APPLICATION ID>", applicationId.ToString("D", CultureInfo.InvariantCulture));

            return director;
        }

    }

    /// <summary>
    /// Works on a local folder or UNC share through System.IO, under the credentials in
    /// mCredentials when they carry a user name.
    /// </summary>
    internal class FilePublishUrlManager : PublishUrlManager
    {
        #region AutomaticImpersonation
        /// <summary>
        /// Impersonates the given account for the life of a using block and reverts in Dispose.
        /// With an empty user name it does nothing, so the I/O runs under the process identity.
        /// </summary>
        private class AutomaticImpersonation : IDisposable
        {
            private WindowsImpersonationContext mContext = null;
            private SafeTokenHandle mToken = null;

            public AutomaticImpersonation(string userName, string password, string domain, string fileLocation)
            {
                if (!String.IsNullOrEmpty(userName))
                {
                    // A local target gets an interactive logon, so the whole access check runs as
                    // that user. A remote target gets the NewCredentials logon type, under which
                    // Windows keeps the current identity locally and presents the given
                    // credentials only on outbound network connections such as a share.
                    if (isLocalUri(fileLocation))
                    {
                        NativeMethods.LogonUser(userName, domain, password, (int)NativeMethods.LogonTypes.Interactive, (int)NativeMethods.LogonProviders.Default, out mToken);
                    }
                    else
                    {
                        NativeMethods.LogonUser(userName, domain, password, (int)NativeMethods.LogonTypes.NewCredentials, (int)NativeMethods.LogonProviders.Default, out mToken);
                    }

                    // If the logon fails the token is invalid and the logon error is thrown, so no
                    // work runs under the current identity.
                    if (mToken.IsInvalid)
                    {
                        // The parameterless Win32Exception reads the last Win32 error, so it is
                        // built before Close, which could overwrite that error.
                        Win32Exception logonError = new Win32Exception();
                        mToken.Close();
                        throw logonError;
                    }
                    // Impersonation applies to the current thread, here the pool thread doing the
                    // work, until Undo runs in Dispose.
                    mContext = WindowsIdentity.Impersonate(mToken.DangerousGetHandle());
                }
            }

            /// <summary>
            /// Resolves the URI host and returns true when any resolved address is a loopback
            /// address or equals an address of this machine; for \\server\share the host is server.
            /// Any failure, including a DNS error or a string that is not a URI, yields false and
            /// so leads to the NewCredentials logon.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            private static bool isLocalUri(string fileLocation)
            {
                bool isLocal = false;

                try
                {
                    Uri uri = new Uri(fileLocation);
                    IPAddress[] remoteAddresses = Dns.GetHostAddresses(uri.Host);
                    IPAddress[] localAddresses = Dns.GetHostAddresses(Dns.GetHostName());

                    foreach (IPAddress remoteAddress in remoteAddresses)
                    {
                        // Did the user use a localhost/loopback specifier?
                        if (IPAddress.IsLoopback(remoteAddress))
                        {
                            isLocal = true;
                            break;
                        }

                        // Did the user use a local IP address?
                        foreach (IPAddress localAddress in localAddresses)
                        {
                            if (remoteAddress.Equals(localAddress))
                            {
                                isLocal = true;
                                break;
                            }
                        }
                        // The inner break leaves only the local-address loop, so this check is
                        // needed to stop the outer loop as well.
                        if (isLocal)
                        {
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // Unable to determine.
                    // Assume it's not local.
                }

                return isLocal;
            }

            /// <summary>
            /// Undo restores the thread's own identity before the token is closed. Both fields are
            /// null when no user name was given, and then nothing happens.
            /// </summary>
            public void Dispose()
            {
                if (mContext != null)
                {
                    mContext.Undo();
                }
                if (mToken != null)
                {
                    mToken.Close();
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Empty strings when no credentials are set make AutomaticImpersonation skip the logon.
        /// </summary>
        private string UserName
        {
            get
            {
                return mCredentials == null ? "" : mCredentials.UserName;
            }
        }

        private string Password
        {
            get
            {
                return mCredentials == null ? "" : mCredentials.Password;
            }
        }

        private string Domain
        {
            get
            {
                return mCredentials == null ? "" : mCredentials.Domain;
            }
        }
        #endregion

        public FilePublishUrlManager(string path, NetworkCredential credentials)
        {
            mPath = path;
            mCredentials = credentials;
        }

        /// <summary>
        /// Directory.Exists returns false instead of throwing both for a missing folder and for one
        /// the account cannot see, so a false result does not tell the two apart. A failed logon
        /// throws, and the catch reports that exception with a false result.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            CheckUrlCompletedEventArgs args = null;

            try
            {
                // Is the directory/share accessible?
                using (AutomaticImpersonation ai = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                {
                    bool exists = Directory.Exists(mPath);
                    args = new CheckUrlCompletedEventArgs(null, false, null, exists);
                }
            }
            catch (Exception ex)
            {
                args = new CheckUrlCompletedEventArgs(ex, false, null, false);
            }

            return args;
        }

        /// <summary>
        /// Directory.CreateDirectory creates every missing parent and returns an existing folder
        /// without error. A second run over a present folder therefore rewrites Director.Xml,
        /// because File.WriteAllText replaces any existing file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs args = null;

            try
            {
                // try to create/set the directory.
                using (AutomaticImpersonation ai = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                {
                    DirectoryInfo publishDirectory = Directory.CreateDirectory(mPath);
                    // Exists is read from the object CreateDirectory returned, so false here skips
                    // the director and reports false with no error.
                    if (publishDirectory.Exists)
                    {
                        File.WriteAllText(Path.Combine(mPath, "Director.Xml"), getDirector(applicationId));
                    }

                    args = new CreateDirectoryCompletedEventArgs(null, false, null, publishDirectory.Exists);
                }
            }
            catch (Exception ex)
            {
                args = new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }
            return args;
        }

        /// <summary>
        /// The string comparison is case-sensitive and not path-aware, so C:\Pub and c:\pub count
        /// as different and go through the test file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs args = null;
            // Compare the strings to see if they are the same.
            if (String.Compare(publicUrl, mPath) == 0)
            {
                // They are the same.  Return true.
                args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
            }
            else
            {
                try
                {
                    // The N format gives 32 hex digits without hyphens, so each test file gets a
                    // new name that cannot clash with files already in the folder.
                    string filename = String.Format(CultureInfo.InvariantCulture,
                        "{0}.txt",
                        Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

                    // First, we need to create a test file in the local path.
                    using (AutomaticImpersonation ai = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                    {
                        // The write's impersonation block ends before CheckTestFile, so the read
                        // can impersonate the public credentials without nesting inside this
                        // identity.
                        File.WriteAllText(Path.Combine(mPath, filename), Resources.PublishFolderTestContents);
                    }

                    // Now, we will attempt to read the test file in the alternate directory.
                    bool pass = PublishUrlManager.CheckTestFile(filename, publicUrl, publicCreds);
                    if (pass)
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                    }
                    else
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                    }

                    // Delete the test file.
                    using (AutomaticImpersonation ai = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                    {
                        // A fresh impersonation is needed because the write block was already
                        // reverted. A failed delete leaves the result that was already set.
                        try
                        {
                            File.Delete(Path.Combine(mPath, filename));
                        }
                        catch (Exception)
                        {
                            // If we couldn't delete the file that isn't a big deal.
                            // As long as we succeeded in writing it and reading it back correctly.
                        }
                    }
                }
                catch (Exception ex)
                {
                    args = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
                }
            }
            return args;
        }

        #region ReadTestFile
        /// <summary>
        /// Runs on the manager built for the public URL, so mPath is the public folder, and it
        /// impersonates publicCreds. Only the file's existence is checked, not its contents. A
        /// SecurityException becomes ReadTestFileAuthorizationException, which escapes
        /// CheckTestFile and is reported as the test's error by the caller's catch; any other
        /// failure counts as false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override bool ReadTestFile(string fileName, NetworkCredential publicCreds)
        {
            try
            {
                using (AutomaticImpersonation ai = new AutomaticImpersonation(publicCreds == null ? "" : publicCreds.UserName, publicCreds == null ? "" : publicCreds.Password, publicCreds == null ? "" : publicCreds.Domain, Path.Combine(mPath, fileName)))
                {
                    if (File.Exists(Path.Combine(mPath, fileName)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (SecurityException e)
            {
                throw new ReadTestFileAuthorizationException(Resources.ReadTestFile_File, e);
            }
            catch (Exception)
            {
                // Not read-only.  Isn't accessible.  Failure case.
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Talks to an FTP server through FtpWebRequest and WebClient. mPath always ends with a slash,
    /// so file names can be appended to it directly.
    /// </summary>
    internal class FtpPublishUrlManager : PublishUrlManager
    {
        public FtpPublishUrlManager(string path, NetworkCredential credentials)
        {
            // FTP paths should *ALWAYS* end in a '/'.
            if (!path.EndsWith("/"))
            {
                path = path + "/";
            }
            mPath = path;
            mCredentials = credentials;
        }

        /// <summary>
        /// A successful directory listing yields true. Replies of NotLoggedIn or NeedLoginAccount
        /// become an AuthorizationException wrapping the WebException. Any other failure, including
        /// one with no response such as a DNS or connection error, is reported as is with a false
        /// result.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            CheckUrlCompletedEventArgs args = null;
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(mPath);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                setCredentials(request);

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    args = new CheckUrlCompletedEventArgs(null, false, null, true);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    FtpWebResponse ftpResponse = (FtpWebResponse)ex.Response;
                    if (ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        // OK.  The directory is accessible, they just don't have anything in the publish directory yet.
                        args = new CheckUrlCompletedEventArgs(null, false, null, false);
                    }
                    else if (ftpResponse.StatusCode == FtpStatusCode.NotLoggedIn || ftpResponse.StatusCode == FtpStatusCode.NeedLoginAccount)
                    {
                        args = new CheckUrlCompletedEventArgs(new AuthorizationException(Resources.AuthorizationException_Ftp, ex), false, null, false);
                    }
                    else
                    {
                        args = new CheckUrlCompletedEventArgs(ex, false, null, false);
                    }
                }
                else
                {
                    args = new CheckUrlCompletedEventArgs(ex, false, null, false);
                }
            }
            catch (Exception ex)
            {
                args = new CheckUrlCompletedEventArgs(ex, false, null, false);
            }
            return args;
        }

        /// <summary>
        /// Explicit credentials always win. Without them, anonymous login is set only when the
        /// request has no credentials yet; otherwise the request keeps what it already has.
        /// </summary>
        private void setCredentials(FtpWebRequest request)
        {
            if (mCredentials == null)
            {
                if (request.Credentials == null)
                {
                    request.Credentials = new NetworkCredential("anonymous", "anonymous@anonymous.com");
                }
                // else use default credentials.
            }
            else
            {
                request.Credentials = mCredentials;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs args = null;

            List<string> missingDirectories = new List<string>();

            // First, get all of the missing directories.
            try
            {
                Uri uri = new Uri(mPath);
                // Index 0 is the root segment "/", which is skipped because the server root is
                // never created.
                for (int i = uri.Segments.Length - 1; i > 0; i--)
                {
                    // You might think that we should just make an empty directory listing request
                    // but some FTP sites are configured to return a positive response for any directory, even 
                    // if that directory doesn't exist.

                    if (!checkDirectoryExists(uri.Segments[i]))
                    {
                        missingDirectories.Add(uri.Segments[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // A probe error other than 550 ends the method before anything is created.
                return new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }

            int createdCount = 0;
            // Next, iterate over the missing directories and create them.
            try
            {
                // Walking the list backwards reverses the deepest-first order of the probe loop.
                for (int i = missingDirectories.Count - 1; i >= 0; i--)
                {
                    FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(getSegmentedPath(missingDirectories[i]));
                    request.Method = WebRequestMethods.Ftp.MakeDirectory;

                    setCredentials(request);

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == FtpStatusCode.PathnameCreated)
                        {
                            createdCount++;
                        }
                        else
                        {
                            // Any reply other than PathnameCreated stops creation, so the count
                            // falls short and the result is false with no error.
                            break;
                        }
                    }
                }

                // When nothing was missing both values are 0, so an existing location still gets
                // its director written.
                if (createdCount == missingDirectories.Count)
                {
                    // If we created ALL of the expected directories, we can lay the director.
                    byte[] directorBytes = UTF8Encoding.UTF8.GetBytes(getDirector(applicationId));

                    using (WebClient client = new WebClient())
                    {
                        client.Credentials = mCredentials;
                        string fileLocation = mPath;
                        if (!fileLocation.EndsWith("/"))
                        {
                            fileLocation = fileLocation + "/";
                        }

                        client.UploadData(fileLocation + "Director.Xml", directorBytes);
                    }
                    args = new CreateDirectoryCompletedEventArgs(null, false, null, true);
                }
                else
                {
                    args = new CreateDirectoryCompletedEventArgs(null, false, null, false);
                }
            }
            catch (Exception ex)
            {
                args = new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }
            return args;
        }

        /// <summary>
        /// Lists the path cut off after this segment. A 550 reply means the directory is missing;
        /// any other failure is rethrown to the probe loop's catch.
        /// </summary>
        private bool checkDirectoryExists(string segment)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(getSegmentedPath(segment));
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                setCredentials(request);

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    FtpWebResponse ftpResponse = (FtpWebResponse)ex.Response;
                    if (ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        return false;
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Return this url up to a specified segment (must include leading '/')
        /// </summary>
        private string getSegmentedPath(string segment)
        {
            string segmentedPath = "";
            if (!segment.StartsWith("/"))
            {
                segment = "/" + segment;
            }
            // The segments come escaped from Uri.Segments, so they are looked for in the escaped path.
            string escapedPath = new Uri(mPath).AbsoluteUri;
            int index = escapedPath.LastIndexOf(segment);
            if (index > 0)
            {
                segmentedPath = escapedPath.Substring(0, index + segment.Length);
            }
            return segmentedPath;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs args = null;
            // Compare the strings to see if they are the same.
            if (String.Compare(publicUrl, mPath) == 0)
            {
                // They are the same.  Return true.
                args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
            }
            else
            {
                string filename = String.Format(CultureInfo.InvariantCulture,
                    "{0}.txt",
                    Guid.NewGuid().ToString("N"));

                // mPath ends with a slash, so this names a file directly inside the publish
                // directory.
                string publishFilepath = mPath + filename;
                try
                {
                    // First, we need to create a test file in the local path.
                    byte[] testFileBytes = UTF8Encoding.UTF8.GetBytes(Resources.PublishFolderTestContents);
                    WebClient client = new WebClient();
                    client.Credentials = mCredentials;
                    client.UploadData(publishFilepath, testFileBytes);

                    // Now, we will attempt to read the test file in the alternate directory.
                    bool pass = PublishUrlManager.CheckTestFile(filename, publicUrl, publicCreds);
                    if (pass)
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                    }
                    else
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                    }

                    // Delete the test file.
                    try
                    {
                        // The delete uses FtpWebRequest, so setCredentials supplies the same
                        // credentials as the other FTP calls. Exceptions here are swallowed and
                        // the result already set stands.
                        FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(publishFilepath);
                        request.Method = WebRequestMethods.Ftp.DeleteFile;
                        setCredentials(request);

                        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                        response.Close();
                    }
                    catch (Exception)
                    {
                        // If we couldn't delete the file that isn't a big deal.
                        // As long as we succeeded in writing it and reading it back correctly.
                    }
                }
                catch (WebException ex)
                {
                    // Only NotLoggedIn is mapped to AuthorizationException here. A
                    // NeedLoginAccount reply or a response that is not FTP falls through to the
                    // plain error.
                    FtpWebResponse response = ex.Response as FtpWebResponse;
                    if (response != null && response.StatusCode == FtpStatusCode.NotLoggedIn)
                    {
                        args = new TestPublicUrlCompletedEventArgs(new AuthorizationException(Resources.AuthorizationException_Ftp, ex), false, null, false);
                    }
                    else
                    {
                        args = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
                    }
                }
                catch (Exception ex)
                {
                    args = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
                }
            }

            return args;
        }

        /// <summary>
        /// Runs on the manager for the public URL, so mPath + fileName is the test file as seen
        /// there. The downloaded text must compare equal to the resource text that was uploaded. A
        /// NotLoggedIn reply becomes ReadTestFileAuthorizationException and other web errors count
        /// as false, while exceptions that are not WebException propagate to the caller.
        /// </summary>
        protected override bool ReadTestFile(string fileName, NetworkCredential creds)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    if (creds != null)
                    {
                        client.Credentials = creds;
                    }
                    return Resources.PublishFolderTestContents.CompareTo(client.DownloadString(mPath + fileName)) == 0;
                }
            }
            catch (WebException ex)
            {
                FtpWebResponse response = ex.Response as FtpWebResponse;
                if (response != null && response.StatusCode == FtpStatusCode.NotLoggedIn)
                {
                    throw new ReadTestFileAuthorizationException(Resources.ReadTestFile_Ftp, ex);
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
