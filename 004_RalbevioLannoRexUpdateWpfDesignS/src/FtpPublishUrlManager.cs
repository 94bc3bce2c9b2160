/*
 * Performs the same publish-folder operations against an FTP URL using FtpWebRequest and
 * WebClient. The URL check lists the directory and maps FTP status codes: 550 means the directory
 * is missing, and login failures become AuthorizationException. Creating the folder walks the URI
 * segments from deepest to shallowest to find missing levels, then creates them parent first, and
 * uploads Director.Xml only if every creation succeeded. The public test uploads a GUID-named
 * file, asks CheckTestFile for a verdict, then tries to delete the file. FtpWebRequest calls take
 * credentials from setCredentials, while the WebClient uploads assign the stored credentials
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Net;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;
using Ralbevio.LannoRex.Update.Controller.Design;

using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal class FtpPublishUrlManager : PublishUrlManager
    {
        #region constructors
        public FtpPublishUrlManager(String path, NetworkCredential credentials)
        {
            if (!path.EndsWith("/", StringComparison.Ordinal)) path += "/";
            mPath = path;
            mCredentials = credentials;
        }
        #endregion
        #region functions

        protected override CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            CheckUrlCompletedEventArgs args = null;
            try
            {

                // A successful ListDirectory response proves the directory is reachable; the
                // listing itself is never read.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(mPath);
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
                    FtpWebResponse resp = (FtpWebResponse)ex.Response;
                    // Status 550 (ActionNotTakenFileUnavailable) is read as a missing directory,
                    // so false is returned with no error attached.
                    if (resp.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        //This should signify that the remote directory does not exist.
                        args = new CheckUrlCompletedEventArgs(null, false, null, false);
                    }
                    else if (resp.StatusCode == FtpStatusCode.NotLoggedIn ||
                             resp.StatusCode == FtpStatusCode.NeedLoginAccount)
                    {
                        //This should signify that the credentials were incorrect.
                        args = new CheckUrlCompletedEventArgs(new AuthorizationException(Resources.AuthorizationException_Ftp, ex), false, null, false);
                    }
                    else
                    {
                        args = new CheckUrlCompletedEventArgs(ex, false, null, false);
                    }
                }
                else
                {
                    // A WebException with no FTP response carries no status code, so the exception
                    // is passed on unchanged.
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
        /// Without stored credentials, anonymous login is set only when the request has no
        /// credentials yet; otherwise the stored credentials always replace them.
        /// </summary>
        private void setCredentials(FtpWebRequest request)
        {
            if (mCredentials == null)
            {
                if (request.Credentials == null)
                {
                    request.Credentials = new NetworkCredential("anonymous", "anonymous@anonymous.com");
                }
            }
            else
            {
                request.Credentials = mCredentials;
            }
        }

        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs args = null;
            List<String> paths = new List<String>();
            try
            {
                Uri currentUri = new Uri(mPath);
                //Does not include the start of the path (i.e. "/")
                for (int i = currentUri.Segments.Length - 1; i > 0; i--)
                {
                    // checkDirectoryExists rethrows anything but 550, which returns a failure
                    // through the catch before any directory is created.
                    if (!checkDirectoryExists(currentUri.Segments[i]))
                    {
                        paths.Add(currentUri.Segments[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                return new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }
            Int32 count = 0;
            try
            {
                // Walking paths backwards creates parents first: for ["app/", "pub/"] it makes
                // "pub/" and then "app/".
                for (int i = paths.Count - 1; i >= 0; i--)
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(getSegmentedPath(paths[i]));
                    request.Method = WebRequestMethods.Ftp.MakeDirectory;
                    setCredentials(request);
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        // Only PathnameCreated (257) counts; any other status stops creation,
                        // leaving count short so false is returned with no exception.
                        if (response.StatusCode == FtpStatusCode.PathnameCreated)
                        {
                            count++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // When every level already existed, paths is empty and count is 0, so Director.Xml
                // is still uploaded, replacing any existing copy.
                if (count == paths.Count)
                {
                    System.Byte[] data = Encoding.UTF8.GetBytes(getDirector(applicationId));
                    using (WebClient clientRequest = new WebClient())
                    {
                        clientRequest.Credentials = this.mCredentials;
                        String directorLocation = this.mPath;
                        if (!directorLocation.EndsWith("/")) directorLocation += "/";
                        clientRequest.UploadData(directorLocation + "Director.Xml", data);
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
        /// Returns true when the listing succeeds, false on 550, and rethrows every other error.
        /// </summary>
        private bool checkDirectoryExists(String segment)
        {
            try
            {

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(getSegmentedPath(segment));
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                setCredentials(request);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    FtpWebResponse response = (FtpWebResponse)webEx.Response;
                    if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        return false;
                    }
                    throw;
                }
                throw;
            }
        }

        private String getSegmentedPath(String segment)
        {
            String result = "";
            if (!segment.StartsWith("/", StringComparison.Ordinal)) segment = "/" + segment;
            String escapedPath = new Uri(mPath).AbsoluteUri;
            int ndx = escapedPath.LastIndexOf(segment, StringComparison.Ordinal);
            if (ndx > 0)
            {
                result = escapedPath.Substring(0, ndx + segment.Length);
            }
            return result;
        }

        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(String publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs args = null;
            // The same ordinal shortcut: the public URL equal to the publish path counts as
            // success without uploading anything.
            if (String.Compare(publicUrl, mPath, StringComparison.Ordinal) == 0)
            {
                args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
            }
            else
            {
                String fileName = String.Format(CultureInfo.InvariantCulture, "{0}.txt", Guid.NewGuid().ToString("N"));
                // Relies on the trailing slash the constructor added to mPath.
                String remoteLocation = mPath + fileName;
                try
                {
                    Byte[] data = System.Text.Encoding.UTF8.GetBytes(Resources.PublishFolderTestContents);

                    using (WebClient clientRequest = new WebClient())
                    {
                        clientRequest.Credentials = this.mCredentials;
                        clientRequest.UploadData(remoteLocation, data);
                    }
                    if (CheckTestFile(fileName, publicUrl, publicCreds) == true)
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                    }
                    else
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                    }
                    //Lets remove the file
                    try
                    {
                        // Deletion is best effort; its failure is swallowed and the result already
                        // set stands.
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(remoteLocation);
                        request.Method = WebRequestMethods.Ftp.DeleteFile;
                        setCredentials(request);
                        using (FtpWebResponse resp = (FtpWebResponse)request.GetResponse())
                        {
                            //Don't care about the response really, this is a "if it works okay then move on"
                            resp.Close();
                        }
                    }
                    catch (Exception)
                    {
                        //Do nothing, as its not guaranteed to work, whats more important is that we got a good result back from the url test.
                    }

                }
                catch (WebException ex)
                {
                    FtpWebResponse resp = ex.Response as FtpWebResponse;
                    // Only NotLoggedIn (530) becomes an AuthorizationException here;
                    // NeedLoginAccount, which DoCheckUrlWork also maps, falls through as a plain
                    // failure.
                    if (resp != null && resp.StatusCode == FtpStatusCode.NotLoggedIn)
                    {
                        return new TestPublicUrlCompletedEventArgs(new AuthorizationException(Resources.AuthorizationException_Ftp, ex), false, null, false);
                    }
                    args = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
                }
                catch (Exception ex)
                {
                    args = new TestPublicUrlCompletedEventArgs(ex, false, null, false);
                }
            }
            return args;
        }

        /// <summary>
        /// Downloads the test file from mPath, not from the public URL, and returns true only on an
        /// exact ordinal match with the expected contents. A 530 response becomes
        /// ReadTestFileAuthorizationException, any other WebException gives false, and other
        /// exception types are not caught.
        /// </summary>
        protected override bool ReadTestFile(string fileName, NetworkCredential creds)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    if (creds != null)
                    {
                        wc.Credentials = creds;
                    }
                    return (String.Compare(Resources.PublishFolderTestContents, wc.DownloadString(mPath + fileName), StringComparison.Ordinal) == 0);
                }
            }
            catch (WebException ex)
            {
                FtpWebResponse raeResponse = ex.Response as FtpWebResponse;
                if (raeResponse != null && raeResponse.StatusCode == FtpStatusCode.NotLoggedIn)
                {
                    throw new ReadTestFileAuthorizationException(Resources.ReadTestFile_Ftp, ex);
                }
            }
            return false;
        }
        #endregion
    }
}
