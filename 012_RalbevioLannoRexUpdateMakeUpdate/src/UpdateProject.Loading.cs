/*
 * Loads a saved update project from an XML stream, validating it against the project schema while
 * reading, and returns a fully populated UpdateProject. The Properties element's attributes are
 * read first, then a fixed sequence of optional sections that sit at the same depth as Properties.
 * Each section is checked by its local name and followed by a skip loop that moves the reader to
 * the next start element at that depth. Action list rechecking is suspended for the whole read and
 * resumed in a finally block. On success the project is marked clean and given an undo manager; on
 * failure its log file is closed and the exception is rethrown.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Csla;
using Csla.Core;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal sealed partial class UpdateProject : Csla.BusinessBase<UpdateProject>, IActionProject, IDisposable
	{
        /// <summary>
        /// Builds the project in one pass over the reader, so the order of the checks below matches
        /// the order of sections in the file. The same stream is read by the XmlReader and also
        /// passed to readNewProjectHeader together with the file, the callback and the live reader.
        /// The header rewrite, when requested, writes back through mFile. The returned project
        /// keeps the file and an open log file, which the catch block closes if any step fails.
        /// </summary>
        private static UpdateProject createFromStream(
            MemoryStream persistedProject, LockedFile file,
            ISynchronizeInvoke synchronizingObject, LoadProjectCallback callback, string keyPairPassword)
        {
            // The project is created before the try block so the catch handler can reach its log
            // file and close it when loading fails.
            UpdateProject project = newUpdateProjectInternal(synchronizingObject);
            try
            {
                project.mFile = file;
                // The log file is opened from the project file's name. It stays open on the
                // success path and is closed only by the catch handler below.
                project.mLogFile = new ProjectLogFile(file.FileName);
                // These two flags start false and are overwritten below only when their attributes
                // are present, so older files without the attributes load with both disabled.
                project.mAllowUncompressedFiles = false;
                project.mUseRichSummaries = false;
                // The password is stored on the project before the key pair attributes are read,
                // so it is already set when DecryptKeyPair runs further down.
                project.mKeyPairPassword = keyPairPassword;

                // tell validation to ignore whitespace.
                XmlReaderSettings settings = new XmlReaderSettings();
                // Ignoring whitespace keeps formatting text nodes out of the stream, which the
                // depth-based skip loops and the NodeType checks below rely on.
                settings.IgnoreWhitespace = true;
                settings.ConformanceLevel = ConformanceLevel.Document;
                // The reader shares the schema collection's name table, so element and attribute
                // names are atomized in the same table the schemas use.
                settings.NameTable = getProjectSchemaCollection().NameTable;
                // With schema validation on, any content that breaks the schema throws while it is
                // being read, which ends the load through the catch handler.
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = getProjectSchemaCollection();

                // This inner try/finally pairs SuspendRechecking with ResumeRechecking, so
                // rechecking is turned back on whether loading succeeds or throws.
                try
                {
                    // disable all rule checking for actions.
                    // we will save this because it might not be valid for the
                    // current IDE.
                    project.mActionListSet.SuspendRechecking();
                    // open and validate the file.
                    using (XmlReader reader = XmlReader.Create(persistedProject, settings))
                    {
                        // ReadToFollowing stops on the first UpdateProject element anywhere in the
                        // stream. A missing element or a different namespace URI means the
                        // document is not a project file, so an XmlException ends the load.
                        if (reader.ReadToFollowing("UpdateProject") == false ||
                            reader.NamespaceURI != "http://www.talvinor.com/LannoRexUpdate/ProjectSchema")
                        {
                            throw new XmlException(Resources.XmlExeption_ProjectDoesNotMachScema);
                        }
                        // check to see if we need to recreate the header of this project.
                        bool rewriteHeader = readNewProjectHeader(persistedProject, file, callback, project, reader);
                        // properties
                        reader.ReadToDescendant("Properties");
                        // propDepth is the depth of the Properties element. Every later skip loop
                        // stops at the next start element at exactly this depth, which is how the
                        // reader moves from one top-level section to the next.
                        int propDepth = reader.Depth;
                        // ApplicationID is read first because the user preference lookups for the
                        // action base directory and the local publish location are keyed by it. A
                        // missing or malformed GUID throws and aborts the load.
                        project.ApplicationId = XmlConvert.ToGuid(reader.GetAttribute("ApplicationID"));
                        project.ApplicationName = reader.GetAttribute("ApplicationName");
                        // The encrypted text is assigned to the field first and then
                        // DecryptKeyPair is called, so the two steps must stay in this order.
                        project.mEncryptedKeyPair = reader.GetAttribute("KeyPair");
                        project.DecryptKeyPair();
                        // buildLocation is kept in a local and used only at the end, when an old
                        // Director section has to be saved as a director file.
                        string buildLocation = reader.GetAttribute("BuildLocation");
                        string attributeText = reader.GetAttribute("PublishVersionMode");
                        // for backward compatibility
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            PublishVersionMode publishMode;
                            try
                            {
                                // The parsed value is clamped between the integer values of Direct
                                // and FileVersion. Enum.Parse also accepts numeric text, so a
                                // number above FileVersion's value becomes FileVersion and one
                                // below Direct's becomes Direct. An unknown name throws
                                // ArgumentException, which the catch below turns into Direct.
                                publishMode = (PublishVersionMode)Math.Max(Math.Min(
                                    (int)PublishVersionMode.FileVersion,
                                    (int)Enum.Parse(typeof(PublishVersionMode), attributeText)), (int)PublishVersionMode.Direct);
                            }
                            catch (ArgumentException)
                            {
                                publishMode = PublishVersionMode.Direct;
                            }
                            // When the attribute is missing, mPublishVersionMode keeps whatever
                            // value the new project already had.
                            project.mPublishVersionMode = publishMode;
                        }
                        // PublishVersion is effectively required: the Version constructor throws
                        // on a null or malformed string, which aborts the load.
                        project.mPublishVersion = new Version(reader.GetAttribute("PublishVersion"));
                        // A missing source file path becomes an empty string before the watcher is
                        // set up, so setupPublishVersionSourceFileWatcher never receives null from
                        // here.
                        project.mPublishVersionSourceFile = reader.GetAttribute("PublishVersionSourceFile") ?? string.Empty;
                        project.setupPublishVersionSourceFileWatcher();
                        // bool.Parse accepts only "True" or "False" in any letter case. A missing
                        // IsTest attribute or text such as "1" throws and ends the load.
                        project.mIsTest = bool.Parse(reader.GetAttribute("IsTest"));
                        // this is for backward compatibility.
                        attributeText = reader.GetAttribute("AllowChaining");
                        // Files that predate AllowChaining load with chaining enabled. Unlike
                        // IsTest, an absent value is not an error here.
                        if(!string.IsNullOrEmpty(attributeText))
                        {
                            project.AllowChaining = bool.Parse(attributeText);
                        }
                        else
                        {
                            project.AllowChaining = true;
                        }
                        attributeText = reader.GetAttribute("TargetMode");
                        if(!string.IsNullOrEmpty(attributeText))
                        {
                            // Enum.Parse is not guarded, so an unknown TargetMode name throws
                            // ArgumentException and aborts the load.
                            project.mTargetMode = (UpdateTargetMode)Enum.Parse(typeof(UpdateTargetMode), attributeText);
                        }
                        else
                        {
                            // Files without TargetMode load as PreviousPublishVersions.
                            project.mTargetMode = UpdateTargetMode.PreviousPublishVersions;
                        }
                        // legacy records that the stored dynamic action framework was something
                        // other than "v4.0". It is acted on only inside the
                        // DynamicActionAssemblyReferences section, where the project is switched
                        // to the v4.0 framework.
                        bool legacy = false;
                        // A per-user base path stored in preferences under this ApplicationId
                        // takes precedence over the directory saved in the file. The file's value
                        // is used only when no preference exists, and null becomes an empty
                        // string.
                        if (UserPreferences.GetUserPreferences().LocalActionBasePaths.ContainsKey(project.ApplicationId))
                        {
                            project.mActionBaseDirectory = UserPreferences.GetUserPreferences().LocalActionBasePaths[project.ApplicationId];
                        }
                        else
                        {
                            project.mActionBaseDirectory = reader.GetAttribute("ActionBaseDirectory") ?? string.Empty;
                        }
                        // Without an UpdateType attribute mUpdateType keeps its existing value,
                        // and the KJUpdate check below is made against that value.
                        attributeText = reader.GetAttribute("UpdateType");
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            project.mUpdateType = (UpdateType)Enum.Parse(typeof(UpdateType), attributeText);
                            // The custom updater settings are read only for update types other
                            // than KJUpdate. The logo, title and framework settings are read only
                            // for KJUpdate.
                            if (project.mUpdateType != UpdateType.KJUpdate)
                            {
                                attributeText = reader.GetAttribute("CustomUpdaterFileName");
                                string allowUncompressedFilesText = reader.GetAttribute("AllowUncompressedFiles");
                                if (!string.IsNullOrEmpty(allowUncompressedFilesText))
                                {
                                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0".
                                    // Other text throws.
                                    project.mAllowUncompressedFiles = XmlConvert.ToBoolean(allowUncompressedFilesText);
                                }
                                // only assign a non-null string.
                                if (!string.IsNullOrEmpty(attributeText))
                                {
                                    // An empty or missing file name leaves mCustomUpdaterFileName
                                    // unchanged rather than clearing it. CustomUpdaterArguments
                                    // below follows the same rule.
                                    project.mCustomUpdaterFileName = attributeText;
                                }
                                attributeText = reader.GetAttribute("CustomUpdaterArguments");
                                if (!string.IsNullOrEmpty(attributeText))
                                {
                                    project.mCustomUpdaterArguments = attributeText;
                                }
                            }
                        }
                        // This runs whether mUpdateType came from the attribute or from the
                        // project's existing value. A file without UpdateType can therefore still
                        // load the logo and title settings when that value is KJUpdate.
                        if (project.mUpdateType == UpdateType.KJUpdate)
                        {
                            attributeText = reader.GetAttribute("UpdateLogoImage");
                            if (!string.IsNullOrEmpty(attributeText))
                            {
                                // The stream stays open for the lifetime of the image, as GDI+ requires.
                                project.mUpdateLogoImage = Image.FromStream(new MemoryStream(Convert.FromBase64String(attributeText)));
                            }
                            // The title text is assigned even when the attribute is missing, in
                            // which case it becomes null. Null titles are later copied as-is into
                            // the per-culture titles when useSingleLanguage is set.
                            project.mUpdateTitleText = reader.GetAttribute("UpdateTitleText");
                            string targetFrameworkString = reader.GetAttribute("DynamicActionTargetFramework");
                            if (!string.IsNullOrEmpty(targetFrameworkString))
                            {
                                // Any stored value other than "v4.0" marks the project as legacy,
                                // even when a matching framework is found by the loop that
                                // follows.
                                if (targetFrameworkString != "v4.0")
                                {
                                    legacy = true;
                                }
                                // The first available framework whose CompilerVersion equals the
                                // stored text is used. If none matches,
                                // DynamicActionTargetFramework keeps its current value.
                                foreach (TargetFramework framework in TargetFramework.AvailableFrameworks)
                                {
                                    if (framework.CompilerVersion == targetFrameworkString)
                                    {
                                        project.DynamicActionTargetFramework = framework;
                                        break;
                                    }
                                }
                            }
                            string debugCompileValue = reader.GetAttribute("EnableDynamicActionDebugging");
                            if (!string.IsNullOrEmpty(debugCompileValue))
                            {
                                // Dynamic action debugging is changed only when the attribute is
                                // present. Otherwise it keeps its existing setting.
                                project.mEnableDynamicActionDebugging = XmlConvert.ToBoolean(debugCompileValue);
                            }
                        }
                        //Load the new UACLauncher.exe, this is for backwards compatibility issues.
                        attributeText = reader.GetAttribute("UACLauncher");
                        // The launcher bytes are stored base64-encoded in the attribute. Files
                        // without the attribute leave mUacLauncherData untouched.
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            project.mUacLauncherData = Convert.FromBase64String(attributeText);
                        }
                        //Load the new UACLauncher.exe, this is for backwards compatibility issues.
                        attributeText = reader.GetAttribute("HasCustomUACLauncher");
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            project.mHasCustomUacLauncher = XmlConvert.ToBoolean(attributeText);
                        }
                        attributeText = reader.GetAttribute("CustomUpdateUI");
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            // The custom UI payload is decoded the same way as the launcher.
                            // Malformed base64 throws FormatException.
                            project.mCustomUIData = Convert.FromBase64String(attributeText);
                        }
                        attributeText = reader.GetAttribute("UseCustomUpdateUI");
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            project.mUseCustomUpdateUI = XmlConvert.ToBoolean(attributeText);
                        }
                        attributeText = reader.GetAttribute("UseAspNetReportingUI");
                        if (!string.IsNullOrEmpty(attributeText))
                        {
                            // Convert.ToBoolean accepts only "True" or "False" in any letter case,
                            // unlike XmlConvert.ToBoolean used by its neighbours. A value of "1"
                            // throws FormatException here.
                            project.mUseAspNetReportingUI = Convert.ToBoolean(attributeText);
                        }
                        attributeText = reader.GetAttribute("UseRichTextSummaries");
                        if(!string.IsNullOrEmpty(attributeText))
                        {
                            project.mUseRichSummaries = XmlConvert.ToBoolean(attributeText);
                        }
                        // ReadToFollowing searches forward from the Properties element for
                        // CurrentSummary. ReadElementContentAsString then consumes the whole
                        // element and leaves the reader on the node after its end tag.
                        reader.ReadToFollowing("CurrentSummary");
                        project.CurrentPlainSummary = reader.ReadElementContentAsString();
                        // This skip loop is used after every section. IsStartElement moves past
                        // non-content nodes, and the loop keeps calling Read until it reaches a
                        // start element at Properties' depth or the document ends. Sections are
                        // consumed only in the order checked below, and a section whose check has
                        // already been passed is not revisited.
                        while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) { }
                        // CurrentRichSummary is optional. When it is absent, the reader stays on
                        // whichever section comes next, and that section is matched by a later
                        // check.
                        if(reader.LocalName == "CurrentRichSummary")
                        {
                            project.CurrentRichSummary = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        if(reader.LocalName == "DefaultRichTextFormat")
                        {
                            // The font name and size start from the project's current default
                            // settings, so attributes missing from the element keep those values.
                            // Bold, underline and italic start false instead.
                            string fontName = project.mDefaultRichTextSettings.FontName;
                            int fontSize = project.mDefaultRichTextSettings.FontSize;
                            string fontAttr = reader.GetAttribute("FontName");
                            bool bold = false, underline = false, italic = false;

                            if(!string.IsNullOrEmpty(fontAttr))
                            {
                                fontName = fontAttr;
                            }
                            fontAttr = reader.GetAttribute("FontSize");
                            if(!string.IsNullOrEmpty(fontAttr))
                            {
                                float size = XmlConvert.ToSingle(fontAttr);
                                // The legacy point size is mapped to a 1–7 scale using half-open
                                // bands. For example, 11 gives 2, 16 gives 4, 24 gives 6 and 40
                                // gives 7. A value of exactly 12 falls in the third band and gives
                                // 3.
                                if(size < 10)
                                {
                                    fontSize = 1;
                                }
                                else if(size >= 10 && size < 12)
                                {
                                    fontSize = 2;
                                }
                                else if(size >= 12 && size < 14)
                                {
                                    fontSize = 3;
                                }
                                else if(size >= 14 && size < 18)
                                {
                                    fontSize = 4;
                                }
                                else if(size >= 18 && size < 24)
                                {
                                    fontSize = 5;
                                }
                                else if(size >= 24 && size < 36)
                                {
                                    fontSize = 6;
                                }
                                else if(size >= 36)
                                {
                                    fontSize = 7;
                                }
                            }
                            // this is the more acurate measurement of font size and it is intentionally after the
                            // legacy element so thatFontSizeInt takes presidence. the RichTextFormatSettings make sure
                            // this is a valid value.
                            fontAttr = reader.GetAttribute("FontSizeInt");
                            if (!string.IsNullOrEmpty(fontAttr))
                            {
                                // FontSizeInt is applied after the point-size mapping, so when
                                // both are present, the integer replaces the mapped value. For
                                // example, FontSize 16 with FontSizeInt 3 ends up as 3.
                                fontSize = XmlConvert.ToInt32(fontAttr);
                            }
                            attributeText = reader.GetAttribute("Bold");
                            if (!string.IsNullOrEmpty(attributeText))
                            {
                                bold = XmlConvert.ToBoolean(attributeText);
                            }
                            attributeText = reader.GetAttribute("Italic");
                            if (!string.IsNullOrEmpty(attributeText))
                            {
                                italic = XmlConvert.ToBoolean(attributeText);
                            }
                            attributeText = reader.GetAttribute("Underline");
                            if (!string.IsNullOrEmpty(attributeText))
                            {
                                underline = XmlConvert.ToBoolean(attributeText);
                            }
                            // A new settings object replaces the old one, built from the defaults
                            // and attribute overrides gathered above.
                            project.mDefaultRichTextSettings = new RichTextFormatSettings(fontName, fontSize, bold, underline, italic);
                            // The reader is still on the DefaultRichTextFormat start tag, which is
                            // itself a start element at Properties' depth. Without this Read, the
                            // skip loop below would stop immediately and no later section check
                            // would match.
                            reader.Read();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        if (reader.LocalName == "CurrentCustomData")
                        {
                            // CurrentCustomData and the two no-update texts that follow are
                            // optional. When absent they keep their current values, unlike the
                            // build scripts, which are reset to empty.
                            project.CurrentCustomData = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }

                        if (reader.LocalName == "NoUpdateDisplayText")
                        {
                            project.PlainNoUpdateDisplayText = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        if (reader.LocalName == "RichNoUpdateDisplayText")
                        {
                            project.RichNoUpdateDisplayText = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        if (reader.LocalName == "PreBuildScript")
                        {
                            project.PreBuildScript = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        else
                        {
                            // A missing PreBuildScript element resets the script to an empty
                            // string rather than leaving a previous value.
                            project.PreBuildScript = string.Empty;
                        }
                        if (reader.LocalName == "PostBuildScript")
                        {
                            project.PostBuildScript = reader.ReadElementContentAsString();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        else
                        {
                            // PostBuildScript follows the same rule: absent means empty.
                            project.PostBuildScript = string.Empty;
                        }
                        if (reader.LocalName == "AssemblyReferences")
                        {
                            // Each Reference becomes an AssemblyReference built from its Location
                            // and AssemblyName attributes. Duplicates are kept, unlike the dynamic
                            // action references further down.
                            if (reader.ReadToDescendant("Reference"))
                            {
                                do
                                {
                                    AssemblyReference association = new AssemblyReference(
                                        reader.GetAttribute("Location"), 
                                        reader.GetAttribute("AssemblyName"));
                                    project.mAssemblyReferences.Add(association);
                                }
                                while (reader.ReadToNextSibling("Reference"));
                            }
                            else
                            {
                                // ReadToDescendant returns false without moving when
                                // AssemblyReferences is an empty element. This Read steps off it
                                // so the skip loop does not stop on the same element. Every
                                // empty-section branch below uses the same step.
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) {/*skip*/}
                        }
                        if (reader.LocalName == "CustomUIDependencies")
                        {
                            if (reader.ReadToDescendant("File"))
                            {
                                try
                                {
                                    // Validation on the dependency collection is suspended during
                                    // the bulk add and resumed in the finally block, even if an
                                    // Add throws.
                                    project.mCustomUIDependencies.SuspendValidation();
                                    do
                                    {
                                        project.mCustomUIDependencies.Add(reader.GetAttribute("Name"));
                                    }
                                    while (reader.ReadToNextSibling("File"));
                                }
                                finally
                                {
                                    project.mCustomUIDependencies.ResumeValidation();
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) {/*skip*/}
                        }
                        // Targets is cleared whether or not a CurrentTargets section follows, so a
                        // file without targets loads with an empty list.
                        project.Targets.Clear();
                        if (reader.LocalName == "CurrentTargets")
                        {
                            // this is the target selection.
                            if (reader.ReadToDescendant("Target"))
                            {
                                // Each target is inserted at index 0, so the list ends up in
                                // reverse file order. Targets A, B, C in the file become C, B, A.
                                // The number and includeAllGreater attributes are required:
                                // Version and bool.Parse throw on missing text.
                                project.Targets.Insert(0, new TargetVersion(
                                    new Version(reader.GetAttribute("number")),
                                    bool.Parse(reader.GetAttribute("includeAllGreater"))));
                                while (reader.ReadToNextSibling("Target"))
                                {
                                    project.Targets.Insert(0, new TargetVersion(
                                        new Version(reader.GetAttribute("number")),
                                        bool.Parse(reader.GetAttribute("includeAllGreater"))));
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) { /*skip*/}
                        }
                        // originalDirector holds the published directory state stored in older
                        // files. It is used later both to create a saved director file and to
                        // import old build outputs into the log.
                        UpdateDirectory originalDirector;
                        if (reader.LocalName == "Director")
                        {
                            // this is the original state of the published directory.
                            using (XmlReader subReader = reader.ReadSubtree())
                            {
                                // Advances the subtree reader to its first element node before
                                // descending to LannoRexUpdate. UpdateDirectory.Load then only sees
                                // the content of Director.
                                subReader.Read();
                                // After the first Read the subtree reader is normally already on
                                // the Director element, so this loop only advances past any
                                // non-element nodes that come first.
                                do
                                {
                                } while (subReader.NodeType != XmlNodeType.Element && subReader.Read());
                                subReader.ReadToDescendant("LannoRexUpdate");
                                // The subtree reader is disposed when the using block ends, which
                                // leaves the main reader on Director's end tag. The skip loop then
                                // moves on to the next section.
                                originalDirector = UpdateDirectory.Load(subReader);
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        else
                        {
                            // null marks that no Director section was present, which turns off
                            // both of the backward-compatible steps near the end of loading.
                            originalDirector = null;
                        }
                        // Actions
                        if (reader.LocalName == "Actions")
                        {
                            // The Actions section fills the first list in mActionListSet, with a
                            // null name. No skip loop follows, so the next check relies on where
                            // readActionList leaves the reader.
                            readActionList(reader, project, project.mActionListSet[0], null);
                        }
                        if (reader.LocalName == "SecondaryActionLists")
                        {
                            if (reader.ReadToDescendant("ActionList"))
                            {
                                do
                                {
                                    // subActionDepth is the depth of this ActionList element. The
                                    // skip loop after SkippedIndexes stops at the first start
                                    // element no deeper than it, which is the next ActionList or
                                    // the next top-level section.
                                    int subActionDepth = reader.Depth;
                                    string subActionName = reader.GetAttribute("name");
                                    // Each secondary list is built with the project's Serializer
                                    // and RawSerializer and filled from its own Actions child
                                    // before it is added to the set.
                                    ProjectActionList subActionList = new ProjectActionList(project, Serializer, RawSerializer);
                                    reader.ReadToDescendant("Actions");
                                    readActionList(reader, project, subActionList, subActionName);
                                    // Skipped indexes can be applied only after readActionList has
                                    // created the builders, because each index is checked against
                                    // ActionBuilders.Count.
                                    if (reader.LocalName == "SkippedIndexes" && reader.IsStartElement())
                                    {
                                        if (reader.ReadToDescendant("BuilderIndex"))
                                        {
                                            while (true)
                                            {
                                                int index = XmlConvert.ToInt32(reader.GetAttribute("value"));
                                                // Indexes outside the builder range are ignored
                                                // rather than treated as errors. With 3 builders,
                                                // index 2 is marked skipped and index 5 is dropped.
                                                if (index >= 0 && index < subActionList.ActionBuilders.Count)
                                                {
                                                    subActionList.ActionBuilders.SetIsBuilderSkipped(
                                                        subActionList.ActionBuilders[index], true, true);
                                                }
                                                // ReadStartElement consumes the BuilderIndex element
                                                // and moves to the next node. If that node is the
                                                // SkippedIndexes end tag the loop ends. If it is
                                                // another BuilderIndex the loop repeats. Otherwise
                                                // ReadToNextSibling searches for one.
                                                reader.ReadStartElement();
                                                if (reader.NodeType == XmlNodeType.EndElement &&
                                                    reader.LocalName == "SkippedIndexes")
                                                {
                                                    break;
                                                }
                                                else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "BuilderIndex")
                                                {
                                                    continue;
                                                }
                                                if (!reader.ReadToNextSibling("BuilderIndex"))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            reader.Read();
                                        }
                                        while ((!reader.IsStartElement() || 
                                            reader.Depth > subActionDepth) && reader.Read())
                                        {/*skip*/}
                                        
                                    }
                                    // Secondary lists are appended to mActionListSet in file
                                    // order, after the list that was filled from the Actions
                                    // section.
                                    project.mActionListSet.Add(subActionList);
                                    // If the reader is not already on the next ActionList, the
                                    // loop ends once it is back at Properties' depth or shallower.
                                    // Otherwise it looks for a following ActionList sibling and
                                    // stops when there is none.
                                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "ActionList")
                                    {
                                        if (reader.Depth <= propDepth)
                                        {
                                            break;
                                        }
                                        else if (!reader.ReadToNextSibling("ActionList"))
                                        {
                                            break;
                                        }
                                    }
                                } while (true);
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }

                        if (reader.LocalName == "ExtraFiles")
                        {
                            if (reader.ReadToDescendant("File"))
                            {
                                try
                                {
                                    // Validation on the extra file collection is suspended during
                                    // the bulk add and resumed in the finally block, even if an
                                    // Add throws.
                                    project.mExtraFileNames.SuspendValidation();
                                    do
                                    {
                                        project.mExtraFileNames.Add(reader.GetAttribute("Name"));
                                    }
                                    while (reader.ReadToNextSibling("File"));
                                }
                                finally
                                {
                                    project.mExtraFileNames.ResumeValidation();
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        // strippedCultures collects cultures that resolved to a CultureInfo but
                        // could not be added to ExtraLanguages. It is exposed afterwards as a
                        // read-only collection, which is empty when nothing was stripped.
                        List<CultureInfo> strippedCultures = new List<CultureInfo>();
                        // useSingleLanguage defaults to false. When true, the final loop fills
                        // missing per-culture texts with the untranslated text instead of an empty
                        // string.
                        bool useSingleLanguage = false;
                        if (reader.LocalName == "ExtraLanguages")
                        {
                            string singleLanguageAttr = reader.GetAttribute("useSingleLanguage");
                            if(!string.IsNullOrEmpty(singleLanguageAttr))
                            {
                                useSingleLanguage = XmlConvert.ToBoolean(singleLanguageAttr);
                            }
                            if (reader.ReadToDescendant("Culture"))
                            {
                                do
                                {
                                    CultureInfo culture;
                                    try
                                    {
                                        // CultureNotFoundException derives from ArgumentException,
                                        // so an unknown culture name gives null here. Such a
                                        // culture is skipped entirely and is not recorded as
                                        // stripped.
                                        culture = CultureInfo.GetCultureInfo(reader.GetAttribute("name"));
                                    }
                                    catch(ArgumentException) // invalid name on a read.
                                    {
                                        culture = null;
                                    }
                                    // Cultures already in ExtraLanguages are skipped, so a name
                                    // repeated in the file is added once.
                                    if(culture != null && !project.ExtraLanguages.Contains(culture))
                                    {
                                        // guard against this throwing exceptions when loading invalid file 
                                        // definitions used in PC shrink-wrapped installers.
                                        try
                                        {
                                            project.ExtraLanguages.Add(CultureInfo.GetCultureInfo(reader.GetAttribute("name")));
                                        }
                                        catch(ArgumentException)
                                        {
                                            // A culture is recorded as stripped only when the Add
                                            // itself throws ArgumentException. The culture that
                                            // was resolved first is the one kept in the list.
                                            strippedCultures.Add(culture);
                                        }
                                    }
                                }
                                while (reader.ReadToNextSibling("Culture"));
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        project.mStrippedLanguages = new ReadOnlyCollection<CultureInfo>(strippedCultures);
                        if (reader.LocalName == "TranslatedSummaryTexts")
                        {
                            // Each Item is read and consumed. Its text is stored only when its
                            // culture attribute is non-empty and already a key in the dictionary,
                            // so items for unknown cultures are discarded. The three-way check
                            // after each read either ends at the section's end tag, repeats on an
                            // adjacent Item, or searches for the next sibling.
                            if (reader.ReadToDescendant("Item"))
                            {
                                while (true)
                                {
                                    string culture = reader.GetAttribute("culture");
                                    string value = reader.ReadElementContentAsString();
                                    if (!string.IsNullOrEmpty(culture) &&
                                        project.mTranslatedPlainSummaryTexts.ContainsKey(culture))
                                    {
                                        project.mTranslatedPlainSummaryTexts[culture] = value;
                                    }
                                    if(reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "TranslatedSummaryTexts")
                                    {
                                        break;
                                    }
                                    else if(reader.NodeType == XmlNodeType.Element &&
                                        reader.LocalName == "Item")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("Item"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) {/*skip*/}
                        }
                        // After the section, every extra language's entry that holds null is
                        // replaced with an empty string. Each translated text dictionary below
                        // gets the same pass.
                        foreach(CultureInfo culture in project.ExtraLanguages)
                        {
                            project.mTranslatedPlainSummaryTexts[culture.Name] =
                                project.mTranslatedPlainSummaryTexts[culture.Name] ?? string.Empty;
                        }
                        // Rich summaries are loaded with the same Item loop, storing values only
                        // for cultures already present as keys.
                        if (reader.LocalName == "TranslatedRichSummaries")
                        {
                            if (reader.ReadToDescendant("Item"))
                            {
                                while (true)
                                {
                                    string culture = reader.GetAttribute("culture");
                                    string value = reader.ReadElementContentAsString();
                                    if (!string.IsNullOrEmpty(culture) &&
                                        project.mTranslatedRichSummaries.ContainsKey(culture))
                                    {
                                        project.mTranslatedRichSummaries[culture] = value;
                                    }
                                    if (reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "TranslatedRichSummaries")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element &&
                                        reader.LocalName == "Item")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("Item"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) { /*skip*/}
                        }
                        foreach (CultureInfo culture in project.ExtraLanguages)
                        {
                            project.mTranslatedRichSummaries[culture.Name] =
                                project.mTranslatedRichSummaries[culture.Name] ?? string.Empty;
                        }
                        // Translated update titles follow the same Item loop and key check.
                        if (reader.LocalName == "TranslatedUpdateTitleTexts")
                        {
                            if (reader.ReadToDescendant("Item"))
                            {
                                while (true)
                                {
                                    string culture = reader.GetAttribute("culture");
                                    string value = reader.ReadElementContentAsString();
                                    if (!string.IsNullOrEmpty(culture) &&
                                        project.mTranslatedUpdateTitleTexts.ContainsKey(culture))
                                    {
                                        project.mTranslatedUpdateTitleTexts[culture] = value;
                                    }
                                    if (reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "TranslatedUpdateTitleTexts")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element &&
                                        reader.LocalName == "Item")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("Item"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        foreach (CultureInfo culture in project.ExtraLanguages)
                        {
                            project.mTranslatedUpdateTitleTexts[culture.Name] =
                                project.mTranslatedUpdateTitleTexts[culture.Name] ?? string.Empty;
                        }
                        // Translated plain no-update texts follow the same Item loop and key
                        // check.
                        if (reader.LocalName == "TranslatedNoUpdateDisplayTexts")
                        {
                            if (reader.ReadToDescendant("Item"))
                            {
                                while (true)
                                {
                                    string culture = reader.GetAttribute("culture");
                                    string value = reader.ReadElementContentAsString();
                                    if (!string.IsNullOrEmpty(culture) &&
                                        project.mTranslatedPlainNoUpdateDisplayTexts.ContainsKey(culture))
                                    {
                                        project.mTranslatedPlainNoUpdateDisplayTexts[culture] = value;
                                    }
                                    if (reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "TranslatedNoUpdateDisplayTexts")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element &&
                                        reader.LocalName == "Item")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("Item"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        foreach (CultureInfo culture in project.ExtraLanguages)
                        {
                            project.mTranslatedPlainNoUpdateDisplayTexts[culture.Name] =
                                project.mTranslatedPlainNoUpdateDisplayTexts[culture.Name] ?? string.Empty;
                        }
                        // Translated rich no-update texts follow the same Item loop and key check.
                        if (reader.LocalName == "TranslatedRichNoUpdateDisplayTexts")
                        {
                            if (reader.ReadToDescendant("Item"))
                            {
                                while (true)
                                {
                                    string culture = reader.GetAttribute("culture");
                                    string value = reader.ReadElementContentAsString();
                                    if (!string.IsNullOrEmpty(culture) &&
                                        project.mTranslatedRichNoUpdateDisplayTexts.ContainsKey(culture))
                                    {
                                        project.mTranslatedRichNoUpdateDisplayTexts[culture] = value;
                                    }
                                    if (reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "TranslatedRichNoUpdateDisplayTexts")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element &&
                                        reader.LocalName == "Item")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("Item"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        foreach (CultureInfo culture in project.ExtraLanguages)
                        {
                            project.mTranslatedRichNoUpdateDisplayTexts[culture.Name] =
                                project.mTranslatedRichNoUpdateDisplayTexts[culture.Name] ?? string.Empty;
                        }
                        //apply any skipped actions.
                        if (reader.LocalName == "SkippedBuilderIndexes")
                        {
                            // These indexes apply to the first action list. They can be resolved
                            // because that list's builders were created from the Actions section
                            // earlier, and out-of-range indexes are ignored as in the secondary
                            // lists.
                            if (reader.ReadToDescendant("BuilderIndex"))
                            {
                                while (true)
                                {
                                    int index = XmlConvert.ToInt32(reader.GetAttribute("value"));
                                    if (index >= 0 && index < project.mActionListSet[0].ActionBuilders.Count)
                                    {
                                        project.mActionListSet[0].ActionBuilders.SetIsBuilderSkipped(
                                            project.mActionListSet[0].ActionBuilders[index], true, true);
                                    }
                                    reader.ReadStartElement();
                                    if (reader.NodeType == XmlNodeType.EndElement &&
                                        reader.LocalName == "SkippedBuilderIndexes")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "BuilderIndex")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("BuilderIndex"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        // The dictionary stays null when VersionBuildOutputs is absent, which is
                        // how the import step at the end tells "no section" apart from "empty
                        // section".
                        Dictionary<Version, string> oldBuildOutputDictionary = null;
                        if (reader.LocalName == "VersionBuildOutputs")
                        {
                            oldBuildOutputDictionary = new Dictionary<Version, string>();
                            if (reader.ReadToDescendant("BuildOutput"))
                            {
                                while (true)
                                {
                                    Version version = new Version(reader.GetAttribute("Version"));
                                    string content = reader.ReadElementContentAsString();
                                    // Outputs are keyed by version. If a version appears twice,
                                    // the later element's content replaces the earlier one.
                                    oldBuildOutputDictionary[version] = content;
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "VersionBuildOutputs")
                                    {
                                        break;
                                    }
                                    else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "BuildOutput")
                                    {
                                        continue;
                                    }
                                    if (!reader.ReadToNextSibling("BuildOutput"))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read())
                            {/*skip*/}
                        }
                        if (reader.LocalName == "DynamicActionAssemblyReferences")
                        {
                            // Existing dynamic references are cleared only when this section is
                            // present. Each reference is added once, with duplicates detected
                            // through the collection's Contains.
                            project.mDynamicActionAssemblyReferences.Clear();
                            if (reader.ReadToDescendant("Reference"))
                            {
                                do
                                {
                                    DynamicActionAssemblyReference association = 
                                        new DynamicActionAssemblyReference(
                                            reader.GetAttribute("Path"),
                                            reader.GetAttribute("AssemblyName"));
                                    if (!project.mDynamicActionAssemblyReferences.Contains(association))
                                    {
                                        project.mDynamicActionAssemblyReferences.Add(association);
                                    }
                                } while (reader.ReadToNextSibling("Reference"));
                            }
                            else
                            {
                                reader.Read();
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) {/*skip*/}
                            // For a project marked legacy, the target framework is switched to the
                            // first available framework whose CompilerVersion is "v4.0". Because
                            // this sits inside the section check, a legacy file without
                            // DynamicActionAssemblyReferences keeps its stored framework.
                            if (legacy)
                            {
                                foreach (TargetFramework framework in TargetFramework.AvailableFrameworks)
                                {
                                    if (framework.CompilerVersion == "v4.0")
                                    {
                                        project.DynamicActionTargetFramework = framework;
                                        break;
                                    }
                                }
                            }
                        }
                        if (reader.LocalName == "PublishLocations")
                        {
                            if (reader.ReadToDescendant("PublishLocation"))
                            {
                                do
                                {
                                    // Every PublishLocation is loaded, but only one whose
                                    // RawUploadDirectory equals ServerLoginManager.PUBLISHLOCATION
                                    // is kept. Each match clears the list first, so the last
                                    // matching element wins and all others are discarded.
                                    PublishLocation publishLocation = new PublishLocation();
                                    publishLocation.LoadFromXml(reader);
                                    if (publishLocation.RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION)
                                    {
                                        project.mPublishLocations.Clear();
                                        project.mPublishLocations.Add(publishLocation);
                                    }
                                } while (reader.ReadToNextSibling("PublishLocation"));
                            }
                            // When user preferences mark local publishing for this application, a
                            // local location is added after the file's entries. It gets a
                            // directory and is set active only if a local directory is also
                            // stored. This step runs only when a PublishLocations section exists.
                            if (UserPreferences.GetUserPreferences().LocalPublishEnabled.ContainsKey(project.ApplicationId))
                            {
                                PublishLocation publishLocation = new PublishLocation();
                                if (UserPreferences.GetUserPreferences().LocalPublishDirectories.ContainsKey(project.ApplicationId))
                                {
                                    publishLocation.RawUploadDirectory = UserPreferences.GetUserPreferences().LocalPublishDirectories[project.ApplicationId];
                                    publishLocation.IsActive = true;
                                }
                                project.mPublishLocations.Add(publishLocation);
                            }
                            // If the reader is still on the PublishLocations start tag, as with an
                            // empty element, it is moved off so the skip loop does not stop on the
                            // same element.
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "PublishLocations")
                                reader.Read();
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) { /*skip*/}
                        }
                        // Saved director files are cleared before reading, so a file without this
                        // section loads with none.
                        project.mSavedDirectorFiles.Clear();
                        if (reader.LocalName == "SavedDirectorFiles")
                        {
                            if(reader.ReadToDescendant("DirectorFile"))
                            {
                                do
                                {
                                    SavedDirectorFile savedDirectorFile = new SavedDirectorFile(reader);
                                    // Entries are keyed by UploadDirectory, so a later
                                    // DirectorFile for the same directory replaces an earlier one.
                                    project.mSavedDirectorFiles[savedDirectorFile.UploadDirectory] = savedDirectorFile;
                                }
                                while(reader.ReadToNextSibling("DirectorFile"));
                            }
                            while ((!reader.IsStartElement() || reader.Depth != propDepth) && reader.Read()) { /*skip*/}
                        }
                        // NOTE: backwards compatibility. this writes the director file
                        // to a history and saves it as if it was the latest UploadDirectory,
                        // without actually publishing it.
                        if (originalDirector != null && project.mSavedDirectorFiles.Count == 0 && !string.IsNullOrEmpty(buildLocation))
                        {
                            project.SaveDirectorFile(project.ReconstructPath(buildLocation), originalDirector);
                        }
                        // This loop adds only keys that are still missing from each translated
                        // text dictionary. With useSingleLanguage, a missing culture gets a copy
                        // of the untranslated text. For example, a missing summary for a culture
                        // gets mCurrentPlainSummary. Otherwise it gets an empty string.
                        foreach(CultureInfo culture in project.mExtraLanguages)
                        {
                            if(!project.mTranslatedPlainNoUpdateDisplayTexts.ContainsKey(culture.Name))
                            {
                                if (useSingleLanguage)
                                {
                                    project.mTranslatedPlainNoUpdateDisplayTexts.Add(culture.Name,
                                        project.mPlainNoUpdateDisplayText);
                                }
                                else
                                {
                                    project.mTranslatedPlainNoUpdateDisplayTexts.Add(culture.Name,
                                        string.Empty);
                                }
                            }
                            if(!project.mTranslatedRichNoUpdateDisplayTexts.ContainsKey(culture.Name))
                            {
                                if (useSingleLanguage)
                                {
                                    project.mTranslatedRichNoUpdateDisplayTexts.Add(culture.Name,
                                        project.mRichNoUpdateDisplayText);
                                }
                                else
                                {
                                    project.mTranslatedRichNoUpdateDisplayTexts.Add(culture.Name,
                                        string.Empty);
                                }
                            }
                            if(!project.mTranslatedPlainSummaryTexts.ContainsKey(culture.Name))
                            {
                                if (useSingleLanguage)
                                {
                                    project.mTranslatedPlainSummaryTexts.Add(culture.Name,
                                        project.mCurrentPlainSummary);
                                }
                                else
                                {
                                    project.mTranslatedPlainSummaryTexts.Add(culture.Name,
                                        string.Empty);
                                }
                            }
                            if (!project.mTranslatedRichSummaries.ContainsKey(culture.Name))
                            {
                                if (useSingleLanguage)
                                {
                                    project.mTranslatedRichSummaries.Add(culture.Name,
                                        project.mCurrentRichSummary);
                                }
                                else
                                {
                                    project.mTranslatedRichSummaries.Add(culture.Name,
                                        string.Empty);
                                }
                            }
                            if(!project.mTranslatedUpdateTitleTexts.ContainsKey(culture.Name))
                            {
                                if (useSingleLanguage)
                                {
                                    project.mTranslatedUpdateTitleTexts.Add(culture.Name,
                                        project.mUpdateTitleText);
                                }
                                else
                                {
                                    project.mTranslatedUpdateTitleTexts.Add(culture.Name, string.Empty);
                                }
                            }
                        }
                        // Old build outputs are copied into the log only when the log is still
                        // empty and both the outputs and the original director exist, so reopening
                        // a project does not import them a second time.
                        if (oldBuildOutputDictionary != null && originalDirector != null && project.mLogFile.IsEmpty)
                        {
                            foreach (KeyValuePair<Version, string> item in oldBuildOutputDictionary)
                            {
                                // Only versions that the original director still contains are
                                // logged. Each entry takes its posted date and signature from that
                                // director's update, and outputs for other versions are dropped.
                                if (originalDirector.ContainsUpdate(item.Key))
                                {
                                    UpdateDirectoryUpdate update = originalDirector.GetUpdate(item.Key);
                                    project.mLogFile.AppendUpdateLog(new ProjectLogEntryId(item.Key, update.PostedDateUtc, update.Signature), item.Value, null);
                                    project.MarkDirty();
                                }
                            }
                        }
                        // When readNewProjectHeader asked for it, the whole project is written
                        // back through a transaction on the locked file. The writer is flushed and
                        // disposed before Commit runs.
                        if (rewriteHeader)
                        {
                            using(IFileTransaction transaction = project.mFile.BeginTransaction())
                            {
                                using(XmlWriter writer = XmlWriter.Create(transaction.Stream,
                                    ActionSerializer.CreateWriterSettings()))
                                {
                                    project.persistToFile(writer);
                                    writer.Flush();
                                }
                                transaction.Commit();
                            }
                        }
                    }
                }
                finally
                {
                    // Rechecking is resumed here whether or not loading succeeded, matching the
                    // SuspendRechecking call before the reader was opened.
                    project.mActionListSet.ResumeRechecking();
                }
                // MarkClean runs after every assignment above, so the freshly loaded project
                // starts out not dirty.
                project.MarkClean();
            }
            catch(Exception)
            {
                // The null check covers a failure while the log file itself was being created,
                // when mLogFile was never assigned.
                if(project.mLogFile != null)
                {
                    project.mLogFile.Close();
                }
                // A bare throw rethrows the original exception with its stack trace after the log
                // file is closed.
                throw;
            }
            // The undo manager is created only on the success path, after rechecking has resumed
            // and the project has been marked clean.
            project.mUndoManager = new ActionListsUndoManager(project);
            return project;
		}
	}
}
