/*
 * Builds and validates a file-deletion action at design time. The display text is derived from the
 * target folder, and the build log lists each file name. Validation checks the file list for
 * case-insensitive duplicates and bad characters, and checks the folder sub-path for bad
 * characters. The file-list results are cached per instance so that Invalidate(false) can
 * revalidate after folder or description edits without rescanning every file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	[Serializable]
	internal class DeleteFilesActionBuilder : ActionBuilder
	{
        /// <summary>
        /// True only while Invalidate(false) is running. It makes ValidateActionCore reuse the
        /// cached file results instead of rescanning FileNames.
        /// </summary>
        private bool mSkipFileValidation;

        // Track results of validation per object instance:
        private bool mLastHasInvalidFiles;
        /// <summary>
        /// These hold the outcome of the most recent full file scan. The dictionaries stay null
        /// until a scan runs, but the flags start false, so a skipped scan before any full one
        /// never reads them.
        /// </summary>
        private bool mLastHasDuplicateFiles;
        private Dictionary<string, object> mLastDuplicateFileNames;
        private Dictionary<string, object> mLastInvalidFileNames;

		public DeleteFilesActionBuilder() : base()
		{
        }

		public DeleteFilesAction Action
		{
			get { return (DeleteFilesAction)base.Action; }
		}

		/// <summary>
		/// New and loaded actions need the same setup: only the default display text is computed.
		/// </summary>
		protected override void InitializeNewAction()
		{
			initialize();
		}

		protected override void InitializeExistingAction()
		{
			initialize();
		}

		private void initialize()
		{
			resetDisplayText();
		}

        /// <summary>
        /// The display text is reset first so it reflects the current folder before validation and
        /// change notification. The skip flag is set inside the try so the finally block restores
        /// it even if validation throws. ActionChanged is raised only after validation has
        /// finished.
        /// </summary>
        internal void Invalidate(bool checkFiles)
        {
            resetDisplayText();
            try
            {
                mSkipFileValidation = !checkFiles;
                ValidateAction();
            }
            finally
            {
                // Restoring false means any later ValidateAction call from elsewhere rescans the
                // file list.
                mSkipFileValidation = false;
            }
            OnActionChanged(EventArgs.Empty);
        }

		private void resetDisplayText()
		{
			// A null or empty sub-path uses the format that takes only the base folder's display
			// name. Otherwise the sub-path, passed through TrimLeadingSlash, is supplied as a
			// second argument.
			if (String.IsNullOrEmpty(Action.TargetFolder.SubPath))
			{
				DisplayText = String.Format(CultureInfo.CurrentCulture,
					Properties.Resources.DeleteFilesActionBuilder_DefaultDisplayTextNoSubPath,
					UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
			}
			else
			{
				DisplayText = String.Format(CultureInfo.CurrentCulture,
					Properties.Resources.DeleteFilesActionBuilder_DefaultDisplayTextWithSubPath,
					UIUtility.GetEnumDisplayName(Action.TargetFolder.Base), UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
			}
		}

        public override void PrepareForBuild(BuildContext context)
        {
            // Opens a log section headed with the file count, then writes one line per file name
            // inside the using block.
            using (LogHelper.CreateLogSection(context, Properties.Resources.DeleteFilesActionBuilder_Log_FileCountFormat, Action.FileNames.Count))
            {
                foreach (string item in Action.FileNames)
                    LogHelper.WriteLine(context, item);
            }
        }

		/// <summary>
		/// Errors are added in a fixed order: bad target path, bad file names, then duplicates. Any
		/// of the three can appear together.
		/// </summary>
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
            bool hasInvalidFiles = false;
            bool hasDuplicateFiles = false;
            bool hasInvalidPath = false;
            Dictionary<string, object> duplicateFileNames = null;
            Dictionary<string, object> invalidFileNames = null;
 
            // Full scan. For FileNames {"a.txt", "A.TXT", "a.txt"}, the first entry goes into
            // fileNames. The second matches it ignoring case, so "A.TXT" is recorded as a
            // duplicate. The third also matches, but duplicateFileNames already holds that name
            // ignoring case, so exactly one duplicate is reported.
            if (!mSkipFileValidation)
            {
                // We use a Dictionary to check to see if any fileName items are duplicates.
                // The Dictionary uses the fileName item as the key to quickly identify whether
                // a previous entry has matched which fileName key. If the entry
                // is already found in the Dictionary, there is a duplicate row
                // in the grid.

                Dictionary<string, object> fileNames = new Dictionary<string, object>(Action.FileNames.Count, StringComparer.OrdinalIgnoreCase);
                duplicateFileNames = new Dictionary<string, object>(Action.FileNames.Count, StringComparer.OrdinalIgnoreCase);
                invalidFileNames = new Dictionary<string, object>(Action.FileNames.Count, StringComparer.OrdinalIgnoreCase);

                char[] invalidPathChars = PathHelper.GetInvalidExpansionFileNameChars(true);
                foreach (string fileNameItem in Action.FileNames)
                {
                    if (fileNames.ContainsKey(fileNameItem))
                    {
                        hasDuplicateFiles = true;
                        if (!duplicateFileNames.ContainsKey(fileNameItem))
                            duplicateFileNames.Add(fileNameItem, null);
                    }
                    else
                    {
                        fileNames.Add(fileNameItem, null);

                        // Only the first occurrence of each name is checked for bad characters.
                        // Later copies are reported as duplicates instead, so each name is listed
                        // at most once per error.
                        if (fileNameItem.IndexOfAny(invalidPathChars) >= 0)
                        {
                            hasInvalidFiles = true;
                            if (!invalidFileNames.ContainsKey(fileNameItem))
                                invalidFileNames.Add(fileNameItem, null);
                        }
                    }
                }

                // The cache is refreshed only on full scans, so a skipped scan sees the last full
                // result even if FileNames changed since then.
                mLastHasInvalidFiles = hasInvalidFiles;
                mLastHasDuplicateFiles = hasDuplicateFiles;
                mLastDuplicateFileNames = duplicateFileNames;
                mLastInvalidFileNames = invalidFileNames;
            }
            else
            {
                // Reuses the cached results. If the last scan found no problems, the possibly null
                // dictionaries are never read below.
                hasInvalidFiles = mLastHasInvalidFiles;
                hasDuplicateFiles = mLastHasDuplicateFiles;
                duplicateFileNames = mLastDuplicateFileNames;
                invalidFileNames = mLastInvalidFileNames;
            }

            // Validate the target folder path:
            char[] invalidChars = PathHelper.GetInvalidExpansionPathChars();
            // The folder check runs on every validation, including skipped scans, because folder
            // edits are what trigger those. A null sub-path counts as valid.
            if (Action.TargetFolder.SubPath != null && Action.TargetFolder.SubPath.IndexOfAny(invalidChars) != -1)
                hasInvalidPath = true;

            if (hasInvalidFiles || hasDuplicateFiles || hasInvalidPath)
            {
                if (hasInvalidPath)
                {
                    errors.AddError(Properties.Resources.DeleteFilesActionBuilder_InvalidTargetPathCharacters);
                }
                if (hasInvalidFiles)
                {
                    // Copies the dictionary keys into an array so String.Join can list them with
                    // the resource-defined separator.
                    string[] invalidFileList = new string[invalidFileNames.Count];
                    int i = 0;
                    foreach (string invalid in invalidFileNames.Keys)
                        invalidFileList[i++] = invalid;
                    errors.AddError(String.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.DeleteFilesActionBuilder_InvalidFileNameCharacters,
                        String.Join(Properties.Resources.DeleteFilesActionBuilder_FileListSeparator, invalidFileList)));
                }
                if (hasDuplicateFiles)
                {
                    string[] duplicateFileList = new string[duplicateFileNames.Count];
                    int i = 0;
                    foreach (string duplicate in duplicateFileNames.Keys)
                        duplicateFileList[i++] = duplicate;
                    errors.AddError(String.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.DeleteFilesActionBuilder_DuplicateFiles,
                        String.Join(Properties.Resources.DeleteFilesActionBuilder_FileListSeparator, duplicateFileList)));
                }
            }
		}

		/// <summary>
		/// Starts the process of editing this action's builder.
		/// </summary>
		/// <param name="provider"></param>
		public override void StartEditingAction(IServiceProvider provider)
		{
			// With no provider, or with no editor service available, nothing is shown and no error
			// is raised.
			if (provider == null)
				return;

			IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			
			if (actionEditorService != null)
			{
				DeleteFilesActionBuilderEditor control = new DeleteFilesActionBuilderEditor();
				// The editor reads fields through this builder when it binds, so it must be set
				// before the control is shown.
				control.Builder = this;
				actionEditorService.ShowControl(control);
			}
		}
	}
}
