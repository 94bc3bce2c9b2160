/*
 * Keeps a static cache of detected servers keyed by path and makes the HTTP calls that find
 * servers and log in to them. IsLannoRexServer probes a path and its parent paths with OPTIONS
 * requests and caches a server whose response carries the LannoRex header. GetLannoRexServer then
 * looks it up, falling back to BuilderServer, and LoginToLannoRexServer posts credentials so the
 * server's cookie container holds a session. A server has to be found for the path before login,
 * since login throws when none is.
 */
#region Using Directives

using System;
using System.Net;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.Engine;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal static class ServerLoginManager
	{
		/// <summary>
		/// Keys always end in '/', so a path looks up the same entry with or without a trailing
		/// slash.
		/// </summary>
		private static Dictionary<string, LannoRexServer> Servers = new Dictionary<string, LannoRexServer>();
        public static string PUBLISHLOCATION
        {
            get
            {
                // Falls back to the fixed address when the PublishLocation app setting is missing
                // or empty.
                var publishLocation = System.Configuration.ConfigurationManager.AppSettings["PublishLocation"];
                if (String.IsNullOrEmpty(publishLocation))
                {
                    publishLocation = "https://www.update-publisher.example";
                }

                return publishLocation;
            }
        }

		/// <summary>
		/// The server detected for this path by IsLannoRexServer, else the BuilderServer when the
		/// path lies under its root, else null.
		/// </summary>
		public static LannoRexServer GetLannoRexServer(string path)
		{
            string key = path.EndsWith("/") ? path : path + "/";
            LannoRexServer server;
            if (Servers.TryGetValue(key, out server))
                return server;
            server = ServerLoginManager.BuilderServer;
            return server != null && key.StartsWith(server.Root, StringComparison.OrdinalIgnoreCase) ? server : null;
        }

        public static LannoRexServer BuilderServer
        {
            get;
            set;
        }


		/// <summary>
		/// Empties the cache only; BuilderServer keeps its value, so GetLannoRexServer may still
		/// return it.
		/// </summary>
		public static void Clear()
		{
			Servers.Clear();
		}

		#region IsLannoRexServer


        public static string GetLannoRexServerUrl(string path)
		{
			path = path.TrimEnd(new char[] { '/' });
			return string.Format("{0}/api/publishing", path);
		}

        public static bool IsLannoRexServer(string path, IWebProxy proxy)
		{
			// Check for http
			if (!path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
				return false;

			// Check if on LannoRex server
			var server = GetLannoRexServer(path);
			if (server != null)
				return true;

			var pathSegments = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			var len = pathSegments.Length;
			string partialPath = path;
			while (len > 1)
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GetLannoRexServerUrl(partialPath) + "/Options");
                request.Proxy = proxy;
				request.Method = "OPTIONS";
				try
				{
					using (WebResponse response = request.GetResponse())
					{
                        foreach (string headerName in response.Headers)
                        {
                            // The presence of an "LannoRex" header marks a server; its value must
                            // parse as a Version or the constructor throws.
                            if (headerName == "LannoRex")
                            {
                                // This is an LannoRex server
                                string version = response.Headers["LannoRex"];
                                server = new LannoRexServer(partialPath, proxy);
                                path = path.EndsWith("/") ? path : path + "/";
                                server.Version = new Version(version);
                                // Cached under the full requested path, while the server's root is
                                // the shorter path that answered. The lookup above found no entry
                                // under this key.
                                Servers.Add(path, server);
                                return true;
                            }
                        }
					}
				}
				catch (WebException ex)
				{
					// Not found and method not allowed mean there is no server at this level, so
					// the search moves up a segment; any other web error ends the search and
					// propagates.
					bool rethrow = true;
					if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response != null)
					{
						HttpWebResponse response = (HttpWebResponse)ex.Response;
						if (response.StatusCode == HttpStatusCode.NotFound
							|| response.StatusCode == HttpStatusCode.MethodNotAllowed)
						{
							rethrow = false;
						}
					}

					if (rethrow)
						throw;
				}

				partialPath = partialPath.Substring(0, partialPath.Length - pathSegments[len - 1].Length);
				partialPath = partialPath.TrimEnd(new[] { '/' });
				--len;
			}

			return false;
		}

        public static void LoginToLannoRexServer(string remoteFolder, string userName, string password, IWebProxy proxy)
        {
            if (ServerLoginManager.GetLannoRexServer(remoteFolder) == null)
            {
                throw new ArgumentException("Server not present.");
            }
            var server = ServerLoginManager.GetLannoRexServer(remoteFolder);
            // A new container receives the session cookie set by the login response, and later
            // requests reuse it through the server object.
            if (server.CookieContainer == null)
            {
                server.CookieContainer = new CookieContainer();
            }

            var remoteHost = server.Root.TrimEnd(new char[] { '/', '\\' });
            remoteHost = string.Format("{0}/Account/RemoteLogin", remoteHost);

            var request = (HttpWebRequest)WebRequest.Create(remoteHost);
            request.Proxy = proxy;
            request.CookieContainer = server.CookieContainer;
            request.KeepAlive = true;
            request.Method = "POST";

            var postData = string.Format("Username={0}&Password={1}&RememberMe=false",
                System.Web.HttpUtility.UrlEncode(userName),
                System.Web.HttpUtility.UrlEncode(password));
            request.ContentType = "application/x-www-form-urlencoded";
            var byteData = System.Text.Encoding.UTF8.GetBytes(postData);
            request.ContentLength = byteData.Length;
            var post = request.GetRequestStream();
            post.Write(byteData, 0, byteData.Length);
            post.Close();
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        var result = reader.ReadToEnd();
                        // A body of exactly False means the credentials were rejected. Dropping
                        // the container lets callers that test for a null container log in again.
                        if (result == "False")
                        {
                            server.CookieContainer = null;

                            throw new UnauthorizedAccessException();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The container is cleared only for errors recognised as credential failures, and
                // every exception is rethrown, including the one thrown above.
                if (FileTransferHelper.IsCredentialsError(ex))
                {
                    server.CookieContainer = null;
                }

                throw;
            }
        }

        #endregion
	}

}
