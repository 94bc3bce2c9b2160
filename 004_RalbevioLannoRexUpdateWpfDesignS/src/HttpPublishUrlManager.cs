/*
 * Validates and prepares an HTTP publish location for updates. It probes the URL with a GET,
 * creates any missing folders plus a Director.Xml file, and checks that a file written through the
 * publish path can be read back through a public URL. Writes and deletes are form-encoded POSTs to
 * _vti_bin/_vti_aut/author.dll under a web root that GetWebURL finds by trimming path segments
 * until that endpoint answers. Every request passes through setCredentials, so the Proxy property
 * and the inherited mCredentials apply to each call made after they are set. The three Do*Work
 * overrides report failures, exceptions included, inside the event args they return.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Web;
    using Ralbevio.LannoRex.Update.Controller.Design;

    /// <summary>
    /// HTTP specific URL manager.
    /// </summary>
    internal class HttpPublishUrlManager : PublishUrlManager {
        /// <summary>
        /// Used to set the proxy credentials
        /// </summary>
        private WebProxy mProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpPublishUrlManager" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="credentials">The credentials.</param>
        public HttpPublishUrlManager(string path, NetworkCredential credentials) {
            if (!path.EndsWith("/", StringComparison.Ordinal)) {
                path += "/";
            }

            this.mPath = path;
            // Credentials may be null, in which case setCredentials falls back to the default
            // credentials of the process.
            this.mCredentials = credentials;
        }

        /// <summary>
        /// Gets or sets the proxy credentials.
        /// </summary>
        /// <value>The proxy.</value>
        public WebProxy Proxy {
            get { return this.mProxy; }
            set { this.mProxy = value; }
        }

        /// <summary>
        /// Actually does the work of determining if the publish URL is valid.
        /// </summary>
        /// <returns>The results of the operation.</returns>
        /// <remarks>
        /// This override uses System.Net.WebRequest to check that the url is valid, and the credentials are valid.
        /// </remarks>
        protected override CheckUrlCompletedEventArgs DoCheckUrlWork() {
            CheckUrlCompletedEventArgs args = null;
            try {
                // WebRequest.Create returns a non-HTTP request type for other schemes, so this
                // cast then throws and the general catch below reports the exception.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.mPath);
                this.setCredentials(request);
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    // Only 200 and 302 count as a valid URL; any other status that reaches here
                    // gives a false result with no exception.
                    if ((response.StatusCode == HttpStatusCode.OK) || (response.StatusCode == HttpStatusCode.Found)) {
                        args = new CheckUrlCompletedEventArgs(null, false, null, true);
                    } else {
                        args = new CheckUrlCompletedEventArgs(null, false, null, false);
                    }
                }
            }
            catch (WebException we) {
                // GetResponse throws for error statuses, so 404, 401 and 403 are handled here
                // rather than in the status check above.
                if (we.Response != null) {
                    HttpWebResponse response = (HttpWebResponse)we.Response;
                    // 404 means the URL is not valid but is not an error; 401 and 403 are reported
                    // as a valid URL with no exception attached.
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        args = new CheckUrlCompletedEventArgs(null, false, null, false);
                    } else if ((response.StatusCode == HttpStatusCode.Forbidden)
                        || (response.StatusCode == HttpStatusCode.Unauthorized)) {
                        args = new CheckUrlCompletedEventArgs(null, false, null, true);
                    } else {
                        args = new CheckUrlCompletedEventArgs(we, false, null, false);
                    }
                } else {
                    // With no response at all (name lookup failure, timeout, refused connection)
                    // the WebException itself is carried in the result.
                    args = new CheckUrlCompletedEventArgs(we, false, null, false);
                }
            }
            catch (Exception ex) {
                args = new CheckUrlCompletedEventArgs(ex, false, null, false);
            }

            return args;
        }

        /// <summary>
        /// Actually does the work of creating the directory.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>The results of the operation</returns>
        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId) {
            CreateDirectoryCompletedEventArgs args = null;

            // Get our working url split.
            string fullPath = this.mPath + "make.dir";
            // The placeholder file name is appended so GetWebURL's first trim removes only the
            // file part and starts the search at the publish folder itself.
            string webRoot = this.GetWebURL(fullPath);
            // A null or empty root means no ancestor of the publish path answered the service
            // request, so no folder can be created.
            if (string.IsNullOrEmpty(webRoot)) {
                args = new CreateDirectoryCompletedEventArgs(
                           new HttpPublishException("Cannot find frontpage web"), false, null, false);
                return args;
            }

            string relativePath = fullPath.Substring(webRoot.Length + 1);

            // Get a recursed list of all directories that need to be created
            List<string> workingList = new List<string>();
            try {
                // For "a/b/make.dir" this yields ["a/b/make.dir", "a/make.dir"], deepest folder
                // first; a name with no slash yields an empty array and nothing is created.
                string[] stringsToCheck = splitDirectories(relativePath);
                for (int i = 0; i < stringsToCheck.Length; i++) {
                    if (!this.checkDirectoryExists(webRoot + "/" + stringsToCheck[i].Replace("make.dir", string.Empty))) {
                        workingList.Add(stringsToCheck[i]);
                    }
                }
            } catch (Exception ex) {
                // checkDirectoryExists rethrows any status other than 403 or 404 and any failure
                // without a response, which ends the whole operation here.
                return new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }
            
            int completed = 0; // how many directories were actually added. Fail if not all added.

            try {
                // Now, create all the ones not there in reverse order (parent first)
                for (int i = workingList.Count - 1; i >= 0; i--) {
                    // A put with put_option=createdir and the placeholder make.dir document name
                    // is how each folder is made; the placeholder is removed again below, and {0}
                    // receives the URL-encoded relative name.
                    string query = @"method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false
";
                    // A single zero byte is appended after the form text as the body of the
                    // placeholder document.
                    byte[] cmd = new[] { (byte)0x00 };
                    string requestString = string.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(workingList[i]));

                    // Form the request data package
                    List<byte> requestData = new List<byte>();
                    requestData.AddRange(System.Text.Encoding.UTF8.GetBytes(requestString));
                    requestData.AddRange(cmd);

                    // OK, send it
                    string result = string.Empty;
                    try {
                        using (WebClient client = new WebClient()) {
                            setCredentials(client);
                            client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                            client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                            result = System.Text.Encoding.UTF8.GetString(
                                client.UploadData(
                                    webRoot + "/_vti_bin/_vti_aut/author.dll", "POST", requestData.ToArray()));
                            // Success is detected only by that marker text in the reply; without
                            // it the reply text is thrown and caught below, so this folder is not
                            // counted.
                            if (result.IndexOf("\n<p>message=successfully", StringComparison.Ordinal) < 0) {
                                throw new WebException(result);
                            }
                        }
                        
                        // ok, we made it, move on to the next directory to add
                        
                        // Remove make.dir file we put in.
                        try {
                            // The placeholder removal is best effort: any failure is swallowed and
                            // the folder still counts as created.
                            query = @"method=remove+documents:6.0.0.0&service_name=/&url_list=[{0}]";
                            requestString = string.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(workingList[i]));
                            requestData.Clear();
                            requestData.AddRange(System.Text.Encoding.UTF8.GetBytes(requestString));
                            result = string.Empty;
                            using (WebClient client = new WebClient()) {
                                setCredentials(client);
                                client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                                client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                                result = System.Text.Encoding.UTF8.GetString(
                                    client.UploadData(
                                        webRoot + "/_vti_bin/_vti_aut/author.dll", "POST", requestData.ToArray()));
                            }
                        }
                        catch (Exception) {
                            // ignore this. Tho make.dir may be ugly in URL
                        }

                        // Counted only after the create call succeeded; a failure leaves the count
                        // short but the loop still tries the remaining folders.
                        completed++;
                    }
                    catch (WebException exc) {
                        HttpWebResponse response = exc.Response as HttpWebResponse;
                        // A 401 ends the loop at once with an AuthorizationException, so later
                        // folders are not attempted.
                        if ((response != null) && (response.StatusCode == HttpStatusCode.Unauthorized)) {
                            return new CreateDirectoryCompletedEventArgs(
                                         new AuthorizationException("Front page authorization", exc), false, null, false);
                        }

                        args = new CreateDirectoryCompletedEventArgs(exc, false, null, false);
                    }
                    catch (Exception ex) {
                        args = new CreateDirectoryCompletedEventArgs(ex, false, null, false);
                    }
                }

                // Director.Xml is written only if every queued folder was created; otherwise the
                // result is a plain false with no exception.
                if (completed == workingList.Count) {
                    // Now, create the director file
                    // Form our request command
                    string query = @"method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false
";
                    // The director file sits directly in the publish folder, and its body is the
                    // UTF-8 text that getDirector returns for applicationId.
                    string directorPath = this.mPath + "Director.Xml";

                    // Get our relative path
                    string directorRelativePath = directorPath.Substring(webRoot.Length + 1);

                    // Get the director data as a response-ed byte array
                    byte[] directorData = System.Text.Encoding.UTF8.GetBytes(getDirector(applicationId));

                    // Form the request data package
                    string requestString = string.Format(
                        CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(directorRelativePath));

                    List<byte> requestData = new List<byte>();
                    requestData.AddRange(System.Text.Encoding.UTF8.GetBytes(requestString));
                    requestData.AddRange(directorData);

                    // OK, send it
                    string result = string.Empty;
                    using (WebClient client = new WebClient()) {
                        setCredentials(client);
                        client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        result = System.Text.Encoding.UTF8.GetString(
                            client.UploadData(
                                webRoot + "/_vti_bin/_vti_aut/author.dll", "POST", requestData.ToArray()));
                        // The same success marker check applies; a missing marker or any upload
                        // error is caught by the outer handler and reported.
                        if (result.IndexOf("\n<p>message=successfully", StringComparison.Ordinal) < 0) {
                            throw new WebException(result);
                        }
                    }

                    args = new CreateDirectoryCompletedEventArgs(null, false, null, true);
                } else {
                    args = new CreateDirectoryCompletedEventArgs(null, false, null, false);
                }
            }
            catch (Exception exc) {
                // Catches failures of the director upload and any exception thrown outside the
                // per-folder handlers.
                args = new CreateDirectoryCompletedEventArgs(exc, false, null, false);
            }
            
            return args;
        }

        /// <summary>
        /// Actually does the work of testing the public URL. This entails checking that the 
        /// publish URL can be read by the publicUrl and the publicCreds.
        /// </summary>
        /// <param name="publicUrl">The public URL to test.</param>
        /// <param name="publicCreds">The public credentials.</param>
        /// <returns>The results of the operation</returns>
        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(string publicUrl, NetworkCredential publicCreds) {
            TestPublicUrlCompletedEventArgs args = null;

            // Handle easy case: same URL
            if (string.Compare(publicUrl, this.mPath, StringComparison.Ordinal) == 0) {
                args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                return args;
            }

            // ok, not the same, walk through creating a file and then making sure we can get to it.
            string testFileName = string.Format(CultureInfo.InvariantCulture, "{0}.txt", Guid.NewGuid().ToString("N"));
            string serverFile = this.mPath + testFileName;

            // Get our working url split.
            string fullPath = serverFile;
            // The web root is found from the test file path, just as the folder creation does it
            // from its placeholder path.
            string webRoot = this.GetWebURL(fullPath);
            if (string.IsNullOrEmpty(webRoot)) {
                return new TestPublicUrlCompletedEventArgs(
                           new HttpPublishException("Cannot find frontpage web"), false, null, false);
            }

            string relativePath = fullPath.Substring(webRoot.Length + 1);

            // Form our request command
            string query = @"method=put+document%3a6.0.0.0&service_name=%2f&document=[document_name={0};meta_info=[]]&put_option=createdir&comment=&keep_checked_out=false
";

            // Get the test file contents as a byte array
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Properties.Resources.PublishFolderTestContents);

            // Form the request data package
            string requestString = string.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(relativePath));

            List<byte> requestData = new List<byte>();
            requestData.AddRange(System.Text.Encoding.UTF8.GetBytes(requestString));
            // The upload body is the resource text that ReadTestFile later compares against, so
            // both sides must use the same resource.
            requestData.AddRange(data);

            // OK, send it
            string result = string.Empty;

            try {
                using (WebClient client = new WebClient()) {
                    this.setCredentials(client);
                    client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                    client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                    result = System.Text.Encoding.UTF8.GetString(
                        client.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll", "POST", requestData.ToArray()));
                    if (result.IndexOf("\n<p>message=successfully", StringComparison.Ordinal) < 0) {
                        throw new WebException(result);
                    }
                }

                // CheckTestFile belongs to the base class; its answer alone decides the true or
                // false result.
                if (CheckTestFile(testFileName, publicUrl, publicCreds)) {
                    args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                } else {
                    args = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                }

                // Try to clean up our test file (best effort basis)
                try {
                    // Cleanup runs after the result is decided, and its errors are swallowed, so a
                    // failed delete never changes the outcome.
                    query = @"method=remove+documents:6.0.0.0&service_name=/&url_list=[{0}]";
                    requestString = string.Format(CultureInfo.InvariantCulture, query, HttpUtility.UrlEncode(relativePath));

                    requestData.Clear();
                    requestData.AddRange(System.Text.Encoding.UTF8.GetBytes(requestString));

                    result = string.Empty;
                    using (WebClient client = new WebClient()) {
                        this.setCredentials(client);
                        client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        result = System.Text.Encoding.UTF8.GetString(
                            client.UploadData(webRoot + "/_vti_bin/_vti_aut/author.dll", "POST", requestData.ToArray()));
                    }
                }
                catch (Exception) {
                }
            } catch (WebException exc) {
                HttpWebResponse response = exc.Response as HttpWebResponse;
                // A 401 from the upload is wrapped in an AuthorizationException so callers can
                // tell a login problem from other errors.
                if ((response != null) && (response.StatusCode == HttpStatusCode.Unauthorized)) {
                    return new TestPublicUrlCompletedEventArgs(
                               new AuthorizationException("Front page authorization", exc), false, null, false);
                }

                args = new TestPublicUrlCompletedEventArgs(exc, false, null, false);
            } catch (Exception exc) {
                args = new TestPublicUrlCompletedEventArgs(exc, false, null, false);
            }
            return args;
        }

        /// <summary>
        /// Actually does the work of reading the test file on the server.
        /// </summary>
        /// <param name="fileName">The file name to read.</param>
        /// <param name="creds">The creds.</param>
        /// <returns>
        /// True if it worked, false if not.
        /// </returns>
        protected override bool ReadTestFile(string fileName, NetworkCredential creds) {
            // The file is downloaded from mPath plus the file name and must match the test
            // resource exactly, using an ordinal comparison.
            try {
                using (WebClient client = new WebClient()) {
                    if (this.mProxy != null) {
                        client.Proxy = this.mProxy;
                    }

                    // With null credentials the process's default credentials are used instead.
                    if (creds != null) {
                        client.UseDefaultCredentials = false;
                        client.Credentials = creds;
                    } else {
                        client.UseDefaultCredentials = true;
                    }

                    return (string.Compare(
                        Properties.Resources.PublishFolderTestContents,
                        client.DownloadString(this.mPath + fileName),
                        StringComparison.Ordinal) == 0);
                }
            } catch (WebException exc) {
                HttpWebResponse response = exc.Response as HttpWebResponse;
                // A 401 is raised as ReadTestFileAuthorizationException; other WebExceptions just
                // mean the file could not be read and give false, while other exception types
                // propagate.
                if ((response != null) && (response.StatusCode == HttpStatusCode.Unauthorized)) {
                    throw new ReadTestFileAuthorizationException(
                        Properties.Resources.ReadTestFile_Http, exc);
                }
                return false;
            }
        }

        #region Private Methods
        /// <summary>
        /// Determines whether the specified path exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// 	<c>true</c> if the specified path exists; otherwise, <c>false</c>.
        /// </returns>
        private bool checkDirectoryExists(string path) {
            // Uses the same status rules as DoCheckUrlWork, except that 403 counts as existing and
            // anything other than 200, 302, 403 or 404 is rethrown to the caller.
            try {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
                this.setCredentials(request);
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    if ((response.StatusCode == HttpStatusCode.OK) || (response.StatusCode == HttpStatusCode.Found)) {
                        return true;
                    }

                    return false;
                }
            }
            catch (WebException we) {
                if (we.Response != null) {
                    HttpWebResponse response = (HttpWebResponse)we.Response;
                    if (response.StatusCode == HttpStatusCode.Forbidden) {
                        // The error response is closed before returning, since it is not inside a
                        // using block.
                        response.Close();
                        return true;
                    } 

                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        response.Close();
                        return false;
                    }

                    throw;
                }

                throw;
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Splits the directories.
        /// </summary>
        /// <param name="docName">Name of the doc.</param>
        private static string[] splitDirectories(string docName) {
            // Each pass cuts the name at its last slash and records that prefix plus "/make.dir",
            // so one entry is produced per ancestor folder.
            List<string> directories = new List<string>();
            if (docName.EndsWith("make.dir", StringComparison.Ordinal)) {
                // Stripping the placeholder first leaves a trailing slash, e.g. "a/b/", so the
                // first cut gives "a/b" rather than dropping a folder.
                docName = docName.Remove(docName.LastIndexOf("make.dir", StringComparison.Ordinal));
            }
            while (docName.Contains("/")) {
                string removedPortion = docName.Remove(docName.LastIndexOf("/", StringComparison.Ordinal));
                docName = removedPortion;
                removedPortion += "/make.dir";
                directories.Add(removedPortion);
            }

            return directories.ToArray();
        }

        /// <summary>
        /// Gets the web URL, return null if fail
        /// </summary>
        /// <param name="url">The URL.</param>
        private string GetWebURL(string url) {
            try {
                // Eat everything except web.
                url = url.Substring(0, url.LastIndexOf("/", StringComparison.Ordinal));

                byte[] cmd;
                string query = @"method=open+service%3a6.0.0.0&service_name=%2f";

                cmd = System.Text.Encoding.UTF8.GetBytes(query);

                try {
                    using (WebClient client = new WebClient()) {
                        this.setCredentials(client);
                        client.Headers.Add("Content-Type", "application/x-vermeer-urlencoded");
                        client.Headers.Add("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
                        string result = System.Text.Encoding.UTF8.GetString(
                            client.UploadData(url + "/_vti_bin/_vti_aut/author.dll", "POST", cmd));
                        // A reply without that status line accepts this level as the web root; a
                        // reply with it is thrown, caught below, and the search moves up one
                        // level.
                        if (result.IndexOf("\n<li>status=327684", StringComparison.Ordinal) == -1) {
                            return url;
                        }
                        throw new HttpPublishException(Properties.Resources.HttpPublish_OpenService);
                    }
                } catch (WebException exc) {
                    HttpWebResponse response = exc.Response as HttpWebResponse;
                    // A 401 still accepts this level, so the next request to the same endpoint
                    // meets the same 401 and reports it as an authorization failure.
                    if ((response != null) && (response.StatusCode == HttpStatusCode.Unauthorized)) {
                        return url;
                    } 

                    // Recursing on the trimmed URL removes one more segment; once no slash
                    // remains, Substring gets -1 and throws, and the outer catch returns null.
                    return this.GetWebURL(url);
                } catch (Exception) {
                    // file part is screwed up, get one less directory up.
                    return this.GetWebURL(url);
                }
            } catch {
                return null;
            }
        }

        #region Manages the setCredentials
        /// <summary>
        /// Sets the credentials on the web request.
        /// </summary>
        /// <param name="request">The request.</param>
        private void setCredentials(HttpWebRequest request) {
            // Both overloads apply the same rules, one to HttpWebRequest and one to WebClient.
            if (this.mProxy != null) {
                request.Proxy = this.mProxy;
            }

            if (this.mCredentials != null) {
                request.UseDefaultCredentials = false;
                request.Credentials = this.mCredentials;
            } else {
                // Without stored credentials, credentials already set on the object are kept and
                // only a null value is replaced by the defaults.
                if (request.Credentials == null) {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
            }
        }

        /// <summary>
        /// Sets the credentials on the web client.
        /// </summary>
        /// <param name="webClient">The web client.</param>
        private void setCredentials(WebClient webClient) {
            if (this.mProxy != null) {
                webClient.Proxy = this.mProxy;
            }

            if (this.mCredentials != null) {
                webClient.UseDefaultCredentials = false;
                webClient.Credentials = this.mCredentials;
            } else {
                if (webClient.Credentials == null) {
                    webClient.Credentials = CredentialCache.DefaultCredentials;
                }
            }
        }
        #endregion Manages the setCredentials
        #endregion Private Methods
    }
}
