/*
 * Holds an update directory in memory (application-wide texts plus a list of version entries) and
 * converts it to and from an XML document in a fixed namespace. The load path parses the document
 * with XPath through a shared "d" prefix, builds one UpdateDirectoryUpdate per Version element,
 * sorts the entries newest first and drops repeated versions. The list and a version-keyed
 * dictionary are kept in step by AddOrReplaceUpdate and RemoveUpdate, and HighestUpdateVersion
 * relies on the list's descending order. Save writes the same element and attribute names back,
 * including access details only when asked. Static helpers also dedupe, sort and compare
 * per-culture text lists.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using Ralbevio.LannoRex.Update.Engine;

    using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

    /// <summary>
    /// In-memory directory of updates. Instances come only from CreateNew or Load, which fill every
    /// instance field. mUpdates stays sorted by descending version, and mUpdateTable holds the same
    /// entries keyed by version.
    /// </summary>
    internal class UpdateDirectory
    {
        /// <summary>
        /// Serves both as the target of the "d" XPath prefix when reading and as the namespace of
        /// every element Save writes, so reading and writing agree only while both use this one
        /// value.
        /// </summary>
        private const string mNamespaceUri = "http://www.schemas.example/LannoRexUpdate/DirectorSchema";

        /// <summary>
        /// Shared empty result of CreateReadOnlyList; because it is read-only, one instance can be
        /// handed to every caller.
        /// </summary>
        private static readonly ReadOnlyCollection<TranslatedTextItem> EmptyTranslatedList = new ReadOnlyCollection<TranslatedTextItem>(new TranslatedTextItem[0]);
        /// <summary>
        /// Created on first use by getNamespaceManager and reused by every XPath query in the
        /// class.
        /// </summary>
        private static XmlNamespaceManager mNamespaceManager;
        /// <summary>
        /// Created on first use from an embedded schema resource; in this class only its NameTable
        /// is used, to seed the namespace manager.
        /// </summary>
        private static XmlSchemaSet mDirectorSchemaSet;

        /// <summary>
        /// Application-wide data; never null once an instance is built, since CreateNew and
        /// ReplaceGlobalData reject null.
        /// </summary>
        private UpdateDirectoryGlobalData mGlobalData;

        /// <summary>
        /// Read-only view over mUpdates itself, so callers of Updates see later adds and removals.
        /// </summary>
        private ReadOnlyCollection<UpdateDirectoryUpdate> mReadOnlyUpdates;
        private List<UpdateDirectoryUpdate> mUpdates;
        /// <summary>
        /// Lookup by version for GetUpdate, ContainsUpdate and AddOrReplaceUpdate; each key is the
        /// Version of the entry it maps to, and it must change together with mUpdates.
        /// </summary>
        private Dictionary<Version, UpdateDirectoryUpdate> mUpdateTable;

        /// <summary>
        /// The first call also builds the schema set, because the manager is created over that
        /// set's name table.
        /// </summary>
        private static XmlNamespaceManager getNamespaceManager()
        {
            if (mNamespaceManager == null)
            {
                mNamespaceManager = new XmlNamespaceManager(getDirectorSchemaSet().NameTable);
                mNamespaceManager.AddNamespace("d", mNamespaceUri);
            }

            return mNamespaceManager;
        }

        private static XmlSchemaSet getDirectorSchemaSet()
        {
            if (mDirectorSchemaSet == null)
            {
                mDirectorSchemaSet = new XmlSchemaSet();
                // The schema is read from a resource embedded in the assembly that contains
                // UpdateProject.
                mDirectorSchemaSet.Add(XmlSchema.Read(typeof(UpdateProject).Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.DirectorSchema.xsd"), null));
            }

            return mDirectorSchemaSet;
        }

        /// <summary>
        /// Builds an empty directory around the given global data, with the list, its read-only
        /// view and the lookup table all created empty.
        /// </summary>
        public static UpdateDirectory CreateNew(UpdateDirectoryGlobalData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var directory = new UpdateDirectory
                                {
                                    mGlobalData = data,
                                    mUpdates = new List<UpdateDirectoryUpdate>()
                                };

            directory.mReadOnlyUpdates = new System.Collections.ObjectModel.ReadOnlyCollection<UpdateDirectoryUpdate>(directory.mUpdates);
            directory.mUpdateTable = new Dictionary<Version, UpdateDirectoryUpdate>();
            return directory;
        }

        public static UpdateDirectory Load(Stream sourceStream)
        {
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            var document = new XmlDocument();
            // Without a resolver the document does not fetch external resources, such as a DTD,
            // while loading.
            document.XmlResolver = null;
            document.Load(sourceStream);
            return load(document);
        }

        /// <summary>
        /// Loads through a caller-supplied reader, so resolution and other read settings are those
        /// of that reader.
        /// </summary>
        public static UpdateDirectory Load(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            var document = new XmlDocument();
            document.Load(reader);
            return load(document);
        }

        /// <summary>
        /// Builds a directory from a parsed document. It finds the Application element, reads its
        /// global data and Version children, then orders and dedupes the entries before building
        /// the lookup table. Any malformed required part surfaces as an exception, so no partial
        /// directory is returned.
        /// </summary>
        private static UpdateDirectory load(XmlDocument document)
        {
            XmlNode applicationNode = loadApplicationNode(document);

            UpdateDirectoryGlobalData data = loadGlobalData(applicationNode);
            List<UpdateDirectoryUpdate> updates = loadUpdatesList(applicationNode);
            // Negating CompareTo sorts newest first; for example 1.0, 2.1, 1.5 become 2.1, 1.5,
            // 1.0.
            updates.Sort((x, y) => -x.Version.CompareTo(y.Version));
            
            // remove any duplicate version updates
            Version lastVersion = null;
            // After the sort, equal versions sit next to each other. Walking backward, each entry
            // is compared with the one just after it, and on a match that later one is dropped, so
            // the entry the sort placed first survives. Trace for 3.0, 2.0, 2.0, 1.0: at i = 1 the
            // version equals lastVersion 2.0, so index 2 is removed, giving 3.0, 2.0, 1.0.
            // Version's == compares values, and the first comparison, against null, is false.
            for (int i = updates.Count - 1; i >= 0; i--)
            {
                if (updates[i].Version == lastVersion)
                {
                    updates.RemoveAt(i + 1);
                }

                lastVersion = updates[i].Version;
            }

            var directory = new UpdateDirectory();
            directory.mGlobalData = data;
            directory.mUpdates = updates;
            directory.mReadOnlyUpdates = new System.Collections.ObjectModel.ReadOnlyCollection<UpdateDirectoryUpdate>(directory.mUpdates);
            directory.mUpdateTable = new Dictionary<Version, UpdateDirectoryUpdate>();

            // Dictionary.Add throws on a repeated key, so the dedupe above must run first.
            foreach (UpdateDirectoryUpdate update in updates)
            {
                directory.mUpdateTable.Add(update.Version, update);
            }

            return directory;
        }

        /// <summary>
        /// Turns a culture-name-to-text map into translated items, in the map's enumeration order;
        /// a null map gives an empty array. Each key must be a culture name that CultureInfo
        /// accepts, or construction throws.
        /// </summary>
        public static IList<TranslatedTextItem> GetTranslatedTextsFromTable(IDictionary<string, string> table)
        {
            if (table == null)
                return new TranslatedTextItem[0];

            var result = new TranslatedTextItem[table.Count];
            int index = 0;

            foreach (var item in table)
            {
                result[index++] = new TranslatedTextItem(new CultureInfo(item.Key), item.Value);
            }

            return result;
        }

        /// <summary>
        /// Indexes items by CultureName and skips nulls; when two items share a culture, the later
        /// one wins. The list itself must not be null.
        /// </summary>
        internal static Dictionary<string, TranslatedTextItem> CreateTranslationTable(IList<TranslatedTextItem> list)
        {
            var table = new Dictionary<string, TranslatedTextItem>(list.Count);

            foreach (var item in list)
            {
                if (item != null)
                    table[item.CultureName] = item;
            }

            return table;
        }

        /// <summary>
        /// Order-insensitive comparison: the lists match when they have equal counts and every item
        /// of listB finds an item of listA with the same culture and exactly equal text. For
        /// example, en-US "Hi" plus de-DE "Hallo" matches the same two items in reverse order, but
        /// not de-DE "hallo", because string inequality is ordinal and case-sensitive.
        /// </summary>
        public static bool CompareTranslations(IList<TranslatedTextItem> listA, IList<TranslatedTextItem> listB)
        {
            if (listA.Count != listB.Count)
            {
                return false;
            }

            var tableA = CreateTranslationTable(listA);

            foreach (var item in listB)
            {
                TranslatedTextItem itemA;

                if (!tableA.TryGetValue(item.CultureName, out itemA) || itemA.Text != item.Text)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Normalizes a list to at most one item per culture (the last one given), without nulls,
        /// sorted by culture name. For example, fr-FR, en-US, fr-FR becomes en-US followed by the
        /// second fr-FR. Null or empty input returns the shared empty collection.
        /// </summary>
        internal static ReadOnlyCollection<TranslatedTextItem> CreateReadOnlyList(IList<TranslatedTextItem> list)
        {
            if (list != null && list.Count > 0)
            {
                var table = CreateTranslationTable(list);
                var array = new TranslatedTextItem[table.Count];
                
                int index = 0;
                foreach (var value in table.Values)
                {
                    array[index++] = value;
                }

                // Ordinal comparison gives the same order on every machine, whatever the current
                // culture.
                Array.Sort(array, (x, y) => string.Compare(x.CultureName, y.CultureName, StringComparison.Ordinal));
                return new ReadOnlyCollection<TranslatedTextItem>(array);
            }

            return EmptyTranslatedList;
        }

        /// <summary>
        /// Reads every Version child of the required Versions element into an update, in document
        /// order; the caller does the sorting. A missing or unparsable number, a non-Boolean isTest
        /// or allowChaining, an unknown enum name or a bad fileSize throws rather than being
        /// skipped.
        /// </summary>
        private static List<UpdateDirectoryUpdate> loadUpdatesList(XmlNode applicationNode)
        {
            var versionsNode = applicationNode.SelectSingleNode("child::d:Versions", getNamespaceManager());

            if (versionsNode == null)
            {
                throw new XmlException(Resources.XmlException_InvalidDirectorDocument);
            }

            var list = new List<UpdateDirectoryUpdate>();

            XmlNodeList versionNodes = versionsNode.SelectNodes("child::d:Version", getNamespaceManager());

            foreach (XmlNode node in versionNodes)
            {
                // A missing number attribute yields an empty string, which the Version constructor
                // rejects.
                var versionNumber = new Version(getAttributeText(node, "number"));
                string strPostDate = getAttributeText(node, "postdate");
                DateTime postedDateUtc;

                // First tries the XML date format that Save writes. Other formats fall back to an
                // invariant-culture parse that treats a time without an offset as UTC. A missing
                // or unreadable date becomes DateTime.MinValue instead of failing the load.
                try
                {
                    postedDateUtc = XmlConvert.ToDateTime(strPostDate, XmlDateTimeSerializationMode.Utc);
                }
                catch (FormatException)
                {
                    if (!DateTime.TryParse(strPostDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out postedDateUtc))
                    {
                        postedDateUtc = DateTime.MinValue;
                    }
                }

                bool isTest;
                // getAttributeText returns an empty string for a missing attribute, so
                // IsNullOrEmpty here means "use the default"; an empty attribute is treated the
                // same way.
                string attributeText = getAttributeText(node, "isTest");

                if (!string.IsNullOrEmpty(attributeText))
                {
                    // bool.Parse accepts "true" and "false" in any letter case, which covers what
                    // XmlConvert.ToString writes in writeUpdate.
                    isTest = bool.Parse(attributeText);
                }
                else
                {
                    isTest = false;
                }

                attributeText = getAttributeText(node, "allowChaining");
                bool allowChaining;
                if (!string.IsNullOrEmpty(attributeText))
                {
                    allowChaining = bool.Parse(attributeText);
                }
                else
                {
                    // Unlike isTest, a missing allowChaining defaults to true.
                    allowChaining = true;
                }

                attributeText = getAttributeText(node, "forceElevationMode");
                ForceElevationMode forceMode;
                if (!string.IsNullOrEmpty(attributeText))
                {
                    // Enum.Parse expects a member name as written by ToString in writeUpdate; an
                    // unknown name throws.
                    forceMode = (ForceElevationMode)Enum.Parse(typeof(ForceElevationMode), attributeText);
                }
                else
                {
                    forceMode = ForceElevationMode.Default;
                }

                string signature = getAttributeText(node, "signature");

                attributeText = getAttributeText(node, "fileSize");
                long fileSize;
                if (!string.IsNullOrEmpty(attributeText))
                {
                    // Parsed with the invariant culture to match the invariant-culture text that
                    // Save writes; a missing value means 0.
                    fileSize = long.Parse(attributeText, CultureInfo.InvariantCulture);
                }
                else
                {
                    fileSize = 0;
                }

                string uacLauncherHash = getAttributeText(node, "uacLauncherHash");

                attributeText = getAttributeText(node, "accessMode");
                AccessMode accessMode;
                if (!string.IsNullOrEmpty(attributeText))
                {
                    accessMode = (AccessMode)Enum.Parse(typeof(AccessMode), attributeText);
                }
                else
                {
                    // accessMode is written only when ACL info is included, so files saved without
                    // it load as AppSetting.
                    accessMode = AccessMode.AppSetting;
                }

                // Copying the iterator into a list reads all Target elements at this point, so the
                // update receives a finished list rather than a deferred query.
                var targetVersions = new List<TargetVersion>(getTargetsFromNode(node));
                XmlNode summaryNode = node.SelectSingleNode("child::d:Summary", getNamespaceManager());
                string plainSummary;

                // Summary and CustomData are optional elements. Absent ones become empty strings,
                // matching Save, which omits them when empty.
                if (summaryNode != null)
                {
                    plainSummary = summaryNode.InnerText;
                }
                else
                {
                    plainSummary = string.Empty;
                }

                summaryNode = node.SelectSingleNode("child::d:CustomData", getNamespaceManager());
                string customData;

                if (summaryNode != null)
                {
                    customData = summaryNode.InnerText;
                }
                else
                {
                    customData = string.Empty;
                }

                // get translated text
                summaryNode = node.SelectSingleNode("child::d:TranslatedSummaries", getNamespaceManager());
                // Stays null when the TranslatedSummaries element is absent and becomes a possibly
                // empty list when it is present; that value goes to the UpdateDirectoryUpdate
                // constructor as is.
                List<TranslatedTextItem> translatedPlainTexts = null;

                if (summaryNode != null)
                {
                    translatedPlainTexts = new List<TranslatedTextItem>();
                    XmlNodeList translations = summaryNode.SelectNodes("child::d:Item", getNamespaceManager());

                    foreach (XmlNode n in translations)
                    {
                        // Each Item's culture attribute must name a culture that CultureInfo
                        // accepts, or the load fails.
                        var culture = new CultureInfo(getAttributeText(n, "culture"));
                        attributeText = n.InnerText;
                        translatedPlainTexts.Add(new TranslatedTextItem(culture, attributeText));
                    }
                }

                // get rich text (if any)
                summaryNode = node.SelectSingleNode("child::d:RichSummary", getNamespaceManager());
                string richText;

                if (summaryNode != null)
                {
                    richText = summaryNode.InnerText;
                }
                else
                {
                    richText = string.Empty;
                }

                summaryNode = node.SelectSingleNode("child::d:TranslatedRichSummaries", getNamespaceManager());
                // Same rule as the plain translations: null when the container element is absent,
                // a list otherwise.
                List<TranslatedTextItem> translatedRichTexts = null;

                if (summaryNode != null)
                {
                    translatedRichTexts = new List<TranslatedTextItem>();
                    XmlNodeList translations = summaryNode.SelectNodes("child::d:Item", getNamespaceManager());

                    foreach (XmlNode n in translations)
                    {
                        var culture = new CultureInfo(getAttributeText(n, "culture"));
                        attributeText = n.InnerText;

                        translatedRichTexts.Add(new TranslatedTextItem(culture, attributeText));
                    }
                }

                // Read here with the other children; the AccessLists element is written only when
                // Save is asked for access information.
                var accessLists = new List<ServerAccessList>(getAccessListsFromNode(node));
                list.Add(new UpdateDirectoryUpdate(versionNumber, plainSummary, translatedPlainTexts, richText,
                    translatedRichTexts, customData, targetVersions, isTest, allowChaining, forceMode, postedDateUtc, 
                    signature, fileSize, uacLauncherHash, accessMode, accessLists));
            }

            return list;
        }

        /// <summary>
        /// Yields one access list per AccessList element that has an id attribute and skips those
        /// without one. Every list yielded is marked selected, and the name attribute is copied
        /// when present.
        /// </summary>
        private static IEnumerable<ServerAccessList> getAccessListsFromNode(XmlNode updateNode)
        {
            XmlNodeList nodes = updateNode.SelectNodes("child::d:AccessLists/d:AccessList",
                getNamespaceManager());

            foreach (XmlNode node in nodes)
            {
                XmlAttribute attr = node.Attributes["id"];

                if (attr != null)
                {
                    // int.Parse uses the current culture here; a non-numeric id throws.
                    var acl = new ServerAccessList() { Id = int.Parse(attr.InnerText), IsSelected = true };
                    attr = node.Attributes["name"];

                    if (attr != null)
                    {
                        acl.Name = attr.InnerText;
                    }

                    yield return acl;
                }
            }
        }

        /// <summary>
        /// Yields a target for each Target element that has a number attribute. includeAllGreater
        /// is optional and defaults to false, matching writeUpdate, which writes it only when true.
        /// </summary>
        private static IEnumerable<TargetVersion> getTargetsFromNode(XmlNode updateNode)
        {
            XmlNodeList nodes = updateNode.SelectNodes("child::d:Targets/d:Target", getNamespaceManager());

            foreach (XmlNode node in nodes)
            {
                XmlAttribute attr = node.Attributes["number"];

                if (attr != null)
                {
                    var version = new Version(attr.InnerText);
                    attr = node.Attributes["includeAllGreater"];

                    if (attr != null)
                    {
                        yield return new TargetVersion(version, bool.Parse(attr.InnerText));
                    }
                    else
                    {
                        yield return new TargetVersion(version, false);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the application id and no-update texts from the Application element. A missing or
        /// malformed AppId makes the Guid constructor throw. Missing text attributes become empty
        /// strings, and each translated list stays null unless its container element exists.
        /// </summary>
        private static UpdateDirectoryGlobalData loadGlobalData(XmlNode applicationNode)
        {
            var applicationId = new Guid(getAttributeText(applicationNode, "AppId"));
            string plainNoUpdateDisplayText = getAttributeText(applicationNode, "NoUpdateDisplayText");
            string richNoUpdateDisplayText = getAttributeText(applicationNode, "RichNoUpdateDisplayText");

            List<TranslatedTextItem> translatedPlainTexts = null;
            List<TranslatedTextItem> translatedRichTexts = null;

            XmlNode translatedTextsNode = applicationNode.SelectSingleNode("child::d:TranslatedNoUpdateDisplayTexts", getNamespaceManager());

            if (translatedTextsNode != null)
            {
                translatedPlainTexts = new List<TranslatedTextItem>();
                XmlNodeList items = translatedTextsNode.SelectNodes("child::d:Item", getNamespaceManager());

                foreach (XmlNode node in items)
                {
                    var culture = new CultureInfo(getAttributeText(node, "culture"));
                    string text = node.InnerText;
                    translatedPlainTexts.Add(new TranslatedTextItem(culture, text));
                }
            }

            translatedTextsNode = applicationNode.SelectSingleNode("child::d:TranslatedRichNoUpdateDisplayTexts", getNamespaceManager());

            if (translatedTextsNode != null)
            {
                translatedRichTexts = new List<TranslatedTextItem>();
                XmlNodeList items = translatedTextsNode.SelectNodes("child::d:Item", getNamespaceManager());

                foreach (XmlNode node in items)
                {
                    var culture = new CultureInfo(getAttributeText(node, "culture"));
                    string text = node.InnerText;
                    translatedRichTexts.Add(new TranslatedTextItem(culture, text));
                }
            }

            return new UpdateDirectoryGlobalData(applicationId, plainNoUpdateDisplayText, translatedPlainTexts,
                richNoUpdateDisplayText, translatedRichTexts);
        }

        /// <summary>
        /// The root must be LannoRexUpdate in the schema namespace, with an Application child.
        /// Anything else is rejected as an invalid directory.
        /// </summary>
        private static XmlNode loadApplicationNode(XmlDocument document)
        {
            // Selecting from the document node means only the root element can match.
            XmlNode rootNode = document.SelectSingleNode("d:LannoRexUpdate", getNamespaceManager());

            if (rootNode == null)
            {
                throw new XmlException(Resources.XmlException_InvalidDirectorDocument);
            }

            XmlNode applicationNode = rootNode.SelectSingleNode("child::d:Application", getNamespaceManager());

            if (applicationNode == null)
            {
                throw new XmlException(Resources.XmlException_InvalidDirectorDocument);
            }

            return applicationNode;
        }

        /// <summary>
        /// Returns the attribute's text, or an empty string when the attribute is absent, so
        /// callers never see null.
        /// </summary>
        private static string getAttributeText(XmlNode element, string name)
        {
            var attribute = element.Attributes[name];

            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.InnerText;
        }

        /// <summary>
        /// Private, so instances come only from CreateNew or load, which set every field.
        /// </summary>
        private UpdateDirectory()
        {
        }

        /// <summary>
        /// Entry 0 is the highest version because mUpdates is kept in descending order; an empty
        /// directory gives null.
        /// </summary>
        public Version HighestUpdateVersion
        {
            get
            {
                if (mUpdates.Count > 0)
                {
                    return mUpdates[0].Version;
                }

                return null;
            }
        }

        /// <summary>
        /// Lazy: versions come from the live list in descending order, and changing the directory
        /// during enumeration makes the list's enumerator throw.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Version> UpdateVersions
        {
            get
            {
                foreach (UpdateDirectoryUpdate update in mUpdates)
                {
                    yield return update.Version;
                }
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<UpdateDirectoryUpdate> Updates
        {
            get { return mReadOnlyUpdates; }
        }

        public UpdateDirectoryGlobalData GlobalData
        {
            get { return mGlobalData; }
        }

        /// <summary>
        /// Swaps the global data only; the updates are untouched.
        /// </summary>
        public void ReplaceGlobalData(UpdateDirectoryGlobalData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            mGlobalData = data;
        }

        /// <summary>
        /// ensureUpdateInDocument throws ArgumentException naming the version when it is absent, so
        /// the indexer below always finds it.
        /// </summary>
        public UpdateDirectoryUpdate GetUpdate(Version updateVersion)
        {
            ensureUpdateInDocument(updateVersion);
            return mUpdateTable[updateVersion];
        }

        /// <summary>
        /// Throws when the version is not present; the Boolean result of the other overload is
        /// discarded.
        /// </summary>
        public void RemoveUpdate(Version updateVersion)
        {
            RemoveUpdate(GetUpdate(updateVersion));
        }

        /// <summary>
        /// Finds the entry using the list's default equality for its type and removes it from both
        /// the list and the table. Returns false, changing nothing, when the entry is not in the
        /// list.
        /// </summary>
        public bool RemoveUpdate(UpdateDirectoryUpdate update)
        {
            if (update == null)
            {
                throw new ArgumentNullException("update");
            }

            int index = mUpdates.IndexOf(update);

            if (index >= 0)
            {
                mUpdates.RemoveAt(index);
                mUpdateTable.Remove(update.Version);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts the update in version order, or replaces an existing entry with the same version
        /// at its current position. Returns the index the update now has in Updates. Both the list
        /// and the table are updated, keeping them in step.
        /// </summary>
        public int AddOrReplaceUpdate(UpdateDirectoryUpdate update)
        {
            if (update == null)
            {
                throw new ArgumentNullException("update");
            }

            UpdateDirectoryUpdate oldUpdate;

            // With no entry for this version, oldUpdate is null, and IndexOf(null) finds nothing
            // in a list that holds no nulls, which sends control to the insert branch.
            if (!mUpdateTable.TryGetValue(update.Version, out oldUpdate))
            {
                oldUpdate = null;
            }

            int index = mUpdates.IndexOf(oldUpdate);

            if (index == -1)
            {
                int newIndex = -1;
                // Inserts before the first entry older than the new one, keeping descending order.
                // With 3.0, 2.0, 1.0, adding 2.5 stops at i = 1 and returns 1. Adding 0.5 finds no
                // older entry and is appended at index 3 by the check below.
                for (int i = 0; i < mUpdates.Count; i++)
                {
                    if (mUpdates[i].Version < update.Version)
                    {
                        mUpdates.Insert(i, update);
                        newIndex = i;
                        break;
                    }
                }

                if (newIndex == -1)
                {
                    newIndex = mUpdates.Count;
                    mUpdates.Add(update);
                }
                
                mUpdateTable.Add(update.Version, update);
                return newIndex;
            }
            else
            {
                // The version is the same, so the position in the descending order does not
                // change.
                mUpdates[index] = update;
                mUpdateTable[update.Version] = update;
                return index;
            }
        }

        public bool ContainsUpdate(Version updateVersion)
        {
            return mUpdateTable.ContainsKey(updateVersion);
        }

        /// <summary>
        /// Writes the directory as indented UTF-8 XML that Load can read back. includeACLInfo
        /// controls whether each version gets its accessMode attribute and AccessLists element.
        /// </summary>
        public void Save(Stream output, bool includeACLInfo)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            // Entitizing line breaks keeps them intact when the file is read back, since a reader
            // would otherwise normalize them.
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.NewLineChars = Environment.NewLine;
            settings.IndentChars = "\t";


            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("LannoRexUpdate", mNamespaceUri);
                // Both values are fixed: the builder version is a constant, and the type attribute
                // is always the value for LicenseType.Subscription, which is "cloud".
                writer.WriteAttributeString("BuilderVersion", "6.0.0.113");
                writer.WriteAttributeString("type", getLicenseAttributeValue(LicenseType.Subscription));
                writer.WriteStartElement("Application", mNamespaceUri);

                writer.WriteAttributeString("AppId", XmlConvert.ToString(mGlobalData.ApplicationId));
                // The rich text is written only when non-empty; the loader turns a missing
                // attribute back into an empty string.
                writer.WriteAttributeString("NoUpdateDisplayText", mGlobalData.PlainNoUpdateDisplayText);

                if (!string.IsNullOrEmpty(mGlobalData.RichNoUpdateDisplayText))
                {
                    writer.WriteAttributeString("RichNoUpdateDisplayText", mGlobalData.RichNoUpdateDisplayText);
                }

                // Versions are written in list order, newest first.
                writer.WriteStartElement("Versions", mNamespaceUri);

                foreach (var update in mUpdates)
                {
                    writeUpdate(writer, update, includeACLInfo);
                }

                writer.WriteEndElement();

                // Translated texts follow Versions. The loader selects children by name, so this
                // order does not matter when reading.
                if (mGlobalData.TranslatedPlainNoUpdateDisplayTexts.Count > 0)
                {
                    writer.WriteStartElement("TranslatedNoUpdateDisplayTexts", mNamespaceUri);

                    foreach (var translatedText in mGlobalData.TranslatedPlainNoUpdateDisplayTexts)
                    {
                        writer.WriteStartElement("Item", mNamespaceUri);
                        writer.WriteAttributeString("culture", translatedText.CultureName);
                        writer.WriteString(translatedText.Text);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                if (mGlobalData.TranslatedRichNoUpdateDisplayTexts.Count > 0)
                {
                    writer.WriteStartElement("TranslatedRichNoUpdateDisplayTexts", mNamespaceUri);

                    foreach (var translatedText in mGlobalData.TranslatedRichNoUpdateDisplayTexts)
                    {
                        writer.WriteStartElement("Item", mNamespaceUri);
                        writer.WriteAttributeString("culture", translatedText.CultureName);
                        writer.WriteString(translatedText.Text);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                // Closes Application, then LannoRexUpdate. The using block flushes and disposes the
                // writer but not the stream.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one Version element with its attributes, a Targets element and the optional
        /// summary, custom-data, translation and access elements. cloudPublish receives the
        /// includeACLInfo value from Save.
        /// </summary>
        private static void writeUpdate(XmlWriter writer, UpdateDirectoryUpdate update, bool cloudPublish)
        {
            writer.WriteStartElement("Version", mNamespaceUri);
            writer.WriteAttributeString("number", update.Version.ToString());
            // Written in UTC XML date format, the first format the loader tries.
            writer.WriteAttributeString("postdate", XmlConvert.ToString(update.PostedDateUtc, XmlDateTimeSerializationMode.Utc));
            writer.WriteAttributeString("signature", update.Signature);
            writer.WriteAttributeString("fileSize", update.FileSize.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("isTest", XmlConvert.ToString(update.IsTest));
            writer.WriteAttributeString("allowChaining", XmlConvert.ToString(update.AllowChaining));
            writer.WriteAttributeString("uacLauncherHash", update.UacLauncherHash);
            writer.WriteAttributeString("forceElevationMode", update.ForceElevationMode.ToString());

            // Without this attribute, the loader falls back to AppSetting.
            if (cloudPublish)
            {
                writer.WriteAttributeString("accessMode", update.VersionAccessMode.ToString());
            }

            writer.WriteStartElement("Targets", mNamespaceUri);

            IList<TargetVersion> targetVersions;

            // An update with no targets is written with a single AllVersions target, so every
            // Version element carries at least one Target.
            if (update.TargetVersions.Count > 0)
            {
                targetVersions = update.TargetVersions;
            }
            else
            {
                targetVersions = new TargetVersion[] { TargetVersion.AllVersions };
            }

            foreach (var target in targetVersions)
            {
                writer.WriteStartElement("Target", mNamespaceUri);

                // A target whose version is null is written with an empty number attribute.
                if (target.Version != null)
                {
                    writer.WriteAttributeString("number", target.Version.ToString());
                }
                else
                {
                    writer.WriteAttributeString("number", string.Empty);
                }

                if (target.IncludeAllGreater)
                {
                    writer.WriteAttributeString("includeAllGreater", XmlConvert.ToString(target.IncludeAllGreater));
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();


            // Summary, CustomData and RichSummary are omitted when empty; the loader reads an
            // absent element as an empty string.
            if (!string.IsNullOrEmpty(update.PlainSummaryText))
            {
                writer.WriteElementString("Summary", mNamespaceUri, update.PlainSummaryText);
            }

            if (!string.IsNullOrEmpty(update.CustomData))
            {
                writer.WriteElementString("CustomData", mNamespaceUri, update.CustomData);
            }

            if (update.TranslatedPlainSummaryTexts.Count > 0)
            {
                writer.WriteStartElement("TranslatedSummaries", mNamespaceUri);

                foreach (var translatedText in update.TranslatedPlainSummaryTexts)
                {
                    writer.WriteStartElement("Item", mNamespaceUri);
                    writer.WriteAttributeString("culture", translatedText.CultureName);
                    writer.WriteString(translatedText.Text);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            if (!string.IsNullOrEmpty(update.RichSummary))
            {
                writer.WriteElementString("RichSummary", mNamespaceUri, update.RichSummary);
            }

            if (update.TranslatedRichSummaries.Count > 0)
            {
                writer.WriteStartElement("TranslatedRichSummaries", mNamespaceUri);

                foreach (var translatedText in update.TranslatedRichSummaries)
                {
                    writer.WriteStartElement("Item", mNamespaceUri);
                    writer.WriteAttributeString("culture", translatedText.CultureName);
                    writer.WriteString(translatedText.Text);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Access lists are written only when the flag is set and there is at least one entry;
            // each is written with its id and selection state.
            if (cloudPublish && update.AccessLists.Count > 0)
            {
                writer.WriteStartElement("AccessLists", mNamespaceUri);

                foreach (var acl in update.AccessLists)
                {
                    writer.WriteStartElement("AccessList", mNamespaceUri);
                    writer.WriteAttributeString("id", acl.Id.ToString());
                    writer.WriteAttributeString("isSelected", acl.IsSelected.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        } // writeUpdate

        /// <summary>
        /// Maps a license type to the value of the root's type attribute; any value not listed
        /// gives "full".
        /// </summary>
        private static string getLicenseAttributeValue(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.Subscription:
                    return "cloud";
                case LicenseType.Limited:
                    return "limited";
                case LicenseType.None:
                    return "trial";
                default:
                    return "full";
            }
        }

        /// <summary>
        /// Throws ArgumentException with a formatted message naming the missing version. A null
        /// version makes ContainsKey throw ArgumentNullException instead.
        /// </summary>
        private void ensureUpdateInDocument(Version updateVersion)
        {
            if (!ContainsUpdate(updateVersion))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, Resources.ArgumentException_UpdateVersionNotInFile,
                    updateVersion), "updateVersion");
            }
        }
    }
}
