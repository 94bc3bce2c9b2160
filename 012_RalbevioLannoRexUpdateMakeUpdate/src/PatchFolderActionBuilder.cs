using System.Xml.Serialization;
using System.IO;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System;
using System.Security.Cryptography;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    /// <summary>
    /// Builds a patch-folder action: at build time it fills FileMappings from the files on disk,
    /// then restores the user's settings afterwards, so the saved project keeps only folders and
    /// filters.
    /// </summary>
    [Serializable]
    [PreserveVisibleNames()]
    class PatchFolderActionBuilder : ActionBuilder, IProjectReferenceActionBuilder {
        #region Fields (2) 

        /// <summary>
        /// Snapshot taken in PrepareForBuild and put back by CleanupAfterBuild; these are null
        /// outside a build.
        /// </summary>
        private PatchFileMappingInfo[] mOriginalMappings;
        private string mOriginalBaseSourceFolder;
        private string mOriginalTargetSourceFolder;
        private string mOriginalExclusionFilter;
        private List<string> mOriginalExclusionFilters;
        private IActionProject mProject;

        #endregion Fields 

        #region Constructors (1) 

        public PatchFolderActionBuilder() {
        }

        #endregion Constructors 

        #region Properties (2) 

        public PatchFolderAction Action {
            get { return (PatchFolderAction) base.Action; }
        }

        internal IActionProject Project {
            get { return ((IProjectReferenceActionBuilder) this).Project; }
        }

        IActionProject IProjectReferenceActionBuilder.Project {
            get { return mProject; }
            set { mProject = value; }
        }

        #endregion Properties 

        #region Methods (5) 

        protected override void InitializeNewAction() {
            initialize();
        }

        protected override void InitializeExistingAction() {
            // Convert old ExclusionFilters value into ExclusionFilterList
            if (!string.IsNullOrEmpty(Action.ExclusionFilters)) {
                // Only convert when the list is still empty, so an action that already has list
                // entries never gets the old filters added a second time.
                if (Action.ExclusionFilterList.Count == 0) {
                    string[] filters = Action.ExclusionFilters.Split(';');
                    foreach (string filter in filters) {
                        if (string.IsNullOrEmpty(filter)) continue;
                        Action.ExclusionFilterList.Add(filter);
                        // A plain name with no wildcard also gets a "*\" form, so a filter like
                        // "a.txt" excludes that file in any subfolder, not only at the top level.
                        if (filter.IndexOf('*') == -1 && filter.IndexOf('?') == -1) {
                            Action.ExclusionFilterList.Add("*\\" + filter);
                        }
                    }
                }
                // Clearing the old value makes the conversion run once; the next load finds it
                // empty and skips this block.
                Action.ExclusionFilters = null;
            }
            
            initialize();
        }

        /// <summary>
        /// Configures the action based upon the user's selections.
        /// </summary>
        internal void Invalidate() {
            // Display text is reset before validation and the change event, so listeners see the
            // new text.
            resetDisplayText();
            ValidateAction();
            OnActionChanged(EventArgs.Empty);
        }

        private void initialize() {
            resetDisplayText();
        }

        /// <summary>
        /// Resets the display text based upon current settings. 
        /// </summary>
        private void resetDisplayText() {
            // An empty or null SubPath picks the text that names only the base folder.
            if (string.IsNullOrEmpty(Action.TargetFolder.SubPath)) {
                base.DisplayText = string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_DefaultDisplayTextNoSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
            }
            else {
                base.DisplayText = string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_DefaultDisplayTextWithSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base), UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
            }
        }

        /// <summary>
        /// Every problem is added to errors, so the user sees them all at once rather than only the
        /// first.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors) {
            bool subPathHasInvalidChars = false;
            bool baseSourcePathHasInvalidChars = false;
            bool targetSourcePathHasInvalidChars = false;

            // Warn about missing Windows SDK
            if (string.IsNullOrEmpty(PatchHelper.GetWindowsSdkBin())) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFileActionBuilder_MissingWindowsSdk);
            }

            // Make sure path names don't contain invalid characters
            
            char[] badChars = PathHelper.GetInvalidExpansionPathChars();
            // The sub path may hold expansion tokens, so it is checked against the expansion-aware
            // set and not against Path.GetInvalidPathChars.
            if (Action.TargetFolder.SubPath != null && Action.TargetFolder.SubPath.IndexOfAny(badChars) != -1) {
                subPathHasInvalidChars = true;
            }
            
            badChars = Path.GetInvalidPathChars();
            if (Action.BaseSourceFolder != null && Action.BaseSourceFolder.IndexOfAny(badChars) != -1) {
                baseSourcePathHasInvalidChars = true;
            }

            if (Action.TargetSourceFolder != null && Action.TargetSourceFolder.IndexOfAny(badChars) != -1) {
                targetSourcePathHasInvalidChars = true;
            }

            if (subPathHasInvalidChars) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_InvalidTargetPathCharacters);
            }
            
            if (baseSourcePathHasInvalidChars) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_InvalidBaseSourcePathCharacters);
            } else if (!Directory.Exists(mProject.ReconstructPath(Action.BaseSourceFolder))) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_MissingBaseSourcePath);
            }

            if (targetSourcePathHasInvalidChars) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_InvalidTargetSourcePathCharacters);
            } else if (!Directory.Exists(mProject.ReconstructPath(Action.TargetSourceFolder))) {
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_MissingTargetSourcePath);
            } 

            // Validate exclusion filter
            StringCollection filters = Action.ExclusionFilterList;
            var invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            // Wildcards and the backslash are legal in a filter, since filters match relative
            // paths such as "*\a.txt".
            invalidChars.RemoveAll(found => found == '*' || found == '?' || found == '\\');
            badChars = invalidChars.ToArray();
            foreach (string item in filters) {
                // Null entries are treated as empty and surrounding spaces are ignored before
                // checking.
                string filter = (item ?? string.Empty).Trim();
                if (filter.IndexOfAny(badChars) != -1) {
                    errors.AddError(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ComparedFolderActionBuilder_Error_InvalidCharacterInFilter, filter, DisplayText));
                }
            }
        }

        /// <summary>
        /// Swaps the user's settings for generated mappings. If anything throws, the snapshot is
        /// restored and the exception is rethrown, so a failed build leaves the action as it was.
        /// </summary>
        public override void PrepareForBuild(BuildContext context) {
            // Save the existing mappings
            mOriginalMappings = new PatchFileMappingInfo[Action.FileMappings.Count];
            for (int i = 0; i < mOriginalMappings.Length; i++) {
                mOriginalMappings[i] = Action.FileMappings[i];
            }
            mOriginalBaseSourceFolder = Action.BaseSourceFolder;
            mOriginalTargetSourceFolder = Action.TargetSourceFolder;
            mOriginalExclusionFilter = Action.ExclusionFilters;

            // The filters are copied because the list is cleared next and the copy is what
            // processDirectory uses.
            mOriginalExclusionFilters = new List<string>(Action.ExclusionFilterList.Count);
            foreach (string filter in Action.ExclusionFilterList) {
                mOriginalExclusionFilters.Add(filter);
            }

            // Clearing both filter forms before the try means CleanupAfterBuild always has a
            // snapshot to restore.
            Action.ExclusionFilters = null;
            Action.ExclusionFilterList.Clear();
            
            try {
                // Clear them out
                Action.FileMappings.Clear();
                Action.BaseSourceFolder = string.Empty;
                Action.TargetSourceFolder = string.Empty;

                // A null folder is treated as empty before ReconstructPath turns it into a full
                // path.
                string baseSourceFolder = mOriginalBaseSourceFolder ?? string.Empty;
                string targetSourceFolder = mOriginalTargetSourceFolder ?? string.Empty;

                baseSourceFolder = mProject.ReconstructPath(baseSourceFolder);
                targetSourceFolder = mProject.ReconstructPath(targetSourceFolder);

                DirectoryInfo baseDirectory = new DirectoryInfo(baseSourceFolder);
                DirectoryInfo targetDirectory = new DirectoryInfo(targetSourceFolder);

                context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_Log, targetSourceFolder, baseSourceFolder));
                if (Action.Recursive) {
                    context.Log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.FolderActionBuilder_Log_IncludeSubdirectories);
                }

                context.Log.Indent();

                // Process all folders in target directory
                // Keep a count of the files that we're creating patches for and those we're not
                int patchCount = 0;
                int copiedCount = 0;

                string targetBasePath = targetDirectory.FullName;

                // Make sure the target base path ends with a separator so it can be stripped from each file path
                if (!targetBasePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) &&
                    !targetBasePath.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal)) {
                    // Example: with target "C:\t", the path becomes "C:\t\", so "C:\t\sub\a.dll"
                    // maps to "sub\a.dll" with no leading separator.
                    targetBasePath += Path.DirectorySeparatorChar;
                }

                // Both counts start at zero and are summed through every level of recursion.
                processDirectory(context, baseDirectory, targetDirectory, targetBasePath, string.Empty, mOriginalExclusionFilters, ref patchCount, ref copiedCount);

                context.Log.Unindent();
                context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_FilesPatchedAndCopied, patchCount, copiedCount));
            } catch (Exception) {
                CleanupAfterBuild(context);
                throw;
            }
        }
        
        /// <summary>
        /// Recursively process a subdirectory path, using all of the current settings configured in the builder.
        /// </summary>
        /// <param name="context">The context object used to track critical values used during the build process.</param>
        /// <param name="baseDirectory">The base subdirectory that holds the original versions of the files.</param>
        /// <param name="targetDirectory">The target subdirectory to enumerate for the files that will be processed.</param>
        /// <param name="targetBasePath">The root path of the target folder, removed from each file path to form the mapped file name.</param>
        /// <param name="pathName">The sub path relative to the target folder that is being processed.</param>
        /// <param name="exclusionFilters">The filters used to exclude files from processing.</param>
        /// <param name="patchCount">A reference to an integer to be updated with the total count of the total number of files that have been updated with a patch.</param>
        /// <param name="copiedCount">A reference to an integer to be updated with the total count of the total number of files that were just copied as full files.</param>
        private void processDirectory(BuildContext context, DirectoryInfo baseDirectory, DirectoryInfo targetDirectory, string targetBasePath, string pathName, IList<string> exclusionFilters, ref int patchCount, ref int copiedCount) {
            // For each file, create a target file name, create a source file name, then call PatchFile with the source, target, and patch destination details.
            foreach (FileInfo targetFile in getFilesWithExclusionFilters(targetDirectory, pathName, exclusionFilters)) {
                // Build the patch destination file name (a randomly generated GUID in a folder that will be correctly assigned later on when the package is being created).
                string patchFileName = Guid.NewGuid().ToString("N");
                // A random name keeps patch files from colliding even when two targets share a
                // name.
                string patchFilePath = Path.Combine(context.BuildDirectory, patchFileName);

                string targetFileName = targetFile.FullName;
                // The base file is looked up at the same relative spot as the target file, inside
                // the matching base subfolder.
                string baseFileName = Path.Combine(baseDirectory.FullName, targetFile.Name);

                // Generate mapping information about source and destination
                PatchFileMappingInfo mappingInfo = new PatchFileMappingInfo();

                string subTargetFile = targetFile.FullName;
                // Every enumerated file should lie under the target root; any other path would
                // give a wrong relative name, so the build stops.
                if (!subTargetFile.StartsWith(targetBasePath, StringComparison.OrdinalIgnoreCase)) {
                    throw new InvalidOperationException(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.InvalidOperationException_MassFileSubPathIsInvalidFormat);
                }
                subTargetFile = subTargetFile.Substring(targetBasePath.Length);

                mappingInfo.TargetFileName = subTargetFile;
                mappingInfo.PatchFileName = patchFileName;

                string versionInfo = FileVersionLogger.VersionInfo(targetFile);
                if (!string.IsNullOrEmpty(versionInfo)) versionInfo = " " + versionInfo;
                context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_Log_FoundTargetFile, subTargetFile, versionInfo));

                // Figure out what to do with this file -- we only want to patch it if it already exists in the base folder.
                // Otherwise we want to just copy it instead as a full file

                try {
                    context.Log.Indent();

                    if (File.Exists(baseFileName)) {
                        context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_Log_CreatingPatch, subTargetFile));

                        bool? createPatchResult = PatchHelper.CreatePatchFile(context, baseFileName, targetFileName, patchFilePath, true);
                        // Null from CreatePatchFile means the file is skipped; no mapping is added
                        // and neither count changes.
                        if (createPatchResult == null) {
                            context.Log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_Log_SkippingFile);
                            continue;
                        }

                        mappingInfo.UsesPatch = createPatchResult.Value;
                        FileAttributes patchFileAttributes = File.GetAttributes(patchFilePath);
                        FileAttributes targetFileAttributes = File.GetAttributes(targetFileName);
                        FileAttributes attributesToCopy = FileAttributes.ReadOnly | FileAttributes.Hidden;
                        // The patch output keeps the ReadOnly and Hidden flags of the target file
                        // and leaves its other attributes as they are.
                        if ((patchFileAttributes & attributesToCopy) != (targetFileAttributes & attributesToCopy)) {
                            File.SetAttributes(patchFilePath, (patchFileAttributes & ~attributesToCopy) | (targetFileAttributes & attributesToCopy));
                        }
                    }
                    else {
                        context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PatchFolderActionBuilder_Log_SkippingPatch, subTargetFile));
                        // A file missing from the base folder is shipped whole under the same
                        // random name, and no patch is made.
                        File.Copy(targetFileName, patchFilePath, true);
                        mappingInfo.UsesPatch = false;
                    }
                    // Calculate the destination hash
                    using (FileStream hashStream = File.Open(targetFileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) {
                            byte[] hash = md5.ComputeHash(hashStream);
                            mappingInfo.TargetFileHash = Convert.ToBase64String(hash);
                        }
                    }
                    Action.FileMappings.Add(mappingInfo);
                    if (mappingInfo.UsesPatch) ++patchCount; else ++copiedCount;
                }
                finally {
                    // Unindent runs even when the file is skipped with continue, so log
                    // indentation stays balanced.
                    context.Log.Unindent();
                }
            }

            // Now recurse into subfolders
            if (Action.Recursive) {
                foreach (DirectoryInfo subDirectory in targetDirectory.GetDirectories()) {
                    // The base subfolder may not exist; files under it then find no base copy and
                    // are shipped whole.
                    processDirectory(context, new DirectoryInfo(Path.Combine(baseDirectory.FullName, subDirectory.Name)), subDirectory, targetBasePath, Path.Combine(pathName, subDirectory.Name), exclusionFilters, ref patchCount, ref copiedCount);
                }
            }
        }

        /// <summary>
        /// Lazily yields the files in the directory that match none of the filters. Each name is
        /// matched as a path relative to the target root, for example "sub\a.dll".
        /// </summary>
        private IEnumerable<FileInfo> getFilesWithExclusionFilters(DirectoryInfo directory, string pathName, IList<string> exclusionFilters) {
            StringBuilder subNameBuilder = new StringBuilder();
            subNameBuilder.Append(pathName);
            if (subNameBuilder.Length > 0) {
                subNameBuilder.Append(Path.DirectorySeparatorChar);
            }
            // The length of the prefix is kept so each file name can be cut off again and the
            // builder reused without building a new string each time.
            int directoryNameLength = subNameBuilder.Length;

            foreach (FileInfo currentFile in directory.GetFiles()) {
                bool exclude = false;
                // A null filter list excludes nothing, and empty filters are ignored.
                if (exclusionFilters != null) {
                    subNameBuilder.Append(currentFile.Name);

                    foreach (string exclusionFilter in exclusionFilters) {
                        if (string.IsNullOrEmpty(exclusionFilter)) continue;
                        if (FileFilterHelper.Compare(subNameBuilder, exclusionFilter, false)) {
                            exclude = true;
                            break;
                        }
                    }

                    // Trim this file's name back off of the end of the string
                    subNameBuilder.Remove(directoryNameLength, subNameBuilder.Length - directoryNameLength);
                }
                if (!exclude) {
                    yield return currentFile;
                }
            }
        }

        /// <summary>
        /// Restores the snapshot from PrepareForBuild and drops the generated mappings. It runs
        /// after a build and also from the failure path there.
        /// </summary>
        public override void CleanupAfterBuild(BuildContext context) {
            Action.BaseSourceFolder = mOriginalBaseSourceFolder;
            Action.TargetSourceFolder = mOriginalTargetSourceFolder;
            Action.ExclusionFilters = mOriginalExclusionFilter;
            // Null means the filter snapshot was never taken, so the current list is left
            // untouched.
            if (mOriginalExclusionFilters != null) {
                Action.ExclusionFilterList.Clear();
                foreach (string filter in mOriginalExclusionFilters) {
                    Action.ExclusionFilterList.Add(filter);
                }
            }
            mOriginalBaseSourceFolder = null;
            mOriginalTargetSourceFolder = null;
            mOriginalExclusionFilter = null;

            // Clear out new stuff
            Action.FileMappings.Clear();

            // Reload the old stuff
            foreach (PatchFileMappingInfo mapping in mOriginalMappings) {
                Action.FileMappings.Add(mapping);
            }
            mOriginalMappings = null;
        }

        /// <summary>
        /// Tells the ActionBuilder to start the process of editing the action that it encapsulates.  
        /// </summary>
        /// <param name="provider">The provider object that provides service objects that the ActionBuilder can use to configure its edit environment.</param>
        public override void StartEditingAction(IServiceProvider provider) {
            // With no provider or no editor service, nothing is shown and nothing fails.
            if (provider == null) {
                return;
            }

            IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (editorService != null) {
                PatchFolderActionBuilderEditor control = new PatchFolderActionBuilderEditor();
                control.Builder = this;
                editorService.ShowControl(control);
            }
        }

        #endregion Methods 
    }
}
