/*
 * Builds and validates a folder action whose file mappings copy individual source files into a
 * target folder, and stages those files for a build. The display text is rebuilt from the target
 * folder's base and sub-path when the action is initialized and on every Invalidate. Validation
 * reports missing source files, duplicate destination names and invalid target sub-path
 * characters. Invalidate(false) reuses the file results cached by the last full check instead of
 * touching the disk. PrepareForBuild copies each source into the build directory under a random
 * name and repoints the mapping to that copy, and CleanupAfterBuild puts the original names back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Keeps the project reference, cached validation results and pre-build source names next to
    /// the action; the Action property casts the base action, so the base action must be a
    /// FolderAction.
    /// </summary>
    [Serializable]
    [PreserveVisibleNames]
    internal class FolderActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
    {
        public FolderActionBuilder()
        {
        }

        public new FolderAction Action
        {
            get
            {
                return (FolderAction)base.Action;
            }
        }

        /// <summary>
        /// Reads through the explicit interface implementation, so both views of the project share
        /// the single mProject field.
        /// </summary>
        internal IActionProject Project
        {
            get
            {
                return ((IProjectReferenceActionBuilder)this).Project;
            }
        }

        IActionProject IProjectReferenceActionBuilder.Project
        {
            get
            {
                return this.mProject;
            }
            set
            {
                this.mProject = value;
            }
        }

        protected override void InitializeNewAction()
        {
            this.initialize();
        }

        protected override void InitializeExistingAction()
        {
            this.initialize();
        }

        /// <summary>
        /// New and existing actions need the same preparation: only the display text is derived
        /// state.
        /// </summary>
        private void initialize()
        {
            this.ResetDisplayText();
        }

        /// <summary>
        /// With checkFiles false, ValidateActionCore skips the disk scan and reuses the cached
        /// missing and duplicate results. The finally block clears the flag even if validation
        /// throws, so any later ValidateAction does a full check.
        /// </summary>
        internal void Invalidate(Boolean checkFiles)
        {
            this.ResetDisplayText();
            try
            {
                this.mSkipFileValidation = !checkFiles;
                base.ValidateAction();
            }
            finally
            {
                this.mSkipFileValidation = false;
            }
            this.OnActionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Picks the format by whether the sub-path is empty; the base enum is shown by its display
        /// name and the sub-path without its leading slash, so "/bin" is formatted as "bin".
        /// </summary>
        protected virtual void ResetDisplayText()
        {
            if (String.IsNullOrEmpty(Action.TargetFolder.SubPath))
            {
                base.DisplayText = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.FolderActionBuilder_DefaultDisplayTextNoSubPath,
                    UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
            }
            else
            {
                base.DisplayText = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.FolderActionBuilder_DefaultDisplayTextWithSubPath,
                    UIUtility.GetEnumDisplayName(Action.TargetFolder.Base),
                    UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
            }
        }

        /// <summary>
        /// Collects the three findings first, then adds errors in a fixed order: invalid target
        /// path, missing files, duplicate destinations.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            Boolean hasMissingFiles = false;
            Boolean hasDuplicateFiles = false;
            Boolean hasInvalidTargetPath = false;
            Dictionary<String, Object> duplicateFileNames = null;

            if (!this.mSkipFileValidation)
            {
                Dictionary<String, Object> destinationFileNames;
                // Both dictionaries compare names case-insensitively, so "A.dll" and "a.dll" count
                // as the same destination; capacity is preset to the mapping count.
                destinationFileNames = new Dictionary<String, Object>(Action.FileMappings.Count, StringComparer.OrdinalIgnoreCase);
                duplicateFileNames = new Dictionary<String, Object>(Action.FileMappings.Count, StringComparer.OrdinalIgnoreCase);
                foreach (FileMappingInfo mapping in Action.FileMappings)
                {
                    // ReconstructPath turns the stored source name into a real path through the
                    // project; after the first missing file, the short-circuit skips further
                    // File.Exists calls.
                    String fName = this.mProject.ReconstructPath(mapping.SourceFileName);
                    if (!hasMissingFiles && !File.Exists(fName))
                    {
                        hasMissingFiles = true;
                    }

                    // The first use of a destination is recorded in destinationFileNames; each
                    // later use flags a duplicate and records the name once, so three mappings to
                    // "x.dll" list it a single time.
                    if (destinationFileNames.ContainsKey(mapping.DestinationFileName))
                    {
                        hasDuplicateFiles = true;
                        if (!duplicateFileNames.ContainsKey(mapping.DestinationFileName))
                        {
                            duplicateFileNames.Add(mapping.DestinationFileName, null);
                        }
                    }
                    else
                    {
                        destinationFileNames.Add(mapping.DestinationFileName, null);
                    }
                }

                // Cached for Invalidate(false), which skips the loop above.
                this.mLastHasMissingFiles = hasMissingFiles;
                this.mLastHasDuplicateFiles = hasDuplicateFiles;
                this.mLastDuplicateFileNames = duplicateFileNames;
            }
            else
            {
                // If no full check has run yet, these fields hold false, false and null; the
                // duplicate flag is false, so the null dictionary is never read below.
                hasMissingFiles = this.mLastHasMissingFiles;
                hasDuplicateFiles = this.mLastHasDuplicateFiles;
                duplicateFileNames = this.mLastDuplicateFileNames;
            }

            // The target sub-path is checked on every call, whether or not file validation was
            // skipped.
            Char[] invalidChars = PathHelper.GetInvalidExpansionPathChars();
            if (Action.TargetFolder.SubPath != null && Action.TargetFolder.SubPath.IndexOfAny(invalidChars) != -1)
            {
                hasInvalidTargetPath = true;
            }

            if (hasMissingFiles | hasDuplicateFiles | hasInvalidTargetPath)
            {
                if (hasInvalidTargetPath)
                {
                    errors.AddError(Resources.FolderActionBuilder_InvalidTargetPathCharacters);
                }

                if (hasMissingFiles)
                {
                    errors.AddError(Resources.FolderActionBuilder_MissingFiles);
                }

                if (hasDuplicateFiles)
                {
                    // Keys are copied into an array so String.Join can list them with the
                    // separator from resources.
                    String[] fileNames = new String[duplicateFileNames.Count];
                    Int32 index = 0;
                    foreach (String fileName in duplicateFileNames.Keys)
                    {
                        fileNames[index++] = fileName;
                    }
                    errors.AddError(String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.FolderActionBuilder_DuplicateFiles,
                        String.Join(Resources.FolderActionBuilder_FileListSeparator, fileNames)));
                }
            }
        }

        /// <summary>
        /// Must be paired with CleanupAfterBuild, because the mappings are left pointing at
        /// build-directory copies.
        /// </summary>
        public override void PrepareForBuild(BuildContext context)
        {
            if (context.Log != null)
            {
                context.Log.Indent();
            }

            // The original names are saved before any mapping changes, so cleanup can restore them
            // even after a partial failure.
            this.mOriginalSourceFileNames = new String[Action.FileMappings.Count];
            for (Int32 i = 0; i < this.mOriginalSourceFileNames.Length; i++)
            {
                FileMappingInfo mapping = Action.FileMappings[i];
                this.mOriginalSourceFileNames[i] = mapping.SourceFileName;
            }

            try
            {
                for (Int32 i = 0; i < this.mOriginalSourceFileNames.Length; i++)
                {
                    FileMappingInfo mapping = Action.FileMappings[i];
                    // The "N" format gives 32 hex digits without hyphens, used as a unique file
                    // name in the build directory; Copy overwrites any existing file of that name.
                    String randomFileName = Guid.NewGuid().ToString("N");
                    String sourceFileName = this.mProject.ReconstructPath(mapping.SourceFileName);

                    File.Copy(sourceFileName, Path.Combine(context.BuildDirectory, randomFileName), true);
                    if (context.Log != null)
                    {
                        context.Log.WriteLine(
                            String.Format(
                                CultureInfo.CurrentCulture,
                                Resources.FolderActionBuilder_Copied,
                                Path.GetFileName(mapping.SourceFileName),
                                FileVersionLogger.VersionInfo(new FileInfo(sourceFileName))));
                    }
                    // From here the mapping names its copy by bare file name relative to the build
                    // directory.
                    mapping.SourceFileName = randomFileName;
                }
            }
            catch (Exception)
            {
                // Restores the names that were already replaced, then rethrows the original
                // exception.
                this.CleanupAfterBuild(context);
                throw;
            }

            if (context.Log != null)
            {
                context.Log.Unindent();
            }
        }

        public override void CleanupAfterBuild(BuildContext context)
        {
            // Restores only when the saved array matches the current mapping count, then clears
            // it, so a second call changes nothing.
            if (this.mOriginalSourceFileNames != null && this.mOriginalSourceFileNames.Length == Action.FileMappings.Count)
            {
                for (Int32 i = 0; i < this.mOriginalSourceFileNames.Length; i++)
                {
                    Action.FileMappings[i].SourceFileName = this.mOriginalSourceFileNames[i];
                }
            }
            this.mOriginalSourceFileNames = null;
        }

        /// <summary>
        /// Shows the folder editor only when the provider offers the editor service; otherwise
        /// nothing happens.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) return;

            IWindowsFormsActionEditorService svc = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (svc != null)
            {
                FolderActionBuilderEditor editor = new FolderActionBuilderEditor();
                editor.Builder = this;
                svc.ShowControl(editor);
            }
        }

        /// <summary>
        /// Saved source names, set only between PrepareForBuild and CleanupAfterBuild.
        /// </summary>
        private String[] mOriginalSourceFileNames;
        /// <summary>
        /// True only while Invalidate(false) runs its validation.
        /// </summary>
        private Boolean mSkipFileValidation;
        /// <summary>
        /// Results of the last full file check, reused when file validation is skipped.
        /// </summary>
        private Boolean mLastHasMissingFiles;
        private Boolean mLastHasDuplicateFiles;
        private Dictionary<String, Object> mLastDuplicateFileNames;
        private IActionProject mProject;
    }
}
