using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Job E8: built-in actions run through their own Execute / RollbackExecute with an
    /// UpdateContext over a temporary application folder and package folder.
    /// </summary>
    public class BuiltInActionTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "lrtest-" + Guid.NewGuid().ToString("N"));
        private readonly string mApp;
        private readonly string mPackage;
        private readonly UpdateContext mContext;

        public BuiltInActionTests()
        {
            mApp = Directory.CreateDirectory(Path.Combine(mRoot, "app")).FullName;
            mPackage = Directory.CreateDirectory(Path.Combine(mRoot, "package")).FullName;
            mContext = new UpdateContext(UpdateState.ExecutingCritical, null, mApp, mPackage, null, new Hashtable());
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void FolderActionCopiesPackageFilesAndRollbackRestoresTheFolder()
        {
            File.WriteAllText(Path.Combine(mApp, "a.txt"), "old");
            File.WriteAllText(Path.Combine(mPackage, "f1"), "new");
            File.WriteAllText(Path.Combine(mPackage, "f2"), "added");
            var action = new FolderAction();
            action.FileMappings.Add(new FileMappingInfo("f1", "a.txt"));
            action.FileMappings.Add(new FileMappingInfo("f2", @"sub\deeper\b.txt"));

            action.Execute(mContext);
            Assert.Equal("new", File.ReadAllText(Path.Combine(mApp, "a.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(mApp, "sub", "deeper", "b.txt")));

            action.RollbackExecute(mContext);
            Assert.Equal("old", File.ReadAllText(Path.Combine(mApp, "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(mApp, "sub")));
        }

        [Fact]
        public void SharedPropertyIsExpandedInALaterActionsPath()
        {
            var set = new SetSharedPropertyAction { PropertyName = "PluginDir", NewValue = "plugins" };
            var create = new CreateFolderAction();
            create.TargetFolder.SubPath = @"$(PluginDir)\cache";

            set.Execute(mContext);
            create.Execute(mContext);
            Assert.True(Directory.Exists(Path.Combine(mApp, "plugins", "cache")));

            create.RollbackExecute(mContext);
            Assert.False(Directory.Exists(Path.Combine(mApp, "plugins")));
        }

        [Fact]
        public void XmlActionsEditAndReadTheSelectedNodesAndRollbackRestoresTheFile()
        {
            string config = Path.Combine(mApp, "app.config");
            string original = "<configuration>\n  <appSettings>\n    <add key=\"a\" value=\"1\" />\n  </appSettings>\n</configuration>";
            File.WriteAllText(config, original);
            mContext.SharedProperties["Version"] = "2.5";
            var insert = new InsertXmlElementAction { FileName = "app.config", XPath = "/configuration/appSettings", NewElementName = "add" };
            insert.NewAttributes.Add(new XmlAttributeInfo("key", "version", null));
            insert.NewAttributes.Add(new XmlAttributeInfo("value", "$(Version)", null));
            var readLast = new ReadXmlNodeTextAction { FileName = "app.config", XPath = "//add/@value", MultipleNodeBehavior = XmlMultipleNodeBehavior.ActOnLast, PropertyName = "Read" };

            insert.Execute(mContext);
            readLast.Execute(mContext);
            Assert.Equal("2.5", mContext.SharedProperties["Read"]);
            var document = new XmlDocument();
            document.Load(config);
            Assert.Equal(2, document.SelectNodes("/configuration/appSettings/add").Count);

            insert.RollbackExecute(mContext);
            Assert.Equal(original, File.ReadAllText(config));
        }

        [Fact]
        public void ReadFileVersionReadsTheFileOrAssemblyVersion()
        {
            string source = typeof(Assert).Assembly.Location;
            File.Copy(source, Path.Combine(mApp, "lib.dll"));
            var fileVersion = new ReadFileVersionAction { FileName = "lib.dll", PropertyName = "FileVersion" };
            var assemblyVersion = new ReadFileVersionAction { FileName = "lib.dll", GetAssemblyVersion = true, PropertyName = "AssemblyVersion" };

            fileVersion.Execute(mContext);
            assemblyVersion.Execute(mContext);

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(source);
            Assert.Equal(new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart).ToString(), mContext.SharedProperties["FileVersion"]);
            Assert.Equal(typeof(Assert).Assembly.GetName().Version.ToString(), mContext.SharedProperties["AssemblyVersion"]);
        }
    }
}
