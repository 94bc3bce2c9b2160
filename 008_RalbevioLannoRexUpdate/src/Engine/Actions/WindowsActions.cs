/*
 * Implements update actions that change Windows itself: installing and removing global assembly
 * cache entries through the fusion.dll IAssemblyCache interface, registering COM libraries with
 * regsvr32, writing shortcuts through WScript.Shell, and taking an IIS site offline, online,
 * stopped or started through app_offline.htm and appcmd. Each Execute records what it did, in a
 * field or a FileBackup. RollbackExecute reads that record to undo only work that happened, while
 * Cleanup drops what the record still holds. RollbackExecute and Cleanup must therefore be called
 * on the same instance after Execute.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// The base of the actions that install or remove an assembly in the global assembly cache
	/// under a reference (Fusion's IAssemblyCache).
	/// </summary>
	public abstract class GacAction : UpdateAction
	{
		/// <summary>
		/// Starts with a reference object so GetReference always receives one; its Type decides
		/// whether any reference is passed to the cache.
		/// </summary>
		protected GacAction()
		{
			Reference = new GacReferenceInfo();
		}

		public GacReferenceInfo Reference { get; set; }

		internal void Install(UpdateContext context, string path)
		{
			ActionUtility.Log(context, "Installing {0} in the global assembly cache", path);
			// ThrowExceptionForHR turns a failing HRESULT from the cache into an exception, so the
			// action fails instead of going on. A reference of type None reaches the cache as
			// null.
			Marshal.ThrowExceptionForHR(GacUtility.CreateCache().InstallAssembly(2, path, GacUtility.GetReference(context, Reference)));
		}

		internal void Uninstall(UpdateContext context, string assemblyName)
		{
			ActionUtility.Log(context, "Removing {0} from the global assembly cache", assemblyName);
			int disposition;
			// Only the HRESULT is checked; the disposition the cache reports is read and dropped.
			Marshal.ThrowExceptionForHR(GacUtility.CreateCache().UninstallAssembly(0, assemblyName, GacUtility.GetReference(context, Reference), out disposition));
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallGacAssemblyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallGacAssemblyActionPaletteItem")]
	public class InstallGacAssemblyAction : GacAction
	{
		/// <summary>
		/// Full name of the assembly this instance installed; null until Execute succeeds, and null
		/// again after rollback.
		/// </summary>
		private string mInstalledName;

		public InstallGacAssemblyAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public string AssemblyFileName { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			string path = Path.Combine(TargetFolder.GetPath(context), context.ExpandSharedProperties(AssemblyFileName));
			Install(context, path);
			// The name is read only after Install returns, so a failed install leaves it null and
			// rollback does not try to remove anything.
			mInstalledName = AssemblyName.GetAssemblyName(path).FullName;
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mInstalledName != null)
				Uninstall(context, mInstalledName);
			// Cleared so a second rollback does not try to remove the assembly again.
			mInstalledName = null;
		}
	}

	/// <summary>
	/// Removes an assembly (by its full name) from the global assembly cache; rollback installs the
	/// copy taken before.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "UninstallGacAssemblyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "UninstallGacAssemblyActionPaletteItem")]
	public class UninstallGacAssemblyAction : GacAction
	{
		/// <summary>
		/// Path of the copy of the removed assembly's file, inside a folder of its own under the
		/// temporary folder; null when there is nothing to put back.
		/// </summary>
		private string mCopy;

		public string AssemblyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			string name = context.ExpandSharedProperties(AssemblyName);
			// Resolves the full name to the file behind it, which is the file copied before the
			// entry is removed.
			string location = Assembly.ReflectionOnlyLoad(name).Location;
			// A new GUID in "N" form, 32 hex digits, names a fresh folder, so copies from
			// different runs never collide and the original file name is kept for reinstalling.
			mCopy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), Path.GetFileName(location));
			Directory.CreateDirectory(Path.GetDirectoryName(mCopy));
			// The copy is taken before Uninstall, so if removal fails the copy still exists for
			// rollback and Cleanup.
			File.Copy(location, mCopy);
			Uninstall(context, name);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mCopy != null)
				Install(context, mCopy);
			// Cleanup runs after the reinstall to delete the temporary folder and clear mCopy, so
			// the copy is not installed twice.
			Cleanup(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			if (mCopy != null)
				Directory.Delete(Path.GetDirectoryName(mCopy), true);
			mCopy = null;
		}
	}

	internal static class GacUtility
	{
		/// <summary>
		/// Scheme identifiers written to guidScheme; GetReference picks one from the reference
		/// type.
		/// </summary>
		private static readonly Guid UninstallSubkeyScheme = new Guid("8cedc215-ac4b-488b-93c0-a50a49cb2fb8");
		private static readonly Guid FilePathScheme = new Guid("b02f9d65-fb77-4f7a-afa5-b391309f11c9");
		private static readonly Guid OpaqueStringScheme = new Guid("2ec93463-b0c3-45e1-8364-327e96aea856");

		internal static IAssemblyCache CreateCache()
		{
			IAssemblyCache cache;
			// The last argument is reserved and passed as 0. A failing HRESULT throws here rather
			// than returning a null cache.
			Marshal.ThrowExceptionForHR(CreateAssemblyCache(out cache, 0));
			return cache;
		}

		/// <summary>
		/// Builds the native reference for InstallAssembly and UninstallAssembly, or returns null
		/// when no reference is set.
		/// </summary>
		internal static FusionInstallReference GetReference(UpdateContext context, GacReferenceInfo info)
		{
			if ((info == null) || (info.Type == GacReferenceType.None))
				return null;
			FusionInstallReference reference = new FusionInstallReference();
			// cbSize carries the marshaled size of the structure, which the native side reads to
			// know what it was given.
			reference.cbSize = Marshal.SizeOf(typeof(FusionInstallReference));
			reference.szIdentifier = context.ExpandSharedProperties(info.Identifier);
			reference.szNonCannonicalData = info.Description;
			if (info.Type == GacReferenceType.RegistryKey)
				reference.guidScheme = UninstallSubkeyScheme;
			else if (info.Type == GacReferenceType.AssemblyIdentity)
				reference.guidScheme = OpaqueStringScheme;
			else
			{
				// Any type other than RegistryKey or AssemblyIdentity is treated as a file path:
				// the expanded identifier is joined to IdentifierFolder. For example, app.exe
				// under D:\App gives D:\App\app.exe.
				reference.guidScheme = FilePathScheme;
				reference.szIdentifier = Path.Combine(info.IdentifierFolder.GetPath(context), reference.szIdentifier);
			}
			return reference;
		}

		[DllImport("fusion.dll")]
		private static extern int CreateAssemblyCache(out IAssemblyCache cache, int reserved);
	}

	/// <summary>
	/// Sequential layout with Unicode strings mirrors the native structure field by field, so
	/// reordering the fields changes what the native side reads. Being a class, it can be passed as
	/// null for no reference.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal sealed class FusionInstallReference
	{
		public int cbSize;
		public int dwFlags;
		public Guid guidScheme;
		public string szIdentifier;
		public string szNonCannonicalData;
	}

	/// <summary>
	/// A COM interface is called by slot, so these methods must stay in this order, including those
	/// not called here.
	/// </summary>
	[ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IAssemblyCache
	{
		/// <summary>
		/// PreserveSig hands back the HRESULT as the int result instead of throwing; callers pass
		/// it to ThrowExceptionForHR.
		/// </summary>
		[PreserveSig]
		int UninstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, FusionInstallReference reference, out int disposition);

		[PreserveSig]
		int QueryAssemblyInfo(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, IntPtr assemblyInfo);

		[PreserveSig]
		int CreateAssemblyCacheItem(int flags, IntPtr reserved, out IntPtr item, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName);

		[PreserveSig]
		int CreateAssemblyScavenger(out IntPtr scavenger);

		[PreserveSig]
		int InstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] string manifestFilePath, FusionInstallReference reference);
	}

	/// <summary>
	/// The base of the actions that register or unregister a COM library with regsvr32.
	/// </summary>
	public abstract class LibraryRegistrationAction : UpdateAction
	{
		/// <summary>
		/// Set only after regsvr32 succeeded, so rollback reverses nothing when Execute failed.
		/// </summary>
		private bool mDone;

		protected LibraryRegistrationAction()
		{
			LibraryFolder = new TargetFolderInfo();
			// Registration through DllRegisterServer is on by default; turning it off adds /n to
			// the command line.
			UseRegisterServer = true;
		}

		/// <summary>The argument of DllInstall (regsvr32 /i:...).</summary>
		public string DllInstallCommandLine { get; set; }

		public string LibraryFileName { get; set; }

		public TargetFolderInfo LibraryFolder { get; set; }

		public LibraryRegistrationMode Mode { get; set; }

		public bool Silent { get; set; }

		public bool UseDllInstall { get; set; }

		public bool UseRegisterServer { get; set; }

		/// <summary>Whether Execute registers the library (else it unregisters it).</summary>
		protected abstract bool Registers { get; }

		public override void Execute(UpdateContext context)
		{
			// A nonzero regsvr32 exit code is treated as failure.
			if (run(context, Registers) != 0)
				throw new InvalidOperationException("regsvr32 could not " + (Registers ? "register " : "unregister ") + LibraryFileName + ".");
			mDone = true;
		}

		public override void RollbackExecute(UpdateContext context)
		{
			// Runs the opposite direction. Its exit code is not checked, so a failed reversal does
			// not stop the rollback.
			if (mDone)
				run(context, !Registers);
			mDone = false;
		}

		private int run(UpdateContext context, bool register)
		{
			// Switches are built in this order: /u to unregister, /s for silent, /n to skip
			// DllRegisterServer, then /i with the optional quoted DllInstall argument, and last
			// the quoted library path. For example, unregistering silently with /n and DllInstall
			// argument x gives /u /s /n /i:"x" "D:\Lib\a.dll".
			string arguments = (register ? string.Empty : "/u ") + (Silent ? "/s " : string.Empty) + (UseRegisterServer ? string.Empty : "/n ");
			if (UseDllInstall)
				arguments += "/i" + (string.IsNullOrEmpty(DllInstallCommandLine) ? string.Empty : ":\"" + context.ExpandSharedProperties(DllInstallCommandLine) + "\"") + " ";
			arguments += "\"" + Path.Combine(LibraryFolder.GetPath(context), context.ExpandSharedProperties(LibraryFileName)) + "\"";
			// A 32-bit library needs the 32-bit regsvr32 (SysWOW64 on 64-bit Windows); a 64-bit one
			// the native one, which a 32-bit process reaches through Sysnative.
			string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
			// Used for any other mode, for Use32Bit on a 32-bit system, and for Use64Bit in a
			// 64-bit process.
			string folder = Environment.SystemDirectory;
			if ((Mode == LibraryRegistrationMode.Use32Bit) && Environment.Is64BitOperatingSystem)
				folder = Path.Combine(windows, "SysWOW64");
			else if ((Mode == LibraryRegistrationMode.Use64Bit) && !Environment.Is64BitProcess)
				folder = Path.Combine(windows, "Sysnative");
			return ActionUtility.Run(context, Path.Combine(folder, "regsvr32.exe"), arguments);
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "LibraryRegistrationActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallLibraryActionPaletteItem")]
	public class InstallLibraryAction : LibraryRegistrationAction
	{
		/// <summary>
		/// Makes Execute register the library and rollback unregister it.
		/// </summary>
		protected override bool Registers
		{
			get { return true; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "LibraryRegistrationActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "UninstallLibraryActionPaletteItem")]
	public class UninstallLibraryAction : LibraryRegistrationAction
	{
		/// <summary>
		/// Makes Execute unregister the library and rollback register it again.
		/// </summary>
		protected override bool Registers
		{
			get { return false; }
		}
	}

	/// <summary>
	/// Creates a shortcut (.lnk) through the Windows Script Host; rollback removes it or puts back
	/// the one it replaced.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "CreateFileShortcutActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CreateFileShortcutActionPaletteItem")]
	public class CreateFileShortcutAction : UpdateAction
	{
		/// <summary>
		/// Holds the shortcut state from before Execute wrote the file, which RollbackExecute
		/// restores and Cleanup discards.
		/// </summary>
		private readonly FileBackup mBackup = new FileBackup();

		public CreateFileShortcutAction()
		{
			IconSource = new TargetFolderInfo();
			ShortcutLocation = new TargetFolderInfo();
			ShortcutTarget = new TargetFolderInfo();
			WorkingDirectory = new TargetFolderInfo();
		}

		public string Arguments { get; set; }

		public ExistingShortcutFoundBehavior ExistingShortcutFoundBehavior { get; set; }

		public int IconIndex { get; set; }

		/// <summary>The file the icon comes from; the application folder with no sub path means the target.</summary>
		public TargetFolderInfo IconSource { get; set; }

		public ShortcutInitialWindowState InitialState { get; set; }

		public string ShortcutDescription { get; set; }

		/// <summary>The shortcut file (".lnk" is added when missing).</summary>
		public TargetFolderInfo ShortcutLocation { get; set; }

		public TargetFolderInfo ShortcutTarget { get; set; }

		public TargetFolderInfo WorkingDirectory { get; set; }

		public override void Execute(UpdateContext context)
		{
			string path = ShortcutLocation.GetPath(context);
			// ".lnk" is appended only when missing, matched without regard to case, so "Tools.LNK"
			// is kept as is.
			if (!path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
				path += ".lnk";
			if (File.Exists(path))
			{
				if (ExistingShortcutFoundBehavior == ExistingShortcutFoundBehavior.Abort)
					throw new InvalidOperationException("The shortcut " + path + " already exists.");
				// Skip returns before the backup is taken. Any other behavior goes on and
				// overwrites the existing shortcut.
				if (ExistingShortcutFoundBehavior == ExistingShortcutFoundBehavior.Skip)
					return;
			}
			mBackup.EnsureDirectory(Path.GetDirectoryName(path));
			// The folder and the backup are handled before WScript.Shell writes the file, so
			// rollback has the earlier state to return to.
			mBackup.Save(path);
			string target = ShortcutTarget.GetPath(context);
			// An ApplicationFolder icon source with no sub path stands for the target itself,
			// since that setting would otherwise point at the application folder.
			bool defaultIcon = (IconSource.Base == TargetFolderBase.ApplicationFolder) && string.IsNullOrEmpty(IconSource.SubPath);
			// Late-bound through dynamic because WScript.Shell is created from its ProgID at run
			// time; the second argument makes a missing ProgID throw.
			dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
			dynamic shortcut = shell.CreateShortcut(path);
			shortcut.TargetPath = target;
			shortcut.Arguments = context.ExpandSharedProperties(Arguments) ?? string.Empty;
			shortcut.Description = context.ExpandSharedProperties(ShortcutDescription) ?? string.Empty;
			shortcut.WorkingDirectory = WorkingDirectory.GetPath(context);
			// IconLocation takes the form path,index with an invariant-culture number, for example
			// D:\App\a.exe,0.
			shortcut.IconLocation = (defaultIcon ? target : IconSource.GetPath(context)) + "," + IconIndex.ToString(CultureInfo.InvariantCulture);
			// Maximized maps to window style 3, Minimized to 7, and every other state to 1.
			shortcut.WindowStyle = (InitialState == ShortcutInitialWindowState.Maximized) ? 3 : (InitialState == ShortcutInitialWindowState.Minimized) ? 7 : 1;
			shortcut.Save();
			ActionUtility.Log(context, "Created the shortcut {0}", path);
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
	/// Takes an ASP.NET application offline with an app_offline.htm page in its folder (the page
	/// from the package, or a plain one); rollback removes the page.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SiteOfflineActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SiteOfflineActionPaletteItem")]
	public class SiteOfflineAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		/// <summary>The page on the build machine (the build packages it).</summary>
		public string CustomOfflinePage { get; set; }

		public string PackagedOfflineFileName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The page always goes in the application folder, where ASP.NET looks for
			// app_offline.htm.
			string page = Path.Combine(context.ApplicationDirectory, WebSiteUtility.OfflinePage);
			if (!string.IsNullOrEmpty(PackagedOfflineFileName))
				mBackup.ReplaceFile(context, ActionUtility.PackageFile(context, PackagedOfflineFileName), page);
			else
			{
				// Saved before writing, so an existing page comes back on rollback.
				mBackup.Save(page);
				File.WriteAllText(page, "<html><body><p>This site is being updated. Please try again in a few minutes.</p></body></html>");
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

	/// <summary>
	/// Brings an ASP.NET application back online by removing its app_offline.htm; rollback puts it back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SiteOnlineActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SiteOnlineActionPaletteItem")]
	public class SiteOnlineAction : UpdateAction
	{
		private readonly FileBackup mBackup = new FileBackup();

		public override void Execute(UpdateContext context)
		{
			string page = Path.Combine(context.ApplicationDirectory, WebSiteUtility.OfflinePage);
			// Only an existing page is deleted through the backup; with no page, Execute changes
			// nothing.
			if (File.Exists(page))
				mBackup.Delete(context, page);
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
	/// Starts the IIS site that serves the application folder; rollback stops it again.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "StartWebSiteActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "StartWebSiteActionPaletteItem")]
	public class StartWebSiteAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
			// The verb goes straight to appcmd; Run finds the site and throws when it cannot be
			// changed.
			WebSiteUtility.Run(context, "start");
		}

		public override void RollbackExecute(UpdateContext context)
		{
			WebSiteUtility.Run(context, "stop");
		}
	}

	/// <summary>
	/// Stops the IIS site that serves the application folder; rollback starts it again.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "StopWebSiteActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "StopWebSiteActionPaletteItem")]
	public class StopWebSiteAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
			WebSiteUtility.Run(context, "stop");
		}

		public override void RollbackExecute(UpdateContext context)
		{
			WebSiteUtility.Run(context, "start");
		}
	}

	internal static class WebSiteUtility
	{
		internal const string OfflinePage = "app_offline.htm";

		/// <summary>
		/// Starts or stops (appcmd) the IIS site whose virtual directory is the application folder.
		/// </summary>
		internal static void Run(UpdateContext context, string verb)
		{
			// appcmd lives in inetsrv under the system directory.
			string appcmd = Path.Combine(Environment.SystemDirectory, @"inetsrv\appcmd.exe");
			XmlDocument list = new XmlDocument();
			// Lists, as XML, the virtual directories whose physical path is the application folder
			// without its trailing backslash.
			list.LoadXml(ActionUtility.ReadOutput(appcmd, "list vdir /physicalPath:\"" + context.ApplicationDirectory.TrimEnd('\\') + "\" /xml"));
			// When several virtual directories match, only the first VDIR element is used.
			XmlElement vdir = (XmlElement)list.SelectSingleNode("//VDIR");
			if (vdir == null)
				throw new InvalidOperationException("No IIS site serves " + context.ApplicationDirectory + ".");
			// The site name is the part of APP.NAME before its first slash; for example, Default
			// Web Site/shop gives Default Web Site.
			string site = vdir.GetAttribute("APP.NAME").Split('/')[0];
			// A nonzero appcmd exit code throws.
			if (ActionUtility.Run(context, appcmd, verb + " site /site.name:\"" + site + "\"") != 0)
				throw new InvalidOperationException("The IIS site " + site + " could not be changed.");
		}
	}
}
