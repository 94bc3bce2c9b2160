/*
 * Checks, creates and tests a publish folder given as a file system path, optionally under another
 * Windows account. Every file step runs inside an AutomaticImpersonation block built from the
 * stored credentials. When a user name is present, that block logs on with LogonUser, impersonates
 * the token, and reverts when disposed. Creating the folder also writes Director.Xml from
 * getDirector. Testing a public location writes a GUID-named text file, asks CheckTestFile for a
 * verdict, then deletes the file. Failures go back inside the completion event args rather than
 * being thrown, except a SecurityException in ReadTestFile.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Principal;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;
using Ralbevio.LannoRex.Update.Controller.Design;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal class FilePublishUrlManager : PublishUrlManager
    {
        #region constructors
        /// <summary>
        /// Credentials may be null; the UserName, Password and Domain properties then return empty
        /// strings, and AutomaticImpersonation skips logon, so all work runs under the current
        /// identity.
        /// </summary>
        public FilePublishUrlManager(string path, NetworkCredential credentials)
        {
            mPath = path;
            mCredentials = credentials;
        }
        #endregion
        #region functions

        /// <summary>
        /// Directory.Exists returns false instead of throwing for missing or unreadable paths, so a
        /// false result can mean either; a failed logon throws Win32Exception, which the catch
        /// stores in args.
        /// </summary>
        protected override CheckUrlCompletedEventArgs DoCheckUrlWork()
        {
            CheckUrlCompletedEventArgs args = null;
            try
            {
                bool result;
                using (AutomaticImpersonation context = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                {
                    result = Directory.Exists(mPath);
                    args = new CheckUrlCompletedEventArgs(null, false, null, result);
                }
            }
            catch (Exception ex)
            {
                args = new CheckUrlCompletedEventArgs(ex, false, null, false);
            }
            return args;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders and succeeds if the folder
        /// already exists, so a repeat call rewrites Director.Xml with fresh content.
        /// </summary>
        protected override CreateDirectoryCompletedEventArgs DoCreateDirectoryWork(Guid applicationId)
        {
            CreateDirectoryCompletedEventArgs args = null;
            try
            {
                DirectoryInfo info;
                using (AutomaticImpersonation context = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                {
                    info = Directory.CreateDirectory(mPath);

                    if (info.Exists)
                    {
                        // Written while still impersonating, so the file is created under the
                        // supplied account.
                        File.WriteAllText(Path.Combine(mPath, "Director.Xml"), getDirector(applicationId));
                    }

                    args = new CreateDirectoryCompletedEventArgs(null, false, null, info.Exists);
                }
            }
            catch (Exception ex)
            {
                args = new CreateDirectoryCompletedEventArgs(ex, false, null, false);
            }
            return args;
        }

        protected override TestPublicUrlCompletedEventArgs DoTestPublicUrlWork(String publicUrl, NetworkCredential publicCreds)
        {
            TestPublicUrlCompletedEventArgs args = null;
            // An ordinal, case-sensitive match means the public location is the publish path
            // itself, so success is reported without touching the disk; paths differing only in
            // case still take the file test.
            if (String.Compare(publicUrl, mPath, StringComparison.Ordinal) == 0)
            {
                args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
            }
            else
            {
                try
                {
                    // Format "N" gives 32 hex digits without hyphens, so each run uses a new file
                    // name and cannot clash with an earlier test file.
                    String fileName = String.Format(CultureInfo.InvariantCulture, "{0}.txt", Guid.NewGuid().ToString("N",CultureInfo.InvariantCulture));
                    // The write scope is disposed before CheckTestFile runs, so the public check
                    // does not run as the publish account.
                    using (AutomaticImpersonation context = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                    {
                        File.WriteAllText(Path.Combine(mPath, fileName), Resources.PublishFolderTestContents);
                    }
                    if (CheckTestFile(fileName, publicUrl, publicCreds) == true)
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, true);
                    }
                    else
                    {
                        args = new TestPublicUrlCompletedEventArgs(null, false, null, false);
                    }

                    // Cleanup gets its own impersonation scope; the inner catch keeps a failed
                    // delete from changing the result, but a logon failure here reaches the outer
                    // catch and replaces the result with a failure.
                    using (AutomaticImpersonation context = new AutomaticImpersonation(UserName, Password, Domain, mPath))
                    {
                        try
                        {
                            File.Delete(Path.Combine(mPath, fileName));
                        }
                        catch (Exception)
                        {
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

        /// <summary>
        /// Impersonates the public credentials (none when publicCreds is null) and reports whether
        /// the file exists under mPath. A SecurityException becomes
        /// ReadTestFileAuthorizationException; any other error, including a failed logon, gives
        /// false.
        /// </summary>
        protected override Boolean ReadTestFile(String fileName, NetworkCredential publicCreds)
        {
            try
            {
                using (AutomaticImpersonation context = new AutomaticImpersonation(publicCreds != null ? publicCreds.UserName : "",
                                                                                   publicCreds != null ? publicCreds.Password : "",
                                                                                   publicCreds != null ? publicCreds.Domain : "",
                                                                                   Path.Combine(mPath, fileName)))
                {
                    if (File.Exists(Path.Combine(mPath, fileName)))
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (System.Security.SecurityException ex)
            {
                throw new ReadTestFileAuthorizationException(Resources.ReadTestFile_File, ex);
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The three credential properties turn null credentials into empty strings; only an empty
        /// UserName makes AutomaticImpersonation skip logon.
        /// </summary>
        private String UserName
        {
            get
            {
                if (mCredentials == null)
                {
                    return "";
                }
                return mCredentials.UserName;
            }
        }

        private String Password
        {
            get
            {
                if (mCredentials == null)
                {
                    return "";
                }
                return mCredentials.Password;
            }
        }

        private String Domain
        {
            get
            {
                if (mCredentials == null)
                {
                    return "";
                }
                return mCredentials.Domain;
            }
        }

        #endregion
        #region Nested Classes
        private class AutomaticImpersonation : IDisposable
        {
            /// <summary>
            /// Stays null when no logon took place; Dispose checks for that.
            /// </summary>
            private WindowsImpersonationContext mContext;
            private SafeTokenHandle mToken;

            public AutomaticImpersonation(String userName, String password, String domain, String fileLocation)
            {
                if (!String.IsNullOrEmpty(userName))
                {
                    // A path that resolves to this machine uses Interactive logon; any other path
                    // uses NewCredentials, which keeps the local identity and applies the given
                    // credentials only to outbound network access.
                    if (isLocalUri(fileLocation))
                    {
                        NativeMethods.LogonUser(userName,
                                                domain,
                                                password,
                                                (int)NativeMethods.LogonTypes.Interactive,
                                                (int)NativeMethods.LogonProviders.Default,
                                                out mToken);
                    }
                    else
                    {
                        NativeMethods.LogonUser(userName,
                                                domain,
                                                password,
                                                (int)NativeMethods.LogonTypes.NewCredentials,
                                                (int)NativeMethods.LogonProviders.Default,
                                                out mToken);
                    }
                    // If the logon fails the token is invalid and the logon error is thrown, so no
                    // work runs under the current identity.
                    if (mToken.IsInvalid)
                    {
                        // The parameterless Win32Exception reads the last Win32 error, so it is
                        // created before Close and holds the logon error code. The constructor
                        // closes the token itself because a throwing constructor leaves the using
                        // block with no object to dispose.
                        System.ComponentModel.Win32Exception logonError = new System.ComponentModel.Win32Exception();
                        mToken.Close();
                        throw logonError;
                    }
                    // The thread runs as the token's user until Dispose calls Undo.
                    mContext = WindowsIdentity.Impersonate(mToken.DangerousGetHandle());
                }
            }

            /// <summary>
            /// Parses the location as a Uri (a UNC path such as \\server\share gives Host "server")
            /// and resolves it. Any exception, such as an unparseable path or a DNS failure, leaves
            /// the result false, which selects NewCredentials logon.
            /// </summary>
            private static Boolean isLocalUri(String fileLocation)
            {
                Boolean result = false;
                try
                {
                    Uri uri = new Uri(fileLocation);

                    IPAddress[] hostAdd = Dns.GetHostAddresses(uri.Host);
                    IPAddress[] localMachineAdd = Dns.GetHostAddresses(Dns.GetHostName());

                    // Each resolved address is local if it is a loopback address or equals any of
                    // this machine's own addresses.
                    foreach (IPAddress host in hostAdd)
                    {
                        //if same as loopback, then local uri
                        if (IPAddress.IsLoopback(host))
                        {
                            result = true;
                            break;
                        }

                        //otherwise let's check all of the local machines addresses and if it matches, it is local.
                        foreach (IPAddress local in localMachineAdd)
                        {
                            if (host.Equals(local))
                            {
                                result = true;
                                break;
                            }
                        }
                        // The inner break only leaves the inner loop, so this check stops the
                        // outer loop once a match is found.
                        if (result) break;
                    }

                }
                catch (Exception)
                {
                }

                return result;
            }

            #region IDisposable Members

            /// <summary>
            /// Reverts the thread identity first, then releases the token; both are null when no
            /// user name was given.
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

            #endregion
        }

        #endregion
    }
}
