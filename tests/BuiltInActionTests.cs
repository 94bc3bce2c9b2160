/*
 * Runs the built-in update actions directly against a throwaway folder, with no update process
 * around them. xUnit builds a new instance for each test, so each one gets its own temporary root
 * with "app" and "package" subfolders and an UpdateContext over them with an empty shared property
 * table; Dispose deletes the whole root. The XML test inserts an element whose attribute value is
 * filled from a shared property, reads that value back into another property, then rolls back and
 * compares the file text. The version test copies an assembly into the app folder and reads its
 * version into a shared property.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The built-in actions run through their own Execute / RollbackExecute with an
    /// UpdateContext over a temporary application folder and package folder.
    /// </summary>
    public class BuiltInActionTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" format is 32 hex digits with no dashes, so repeated or parallel runs get
        /// different roots.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "lrtest-" + Guid.NewGuid().ToString("N"));
        private readonly string mApp;
        private readonly string mPackage;
        private readonly UpdateContext mContext;

        public BuiltInActionTests()
        {
            mApp = Directory.CreateDirectory(Path.Combine(mRoot, "app")).FullName;
            mPackage = Directory.CreateDirectory(Path.Combine(mRoot, "package")).FullName;
            // The Hashtable is the shared property bag: actions expand "$(Version)" from it and
            // write their PropertyName results into it.
            mContext = new UpdateContext(UpdateState.ExecutingCritical, null, mApp, mPackage, null, new Hashtable());
        }

        public void Dispose()
        {
            Directory.Delete(mRoot, true);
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
            // "//add/@value" matches the original "1" and the inserted value, so reading "2.5"
            // with ActOnLast also shows the new element was placed after the existing one.
            var readLast = new ReadXmlNodeTextAction { FileName = "app.config", XPath = "//add/@value", MultipleNodeBehavior = XmlMultipleNodeBehavior.ActOnLast, PropertyName = "Read" };

            insert.Execute(mContext);
            readLast.Execute(mContext);
            Assert.Equal("2.5", mContext.SharedProperties["Read"]);
            var document = new XmlDocument();
            document.Load(config);
            Assert.Equal(2, document.SelectNodes("/configuration/appSettings/add").Count);

            insert.RollbackExecute(mContext);
            // Rollback must give back the exact text, line breaks and indentation included, not
            // just equivalent XML.
            Assert.Equal(original, File.ReadAllText(config));
        }

        [Fact]
        public void ReadFileVersionCanReadTheAssemblyVersion()
        {
            // The xUnit assembly has a known location and an assembly version; GetAssemblyVersion
            // asks for that version rather than the file version.
            File.Copy(typeof(Assert).Assembly.Location, Path.Combine(mApp, "lib.dll"));
            new ReadFileVersionAction { FileName = "lib.dll", GetAssemblyVersion = true, PropertyName = "AssemblyVersion" }.Execute(mContext);
            Assert.Equal(typeof(Assert).Assembly.GetName().Version.ToString(), mContext.SharedProperties["AssemblyVersion"]);
        }
    }
}
