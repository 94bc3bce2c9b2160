/*
 * Builds an update.xml in a temporary package folder by serializing built-in actions, two named
 * secondary lists and a plug-in action, then loads it into UpdateEngine together with a
 * shared-properties file. The test then checks what running it does to a temporary application
 * folder. The actions chain through shared properties: Edition starts as basic and is set to pro.
 * The pro value then decides which conditional actions run and fills both the app.config value and
 * the restart question. LibVersion and File supply the file names the custom action writes.
 * Snapshot reduces the resulting folder to one ordered string, so the whole outcome is asserted at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// A custom action from a plug-in assembly: writes a file named after it into the
    /// application folder, removes it on rollback.
    /// </summary>
    public class RecordFileAction : UpdateAction
    {
        public string FileName { get; set; }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(1, 2, "Writing " + FileName));
            // $(Name) references in FileName are expanded through the context's shared properties,
            // so "$(File).seen" becomes "app.config.seen".
            File.WriteAllText(Path.Combine(context.ApplicationDirectory, context.ExpandSharedProperties(FileName)), "x");
        }

        public override void RollbackExecute(UpdateContext context)
        {
            // Rollback expands the name the same way, so it deletes the exact file Execute wrote.
            File.Delete(Path.Combine(context.ApplicationDirectory, context.ExpandSharedProperties(FileName)));
        }
    }

    /// <summary>
    /// An update.xml with built-in actions and a custom action, written by
    /// the ActionSerializer as the editor's build writes it, read and run through UpdateEngine the way
    /// 009's Program drives it.
    /// </summary>
    public class UpdateEngineTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));
        private readonly string mAppDir;
        private readonly string mPackageDir;
        private readonly List<UpdateEngineProgressEventArgs> mProgress = new List<UpdateEngineProgressEventArgs>();
        private readonly List<string> mQuestions = new List<string>();

        public UpdateEngineTests()
        {
            // FullName gives an absolute path, which Snapshot strips from each entry by length.
            mAppDir = Directory.CreateDirectory(Path.Combine(mRoot, "app")).FullName;
            mPackageDir = Directory.CreateDirectory(Path.Combine(mRoot, "package")).FullName;
            // The edition setting starts as basic. SetXmlNodeTextAction must turn it into pro.
            File.WriteAllText(Path.Combine(mAppDir, "app.config"), "<configuration>\n  <appSettings>\n    <add key=\"edition\" value=\"basic\" />\n  </appSettings>\n</configuration>");
            File.WriteAllText(Path.Combine(mAppDir, "readme.txt"), "old notes");
            // The xUnit assembly is copied because it carries a real file version for
            // ReadFileVersionAction to read. The expected version is taken from the same file.
            File.Copy(typeof(Assert).Assembly.Location, Path.Combine(mPackageDir, "lib.bin"));
            File.WriteAllText(Path.Combine(mPackageDir, "notes.txt"), "new notes");
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void TheActionsChangeTheApplicationFolder()
        {
            UpdateEngine engine = ReadPackage();
            engine.PerformUpdate();
            engine.PerformPostUpdateTasks();
            engine.CloseLog();

            FileVersionInfo version = FileVersionInfo.GetVersionInfo(Path.Combine(mPackageDir, "lib.bin"));
            // Builds the same four-part version string that LibVersion holds after
            // ReadFileVersionAction, so the expected lib-<version>.txt name matches.
            string libVersion = new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart).ToString();
            Assert.Equal("SUCCESS", engine.ResultText);
            // Traced: readme.txt survives because the delete's condition needs Edition basic, but
            // Edition is pro by then. lib-<version>.txt comes from the Extra list, whose condition
            // is true for pro. app.config.seen comes from iterating the single *.config match.
            Assert.Equal("/app.config /app.config.seen /bin/ /bin/lib.dll /done /lib-" + libVersion + ".txt /readme.txt", Snapshot());
            Assert.Equal("new notes", File.ReadAllText(Path.Combine(mAppDir, "readme.txt")));
            Assert.Contains("value=\"pro\"", File.ReadAllText(Path.Combine(mAppDir, "app.config")));
            // Set by PreventApplicationRestartAction.
            Assert.True(engine.SuppressRestart);
            // The message was expanded with Edition pro before it was asked. The handler answers
            // no.
            Assert.Equal(new[] { "Restart Windows for the pro edition?" }, mQuestions);
            // The copy reports its destination as the application folder combined with the
            // mapping's target as written in the action.
            Assert.Contains(mProgress, e => e.ProgressDescription == Path.Combine(mAppDir, @"bin\lib.dll"));
            Assert.Contains(mProgress, e => e.ProgressDescription == "Writing done");
            Assert.Equal(10000, mProgress[mProgress.Count - 1].ProgressValue);
        }

        /// <summary>The files and folders below the application folder.</summary>
        private string Snapshot()
        {
            // Ordinal ordering keeps the expected string independent of culture. Each entry loses
            // the application-folder prefix, gets forward slashes, and directories get a trailing
            // slash.
            return string.Join(" ", Directory.GetFileSystemEntries(mAppDir, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => p.Substring(mAppDir.Length).Replace('\\', '/') + (Directory.Exists(p) ? "/" : "")));
        }

        private UpdateEngine ReadPackage()
        {
            var copy = new FolderAction();
            copy.FileMappings.Add(new FileMappingInfo("lib.bin", @"bin\lib.dll"));
            copy.FileMappings.Add(new FileMappingInfo("notes.txt", "readme.txt"));
            var deleteReadme = new DeleteFilesAction();
            deleteReadme.FileNames.Add("readme.txt");
            string xml = Path.Combine(mPackageDir, "update.xml");
            var serializer = new ActionSerializer(null);
            // Used for every action written without a condition string.
            var always = new ActionSerializationInfo(null, false, null);
            using (XmlWriter writer = XmlWriter.Create(xml, ActionSerializer.CreateWriterSettings()))
            {
                writer.WriteStartElement("UpdateEngine");
                writer.WriteAttributeString("applicationID", "0123456789abcdef0123456789abcdef");
                writer.WriteAttributeString("version", "2.0");
                writer.WriteStartElement("Actions");
                serializer.Serialize(writer, copy, "Action", always);
                serializer.Serialize(writer, new SetSharedPropertyAction { PropertyName = "Edition", NewValue = "pro" }, "Action", always);
                serializer.Serialize(writer, new SetXmlNodeTextAction { FileName = "app.config", XPath = "//add[@key='edition']/@value", NewValue = "$(Edition)" }, "Action", always);
                serializer.Serialize(writer, new ReadFileVersionAction { FileName = @"bin\lib.dll", PropertyName = "LibVersion" }, "Action", always);
                // The delete is written with a condition, so it runs only if Edition is still
                // basic.
                serializer.Serialize(writer, deleteReadme, "Action", new ActionSerializationInfo(null, true, "$(Edition) == \"basic\""));
                serializer.Serialize(writer, new RunActionListAction { ListName = "Extra" }, "Action", new ActionSerializationInfo(null, true, "$(Edition) == 'pro'"));
                serializer.Serialize(writer, new FindFilesAction { SearchPattern = "*.config", SPForResults = "Configs" }, "Action", always);
                // Runs the PerFile list once for each entry FindFilesAction stored in Configs,
                // with the current entry in File.
                serializer.Serialize(writer, new IterateActionListAction { ActionListName = "PerFile", ListToIterate = "Configs", ItemSPName = "File" }, "Action", always);
                serializer.Serialize(writer, new PreventApplicationRestartAction(), "Action", always);
                serializer.Serialize(writer, new RestartWindowsAction { PromptUser = true, Message = "Restart Windows for the $(Edition) edition?" }, "Action", always);
                serializer.Serialize(writer, new RecordFileAction { FileName = "done" }, "Action", always);
                writer.WriteEndElement();
                writer.WriteStartElement("SecondaryActionLists");
                writer.WriteStartElement("ActionList");
                writer.WriteAttributeString("name", "Extra");
                serializer.Serialize(writer, new RecordFileAction { FileName = "lib-$(LibVersion).txt" }, "Action", always);
                writer.WriteEndElement();
                writer.WriteStartElement("ActionList");
                writer.WriteAttributeString("name", "PerFile");
                serializer.Serialize(writer, new RecordFileAction { FileName = "$(File).seen" }, "Action", always);
                // WriteEndDocument closes every element still open: this ActionList,
                // SecondaryActionLists and UpdateEngine.
                writer.WriteEndDocument();
            }
            // The same bytes are written into the shared-properties file and passed to ReadConfig,
            // so the two agree.
            byte[] packageHash = { 1, 2, 3 };
            string sharedProperties = Path.Combine(mRoot, "shared.xml");
            // Edition starts as basic here, before SetSharedPropertyAction changes it.
            File.WriteAllText(sharedProperties, "<SharedProperties packageHash='" + Convert.ToBase64String(packageHash) + "'><Property name='Edition'>basic</Property></SharedProperties>");

            var engine = new UpdateEngine(ApplicationSettings.Default);
            engine.ApplicationPath = mAppDir;
            engine.UpdatePackageLocation = mPackageDir;
            engine.ProgressChanged += (sender, e) => mProgress.Add(e);
            // Every question is recorded and answered no, so the restart prompt never leads to a
            // restart.
            engine.YesNoRequest += (sender, e) => { mQuestions.Add(e.Message); e.Response = false; };
            // The hash is computed only after the writer has been disposed, so it covers the
            // complete file.
            using (SHA1 sha1 = SHA1.Create())
                engine.ReadConfig(sha1.ComputeHash(File.ReadAllBytes(xml)), packageHash, sharedProperties);
            // The version attribute "2.0" written above is read back as the package version.
            Assert.Equal(new Version(2, 0), engine.ReadUpdateVersion);
            return engine;
        }
    }
}
