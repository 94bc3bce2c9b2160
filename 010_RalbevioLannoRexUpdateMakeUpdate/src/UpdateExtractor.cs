/*
 * Unpacks an update package into a new versioned subfolder and rebuilds the package's action list
 * from its update.xml entry. Extract reads every action through readActions, uses processActions
 * to map packaged entry names to their destination names, and then writes each entry under its
 * mapped name. Entries that would land outside the target folder are refused, and name collisions
 * get a counter. ExtractActions reads the same actions but turns each one into an action builder
 * for a project. Both paths share one lazily created ActionSerializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
    /// <summary>
    /// This class provides methods to extract helper-data from update-packages
    /// </summary>
    internal static class UpdateExtractor {
        #region Private Fields

        /// <summary>
        /// Lock object that guards the one-time creation of mSerializer.
        /// </summary>
        private static object mSerializerLock = new object();
        /// <summary>
        /// Stays null until the Serializer property is first read, then holds the instance that
        /// every later call reuses.
        /// </summary>
        private static ActionSerializer mSerializer;

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the action serializer.
        /// </summary>
        /// <value>The serializer.</value>
        private static ActionSerializer Serializer {
            // Double-checked creation: the outer test skips the lock once the serializer exists,
            // and the inner test stops two threads that both saw null from each creating one.
            get {
                if (mSerializer == null) {
                    lock (mSerializerLock) {
                        if (mSerializer == null) {
                            mSerializer = new ActionSerializer(null);
                        }
                    }
                }

                return mSerializer;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the package read-only with FileShare.Read, so other readers can still open it. The
        /// stream is disposed when Extract returns or throws.
        /// </summary>
        public static string Extract(string packageFileName, string outputFolder, Version version) {
            using (Stream fileStream = File.Open(packageFileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                return Extract(fileStream, outputFolder, version);
            }
        }

        /// <summary>
        /// Returns the folder it created. The name is the version text, and if that name is taken
        /// by a file or folder a counter is tried. For example, with version 1.2.0 and "1.2.0"
        /// already present, the resource format is applied to ("1.2.0", 2), then 3, and so on,
        /// until the name is free.
        /// </summary>
        public static string Extract(Stream packageStream, string outputFolder, Version version) {
            string baseFolder = outputFolder;
            string baseFolderName = version.ToString();
            string actualFolderName = baseFolderName;
            string targetFolder = Path.Combine(baseFolder, actualFolderName);
            // Starts at 1 and is raised before its first use, so the first alternative name uses
            // 2.
            int ch = 1;
            // Files are checked as well as folders, because either one would block CreateDirectory
            // at this path.
            while (Directory.Exists(targetFolder) || File.Exists(targetFolder)) {
                ch += 1;
                actualFolderName = String.Format(CultureInfo.CurrentCulture, Resources.ExtractUpdate_FolderFormat,
                    baseFolderName, ch);
                targetFolder = Path.Combine(baseFolder, actualFolderName);
            }

            Directory.CreateDirectory(targetFolder);

            using (ZReader packageReader = new ZReader(packageStream)) {
                List<ZEntry> entries = new List<ZEntry>(packageReader.Entries);
                List<UpdateAction> actions = new List<UpdateAction>();
                readActions(packageReader, delegate(UpdateAction action, ActionSerializationInfo actionInfo) {
                    actions.Add(action);
                });

                // Keys ignore case, so entry names match the file names in the actions whatever
                // their casing.
                Dictionary<string, string> fileMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                processActions(actions, fileMappings);

                // Every entry, including update.xml itself, is written out. An entry with no
                // mapping keeps its own name.
                foreach (ZEntry entry in entries) {
                    string mappedName;
                    if (fileMappings.TryGetValue(entry.Name, out mappedName) == false) {
                        mappedName = entry.Name;
                    }

                    string targetName = Path.Combine(targetFolder, mappedName);
                    // The mapped name comes from the package and may contain ".." or be rooted,
                    // and Path.Combine returns a rooted second argument unchanged. For example,
                    // "..\x.dll" resolves to the parent of the target folder, so this throws.
                    // Entries written before that point stay on disk.
                    if (isInsideFolder(targetFolder, targetName) == false) {
                        throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture,
                            "Package entry '{0}' resolves to a location outside of the target folder.", entry.Name));
                    }

                    string targetDirectory = Path.GetDirectoryName(targetName);
                    if (Directory.Exists(targetDirectory) == false) {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    // Two entries can map to the same destination name. Later ones are renamed
                    // through the resource format with (prefix, extension, n), starting at n = 2,
                    // until the name is unused.
                    if (File.Exists(targetName)) {
                        int duplicateId = 1;
                        string filePrefix = Path.Combine(Path.GetDirectoryName(targetName),
                                                         Path.GetFileNameWithoutExtension(targetName));
                        string fileSuffix = Path.GetExtension(targetName);
                        while (File.Exists(targetName)) {
                            duplicateId += 1;
                            targetName = String.Format(CultureInfo.InvariantCulture,
                                                       Resources.UpdateExtraction_DuplicateFileNameFormat,
                                                       filePrefix, fileSuffix, duplicateId);
                        }
                    }

                    entry.Extract(targetName);
                }

                return targetFolder;
            }
        }

        /// <summary>
        /// Reads the package's actions back as builders for the given project, keeping the order in
        /// which they appear in update.xml.
        /// </summary>
        public static ActionBuilderCollection ExtractActions(UpdateProject project,
            string packageFileName) {
            using (ZReader packageReader = new ZReader(packageFileName)) {
                ActionBuilderCollection actions = new ActionBuilderCollection(null, null, null);
                readActions(packageReader, delegate(UpdateAction action, ActionSerializationInfo actionInfo) {
                    ActionBuilder actionBuilder = UpdateActionInfo.CreateBuilderForAction(action, project, actionInfo.Description);
                    
                    // Update FolderActions to set the FileMapping source filenames to the destination filename.
                    // This will cause the makeupdate UI to pre-calculate these filenames, which is fine, because 
                    // the make update UI always expects paths relative to the project directory, whereas the 
                    // update packages always contain paths relative to the target folder.
                    FolderAction folderAction = action as FolderAction;
                    if (folderAction != null)
                    {
                        foreach (FileMappingInfo fileMapping in folderAction.FileMappings)
                        {
                            fileMapping.SourceFileName = fileMapping.DestinationFileName;
                        }
                    }

                    // The builder goes into the collection first. Its use-condition flag and
                    // condition are then stored on the collection, keyed by that builder.
                    actions.Add(actionBuilder);
                    actions.SetUseCondition(actionBuilder, actionInfo.UseCondition);
                    actions.SetCondition(actionBuilder, actionInfo.Condition);
                });

                return actions;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Receives each deserialized action together with the serialization info read alongside
        /// it.
        /// </summary>
        private delegate void ProcessActionCallback(UpdateAction action, ActionSerializationInfo actionInfo);

        /// <summary>
        /// Scans the entries for ones named update.xml, compared without regard to case, and calls
        /// the callback once per Action element in document order. If there is no such entry, no
        /// Actions element, or no Action child, the callback is never called and nothing is thrown.
        /// </summary>
        private static void readActions(ZReader reader, ProcessActionCallback callback) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            if (callback == null) {
                throw new ArgumentNullException("callback");
            }

            ActionSerializationInfo actionInfo;

            foreach (ZEntry entry in new List<ZEntry>(reader.Entries)) {
                if (String.Compare("update.xml", entry.Name, StringComparison.OrdinalIgnoreCase) == 0) {
                    // recognized update.xml
                    using (Stream utxmlStream = entry.GetStream())
                    using (XmlReader utxmlReader = XmlReader.Create(utxmlStream)) {
                        // ReadToFollowing finds the first Actions element anywhere in the
                        // document, and ReadToDescendant then positions the reader on its first
                        // Action child.
                        if (utxmlReader.ReadToFollowing("Actions") && utxmlReader.ReadToDescendant("Action")) {
                            do {
                                UpdateAction action = Serializer.Deserialize(utxmlReader, out actionInfo);

                                callback(action, actionInfo);

                                // MoveToContent skips any whitespace, comments or processing
                                // instructions left after the deserialized element, so the sibling
                                // search starts from a content node. The loop ends when no further
                                // Action sibling exists.
                                utxmlReader.MoveToContent();
                            } while (utxmlReader.ReadToNextSibling("Action"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, which resolves ".." segments. The folder gets exactly
        /// one trailing separator, so "C:\out\1.0" does not accept "C:\out\1.0x\a". A path equal to
        /// the folder itself returns false. The comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(string folder, string path) {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A folder action maps each source file name to its destination name. A patch action maps
        /// its patch file name to its target file name. Other actions add nothing. Because the
        /// indexer assigns, a later action overwrites an earlier mapping for the same key instead
        /// of throwing.
        /// </summary>
        private static void processActions(List<UpdateAction> actions, Dictionary<string, string> fileMappings) {
            foreach (UpdateAction action in actions) {
                FolderAction folderAction = action as FolderAction;
                if (folderAction != null) {
                    foreach (FileMappingInfo fileMapping in folderAction.FileMappings) {
                        fileMappings[fileMapping.SourceFileName] = fileMapping.DestinationFileName;
                    }

                    continue;
                }

                PatchFileAction patchAction = action as PatchFileAction;
                if (patchAction != null) {
                    fileMappings[patchAction.PatchFileName] = patchAction.TargetFileName;
                }
            }
        }

        #endregion
    }
}
