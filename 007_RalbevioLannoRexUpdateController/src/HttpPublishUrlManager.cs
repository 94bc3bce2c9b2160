namespace Ralbevio.LannoRex.Update.Controller.Design
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Web;
    using System.Xml;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

    /// <summary>
    /// Summary description for PublishUrlManager
    /// </summary>
    internal class HttpPublishUrlManager : PublishUrlManager
    {
        #region Public Class Methods

        /// <summary>
        /// A null path throws here at EndsWith. The trailing slash lets mPath + file name resolve
        /// to a file inside the folder rather than a sibling.
        /// </summary>
        public HttpPublishUrlManager(string path, NetworkCredential credentials)
        {
            // make sure the path ends in a '/'...
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            mPath        = path;
            mCredentials = credentials;
        }

        #endregion // Public Class Methods

        #region Protected Methods

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            CheckUrlCompletedEventArgs rc = null;

            try
            {
                // This is a plain GET on the folder URL. The answer only decides whether the
                // publish flow may move on to the next step.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(mPath);
                setCredentials(request);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {

                // some versions of IIS happily answer 'OK' to our request and return a file
                // list, while others respond with 302 Found and then redirect us to a
                // lame default web site page...

                if (response.StatusCode == HttpStatusCode.OK ||
                        response.StatusCode == HttpStatusCode.Found)
                {
                    // A 302 is treated as reachable, because some servers redirect folder requests
                    // instead of listing them.
                    rc = new CheckUrlCompletedEventArgs(null, false, null, true);
                }
                else
                {
                    rc = new CheckUrlCompletedEventArgs(null, false, null, false);
                }
                } // using
            }
            catch (WebException webEx)
            {
                // some servers (Apache using default setting) responds with 'HTTP Error 405'
                // because directory listing is forbidden; so these instances
                // don't indicate 'true' or 'false', but some kind of other error.

                if (webEx.Response != null)
                {
                    HttpWebResponse webResponse = (HttpWebResponse)webEx.Response;
                    if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        // this is the typical response returned by IIS
                        rc = new CheckUrlCompletedEventArgs(null, false, null, false);
                    }
                    else if ((webResponse.StatusCode == HttpStatusCode.Forbidden) ||
                            (webResponse.StatusCode == HttpStatusCode.Unauthorized))
                    {
                        // these are typical responses returned by Apache... not sure
                        // what forbidden means here, so treat it like unauthorized.  For
                        // server errors like this, we return true to continue to next stage...
                        rc = new CheckUrlCompletedEventArgs(null, false, null, true);
                    }
                    else
                    {
                        // unknown...
                        rc = new CheckUrlCompletedEventArgs(webEx, false, null, false);
                    }
                }
                else
                {
                    // we never even got a response back...
                    rc = new CheckUrlCompletedEventArgs(webEx, false, null, false);
                }
            }
            catch (Exception ex)
            {
                rc = new CheckUrlCompletedEventArgs(ex, false, null, false);
            }

            return rc;
        }

        /// <summary>
        /// CreateDirectory method.
        /// Description: Worker method. Creates each missing directory level on the server and then uploads the director file
        /// </summary>
        /// <param name="applicationId">Identifier for the active application</param>
        ///
        /// <returns>arguments describing the outcome of the directory creation</returns>

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs rc = null;

            // The server only creates one directory level per request, so a fake document name
            // (make.dir) is put into each missing directory, one level at a time starting at the
            // root, and removed again afterwards. Once all levels exist, Director.Xml is put
            // into the final directory.

            string fakeProjectFileName = mPath + "make.dir";

            // if we cannot determine where the root of the web is, we need
            // to abort all work...

            string webRoot = GetWebURL(fakeProjectFileName);
            // Every later request is built relative to webRoot, so nothing is attempted without
            // it.
            if (string.IsNullOrEmpty(webRoot))
            {
                // at this point the UI doesn't know what server we were working
                // with that a failure happened, so add that here for continuity...
                rc = new CreateDirectoryCompletedEventArgs(new HttpPublishException("Cannot find frontpage web"), false, null, false);
                return rc;
            }

            // now figure out the path relative to the root of the web

            string projName = fakeProjectFileName.Substring(webRoot.Length + 1);

            // Figure out what directories exist and which do not; the list contains the directories
            // that need to be created; we build them one level at a time because the server only
            // handles one directory level per request. (i.e. we can create 'a/' but we cannot create
            // 'a/b/c/' in one operation.

            List<string> directories = new List<string>();

            try
            {
                // The array comes back deepest folder first, so "directories" is also deepest
                // first. The reverse loop below therefore creates the shallowest missing level
                // before its children, which matters because the server makes only one level per
                // request.
                string[] splitDirectories = HttpPublishUrlManager.splitDirectories(projName);

                for (int i = 0; i < splitDirectories.Length; i++)
                {
                    // The URL checked is the folder itself with a trailing slash. For
                    // "a/b/make.dir" it is webRoot + "/a/b/". A status other than 200, 302, 403 or
                    // 404 throws here and ends the whole call with that exception.
                    if (!checkDirectoryExists(webRoot + "/" + splitDirectories[i].Replace("make.dir", "")))
                    {
                        directories.Add(splitDirectories[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                return new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }

            // if we fail at creating any of these directories, then we need to
            // remove any directories we have already created...

            try
            {
                // Only levels whose create and success check both passed are counted here, so this
                // count decides whether Director.Xml is uploaded.
                int createdDirCount = 0;

                // directories are created in the reverse order they were added to the list: the root is created first.

                for (int k = directories.Count - 1; k >= 0; k--)
                {
                    // The body is the form-encoded command line ending in "\n", followed directly
                    // by the raw document bytes. Here that is a single zero byte, because only the
                    // folder side effect of put_option=createdir is wanted.
                    string query = "method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false\n";
                    byte[] emptyFileContents = new byte[] { 0x00 };
                    string requestString     = String.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(directories[k]));
                    List<byte> uploadRequestContents = new List<byte>();
                    uploadRequestContents.AddRange(Encoding.UTF8.GetBytes(requestString));
                    uploadRequestContents.AddRange(emptyFileContents);

                    // upload the file necessary to create the directory, then remove
                    // the file we used to trigger the upload process

                    string response = "";

                    try
                    {
                        using(WebClient webClient = new WebClient())
                        {
                            setCredentials(webClient);
                            webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                            webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                            response = Encoding.UTF8.GetString(webClient.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll",
                                                                "POST",
                                                                uploadRequestContents.ToArray()));

                            // This check is what makes a rejected create count as a failure.
                            // Without it, a 200 reply carrying an error message would be counted
                            // as a created folder.
                            if (response.IndexOf("\n<p>message=successfully") < 0)
                            {
                                System.Diagnostics.Debug.WriteLine("++Response: " + response);

                                throw new WebException(response);
                            }
                        }

                        // Removal runs only after a confirmed create, and its own errors are
                        // swallowed so they never undo that success.
                        try
                        {
                            // Try to remove the make.dir document.  This is not needed for creating the directory on the server, but is good,
                            // so as to not leave anything around that is not used.  Any errors here are ignored.
                            query = "method=remove+documents:6.0.0.0&service_name=/&url_list=[{0}]";
                            requestString     = String.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(directories[k]));
                            uploadRequestContents.Clear();
                            uploadRequestContents.AddRange(Encoding.UTF8.GetBytes(requestString));

                            response = "";

                            using(WebClient webClient = new WebClient())
                            {
                                setCredentials(webClient);
                                webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                                webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                                response = Encoding.UTF8.GetString(webClient.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll",
                                                                    "POST",
                                                                    uploadRequestContents.ToArray()));
                            }
                        }
                        catch (Exception)
                        {
                            // ignore any errors here...
                        }
                        finally
                        {
                            // This runs whether or not removal succeeded, so a failed clean-up
                            // never turns a created folder into a failure.
                            rc = new CreateDirectoryCompletedEventArgs(null, false, null, true);
                        }

                        ++createdDirCount;
                    }
                    catch (WebException uploadEx)
                    {
                        // if any PUT operation hits a 401, we know that the server wants us to authenticate,
                        // but the credentials we sent were not good, so we might as well terminate at this
                        // point...

                        HttpWebResponse httpResponse = uploadEx.Response as HttpWebResponse;
                        // A 401 ends the whole operation at once, since every later request would
                        // send the same credentials. Other failures only record the error and let
                        // the loop try the remaining levels.
                        if ((httpResponse != null) && (httpResponse.StatusCode == HttpStatusCode.Unauthorized))
                        {
                            return new CreateDirectoryCompletedEventArgs(new AuthorizationException("Front page authorization", uploadEx), false, null, false);
                        }

                        rc = new CreateDirectoryCompletedEventArgs(uploadEx, false, null, false);
                    }
                    catch(Exception ex)
                    {
                        rc = new CreateDirectoryCompletedEventArgs(ex, false, null, false);
                    }
                }

                // Upload the director.xml file if we successfully created
                // each directory we needed to create...

                if (createdDirCount == directories.Count)
                {
                    // now create the director file and upload it...

                    string query             = "method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false\n";
                    // mPath ends in '/', so this is the file inside the target folder. The
                    // relative path is cut the same way as projName above.
                    string directorProjName  = mPath + "Director.Xml";
                    string directorPath      = directorProjName.Substring(webRoot.Length + 1);
                    byte[] directorData      = Encoding.UTF8.GetBytes(getDirector(applicationId));
                    string requestString     = String.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(directorPath));
                    List<byte> uploadRequestContents = new List<byte>();
                    uploadRequestContents.AddRange(Encoding.UTF8.GetBytes(requestString));
                    uploadRequestContents.AddRange(directorData);

                    // upload the director file

                    string response = "";

                    using(WebClient webClient = new WebClient())
                    {
                        setCredentials(webClient);
                        webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        response = Encoding.UTF8.GetString(webClient.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll",
                                                            "POST",
                                                            uploadRequestContents.ToArray()));

                        // Unlike the folder loop, a failure here is thrown to the outer catch and
                        // reported as the error of the whole call.
                        if (response.IndexOf("\n<p>message=successfully", StringComparison.Ordinal) < 0)
                        {
                            // Uh-oh, can't save Director.Xml!
                            throw new WebException(response);
                        }
                    }

                    rc = new CreateDirectoryCompletedEventArgs(null, false, null, true);
                }
                else
                {
                    // there's an inconsistency in some of these cases; sometimes we fail after we have
                    // created the projects we need anyway; so maybe there's some way to recover those
                    // cases too???
                    rc = new CreateDirectoryCompletedEventArgs(null, false, null, false);
                }
            }
            catch(Exception createEx)
            {
                rc = new CreateDirectoryCompletedEventArgs(createEx, false, null, false);
            }

            return rc;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs rc = null;

            // first make sure we're not doing this test
            // on the 'working' web site...

            if (string.Compare(publicUrl, mPath) == 0)
            {
                rc = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                return rc;
            }

            // now try to create a test file on the server, and then verify we
            // can read the file anonymously...

            string testFileName = String.Format(CultureInfo.InvariantCulture, "{0}.txt", Guid.NewGuid().ToString("N"));
            string projName = mPath + testFileName;

            // once again we're on the hook to find the root web for this server, because we
            // need to give author.dll a relative path for uploading files...
            string webRoot = GetWebURL(projName);

            // it's critical to verify that webRoot isn't null before taking this substring...
            if (string.IsNullOrEmpty(webRoot))
            {
                return new TestPublicUrlCompletedEventArgs(new HttpPublishException("Cannot find frontpage web"), false, null, false);
            }

            // This is cut the same way as in DoCreateDirectoryWork, and it relies on the
            // IsNullOrEmpty check just above.
            string filePath = projName.Substring(webRoot.Length + 1);

            string query = "method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false\n";
            byte[] fileContents = Encoding.UTF8.GetBytes(Properties.Resources.PublishFolderTestContents);
            string requestString = String.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(filePath));
            List<byte> uploadRequestContents = new List<byte>();
            uploadRequestContents.AddRange(Encoding.UTF8.GetBytes(requestString));
            uploadRequestContents.AddRange(fileContents);

            // upload the test file, check that it can be read from the public URL,
            // then remove it again

            string response = "";

            try
            {
                using(WebClient webClient = new WebClient())
                {
                    setCredentials(webClient);
                    webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                    webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                    response = Encoding.UTF8.GetString(webClient.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll",
                                                        "POST",
                                                        uploadRequestContents.ToArray()));
                    if (response.IndexOf("\n<p>message=successfully") < 0)
                    {
                        System.Diagnostics.Debug.WriteLine("++Response: " + response);

                        throw new WebException(response);
                    }
                }

                // The result is set before the test file is removed, so a failed removal cannot
                // change it.
                if (CheckTestFile(testFileName, publicUrl, publicCreds))
                {
                    rc = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                }
                else
                {
                    rc = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                }

                try
                {
                    // Try to remove the uploaded test file.  This is not needed to upload the file to the server, but is good,
                    // so as to not leave anything around that is not used.  Any errors here are ignored.
                    query = "method=remove+documents:6.0.0.0&service_name=/&url_list=[{0}]";
                    requestString  = String.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(filePath));
                    uploadRequestContents.Clear();
                    uploadRequestContents.AddRange(Encoding.UTF8.GetBytes(requestString));

                    response = "";

                    using(WebClient webClient = new WebClient())
                    {
                        setCredentials(webClient);
                        webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        response = Encoding.UTF8.GetString(webClient.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll",
                                                            "POST",
                                                            uploadRequestContents.ToArray()));
                    }
                }
                catch (Exception)
                {
                    // ignore any errors here...
                }
            }
            catch (WebException uploadEx)
            {
            // if any PUT operation hits a 401, we know that the server wants us to authenticate,
            // but the credentials we sent were not good, so we might as well terminate at this
            // point...

            HttpWebResponse httpResponse = uploadEx.Response as HttpWebResponse;
            // A 401 on the upload is reported as an authorization error on the working site, not
            // as a failure of the public URL.
            if ((httpResponse != null) && (httpResponse.StatusCode == HttpStatusCode.Unauthorized))
            {
                return new TestPublicUrlCompletedEventArgs(new AuthorizationException("Front page authorization", uploadEx), false, null, false);
            }

                rc = new TestPublicUrlCompletedEventArgs(uploadEx, false, null, false);
            }
            catch(Exception ex)
            {
                rc = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
            }

            return rc;

        }

        protected override bool ReadTestFile(string fileName, NetworkCredential creds)
        {
            // download the test file from the working URL and compare it with the
            // expected contents; an authorization failure is reported separately,
            // any other error means we were unable to download the file.

            try
            {
                // This uses a WebClient of its own rather than setCredentials, so the credentials
                // passed in are used instead of mCredentials.
                using (WebClient aspxClient = new WebClient())
                {
                    if (mProxy != null)
                    {

                        aspxClient.Proxy = mProxy;

                    }

                    // With no credentials, the process identity is sent.
                    if (creds != null)
                    {
                        aspxClient.UseDefaultCredentials = false;
                        aspxClient.Credentials = creds;
                    }
                    else
                    {
                        aspxClient.UseDefaultCredentials = true;
                    }

                    // The downloaded text must equal the resource contents exactly, so any change
                    // on the server side makes the read count as a failure.
                    return Properties.Resources.PublishFolderTestContents.CompareTo(aspxClient.DownloadString(mPath + fileName)) == 0;
                }
            }
            catch (WebException webEx)
            {
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                if ((response != null) && (response.StatusCode == HttpStatusCode.Unauthorized))
                {
                    // Only a 401 is raised so that the caller can ask for credentials. Every other
                    // web error reads as "not readable". Errors that are not web errors are not
                    // caught here.
                    throw new ReadTestFileAuthorizationException(Properties.Resources.ReadTestFile_Http, webEx);
                }

                return false;
            }
        }
        #endregion // Protected Methods

        #region Private and Internal Methods

        /// <summary>
        /// Check to see if directory exists on the server.
        /// </summary>
        /// <param name="path">URL of the directory to check</param>
        /// <returns>True if the directory exists, false otherwise.</returns>
        private bool checkDirectoryExists(string path)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
                setCredentials(request);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    if (response.StatusCode == HttpStatusCode.OK ||
                        response.StatusCode == HttpStatusCode.Found)
                    {
                        return true;
                    }

                    return false;
                } // using
            }
            catch (WebException webEx)
            {
                // a forbidden response means the directory exists but may not be listed;
                // not found means it does not exist; anything else is passed on...

                if (webEx.Response != null)
                {
                    HttpWebResponse webResponse = (HttpWebResponse)webEx.Response;
                    // A 403 is taken to mean the folder exists but listing is refused, so no
                    // create is attempted for it.
                    if (webResponse.StatusCode == HttpStatusCode.Forbidden)
                    {
                        webResponse.Close();
                        return true;
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        webResponse.Close();
                        return false;
                    }
                    else
                    {
                        // Other statuses are passed up to the caller, which stops the directory
                        // work with that exception.
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// splitDirectories function.
        /// Description: Takes a path to a file on the server and split its directories into
        /// separate paths to be created for the creation process
        /// </summary>
        /// <param name="docName">the path to the file to be created</param>
        /// <returns>Array of paths representing the structure that should be created.</returns>

        private static string[] splitDirectories(string docName)
        {
            // Worked example: "a/b/c/make.dir" becomes "a/b/c/". Each pass then cuts at the last
            // '/' and appends "/make.dir". A name with no '/' returns an empty array, meaning no
            // folder needs to be created.
            List<string> directories = new List<string>();

            // strip off the make.dir if its at the end
            if (docName.EndsWith("make.dir"))
            {
                // The trailing '/' left behind makes the first pass name the deepest folder itself
                // rather than its parent.
                docName = docName.Remove(docName.LastIndexOf("make.dir"));
            }

            // if more than 1 directory exists in the path...
            while (docName.Contains("/"))
            {
                // remove the last /...
                string  tmp;

                tmp = docName.Remove(docName.LastIndexOf("/"));
                docName = tmp;
                tmp = tmp + "/make.dir";  //Add a make.dir on the end of the 'good' path

                directories.Add(tmp);
            }

            // the deepest directory comes first...

            return directories.ToArray();
            // -> "a/b/c/make.dir" "a/b/make.dir"  "a/make.dir"
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string GetWebURL(string url)
        {
            try
            {
                // strip of the make.dir (or other file name) from the end to get something on
                // the desired path...

                url = url.Substring(0, url.LastIndexOf("/"));

                try
                {
                    // Next, create a method call to open the service, to verify that we
                    // are talking to an frontpage server...

                    byte[] requestResponse;
                    string response;

                    byte[] contents = Encoding.UTF8.GetBytes("method=open+service%3a6.0.0.0&service_name=%2f");

                    using(WebClient webClient = new WebClient())
                    {
                        setCredentials(webClient);
                        webClient.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        webClient.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        // The open-service call is posted to the candidate folder's own
                        // author.dll. The first folder, walking upward from the file, whose
                        // service opens is taken as the web root.
                        requestResponse = webClient.UploadData(url + "/_vti_bin/_vti_aut/author.dll", "POST", contents);
                    }

                    response = Encoding.UTF8.GetString(requestResponse);

                    // a response holding status 327684 means the service could not be opened
                    // at this level; otherwise this is the web URL
                    if (response.IndexOf("\n<li>status=327684") == -1)
                    {
                        return url;
                    }

                    // This is thrown inside the inner try, so it is caught below and the next
                    // higher folder is tried.
                    throw new HttpPublishException(Properties.Resources.HttpPublish_OpenService);
                }
                catch (WebException webEx)
                {
                    // if we get a 401 on our "open service" method, it is still possible that
                    // we are talking to frontpage, and that we got a 401 on the "open service" call
                    // because the server was misconfigured, and returned authorization
                    // at the wrong point in the HTTP negotiation process.  In this case
                    // we should return the current url as the web URL...

                    HttpWebResponse httpResponse = webEx.Response as HttpWebResponse;
                    if ((httpResponse != null) && (httpResponse.StatusCode == HttpStatusCode.Unauthorized))
                    {
                        return url;
                    }

                    return GetWebURL(url);
                }
                catch (Exception)
                {
                    return GetWebURL(url);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Set the proxy and credentials for a web request
        /// </summary>
        /// <param name="request">Web request</param>
        private void setCredentials(HttpWebRequest request)
        {
            // The proxy is applied only when one was set, so otherwise the system default proxy
            // stays in effect.
            if (mProxy != null)
            {
                request.Proxy = mProxy;
            }

            // With no stored credentials, the process identity is used only if the request has
            // none yet. Stored credentials always replace the defaults.
            if (mCredentials == null)
            {
                if (request.Credentials == null)
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
            }
            else
            {
                request.UseDefaultCredentials = false;
                request.Credentials = mCredentials;
            }
        }

        /// <summary>
        /// Set proxy and credentials for a web client
        /// </summary>
        /// <param name="webClient">Web client</param>
        private void setCredentials(WebClient webClient)
        {
            if (mProxy != null)
            {
                webClient.Proxy = mProxy;
            }

            // This follows the same rule as the HttpWebRequest overload, so every authoring call
            // authenticates the same way.
            if (mCredentials == null)
            {
                if (webClient.Credentials == null)
                {
                    webClient.Credentials = CredentialCache.DefaultCredentials;
                }
            }
            else
            {
                webClient.UseDefaultCredentials = false;
                webClient.Credentials = mCredentials;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public WebProxy Proxy
        {
            get
            {
                return mProxy;
            }
            set
            {
                mProxy = value;
            }
        }

        #endregion // Private and Internal Methods

        private WebProxy mProxy;

    }

}
