/*
 * Runs the engine and launcher executables as separate processes on packages built by TestPackage.
 * Each test checks exit codes, the files left in the application folder and the recorded last
 * update result. Engine arguments start with a mode word; Simple builds the 'Simple' form from the
 * application folder, the package file and trailing options. Tests that need a user's answer start
 * the process and find its window with xdotool. They then click a button found by title and wait
 * for the exit. One test catches the reporting UI's posts with an HttpListener; another runs
 * service and UI modes as two processes joined by fresh names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Ralbevio.AspNet.ReportingUI;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// A plug-in action that reports its text as progress: how a package hands the ASP.NET reporting
    /// UI its ReportingUri and ExecutionId, which it reads from the progress descriptions.
    /// </summary>
    public class ReportTextAction : UpdateAction
    {
        public string Text { get; set; }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(1, 2, Text));
        }

        /// <summary>
        /// Nothing to undo, since Execute changes no files.
        /// </summary>
        public override void RollbackExecute(UpdateContext context)
        {
        }
    }

    /// <summary>
    /// Applying updates: the Engine UI (009) and the launcher (002) started as programs under
    /// Mono on packages made as the editor makes them.
    /// </summary>
    public class EngineProgramTests
    {
        private static UpdateAction[] SetEditionThenCopy()
        {
            // The property is set before the copy runs, so '$(Edition)' in the destination expands
            // to 'pro' and the file becomes MyApp-pro.txt.
            return new UpdateAction[] { new SetSharedPropertyAction { PropertyName = "Edition", NewValue = "pro" }, Copy("MyApp.txt", "MyApp-$(Edition).txt") };
        }

        private static FolderAction Copy(string source, string destination)
        {
            // One folder action with a single source-to-destination mapping; the destination may
            // hold $(...) references.
            var copy = new FolderAction();
            copy.FileMappings.Add(new FileMappingInfo(source, destination));
            return copy;
        }

        private static string Simple(TestPackage package, string options)
        {
            // Both paths are quoted, so spaces in temporary folders survive; the options are
            // appended unquoted as separate arguments.
            return string.Format("Simple \"{0}\" \"{1}\" {2}", package.AppFolder, package.PackageFile, options);
        }

        [Fact]
        public void EngineUIAppliesThePackageInItsWindowAndRecordsSuccess()
        {
            using (var package = new TestPackage(SetEditionThenCopy(), null, "MyApp.txt", "version 2"))
            {
                // AutoClose: the window shows the progress and the summary, then closes.
                Assert.Equal(0, TestPackage.Run(package.EngineExe, Simple(package, "1")));
                Assert.Equal("version 2", File.ReadAllText(Path.Combine(package.AppFolder, "MyApp-pro.txt")));
                Assert.Equal("SUCCESS", package.LastUpdateResult());
            }
        }

        [Fact]
        public void AFailingActionLeavesTheFolderAsItWasAndRecordsTheFailure()
        {
            // Missing.txt is not in the package, so the second copy fails after the first has
            // already overwritten MyApp.txt.
            using (var package = new TestPackage(new UpdateAction[] { Copy("MyApp.txt", "MyApp.txt"), Copy("Missing.txt", "Missing.txt") }, null, "MyApp.txt", "version 2"))
            {
                File.WriteAllText(Path.Combine(package.AppFolder, "MyApp.txt"), "version 1");

                // NoUpdateWindow; exit code UIExitCodes.Error.
                Assert.Equal(1, TestPackage.Run(package.EngineExe, Simple(package, "2")));
                // Only the original file remains, and it still holds 'version 1': the first copy
                // was rolled back.
                Assert.Equal(new[] { Path.Combine(package.AppFolder, "MyApp.txt") }, Directory.GetFiles(package.AppFolder));
                Assert.Equal("version 1", File.ReadAllText(Path.Combine(package.AppFolder, "MyApp.txt")));
                Assert.Equal("FAIL", package.LastUpdateResult());
            }
        }

        [Fact]
        public void SharedPropertyFileOfAnotherPackageIsRefused()
        {
            using (var package = new TestPackage(new UpdateAction[] { Copy("MyApp.txt", "MyApp-$(Edition).txt") }, null, "MyApp.txt", "version 2"))
            {
                string properties = Path.Combine(package.Root, "shared.xml");
                string format = "<SharedProperties packageHash='{0}'><Property name='Edition'>basic</Property></SharedProperties>";
                // The file carries the hash of the engine executable rather than of the package,
                // so the engine exits with 1 and copies nothing.
                File.WriteAllText(properties, string.Format(format, TestPackage.Sha1(package.EngineExe)));
                string arguments = Simple(package, "2 NULL 0 1 \"" + properties + "\"");

                Assert.Equal(1, TestPackage.Run(package.EngineExe, arguments));
                Assert.Empty(Directory.GetFiles(package.AppFolder));

                // With the package's own hash the file is accepted, and its Edition value 'basic'
                // names the copy.
                File.WriteAllText(properties, string.Format(format, TestPackage.Sha1(package.PackageFile)));
                Assert.Equal(0, TestPackage.Run(package.EngineExe, arguments));
                Assert.True(File.Exists(Path.Combine(package.AppFolder, "MyApp-basic.txt")));
            }
        }

        [Fact]
        public void TheWindowAsksTheActionsQuestionAndItsAnswerNoReachesTheAction()
        {
            // Yes would schedule shutdown.exe after the update, or (AbortIfFailed, no shutdown.exe here) fail it.
            var restart = new RestartWindowsAction { PromptUser = true, AbortIfFailed = true, Message = "Restart Windows for the $(Edition) edition?" };
            using (var package = new TestPackage(new UpdateAction[] { new SetSharedPropertyAction { PropertyName = "Edition", NewValue = "pro" }, restart }, null))
            {
                // Started without waiting, because the prompt blocks the engine until a button is
                // clicked.
                var run = TestPackage.Start(package.EngineExe, Simple(package, "1"));
                // The title must show the message with $(Edition) already expanded by the action
                // before it; --sync waits until such a window appears.
                Assert.Equal(0, TestPackage.Xdotool("search --sync --onlyvisible --name \"^Restart Windows for the pro edition.$\"", out _));
                // %1 is the first window found; the click lands 5 pixels inside the No button.
                Assert.Equal(0, TestPackage.Xdotool("search --sync --onlyvisible --name \"^No$\" mousemove --window %1 5 5 click 1", out _));
                Assert.Equal(0, TestPackage.Wait(run));
                Assert.Equal("SUCCESS", package.LastUpdateResult());
            }
        }

        [Fact]
        public void LauncherChecksTheHashAndRunsTheEngineUntilTheUserClosesTheSummary()
        {
            string launcher = Path.Combine(TestPackage.RepositoryFolder, "002_RalbevioLannoRexUpdateUpdateLaun", "bin", "Debug", "Ralbevio.LannoRex.Update.UpdateLauncher.exe");
            using (var package = new TestPackage(SetEditionThenCopy(), null, "MyApp.txt", "version 2"))
            {
                string arguments = string.Format("\"{0}\" \"{1}\" ", package.PackageFile, package.AppFolder);
                // Given the engine's hash instead of the package's, the launcher exits with 1 and
                // the folder stays empty.
                Assert.Equal(1, TestPackage.Run(launcher, arguments + TestPackage.Sha1(package.EngineExe)));
                Assert.Empty(Directory.GetFiles(package.AppFolder));

                // With the package's hash it runs the engine, whose summary window keeps the
                // process alive until Close is clicked.
                var run = TestPackage.Start(launcher, arguments + TestPackage.Sha1(package.PackageFile));
                Assert.Equal(0, TestPackage.Xdotool("search --sync --onlyvisible --name \"^Update complete$\"", out _));
                Assert.Equal(0, TestPackage.Xdotool("search --sync --onlyvisible --name \"^Close$\" mousemove --window %1 5 5 click 1", out _));
                Assert.Equal(0, TestPackage.Wait(run));
                Assert.Equal("version 2", File.ReadAllText(Path.Combine(package.AppFolder, "MyApp-pro.txt")));
                Assert.Equal("SUCCESS", package.LastUpdateResult());
            }
        }

        [Fact]
        public void CustomUIFromThePackagePostsItsProgressToTheReportingUri()
        {
            // Request path and body of every post. The listener thread adds them under a lock, and
            // they are read only after the listener stops.
            var posts = new List<string>();
            string executionId = Guid.NewGuid().ToString();
            using (var listener = new HttpListener())
            {
                // A free port, so the listener and the reporting UI meet at an address no other
                // run uses.
                string uri = "http://127.0.0.1:" + TestPackage.FreePort() + "/";
                listener.Prefixes.Add(uri);
                listener.Start();
                // GetContext blocks until a request arrives; stopping the listener makes it throw,
                // which ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext c = listener.GetContext();
                            lock (posts)
                                posts.Add(c.Request.Url.AbsolutePath + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
                            c.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener stopped.
                    }
                }) { IsBackground = true }.Start();

                // The two reporting actions run before the copy, so the UI knows where to post and
                // under which execution id before the update finishes.
                var actions = new UpdateAction[] { new ReportTextAction { Text = "ReportingUri:" + uri }, new ReportTextAction { Text = "ExecutionId:" + executionId }, Copy("MyApp.txt", "MyApp.txt") };
                // The package names the custom UI assembly and carries it, together with the test
                // assembly that holds ReportTextAction, as pairs of file name and path.
                using (var package = new TestPackage(actions, "Ralbevio.LannoRex.Update.CustomUpdateUI.dll", "MyApp.txt", "version 2",
                    "Ralbevio.LannoRex.Update.CustomUpdateUI.dll", typeof(ProgressReportingUI).Assembly.Location,
                    "Ralbevio.LannoRex.Update.Tests.dll", typeof(ReportTextAction).Assembly.Location))
                {
                    // AutoClose (the UI has no window to close), update 2 of 3 in a chain.
                    Assert.Equal(0, TestPackage.Run(package.EngineExe, Simple(package, "1 NULL 1 3")));
                    Assert.True(File.Exists(Path.Combine(package.AppFolder, "MyApp.txt")));
                }
                listener.Stop();
            }

            // The first post already carries the ExecutionId report as its summary.
            Assert.Contains("\"Summary\":\"ExecutionId:", posts[0]);
            string last = posts[posts.Count - 1];
            Assert.StartsWith("/api/IISProgressReport/Post ", last);
            // The last post must report UpdateNumber 1 of 3, finished at 100 percent, under the
            // same execution id.
            Assert.Contains("\"UpdateNumber\":1,\"TotalUpdates\":3,\"Summary\":\"Update finished\",\"PercentComplete\":100,\"ExecutionId\":\"" + executionId + "\"", last);
        }

        [Fact]
        public void ServiceAndUIProcessesApplyThePackageOverIpc()
        {
            using (var package = new TestPackage(SetEditionThenCopy(), null, "MyApp.txt", "version 2"))
            {
                // Fresh names on each run, so the two processes find each other and no process of
                // another run.
                string service = "lrservice" + Guid.NewGuid().ToString("N"), ui = "lrui" + Guid.NewGuid().ToString("N");
                // The service gets both names and the hashes of the package and of its update.xml.
                var serviceRun = TestPackage.Start(package.EngineExe, string.Format("Service \"{0}\" \"{1}\" {2} {3} {4} {5} 2 en-US en-US NULL ?",
                    package.AppFolder, package.PackageFile, service, ui, TestPackage.Sha1(package.PackageFile), TestPackage.Sha1(Path.Combine(package.BuildFolder, "update.xml"))));
                var uiRun = TestPackage.Start(package.EngineExe, string.Format("UI {0} {1} 2 \"{2}\"", service, ui, package.PackageFile));

                // Waits for the UI first, then the service. The finally kills a service that is
                // still running, so a failed wait leaves no process behind.
                try
                {
                    Assert.Equal(0, TestPackage.Wait(uiRun));
                    Assert.Equal(0, TestPackage.Wait(serviceRun));
                }
                finally
                {
                    if (!serviceRun.HasExited)
                        serviceRun.Kill();
                }
                Assert.Equal("version 2", File.ReadAllText(Path.Combine(package.AppFolder, "MyApp-pro.txt")));
                Assert.Equal("SUCCESS", package.LastUpdateResult());
            }
        }
    }
}
