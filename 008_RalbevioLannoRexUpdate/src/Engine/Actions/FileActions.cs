/*
 * Update actions that change files and folders under a target folder, plus actions that only read
 * facts about files into shared properties. Each changing action owns one FileBackup and routes
 * every copy or delete through it; RollbackExecute calls its Restore and Cleanup its Discard.
 * Folder-wide copies walk FileMappings in order, joining the target folder's path with each
 * expanded destination name and raising progress before each file. PatchFileAction.Apply holds the
 * patch-and-verify steps for one file, and PatchFolderAction reuses it with its own backup. The
 * read-only actions write through ActionUtility.SetProperty and have nothing to roll back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Copies files of the update package into a target folder; rollback puts back the files it
	/// replaced.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "FolderActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "FolderActionPaletteItem")]
	public class FolderAction : UpdateAction
	{
		/// <summary>
		/// Internal so the subclasses share it. ReplaceFilesOnRestartAction's staged copies
		/// therefore go through the same backup that RollbackExecute and Cleanup here act on.
		/// </summary>
		internal readonly FileBackup Backup = new FileBackup();

		public FolderAction()
		{
			FileMappings = new List<FileMappingInfo>();
			TargetFolder = new TargetFolderInfo();
		}

		public List<FileMappingInfo> FileMappings { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			string folder = TargetFolder.GetPath(context);
			// Progress is raised before each copy with a zero-based index: three mappings give 0,
			// 1 and 2 of 3, each with the full destination path.
			for (int i = 0; i < FileMappings.Count; i++)
			{
				string destination = Path.Combine(folder, context.ExpandSharedProperties(FileMappings[i].DestinationFileName));
				OnProgressChanged(new UpdateProgressChangedEventArgs(i, FileMappings.Count, destination));
				// Source names are resolved inside the package by ActionUtility.PackageFile.
				// Destination names may include subfolders under the target folder.
				Backup.ReplaceFile(context, ActionUtility.PackageFile(context, FileMappings[i].SourceFileName), destination);
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			Backup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			Backup.Discard();
		}
	}

	/// <summary>
	/// Copies the files of a source folder that match masks; the build turns the masks into one
	/// mapping per file.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "MassFileActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "MassFileActionPaletteItem")]
	public class MassFileAction : FolderAction
	{
		/// <summary>
		/// Recursive and SourceFolder are not read at run time. Execute is FolderAction's and works
		/// only on FileMappings.
		/// </summary>
		public bool Recursive { get; set; }

		public string SourceFolder { get; set; }
	}

	/// <summary>
	/// Uses the MassFileAction builder and behaviour and differs only in its palette item.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "MassFileActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CopyFolderContentsActionPaletteItem")]
	public class CopyFolderContentsAction : MassFileAction
	{
	}

	/// <summary>
	/// Copies the files that differ between two versions of a folder; the build compares the
	/// folders and leaves the mappings of the files to copy.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ComparedFolderActionBuilder2"), ActionPaletteItem(DesignTypes.Prefix + "ComparedFolderActionPaletteItem")]
	public class ComparedFolderAction : FolderAction
	{
		public ComparedFolderAction()
		{
			ExclusionFilterList = new StringCollection();
		}

		/// <summary>
		/// None of these settings is read at run time; only the FileMappings left by the build are
		/// copied, through FolderAction.Execute.
		/// </summary>
		public string BaseFolder { get; set; }

		public string CompareFolder { get; set; }

		public FileComparisonMode ComparisonMode { get; set; }

		public bool DeleteRemovedFiles { get; set; }

		public StringCollection ExclusionFilterList { get; set; }

		public bool Recursive { get; set; }
	}

	/// <summary>
	/// Puts the files beside their targets and has Windows replace the targets at the next restart
	/// (for files in use).
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ReplaceFilesOnRestartActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ReplaceFilesOnRestartActionPaletteItem")]
	public class ReplaceFilesOnRestartAction : FolderAction
	{
		public bool AllowApplicationRestart { get; set; }

		public override void Execute(UpdateContext context)
		{
			string folder = TargetFolder.GetPath(context);
			for (int i = 0; i < FileMappings.Count; i++)
			{
				string destination = Path.Combine(folder, context.ExpandSharedProperties(FileMappings[i].DestinationFileName));
				OnProgressChanged(new UpdateProgressChangedEventArgs(i, FileMappings.Count, destination));
				// The package file is first copied beside the target under the suffix .lrnew, so
				// App.exe is staged as App.exe.lrnew. The copy goes through Backup, so rollback
				// acts on the staged file.
				string staged = destination + ".lrnew";
				Backup.ReplaceFile(context, ActionUtility.PackageFile(context, FileMappings[i].SourceFileName), staged);
				// With MOVEFILE_DELAY_UNTIL_REBOOT, Windows records the rename and carries it out
				// at the next restart, replacing the target then. A false result throws
				// Win32Exception and stops the loop.
				if (!NativeMethods.MoveFileEx(staged, destination, NativeMethods.MOVEFILE_REPLACE_EXISTING | NativeMethods.MOVEFILE_DELAY_UNTIL_REBOOT))
					throw new Win32Exception();
			}
			// Runs only after every file has been registered. When AllowApplicationRestart is
			// false, the engine reached through the context gets SuppressRestart set.
			if (!AllowApplicationRestart)
				UpdateEngine.FromContext(context).SuppressRestart = true;
		}
	}

	/// <summary>
	/// Deletes files (names may hold wildcards) from a folder; rollback puts them back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "DeleteFilesActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "DeleteFilesActionPaletteItem")]
	public class DeleteFilesAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		public DeleteFilesAction()
		{
			FileNames = new StringCollection();
			TargetFolder = new TargetFolderInfo();
		}

		public StringCollection FileNames { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			string folder = TargetFolder.GetPath(context);
			foreach (string name in FileNames)
			{
				// A name may hold a subfolder, with wildcards only in its last part, so Logs\*.tmp
				// searches folder\Logs for *.tmp. A missing directory or no match deletes nothing,
				// and the search does not go into deeper subfolders.
				string path = Path.Combine(folder, context.ExpandSharedProperties(name));
				string directory = Path.GetDirectoryName(path);
				if (Directory.Exists(directory))
					foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path)))
						mBackup.Delete(context, file);
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			mBackup.Discard();
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "CreateFolderActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CreateFolderActionPaletteItem")]
	public class CreateFolderAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		public CreateFolderAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The folder goes through mBackup, the same object RollbackExecute restores from.
			mBackup.EnsureDirectory(TargetFolder.GetPath(context));
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "DeleteFolderActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "DeleteFolderActionPaletteItem")]
	public class DeleteFolderAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		public DeleteFolderAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			string folder = TargetFolder.GetPath(context);
			// A folder that does not exist is skipped, so the action succeeds when there is
			// nothing to delete.
			if (Directory.Exists(folder))
				mBackup.Delete(context, folder);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			mBackup.Discard();
		}
	}

	/// <summary>
	/// Stores "True" or "False" in a shared property: whether the file exists.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "CheckFileExistsActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CheckFileExistsActionPaletteItem")]
	public class CheckFileExistsAction : UpdateAction
	{
		public string FileName { get; set; }

		public string PropertyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The path goes through ActionUtility.ResolvePath, and the property gets the text of
			// bool.ToString, True or False.
			ActionUtility.SetProperty(context, PropertyName, File.Exists(ActionUtility.ResolvePath(context, FileName)).ToString());
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "CheckFolderExistsActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CheckFolderExistsActionPaletteItem")]
	public class CheckFolderExistsAction : UpdateAction
	{
		public CheckFolderExistsAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public string PropertyName { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		/// <summary>
		/// The folder as the editor shows it.
		/// </summary>
		public string GetFolderString()
		{
			return TargetFolder.ToString();
		}

		public override void Execute(UpdateContext context)
		{
			// Stores the same True or False text as CheckFileExistsAction, here for the resolved
			// target folder.
			ActionUtility.SetProperty(context, PropertyName, Directory.Exists(TargetFolder.GetPath(context)).ToString());
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Stores the list of files matching a pattern such as "Plugins\*.dll" in a shared property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "FindFilesActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "FindFilesActionPaletteItem")]
	public class FindFilesAction : UpdateAction
	{
		public string SearchPattern { get; set; }

		public string SPForResults { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The resolved pattern is split at its last separator. The directory part is searched
			// and the file-name part is the wildcard, with no descent into subfolders. A missing
			// directory stores an empty list, and the property always receives a List<string> of
			// paths rather than text.
			string pattern = ActionUtility.ResolvePath(context, SearchPattern);
			string directory = Path.GetDirectoryName(pattern);
			List<string> files = new List<string>();
			if (Directory.Exists(directory))
				files.AddRange(Directory.GetFiles(directory, Path.GetFileName(pattern)));
			ActionUtility.SetProperty(context, SPForResults, files);
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Stores the file version (or the assembly version) of a file in a shared property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ReadFileVersionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ReadFileVersionActionPaletteItem")]
	public class ReadFileVersionAction : UpdateAction
	{
		public string FileName { get; set; }

		public bool GetAssemblyVersion { get; set; }

		public string PropertyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			string path = ActionUtility.ResolvePath(context, FileName);
			Version version;
			// AssemblyName.GetAssemblyName reads the version from metadata without loading the
			// assembly. It throws BadImageFormatException for a file that is not a .NET assembly.
			if (GetAssemblyVersion)
				version = AssemblyName.GetAssemblyName(path).Version;
			else
			{
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
				// Built from the four numeric file-version parts rather than the FileVersion text,
				// so parts 2, 1, 0 and 7 are stored as 2.1.0.7. A file without a version resource
				// gives 0.0.0.0.
				version = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			}
			ActionUtility.SetProperty(context, PropertyName, version.ToString());
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "GetDirectoryFromPathActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "GetDirectoryFromPathActionPaletteItem")]
	public class GetDirectoryFromPathAction : UpdateAction
	{
		public string PathSP { get; set; }

		public string ResultSP { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Reads the text held in the property PathSP names, not a literal path:
			// C:\App\bin\x.dll gives C:\App\bin.
			ActionUtility.SetProperty(context, ResultSP, Path.GetDirectoryName(ActionUtility.GetPropertyText(context, PathSP)));
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "GetFileNameFromPathActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "GetFileNameFromPathActionPaletteItem")]
	public class GetFileNameFromPathAction : UpdateAction
	{
		public string PathSP { get; set; }

		public string ResultSP { get; set; }

		public override void Execute(UpdateContext context)
		{
			// From the same kind of input, C:\App\bin\x.dll gives x.dll.
			ActionUtility.SetProperty(context, ResultSP, Path.GetFileName(ActionUtility.GetPropertyText(context, PathSP)));
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Brings one file to its new version: applies the patch in the package to the file (or copies
	/// the whole file in the package), then checks the MD5 hash of the result.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "PatchFileActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "PatchFileActionPaletteItem")]
	public class PatchFileAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		public PatchFileAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		/// <summary>The file the patch is made from (build machine only).</summary>
		public string BaseFileName { get; set; }

		/// <summary>The patch or whole file in the package; "*" when the file is already up to date.</summary>
		public string PatchFileName { get; set; }

		/// <summary>
		/// Base64 MD5 hash that the finished file must have, in the same form getHash returns. When
		/// empty, the final check is skipped.
		/// </summary>
		public string TargetFileHash { get; set; }

		public string TargetFileName { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public bool UsesPatch { get; set; }

		public override void Execute(UpdateContext context)
		{
			// All the work is in Apply, which PatchFolderAction shares. This action supplies only
			// its own backup and the target path.
			Apply(context, mBackup, PatchFileName, Path.Combine(TargetFolder.GetPath(context), TargetFileName), UsesPatch, TargetFileHash);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			mBackup.Discard();
		}

		internal static void Apply(UpdateContext context, FileBackup backup, string patchFileName, string target, bool usesPatch, string targetFileHash)
		{
			// Nothing is touched when the patch name is * or when the target already has the
			// expected hash, so a file that is already current is skipped on any run.
			if ((patchFileName == "*") || (File.Exists(target) && (getHash(target) == targetFileHash)))
			{
				ActionUtility.Log(context, "Up to date: {0}", target);
				return;
			}
			string patch = ActionUtility.PackageFile(context, patchFileName);
			if (usesPatch)
			{
				// GetTempFileName creates an empty file whose path receives the patch output. The
				// finally deletes it whether the patch or the copy failed or both succeeded.
				string patched = Path.GetTempFileName();
				try
				{
					// The patch is applied to the file currently at the target, with flags 0. A
					// false result becomes a Win32Exception before the target is replaced.
					if (!NativeMethods.ApplyPatchToFileW(patch, target, patched, 0))
						throw new Win32Exception();
					backup.ReplaceFile(context, patched, target);
				}
				finally
				{
					File.Delete(patched);
				}
			}
			else
				backup.ReplaceFile(context, patch, target);
			// Checked after the replacement, so a mismatch throws with the new content already in
			// place and the old one held in the backup for rollback.
			if (!string.IsNullOrEmpty(targetFileHash) && (getHash(target) != targetFileHash))
				throw new InvalidDataException("The patched file does not have the expected content: " + target);
		}

		/// <summary>
		/// Base64 of the 16-byte MD5 digest, so always 24 characters. The stream is read from the
		/// start and both objects are disposed.
		/// </summary>
		private static string getHash(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			using (MD5 md5 = MD5.Create())
				return Convert.ToBase64String(md5.ComputeHash(stream));
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "PatchFolderActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "PatchFolderActionPaletteItem")]
	public class PatchFolderAction : UpdateAction
	{
		/// <summary>
		/// One backup for every file in the folder, so a failure part-way leaves all files already
		/// patched to be restored together on rollback.
		/// </summary>
		private readonly FileBackup mBackup = new FileBackup();

		public PatchFolderAction()
		{
			ExclusionFilterList = new StringCollection();
			FileMappings = new List<PatchFileMappingInfo>();
			TargetFolder = new TargetFolderInfo();
		}

		/// <summary>
		/// BaseSourceFolder, TargetSourceFolder, Recursive and both filter properties are not read
		/// at run time; Execute works only from FileMappings.
		/// </summary>
		public string BaseSourceFolder { get; set; }

		public StringCollection ExclusionFilterList { get; set; }

		/// <summary>Filters separated by ';' (older projects; the builder moves them to ExclusionFilterList).</summary>
		public string ExclusionFilters { get; set; }

		public List<PatchFileMappingInfo> FileMappings { get; set; }

		public bool Recursive { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public string TargetSourceFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			string folder = TargetFolder.GetPath(context);
			for (int i = 0; i < FileMappings.Count; i++)
			{
				PatchFileMappingInfo mapping = FileMappings[i];
				// Unlike FolderAction, progress reports the mapping's relative TargetFileName
				// rather than the full path.
				OnProgressChanged(new UpdateProgressChangedEventArgs(i, FileMappings.Count, mapping.TargetFileName));
				PatchFileAction.Apply(context, mBackup, mapping.PatchFileName, Path.Combine(folder, mapping.TargetFileName), mapping.UsesPatch, mapping.TargetFileHash);
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			mBackup.Discard();
		}
	}
}
