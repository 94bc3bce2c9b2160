/*
 * Turns a folder setting, a base folder plus a sub path, into a full path on this machine. GetPath
 * expands shared properties in the sub path and returns it as it stands for an explicit path. For
 * any other base it joins the sub path to the folder from GetBasePath. GetBasePath reads the
 * context, the runtime, the temporary folder, or a special folder that GetSpecialFolder names and
 * that is looked up while an ImpersonationHelper is in scope.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// The folder a target path starts from.
	/// </summary>
	public enum TargetFolderBase
	{
		[ResourceFieldDisplayName("Application folder")]
		ApplicationFolder,
		[ResourceFieldDisplayName("Explicit path")]
		ExplicitPath,
		[ResourceFieldDisplayName("Application shortcuts on the Start menu")]
		ApplicationShortcutsOnStartMenu,
		[ResourceFieldDisplayName(".NET Framework folders")]
		DotNetFrameworks,
		[ResourceFieldDisplayName("Desktop")]
		Desktop,
		[ResourceFieldDisplayName("Start menu")]
		StartMenu,
		[ResourceFieldDisplayName("Startup")]
		Startup,
		[ResourceFieldDisplayName("Program Files")]
		ProgramFiles,
		[ResourceFieldDisplayName("Application data (roaming)")]
		ApplicationData,
		[ResourceFieldDisplayName("Local application data")]
		LocalApplicationData,
		[ResourceFieldDisplayName("Common application data")]
		CommonApplicationData,
		[ResourceFieldDisplayName("Windows system folder")]
		System,
		[ResourceFieldDisplayName("Windows folder")]
		Windows,
		[ResourceFieldDisplayName("Temporary folder")]
		Temporary
	}

	/// <summary>
	/// A folder given as a base folder and a sub path below it (the whole path for ExplicitPath).
	/// The sub path may hold shared-property expansions.
	/// </summary>
	public class TargetFolderInfo
	{
		public TargetFolderInfo()
		{
			// Starts empty, so a new instance names the base folder itself.
			SubPath = string.Empty;
		}

		public TargetFolderBase Base { get; set; }

		public string SubPath { get; set; }

		/// <summary>
		/// The full path on this machine, for the user the update is applied for.
		/// </summary>
		public string GetPath(UpdateContext context)
		{
			// Leading separators are trimmed because Path.Combine returns a rooted second argument
			// unchanged, which would drop the base folder. For example, "/bin" under an
			// application folder of D:\App becomes D:\App\bin.
			string subPath = (context.ExpandSharedProperties(SubPath) ?? string.Empty).TrimStart('\\', '/');
			if (Base == TargetFolderBase.ExplicitPath)
				return subPath;
			return Path.Combine(GetBasePath(context), subPath);
		}

		public override string ToString()
		{
			// Gives text such as Desktop\Tools, or just the base name when there is no sub path.
			return string.IsNullOrEmpty(SubPath) ? Base.ToString() : Base + @"\" + SubPath.TrimStart('\\', '/');
		}

		private string GetBasePath(UpdateContext context)
		{
			switch (Base)
			{
				case TargetFolderBase.ApplicationFolder: return context.ApplicationDirectory;
				// The runtime directory ends in a separator, and trimming it makes
				// GetDirectoryName return its parent, the folder holding all framework version
				// folders, instead of the runtime folder itself.
				case TargetFolderBase.DotNetFrameworks: return Path.GetDirectoryName(RuntimeEnvironment.GetRuntimeDirectory().TrimEnd('\\', '/'));
				case TargetFolderBase.Temporary: return Path.GetTempPath();
			}
			// Per-user folders are those of the user the update is applied for.
			using (new ImpersonationHelper(context, true))
				return Environment.GetFolderPath(GetSpecialFolder(Base));
		}

		/// <summary>
		/// Maps only the bases backed by an Environment.SpecialFolder. ApplicationFolder,
		/// DotNetFrameworks and Temporary are answered in GetBasePath before this is reached, and
		/// any other value throws.
		/// </summary>
		private static Environment.SpecialFolder GetSpecialFolder(TargetFolderBase folder)
		{
			switch (folder)
			{
				case TargetFolderBase.ApplicationShortcutsOnStartMenu: return Environment.SpecialFolder.Programs;
				case TargetFolderBase.Desktop: return Environment.SpecialFolder.DesktopDirectory;
				case TargetFolderBase.StartMenu: return Environment.SpecialFolder.StartMenu;
				case TargetFolderBase.Startup: return Environment.SpecialFolder.Startup;
				case TargetFolderBase.ProgramFiles: return Environment.SpecialFolder.ProgramFiles;
				case TargetFolderBase.ApplicationData: return Environment.SpecialFolder.ApplicationData;
				case TargetFolderBase.LocalApplicationData: return Environment.SpecialFolder.LocalApplicationData;
				case TargetFolderBase.CommonApplicationData: return Environment.SpecialFolder.CommonApplicationData;
				case TargetFolderBase.System: return Environment.SpecialFolder.System;
				case TargetFolderBase.Windows: return Environment.SpecialFolder.Windows;
				default: throw new ArgumentOutOfRangeException("Base", folder, null);
			}
		}
	}
}
