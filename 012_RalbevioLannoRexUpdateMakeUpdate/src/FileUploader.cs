/*
 * Sends files to remote locations, checks whether files and folders exist there, creates folders
 * and deletes files, choosing the protocol from the URI scheme: ftp, http or https, or a file
 * path. Each public call builds a fresh worker through createWorker, gives it the caller's cancel
 * callback (and, for uploads, a progress callback) and runs one blocking operation on it. Before
 * every operation the HTTP worker probes the server to pick WebDav, FrontPage or LannoRex
 * handling, then dispatches to the matching helper. The FTP and HTTP workers start each network
 * call asynchronously and poll it every 100 ms, calling the cancel callback between waits; if that
 * callback throws during a wait, the pending request is aborted. Percentages from the copy loops
 * travel back through reportProgress to the UploadProgressChanged event on the caller's thread.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.Xml;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// This provides uploads of files to a local network, http and ftp destination
  /// </summary>
  internal class FileUploader
  {
    #region Private Fields

    /// <summary>
    /// This session id is passed to every upload. Only the LannoRex upload sends it.
    /// </summary>
    private Guid mSessionId;

    /// <summary>
    /// Shape of the callback the workers use to pass back a whole-number percentage; FileUploader
    /// binds it to reportProgress, and only for uploads.
    /// </summary>
    private delegate void ProgressCallback (int progressPercent);

    #endregion

    #region Constructors

    /// <overloads>Initializes a new instance of the <see cref="FileUploader"/> class.</overloads>
    /// <summary>
    /// Initializes a new instance of the <see cref="FileUploader"/> class.
    /// </summary>
    /// <param name="sessionId">The unique identifier of the session</param>
    public FileUploader (Guid sessionId)
    {
      // The given id is kept for the life of this uploader and passed to every UploadFile call, so
      // all files sent through one instance share it.
      mSessionId = sessionId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileUploader"/> class.
    /// </summary>
    public FileUploader ()
    {
      // Without an id a new random one is made, so two uploaders never share a session unless the
      // id is passed in.
      mSessionId = Guid.NewGuid ();
    }

    #endregion Constructors

    #region Internal, Public Properties

    /// <summary>
    /// Exposes the id that UploadFile hands to the workers; nothing in this class changes it after
    /// construction.
    /// </summary>
    internal Guid SessionId
    {
      get { return mSessionId; }
    }

    #endregion Internal, Public Properties

    #region Public Examine Methods

    /// <summary>
    /// Builds a throwaway worker for the path's scheme, with no cancel callback, and asks it. An
    /// unsupported scheme or a relative path throws from createWorker before any answer. The
    /// credentials and proxy are passed through, but none of the workers here uses them to answer
    /// this question.
    /// </summary>
    public Boolean SupportsProgressForPath (String remotePath, String userName, String password, IWebProxy proxy)
    {
      return createWorker (remotePath, default (ThreadStart)).SupportsProgress (remotePath, userName, password, proxy);
    }

    /// <summary>
    /// Checks the specified file exists.
    /// </summary>
    /// <param name="remoteFile"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public Boolean CheckFileExists (String remoteFile, String userName, String password, IWebProxy proxy, ThreadStart cancelCheckCallback, Guid applicationId)
    {
      // A new worker is built for each call, so no worker state carries over between calls. The
      // LannoRex login cookie is kept on the server entry from ServerLoginManager, outside the
      // worker, so it does carry over.
      return createWorker (remoteFile, cancelCheckCallback).CheckFileExistsCore (remoteFile, userName, password, proxy, applicationId);
    }

    /// <summary>
    /// Checks the specified folder exists.
    /// </summary>
    /// <param name="remoteFolder"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public Boolean CheckFolderExists (String remoteFolder, String userName, String password, IWebProxy proxy, ThreadStart cancelCheckCallback, Guid applicationId)
    {
      // The application id is passed along, but only the LannoRex branch of the HTTP worker sends
      // it to a server.
      return createWorker (remoteFolder, cancelCheckCallback).CheckFolderExistsCore (remoteFolder, userName, password, proxy, applicationId);
    }

    #endregion

    #region Public Upload Methods

    /// <summary>
    /// Ensures that the specified folder exists. Creates the folder if it does not exist.
    /// </summary>
    /// <param name="remoteFolder"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public void EnsureFolderExists (String remoteFolder, String userName, String password, IWebProxy proxy, ThreadStart cancelCheckCallback)
    {
      // No application id is taken here, so the HTTP worker sends Guid.Empty with the LannoRex
      // folder checks it makes while walking up the path.
      createWorker (remoteFolder, cancelCheckCallback).EnsureFolderExistsCore (remoteFolder, userName, password, proxy);
    }

    /// <summary>
    /// Uploads the specified local file to the specified remote path.
    /// </summary>
    /// <param name="localPath"></param>
    /// <param name="remotePath"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public void UploadFile (String localPath, String remotePath, String userName, String password, IWebProxy proxy, ThreadStart cancelCheckCallback, Guid applicationId)
    {
      //Open up our file sourceStream and call the internal routine
      using (FileStream fileStream = File.Open (localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        // The worker is created after the file is opened, so a missing local file fails before the
        // remote scheme is checked. The file stays open, shared for reading only, until the upload
        // returns or throws.
        FileUploaderWorker worker = createWorker (remotePath, cancelCheckCallback);

        // Only uploads wire up progress. Checks, folder calls and deletes leave the worker's
        // progress callback null, and ReportProgress then does nothing.
        worker.SetProgressCallback (new ProgressCallback (reportProgress));
        // Blocks until the whole stream is written and the remote side has answered, or until the
        // cancel callback or a transfer error throws.
        worker.UploadFileCore (fileStream, remotePath, userName, password, proxy, applicationId, mSessionId);
      }
    }

    /// <summary>
    /// Uploads the specified source sourceStream to the specified remote path.
    /// </summary>
    /// <param name="sourceStream"></param>
    /// <param name="remotePath"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public void UploadFile (Stream sourceStream, String remotePath, String userName, String password,
      IWebProxy proxy, ThreadStart cancelCheckCallback, Guid applicationId)
    {
      // Unlike the path overload, this one leaves the stream open afterwards; the caller owns it
      // and disposes it.
      if (sourceStream == null)
      {
        throw new ArgumentNullException ("sourceStream");
      }

      // A caller's stream should be at its start: the workers copy until Read returns 0, but they
      // compute percentages and declared lengths from the full Length.
      FileUploaderWorker worker = createWorker (remotePath, cancelCheckCallback);

      worker.SetProgressCallback (new ProgressCallback (reportProgress));
      worker.UploadFileCore (sourceStream, remotePath, userName, password, proxy, applicationId, mSessionId);
    }

    /// <summary>
    /// Deletes the specifed path.
    /// </summary>
    /// <param name="remotePath"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="proxy"></param>
    /// <param name="cancelCheckCallback"></param>
    public void DeleteFile (String remotePath, String userName, String password, IWebProxy proxy, ThreadStart cancelCheckCallback, Guid applicationId)
    {
      // This is the only public method that rejects a null cancel callback. The others pass null
      // through, and the worker's CheckCancel then does nothing.
      if (cancelCheckCallback == null)
      {
        throw new ArgumentNullException ("cancelCheckCallback");
      }

      // On a LannoRex server the HTTP worker does the delete without the user name and password,
      // using the session cookie held for that server.
      createWorker (remotePath, cancelCheckCallback).DeleteFileCore (remotePath, userName, password, proxy, applicationId);
    }

    #endregion Public Upload Methods

    #region Private methods

    /// <summary>
    /// Creates the worker.
    /// </summary>
    /// <param name="remotePath">The remote path.</param>
    /// <param name="cancelCheckCallback">The cancel check callback.</param>
    /// <returns></returns>
    private static FileUploaderWorker createWorker (String remotePath, ThreadStart cancelCheckCallback)
    {
      // The worker is chosen from the URI scheme alone. new Uri throws for a relative or malformed
      // path before any worker exists; an absolute local or UNC path parses with the file scheme
      // and goes to UncUploader.
      FileUploaderWorker worker;

      //Determine the correct uploader for the specified path
      Uri pathUri = new Uri (remotePath);

      // ftp goes to FtpUploader, http and https share HttpUploader, and file goes to UncUploader.
      // Any other scheme raises ArgumentException with the scheme in the message.
      if (pathUri.Scheme == Uri.UriSchemeFtp)
      {
        worker = new FtpUploader ();
      }
      else if (pathUri.Scheme == Uri.UriSchemeHttp || pathUri.Scheme == Uri.UriSchemeHttps)
      {
        worker = new HttpUploader ();
      }
      else if (pathUri.Scheme == Uri.UriSchemeFile)
      {
        worker = new UncUploader ();
      }
      else
      {
        throw new ArgumentException (
          String.Format (CultureInfo.CurrentCulture,
              Resources.InvalidOperationException_UnsupportedFileTransferFormat,
              pathUri.Scheme));
      }

      // Set before returning so every Core call can poll it; null is allowed and turns
      // cancellation off.
      worker.SetCancelCheckCallback (cancelCheckCallback);

      return worker;
    }

    /// <summary>
    /// Adapts the worker's int callback to the standard event arguments, with no user state. It
    /// runs on the thread that runs the copy loop, which is the caller's thread, because the
    /// workers wait synchronously.
    /// </summary>
    private void reportProgress (Int32 value)
    {
      OnUploadProgressChanged (new ProgressChangedEventArgs (value, null));
    }

    #endregion

    #region Events

    /// <summary>
    /// Subscribers receive percentages only from the UNC, FTP and LannoRex copy loops; the WebDav
    /// and FrontPage uploads raise none.
    /// </summary>
    public event ProgressChangedEventHandler UploadProgressChanged;

    #endregion

    #region Event invocators

    /// <summary>
    /// Raises the <see cref="UploadProgressChanged"/> Event.
    /// </summary>
    /// <param name="e">A <see cref="ProgressChangedEventArgs"/> that contains the event data.</param>
    protected virtual void OnUploadProgressChanged (ProgressChangedEventArgs e)
    {
      // The delegate is copied to a local first, so a handler removed on another thread between
      // the null check and the call cannot cause a null invocation.
      ProgressChangedEventHandler handler = UploadProgressChanged;
      if (handler != null)
        handler (this, e);
    }

    #endregion

    #region Private worker classes & enums

    /// <summary>
    /// Base class for the workers that handle a specific kind of location
    /// </summary>
    private abstract class FileUploaderWorker
    {
      /// <summary>
      /// The workers have no other stop signal: an operation can only be interrupted if this
      /// callback throws when it is invoked.
      /// </summary>
      private ThreadStart mCancelCheckCallback;
      /// <summary>
      /// Null unless FileUploader set it for an upload.
      /// </summary>
      private ProgressCallback mProgressCallback;

      protected FileUploaderWorker ()
      {
      }

      /// <summary>
      /// The public FileUploader methods forward to these abstract operations one to one; each runs
      /// synchronously on the caller's thread.
      /// </summary>
      public abstract Boolean SupportsProgress (String remoteFolder, String userName, String password, IWebProxy proxy);

      public abstract Boolean CheckFileExistsCore (String remoteFile, String userName, String password, IWebProxy proxy, Guid applicationId);

      public abstract Boolean CheckFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy, Guid applicationId);

      public abstract void EnsureFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy);

      public abstract void UploadFileCore (Stream sourceStream, String remotePath, String userName, String password,
          IWebProxy proxy, Guid applicationId, Guid sessionId);

      public abstract void DeleteFileCore (String remotePath, String userName, String password, IWebProxy proxy, Guid applicationId);

      public void SetProgressCallback (ProgressCallback callback)
      {
        mProgressCallback = callback;
      }

      public void SetCancelCheckCallback (ThreadStart cancelCheckCallback)
      {
        mCancelCheckCallback = cancelCheckCallback;
      }

      /// <summary>
      /// Every long step calls this between pieces of work; with no callback set it is a no-op.
      /// </summary>
      protected void CheckCancel ()
      {
        if (mCancelCheckCallback != null)
        {
          mCancelCheckCallback ();
        }
      }

      /// <summary>
      /// The null guard lets non-upload operations run without any progress listener.
      /// </summary>
      protected void ReportProgress (Int32 progressPercent)
      {
        if (mProgressCallback != null)
        {
          mProgressCallback (progressPercent);
        }
      }
    }

    /// <summary>
    /// This handles uploading files for UNC locations
    /// </summary>
    private class UncUploader : FileUploaderWorker
    {
      /// <summary>
      /// UNC copies go through the chunked loop below, which reports progress, so the answer is
      /// fixed.
      /// </summary>
      public override Boolean SupportsProgress (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        return true;
      }

      public override Boolean CheckFileExistsCore (String remoteFile, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        // Each UNC operation runs inside the disposable that LogonForFileAccess returns, so the
        // file system call happens while it is alive, and it is disposed even if the call throws.
        using (FileTransferHelper.LogonForFileAccess (remoteFile, userName, password))
        {
          return File.Exists (remoteFile);
        }
      }

      public override Boolean CheckFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        using (FileTransferHelper.LogonForFileAccess (remoteFolder, userName, password))
        {
          return Directory.Exists (remoteFolder);
        }
      }

      public override void EnsureFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        using (FileTransferHelper.LogonForFileAccess (remoteFolder, userName, password))
        {
          // Directory.CreateDirectory also creates any missing parents, so no walk up the path is
          // needed here, unlike in the FTP and HTTP workers.
          if (!Directory.Exists (remoteFolder))
          {
            // Cancellation is checked only when a folder actually has to be created.
            CheckCancel ();
            Directory.CreateDirectory (remoteFolder);
          }
        }
      }

      public override void UploadFileCore (Stream sourceStream, String remotePath, String userName, String password,
          IWebProxy proxy, Guid applicationId, Guid sessionId)
      {
        using (FileTransferHelper.LogonForFileAccess (remotePath, userName, password))
        {
          // Checked after logon but before the target is opened, so a cancel here leaves any
          // existing target file untouched.
          CheckCancel ();
          // FileMode.Create truncates an existing target, and FileShare.None keeps other openers
          // out until the copy ends.
          using (FileStream targetStream = File.Open (remotePath, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            // Copies in 4096-byte chunks, so cancellation is checked and progress updated once per
            // chunk.
            byte[] buffer = new Byte [4096];
            Int64 total = sourceStream.Length;
            Int32 bytes;
            Int64 totalSum = 0;
            //Do not report 0% or 100% because the caller will do this
            Int32 lastPercentage = -1;

            // Read returns 0 only at the end of the stream, which ends the loop; a short read just
            // writes fewer bytes.
            while ((bytes = sourceStream.Read (buffer, 0, buffer.Length)) > 0)
            {
              CheckCancel ();
              targetStream.Write (buffer, 0, bytes);
              totalSum += bytes;
              // Percent of Length copied so far. It is computed in 64 bits before the cast, so
              // large files do not overflow. A 10000-byte file read in 4096-byte chunks gives 40,
              // then 81, then 100.
              Int32 currentPercentage = (Int32)(totalSum * 100 / total);

              // Only rising values are reported, so several chunks inside the same percent raise
              // one event. Because lastPercentage starts at -1, the first chunk always reports,
              // even when it rounds to 0.
              if (currentPercentage > lastPercentage)
              {
                lastPercentage = currentPercentage;
                ReportProgress (currentPercentage);
              }
            }
          }
        }
      }

      public override void DeleteFileCore (String remotePath, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        using (FileTransferHelper.LogonForFileAccess (remotePath, userName, password))
        {
          CheckCancel ();
          // File.Delete does not throw when the file is already absent, so deleting twice is
          // harmless.
          File.Delete (remotePath);
        }
      }
    }

    /// <summary>
    /// This handles uploading files for ftp locations
    /// </summary>
    private class FtpUploader : FileUploaderWorker
    {
      /// <summary>
      /// Guards the four fields below. The completion callbacks write them from another thread
      /// while the calling thread polls them.
      /// </summary>
      private Object mAsyncLock;
      /// <summary>
      /// A completion callback sets this to non-null; null means the pending request has not
      /// finished. It is reset at the start of each wait, so a worker can wait on only one request
      /// at a time.
      /// </summary>
      private IAsyncResult mAsyncResult;
      /// <summary>
      /// Error from the last completion, rethrown on the polling thread; an aborted request leaves
      /// it null.
      /// </summary>
      private Exception mAsyncError;
      /// <summary>
      /// Result slots for the last response and the last request stream; each wait method reads the
      /// slot that its own callback fills.
      /// </summary>
      private FtpWebResponse mAsyncResponse;
      private Stream mAsyncRequestStream;

      public FtpUploader ()
          : base ()
      {
        mAsyncLock = new Object ();
      }

      public override Boolean SupportsProgress (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        return true;
      }

      /// <summary>
      /// An FTP file counts as existing when a download of it starts. It counts as missing on a 550
      /// status or on an error that FileTransferHelper.IsNotFoundError accepts.
      /// </summary>
      public override Boolean CheckFileExistsCore (String remoteFile, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        Boolean fileMissing = isFileMissing (remoteFile, userName, password, proxy);

        return !fileMissing;
      }

      public override Boolean CheckFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        Boolean folderMissing = isFolderMissing (remoteFolder, userName, password, proxy);

        return !folderMissing;
      }

      public override void EnsureFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        Stack<String> missingFolders = new Stack<String> ();

        String currentFolder = remoteFolder;

        // An empty string from getUpperFolder ends the walk when no existing ancestor was found.
        while (!String.IsNullOrEmpty (currentFolder))
        {
          if (isFolderMissing (currentFolder, userName, password, proxy))
          {
            // Cancellation is checked once per missing level, before moving up.
            CheckCancel ();
            missingFolders.Push (currentFolder);
            currentFolder = getUpperFolder (currentFolder);
          }
          else
          {
            break;
          }
        }

        // Popping creates the highest missing folder first, so each MKD finds its parent already
        // in place.
        while (missingFolders.Count > 0)
        {
          createFolder (missingFolders.Pop (), userName, password, proxy);
        }
      }

      /// <summary>
      /// Sends MKD and accepts only the 257 path-created reply; any other status becomes a
      /// WebException naming the folder.
      /// </summary>
      private void createFolder (String folder, String userName, String password, IWebProxy proxy)
      {
        FtpWebRequest request = createRequest (folder, userName, password, proxy);
        request.Method = "MKD";

        using (FtpWebResponse response = getResponseWithCancelation (request))
        {
          if (response.StatusCode != FtpStatusCode.PathnameCreated)
          {
            throw new WebException (
              String.Format (CultureInfo.CurrentCulture,
                Resources.WebException_FailedToCreateFolderFormat, folder));
          }
        }
      }

      private Boolean isFileMissing (String file, String userName, String password, IWebProxy proxy)
      {
        try
        {
          FtpWebRequest request = createRequest (file, userName, password, proxy);
          // RETR starts a download. When the file exists, the reply stream is closed unread, so
          // only the opening of the transfer is used as evidence.
          request.Method = "RETR";

          using (FtpWebResponse response = getResponseWithCancelation (request))
          {
            System.Threading.Thread.Sleep (1000);
            // A 550 that comes back as a status ends the check here. FtpWebRequest normally raises
            // failures as a WebException instead, and the catch below handles that.
            if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
              return true;
            }
            else
              response.GetResponseStream ().Close ();
            return false;
          }
        }
        catch (Exception exception)
        {
          // Errors that IsNotFoundError does not accept, such as login or connection failures,
          // propagate rather than counting as missing.
          if (FileTransferHelper.IsNotFoundError (exception))
          {
            return true;
          }

          throw;
        }
      }

      private Boolean isFolderMissing (String folder, String userName, String password, IWebProxy proxy)
      {
        try
        {
          FtpWebRequest request = createRequest (folder, userName, password, proxy);
          // NLST lists the folder. A listing that opens means the folder exists, and its stream is
          // closed without reading it.
          request.Method = "NLST";

          using (FtpWebResponse response = getResponseWithCancelation (request))
          {
            if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
              return true;
            }

            response.GetResponseStream ().Close ();
            return false;
          }
        }
        catch (Exception exception)
        {
          if (FileTransferHelper.IsNotFoundError (exception))
          {
            return true;
          }

          throw;
        }
      }

      private static String getUpperFolder (String currentFolder)
      {
        Int32 lastSeparatorIndex = currentFolder.LastIndexOf ('/');

        // Without this step a path ending in '/' would lose only its slash and name the same
        // folder again, so the search restarts one character earlier to skip the trailing
        // separator.
        if (lastSeparatorIndex == currentFolder.Length - 1)
        {
          lastSeparatorIndex = currentFolder.LastIndexOf ('/', currentFolder.Length - 2);
        }

        if (lastSeparatorIndex == -1)
        {
          return String.Empty;
        }
        else
        {
          return currentFolder.Substring (0, lastSeparatorIndex);
        }
      }

      public override void UploadFileCore (Stream sourceStream, String remotePath, String userName, String password,
          IWebProxy proxy, Guid applicationId, Guid sessionId)
      {
        FtpWebRequest request = createRequest (remotePath, userName, password, proxy);
        request.Method = WebRequestMethods.Ftp.UploadFile;
        // Checked before the data connection is opened, so a run cancelled at this point sends
        // nothing.
        CheckCancel ();

        // Disposing the request stream ends the data transfer. The response is fetched only after
        // that, so the server's final reply to the stored file is awaited.
        using (Stream requestStream = getRequestStreamWithCancelation (request))
        {
          Byte[] buffer = new Byte [4096];
          Int64 total = sourceStream.Length;
          Int32 bytes;
          Int64 totalSum = 0;
          //Do not report 0% or 100% because the caller will do this
          Int32 lastPercentage = -1;

          while ((bytes = sourceStream.Read (buffer, 0, buffer.Length)) > 0)
          {
            CheckCancel ();
            requestStream.Write (buffer, 0, bytes);
            totalSum += bytes;
            Int32 currentPercentage = (Int32)(totalSum * 100 / total);

            if (currentPercentage > lastPercentage)
            {
              lastPercentage = currentPercentage;
              ReportProgress (currentPercentage);
            }
          }
        }
        //Close the response
        getResponseWithCancelation (request).Close ();
      }

      /// <summary>
      /// Fetching and closing the response is what carries out the delete. A missing file arrives
      /// as the WebException that the callback stores, and it is rethrown.
      /// </summary>
      public override void DeleteFileCore (String remotePath, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        FtpWebRequest request = createRequest (remotePath, userName, password, proxy);
        request.Method = WebRequestMethods.Ftp.DeleteFile;
        CheckCancel ();

        getResponseWithCancelation (request).Close ();
      }

      /// <summary>
      /// Credentials are attached only for a non-empty user name; otherwise the request keeps its
      /// own default credentials. The proxy is assigned as given.
      /// </summary>
      private static FtpWebRequest createRequest (String path, String userName, String password, IWebProxy proxy)
      {
        FtpWebRequest result = (FtpWebRequest)FtpWebRequest.Create (path);

        if (!String.IsNullOrEmpty (userName))
        {
          result.Credentials = FileTransferHelper.CreateNetworkCredentials (userName, password);
        }

        result.Proxy = proxy;
        return result;
      }

      /// <summary>
      /// Starts the stream request, then polls every 100 ms for the callback to fill mAsyncResult.
      /// CheckCancel runs on each pass, so a throwing cancel callback ends the wait.
      /// </summary>
      private Stream getRequestStreamWithCancelation (FtpWebRequest request)
      {
        lock (mAsyncLock)
        {
          // Cleared under the lock before starting, so a result left by the previous request
          // cannot be mistaken for this one.
          mAsyncResult = null;
        }

        // The request itself is the async state, so the callback can call EndGetRequestStream on
        // it without another field.
        request.BeginGetRequestStream (beginGetRequestStreamCompleted, request);

        try
        {
          // CheckCancel runs first on each pass, so cancellation is polled at least once even when
          // the request completes quickly.
          while (true)
          {
            CheckCancel ();
            lock (mAsyncLock)
            {
              if (mAsyncResult != null)
              {
                break;
              }
            }
            System.Threading.Thread.Sleep (100);
          }

          //keep manual reference so we don't abort since we are going to use it
          request = null;

          // The error and stream are read after the lock is released; the callback wrote them
          // inside the lock in the same step that set mAsyncResult.
          if (mAsyncError != null)
          {
            throw mAsyncError;
          }
          return mAsyncRequestStream;
        }
        finally
        {
          // The request is non-null here only on an early exit, from a cancel or another exception
          // in the loop. Aborting then makes the pending operation complete with RequestCanceled,
          // which the callback does not record as an error.
          if (request != null)
          {
            request.Abort ();
          }
        }
      }

      /// <summary>
      /// Runs on another thread when the begin call completes or is aborted. mAsyncResult is set in
      /// finally, so the waiting loop wakes even when EndGetRequestStream throws.
      /// </summary>
      private void beginGetRequestStreamCompleted (IAsyncResult result)
      {
        Exception error = null;
        Stream requestStream = null;

        try
        {
          requestStream = ((FtpWebRequest)result.AsyncState).EndGetRequestStream (result);
        }
        catch (WebException exception)
        {
          // A cancellation caused by Abort is not reported as an error; the stream stays null in
          // that case.
          if (exception.Status != WebExceptionStatus.RequestCanceled)
          {
            error = exception;
          }
        }
        catch (Exception exception)
        {
          error = exception;
        }
        finally
        {
          //Cache the result/stream
          lock (mAsyncLock)
          {
            // Error, stream and result are written together under the lock, so the poller never
            // sees the result without the matching error or stream.
            mAsyncError = error;
            mAsyncRequestStream = requestStream;
            mAsyncResult = result;
          }
        }
      }

      /// <summary>
      /// The same wait loop as getRequestStreamWithCancelation, but for the response. Unlike the
      /// HTTP stream wait, it has no 30-second limit.
      /// </summary>
      private FtpWebResponse getResponseWithCancelation (FtpWebRequest request)
      {
        lock (mAsyncLock)
        {
          mAsyncResult = null;
        }

        request.BeginGetResponse (beginGetResponseCompleted, request);

        try
        {
          while (true)
          {
            CheckCancel ();
            lock (mAsyncLock)
            {
              if (mAsyncResult != null)
              {
                break;
              }
            }
            System.Threading.Thread.Sleep (100);
          }

          //keep manual reference so we don't abort since we are going to use it
          request = null;

          if (mAsyncError != null)
          {
            throw mAsyncError;
          }
          return mAsyncResponse;
        }
        finally
        {
          if (request != null)
          {
            request.Abort ();
          }
        }
      }

      /// <summary>
      /// Stores the response or the error for getResponseWithCancelation. FtpWebRequest reports 550
      /// and similar failures as a WebException, which lands in mAsyncError and is rethrown by the
      /// waiter.
      /// </summary>
      private void beginGetResponseCompleted (IAsyncResult result)
      {
        Exception error = null;
        FtpWebResponse response = null;
        try
        {
          response = (FtpWebResponse)((FtpWebRequest)result.AsyncState).EndGetResponse (result);
        }
        catch (WebException exception)
        {
          if (exception.Status != WebExceptionStatus.RequestCanceled)
          {
            error = exception;
          }
        }
        catch (Exception exception)
        {
          error = exception;
        }
        finally
        {
          //Cache the result/stream
          lock (mAsyncLock)
          {
            mAsyncError = error;
            mAsyncResponse = response;
            mAsyncResult = result;
          }
        }
      }
    }

    /// <summary>
    /// This handles uploading files for http locations
    /// </summary>
    private class HttpUploader : FileUploaderWorker

    {
      #region enums

      /// <summary>
      /// How the HTTP worker talks to a location, chosen on each call by findServerType. None means
      /// no supported protocol was found, and every public method then throws.
      /// </summary>
      private enum ServerType
      {
        None,
        WebDav,
        FrontPage,
        LannoRex
      }
      #endregion enums

      #region private variables

      private Object mAsyncLock;
      private IAsyncResult mAsyncResult;
      private Exception mAsyncError;
      private HttpWebResponse mAsyncResponse;
      private Stream mAsyncRequestStream;

      /// <summary>
      /// Set true by the constructor and again when a LannoRex server is found. It is never set
      /// false in this class, so SupportsProgress returns true for every HttpUploader.
      /// </summary>
      private Boolean mSupportsProgress;

      /// <summary>
      /// One multipart text field: a boundary line, a Content-Disposition naming the field, a blank
      /// line, the value and a CRLF. {0} is the boundary without its leading dashes.
      /// </summary>
      private const String FORMDATATEMPLATE = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n";
      /// <summary>
      /// Opens the file part with the same boundary line plus a filename and a Content-Type, and
      /// ends with the blank line after which the raw file bytes follow.
      /// </summary>
      private const String HEADERTEMPLATE = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n";

      #endregion private variables

      #region constructors

      public HttpUploader ()
          : base ()
      {
        mAsyncLock = new Object ();

        mSupportsProgress = true;
      }

      #endregion constructors

      #region public methods

      #region public examine methods

      public override Boolean SupportsProgress (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        return mSupportsProgress;
      }

      public override Boolean CheckFileExistsCore (String remoteFile, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        String remoteFolder;
        remoteFolder = remoteFile.Substring (0, remoteFile.LastIndexOf ("/") + 1);
        String filename;
        filename = remoteFile.Substring (remoteFile.LastIndexOf ("/") + 1);
        String urlUsedForFrontpage;

        // The server type is probed on the folder rather than the file, so the OPTIONS and
        // FrontPage requests go to the directory URL.
        ServerType serverType = findServerType (remoteFolder, userName, password, proxy, out urlUsedForFrontpage);

        if (serverType == ServerType.None)
        {
          throw new InvalidOperationException (Resources.UploadFile_Error_UnsupportedHttpLocation);
        }

        // WebDav and FrontPage locations are checked with a plain GET of the file URL; LannoRex
        // goes through its own endpoint.
        if (serverType != ServerType.LannoRex)
        {
          try
          {
            // HttpWebRequest turns 404 and other error statuses into a WebException, so a missing
            // file normally reaches the outer catch rather than arriving as a NotFound status.
            HttpWebRequest request = createRequest (remoteFile, userName, password, proxy);
            HttpWebResponse response = null;

            try
            {
              try
              { response = getResponseWithCancelation (request); }
              catch (WebException exception)
              {
                //A Server protocol violation occurs when the server returns an invalid response for the HTTP/1.1 request.
                //so fallback on HTTP/1.0
                if (exception.Status == WebExceptionStatus.ServerProtocolViolation)
                {
                  // The retry builds a new request, because a request that has already been sent
                  // cannot be reused, and it forces HTTP/1.0.
                  request = createRequest (remoteFile, userName, password, proxy);
                  request.ProtocolVersion = HttpVersion.Version10;
                  response = getResponseWithCancelation (request);
                }
                else
                {
                  throw;
                }
              }

              // Any response other than 404 counts as the file existing.
              if (response.StatusCode == HttpStatusCode.NotFound)
              {
                return false;
              }

              return true;
            }
            finally
            {
              if (response != null)
              {
                response.Close ();
              }
            }
          }
          catch (Exception error)
          {
            // Not-found errors mean absent; all other failures propagate, including a failed
            // HTTP/1.0 retry.
            if (FileTransferHelper.IsNotFoundError (error))
            {
              return false;
            }
            else
            {
              throw;
            }
          }
        }
        else
          return checkFileExistsLannoRex (remoteFile, userName, password, proxy, applicationId);
      }

      /// <summary>
      /// LannoRex servers are asked through their retrieveFile endpoint rather than by requesting
      /// the file URL. Login happens only when no session cookie is held yet.
      /// </summary>
      private Boolean checkFileExistsLannoRex (String remoteFile, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        String remoteFolder;
        remoteFolder = remoteFile.Substring (0, remoteFile.LastIndexOf ("/") + 1);
        String filename;
        filename = remoteFile.Substring (remoteFile.LastIndexOf ("/") + 1);

        // Logs in only when the server entry holds no cookie container, so one login serves later
        // calls for the same folder.
        if (ServerLoginManager.GetLannoRexServer (remoteFolder).CookieContainer == null)
          ServerLoginManager.LoginToLannoRexServer (remoteFolder, userName, password, proxy);

        String serverRemotePath;
        serverRemotePath = remoteFolder.TrimEnd (new char[] { '/', '\\' });
        serverRemotePath = String.Format ("{0}/api/publishing/retrieveFile", serverRemotePath);

        HttpWebRequest request = createRequest (serverRemotePath, null, null, proxy);
        request.CookieContainer = ServerLoginManager.GetLannoRexServer (remoteFolder).CookieContainer;
        // The application id and file name travel as headers. The method stays the default GET,
        // and the request carries the session cookie instead of credentials.
        request.Headers.Add ("ApplicationId", applicationId.ToString ());
        request.Headers.Add ("FileName", filename);

        try
        {
          using (WebResponse response = getResponseWithCancelation (request))
          {
            if ((response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
              return false;
            else
              return true;
          }
        }
        catch (Exception ex)
        {
          // As in the plain check, an error status normally arrives as an exception; not-found
          // means absent and everything else is rethrown.
          if (FileTransferHelper.IsNotFoundError (ex))
          {
            return false;
          }
          else
          {
            throw;
          }
        }
      }

      public override Boolean CheckFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        String urlUsedForFrontpage;

        // Unlike the file check, the type is probed on the folder itself.
        ServerType serverType = findServerType (remoteFolder, userName, password, proxy, out urlUsedForFrontpage);

        if (serverType == ServerType.None)
        {
          throw new InvalidOperationException (Resources.UploadFile_Error_UnsupportedHttpLocation);
        }

        // frontpageUrl is filled only for FrontPage; the other branches ignore it.
        return checkFolderExists (serverType, urlUsedForFrontpage, remoteFolder, userName, password, proxy, applicationId);
      }

      #endregion public examine methods

      public override void EnsureFolderExistsCore (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        String urlUsedForFrontpage;

        ServerType serverType = findServerType (remoteFolder, userName, password, proxy, out urlUsedForFrontpage);

        if (serverType == ServerType.None)
        {
          throw new InvalidOperationException (Resources.UploadFile_Error_UnsupportedHttpLocation);
        }

        // The same walk up and then create downward as the FTP worker, but using the
        // protocol-specific existence check and folder creation.
        Stack<String> missingFolders = new Stack<String> ();

        String currentFolder = remoteFolder;

        while (!String.IsNullOrEmpty (currentFolder))
        {
          // Guid.Empty is sent as the application id for any LannoRex check made during this walk.
          if (!checkFolderExists (serverType, urlUsedForFrontpage, currentFolder, userName, password, proxy, Guid.Empty))
          {
            CheckCancel ();
            missingFolders.Push (currentFolder);
            currentFolder = getUpperFolder (currentFolder);
          }
          else
          {
            break;
          }
        }

        while (missingFolders.Count > 0)
        {
          // For LannoRex the create step does nothing, so only the existence walk reaches the
          // server.
          createFolder (serverType, urlUsedForFrontpage, missingFolders.Pop (), userName, password, proxy);
        }
      }

      public override void UploadFileCore (Stream sourceStream, String remotePath,
          String userName, String password, IWebProxy proxy, Guid applicationId, Guid sessionId)
      {
        String urlUsedForFrontpage;
        // The probe runs on the file URL here, not on its folder, so OPTIONS and the FrontPage
        // walk start from the file's own path.
        ServerType serverType = findServerType (remotePath, userName, password, proxy, out urlUsedForFrontpage);

        if (serverType == ServerType.None)
        {
          throw new InvalidOperationException (Resources.UploadFile_Error_UnsupportedHttpLocation);
        }

        uploadFile (serverType, urlUsedForFrontpage, sourceStream, remotePath, userName, password, proxy, applicationId, sessionId);
      }

      public override void DeleteFileCore (String remotePath, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        String urlUsedForFrontpage;

        // Delete also probes the file URL. A LannoRex delete then drops the user name and password
        // and relies on the stored cookies.
        ServerType serverType = findServerType (remotePath, userName, password, proxy, out urlUsedForFrontpage);

        if (serverType == ServerType.None)
        {
          throw new InvalidOperationException (Resources.UploadFile_Error_UnsupportedHttpLocation);
        }

        deleteFile (serverType, urlUsedForFrontpage, remotePath, userName, password, proxy, applicationId);
      }

      #endregion public methods

      #region private methods

      /// <summary>
      /// Same rules as the FTP createRequest: credentials only for a non-empty user name, proxy as
      /// given. LannoRex calls pass null names and authenticate with cookies instead.
      /// </summary>
      private static HttpWebRequest createRequest (String path, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest result = (HttpWebRequest)HttpWebRequest.Create (path);

        if (!String.IsNullOrEmpty (userName))
        {
          result.Credentials = FileTransferHelper.CreateNetworkCredentials (userName, password);
        }
        result.Proxy = proxy;

        return result;
      }

      /// <summary>
      /// Decides how to talk to an http(s) location, in a fixed order. A "DAV" header in the
      /// OPTIONS reply means WebDav. Otherwise a FrontPage author endpoint found at the path or one
      /// of its parents means FrontPage. Any exception from those probes is swallowed, and the
      /// LannoRex check runs next; if that also fails the result is None. Every public Core method
      /// calls this first, so each operation costs at least one extra round trip.
      /// </summary>
      private ServerType findServerType (String path, String userName, String password, IWebProxy proxy, out String frontpageUrl)
      {
        // This request object serves only the OPTIONS probe; the FrontPage probe builds its own
        // requests.
        HttpWebRequest request = createRequest (path, userName, password, proxy);

        try
        {
          request.Method = "OPTIONS";

          using (WebResponse response = getResponseWithCancelation (request))
          {
            // Only the header name (in any case, as HTTP allows) is checked. Any DAV value marks the server as WebDav.
            foreach (String currentHeader in response.Headers)
            {
              if (String.Equals (currentHeader, "DAV", StringComparison.OrdinalIgnoreCase))
              {
                frontpageUrl = null;
                return ServerType.WebDav;
              }
            }
          }

          // Reached only when OPTIONS succeeded without a DAV header. If OPTIONS threw, the
          // FrontPage probe is skipped and the LannoRex check runs.
          frontpageUrl = getFrontpageUrl (path, userName, password, proxy);

          if (frontpageUrl != null)
          {
            return ServerType.FrontPage;
          }
        }
        catch (Exception)
        {
          // The out parameter must be assigned on every path. An exception from the OPTIONS or
          // FrontPage probe is not fatal, because the location may still be an LannoRex server.
          frontpageUrl = null;
        }

        // frontpageUrl is null on both routes that reach this point: it is set in the catch, or
        // getFrontpageUrl returned null.
        if (ServerLoginManager.IsLannoRexServer (path, proxy))
        {
          // Reaching this point means both the OPTIONS probe and the FrontPage probe failed to
          // identify the server. The flag is set here again, so a worker created for an LannoRex
          // server always reports progress.
          mSupportsProgress = true; return ServerType.LannoRex;
        }
        else
          return ServerType.None;

      }

      /// <summary>
      /// Walks from the given path up through its parents, posting a fixed form-encoded body to
      /// each level's author endpoint. It returns the first level that answers as FrontPage, or
      /// null when the path runs out.
      /// </summary>
      private String getFrontpageUrl (String path, String userName, String password, IWebProxy proxy)
      {
        String currentPath = path;
        String content = "method=open+service%3a6.0.0.0&service_name=%2f";

        while (!String.IsNullOrEmpty (currentPath))
        {
          // Cancellation is checked once per level, before any request is built.
          CheckCancel ();
          HttpWebRequest request;

          try
          {
            // createFrontpageRequest already sends the body, so the request comes back here ready
            // for its response.
            request = createFrontpageRequest (currentPath, content, null, userName, password, proxy);
          }
          catch (UriFormatException)
          {//Occurs when the path ends in a separator
            return null;
          }

          try
          {
            using (WebResponse response = getResponseWithCancelation (request))
            {
              using (Stream responseStream = response.GetResponseStream ())
              {
                using (StreamReader reader = new StreamReader (responseStream))
                {
                  // A reply that lacks this marker text counts as a working FrontPage endpoint; a
                  // reply that contains it moves the search on to the parent folder.
                  if (reader.ReadToEnd ().IndexOf ("\n<li>status=327684") == -1)
                  {
                    return currentPath;
                  }
                }
              }
            }
          }
          catch (WebException exception)
          {
            // The error response is closed to release its connection. A credentials error still
            // shows that an endpoint answered at this level, so this level is returned.
            exception.Response.Close ();
            if (FileTransferHelper.IsCredentialsError (exception))
            {
              return currentPath;
            }
          }

          // Other WebExceptions move the search to the parent. Any other exception leaves the
          // method and is swallowed by findServerType.
          currentPath = getUpperFolder (currentPath);
        }

        return null;
      }

      //construct webrequest for automating frontpage
      //we will need both urls as we will be uploading a file with the second url
      //and transferring it to the server using the first url
      private HttpWebRequest createFrontpageRequest (String path, String content,
          Stream postContentData, String userName, String password, IWebProxy proxy)
      {
        // Appends the author endpoint to the given folder URL, so every FrontPage command for a
        // site goes to the same author.dll address.
        HttpWebRequest request = createRequest (FileTransferHelper.AppendPath (path, "/_vti_bin/_vti_aut/author.dll"), userName, password, proxy);

        request.Method = "POST";
        request.ContentType = "application/x-vermeer-urlencoded";
        request.Headers.Add ("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");

        if (postContentData != null)
        {
          // Posting file data turns the request timeout off; -1 is Timeout.Infinite.
          request.Timeout = -1;
        }

        // ContentLength must equal the form text bytes plus the file length exactly, so the text
        // is encoded to UTF-8 first and measured in bytes, not characters.
        Byte[] payload = Encoding.UTF8.GetBytes (content);
        Int64 length = payload.Length;

        if (postContentData != null)
        {
          length += postContentData.Length;
        }

        request.ContentLength = length;

        // The whole body is written and the stream closed before this method returns, so callers
        // only fetch the response. File bytes follow the form text raw, with cancellation checked
        // after each 4096-byte chunk and no progress reported.
        using (Stream stream = getRequestStreamWithCancelation (request))
        {
          stream.Write (payload, 0, payload.Length);
          if (postContentData != null)
          {
            Byte[] buffer = new Byte [4096];
            Int32 bytes;
            while ((bytes = postContentData.Read (buffer, 0, buffer.Length)) != 0)
            {
              stream.Write (buffer, 0, bytes);
              CheckCancel ();
            }
          }
        }

        return request;
      }

      /// <summary>
      /// The same poll-and-abort wait as the FTP worker, with one addition: if no request stream
      /// arrives within 30 seconds, a timeout WebException is thrown and finally aborts the
      /// request.
      /// </summary>
      private Stream getRequestStreamWithCancelation (HttpWebRequest request)
      {
        lock (mAsyncLock)
        {
          mAsyncResult = null;
        }

        //need a timer here because sometimes (most of the time for us) apache 2.0.46 httpd
        //will just not respond to the put request so we should time out

        Stopwatch stopwatch = new Stopwatch ();
        stopwatch.Start ();

        request.BeginGetRequestStream (beginGetRequestStreamCompleted, request);

        try
        {
          while (true)
          {
            CheckCancel ();

            // The limit covers only getting the request stream, not writing the body or waiting
            // for the response.
            if (stopwatch.ElapsedMilliseconds >= 30000)
              throw new WebException (Resources.WebException_TimeoutExceeded, WebExceptionStatus.Timeout);

            lock (mAsyncLock)
            {
              if (mAsyncResult != null)
              {
                break;
              }
            }
            Thread.Sleep (100);
          }

          //keep manual reference so we don't abort since we are going to use it
          request = null;

          if (mAsyncError != null)
          {
            throw mAsyncError;
          }
          return mAsyncRequestStream;
        }
        finally
        {
          if (request != null)
          {
            request.Abort ();
          }
        }
      }

      private void beginGetRequestStreamCompleted (IAsyncResult result)
      {
        Exception error = null;
        Stream requestStream = null;

        try
        {
          requestStream = ((HttpWebRequest)result.AsyncState).EndGetRequestStream (result);
        }
        catch (WebException exception)
        {
          if (exception.Status != WebExceptionStatus.RequestCanceled)
          {
            error = exception;
          }
          // Any error response is closed at once to free its connection; the exception itself is
          // still stored and rethrown by the waiter.
          if (exception.Response != null)
          {
            exception.Response.Close ();
          }
        }
        catch (Exception exception)
        {
          error = exception;
        }
        finally
        {
          //Cache the result/stream
          lock (mAsyncLock)
          {
            mAsyncError = error;
            mAsyncRequestStream = requestStream;
            mAsyncResult = result;
          }
        }
      }

      /// <summary>
      /// A response wait without the 30-second limit; it ends when the callback fires or when
      /// CheckCancel throws.
      /// </summary>
      private HttpWebResponse getResponseWithCancelation (HttpWebRequest request)
      {
        lock (mAsyncLock)
        {
          mAsyncResult = null;
        }

        request.BeginGetResponse (beginGetResponseCompleted, request);

        try
        {
          while (true)
          {
            CheckCancel ();
            lock (mAsyncLock)
            {
              if (mAsyncResult != null)
              {
                break;
              }
            }
            Thread.Sleep (100);
          }

          //keep manual reference so we don't abort since we are going to use it
          request = null;

          if (mAsyncError != null)
          {
            throw mAsyncError;
          }
          return mAsyncResponse;
        }
        finally
        {
          if (request != null)
          {
            request.Abort ();
          }
        }
      }

      /// <summary>
      /// Differs from the stream callback only in storing a response; error statuses from the
      /// server arrive here as a WebException.
      /// </summary>
      private void beginGetResponseCompleted (IAsyncResult result)
      {
        Exception error = null;
        HttpWebResponse response = null;

        try
        {
          response = (HttpWebResponse)((HttpWebRequest)result.AsyncState).EndGetResponse (result);
        }
        catch (WebException exception)
        {
          if (exception.Status != WebExceptionStatus.RequestCanceled)
          {
            error = exception;
          }
          if (exception.Response != null)
          {
            exception.Response.Close ();
          }
        }
        catch (Exception exception)
        {
          error = exception;
        }
        finally
        {
          //Cache the result/stream
          lock (mAsyncLock)
          {
            mAsyncError = error;
            mAsyncResponse = response;
            mAsyncResult = result;
          }
        }
      }

      /// <summary>
      /// Callers have already rejected None, so the last branch serves FrontPage and uses the HEAD
      /// check.
      /// </summary>
      private Boolean checkFolderExists (ServerType serverType, String frontpageUrl, String remoteFolder,
          String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        if (serverType == ServerType.WebDav)
        {
          return checkFolderExistsDav (remoteFolder, userName, password, proxy);
        }
        else if (serverType == ServerType.LannoRex)
          return checkFolderExistsLannoRex (remoteFolder, userName, password, proxy, applicationId);
        else
        {
          return checkFolderExistsFrontPage (frontpageUrl, remoteFolder, userName, password, proxy);
        }
      }

      private Boolean checkFolderExistsLannoRex (String remoteFolder, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        LannoRexServer server = ServerLoginManager.GetLannoRexServer (remoteFolder);

        // Logs in when there is no server entry or no cookie container, then fetches the entry
        // again so the root and the cookies below come from that login.
        if (server == null || server.CookieContainer == null)
        {
          ServerLoginManager.LoginToLannoRexServer (remoteFolder, userName, password, proxy);
          server = ServerLoginManager.GetLannoRexServer (remoteFolder);
        }
        String serverRemotePath;

        var root = server.Root.TrimEnd (new char[] { '/', '\\' });
        serverRemotePath = String.Format ("{0}/api/publishing/verify", root);

        HttpWebRequest request = createRequest (serverRemotePath, null, null, proxy);
        request.Headers.Add ("ApplicationId", applicationId.ToString ());
        request.CookieContainer = ServerLoginManager.GetLannoRexServer (remoteFolder).CookieContainer;
        request.Method = "GET";
        // A GET with an empty body. Only the status matters: any status other than 200 counts as
        // the folder missing.
        request.ContentLength = 0;

        try
        {
          using (WebResponse response = getResponseWithCancelation (request))
          {
            if ((response as HttpWebResponse).StatusCode != HttpStatusCode.OK)
              return false;
            else
              return true;
          }
        }
        catch (Exception ex)
        {
          // After a credentials failure the cookies are dropped so the next check logs in again.
          // The error is still rethrown, and a not-found error is not turned into false here.
          if (FileTransferHelper.IsCredentialsError (ex))
          {
            server.CookieContainer = null;
          }

          throw;
        }
      }

      private Boolean checkFolderExistsDav (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createRequest (remoteFolder, userName, password, proxy);

        // PROPFIND with Depth 0 asks for the properties of the URL itself only, not of its
        // children.
        request.Method = "PROPFIND";
        request.Headers.Add ("Depth: 0");
        request.ContentLength = 0;

        try
        {
          using (WebResponse response = getResponseWithCancelation (request))
          {
            using (Stream responseStream = response.GetResponseStream ())
            {
              XmlDocument document = new XmlDocument ();
              // A null resolver stops the loader from fetching any DTD or external entity that the
              // reply refers to.
              document.XmlResolver = null;

              document.Load (responseStream);

              XmlNamespaceManager xmlNameSpaceManager = new XmlNamespaceManager (document.NameTable);
              xmlNameSpaceManager.AddNamespace ("d", "DAV:");

              // The URL counts as a folder only if its resourcetype contains a DAV collection
              // element; a plain file has no such element and gives false.
              return document.SelectSingleNode ("/d:multistatus/d:response/d:propstat/d:prop/d:resourcetype/d:collection", xmlNameSpaceManager) != null;
            }
          }
        }
        catch (Exception error)
        {
          if (FileTransferHelper.IsNotFoundError (error))
          {
            return false;
          }
          else
          {
            throw;
          }
        }
      }

      private Boolean checkFolderExistsFrontPage (String frontpageUrl, String remoteFolder,
          String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createRequest (remoteFolder, userName, password, proxy);

        // FrontPage locations are checked with HEAD; a status of 200 or 302 counts as present.
        request.Method = "HEAD";

        try
        {
          using (HttpWebResponse response = getResponseWithCancelation (request))
          {
            response.GetResponseStream ().Close ();
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Found)
            {
              return true;
            }

            return false;
          }
        }
        catch (Exception error)
        {

          if (FileTransferHelper.IsNotFoundError (error))
            return false;

          WebException webex = error as WebException;
          // 403 Forbidden also counts as present; every other error propagates.
          if (webex != null && webex.Response is HttpWebResponse && (webex.Response as HttpWebResponse).StatusCode == HttpStatusCode.Forbidden)
            return true;

          throw;
        }
      }

      /// <summary>
      /// A LannoRex server has no folder to create: it files an upload under its SubPath.
      /// </summary>
      private void createFolder (ServerType serverType, String frontpageUrl, String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        if (serverType == ServerType.WebDav)
        {
          createFolderDav (remoteFolder, userName, password, proxy);
        }
        else if (serverType != ServerType.LannoRex)
        {
          createFolderFrontPage (frontpageUrl, remoteFolder, userName, password, proxy);
        }
      }

      private void createFolderDav (String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createRequest (remoteFolder, userName, password, proxy);

        request.Method = "MKCOL";

        using (HttpWebResponse response = (HttpWebResponse)getResponseWithCancelation (request))
        {
          // MKCOL must answer 201 Created. Any other success status throws with the folder name,
          // and error statuses arrive as a WebException.
          if (response.StatusCode != HttpStatusCode.Created)
          {
            throw new InvalidOperationException (
              String.Format (CultureInfo.CurrentCulture,
                  Resources.UploadFile_Error_FailedToCreateDirectoryFormat, remoteFolder));
          }
        }
      }

      /// <summary>
      /// Creates the folder by putting a placeholder document named make.dir with the createdir
      /// option, then deletes the placeholder when the reply reports success.
      /// </summary>
      private void createFolderFrontPage (String frontpageUrl, String remoteFolder, String userName, String password, IWebProxy proxy)
      {
        String completePath = FileTransferHelper.AppendPath (remoteFolder, "make.dir");

        HttpWebRequest request = createFrontpageRequest (frontpageUrl,
            String.Format (CultureInfo.InvariantCulture,
                "method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false\n\0",
                completePath), null, userName, password, proxy);

        using (WebResponse response = getResponseWithCancelation (request))
        {
          using (Stream responseStream = response.GetResponseStream ())
          {
            using (StreamReader reader = new StreamReader (responseStream))
            {
              // Success is judged only by this phrase in the reply text; without it the method
              // throws with the folder name.
              if (reader.ReadToEnd ().IndexOf ("\n<p>message=successfully") != -1)
              {
                try
                {
                  // Removing the placeholder is best effort: a WebException here is swallowed
                  // after its response is closed, and the folder stays created.
                  deleteFileFrontPage (frontpageUrl, completePath, userName, password, proxy);
                }
                catch (WebException exception)
                {
                  //The frontpage server returns an error response that we must close to avoid
                  //bring a connection left open
                  exception.Response.Close ();
                }
              }
              else
              {
                throw new InvalidOperationException (
                  String.Format (CultureInfo.CurrentCulture,
                      Resources.UploadFile_Error_FailedToCreateDirectoryFormat, remoteFolder));
              }
            }
          }
        }
      }

      private void uploadFile (ServerType serverType, String frontpageUrl, Stream sourceStream, String remotePath,
          String userName, String password, IWebProxy proxy, Guid applicationId, Guid sessionId)
      {
        if (serverType == ServerType.WebDav)
        {
          uploadFileDav (sourceStream, remotePath, userName, password, proxy);
        }
        else if (serverType == ServerType.LannoRex)
        {
          uploadFileLannoRex (sourceStream, remotePath, userName, password, proxy, applicationId, sessionId);
        }
        else
        {
          uploadFileFrontPage (frontpageUrl, sourceStream, remotePath, userName, password, proxy);
        }
      }

      private void uploadFileDav (Stream sourceStream, String remotePath, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createRequest (remotePath, userName, password, proxy);

        request.Method = "PUT";
        // PUT needs the exact byte count up front, taken from Length. The stream is copied from
        // its current position, so it must be at its start.
        request.ContentLength = sourceStream.Length;

        Stream requestStream = null;

        try
        {
          try
          {
            requestStream = getRequestStreamWithCancelation (request);
          }
          catch (WebException exception)
          {
            // The HTTP/1.0 retry happens before any file bytes are read, so the source stream is
            // still at its start for the second request.
            if (exception.Status == WebExceptionStatus.ServerProtocolViolation)
            {
              request = createRequest (remotePath, userName, password, proxy);
              request.Method = "PUT";
              request.ContentLength = sourceStream.Length;
              request.ProtocolVersion = HttpVersion.Version10;
              requestStream = getRequestStreamWithCancelation (request);
            }
            else
            {
              throw;
            }
          }

          //Write the data from the sourceStream (file) to the server
          Byte[] transferBuffer = new Byte [4096];
          Int32 chunkSize;

          // This copy reports no progress, so DAV uploads raise no UploadProgressChanged events.
          while ((chunkSize = sourceStream.Read (transferBuffer, 0, transferBuffer.Length)) > 0)
          {
            CheckCancel ();
            requestStream.Write (transferBuffer, 0, chunkSize);
          }
        }
        finally
        {
          // The request stream is closed in every case, which ends the body before the response is
          // fetched.
          if (requestStream != null)
          {
            requestStream.Close ();
          }
        }

        //Get the response
        try
        {
          // The response is awaited so the PUT completes, and closed to free the connection. A protocol violation at this stage is
          // tolerated, because the data has already been written.
          getResponseWithCancelation (request).Close ();
        }
        catch (WebException exception)
        {
          //A server protocol violation occurs when the server return an invalid response for the HTTP/1.1 request.
          //If the client receives this exception it should disable HTTP/1.1 and retry the request
          if (exception.Status != WebExceptionStatus.ServerProtocolViolation)
          {
            throw;
          }
        }
      }

      private void uploadFileLannoRex (Stream sourceStream, String remotePath, String userName, String password,
                      IWebProxy proxy, Guid applicationId, Guid sessionId)
      {
        String dir = remotePath.Substring (0, remotePath.LastIndexOf ("/"));
        String filename = remotePath.Substring (remotePath.LastIndexOf ("/") + 1);

        LannoRexServer server = ServerLoginManager.GetLannoRexServer (dir);

        // No login happens here; a server entry and its cookies must already exist from an earlier
        // check or login.
        if (server == null)
          throw new InvalidOperationException ("NoServerPresent");

        String serverRemotePath;

        // Only a trailing '/' is trimmed here, whereas the check methods also trim '\'.
        serverRemotePath = String.Format ("{0}/api/publishing/post", server.Root.TrimEnd ('/'));

        // Three text fields come before the file. The same dictionary is used to size and to write
        // them, so both passes see the same keys in the same order.
        Dictionary<String, String> valuesToBeSent = new Dictionary<string, string> ();
        valuesToBeSent.Add ("ApplicationId", applicationId.ToString ("D"));
        valuesToBeSent.Add ("SubPath", server.SubPath);
        valuesToBeSent.Add ("SessionId", sessionId.ToString ("D"));

        HttpWebRequest request = createRequest (serverRemotePath, null, null, proxy);
        request.CookieContainer = server.CookieContainer;
        request.KeepAlive = true;
        request.Method = "POST";
        request.Headers.Add ("ApplicationId", applicationId.ToString ("D"));

        //Calcualte how much data we are sending.
        String boundary = createFormDataBoundary ();

        Int64 length = 0;

        // Sizes each field exactly as writeMultipartFormData will write it, in UTF-8 bytes.
        foreach (var item in valuesToBeSent.Keys)
        {
          String formItem = String.Format (FORMDATATEMPLATE, boundary, item, valuesToBeSent[item]);
          length += Encoding.UTF8.GetByteCount (formItem);
        }

        Int32 closingLength = Encoding.UTF8.GetBytes ("--" + boundary + "--").Length;

        request.ContentType = String.Format ("multipart/form-data; boundary={0}", boundary);

        String mimeType = "application/octet-stream";
        String formKey = "uploadedfile";
        String fileHeader = String.Format (HEADERTEMPLATE, boundary, formKey, filename, mimeType);
        // The file part's size is its header, the raw bytes given by Length and the CRLF written
        // after them.
        Int64 uploadedFileLength = Encoding.UTF8.GetByteCount (fileHeader) +
                Encoding.UTF8.GetByteCount ("\r\n") +
                sourceStream.Length;

        // The declared length is the fields plus the file part plus the closing boundary. For
        // example, three 120-byte fields, a 180-byte header, the 2-byte CRLF, a 1000-byte file and
        // a 44-byte closing line give 1586.
        request.ContentLength = uploadedFileLength + length + closingLength;

        Stream ns = null;

        try
        {
          // Writes the fields, then the file part, then the closing boundary, in the same order
          // the length was summed; no CRLF follows the final boundary.
          ns = getRequestStreamWithCancelation (request);
          writeMultipartFormData (valuesToBeSent, ns, boundary);
          writeMultipartFormFileData (filename, sourceStream, ns, boundary, mimeType, formKey);

          Byte[] closeByte = Encoding.UTF8.GetBytes ("--" + boundary + "--");
          ns.Write (closeByte, 0, closeByte.Length);
        }
        finally
        {
          if (ns != null)
            ns.Close ();
        }

        // The response is fetched and closed to release the kept-alive connection. A protocol
        // violation at this point is ignored because the body has already been sent.
        try
        {
          getResponseWithCancelation (request).Close ();
        }
        catch (WebException exception)
        {
          //A server protocol violation occurs when the server return an invalid response for the HTTP/1.1 request.
          //If the client receives this exception it should disable HTTP/1.1 and retry the request
          if (exception.Status != WebExceptionStatus.ServerProtocolViolation)
          {
            throw;
          }
        }
      }

      /// <summary>
      /// Writes the part header, streams the file with cancel checks and rising percentages as the
      /// UNC loop does, then writes the CRLF that ends the part. This is the only HTTP upload path
      /// that reports progress.
      /// </summary>
      private void writeMultipartFormFileData (String fileName, Stream sourceStream,
                                  Stream destStream, String boundary, String mimeType, String formKey)
      {

        String header = String.Format (HEADERTEMPLATE, boundary, formKey, fileName, mimeType);

        Byte[] headerbytes = Encoding.UTF8.GetBytes (header);
        destStream.Write (headerbytes, 0, headerbytes.Length);

        Byte[] transferBuffer = new Byte [4096];

        Int64 total = sourceStream.Length;
        Int32 bytes = 0;
        Int64 totalSum = 0;
        //Do not report 0% or 100% because the caller will do this
        Int32 lastPercentage = -1;

        while ((bytes = sourceStream.Read (transferBuffer, 0, transferBuffer.Length)) != 0)
        {
          CheckCancel ();
          destStream.Write (transferBuffer, 0, bytes);
          totalSum += bytes;
          Int32 currentPercentage = (Int32)(totalSum * 100 / total);

          if (currentPercentage > lastPercentage)
          {
            lastPercentage = currentPercentage;
            ReportProgress (currentPercentage);
          }
        }

        Byte[] crlf = Encoding.UTF8.GetBytes ("\r\n");
        destStream.Write (crlf, 0, crlf.Length);
      }

      /// <summary>
      /// Writes the specified values as multipart form data to the stream.
      /// </summary>
      /// <param name="dictionary"></param>
      /// <param name="stream"></param>
      /// <param name="mimeBoundary">The separator between POST parameters.</param>
      private void writeMultipartFormData (Dictionary<String, String> dictionary,
                              Stream stream, String mimeBoundary)
      {
        // An empty or null dictionary writes nothing and returns before the argument checks, so a
        // null stream raises no error in that case.
        if (dictionary == null || dictionary.Count == 0)
          return;

        if (stream == null)
          throw new ArgumentNullException ("stream");

        if (mimeBoundary == null)
          throw new ArgumentNullException ("mimeBoundary");

        if (mimeBoundary.Length == 0)
          throw new ArgumentException ("MIME boundary may not be empty.", "mimeBoundary");

        foreach (var item in dictionary.Keys)
        {
          String formItem = String.Format (FORMDATATEMPLATE, mimeBoundary, item, dictionary[item]);

          Byte[] formItemBytes = Encoding.UTF8.GetBytes (formItem);
          stream.Write (formItemBytes, 0, formItemBytes.Length);
        }
      }

      private String createFormDataBoundary ()
      {
        // The boundary is 27 dashes followed by the current tick count in hexadecimal.
        return "---------------------------" + DateTime.Now.Ticks.ToString ("x");
      }

      private void uploadFileFrontPage (String frontpageUrl, Stream sourceStream, String remotePath, String userName, String password, IWebProxy proxy)
      {
        // Puts the document with the overwrite option; createFrontpageRequest appends the file
        // bytes after the form text in the same body.
        HttpWebRequest request = createFrontpageRequest (frontpageUrl,
            String.Format (CultureInfo.InvariantCulture,
                "method=put+document&service_name=&document=[document_name={0};meta_info=[]]&put_option=overwrite&comment=&keep_checked_out=false\n",
                remotePath), sourceStream, userName, password, proxy);

        using (WebResponse response = (HttpWebResponse)getResponseWithCancelation (request))
        {
          using (Stream responseStream = response.GetResponseStream ())
          {
            using (StreamReader reader = new StreamReader (responseStream))
            {
              String responseText = reader.ReadToEnd ();

              // Success is read from the reply text. A reply without the success phrase throws
              // with the remote path and the full reply text.
              if (responseText.IndexOf ("successfully put document") == -1)
              {
                throw new InvalidOperationException (
                  String.Format (CultureInfo.CurrentCulture,
                      Resources.UploadFile_Error_FailedToUploadFileFormat, remotePath, responseText));
              }

              return;
            }
          }
        }
      }

      private void deleteFile (ServerType serverType, String frontpageUrl,
          String remotePath, String userName, String password, IWebProxy proxy, Guid applicationId)
      {
        if (serverType == ServerType.WebDav)
        {
          deleteFileDav (remotePath, userName, password, proxy);
        }
        else if (serverType == ServerType.LannoRex)
        {
          deleteFileLannoRex (remotePath, proxy, applicationId);
        }
        else
        {
          deleteFileFrontPage (frontpageUrl, remotePath, userName, password, proxy);
        }
      }

      private void deleteFileDav (String remotePath, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createRequest (remotePath, userName, password, proxy);

        request.Method = "DELETE";

        //Delete is idempotent so don't throw an exception if
        //the file does not exist
        try
        {
          getResponseWithCancelation (request).Close ();
        }
        catch (WebException exception)
        {
          if (!FileTransferHelper.IsNotFoundError (exception))
          {
            throw;
          }
        }
      }

      private void deleteFileLannoRex (String remotePath, IWebProxy proxy, Guid applicationId)
      {
        // The same split as the LannoRex upload: the folder part finds the server entry, and the
        // name goes in a header.
        String dir = remotePath.Substring (0, remotePath.LastIndexOf ("/"));
        String source = remotePath.Substring (remotePath.LastIndexOf ("/") + 1);

        LannoRexServer server = ServerLoginManager.GetLannoRexServer (dir);

        if (server == null)
          throw new InvalidOperationException ("NoServerPresent");

        // The file is named by header rather than in the URL.
        HttpWebRequest request = createRequest (String.Format ("{0}/api/publishing/delete", server.Root.TrimEnd ('/')), null, null, proxy);
        request.Headers.Add ("ApplicationId", applicationId.ToString ());
        request.Headers.Add ("SubPath", server.SubPath);
        request.Headers.Add ("FileName", source);
        request.CookieContainer = ServerLoginManager.GetLannoRexServer (dir).CookieContainer;
        request.KeepAlive = true;
        request.Method = "DELETE";

        //Delete is idempotent so don't throw an exception if
        //the file does not exist
        try
        {
          getResponseWithCancelation (request).Close ();
        }
        catch (WebException exception)
        {
          if (!FileTransferHelper.IsNotFoundError (exception))
          {
            throw;
          }
        }
      }

      private void deleteFileFrontPage (String frontpageUrl, String remotePath, String userName, String password, IWebProxy proxy)
      {
        HttpWebRequest request = createFrontpageRequest (frontpageUrl,
            String.Format (CultureInfo.InvariantCulture,
                "method=remove+documents:6.0.0.0&service_name=/&url_list=[{0}]", remotePath),
                null, userName, password, proxy);

        // The remove command is sent in the body that createFrontpageRequest writes; the reply is
        // closed without its text being read.
        getResponseWithCancelation (request).Close ();
      }

      /// <summary>
      /// The same parent-folder rule as the FTP worker: one trailing '/' is skipped, everything
      /// from the last '/' is cut, and a string with no slash gives an empty string.
      /// </summary>
      private static String getUpperFolder (String currentFolder)
      {
        Int32 lastSeparatorIndex = currentFolder.LastIndexOf ('/');

        if (lastSeparatorIndex == currentFolder.Length - 1)
        {
          lastSeparatorIndex = currentFolder.LastIndexOf ('/', currentFolder.Length - 2);
        }

        if (lastSeparatorIndex == -1)
        {
          return String.Empty;
        }
        else
        {
          return currentFolder.Substring (0, lastSeparatorIndex);
        }
      }

      #endregion private methods
    }

    #endregion Private worker classes & enums
  }
}
