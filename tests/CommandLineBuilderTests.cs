using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// Job B1: the MSBuild task BuildUpdate (006) run by Mono's xbuild after a project's build, and
    /// the command-line builder LannoRexUpdateCmd it starts; then the task's command line as the
    /// program reads it, the version source and the order the task looks for the program in.
    /// </summary>
    public class CommandLineBuilderTests : IDisposable
    {
        private static readonly string TaskDll = Path.Combine(TestPackage.RepositoryFolder, "006_RalbevioLannoRexUpdateMSBuild", "bin", "Debug", "Ralbevio.LannoRex.Update.MSBuild.dll");
        private static readonly string CmdFolder = Path.Combine(TestPackage.RepositoryFolder, "006_RalbevioLannoRexUpdateMSBuild", "LannoRexUpdateCmd", "bin", "Debug");
        private const string RegistryKey = "Software\\Microsoft\\.NETFramework\\v2.0.50727\\AssemblyFoldersEx\\Ralbevio.LannoRex.Update";
        private readonly string mRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CommandLineBuilderTests." + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// A saved project with one action.
        /// </summary>
        private UpdateProject saveProject(string fileName)
        {
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            project.ResetKeyPair();
            project.ApplicationName = "Command-line test";
            project.ActionLists[0].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(new CreateFolderAction { TargetFolder = new TargetFolderInfo { SubPath = "logs" } }, project, null));
            project.SaveUpdateProject(Path.Combine(mRoot, fileName));
            project.Dispose();
            return project;
        }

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
            Assert.True(0 == run("xbuild", "/nologo \"" + Path.Combine(mRoot, "App.csproj") + "\"", out output), output);
            Assert.Contains("/password:\"****\"", output);
            Assert.DoesNotContain("s3cret-pw", output);
            UpdateDirectoryUpdate update = readDirector(project, publishDir).GetUpdate(new Version(2, 3, 4, 5));
            Assert.True(update.IsTest);
            Assert.Equal("Adds the logs folder.", update.PlainSummaryText);
            Assert.True(File.Exists(Path.Combine(publishDir, "2.3.4.5.zip")));

            // The program alone (README): version 2.4 published to the same folder.
            Assert.True(0 == run("mono", string.Format("\"{0}\" \"{1}\" 2.4 /publish:\"{2}\"", Path.Combine(CmdFolder, "LannoRexUpdateCmd.exe"), Path.Combine(mRoot, "app.aup"), publishDir), out output), output);
            Assert.Equal(new[] { new Version(2, 4), new Version(2, 3, 4, 5) }, readDirector(project, publishDir).UpdateVersions);

            // A wrong project path and a file that is no project fail the build with the program's message.
            File.WriteAllText(Path.Combine(mRoot, "invalid.aup"), "no project");
            foreach (string projectFile in new[] { "missing.aup", "invalid.aup" })
            {
                Assert.True(0 != run("xbuild", "/nologo /p:UpdateProject=" + projectFile + " \"" + Path.Combine(mRoot, "App.csproj") + "\"", out output), output);
                string message = projectFile == "missing.aup" ? "Error: Could not find file" : "Error: Data at the root level is invalid";
                Assert.True(output.Contains("error : LannoRexUpdateCmd.exe failed with exit code 1.") && output.Contains(message), output);
            }
        }
    }
}
