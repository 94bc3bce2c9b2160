/*
 * Runs end-to-end publish and read-back checks against real FTP and WebDAV servers that each test
 * starts as child processes on 127.0.0.1. Each test instance gets its own temporary root, and
 * every server exposes that root's served folder, so uploaded files show up on local disk and can
 * be compared directly. startServer launches a process on a free port, captures its output and
 * polls until a TCP connection succeeds. Dispose kills every process that instance started and
 * then deletes the root. publishAndReadBack publishes a saved project to a location, then reads
 * Director.Xml and the update state back through the same URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Publishing to FTP and WebDAV locations on local servers that each test starts on
    /// 127.0.0.1 (pyftpdlib; rclone's WebDAV server), and the transport rules that rests on.
    /// </summary>
    public class TransportTests : IDisposable
    {
        /// <summary>
        /// The same user name and password are given to both servers on their command lines and
        /// stored on publish locations by locationWithCredentials, so any credentials mismatch
        /// comes only from the explicit "wrong" password.
        /// </summary>
        internal const string User = "publisher", Password = "s3cret";
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own root, and its
        /// servers never see another test's files.
        /// </summary>
        internal readonly string mRoot = Path.Combine(Path.GetTempPath(), "TransportTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds every process this instance started, including one whose port never opened, so
        /// Dispose can stop them all.
        /// </summary>
        private readonly List<Process> mServers = new List<Process>();

        public TransportTests()
        {
            Directory.CreateDirectory(Path.Combine(mRoot, "served"));
        }

        public void Dispose()
        {
            foreach (Process server in mServers)
            {
                // Kill is skipped for a server that already exited, for example one that failed to
                // start. WaitForExit is still called, bounded at 10 seconds.
                if (!server.HasExited)
                    server.Kill();
                server.WaitForExit(10000);
            }
            // The recursive delete runs only after the servers have been stopped, since they serve
            // files from inside this folder.
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void PublishedToAnFtpLocationTheCheckerReadsItBack()
        {
            publishAndReadBack("ftp://127.0.0.1:" + startFtpServer() + "/updates/app");
        }

        [Fact]
        public void PublishedToAWebDavLocationTheCheckerReadsItBack()
        {
            publishAndReadBack("http://127.0.0.1:" + startWebDavServer() + "/updates/app");
        }

        /// <summary>
        /// A wrong password is a credentials error, on which the publish tasks ask for other
        /// credentials (a dialog, not made here: it upsets Mono's WinForms threads for later tests);
        /// an unreachable location fails the task with the connection error.
        /// </summary>
        [Fact]
        public void AWrongPasswordIsACredentialsErrorAndAnUnreachableLocationFailsThePublish()
        {
            string webDav = "http://127.0.0.1:" + startWebDavServer() + "/updates";
            // Record.Exception captures the failure instead of throwing. The message argument
            // appends the exception text, so a failed assert shows what was actually thrown.
            Exception wrongPassword = Record.Exception(() => new FileUploader().CheckFolderExists(webDav, User, "wrong", null, null, Guid.Empty));
            Assert.True(FileTransferHelper.IsCredentialsError(wrongPassword), "" + wrongPassword);

            UpdateProject project = UpdateProject.NewUpdateProject(null);
            try
            {
                // No server is started on this port, so the connection attempt is refused.
                var task = new PreparePublishLocationTask(new PublishLocation { RawUploadDirectory = "ftp://127.0.0.1:" + TestPackage.FreePort() + "/updates" });
                // Runs without the dialog path, with an empty state dictionary and a logger built
                // from null, so the failure ends up only in the task's State and Error.
                task.PerformNonInteractive(new BackgroundThreadManager(), project, new Dictionary<object, object>(), new BackgroundTaskLogger(null));
                Assert.Equal(BackgroundTaskState.Failed, task.State);
                Assert.Equal(WebExceptionStatus.ConnectFailure, Assert.IsType<WebException>(task.Error).Status);
            }
            finally
            {
                project.Dispose();
            }
        }

        /// <summary>
        /// The replies that the publish tasks ask for other credentials on, and those that mean
        /// "not there" (a missing Director.Xml is a new location).
        /// </summary>
        [Fact]
        public void FtpAndHttpRepliesAreToldApartAsCredentialsOrNotFoundErrors()
        {
            // Both servers serve the same served folder, so the single Director.Xml written below
            // is visible at both URLs and the loop checks the same file over each transport.
            string ftp = "ftp://127.0.0.1:" + startFtpServer() + "/", http = "http://127.0.0.1:" + startWebDavServer() + "/";
            File.WriteAllText(Path.Combine(mRoot, "served", "Director.Xml"), "<x/>");
            foreach (string url in new[] { ftp, http })
            {
                // The stream is closed inside the lambda, so it does not stay open if the request
                // unexpectedly succeeds.
                Exception wrongPassword = Record.Exception(() => FileDownloader.GetDownloadStream(url + "Director.Xml", User, "wrong", null, false).Close());
                Assert.True(FileTransferHelper.IsCredentialsError(wrongPassword), url + ": " + wrongPassword);
                Assert.False(FileTransferHelper.IsNotFoundError(wrongPassword));
                // Valid credentials with a missing file must be classified only as not-found, the
                // reply a publish to a new location gets for its absent Director.Xml.
                Exception missing = Record.Exception(() => FileDownloader.GetDownloadStream(url + "missing.zip", User, Password, null, false).Close());
                Assert.True(FileTransferHelper.IsNotFoundError(missing), url + ": " + missing);
                Assert.False(FileTransferHelper.IsCredentialsError(missing));
                // CheckFile reports presence as a bool instead of throwing: false for the missing
                // zip, true for the Director.Xml written above.
                Assert.False(FileDownloader.CheckFile(url + "missing.zip", User, Password, null, false));
                Assert.True(FileDownloader.CheckFile(url + "Director.Xml", User, Password, null, false));
            }
        }

        [Fact]
        public void AnUnknownSchemeOrAPlainHttpServerIsNoUploadLocation()
        {
            // The sftp scheme is rejected with an ArgumentException whose message names the
            // scheme.
            ArgumentException unknown = Assert.Throws<ArgumentException>(() => new FileUploader().CheckFolderExists("sftp://127.0.0.1/updates", null, null, null, null, Guid.Empty));
            Assert.Contains("sftp", unknown.Message);

            // Neither WebDAV nor FrontPage nor a LannoRex server: a plain file server.
            string plain = "http://127.0.0.1:" + startServer("rclone", "serve http \"" + Path.Combine(mRoot, "served") + "\" --addr 127.0.0.1:{0}", "rclone (Debian's rclone)") + "/updates";
            InvalidOperationException refused = Assert.Throws<InvalidOperationException>(() => new FileUploader().EnsureFolderExists(plain, null, null, null, null));
            Assert.Equal(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.UploadFile_Error_UnsupportedHttpLocation, refused.Message);
        }

        /// <summary>
        /// The location's folders are made on the server, the package and a Director.Xml listing
        /// it land there, and the checker reads both back through the same transport.
        /// </summary>
        private void publishAndReadBack(string url)
        {
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            try
            {
                // A fresh key pair is created before publishing.
                project.ResetKeyPair();
                project.ApplicationName = "Transport test";
                project.CurrentPlainSummary = "Nothing to do.";
                project.PublishLocations.Add(locationWithCredentials(url));
                // The project file is saved under mRoot, so Dispose removes it with everything
                // else.
                project.SaveUpdateProject(Path.Combine(mRoot, "project.aup"));
                BuiltUpdateInfo built = ProjectModelTests.publish(project, new Version(1, 1));

                // The URL path /updates/app maps onto served/updates/app on disk because every
                // server is rooted at the served folder.
                string served = Path.Combine(mRoot, "served", "updates", "app");
                // Exactly two files must exist after publishing: the package for version 1.1 and
                // the Director.Xml that lists it. The names are sorted so the comparison does not
                // depend on directory order.
                Assert.Equal(new[] { "1.1.zip", "Director.Xml" }, Directory.GetFiles(served).Select(Path.GetFileName).OrderBy(n => n));
                // The uploaded package must match the built package byte for byte.
                Assert.Equal(File.ReadAllBytes(built.UpdateFilePath), File.ReadAllBytes(Path.Combine(served, "1.1.zip")));
                using (UpdateDirectoryChecker checker = new UpdateDirectoryChecker())
                {
                    // This read is synchronous, so the directory's version list can be checked
                    // immediately after the call returns.
                    checker.DownloadDirector(url, project.ApplicationId, User, Password, null, true);
                    Assert.Equal(new[] { new Version(1, 1) }, checker.Directory.UpdateVersions);
                    ManualResetEvent checkedUpdates = new ManualResetEvent(false);
                    // The handler is attached before BeginCheckUpdates starts, so a check that
                    // completes quickly still sets the event.
                    checker.DirectoryUpdateCheckCompleted += delegate { checkedUpdates.Set(); };
                    checker.BeginCheckUpdates(url, project.ApplicationId, User, Password, null, true);
                    // Waits up to 30 seconds. A timeout fails the test rather than hanging it.
                    Assert.True(checkedUpdates.WaitOne(30000));
                    // One published version yields exactly one state, and it must be Good.
                    Assert.Equal(new[] { PublishedUpdateState.Good }, checker.UpdateStates.ToArray());
                }
            }
            finally
            {
                project.Dispose();
            }
        }

        /// <summary>An active location at the url with this server's user name and password stored on it.</summary>
        internal static PublishLocation locationWithCredentials(string url)
        {
            // The location is marked active, and the fixed user name and password are stored on it
            // through the setters.
            PublishLocation location = new PublishLocation { RawUploadDirectory = url, IsActive = true };
            location.SetUserName(User, null);
            location.SetPassword(Password, null);
            return location;
        }

        internal int startFtpServer()
        {
            return startServer(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                "-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"" + Path.Combine(mRoot, "served") + "\" -u " + User + " -P " + Password, "pyftpdlib (Debian's python3-pyftpdlib)");
        }

        private int startWebDavServer()
        {
            // The WebDAV server exposes the same served folder as the FTP server and requires the
            // same user and password.
            return startServer("rclone", "serve webdav \"" + Path.Combine(mRoot, "served") + "\" --addr 127.0.0.1:{0} --user " + User + " --pass " + Password, "rclone (Debian's rclone)");
        }

        /// <summary>
        /// Starts a server on a free port of 127.0.0.1 and waits until it takes connections; fails
        /// with its output when it cannot start.
        /// </summary>
        private int startServer(string fileName, string argumentsFormat, string package)
        {
            int port = TestPackage.FreePort();
            StringBuilder output = new StringBuilder();
            // Both output streams are redirected so the server's messages can be put into the
            // failure text if it never opens the port.
            Process server = new Process { StartInfo = new ProcessStartInfo(fileName, string.Format(argumentsFormat, port)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // The data handlers run on other threads, so every append, and the final read below,
            // takes a lock on the builder.
            server.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            server.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            try
            {
                server.Start();
            }
            catch (Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the executable cannot be run, which is
                // turned into a message naming the package to install.
                throw new InvalidOperationException(package + " is not installed (run-tests.sh installs it): " + ex.Message);
            }
            // The process is registered before polling, so Dispose also kills a server that never
            // opened its port.
            mServers.Add(server);
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Polls at most 100 times with a 100 ms pause, about 10 seconds in all, and stops
            // early if the process has exited.
            for (int tries = 0; tries < 100 && !server.HasExited; tries++)
            {
                try
                {
                    // The TcpClient constructor connects immediately. The first connection that
                    // succeeds proves the port is listening and returns it.
                    using (new TcpClient("127.0.0.1", port))
                        return port;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // Reached when the process exited or all tries failed. The collected output is read
            // under the same lock the handlers use.
            lock (output)
                throw new InvalidOperationException(package + " did not start on port " + port + " (run-tests.sh installs it): " + output);
        }
    }
}
