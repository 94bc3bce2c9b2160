/*
 * Runs a .NET installer as one update step, and skips it when a registry check shows the required
 * runtime is already present. Execute asks the subclass for the installer name and its command
 * line. It resolves the name either to a file in the package or to a temporary download, runs it,
 * and turns the exit code into success, a needed restart or an exception. Subclasses supply only
 * the installer name, the arguments built with GetUISwitch and, for .NET Framework 4.x, a
 * registry-based IsInstalled with a minimum Release value. The restart result can be stored in a
 * shared property, and a yes answer to the prompt restarts Windows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Frameworks;

namespace Ralbevio.LannoRex.Update.Engine.Frameworks
{
	/// <summary>
	/// The base of the actions that run a .NET installer: from the package, or downloaded during
	/// the update; then reports (and on request prompts for) the restart it needs. Rollback leaves
	/// the runtime installed.
	/// </summary>
	public abstract class InstallFrameworkAction : UpdateAction
	{
		/// <summary>
		/// DownloadedInstaller makes Execute treat the expanded installer name as an address to
		/// download; any other value resolves it as a file in the update package.
		/// </summary>
		public InstallerSourceType InstallerSourceType { get; set; }

		public bool PromptToRestart { get; set; }

		/// <summary>
		/// Receives "True" or "False" from bool.ToString when StoreRestartNeededInSharedProperty is
		/// set, and "False" also when the runtime was already installed.
		/// </summary>
		public string RestartNeededSharedPropertyName { get; set; }

		/// <summary>
		/// Shared properties in it are expanded before it is shown as the yes/no question.
		/// </summary>
		public string RestartPrompt { get; set; }

		public bool StoreRestartNeededInSharedProperty { get; set; }

		/// <summary>
		/// Chooses which of the two switches GetUISwitch returns.
		/// </summary>
		public FrameworkInstallerUIMode UIMode { get; set; }

		/// <summary>The installer in the package, or its location for a downloaded installer.</summary>
		protected abstract string GetInstallerFileName();

		/// <summary>
		/// The full command line for the installer; Execute passes it unchanged to
		/// ActionUtility.Run.
		/// </summary>
		protected abstract string GetArguments();

		/// <summary>
		/// The base answers false, so the installer always runs unless a subclass checks the
		/// machine.
		/// </summary>
		protected virtual bool IsInstalled
		{
			get { return false; }
		}

		public override void Execute(UpdateContext context)
		{
			bool restart = false;
			if (IsInstalled)
				ActionUtility.Log(context, "The runtime is already installed.");
			else
			{
				OnProgressChanged(new UpdateProgressChangedEventArgs(0, 0, "Installing the .NET runtime"));
				// Shared properties are expanded first, so the name or address can come from
				// earlier actions.
				string installer = context.ExpandSharedProperties(GetInstallerFileName());
				string download = null;
				if (InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				{
					Uri uri;
					// Only an absolute, non-file URI is downloaded; a local path or a file URI is
					// run where it is.
					if (Uri.TryCreate(installer, UriKind.Absolute, out uri) && !uri.IsFile)
					{
						// A fresh random name in the temp folder avoids clashing with another
						// download, and the .exe extension lets the file be started as a program.
						download = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
						ActionUtility.Log(context, "Downloading {0}", installer);
						using (WebClient client = new WebClient())
							client.DownloadFile(uri, download);
						installer = download;
					}
				}
				else
					installer = ActionUtility.PackageFile(context, installer);
				int exitCode;
				try
				{
					exitCode = ActionUtility.Run(context, installer, GetArguments());
				}
				finally
				{
					// The download is deleted whether the installer succeeds, fails or Run throws.
					if (download != null)
						File.Delete(download);
				}
				// 3010 and 1641: installed, a restart is needed; 1638: a version is already there.
				restart = (exitCode == 3010) || (exitCode == 1641);
				// Example: exit code 1638 passes with restart false, 3010 passes with restart
				// true, and any other code such as 5 throws.
				if ((exitCode != 0) && (exitCode != 1638) && !restart)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The .NET installer ended with exit code {0}.", exitCode));
			}
			// This runs also when the runtime was already installed, so the property always
			// receives a value after Execute.
			if (StoreRestartNeededInSharedProperty)
				ActionUtility.SetProperty(context, RestartNeededSharedPropertyName, restart.ToString());
			// The question is asked only when the installer reported a needed restart and
			// PromptToRestart is set; a no answer skips the restart.
			if (restart && PromptToRestart && ActionUtility.AskYesNo(context, context.ExpandSharedProperties(RestartPrompt)))
				ActionUtility.RestartWindowsAfterUpdate(context, "/r /t 30");
		}

		/// <summary>
		/// Empty: an installed runtime is not removed when a later action fails.
		/// </summary>
		public override void RollbackExecute(UpdateContext context)
		{
		}

		protected string GetUISwitch(string passive, string quiet)
		{
			// AutomaticUI gives the passive switch, IntegratedUI the quiet one, and any other mode
			// no switch; callers pass switches with a trailing space so the next argument stays
			// separate.
			return (UIMode == FrameworkInstallerUIMode.AutomaticUI) ? passive : (UIMode == FrameworkInstallerUIMode.IntegratedUI) ? quiet : string.Empty;
		}
	}

	/// <summary>
	/// Installs a .NET Framework 4.x unless the installed one is at least MinimumRelease.
	/// </summary>
	public abstract class NetFrameworkInstallAction : InstallFrameworkAction
	{
		/// <summary>
		/// Used as the installer name for either source type.
		/// </summary>
		public string InstallerFileName { get; set; }

		/// <summary>The Release value (NDP\v4\Full) of the version the action installs.</summary>
		protected abstract int MinimumRelease { get; }

		protected override string GetInstallerFileName()
		{
			return InstallerFileName;
		}

		protected override string GetArguments()
		{
			// Example: IntegratedUI gives "/q /norestart" and AutomaticUI gives "/passive
			// /norestart".
			return GetUISwitch("/passive ", "/q ") + "/norestart";
		}

		protected override bool IsInstalled
		{
			get
			{
				// True only when the v4 Full key exists, its Install value is 1 and its Release is
				// at least MinimumRelease; missing values read as 0, so a key without Release
				// fails every positive threshold.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
					return (key != null) && (Convert.ToInt32(key.GetValue("Install", 0), CultureInfo.InvariantCulture) == 1)
						&& (Convert.ToInt32(key.GetValue("Release", 0), CultureInfo.InvariantCulture) >= MinimumRelease);
			}
		}
	}

	/// <summary>
	/// Installs a .NET (5 and later) desktop runtime for the machine's processor, or the ASP.NET
	/// Core hosting bundle.
	/// </summary>
	public abstract class DotNetRuntimeInstallAction : InstallFrameworkAction
	{
		public string AspNetInstallerFileName { get; set; }

		public FrameworkRuntimeMode RuntimeMode { get; set; }

		public string X64DesktopInstallerFileName { get; set; }

		public string X86DesktopInstallerFileName { get; set; }

		protected override string GetInstallerFileName()
		{
			if (RuntimeMode == FrameworkRuntimeMode.AspNetCore)
				return AspNetInstallerFileName;
			// The ASP.NET Core choice ignores the processor; otherwise a 64-bit Windows gets the
			// x64 desktop installer, even when this process runs as 32-bit.
			return Environment.Is64BitOperatingSystem ? X64DesktopInstallerFileName : X86DesktopInstallerFileName;
		}

		protected override string GetArguments()
		{
			// Example: AutomaticUI gives "/install /passive /norestart", and a mode other than the
			// two gives "/install /norestart".
			return "/install " + GetUISwitch("/passive ", "/quiet ") + "/norestart";
		}
	}
}

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// The Framework 4.x actions differ only in the Release threshold that IsInstalled compares
	/// against.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "InstallFramework4ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework4ActionPaletteItem")]
	public class InstallFramework4Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			// With 0 every Release passes, so an installed v4 Full with Install set to 1 is enough
			// to skip the installer.
			get { return 0; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework45ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework45ActionPaletteItem")]
	public class InstallFramework45Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 378389; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework46ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework46ActionPaletteItem")]
	public class InstallFramework46Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 393295; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework461ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework461ActionPaletteItem")]
	public class InstallFramework461Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 394254; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework462ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework462ActionPaletteItem")]
	public class InstallFramework462Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 394802; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework47ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework47ActionPaletteItem")]
	public class InstallFramework47Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 460798; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework471ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework471ActionPaletteItem")]
	public class InstallFramework471Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 461308; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework472ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework472ActionPaletteItem")]
	public class InstallFramework472Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 461808; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework48ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework48ActionPaletteItem")]
	public class InstallFramework48Action : NetFrameworkInstallAction
	{
		protected override int MinimumRelease
		{
			get { return 528040; }
		}
	}

	/// <summary>
	/// The .NET 5, 6 and 7 actions add nothing to DotNetRuntimeInstallAction, so IsInstalled stays
	/// false and they always run their installer.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "InstallFramework5ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework5ActionPaletteItem")]
	public class InstallFramework5Action : DotNetRuntimeInstallAction
	{
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework6ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework6ActionPaletteItem")]
	public class InstallFramework6Action : DotNetRuntimeInstallAction
	{
	}

	[ActionBuilder(DesignTypes.Prefix + "InstallFramework7ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallFramework7ActionPaletteItem")]
	public class InstallFramework7Action : DotNetRuntimeInstallAction
	{
	}
}
