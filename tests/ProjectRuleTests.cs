/*
 * Checks rules of the project file and of Director.Xml. saveNewProject writes a fresh project with
 * a new key pair, an optional pass code and a German summary. The tests reload it twice: once
 * after its builder version is rewritten to an earlier one, to drive the conversion callback, and
 * once to open the encrypted key pair. A Director.Xml built in memory is validated against the
 * schema embedded in the MakeUpdate assembly and reloaded with one version element duplicated. A
 * list that calls itself is built with and without a condition. Each instance works in its own
 * temp root, made in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Rules of the project file and of Director.Xml: an older project file is converted after a
    /// backup, a key pair with a pass code is kept encrypted, Director.Xml reads back what was
    /// written (and what its schema allows), and a list that calls itself stops a build.
    /// </summary>
    public class ProjectRuleTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "ProjectRuleTests." + Guid.NewGuid().ToString("N"));

        public ProjectRuleTests()
        {
            Directory.CreateDirectory(mRoot);
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// Always writes project.aup in the root, so a test calls this at most once. A null
        /// password leaves the key pair unencrypted. The German language and summary give the
        /// conversion test content to confirm after loading.
        /// </summary>
        private string saveNewProject(string password)
        {
            string fileName = Path.Combine(mRoot, "project.aup");
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            project.ResetKeyPair();
            project.KeyPairPassword = password;
            project.ExtraLanguages.Add(CultureInfo.GetCultureInfo("de"));
            project.TranslatedPlainSummaryTexts["de"] = "Neue Ordner";
            project.SaveUpdateProject(fileName);
            project.Dispose();
            return fileName;
        }

        [Fact]
        public void FileOfAnEarlierVersionIsConvertedOnlyWhenTheCallbackAgreesAndAfterABackup()
        {
            string fileName = saveNewProject(null);
            // Swapping the builder version attribute makes the file look as if an earlier builder
            // saved it.
            string earlier = File.ReadAllText(fileName).Replace("BuilderVersion=\"6.0.0.113\"", "BuilderVersion=\"5.2.0.7\"");
            File.WriteAllText(fileName, earlier);

            // A callback that returns false cancels the load with LoadCanceledException, and the
            // next line checks that the file on disk was left as it was.
            Assert.Throws<LoadCanceledException>(() => UpdateProject.LoadUpdateProject(fileName, null, (version, willConvert, file, backup) => false));
            Assert.Equal(earlier, File.ReadAllText(fileName));

            var calls = new List<object[]>();
            // The callback receives the version read from the file, whether the file will be
            // converted, the file name and the backup path. Returning true lets the conversion go
            // ahead.
            UpdateProject project = UpdateProject.LoadUpdateProject(fileName, null, (version, willConvert, file, backup) =>
            {
                calls.Add(new object[] { version, willConvert, file, backup });
                return true;
            });
            Assert.Equal("Neue Ordner", project.TranslatedPlainSummaryTexts["de"]);
            project.Dispose();

            // The callback is called exactly once, with the earlier version parsed as a four-part
            // Version, willConvert true, and a backup that holds the earlier text.
            object[] call = Assert.Single(calls);
            Assert.Equal(new Version(5, 2, 0, 7), call[0]);
            Assert.True((bool)call[1]);
            Assert.Equal(earlier, File.ReadAllText((string)call[3]));
            // After conversion the file on disk carries the current builder version again.
            Assert.Contains("BuilderVersion=\"6.0.0.113\"", File.ReadAllText(fileName));

            calls.Clear();
            // A third load of the converted file still calls the callback once, but with
            // willConvert false because nothing is left to convert.
            UpdateProject.LoadUpdateProject(fileName, null, (version, willConvert, file, backup) => { calls.Add(new object[] { willConvert }); return true; }).Dispose();
            Assert.False((bool)Assert.Single(calls)[0]);
        }

        [Fact]
        public void KeyPairWithAPassCodeIsStoredEncryptedAndOpensOnlyWithThePassCode()
        {
            string fileName = saveNewProject("pass code");
            // With a pass code, the plain RSA XML root never appears in the saved text.
            Assert.DoesNotContain("RSAKeyValue", File.ReadAllText(fileName));

            UpdateProject project = UpdateProject.LoadUpdateProject(fileName, null);
            try
            {
                Assert.True(project.KeyPairPasswordNeeded);
                // When loaded without the pass code, KeyPair stays null and the needed flag stays
                // set until a decrypt succeeds.
                Assert.Null(project.KeyPair);

                project.KeyPairPassword = "wrong";
                // A wrong pass code returns false and leaves the flag set; it does not throw.
                Assert.False(project.DecryptKeyPair());
                Assert.True(project.KeyPairPasswordNeeded);

                project.KeyPairPassword = "pass code";
                Assert.True(project.DecryptKeyPair());
                Assert.False(project.KeyPairPasswordNeeded);
                // After decryption KeyPair is RSA key XML that includes the private D element.
                Assert.StartsWith("<RSAKeyValue>", project.KeyPair);
                Assert.Contains("<D>", project.KeyPair);
            }
            finally
            {
                project.Dispose();
            }

            // Passing the pass code to the load decrypts during loading, so no flag is left set
            // and PublicKey is available.
            project = UpdateProject.LoadUpdateProject(fileName, null, "pass code");
            Assert.False(project.KeyPairPasswordNeeded);
            Assert.NotNull(project.PublicKey);
            project.Dispose();
        }

        [Fact]
        public void DirectorXmlReadsBackItsUpdatesNewestFirstWithoutDuplicates()
        {
            var data = new UpdateDirectoryGlobalData(Guid.NewGuid(), "Up to date.",
                new[] { new TranslatedTextItem(CultureInfo.GetCultureInfo("de"), "Aktuell.") }, null, null);
            UpdateDirectory directory = UpdateDirectory.CreateNew(data);
            var release = new UpdateDirectoryUpdate(new Version(1, 1), "Fixes", new[] { new TranslatedTextItem(CultureInfo.GetCultureInfo("de"), "Korrekturen") },
                "{\\rtf1 Fixes}", null, "custom", new[] { TargetVersion.AllVersions }, false, true, ForceElevationMode.Uac,
                new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), "c2lnbmF0dXJl", 1234, "aGFzaA==", default(AccessMode), null);
            var test = new UpdateDirectoryUpdate(new Version(1, 2), "Beta", null, null, null, null,
                new[] { new TargetVersion(new Version(1, 1), false), new TargetVersion(new Version(1, 0), true) }, true, false, ForceElevationMode.Default,
                new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc), "c2ln", 99, "aA==", default(AccessMode), null);
            // 1.1 is added before 1.2 but is read back second, which shows that the order is
            // newest first and not insertion order.
            directory.AddOrReplaceUpdate(release);
            directory.AddOrReplaceUpdate(test);

            string xml;
            using (var stream = new MemoryStream())
            {
                directory.Save(stream, false);
                // The saved bytes are decoded as UTF-8. A byte-order mark, if one was written,
                // survives GetString and is stripped in validate.
                xml = Encoding.UTF8.GetString(stream.ToArray());
            }
            validate(xml);

            // A version listed twice is read once.
            int versionsStart = xml.IndexOf("<Version ");
            // Copies the first Version element, from the first "<Version " to the end of the first
            // "</Version>", and inserts the copy just before the original. For example, an element
            // of 100 characters starting at 200 is copied in at 200 and the original moves to 300.
            // This needs the first closing tag to belong to that element.
            string duplicated = xml.Insert(versionsStart, xml.Substring(versionsStart, xml.IndexOf("</Version>") + "</Version>".Length - versionsStart));
            UpdateDirectory loaded = UpdateDirectory.Load(new MemoryStream(Encoding.UTF8.GetBytes(duplicated)));

            // Only two versions come back, newest first, so the duplicated element is read once.
            Assert.Equal(new[] { new Version(1, 2), new Version(1, 1) }, loaded.UpdateVersions);
            Assert.True(loaded.GlobalData == data);
            foreach (UpdateDirectoryUpdate update in new[] { release, test })
            {
                UpdateDirectoryUpdate read = loaded.GetUpdate(update.Version);
                // Both the fixed and the changeable data must match, and the posted date is
                // compared on its own beyond those checks.
                Assert.True(UpdateDirectoryUpdate.UpdatesMatchFixedData(update, read));
                Assert.True(UpdateDirectoryUpdate.UpdatesMatchChangableData(update, read));
                Assert.Equal(update.PostedDateUtc, read.PostedDateUtc);
            }
        }

        /// <summary>Checks Director.Xml against the schema the project loader reads old directors with.</summary>
        private static void validate(string xml)
        {
            // With schema validation and no ValidationEventHandler attached, the first schema
            // error throws an XmlSchemaValidationException while reading, which fails the test.
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            // The schema is a manifest resource of the assembly that defines UpdateProject.
            using (Stream schema = typeof(UpdateProject).Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.DirectorSchema.xsd"))
                settings.Schemas.Add(XmlSchema.Read(schema, null));
            // TrimStart drops a leading byte-order mark so the reader sees the XML declaration
            // first. Reading to the end validates the whole document.
            using (XmlReader reader = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings))
                while (reader.Read()) { }
        }

        [Fact]
        public void ListThatCallsItselfStopsTheBuildUnlessTheCallHasACondition()
        {
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            project.ResetKeyPair();
            project.ApplicationName = "Recursion";
            project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = Path.Combine(mRoot, "published"), IsActive = true });
            // The project is saved once, before the recursive lists exist.
            project.SaveUpdateProject(Path.Combine(mRoot, "recursion.aup"));
            ProjectActionList again = project.AddActionList();
            again.Name = "Again";
            project.ActionLists[0].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(new RunActionListAction { ListName = "Again" }, project, null));
            var call = UpdateActionInfo.CreateBuilderForAction(new RunActionListAction { ListName = "Again" }, project, null);
            // The main list calls Again, and Again calls itself, which forms a loop with no exit.
            again.ActionBuilders.Add(call);
            try
            {
                // With no condition the build throws. After splitting the message on '\n', exactly
                // two lines must name Again.
                var error = Assert.Throws<InvalidOperationException>(() => project.BuildUpdatePackage(new Version(1, 0), false, true, ForceElevationMode.Default, null, null, false));
                Assert.Equal(2, error.Message.Split('\n').Count(line => line.Contains("Again")));

                // A condition on the self-call lets the loop end at run time, so the build
                // succeeds. The package is then deleted because only the success is checked.
                again.ActionBuilders.SetUseCondition(call, true);
                again.ActionBuilders.SetCondition(call, "$(Count) < 3");
                BuiltUpdateInfo built = project.BuildUpdatePackage(new Version(1, 0), false, true, ForceElevationMode.Default, null, null, false);
                File.Delete(built.UpdateFilePath);
            }
            finally
            {
                project.Dispose();
            }
        }
    }
}
