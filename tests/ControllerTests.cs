/*
 * Exercises UpdateController at run time against folders published from the model test project.
 * publishVersions saves the project and publishes the requested versions. The end-to-end test
 * copies the example host into a fresh folder and runs it under Mono, closing the engine's "Update
 * complete" windows through xdotool. The other tests drive the controller and ControllerUICore
 * directly, blocking on wait handles that their completion events set, or call SelectChain on a
 * hand-built list. Each instance owns a temporary folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Controller.Internal;
using Ralbevio.LannoRex.Update.Controller.Properties;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The UpdateController in a host program: the example host program checks a folder that 012 published
    /// to, downloads and applies the update; then the rules it rests on.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// The example host's build output in the repository; its files are copied into a fresh app
        /// folder for each run.
        /// </summary>
        private static readonly string ExampleFolder = Path.Combine(TestPackage.RepositoryFolder, "007_RalbevioLannoRexUpdateController", "Controller", "Example", "bin", "Debug");
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "ControllerTests." + Guid.NewGuid().ToString("N"));

        public ControllerTests()
        {
            Directory.CreateDirectory(mRoot);
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        /// <summary>Publishes the given versions of the model test project to a folder; 1.2 targets only 1.1.</summary>
        private UpdateProject publishVersions(string publishDir, params Version[] versions)
        {
            // The caller owns the returned project and must dispose it.
            UpdateProject project = ProjectModelTests.newProject();
            project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = publishDir, IsActive = true });
            project.SaveUpdateProject(Path.Combine(mRoot, "project.aup"));
            foreach (Version version in versions)
            {
                // Targets are cleared for each version, so 1.1 has no targets and 1.2 targets only
                // 1.1, with the flag false.
                project.Targets.Clear();
                // Version equality compares every component, so only exactly 1.2 gets the target;
                // 1.2.0 would not.
                if (version == new Version(1, 2))
                {
                    project.Targets.Add(new TargetVersion(new Version(1, 1), false));
                }
                ProjectModelTests.publish(project, version);
            }
            return project;
        }

        private static string xdotool(string arguments)
        {
            string output;
            TestPackage.Xdotool(arguments, out output);
            return output;
        }

        /// <summary>Runs the example host; the user closes the engine's summary of each update applied.</summary>
        private static string runExample(string appDir, int updates, params string[] args)
        {
            // Each argument is wrapped in double quotes, so paths with spaces survive; an argument
            // containing a quote would not.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(appDir, "Ralbevio.LannoRex.Update.Controller.Example.exe") + "\" \"" + string.Join("\" \"", args) + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            StringBuilder output = new StringBuilder();
            using (Process process = Process.Start(startInfo))
            {
                // Output lines arrive on another thread, hence the lock; the null line at end of
                // stream appends an empty line.
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                for (int i = 0; i < updates; i++)
                {
                    // --sync blocks until a visible summary window appears; the first window id
                    // listed is the one being closed.
                    string summary = xdotool("search --sync --onlyvisible --name \"^Update complete$\"").Split('\n')[0];
                    // The next update's summary comes only once this one is gone; a click the button missed is given again.
                    Stopwatch clock = Stopwatch.StartNew();
                    // Loops while that window is still listed; every 20th pass, about every 2
                    // seconds, clicks 5 pixels into the window named Close.
                    for (int wait = 0; xdotool("search --onlyvisible --name \"^Update complete$\"").Contains(summary); wait++)
                    {
                        Assert.True(clock.Elapsed < TimeSpan.FromMinutes(2), "The engine's summary did not close.");
                        if (wait % 20 == 0)
                            xdotool("search --onlyvisible --name \"^Close$\" mousemove --window %1 5 5 click 1");
                        Thread.Sleep(100);
                    }
                }
                // Allows 60 seconds to exit; the second, untimed WaitForExit waits until the
                // redirected output has been fully read.
                Assert.True(process.WaitForExit(60000), "The example host did not end.");
                process.WaitForExit();
            }
            // Locked so no late output line is appended while the text is read.
            lock (output) return output.ToString();
        }

        [Fact]
        public void ExampleHostFindsDownloadsAndAppliesTheChainOfPublishedUpdates()
        {
            string publishDir = Path.Combine(mRoot, "published"), appDir = Path.Combine(mRoot, "app"), keyFile = Path.Combine(mRoot, "key.xml");
            UpdateProject project = publishVersions(publishDir, new Version(1, 1), new Version(1, 2));
            try
            {
                // The host gets the project's public key through this file to check packages.
                File.WriteAllText(keyFile, project.PublicKey);
                Directory.CreateDirectory(appDir);
                foreach (string file in Directory.GetFiles(ExampleFolder))
                {
                    File.Copy(file, Path.Combine(appDir, Path.GetFileName(file)));
                }

                // Installed version 1.0 with folder, id and key: the chain is 1.1 then 1.2, so two
                // summaries must be closed.
                string output = runExample(appDir, 2, publishDir, project.ApplicationId.ToString(), keyFile, "1.0");
                Assert.Contains("Update found: 1.2", output);
                Assert.Contains("Downloaded 100%", output);
                Assert.Contains("Applying the update.", output);
                // Besides the copied files, only the data and logs folders were created.
                Assert.Equal(new[] { "data", "logs" }, Directory.GetDirectories(appDir).Select(Path.GetFileName).OrderBy(n => n));

                // A second run at 1.2 applies nothing, so no summary is expected, and it reports
                // the last update's result.
                output = runExample(appDir, 0, publishDir, project.ApplicationId.ToString(), keyFile, "1.2");
                Assert.Contains("Last update: 1.2 SUCCESS", output);
                Assert.Contains("No update.", output);
            }
            finally
            {
                project.Dispose();
            }
        }

        private static UpdateInformation update(string version, bool allowChaining, params string[] targets)
        {
            // Builds one update: a "+" ends a target to set its flag, so "1.5+" gives target 1.5
            // with true.
            UpdateInformation update = new UpdateInformation(new Version(version)) { AllowChaining = allowChaining };
            foreach (string target in targets)
            {
                update.Targets.Add(new KeyValuePair<Version, bool>(new Version(target.TrimEnd('+')), target.EndsWith("+")));
            }
            return update;
        }

        [Fact]
        public void TheOfferedUpdateTargetsTheInstalledVersionAndChainsGoUpInOrder()
        {
            // Marked as a test update, which is offered only when tests are allowed; its target
            // 0.0+ covers every version.
            UpdateInformation test = update("3.0", true, "0.0+");
            test.IsTest = true;
            List<UpdateInformation> updates = new List<UpdateInformation> { update("1.1", true, "1.0"), update("1.2", true, "1.1"),
                update("1.3", false, "1.2"), update("2.0", true, "1.5+"), test };

            // Joins the versions of the selected chain with spaces, so an empty chain gives "".
            Func<string, bool, bool, string> chain = (current, autoChaining, tests) =>
                string.Join(" ", UpdateController.SelectChain(updates, new Version(current), autoChaining, tests).Select(u => u.Version));
            // Without chaining, 1.0 is offered only the update that targets it exactly.
            Assert.Equal("1.1", chain("1.0", false, false));
            // 1.0.5 matches no exact target and is below the 1.5+ target, so nothing is offered.
            Assert.Equal("", chain("1.0.5", false, false));
            // 1.7 is at or above 1.5, so the "1.5+" target of 2.0 covers it.
            Assert.Equal("2.0", chain("1.7", false, false));
            // Chaining goes 1.1 then 1.2 and stops before 1.3, which does not allow chaining.
            Assert.Equal("1.1 1.2", chain("1.0", true, false));
            // Starting at 1.2, the non-chaining 1.3 is still offered as the only step.
            Assert.Equal("1.3", chain("1.2", true, false));
            // With tests allowed, the test update 3.0 alone is offered to 1.0.
            Assert.Equal("3.0", chain("1.0", false, true));
            // Although its 1.5+ target covers 2.0, update 2.0 is not offered to 2.0 itself, so
            // only newer versions count.
            Assert.Equal("", chain("2.0", true, false));
        }

        [Fact]
        public void AnAlteredPackageIsRefusedAndCheckErrorsAndNoUpdateAreReported()
        {
            // With no context, completion events run on thread-pool threads instead of waiting for
            // a message loop this test does not pump.
            SynchronizationContext.SetSynchronizationContext(null);
            string publishDir = Path.Combine(mRoot, "published");
            UpdateProject project = publishVersions(publishDir, new Version(1, 1));
            try
            {
                UpdateController controller = new UpdateController { ApplicationId = project.ApplicationId, PublicKeyToken = project.PublicKey, UpdateLocation = publishDir };
                CheckForUpdateCompletedEventArgs checkResult = null;
                AsyncCompletedEventArgs downloadResult = null;
                // One auto-reset handle serves both events; each WaitOne consumes exactly one
                // completion.
                AutoResetEvent done = new AutoResetEvent(false);
                controller.CheckForUpdateCompleted += (s, e) => { checkResult = e; done.Set(); };
                controller.DownloadUpdateCompleted += (s, e) => { downloadResult = e; done.Set(); };

                // The installed version is already the published one, so the check finds nothing
                // and CurrentUpdate stays null.
                controller.Version = new Version(1, 1);
                controller.CheckForUpdateAsync();
                Assert.True(done.WaitOne(30000));
                Assert.False(checkResult.Result);
                Assert.Null(controller.CurrentUpdate);

                controller.Version = new Version(1, 0);
                controller.CheckForUpdateAsync();
                Assert.True(done.WaitOne(30000));
                Assert.True(checkResult.Result);
                string package = Path.Combine(publishDir, "1.1.zip");
                byte[] bytes = File.ReadAllBytes(package);
                // Flipping one bit in the middle of the package, after the check, keeps it listed
                // but makes its content fail validation.
                bytes[bytes.Length / 2] ^= 1;
                File.WriteAllBytes(package, bytes);
                controller.DownloadUpdateAsync();
                Assert.True(done.WaitOne(30000));
                Assert.IsType<ValidationException>(downloadResult.Error);
                Assert.False(controller.CurrentUpdate.IsDownloaded);
                // An update that failed to download cannot be applied.
                Assert.Throws<InvalidOperationException>(() => controller.ApplyUpdate(ApplyUpdateOptions.KeepOpen));

                // A folder that does not exist makes the check fail with an IOException.
                controller.UpdateLocation = Path.Combine(mRoot, "missing");
                controller.CheckForUpdateAsync();
                Assert.True(done.WaitOne(30000));
                Assert.IsAssignableFrom<IOException>(checkResult.Error);
            }
            finally
            {
                project.Dispose();
            }
        }

        [Fact]
        public void TheWpfDisplaysCoreChecksThenDownloadsAndIsReadyToApply()
        {
            // As 003's UpdateDisplay drives it; its states map by number onto the WPF UpdateState.
            SynchronizationContext.SetSynchronizationContext(null);
            UpdateProject project = publishVersions(Path.Combine(mRoot, "published"), new Version(1, 1));
            try
            {
                ControllerUICore core = new ControllerUICore();
                core.UpdateController = new UpdateController { ApplicationId = project.ApplicationId, PublicKeyToken = project.PublicKey,
                    UpdateLocation = Path.Combine(mRoot, "missing") };
                List<ControllerUIState> states = new List<ControllerUIState>();
                AutoResetEvent changed = new AutoResetEvent(false);
                // Only State changes are recorded, under the lock, but any property change sets
                // the handle so the loops re-test their conditions.
                core.PropertyChanged += (s, e) => { lock (states) if (e.PropertyName == "State") states.Add(core.State); changed.Set(); };

                core.StartCheck();
                // The first check points at a missing folder, so it waits until an error is
                // reported.
                while (core.LastError == null)
                {
                    Assert.True(changed.WaitOne(30000));
                }
                // After the error the state remains Checking, and the long text is the error text
                // meant for a UI.
                Assert.Equal(ControllerUIState.Checking, core.State);
                Assert.Equal(Resources.ControllerDisplay_LongText_ErrorWithUI, ControllerDisplay.GetLongText(core, true, null, null));

                core.UpdateController.UpdateLocation = Path.Combine(mRoot, "published");
                core.StartCheck();
                // Waits until the download is ready to apply, or stops early on an error, which
                // the next line rejects.
                while (core.State != ControllerUIState.ReadyToApply && core.LastError == null)
                {
                    Assert.True(changed.WaitOne(30000));
                }
                Assert.Null(core.LastError);
                // The states are compared as numbers, in order; the last one, 4, is ReadyToApply,
                // as the loop above requires.
                lock (states) Assert.Equal(new[] { 1, 3, 4 }, states.Select(state => (int)state));
                Assert.Equal(new Version(1, 1), core.CurrentUpdate.Version);
                // Every byte of the package has been downloaded.
                Assert.Equal(core.TotalBytes, core.BytesDownloaded);
            }
            finally
            {
                project.Dispose();
            }
        }
    }
}
