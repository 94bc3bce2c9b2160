/*
 * Checks the package container end to end. A helper builds a package with the editor-side ZWriter
 * from triples of entry name, text and compression flag. The tests open that package with the
 * launcher-side ZReader and PackageManager, which the extern alias reaches because both assemblies
 * use the same namespace. Each test instance has its own temp folder, created in the constructor
 * and deleted with everything in it in Dispose. The tests cover reading back names, contents and
 * storage mode, catching a changed byte through the package hash and the entry hash, and
 * extracting only the engine files plus update.xml.
 */
extern alias launcher;

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;
using Xunit;
using PackageManager = launcher::Ralbevio.LannoRex.Update.UpdateLauncher.PackageManager;
using ZReader = launcher::Ralbevio.LannoRex.Update.Engine.UI.Zip.ZReader;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The package container: written by the editor's ZWriter, read by the launcher's ZReader and
    /// PackageManager.
    /// </summary>
    public class PackageContainerTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) makes the folder unique to each test
        /// instance, so tests running in parallel never share packages or extracted files.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "PackageContainerTests." + Guid.NewGuid().ToString("N"));

        public PackageContainerTests()
        {
            Directory.CreateDirectory(mFolder);
        }

        public void Dispose()
        {
            // The recursive delete removes the package, its source files and any extracted engine
            // folder, which is why every reader and manager below is disposed inside its using
            // block first.
            Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// Entries come in triples of name in the package, text content, and a flag that asks for
        /// compression. For example, six arguments give two entries, written from source0 and
        /// source3 because i steps by 3. Every call writes the same package.auz, so a test calls
        /// this once, and the writer is disposed before the method returns the path.
        /// </summary>
        private string write(params object[] entries)
        {
            string package = Path.Combine(mFolder, "package.auz");
            using (ZWriter writer = new ZWriter(package))
            {
                for (int i = 0; i < entries.Length; i += 3)
                {
                    string source = Path.Combine(mFolder, "source" + i);
                    File.WriteAllText(source, (string)entries[i + 1]);
                    writer.AddFile(source, (string)entries[i], (bool)entries[i + 2], null, null);
                }
            }
            return package;
        }

        [Fact]
        public void ReadsBackNamesAndContentsOfCompressedAndStoredEntries()
        {
            string package = write("update.xml", "<UpdateEngine />", true, @"files\MyApp.exe", "app bytes", false);

            using (ZReader reader = new ZReader(package))
            {
                var entries = reader.Entries.ToList();
                Assert.Equal(new[] { "update.xml", @"files\MyApp.exe" }, entries.Select(e => e.Name));
                // The flags read back as the inverse of the write flags: the entry written with
                // true comes back compressed (IsUncompressed false), and the one written with
                // false comes back stored.
                Assert.Equal(new[] { false, true }, entries.Select(e => e.IsUncompressed));
                // Compressed and stored entries both return their original text through GetStream.
                Assert.Equal(new[] { "<UpdateEngine />", "app bytes" }, entries.Select(e => new StreamReader(e.GetStream()).ReadToEnd()));
            }
        }

        [Fact]
        public void ChangedPackageFailsThePackageAndTheEntryHashChecks()
        {
            string package = write("update.xml", "<UpdateEngine />", false);
            byte[] hash;
            using (FileStream stream = File.OpenRead(package))
            {
                // The SHA-1 of the untouched package is taken before the change, as the expected
                // hash that CheckHash compares against.
                hash = SHA1.Create().ComputeHash(stream);
            }
            byte[] bytes = File.ReadAllBytes(package);
            // XOR with 0xFF is certain to change the second-to-last byte, whatever its value was.
            bytes[bytes.Length - 2] ^= 0xFF;
            File.WriteAllBytes(package, bytes);

            using (PackageManager manager = new PackageManager(package))
            {
                Assert.False(manager.CheckHash(hash));
                // The entry check reports the mismatch as an InvalidOperationException whose
                // message names the entry.
                var ex = Assert.Throws<InvalidOperationException>(() => manager.GetStream("update.xml"));
                Assert.Contains("update.xml", ex.Message);
            }
        }

        [Fact]
        public void LauncherExtractsOnlyTheEngineFilesAndUpdateXml()
        {
            string package = write(
                "Ralbevio.LannoRex.Update.Engine.UI.exe", "engine ui", true,
                "Ralbevio.LannoRex.Update.Engine.dll", "engine", true,
                @"de\Ralbevio.LannoRex.Update.Engine.resources.dll", "de resources", true,
                "Ralbevio.LannoRex.Update.Engine.resources.dll", "resources in the root", true,
                "update.xml", "<UpdateEngine />", true,
                "MyApp.exe", "payload", false);
            string target = Path.Combine(mFolder, "engine");
            byte[] updateXmlHash;

            using (PackageManager manager = new PackageManager(package))
            {
                // update.xml is opened and closed once before ExtractUICore, the same order the
                // publishing test in the model tests keeps.
                manager.GetStream("update.xml").Close();
                manager.ExtractUICore(target, out updateXmlHash);
            }

            // Only the UI exe, the engine dll and update.xml land in the root. The root copy of
            // the resources dll and the payload MyApp.exe stay out. Names are sorted ordinally
            // because GetFiles gives no order.
            Assert.Equal(new[] { "Ralbevio.LannoRex.Update.Engine.UI.exe", "Ralbevio.LannoRex.Update.Engine.dll", "update.xml" },
                Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // The culture resources dll is extracted under its own de subfolder, with its path
            // kept.
            Assert.Equal("de resources", File.ReadAllText(Path.Combine(target, "de", "Ralbevio.LannoRex.Update.Engine.resources.dll")));
            // The reported hash is the SHA-1 of update.xml's UTF-8 text, so it matches the content
            // as written even though the entry was compressed.
            Assert.Equal(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("<UpdateEngine />")), updateXmlHash);
        }
    }
}
