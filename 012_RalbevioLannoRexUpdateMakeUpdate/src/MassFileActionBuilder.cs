/*
 * Builds and validates an action that copies files matched by masks, or for
 * CopyFolderContentsAction every file, from a source folder into a target folder. While editing,
 * the source names in the file mappings act as wildcard masks. PrepareForBuild empties
 * SourceFolder and replaces the masks with one mapping per matched file, each copied into the
 * build directory under a random name. CleanupAfterBuild puts the saved folder and mask mappings
 * back. Validation checks characters in the target sub-path, the source folder and the masks, and
 * the project reference resolves the source folder path.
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
    /// The CopyFolderContentsAction subtype switches the display text, build log, mask handling and
    /// editor used.
    /// </summary>
    [Serializable]
    [PreserveVisibleNames]
    internal class MassFileActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
    {
        public MassFileActionBuilder()
        {
        }

        public new MassFileAction Action
        {
            get
            {
                return (MassFileAction)base.Action;
            }
        }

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

        private void initialize()
        {
            this.resetDisplayText();
        }

        /// <summary>
        /// Unlike the folder builder, validation here never touches the disk, so it always runs in
        /// full.
        /// </summary>
        internal void Invalidate()
        {
            this.resetDisplayText();
            base.ValidateAction();
            this.OnActionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The copy-folder formats take the source folder as an extra last argument; each kind has
        /// a variant with and one without the sub-path.
        /// </summary>
        private void resetDisplayText()
        {
            if (this.Action is CopyFolderContentsAction)
            {
                if (String.IsNullOrEmpty(Action.TargetFolder.SubPath))
                {
                    base.DisplayText = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.CopyFolderContentsActionBuilder_DefaultDisplayTextNoSubPath,
                        UIUtility.GetEnumDisplayName(Action.TargetFolder.Base),
                        this.Action.SourceFolder);
                }
                else
                {
                    base.DisplayText = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.CopyFolderContentsActionBuilder_DefaultDisplayTextWithSubPath,
                        UIUtility.GetEnumDisplayName(Action.TargetFolder.Base),
                        UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath),
                        this.Action.SourceFolder);
                }
            }
            else
            {
                if (String.IsNullOrEmpty(Action.TargetFolder.SubPath))
                {
                    base.DisplayText = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.MassFileActionBuilder_DefaultDisplayTextNoSubPath,
                        UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
                }
                else
                {
                    base.DisplayText = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.MassFileActionBuilder_DefaultDisplayTextWithSubPath,
                        UIUtility.GetEnumDisplayName(Action.TargetFolder.Base),
                        UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
                }
            }
        }

        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            Boolean hasInvalidTargetPath = false;
            Boolean hasInvalidSourcePath = false;
            Boolean hasInvalidFilterChars = false;

            // The target sub-path is checked against the expansion-path character set, while the
            // source folder is checked against Path.GetInvalidPathChars.
            Char[] invalidChars = PathHelper.GetInvalidExpansionPathChars();
            if (this.Action.TargetFolder.SubPath != null && this.Action.TargetFolder.SubPath.IndexOfAny(invalidChars) != -1)
            {
                hasInvalidTargetPath = true;
            }

            invalidChars = Path.GetInvalidPathChars();
            if (this.Action.SourceFolder != null && this.Action.SourceFolder.IndexOfAny(invalidChars) != -1)
            {
                hasInvalidSourcePath = true;
            }

            // Masks may hold any file-name character plus the wildcards '*' and '?', so "*.dll"
            // passes but a mask with a '/' fails; the backward loop keeps indices valid while
            // removing.
            List<Char> invalidFilterChars = new List<Char>(Path.GetInvalidFileNameChars());
            for (Int32 i = invalidFilterChars.Count - 1; i >= 0; i--)
            {
                if (invalidFilterChars[i] == '*' || invalidFilterChars[i] == '?')
                    invalidFilterChars.RemoveAt(i);
            }

            Char[] invalidFileNameChars = invalidFilterChars.ToArray();

            // Null masks are skipped, and the scan stops at the first bad one because a single
            // flag is enough.
            foreach (FileMappingInfo fileMapping in this.Action.FileMappings)
            {
                if (fileMapping.SourceFileName != null && fileMapping.SourceFileName.IndexOfAny(invalidFileNameChars) != -1)
                {
                    hasInvalidFilterChars = true;
                    break;
                }
            }

            if (hasInvalidTargetPath | hasInvalidSourcePath | hasInvalidFilterChars)
            {
                // Path problems give one message: target only, source only, or both.
                if (hasInvalidTargetPath | hasInvalidSourcePath)
                {
                    if (!hasInvalidSourcePath)
                    {
                        errors.AddError(Resources.MassFileActionBuilder_InvalidTargetPathCharacters);
                    }
                    else if (!hasInvalidTargetPath)
                    {
                        errors.AddError(Resources.MassFileActionBuilder_InvalidSourcePathCharacters);
                    }
                    else
                    {
                        errors.AddError(Resources.MassFileActionBuilder_InvalidSourceAndTargetPathCharacters);
                    }
                }

                if (hasInvalidFilterChars)
                {
                    errors.AddError(Resources.MassFileActionBuilder_InvalidFilterCharacters);
                }
            }
        }

        public override void PrepareForBuild(BuildContext context)
        {
            // The mapping objects themselves and the source folder are saved so CleanupAfterBuild
            // can put them back after the collection is cleared.
            this.mOriginalMappings = new FileMappingInfo[this.Action.FileMappings.Count];
            for (Int32 i = 0; i < this.mOriginalMappings.Length; i++)
            {
                this.mOriginalMappings[i] = this.Action.FileMappings[i];
            }
            this.mOriginalSourceFolder = Action.SourceFolder;

            try
            {
                // The masks now live only in mOriginalMappings; the collection is refilled with
                // one mapping per copied file.
                this.Action.FileMappings.Clear();
                this.Action.SourceFolder = String.Empty;

                // A null source folder is treated as empty before the project resolves it into a
                // real path.
                String actualSourceFolder = this.mOriginalSourceFolder ?? String.Empty;
                actualSourceFolder = this.mProject.ReconstructPath(actualSourceFolder);
                DirectoryInfo dir = new DirectoryInfo(actualSourceFolder);

                if (this.Action is CopyFolderContentsAction)
                {
                    context.Log.WriteLine(String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.CopyFolderContentsActionBuilder_Log,
                        this.mOriginalSourceFolder));
                }
                else
                {
                    context.Log.WriteLine(String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.MassFileActionBuilder_Log,
                        this.mOriginalSourceFolder));
                }
                if (this.Action.Recursive)
                {
                    context.Log.WriteLine(Resources.FolderActionBuilder_Log_IncludeSubdirectories);
                }
                context.Log.Indent();
                String filters = String.Empty;
                if (!(this.Action is CopyFolderContentsAction))
                {
                    foreach (FileMappingInfo info in this.mOriginalMappings)
                    {
                        // Each mask is appended after a space, so masks "*.dll" and "*.exe" log as
                        // " *.dll *.exe".
                        filters = String.Format(CultureInfo.CurrentCulture, "{0} {1}", filters, info.SourceFileName);
                    }
                    context.Log.WriteLine(String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.MassFileActionBuilder_Mask,
                        filters));
                }
                Int32 fileCount = 0;
                // The base path is made to end with a separator so the relative name has none in
                // front: base "C:\src" becomes "C:\src\", and "C:\src\bin\a.dll" gives
                // "bin\a.dll".
                String basePath = dir.FullName;
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                    && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    basePath = basePath + Path.DirectorySeparatorChar.ToString();
                }

                if (this.Action is CopyFolderContentsAction)
                {
                    // The pattern "*" takes every file, so copy-folder actions ignore the saved
                    // mappings.
                    this.processDirectory(context, dir, basePath, "*", ref fileCount);
                }
                else
                {
                    // Each mask scans the folder on its own, so a file matching two masks gets a
                    // mapping for each.
                    foreach (FileMappingInfo info in this.mOriginalMappings)
                    {
                        if (info.SourceFileName != null)
                        {
                            this.processDirectory(context, dir, basePath, info.SourceFileName, ref fileCount);
                        }
                    }
                }
                context.Log.Unindent();
                context.Log.WriteLine(String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.MassFileActionBuilder_FilesCopied,
                    fileCount));
            }
            catch (Exception)
            {
                // Restores the saved folder and masks before rethrowing.
                this.CleanupAfterBuild(context);
                throw;
            }
        }

        /// <summary>
        /// Copies every file in the directory that matches the mask into the build directory, adds
        /// a mapping to its copy, logs it and counts it, then recurses into subfolders when the
        /// action is recursive.
        /// </summary>
        private void processDirectory(
            BuildContext context,
            DirectoryInfo directory,
            String basePath,
            String mask,
            ref Int32 count)
        {
            foreach (FileInfo file in directory.GetFiles(mask))
            {
                String randomFileName = Guid.NewGuid().ToString("N");
                file.CopyTo(Path.Combine(context.BuildDirectory, randomFileName), true);
                FileMappingInfo mapping = new FileMappingInfo();
                mapping.SourceFileName = randomFileName;

                String relativeFileName = file.FullName;
                // Every found file must lie under the base path; the relative name is cut from its
                // full path by length.
                if (!relativeFileName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(Resources.InvalidOperationException_MassFileSubPathIsInvalidFormat);
                }

                relativeFileName = relativeFileName.Substring(basePath.Length);
                // DestinationFileName is set only when the base path joined with the relative name
                // names an existing file; otherwise the new mapping keeps its default.
                if (File.Exists(basePath + relativeFileName))
                {
                    mapping.DestinationFileName = relativeFileName;
                }
                this.Action.FileMappings.Add(mapping);

                context.Log.WriteLine(String.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    relativeFileName,
                    FileVersionLogger.VersionInfo(file)));

                count++;
            }

            // Subfolders use the same base path and mask, so relative names keep their folder
            // parts, such as "bin\a.dll".
            if (this.Action.Recursive)
            {
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    this.processDirectory(context, subDirectory, basePath, mask, ref count);
                }
            }
        }

        /// <summary>
        /// Drops the generated mappings and re-adds the saved objects in their original order, then
        /// clears both saved fields.
        /// </summary>
        public override void CleanupAfterBuild(BuildContext context)
        {
            this.Action.SourceFolder = this.mOriginalSourceFolder;
            this.mOriginalSourceFolder = null;

            this.Action.FileMappings.Clear();
            foreach (FileMappingInfo fileMapping in this.mOriginalMappings)
            {
                this.Action.FileMappings.Add(fileMapping);
            }
            this.mOriginalMappings = null;
        }

        /// <summary>
        /// Shows the editor matching the action kind, only when the provider offers the editor
        /// service.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) return;

            IWindowsFormsActionEditorService svc = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (svc != null)
            {
                ActionBuilderEditor editor;
                if (this.Action is CopyFolderContentsAction)
                {
                    editor = new CopyFolderContentsActionBuilderEditor();
                }
                else
                {
                    editor = new MassFileActionBuilderEditor();
                }
                editor.Builder = this;
                svc.ShowControl(editor);
            }
        }

        /// <summary>
        /// The mask mappings and source folder, saved between PrepareForBuild and
        /// CleanupAfterBuild.
        /// </summary>
        private FileMappingInfo[] mOriginalMappings;
        private String mOriginalSourceFolder;
        private IActionProject mProject;
    }
}
