/*
 * Exercises the project model the way the editor uses it. newProject builds a project with two
 * lists, and the tests save and reload it, load a file with an extra element added, collect broken
 * rules, and run the full build-and-publish task chain through publish. The publishing test then
 * does what the launcher and the Engine UI do: it extracts the engine from a published package,
 * runs it in a child process against a scratch app folder, and reads the published Director.Xml
 * back through UpdateDirectoryChecker. Each instance owns a unique temp root, created in the
 * constructor and deleted in Dispose, which holds the project files and the app, engine and
 * publish folders.
 */
extern alias launcher;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The project model as the editor drives it: a project saved,
    /// loaded and saved again; its broken rules; a signed package that the Engine UI applies; the
    /// package published to a folder with its Director.Xml, which the directory checker reads back.
    /// </summary>
    public class ProjectModelTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix keeps each instance's root apart, so the saved projects, publish folder
        /// and extracted engine of parallel tests never collide.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "ProjectModelTests." + Guid.NewGuid().ToString("N"));

        public ProjectModelTests()
        {
            Directory.CreateDirectory(mRoot);
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// A project whose main list creates "logs" and runs the list "Second", which creates "data"
        /// (and holds a skipped comment).
        /// </summary>
        internal static UpdateProject newProject()
        {
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            // ResetKeyPair gives the project a key pair. The reload test compares it after the
            // round trip, and the publishing test verifies the package signature with it.
            project.ResetKeyPair();
            project.ApplicationName = "Model test";
            project.CurrentPlainSummary = "Adds the logs and data folders.";
            // AddActionList appends a list, so the main list stays at index 0 with an empty name
            // and "Second" sits at index 1, the order the reload test asserts.
            ProjectActionList second = project.AddActionList();
            second.Name = "Second";
            // The order of actions matters. Index 0 creates logs and index 1 calls Second, and the
            // reload test puts its condition on index 1.
            add(project, project.ActionLists[0], new CreateFolderAction { TargetFolder = new TargetFolderInfo { SubPath = "logs" } }, "Logs folder");
            add(project, project.ActionLists[0], new RunActionListAction { ListName = "Second" }, null);
            add(project, second, new CreateFolderAction { TargetFolder = new TargetFolderInfo { SubPath = "data" } }, null);
            ActionBuilder comment = add(project, second, new CommentAction(), "Not built");
            // The skipped flag is set through the list's builder collection rather than on the
            // builder, and after reload it reads back as false then true.
            second.ActionBuilders.SetIsBuilderSkipped(comment, true);
            return project;
        }

        /// <summary>
        /// Wraps the action in a builder made for this project with the given description (null
        /// gives none), appends it to the list and returns it. Callers use the returned builder to
        /// set per-builder flags such as skipped or a condition.
        /// </summary>
        private static ActionBuilder add(UpdateProject project, ProjectActionList list, UpdateAction action, string description)
        {
            ActionBuilder builder = UpdateActionInfo.CreateBuilderForAction(action, project, description);
            list.ActionBuilders.Add(builder);
            return builder;
        }

        [Fact]
        public void SavedProjectLoadsBackAndSavesTheSameFile()
        {
            string first = Path.Combine(mRoot, "first.aup"), second = Path.Combine(mRoot, "second.aup");
            UpdateProject project = newProject();
            ProjectActionList main = project.ActionLists[0];
            // The use flag and the condition text are stored per builder in the collection. Index
            // 1 is the call to Second.
            main.ActionBuilders.SetUseCondition(main.ActionBuilders[1], true);
            main.ActionBuilders.SetCondition(main.ActionBuilders[1], "$(edition) = \"pro\"");
            // The targets are added as 1.0 then 0.9 and must reload in that order, not sorted.
            project.Targets.Add(new TargetVersion(new Version(1, 0), true));
            project.Targets.Add(new TargetVersion(new Version(0, 9), false));
            project.SaveUpdateProject(first);
            // A successful save clears the dirty flag.
            Assert.False(project.IsDirty);
            project.Dispose();

            UpdateProject loaded = UpdateProject.LoadUpdateProject(first, null);
            try
            {
                // The main list reloads with its empty name, followed by "Second".
                Assert.Equal(new[] { "", "Second" }, loaded.ActionLists.Select(l => l.Name));
                ActionBuilderCollection loadedMain = loaded.ActionLists[0].ActionBuilders, loadedSecond = loaded.ActionLists[1].ActionBuilders;
                Assert.Equal("logs", ((CreateFolderAction)loadedMain[0].Action).TargetFolder.SubPath);
                Assert.Equal("Logs folder", loadedMain[0].Description);
                Assert.Equal("$(edition) = \"pro\"", loadedMain.Condition(loadedMain[1]));
                Assert.True(loadedMain.UseCondition(loadedMain[1]));
                Assert.Equal(new[] { false, true }, loadedSecond.Select(b => loadedSecond.IsBuilderSkipped(b)));
                Assert.Equal(new[] { "1.0", "0.9" }, loaded.Targets.Select(t => t.Version.ToString()));
                // With no pass code set, the key pair comes back unchanged as plain text.
                Assert.Equal(project.KeyPair, loaded.KeyPair);
                Assert.False(loaded.IsDirty);
                // The reloaded project is saved to a second file so that its output can be
                // compared with the first save.
                loaded.SaveUpdateProject(second);
            }
            finally
            {
                loaded.Dispose();
            }
            // The whole file text is compared, so any value lost, reordered or reformatted between
            // load and save fails here.
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
        }

        [Fact]
        public void SavedProjectWithBuildOutputsButNoDirectorLoads()
        {
            string file = Path.Combine(mRoot, "outputs.aup");
            UpdateProject project = newProject();
            project.SaveUpdateProject(file);
            project.Dispose();
            // A file may keep the build outputs of older versions without the published director; it still loads.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<DynamicActionAssemblyReferences",
                "<VersionBuildOutputs><BuildOutput Version=\"1.0\">Built 1.0</BuildOutput></VersionBuildOutputs><DynamicActionAssemblyReferences"));

            // The added VersionBuildOutputs element sits before DynamicActionAssemblyReferences.
            // Loading must accept it and still give back both lists.
            UpdateProject loaded = UpdateProject.LoadUpdateProject(file, null);
            try
            {
                Assert.Equal(new[] { "", "Second" }, loaded.ActionLists.Select(l => l.Name));
            }
            finally
            {
                loaded.Dispose();
            }
        }

        [Fact]
        public void BrokenRulesAreListedInTheBrokenRulesText()
        {
            UpdateProject project = newProject();
            // Three rule breaks are set up: an empty application name, no publish location
            // (newProject adds none), and a second list also named "Second".
            project.ApplicationName = string.Empty;
            project.AddActionList().Name = "Second";
            // A further call to "Second" now points at a name that two lists share.
            project.ActionLists[0].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(new RunActionListAction { ListName = "Second" }, project, null));

            Assert.False(project.Validate());
            string text = project.CreateBrokenRulesText(false);
            // Splitting on Environment.NewLine lets each line be matched whole against the
            // IDataErrorInfo message for a property.
            string[] lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains(((IDataErrorInfo)project)["ApplicationName"], lines);
            Assert.Contains(((IDataErrorInfo)project)["PublishLocations"], lines);
            // Exactly one line may mention Second, so the shared name is reported once, not once
            // per list or per call.
            Assert.Single(lines, line => line.Contains("Second"));
        }

        [Fact]
        public void BuiltPackageIsSignedAppliedAndPublishedToAFolderThatTheCheckerReads()
        {
            // CreateDirectory returns the DirectoryInfo, whose FullName gives the absolute app
            // path that is passed to the engine.
            string appDir = Directory.CreateDirectory(Path.Combine(mRoot, "app")).FullName;
            string publishDir = Path.Combine(mRoot, "published");
            UpdateProject project = newProject();
            // There is one active folder location, so publish adds one prepare task and one
            // publish task.
            project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = publishDir, IsActive = true });
            // The project is saved before publishing, so it has a file for the final save task
            // that publish runs.
            project.SaveUpdateProject(Path.Combine(mRoot, "project.aup"));
            try
            {
                // The first publish writes version 1.1 to publishDir as 1.1.zip.
                BuiltUpdateInfo first = publish(project, new Version(1, 1));

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(project.PublicKey);
                    // The signature is checked over the raw bytes of the package file, hashed with
                    // SHA-1. It is decoded from base64 and verified with the project's public key
                    // loaded into the RSA provider.
                    Assert.True(rsa.VerifyData(File.ReadAllBytes(first.UpdateFilePath), new SHA1CryptoServiceProvider(), Convert.FromBase64String(first.Update.Signature)));
                }

                // As the launcher does: the engine files out of the package, then the engine in Simple mode (closing when done).
                string package = Path.Combine(publishDir, "1.1.zip"), engineDir = Path.Combine(mRoot, "engine");
                byte[] updateXmlHash;
                // The launcher-side PackageManager reads the published package and extracts the
                // engine files into engineDir.
                using (var packageManager = new launcher::Ralbevio.LannoRex.Update.UpdateLauncher.PackageManager(package))
                {
                    packageManager.GetStream("update.xml").Close();
                    packageManager.ExtractUICore(engineDir, out updateXmlHash);
                }
                // The arguments are the engine UI exe, the mode Simple, the app folder, the
                // package path, and AutoClose as an integer. The paths are quoted so spaces in the
                // temp path survive. UseShellExecute false starts the named executable directly.
                Process engine = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" Simple \"{1}\" \"{2}\" {3}",
                    Path.Combine(engineDir, "Ralbevio.LannoRex.Update.Engine.UI.exe"), appDir, package, (int)Ralbevio.LannoRex.Update.Engine.UI.ApplyUpdateOptions.AutoClose)) { UseShellExecute = false });
                // The engine gets up to two minutes. Waiting for it to exit also ensures its files
                // are released before Dispose deletes the root.
                Assert.True(engine.WaitForExit(120000));
                // Both folders exist, so the main list ran and so did its call into Second. Names
                // are sorted because GetDirectories gives no order.
                Assert.Equal(new[] { "data", "logs" }, Directory.GetDirectories(appDir).Select(Path.GetFileName).OrderBy(n => n));

                // The second version reports its progress through the ASP.NET reporting UI, which the build takes from the library.
                project.UseAspNetReportingUI = true;
                // The second publish adds 1.2 to the same folder, next to 1.1.
                publish(project, new Version(1, 2));
                using (var packageManager = new launcher::Ralbevio.LannoRex.Update.UpdateLauncher.PackageManager(Path.Combine(publishDir, "1.2.zip")))
                using (var reportingUI = new MemoryStream())
                {
                    // CustomUpdateUI.dll in the package must be byte for byte the assembly file
                    // that defines ProgressReportingUI, as the test process loaded it.
                    packageManager.GetStream("CustomUpdateUI.dll").CopyTo(reportingUI);
                    Assert.Equal(File.ReadAllBytes(typeof(Ralbevio.AspNet.ReportingUI.ProgressReportingUI).Assembly.Location), reportingUI.ToArray());
                }
                // After two publishes the folder holds both packages and a single Director.Xml.
                Assert.Equal(new[] { "1.1.zip", "1.2.zip", "Director.Xml" }, Directory.GetFiles(publishDir).Select(Path.GetFileName).OrderBy(n => n));

                using (UpdateDirectoryChecker checker = new UpdateDirectoryChecker())
                {
                    // The director is read straight from the folder path. Versions come back
                    // newest first, whatever order they were published in.
                    checker.DownloadDirector(publishDir, project.ApplicationId, null, null, null, true);
                    Assert.Equal(new[] { new Version(1, 2), new Version(1, 1) }, checker.Directory.UpdateVersions);
                    // The 1.1 signature is kept unchanged in the director after the second
                    // publish.
                    Assert.Equal(first.Update.Signature, checker.Directory.GetUpdate(new Version(1, 1)).Signature);
                    Assert.Equal(project.ApplicationId, checker.Directory.GlobalData.ApplicationId);

                    // One event per update.
                    CountdownEvent checkedUpdates = new CountdownEvent(2);
                    // Each completion event signals once. The count of 2 matches the two updates,
                    // and Wait returns false if fewer arrive within 30 seconds.
                    checker.DirectoryUpdateCheckCompleted += delegate { checkedUpdates.Signal(); };
                    checker.BeginCheckUpdates(publishDir, project.ApplicationId, null, null, null, true);
                    Assert.True(checkedUpdates.Wait(30000));
                    // The states are listed in the director's order, and both packages must check
                    // as Good.
                    Assert.Equal(new[] { PublishedUpdateState.Good, PublishedUpdateState.Good }, checker.UpdateStates.ToArray());
                }
            }
            finally
            {
                // The finally block runs even when an assertion fails, so the project is disposed
                // and the engine's record is removed in every case.
                project.Dispose();
                // The engine recorded its result for this application.
                TestPackage.DeleteLastUpdate(project.ApplicationId);
            }
        }

        /// <summary>
        /// The publish run of the build wizard for one folder: build, prepare, publish, save.
        /// </summary>
        internal static BuiltUpdateInfo publish(UpdateProject project, Version version)
        {
            // The dictionary is the state the tasks share. UpdateVersion goes in, and the
            // BuiltUpdateInfo read back at the end is expected under its own key once the build
            // task has run.
            var properties = new Dictionary<object, object> { { "UpdateVersion", version } };
            // The tasks follow the wizard's order: one build, then prepare and publish for each
            // location, then one save of the project.
            var tasks = new List<BackgroundTask> { new BuildUpdateTask(null, ForceElevationMode.Default) };
            foreach (PublishLocation location in project.PublishLocations)
            {
                tasks.Add(new PreparePublishLocationTask(location));
                tasks.Add(new PublishUpdateTask(location));
            }
            tasks.Add(new PublishAupTask());

            var manager = new BackgroundThreadManager();
            var log = new BackgroundTaskLogger(null);
            foreach (BackgroundTask task in tasks)
            {
                // Tasks run one at a time with the same manager, properties and logger. The first
                // failure stops the test, with the task name, its error and the log text in the
                // message.
                task.PerformNonInteractive(manager, project, properties, log);
                Assert.True(task.Error == null, task.Name + ": " + task.Error + Environment.NewLine + log.GetText());
                Assert.Equal(BackgroundTaskState.Complete, task.State);
            }
            // The cast throws if no BuiltUpdateInfo was stored under that key.
            return (BuiltUpdateInfo)properties["BuiltUpdateInfo"];
        }
    }
}
