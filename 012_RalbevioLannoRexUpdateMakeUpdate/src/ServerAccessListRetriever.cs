#region Using Directives

using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Retrieves access lists asynchronously from an LannoRex server.
	/// </summary>
	internal sealed class ServerAccessListRetriever : IDisposable
	{
		#region FileInfo Class

		/// <summary>
		/// Carries everything one background fetch needs, so the worker thread reads no mutable
		/// state of the retriever.
		/// </summary>
		private class FileInfo
		{
			public string Path;
			public Guid ApplicationId;
			public string UserName;
			public string Password;
            public IWebProxy Proxy;
            /// <summary>
            /// Always false from BeginDownload; nothing in the worker reads it.
            /// </summary>
            public bool Synchronous;
            public bool UseKeepAlive;

			public FileInfo(string path, Guid applicationId, string userName, string password,
				IWebProxy proxy, bool synchronous, bool useKeepAlive)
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

		#endregion

		#region Private Fields

		private object mStateLock;
		private bool mIsChecking;
		private bool mDisposed;
        /// <summary>
        /// Written by the worker thread outside mStateLock, so a read during a fetch may see a
        /// value not yet finalised.
        /// </summary>
        private bool mIsLannoRexServer;

        /// <summary>
        /// Stays null until a fetch succeeds; CheckComplete and AccessLists both key off null here.
        /// </summary>
        private List<ServerAccessList> mAccessLists;


		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when the asynchronous operation completes.
		/// </summary>
		public event System.ComponentModel.AsyncCompletedEventHandler Completed;

		private void OnCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// Copied to a local first so an unsubscribe on another thread between the null test
			// and the call cannot cause a null invocation.
			System.ComponentModel.AsyncCompletedEventHandler completed = this.Completed;

			if (completed != null)
				completed(this, e);
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerAccessListRetriever"/> class.
		/// </summary>
		public ServerAccessListRetriever()
		{
			this.mStateLock = new object();
		}

        public bool IsLannoRexServer
        {
            get { return this.mIsLannoRexServer; }
        }
		/// <summary>
		/// Gets a value indicating whether the retriever is currently checking the access lists.
		/// </summary>
		/// <value><see langword="true"/> if the retriever is checking the access lists; otherwise, <see langword="false"/>.</value>
		public bool IsChecking
		{
			get
			{
				lock (this.mStateLock)
				{
					return this.mIsChecking;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether checking has been completed.
		/// </summary>
		/// <value><see langword="true"/> if check if complete; otherwise, <see langword="false"/>.</value>
		public bool CheckComplete
		{
			get
			{
                // Read without the lock; a failed fetch leaves this false, so callers must inspect
                // the Completed error rather than poll this.
                return this.mAccessLists != null;
            }
		}

        /// <summary>
        /// Gets the AccessLists.
        /// </summary>
        /// <value>The retrieved access lists, or <see langword="null"/> if checking has not completed.</value>
        public List<ServerAccessList> AccessLists
		{
			get
			{
				if (!this.CheckComplete)
					return null;

                return this.mAccessLists;
            }
		}

		/// <summary>
		/// Cancels any asynchronous operation that is currently running.
		/// </summary>
		public void Cancel()
		{
			// Only reports whether a fetch is running; it does not stop the worker.
			lock (this.mStateLock)
			{
				if (!this.mIsChecking)
					return;
			}
		}

		/// <summary>
		/// Downloads the AccessList from the specified <paramref name="publishLocation"/> asynchronously.
		/// </summary>
		/// <param name="publishLocation">A URL or UNC address at which to get the AccessList.</param>
		public void BeginDownload(string publishLocation, Guid applicationId, string userName, string password,
			IWebProxy proxy, bool keepAlive)
		{
			lock (this.mStateLock)
			{
				// Only one fetch may run at a time; a second call while mIsChecking is true
				// throws.
				if (this.IsChecking)
					throw new InvalidOperationException("checking");

                this.mIsChecking = true;

                // Queued inside the lock so mIsChecking is already true when the worker starts.
                System.Threading.ThreadPool.QueueUserWorkItem(
				  this.getAccessLists, new FileInfo(
					publishLocation, applicationId, userName, password, proxy, false, keepAlive));
            }
		}

		/// <summary>
		/// Runs on a pool thread; every outcome, success or error, is reported through Completed
		/// unless the error is an AsyncCanceledException.
		/// </summary>
		private void getAccessLists(object state)
		{
			FileInfo fileInfo = (FileInfo)state;
			bool canceled = false;
			Exception error = null;
            List<ServerAccessList> accessLists = null;

			try
			{
                this.mIsLannoRexServer = ServerLoginManager.IsLannoRexServer(fileInfo.Path, fileInfo.Proxy);
                if (this.mIsLannoRexServer)
                {
                    this.mIsLannoRexServer = ServerLoginManager.GetLannoRexServer(fileInfo.Path).Version >= new Version("1.1.0.0");
                }
                if (this.mIsLannoRexServer)
                {
                    // Get the AccessLists
                    var lannoRexServer = ServerLoginManager.GetLannoRexServer(fileInfo.Path);
                    // A null cookie container means no session yet, so a login comes first; this
                    // line dereferences lannoRexServer before the null check below.
                    if (lannoRexServer.CookieContainer == null)
                    {
                        ServerLoginManager.LoginToLannoRexServer(fileInfo.Path, fileInfo.UserName,
                            fileInfo.Password, fileInfo.Proxy);
                    }

                    if (lannoRexServer == null)
                    {
                        throw new InvalidOperationException("NoServerPresent");
                    }

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
                     new Uri(string.Format("{0}/api/publishing/RetrieveApplicationAccessLists", lannoRexServer.Root.TrimEnd('/'))));
                    // Application and sub-path travel as request headers rather than in the URL.
                    request.Headers.Add("ApplicationId", fileInfo.ApplicationId.ToString());
                    request.Headers.Add("SubPath", lannoRexServer.SubPath);
                    request.CookieContainer = lannoRexServer.CookieContainer;
                    request.KeepAlive = fileInfo.UseKeepAlive;
                    // Reload forces a round trip to the server so a cached, stale list is never
                    // returned.
                    request.CachePolicy = new System.Net.Cache.RequestCachePolicy(
                    System.Net.Cache.RequestCacheLevel.Reload);
                    request.Proxy = fileInfo.Proxy;

                    using (var sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        var jsonString = sr.ReadToEnd();
                        accessLists = JsonConvert.DeserializeObject<List<ServerAccessList>>(jsonString);
                    }
                }
                else
                {
                    // Not a server, or a server version earlier than 1.1.0.0
                    accessLists = new List<ServerAccessList>();
                }
            }
			catch (Exception x)
			{
                // These are rethrown rather than reported, since the process cannot carry on
                // reliably after them.
                if (x is OutOfMemoryException || x is StackOverflowException || x is System.Threading.ThreadAbortException) throw;
				error = x;
				// A canceled fetch raises no Completed event at all.
				canceled = x is AsyncCanceledException;
			}
			finally
			{
				lock (this.mStateLock)
				{
					this.mIsChecking = false;
				}
				if (!canceled)
				{
					lock (this.mStateLock)
					{
						if (error == null)
                        {
                            this.mAccessLists = accessLists;
                        }
						if (!this.mDisposed)
						{
							// Completed is raised on another pool thread so handlers never run
							// while mStateLock is held.
							System.Threading.ThreadPool.QueueUserWorkItem(
								this.raiseCompleted, new System.ComponentModel.AsyncCompletedEventArgs(
                                    error, canceled, null));
						}
					}
				}
			}
		}

		private void raiseCompleted(object state)
		{
			// Re-checked here because Dispose may have run after the event was queued.
			lock (this.mStateLock)
			{
				if (this.mDisposed)
					return;
			}

			this.OnCompleted((System.ComponentModel.AsyncCompletedEventArgs)state);
		}

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or
		/// resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			lock (this.mStateLock)
			{
				this.Cancel();
				// Set after Cancel so any Completed event still queued is dropped by
				// raiseCompleted.
				this.mDisposed = true;
			}
		}

		#endregion
	}
}
