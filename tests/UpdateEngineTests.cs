using System;
using System.Collections.Generic;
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
    /// A custom action from a plug-in assembly (job E7): writes a file named after it into the
    /// application folder, removes it on rollback, fails when told to.
    /// </summary>
    public class RecordFileAction : UpdateAction
    {
        public string FileName { get; set; }
        public bool Fail { get; set; }

        public override void Execute(UpdateContext context)
        {
            if (Fail)
                throw new InvalidOperationException("Told to fail.");
            OnProgressChanged(new UpdateProgressChangedEventArgs(1, 2, "Writing " + FileName));
            File.WriteAllText(Path.Combine(context.ApplicationDirectory, context.ExpandSharedProperties(FileName)), "x");
        }

        public override void RollbackExecute(UpdateContext context)
        {
            File.Delete(Path.Combine(context.ApplicationDirectory, context.ExpandSharedProperties(FileName)));
        }
    }

    /// <summary>
    /// Jobs E1/E7: a package folder with update.xml written by the ActionSerializer (as the editor's
    /// build writes it), read and run through UpdateEngine the way 009's Program drives it.
    /// </summary>
    public class UpdateEngineTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));
        private readonly string mAppDir;
        private readonly string mPackageDir;

        public UpdateEngineTests()
        {
            mAppDir = Directory.CreateDirectory(Path.Combine(mRoot, "app")).FullName;
            mPackageDir = Directory.CreateDirectory(Path.Combine(mRoot, "package")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void RunsTheActionsSkipsOnAFalseConditionAndRunsASecondaryList()
        {
            var progress = new List<UpdateEngineProgressEventArgs>();
            UpdateEngine engine = ReadPackage(false, progress);
            engine.PerformUpdate();
            engine.CloseLog();

            Assert.Equal("SUCCESS", engine.ResultText);
            Assert.Equal(new[] { "four", "one-basic", "three" }, Array.ConvertAll(Directory.GetFiles(mAppDir), Path.GetFileName).OrderBy(n => n));
            Assert.Contains(progress, e => e.ProgressDescription == "Writing three");
            Assert.Equal(10000, progress[progress.Count - 1].ProgressValue);
            Assert.Contains("SUCCESS", File.ReadAllText(engine.LogFileName));
        }

        [Fact]
        public void AFailingActionRollsBackTheActionsBeforeIt()
        {
            UpdateEngine engine = ReadPackage(true, new List<UpdateEngineProgressEventArgs>());
            Assert.Throws<InvalidOperationException>(() => engine.PerformUpdate());
            engine.CloseLog();

            Assert.Empty(Directory.GetFiles(mAppDir));
            Assert.Equal("FAIL", engine.ResultText);
            Assert.True(engine.LoggedFailure);
        }

        private UpdateEngine ReadPackage(bool failAtEnd, List<UpdateEngineProgressEventArgs> progress)
        {
            string xml = Path.Combine(mPackageDir, "update.xml");
            var serializer = new ActionSerializer(null);
            using (XmlWriter writer = XmlWriter.Create(xml, ActionSerializer.CreateWriterSettings()))
            {
                writer.WriteStartElement("UpdateEngine");
                writer.WriteAttributeString("applicationID", "0123456789abcdef0123456789abcdef");
                writer.WriteAttributeString("version", "2.0");
                writer.WriteStartElement("Actions");
                serializer.Serialize(writer, new RecordFileAction { FileName = "one-$(Edition)" }, "Action", new ActionSerializationInfo(null, false, null));
                serializer.Serialize(writer, new RecordFileAction { FileName = "two" }, "Action", new ActionSerializationInfo(null, true, "$(Edition) == \"pro\""));
                serializer.Serialize(writer, new RunActionListAction { ListName = "Extra" }, "Action", new ActionSerializationInfo(null, false, null));
                serializer.Serialize(writer, new RecordFileAction { FileName = "four", Fail = failAtEnd }, "Action", new ActionSerializationInfo(null, true, "$(Edition) == 'basic'"));
                writer.WriteEndElement();
                writer.WriteStartElement("SecondaryActionLists");
                writer.WriteStartElement("ActionList");
                writer.WriteAttributeString("name", "Extra");
                serializer.Serialize(writer, new RecordFileAction { FileName = "three" }, "Action", new ActionSerializationInfo(null, false, null));
                writer.WriteEndDocument();
            }
            byte[] packageHash = { 1, 2, 3 };
            string sharedProperties = Path.Combine(mRoot, "shared.xml");
            File.WriteAllText(sharedProperties, "<SharedProperties packageHash='" + Convert.ToBase64String(packageHash) + "'><Property name='Edition'>basic</Property></SharedProperties>");

            var engine = new UpdateEngine(ApplicationSettings.Default);
            engine.ApplicationPath = mAppDir;
            engine.UpdatePackageLocation = mPackageDir;
            engine.ProgressChanged += (sender, e) => progress.Add(e);
            using (SHA1 sha1 = SHA1.Create())
                engine.ReadConfig(sha1.ComputeHash(File.ReadAllBytes(xml)), packageHash, sharedProperties);
            Assert.Equal(new Version(2, 0), engine.ReadUpdateVersion);
            return engine;
        }
    }
}
