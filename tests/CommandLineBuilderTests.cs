/*
 * Builds updates from outside the editor. The end-to-end test saves an update project, writes a
 * small C# project whose AfterBuild target runs the BuildUpdate task, builds it with xbuild, then
 * reads the published directory and package back. The other tests call BuildUpdate in-process with
 * a recording BuildEngine and a shell script posing as LannoRexUpdateCmd.exe. The arguments the
 * script echoes are passed to CommandLineOptions.Parse, so what the task writes and what the
 * program reads are checked together. The location test changes process-wide state (current
 * folder, PATH, a local machine registry key) and puts it back in a finally block.
 */
extern alias launcher;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.LannoRexUpdateCmd;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MSBuild;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Building an update from the command line: the MSBuild task BuildUpdate (006) run by Mono's xbuild after a project's build, and
    /// the command-line builder LannoRexUpdateCmd it starts; then the task's command line as the
    /// program reads it, the version source and the order the task looks for the program in.
    /// </summary>
    public class CommandLineBuilderTests : IDisposable
    {
        /// <summary>
        /// Both paths point into the repository's Debug build output, so the MSBuild project and
        /// LannoRexUpdateCmd must be built before these tests run.
        /// </summary>
        private static readonly string TaskDll = Path.Combine(TestPackage.RepositoryFolder, "006_RalbevioLannoRexUpdateMSBuild", "bin", "Debug", "Ralbevio.LannoRex.Update.MSBuild.dll");
        private static readonly string CmdFolder = Path.Combine(TestPackage.RepositoryFolder, "006_RalbevioLannoRexUpdateMSBuild", "LannoRexUpdateCmd", "bin", "Debug");
        /// <summary>
        /// The default value of this key is the install's Library folder; the task looks for the
        /// program in the MakeUpdate folder beside it.
        /// </summary>
        private const string RegistryKey = "Software\\Microsoft\\.NETFramework\\v2.0.50727\\AssemblyFoldersEx\\Ralbevio.LannoRex.Update";
        /// <summary>
        /// Created at field initialisation, so the folder exists before any test body runs.
        /// </summary>
        private readonly string mRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CommandLineBuilderTests." + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// A saved project with a built-in action and a dynamic one.
        /// </summary>
        private UpdateProject saveProject(string fileName)
        {
            // The returned project is already disposed; callers only read its ApplicationId to
            // find its published directory.
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            project.ResetKeyPair();
            project.ApplicationName = "Command-line test";
            project.ActionLists[0].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(new CreateFolderAction { TargetFolder = new TargetFolderInfo { SubPath = "logs" } }, project, null));
            // A dynamic (code) action with the editor's template, compiled at build time.
            var code = (DynamicActionBuilder)UpdateActionInfo.CreateBuilderForAction(new DynamicAction { Language = DynamicActionLanguage.CSharp }, project, null);
            // Filling the template gives code to compile, which is why the built package is
            // expected to contain Ralbevio.LannoRex.Update.DynamicActions.CSharp.dll.
            code.ResetCode();
            project.ActionLists[0].ActionBuilders.Add(code);
            project.SaveUpdateProject(Path.Combine(mRoot, fileName));
            project.Dispose();
            return project;
        }

        /// <summary>
        /// Standard output is read to the end before WaitForExit, so a child that fills the pipe
        /// cannot block both sides; standard error is not redirected and goes straight to the
        /// console.
        /// </summary>
        private static int run(string fileName, string arguments, out string output)
        {
            var info = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Downloads the director published in the folder for the project's application id and
        /// returns the parsed directory after the checker is disposed.
        /// </summary>
        private static UpdateDirectory readDirector(UpdateProject project, string folder)
        {
            using (UpdateDirectoryChecker checker = new UpdateDirectoryChecker())
            {
                checker.DownloadDirector(folder, project.ApplicationId, null, null, null, true);
                return checker.Directory;
            }
        }

        [Fact]
        public void XbuildBuildsAndPublishesTheUpdateAfterTheBuildWithTheBuiltAssemblysVersion()
        {
            UpdateProject project = saveProject("app.aup");
            string publishDir = Path.Combine(mRoot, "published");
            File.WriteAllText(Path.Combine(mRoot, "App.cs"), "[assembly: System.Reflection.AssemblyVersion(\"2.3.4.5\")] public class App { }");
            File.WriteAllText(Path.Combine(mRoot, "summary.txt"), "Adds the logs folder.");
            // {0} is the publish folder, {1} the task assembly and {2} the program's folder. The
            // credentials travel as item metadata of the publish location, and TestOnly publishes
            // the update as a test update.
            File.WriteAllText(Path.Combine(mRoot, "App.csproj"), string.Format(@"<Project xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"" ToolsVersion=""4.0"" DefaultTargets=""Build"">
  <PropertyGroup>
    <OutputType>Library</OutputType>
    <AssemblyName>App</AssemblyName>
    <TargetFrameworkVersion>v4.5</TargetFrameworkVersion>
    <OutputPath>bin/</OutputPath>
    <UpdateProject>app.aup</UpdateProject>
  </PropertyGroup>
  <ItemGroup>
    <Compile Include=""App.cs"" />
    <PublishLocation Include=""{0}""><UserName>builder</UserName><Password>s3cret-pw</Password></PublishLocation>
  </ItemGroup>
  <Import Project=""$(MSBuildToolsPath)/Microsoft.CSharp.targets"" />
  <UsingTask TaskName=""Ralbevio.LannoRex.Update.MSBuild.BuildUpdate"" AssemblyFile=""{1}"" />
  <Target Name=""AfterBuild"">
    <BuildUpdate ProjectFile=""$(UpdateProject)"" UpdateVersionSource=""$(TargetPath)"" PublishLocations=""@(PublishLocation)"" SummaryFile=""summary.txt"" TestOnly=""true"" LannoRexUpdateCmdLocation=""{2}"" />
  </Target>
</Project>", publishDir, TaskDll, CmdFolder));

            string output;
            // The xbuild log is passed as the failure message so a broken build shows its own
            // output.
            Assert.True(0 == run("xbuild", "/nologo \"" + Path.Combine(mRoot, "App.csproj") + "\"", out output), output);
            // The logged command line masks the password, and the real password must not appear
            // anywhere in the output.
            Assert.Contains("/password:\"****\"", output);
            Assert.DoesNotContain("s3cret-pw", output);
            UpdateDirectoryUpdate update = readDirector(project, publishDir).GetUpdate(new Version(2, 3, 4, 5));
            Assert.True(update.IsTest);
            Assert.Equal("Adds the logs folder.", update.PlainSummaryText);
            // The package is named after the version; opening the dynamic action's DLL as a stream
            // fails the test if that entry is missing.
            using (var package = new launcher::Ralbevio.LannoRex.Update.UpdateLauncher.PackageManager(Path.Combine(publishDir, "2.3.4.5.zip")))
                package.GetStream("Ralbevio.LannoRex.Update.DynamicActions.CSharp.dll").Close();

            // The program alone (README): version 2.4 published to the same folder.
            Assert.True(0 == run("mono", string.Format("\"{0}\" \"{1}\" 2.4 /publish:\"{2}\"", Path.Combine(CmdFolder, "LannoRexUpdateCmd.exe"), Path.Combine(mRoot, "app.aup"), publishDir), out output), output);
            Assert.Equal(new[] { new Version(2, 4), new Version(2, 3, 4, 5) }, readDirector(project, publishDir).UpdateVersions);

            // A wrong project path and a file that is no project fail the build with the program's message.
            File.WriteAllText(Path.Combine(mRoot, "invalid.aup"), "no project");
            // /p:UpdateProject overrides the property set in App.csproj, so the same project file
            // is built against each bad update project.
            foreach (string projectFile in new[] { "missing.aup", "invalid.aup" })
            {
                Assert.True(0 != run("xbuild", "/nologo /p:UpdateProject=" + projectFile + " \"" + Path.Combine(mRoot, "App.csproj") + "\"", out output), output);
                // The expected texts are the .NET messages for a missing file and for XML that
                // does not parse, passed on by the program.
                string message = projectFile == "missing.aup" ? "Error: Could not find file" : "Error: Data at the root level is invalid";
                Assert.True(output.Contains("error : LannoRexUpdateCmd.exe failed with exit code 1.") && output.Contains(message), output);
            }
        }
    
        /// <summary>
        /// Collects what a task logs: errors as "error: ...", the rest as they come.
        /// </summary>
        private sealed class BuildEngine : IBuildEngine
        {
            public readonly List<string> Lines = new List<string>();
            public bool ContinueOnError { get { return false; } }
            public int LineNumberOfTaskNode { get { return 0; } }
            public int ColumnNumberOfTaskNode { get { return 0; } }
            public string ProjectFileOfTaskNode { get { return "test.proj"; } }
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
            public void LogCustomEvent(CustomBuildEventArgs e) { Lines.Add(e.Message); }
            public void LogErrorEvent(BuildErrorEventArgs e) { Lines.Add("error: " + e.Message); }
            public void LogMessageEvent(BuildMessageEventArgs e) { Lines.Add(e.Message); }
            public void LogWarningEvent(BuildWarningEventArgs e) { Lines.Add("warning: " + e.Message); }
        }

        /// <summary>
        /// A stand-in LannoRexUpdateCmd.exe in the folder (a shell script): it prints "arg:" and each
        /// argument it gets, one a line.
        /// </summary>
        private static string fakeTool(string folder)
        {
            string tool = Path.Combine(Directory.CreateDirectory(folder).FullName, "LannoRexUpdateCmd.exe");
            File.WriteAllText(tool, "#!/bin/sh\nfor a in \"$@\"; do echo \"arg:$a\"; done\n");
            string output;
            run("chmod", "+x \"" + tool + "\"", out output);
            return tool;
        }

        private static BuildUpdate newTask(BuildEngine engine, string location)
        {
            // The project path contains a space so every test also exercises the task's quoting.
            return new BuildUpdate { BuildEngine = engine, ProjectFile = "/projects/my app.aup", LannoRexUpdateCmdLocation = location };
        }

        /// <summary>
        /// The arguments the tool got.
        /// </summary>
        private static string[] toolArguments(BuildEngine engine)
        {
            return engine.Lines.Where(l => l.StartsWith("arg:")).Select(l => l.Substring(4)).ToArray();
        }

        /// <summary>
        /// Metadata is set only for non-null values, so a null user name or password leaves the
        /// metadata absent rather than empty.
        /// </summary>
        private static TaskItem location(string path, string userName, string password)
        {
            var item = new TaskItem(path);
            if (userName != null) item.SetMetadata("UserName", userName);
            if (password != null) item.SetMetadata("Password", password);
            return item;
        }

        [Fact]
        public void TheProgramReadsEveryOptionAsTheTaskWritesIt()
        {
            var engine = new BuildEngine();
            BuildUpdate task = newTask(engine, fakeTool(mRoot));
            task.UpdateVersionSource = "1.2";
            // The password holds a space, double quotes and a trailing backslash; under the usual
            // Windows argument rules a backslash before a closing quote escapes it, so this is the
            // hardest string to quote right.
            task.PublishLocations = new ITaskItem[] { location("/published/a b", "ann", "s3 \"cr3t\\"), location("ftp://127.0.0.1/b", null, null) };
            task.Silent = true;
            task.TargetType = "custom";
            task.CustomTargets = "1.0;1.1";
            task.OverrideElevationType = "Uac";
            task.SummaryFile = "/texts/summary.txt";
            task.CustomDataFile = "/texts/data.txt";
            task.TestOnly = true;
            task.ActionBaseDirectory = "/base dir/";
            Assert.True(task.Execute(), string.Join(Environment.NewLine, engine.Lines));
            // The password may appear only in the tool's echoed arguments, never in a line the
            // task logs itself.
            Assert.DoesNotContain(engine.Lines, l => l.Contains("cr3t") && !l.StartsWith("arg:"));

            // Parses exactly what the tool received, so this round trip checks the task's quoting
            // against the program's reading.
            CommandLineOptions options = CommandLineOptions.Parse(toolArguments(engine));
            Assert.Equal("/projects/my app.aup", options.ProjectFile);
            Assert.Equal(new Version(1, 2), options.Version);
            Assert.Equal(new[] { "/published/a b", "ftp://127.0.0.1/b" }, options.Locations.Select(l => l.RawUploadDirectory));
            // The second location has no metadata, so both its user name and password come back
            // null.
            Assert.Equal(new[] { "ann", null }, options.Locations.Select(l => l.GetUserName(null)));
            Assert.Equal(new[] { "s3 \"cr3t\\", null }, options.Locations.Select(l => l.GetPassword(null)));
            Assert.True(options.Silent);
            Assert.Equal(TargetType.Custom, options.TargetType);
            Assert.Equal(new[] { new Version(1, 0), new Version(1, 1) }, options.CustomTargets);
            Assert.Equal(ForceElevationMode.Uac, options.Elevation);
            Assert.Equal("/texts/summary.txt", options.SummaryFile);
            Assert.Equal("/texts/data.txt", options.CustomDataFile);
            Assert.True(options.IsTest);
            Assert.Equal("/base dir/", options.ActionBaseDirectory);

            // The other spellings of the target, the elevation and the availability.
            engine = new BuildEngine();
            // The location is a folder here, so the task finds LannoRexUpdateCmd.exe inside it. No
            // version source and no TestOnly are set, so the parsed Version is null and IsTest is
            // false.
            task = newTask(engine, mRoot);
            task.TargetType = "Last";
            task.OverrideElevationType = "Service";
            Assert.True(task.Execute());
            options = CommandLineOptions.Parse(toolArguments(engine));
            // "Service" maps to Service, while "None" below maps to NoElevation; "Last" and "All"
            // are capitalised where "custom" above was lower case.
            Assert.Equal(new object[] { TargetType.Last, ForceElevationMode.Service, false, null }, new object[] { options.TargetType, options.Elevation, options.IsTest, options.Version });
            // A fresh engine for each run keeps toolArguments from mixing two runs' output.
            task.BuildEngine = engine = new BuildEngine();
            task.TargetType = "All";
            task.OverrideElevationType = "None";
            Assert.True(task.Execute());
            options = CommandLineOptions.Parse(toolArguments(engine));
            Assert.Equal(new object[] { TargetType.All, ForceElevationMode.NoElevation }, new object[] { options.TargetType, options.Elevation });

            // A wrong command line: a user name before any location, a third argument, an empty custom list, no version.
            Assert.Throws<ArgumentException>(() => CommandLineOptions.Parse(new[] { "a.aup", "/username:ann" }));
            Assert.Throws<ArgumentException>(() => CommandLineOptions.Parse(new[] { "a.aup", "1.0", "b.aup" }));
            Assert.Throws<ArgumentException>(() => CommandLineOptions.Parse(new[] { "a.aup", "/targets:" }));
            Assert.Throws<ArgumentException>(() => CommandLineOptions.Parse(new[] { "a.aup", "one" }));
            Assert.Throws<ArgumentException>(() => CommandLineOptions.Parse(new string[0]));
        }

        [Fact]
        public void ALongErrorOutputOfTheProgramIsReadAndLogged()
        {
            // A program that writes about 100 KB to standard error, more than a pipe holds: the task
            // must read it while the program runs, finish, and log it.
            string tool = fakeTool(mRoot);
            File.WriteAllText(tool, "#!/bin/sh\ni=0\nwhile [ $i -lt 2000 ]; do echo \"warning $i: ..............................................\" >&2; i=$((i+1)); done\n");
            var engine = new BuildEngine();
            bool done = false;
            // Execute runs on a background thread so a deadlocked read shows up as a failed Join
            // after 60 seconds instead of hanging the test run; IsBackground lets the process exit
            // even if the thread is still blocked.
            var thread = new Thread(() => done = newTask(engine, tool).Execute()) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The task did not finish.");
            Assert.True(done, string.Join(Environment.NewLine, engine.Lines));
            // The first and last warnings must sit in one logged line, so the whole error output
            // is logged as a single message.
            Assert.Contains(engine.Lines, l => l.Contains("warning 0: ") && l.Contains("warning 1999: "));
        }

        [Fact]
        public void TheVersionComesFromAnAssemblyFileOrAVersionString()
        {
            var engine = new BuildEngine();
            BuildUpdate task = newTask(engine, fakeTool(mRoot));
            // The engine assembly is a real assembly file whose version can be read.
            string assembly = typeof(UpdateProject).Assembly.Location;
            task.UpdateVersionSource = assembly;
            Assert.True(task.Execute());
            // Index 0 is the project file and index 1 the version, so the assembly's version is
            // passed as a plain version string.
            Assert.Equal(AssemblyName.GetAssemblyName(assembly).Version.ToString(), toolArguments(engine)[1]);

            task.BuildEngine = engine = new BuildEngine();
            task.UpdateVersionSource = "3.1";
            Assert.True(task.Execute());
            Assert.Equal("3.1", toolArguments(engine)[1]);

            // A file that is no assembly and a text that is no version are refused; the source stays.
            Assert.IsType<BadImageFormatException>(Assert.Throws<ArgumentException>(() => task.UpdateVersionSource = Path.Combine(mRoot, "LannoRexUpdateCmd.exe")).InnerException);
            Assert.Throws<ArgumentException>(() => task.UpdateVersionSource = "three");
            Assert.Equal("3.1", task.UpdateVersionSource);
        }

        [Fact]
        public void TheProgramIsLookedForAtItsLocationThenBesideTheEditorThenInTheCurrentFolderThenOnThePath()
        {
            // Four copies of the fake tool; each is deleted in turn so the next one in the search
            // order is found.
            string given = fakeTool(Path.Combine(mRoot, "given")), editor = fakeTool(Path.Combine(mRoot, "install", "MakeUpdate"));
            string current = fakeTool(Path.Combine(mRoot, "current")), onPath = fakeTool(Path.Combine(mRoot, "path"));
            string oldCurrent = Environment.CurrentDirectory, oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.CurrentDirectory = Path.GetDirectoryName(current);
            // "/nowhere" comes first so the search must skip a PATH entry without the program.
            Environment.SetEnvironmentVariable("PATH", "/nowhere" + Path.PathSeparator + Path.GetDirectoryName(onPath));
            // Needs write access to the local machine registry; the key's default value points at
            // the Library folder next to MakeUpdate.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryKey))
                key.SetValue(null, Directory.CreateDirectory(Path.Combine(mRoot, "install", "Library")).FullName);
            try
            {
                // On success the task logs the command line as the tool path followed by a quoted
                // argument, and the path is cut off before ' "'. On failure the single logged
                // line, the error, is returned instead.
                Func<string, string> found = location =>
                {
                    var engine = new BuildEngine();
                    bool done = newTask(engine, location).Execute();
                    string line = engine.Lines.FirstOrDefault(l => l.Contains("LannoRexUpdateCmd.exe \""));
                    return done ? line.Substring(0, line.IndexOf(" \"")) : engine.Lines.Single();
                };
                Assert.Equal(given, found(given));
                // Giving the folder instead of the file finds the same program.
                Assert.Equal(given, found(Path.GetDirectoryName(given)));
                // The editor path is built from the registry folder plus "..", with no
                // normalising, so the expected path keeps the "..".
                Assert.Equal(Path.Combine(mRoot, "install", "Library", "..", "MakeUpdate", "LannoRexUpdateCmd.exe"), found(null));
                File.Delete(editor);
                Assert.Equal(current, found(null));
                File.Delete(current);
                Assert.Equal(onPath, found(null));
                File.Delete(onPath);
                // With no copy left anywhere, the task fails and logs only an error.
                Assert.StartsWith("error: ", found(null));
            }
            finally
            {
                // Runs even when an assertion fails, so the registry key, current folder and PATH
                // never stay changed for later tests.
                Registry.LocalMachine.DeleteSubKeyTree(RegistryKey);
                Environment.CurrentDirectory = oldCurrent;
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
        }
}
}
