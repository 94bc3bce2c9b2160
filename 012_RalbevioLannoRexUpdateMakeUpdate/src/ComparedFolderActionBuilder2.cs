/*
 * Builds a step that ships only the differences between two folders. Validation checks the target
 * path, the base and compare folders and the exclusion filters. compareFolders walks the compare
 * folder, skips excluded and unchanged files and logs each decision. Preview runs that walk and
 * only logs the result. PrepareForBuild swaps the designed file mappings for one mapping per file
 * to copy, and CleanupAfterBuild restores them, so the two must run as a pair around each build.
 * Paths are resolved through the project set via IProjectReferenceActionBuilder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for a compared folder: at build time the files of the compare folder
	/// that are new or changed against the base folder (by content or by modification time) are
	/// copied into the package, one mapping each; the preview logs the same comparison.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class ComparedFolderActionBuilder2 : ActionBuilder, IProjectReferenceActionBuilder, IPreviewableActionBuilder
	{
		/// <summary>
		/// The host sets this through IProjectReferenceActionBuilder. Until then it is null, which
		/// turns off the folder existence checks and must not happen before compareFolders runs.
		/// </summary>
		private IActionProject mProject;
		/// <summary>
		/// Holds the designed mappings only between PrepareForBuild and CleanupAfterBuild.
		/// </summary>
		private FileMappingInfo[] mOriginalMappings;

		public new ComparedFolderAction Action
		{
			get { return (ComparedFolderAction)base.Action; }
		}

		internal IActionProject Project
		{
			get { return mProject; }
		}

		IActionProject IProjectReferenceActionBuilder.Project
		{
			get { return mProject; }
			set { mProject = value; }
		}

		UpdateAction IPreviewableActionBuilder.Action
		{
			get { return base.Action; }
		}

		string IPreviewableActionBuilder.Description
		{
			get { return Description; }
		}

		protected override void InitializeNewAction()
		{
			resetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			resetDisplayText();
		}

		internal void Invalidate()
		{
			resetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		private void resetDisplayText()
		{
			// The no-sub-path format takes only the base's display name; the other format also
			// takes the sub-path after UIUtility.TrimLeadingSlash.
			if (string.IsNullOrEmpty(Action.TargetFolder.SubPath))
				DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderActionBuilder_DefaultDisplayTextNoSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
			else
				DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderActionBuilder_DefaultDisplayTextWithSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base), UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			char[] invalidPathChars = Path.GetInvalidPathChars();
			if ((Action.TargetFolder.SubPath != null) && (Action.TargetFolder.SubPath.IndexOfAny(PathHelper.GetInvalidExpansionPathChars()) != -1))
				errors.AddError(Resources.ComparedFolderActionBuilder_InvalidTargetPathCharacters);

			// The else-if chain reports at most one base folder error: missing, then bad
			// characters, then not found on disk. The last check runs only once a project is set.
			if (string.IsNullOrEmpty(Action.BaseFolder))
				errors.AddError(Resources.ComparedFolderActionBuilder_NoBaseVersion);
			else if (Action.BaseFolder.IndexOfAny(invalidPathChars) != -1)
				errors.AddError(Resources.ComparedFolderActionBuilder_InvalidBasePathCharacters);
			else if ((mProject != null) && !Directory.Exists(mProject.ReconstructPath(Action.BaseFolder)))
				errors.AddError(Resources.ComparedFolderActionBuilder_BaseFolderNotFound);

			// A null compare folder is checked as an empty path, the same way compareFolders
			// resolves it.
			if ((Action.CompareFolder != null) && (Action.CompareFolder.IndexOfAny(invalidPathChars) != -1))
				errors.AddError(Resources.ComparedFolderActionBuilder_InvalidComparePathCharacters);
			else if ((mProject != null) && !Directory.Exists(mProject.ReconstructPath(Action.CompareFolder ?? string.Empty)))
				errors.AddError(Resources.ComapredFolderActionBuilder_CurrentFolderNotFound);

			char[] invalidFilterChars = Path.GetInvalidPathChars();
			foreach (string filter in Action.ExclusionFilterList)
			{
				// Null filters are skipped. Otherwise the first invalid character is reported with
				// its filter; for example "a|b" gives index 1 and the character '|'.
				int index = (filter == null) ? -1 : filter.IndexOfAny(invalidFilterChars);
				if (index != -1)
					errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderActionBuilder_Error_InvalidCharacterInFilter, filter, filter[index]));
			}
		}

		/// <summary>
		/// Compares the folders and returns the files to copy (full path, name relative to the
		/// compare folder), logging each file's fate.
		/// </summary>
		private List<KeyValuePair<string, string>> compareFolders(IUpdateLog log, bool preview)
		{
			// Both folders are resolved through the project and made into full paths, so mProject
			// must already be set.
			string baseFolder = Path.GetFullPath(mProject.ReconstructPath(Action.BaseFolder));
			string compareFolder = Path.GetFullPath(mProject.ReconstructPath(Action.CompareFolder ?? string.Empty));
			log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderAction_Log_Start, baseFolder, compareFolder));
			log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderActionBuilder_Log_ComparisonModeFormat,
				(Action.ComparisonMode == FileComparisonMode.Content) ? Resources.ComparedFolderActionBuilder_Log_ComparisonModeExact : Resources.ComparedFolderActionBuilder_Log_ComparisonModeModifiedTime));

			List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
			log.Indent();
			foreach (string path in Directory.GetFiles(compareFolder, "*", Action.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
			{
				// This is the name under the compare folder: C:\New\bin\a.dll under C:\New gives
				// bin\a.dll. It is also the path looked up in the base folder and the second part
				// of the returned pair.
				string relativeName = path.Substring(compareFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				bool excluded = false;
				// Every non-empty filter is tried and any match excludes the file; empty filters
				// never match.
				foreach (string filter in Action.ExclusionFilterList)
					excluded |= !string.IsNullOrEmpty(filter) && FileFilterHelper.Compare(new StringBuilder(relativeName), filter, false);
				if (excluded)
					continue;

				string basePath = Path.Combine(baseFolder, relativeName);
				string format;
				// A file absent from the base is copied, an identical one is logged and skipped,
				// and any other is copied as changed. The preview flag only picks the wording of
				// each log line.
				if (!File.Exists(basePath))
					format = preview ? Resources.ComparedFolderAction_Log_Copied_NotInBase_Preview : Resources.ComparedFolderAction_Log_Copied_NotInBase;
				else if (isSame(basePath, path))
				{
					log.WriteLine(string.Format(CultureInfo.CurrentCulture, preview ? Resources.ComparedFolderAction_Log_Skipped_BaseUpToDate_Preview : Resources.ComparedFolderAction_Log_Skipped_BaseUpToDate, relativeName));
					continue;
				}
				else
					format = preview ? Resources.ComparedFolderAction_Log_Copied_BaseChanged_Preview : Resources.ComparedFolderAction_Log_Copied_BaseChanged;
				log.WriteLine(string.Format(CultureInfo.CurrentCulture, format, relativeName));
				files.Add(new KeyValuePair<string, string>(path, relativeName));
			}
			log.Unindent();
			// This is logged after unindenting, at the level of the start lines.
			if (files.Count == 0)
				log.WriteLine(Resources.ComparedFolderAction_Log_NoTargets);
			return files;
		}

		private bool isSame(string basePath, string path)
		{
			// Date mode compares exact UTC last-write times, so a file rewritten with the same
			// bytes still counts as changed.
			if (Action.ComparisonMode == FileComparisonMode.Date)
				return File.GetLastWriteTimeUtc(basePath) == File.GetLastWriteTimeUtc(path);

			// Any other mode reads both files whole and compares them byte by byte, stopping at
			// the first length or byte difference.
			byte[] baseBytes = File.ReadAllBytes(basePath), bytes = File.ReadAllBytes(path);
			if (baseBytes.Length != bytes.Length)
				return false;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (baseBytes[i] != bytes[i])
					return false;
			}
			return true;
		}

		void IPreviewableActionBuilder.Preview(IUpdateLog log, ResolveEventHandler resolveHandler)
		{
			log.WriteLine(Resources.ComparedFolderAction_Log_PreviewStarting);
			// Any failure in the comparison is logged with its message and not rethrown, and the
			// list of files is discarded.
			try
			{
				compareFolders(log, true);
				log.WriteLine(Resources.ComparedFolderAction_Log_PreviewComplete);
			}
			catch (Exception ex)
			{
				log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.ComparedFolderAction_Log_PreviewFailed, ex.Message));
			}
		}

		/// <summary>
		/// Replaces the mappings with one per file to copy, each file copied into the build
		/// directory under a random name; CleanupAfterBuild puts the designed mappings back.
		/// </summary>
		public override void PrepareForBuild(BuildContext context)
		{
			// The snapshot is taken first, so CleanupAfterBuild can put the designed mappings back
			// even if this fails part way.
			mOriginalMappings = Action.FileMappings.ToArray();
			try
			{
				Action.FileMappings.Clear();
				foreach (KeyValuePair<string, string> file in compareFolders(context.Log, false))
				{
					// A fresh 32-digit hex name for each file keeps files of the same name from
					// different subfolders apart in the flat build directory; the mapping keeps
					// the relative name as the target.
					string randomFileName = Guid.NewGuid().ToString("N");
					File.Copy(file.Key, Path.Combine(context.BuildDirectory, randomFileName), true);
					Action.FileMappings.Add(new FileMappingInfo(randomFileName, file.Value));
				}
			}
			catch (Exception)
			{
				// The mappings are restored before the exception goes on to the caller; files
				// already copied stay in the build directory.
				CleanupAfterBuild(context);
				throw;
			}
		}

		public override void CleanupAfterBuild(BuildContext context)
		{
			// This must follow PrepareForBuild, which fills mOriginalMappings.
			Action.FileMappings.Clear();
			Action.FileMappings.AddRange(mOriginalMappings);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				ComparedFolderActionBuilderEditor2 editor = new ComparedFolderActionBuilderEditor2();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
