using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.ComponentModel;
using System.Threading;
using System.Collections.ObjectModel;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Checks one update repository: downloads and parses the director file, then probes each
	/// listed update package. Only one operation runs at a time, and completion events are raised
	/// on thread-pool threads.
	/// </summary>
	internal sealed class UpdateDirectoryChecker : IDisposable
	{
		private static readonly PublishedUpdateState[] EmptyUpdateStatesInner = new PublishedUpdateState[0];
		private static readonly ReadOnlyCollection<PublishedUpdateState> EmptyUpdateStates = new ReadOnlyCollection<PublishedUpdateState>(EmptyUpdateStatesInner);
		
		private const string DirectorFileName = "Director.Xml";
		
		private object mStateLock;
		
		// GUARDED BY mStateLock
		private bool mIsChecking;
		private bool mCanceled;
		private bool mDisposed;
		private UpdateDirectory mDirectory;
		private bool? mDirectoryIsPresent;
		/// <summary>
		/// Same length and order as mDirectory.Updates, so slot i holds the state of Updates[i].
		/// Entries stay at their default until BeginCheckUpdates fills them.
		/// </summary>
		private PublishedUpdateState[] mUpdateStatesInner;
		private ReadOnlyCollection<PublishedUpdateState> mUpdateStates;
		
		/// <summary>
		/// Create a new instance of the update checker.
		/// </summary>
		public UpdateDirectoryChecker()
		{
			mStateLock = new object();
		}
		
		/// <summary>
		/// Whether an asynchronous check is currently in progress.
		/// </summary>
		public bool IsChecking
		{
			get
			{
				lock (mStateLock)
				{
					return mIsChecking;
				}
			}
		}
		
		/// <summary>
		/// Whether the operation to load the directory has been performed.
		/// </summary>
		public bool DirectoryCheckComplete
		{
			get
			{
				// Read without the lock. A null value means no download has finished since the
				// last reset, whether it succeeded or not.
				return mDirectoryIsPresent.HasValue;
			}
		}
		
		/// <summary>
		/// Gets whether a directory has been successfully downloaded after a call to the
		/// DownloadDirector method.
		/// </summary>
		public bool DirectoryIsPresent
		{
			get
			{
				if (!DirectoryCheckComplete)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryLoaded);
				return mDirectoryIsPresent.Value;
			}
		}
		
		/// <summary>
		/// Gets the update directory object.
		/// </summary>
		public UpdateDirectory Directory
		{
			get
			{
				if (!DirectoryCheckComplete)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryLoaded);
				return mDirectory;
			}
		}
		
		/// <summary>
		/// Gets an array of publication states for each update described by the directory.
		/// </summary>
		public ReadOnlyCollection<PublishedUpdateState> UpdateStates
		{
			get
			{
				if (!DirectoryCheckComplete)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryLoaded);
				return mUpdateStates;
			}
		}
		
		/// <summary>
		/// Gets the publication state for a particular update version.
		/// </summary>
		/// <param name="updateVersion">The version number to get the state for.</param>
		/// <returns>A value indicating the complete state for the specified update.</returns>
		public PublishedUpdateState GetStateForUpdate(Version updateVersion)
		{
			if (!DirectoryCheckComplete)
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryLoaded);
			if (mDirectory == null)
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryPresent);
			UpdateDirectoryUpdate update = mDirectory.GetUpdate(updateVersion);
			// The state array is parallel to mDirectory.Updates, so the update's position in the
			// list is its index into the states.
			return mUpdateStates[mDirectory.Updates.IndexOf(update)];
		}
		
		/// <summary>
		/// Cancels an asynchronous download.
		/// </summary>
		public void Cancel()
		{
			lock (mStateLock)
			{
				if (mIsChecking)
					mCanceled = true;
			}
		}
		
		/// <summary>
		/// Cancels all operations being performed on this object.
		/// </summary>
		public void Dispose()
		{
			lock (mStateLock)
			{
				// The lock is re-entrant on the same thread, so calling Cancel while holding it is
				// allowed. Disposing only suppresses later events and stops work at its next
				// cancellation point. Running threads are not interrupted.
				Cancel();
				mDisposed = true;
			}
		}
		
		/// <summary>
		/// Downloads the update director file.
		/// </summary>
		/// <param name="publishLocation">The URL or path of the root of the update repository.</param>
		/// <param name="userName">The user name to authenticate using.</param>
		/// <param name="password">The password to authenticate using.</param>
		/// <param name="proxy">The proxy to use.</param>
		/// <param name="useKeepAlive">True to maintain connections between requests</param>
		/// <exception cref="InvalidOperationException">
		/// 	<para>The directory is already being checked.</para>
		/// </exception>
		/// <remarks>
		/// The <see cref="DirectoryIsPresent" /> and <see cref="Directory" /> members may not be
		/// accessed until the operation completes.  To determine when it completes, use
		/// <see cref="BeginDownloadDirector" /> instead.
		/// </remarks>
		public void DownloadDirector(string publishLocation, Guid applicationId, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			lock (mStateLock)
			{
				if (IsChecking)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_OperationInProgress);
				
				// State is reset under the lock before the work starts, so reads during the
				// download see "not complete".
				mIsChecking = true;
				mDirectory = null;
				mDirectoryIsPresent = null;
				mUpdateStatesInner = null;
				mUpdateStates = null;
				mCanceled = false;
				// Runs on the caller's thread while mStateLock is held. Other threads calling
				// IsChecking or Cancel block until it returns, so the cancellation checks inside
				// cannot observe a cancel from elsewhere.
				downloadDirector(new FileInfo(publishLocation, applicationId, userName, password, proxy, true, useKeepAlive));
			}
		}
		
		/// <summary>
		/// Begins an asynchronous operation to download the update director file.
		/// </summary>
		/// <param name="publishLocation">The URL or path of the root of the update repository.</param>
		/// <param name="userName">The user name to authenticate using.</param>
		/// <param name="password">The password to authenticate using.</param>
		/// <param name="proxy">The proxy to use.</param>
		/// <param name="useKeepAlive">True to maintain connections between requests</param>
		/// <exception cref="InvalidOperationException">
		/// 	<para>The directory is already being checked.</para>
		/// </exception>
		/// <remarks>
		/// If this method throws an exception, the <see cref="DownloadDirectorCompleted" />
		/// event will not be raised to indicate completion of the operation.
		/// </remarks>
		public void BeginDownloadDirector(string publishLocation, Guid applicationId, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			lock (mStateLock)
			{
				if (IsChecking)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_OperationInProgress);
				
				mIsChecking = true;
				mDirectory = null;
				mDirectoryIsPresent = null;
				mUpdateStatesInner = null;
				mUpdateStates = null;
				mCanceled = false;
				// Setting mIsChecking before queuing means a second Begin call throws, even if the
				// worker has not started yet.
				ThreadPool.QueueUserWorkItem(this.downloadDirector, new FileInfo(publishLocation, applicationId, userName, password, proxy, false, useKeepAlive));
			}
		}
		
		/// <summary>
		/// Asynchronously determines the publish state of all updates listed by the previously
		/// downloaded update director file.
		/// </summary>
		/// <param name="publishLocation">The URL or path of the root of the update repository.</param>
		/// <param name="userName">The user name to authenticate using.</param>
		/// <param name="password">The password to authenticate using.</param>
		/// <param name="proxy">The proxy to use.</param>
		/// <param name="useKeepAlive">True to maintain connections between requests</param>
		/// <exception cref="InvalidOperationException">
		/// 	<para>An operation is already in progress.</para>
		/// 	<para>No update director has yet been downloaded.</para>
		/// </exception>
		/// <remarks>
		/// If this method throws an exception, the <see cref="DirectoryUpdateCheckCompleted" />
		/// event will not be raised to indicate completion of the operation.
		/// </remarks>
		public void BeginCheckUpdates(string publishLocation, Guid applicationId, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			lock (mStateLock)
			{
				if (IsChecking)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_OperationInProgress);
				if (mDirectory == null)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_NoDirectoryPresent);
				
				// The existing directory and state array are kept. Results from an earlier check
				// are overwritten slot by slot as this one progresses.
				mIsChecking = true;
				mCanceled = false;
				ThreadPool.QueueUserWorkItem(this.checkUpdates, new FileInfo(publishLocation, applicationId, userName, password, proxy, false, useKeepAlive));
			}
		}

		/// <summary>
		/// File information passed to the download/checking threads.
		/// </summary>
		private class FileInfo
		{
			public string Path;
			public Guid ApplicationId;
			public string UserName;
			public string Password;
			public IWebProxy Proxy;
			/// <summary>
			/// True when the caller waits for the result. In that case failures propagate to the
			/// caller and no completion event is raised.
			/// </summary>
			public bool Synchronous;
			public bool UseKeepAlive;
			
			public FileInfo(string path, Guid applicationId, string userName, string password, IWebProxy proxy, bool synchronous, bool useKeepAlive)
			{
				Path = path;
				ApplicationId = applicationId;
				UserName = userName;
				Password = password;
				Proxy = proxy;
				Synchronous = synchronous;
				UseKeepAlive = useKeepAlive;
			}
		}

		/// <summary>
		/// Background thread for downloading the director file.
		/// </summary>
		private void downloadDirector(object state)
		{
			Exception error = null;
			UpdateDirectory directory = null;
			bool isPresent = false;
			bool isCanceled = false;
			FileInfo fileInfo = (FileInfo) state;
			bool invocationExceptionOccurred = false;

			try
			{
		    	string url = FileTransferHelper.AppendPath(fileInfo.Path, DirectorFileName);
		    	// Cancellation is polled between network steps, so a request that is already in
		    	// progress always finishes before cancel takes effect.
		    	checkCanceled();
		    	bool isToLannoRexServer = ServerLoginManager.IsLannoRexServer(fileInfo.Path, fileInfo.Proxy);
		    	// If not yet logged in, log in manually to obtain the login cookie
		        if (isToLannoRexServer
                    && ServerLoginManager.GetLannoRexServer(fileInfo.Path).CookieContainer == null) {
		            ServerLoginManager.LoginToLannoRexServer(fileInfo.Path, fileInfo.UserName, fileInfo.Password,
		                fileInfo.Proxy);
		        }
		    	if (isToLannoRexServer
		    	    ? ServerFileDownloader.CheckFile(
		    			url, fileInfo.ApplicationId, fileInfo.Proxy)
		    		: FileDownloader.CheckFile(
		    			url, fileInfo.UserName, fileInfo.Password, fileInfo.Proxy, fileInfo.UseKeepAlive))
		    	{
		    		checkCanceled();
		    		// Set before parsing, so a file that exists but fails to load still reports
		    		// present, with a null directory.
		    		isPresent = true;
		    		
		    		using (Stream fileStream = isToLannoRexServer
		    		                           ? ServerFileDownloader.GetDownloadStream(
		    		                             	url, fileInfo.ApplicationId, fileInfo.Proxy) 
		    		                           : FileDownloader.GetDownloadStream(
		    			url, fileInfo.UserName, fileInfo.Password, fileInfo.Proxy, fileInfo.UseKeepAlive))
		    		{
		    			checkCanceled();
		    			
		    			// The whole file is buffered in memory before parsing, so the parser never
		    			// reads from the network stream directly.
		    			using (MemoryStream memory = new MemoryStream())
		    			{
		    				byte[] buffer = new byte[4096];
		    				int readCount;
		    				while ((readCount = fileStream.Read(buffer, 0, buffer.Length)) != 0)
		    				{
		    					memory.Write(buffer, 0, readCount);
		    				}
		    				memory.Seek(0, SeekOrigin.Begin);
		    				
		    				try
		    				{
		    					directory = UpdateDirectory.Load(memory);
		    				}
		    				catch (Exception ex)
		    				{
		    					// Fatal runtime exceptions are rethrown unwrapped. Every other
		    					// load failure is wrapped, so callers can tell a bad file apart
		    					// from a transfer error.
		    					if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException)
		    						throw; // let it be caught by the generic exception handler below
		    					throw new UpdateDirectoryLoadException(Properties.Resources.UpdateDirectoryLoadException_Default, ex);
		    				}
		    			}
		    			
		    			checkCanceled();
		    		}
		    	}
			}
			catch (Exception ex)
			{
				if (fileInfo.Synchronous)
				{
					// This flag makes the finally block leave the directory fields reset, so
					// DirectoryCheckComplete stays false after a synchronous failure.
					invocationExceptionOccurred = true;
					throw;
				}
				
				if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException)
					throw;
				
				error = ex;
				directory = null;
				// Cancellation is reported through the event args as canceled, with the exception
				// still attached as the error.
				isCanceled = ex is AsyncCanceledException;
			}
			finally
			{
				lock (mStateLock)
				{
					// Do before signalling completion so that others see consistent state
					mIsChecking = false;
					// The results are published in the same lock that sets mIsChecking false.
					// Readers therefore never see an idle checker with stale fields.
					if (!fileInfo.Synchronous || !invocationExceptionOccurred)
					{
						mDirectory = directory;
						mDirectoryIsPresent = isPresent;
						if (mDirectory != null)
						{
							// A fresh array sized to the update list. For example, 3 updates give
							// 3 entries, each at the enum default until checked.
							mUpdateStatesInner = new PublishedUpdateState[mDirectory.Updates.Count];
							mUpdateStates = new ReadOnlyCollection<PublishedUpdateState>(mUpdateStatesInner);
						}
						else
						{
							// Shared empty instances avoid an allocation when no directory was
							// loaded.
							mUpdateStatesInner = EmptyUpdateStatesInner;
							mUpdateStates = EmptyUpdateStates;
						}
						
						if (!fileInfo.Synchronous)
						{
							// The event is queued rather than raised here, so handlers never run
							// while mStateLock is held.
							ThreadPool.QueueUserWorkItem(this.raiseDownloadDirectorCompleted, new AsyncCompletedEventArgs(error, isCanceled, null));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Background thread for calling the <see cref="DownloadDirectorCompleted" /> event.
		/// </summary>
		private void raiseDownloadDirectorCompleted(object state)
		{
			lock (mStateLock)
			{
				// Dispose may happen between queuing and running, so the flag is checked again
				// here. The handler itself runs outside the lock.
				if (mDisposed)
					return;
			}
			OnDownloadDirectorCompleted((AsyncCompletedEventArgs) state);
		}
		
		/// <summary>
		/// Background thread for determining the publish state of all updates.
		/// </summary>
		private void checkUpdates(object state)
		{
			FileInfo fileInfo = (FileInfo) state;
			bool isToLannoRexServer = ServerLoginManager.IsLannoRexServer(fileInfo.Path, fileInfo.Proxy);
			
			bool isCanceled = false;
			// The array and directory are read without the lock. This relies on
			// BeginDownloadDirector being refused while a check is running.
			for (int i = 0; i < mUpdateStatesInner.Length; i++)
			{
				Exception error = null;
				PublishedUpdateState updateState = PublishedUpdateState.Unknown;
				try
				{
					checkCanceled();
					
					string url = FileTransferHelper.AppendPath(fileInfo.Path,
						mDirectory.Updates[i].Version.ToString() + ".zip");
					checkCanceled();
					
					RemoteFileState fileState;
					if (isToLannoRexServer)
					{
						fileState = ServerFileDownloader.CheckFileAndSize(url, fileInfo.ApplicationId,
							mDirectory.Updates[i].FileSize, fileInfo.Proxy);
					}
					else
					{
						fileState = FileDownloader.CheckFileAndSize(url,
							mDirectory.Updates[i].FileSize, fileInfo.UserName, fileInfo.Password, fileInfo.Proxy, fileInfo.UseKeepAlive);
					}
					checkCanceled();
					
					if (fileState == RemoteFileState.NotFound)
						updateState = PublishedUpdateState.Missing;
					else if (fileState == RemoteFileState.Found || mDirectory.Updates[i].FileSize == 0) // empty files can't be validated against their size
						updateState = PublishedUpdateState.Good;
					else
						updateState = PublishedUpdateState.Invalid;
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException)
						throw;
					
					error = ex;
					isCanceled = ex is AsyncCanceledException;
				}
				finally
				{
					// A cancelled item records no state and raises no event. The loop then stops,
					// so later slots keep their previous values.
					if (! isCanceled)
					{
						// serializes raiseUpdateCheckCompleted invocations with
						// raiseDownloadDirectorCompleted invocations
						lock (mStateLock)
						{
							if (error != null)
								mUpdateStatesInner[i] = PublishedUpdateState.Error;
							else
								mUpdateStatesInner[i] = updateState;
							// One event is raised per update, but each is queued separately on the
							// thread pool, so handlers may run out of order.
							if (! mDisposed)
								ThreadPool.QueueUserWorkItem(this.raiseUpdateCheckCompleted, new DirectoryUpdateCheckCompletedEventArgs(
									i, mDirectory.Updates[i], mUpdateStatesInner[i], error));
						}
					}
				}
				
				if (isCanceled)
					break;
			}
			
			lock (mStateLock)
			{
				mIsChecking = false;
			}
		}
		
		/// <summary>
		/// Background thread for calling the <see cref="DirectoryUpdateCheckCompleted" /> event.
		/// </summary>
		private void raiseUpdateCheckCompleted(object state)
		{
			lock (mStateLock)
			{
				if (mDisposed)
					return;
			}
			OnDirectoryUpdateCheckCompleted((DirectoryUpdateCheckCompletedEventArgs) state);
		}
		
		/// <summary>
		/// Throws an <see cref="AsyncCanceledException" /> if cancelation was requested.
		/// </summary>
		private void checkCanceled()
		{
			lock (mStateLock)
			{
				// Throwing unwinds the worker to its catch block, which treats
				// AsyncCanceledException as a cancellation rather than an error.
				if (mCanceled)
					throw new AsyncCanceledException();
			}
		}
		
		/// <summary>
		/// Invokes when <see cref="DownloadDirector" /> or <see cref="BeginDownloadDirector" />
		/// have completed.
		/// </summary>
		private void OnDownloadDirectorCompleted(AsyncCompletedEventArgs e)
		{
			// The handler is copied to a local first, so an unsubscribe on another thread between
			// the null check and the call cannot cause a NullReferenceException.
			AsyncCompletedEventHandler handler = DownloadDirectorCompleted;
			if (handler != null)
				handler(this, e);
		}
		
		/// <summary>
		/// Invokes when the publish state of an update has been determined.
		/// </summary>
		private void OnDirectoryUpdateCheckCompleted(DirectoryUpdateCheckCompletedEventArgs e)
		{
			EventHandler<DirectoryUpdateCheckCompletedEventArgs> handler = DirectoryUpdateCheckCompleted;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Occurs asynchronously when downloading of the update director file completes or is canceled.
		/// </summary>
		/// <seealso cref="DownloadDirector" />
		/// <seealso cref="BeginDownloadDirector" />
		public event AsyncCompletedEventHandler DownloadDirectorCompleted;

		/// <summary>
		/// Occurs asynchronously when the state of an update has been determined.
		/// </summary>
		/// <seealso cref="BeginCheckUpdates" />
		public event EventHandler<DirectoryUpdateCheckCompletedEventArgs> DirectoryUpdateCheckCompleted;
	}
}
