using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Sets a shared property, which later actions read by name, in conditions and in $(Name)
	/// expansions.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SetSharedPropertyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SetSharedPropertyActionPaletteItem")]
	public class SetSharedPropertyAction : UpdateAction
	{
		public DateTime NewDateTimeValue { get; set; }

		public decimal NewNumberValue { get; set; }

		public string NewValue { get; set; }

		public TargetFolderBase NewValueDirectory { get; set; }

		public string PropertyName { get; set; }

		public SetSharedPropertyValueType RealValueType { get; set; }

		public override void Execute(UpdateContext context)
		{
			ActionUtility.SetProperty(context, PropertyName, GetValue(context));
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}

		private object GetValue(UpdateContext context)
		{
			switch (RealValueType)
			{
				case SetSharedPropertyValueType.Blank:
					return string.Empty;
				case SetSharedPropertyValueType.Directory:
					TargetFolderInfo folder = new TargetFolderInfo();
					folder.Base = NewValueDirectory;
					return folder.GetPath(context);
				case SetSharedPropertyValueType.ProcessorType:
					return Environment.Is64BitOperatingSystem ? "AMD64" : "x86";
				case SetSharedPropertyValueType.PublishDateTime:
					return NewDateTimeValue.ToString("s", CultureInfo.InvariantCulture);
				case SetSharedPropertyValueType.Number:
					return NewNumberValue;
				case SetSharedPropertyValueType.TextList:
					return new List<string>((context.ExpandSharedProperties(NewValue) ?? string.Empty).Replace("\r\n", "\n").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
				default:
					// Default, UpdateVersion and ApplicationName: the build puts the value in NewValue.
					return context.ExpandSharedProperties(NewValue) ?? string.Empty;
			}
		}
	}

	/// <summary>
	/// A note in the action list; it does nothing.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "CommentActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CommentActionPaletteItem")]
	public class CommentAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// An action written as code in the editor. The build compiles the code and puts the compiled
	/// action in the package in its place, so this one never runs in an update.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "DynamicActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "DynamicActionPaletteItem")]
	public class DynamicAction : UpdateAction
	{
		public string Code { get; set; }

		public DynamicActionLanguage Language { get; set; }

		public override void Execute(UpdateContext context)
		{
			throw new InvalidOperationException("A dynamic action runs only as the action its code is compiled to when the update is built.");
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Keeps the engine from restarting the application after the update.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "PreventApplicationRestartActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "PreventApplicationRestartActionPaletteItem")]
	public class PreventApplicationRestartAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
			UpdateEngine.FromContext(context).SuppressRestart = true;
		}

		public override void RollbackExecute(UpdateContext context)
		{
			UpdateEngine.FromContext(context).SuppressRestart = false;
		}
	}

	/// <summary>
	/// Has the engine restart Windows once the update has succeeded (asking the user first when
	/// PromptUser is set); a failed update restarts nothing.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "RestartWindowsActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "RestartWindowsActionPaletteItem")]
	public class RestartWindowsAction : UpdateAction
	{
		public bool AbortIfFailed { get; set; }

		public string Message { get; set; }

		public bool PromptUser { get; set; }

		public override void Execute(UpdateContext context)
		{
			string message = context.ExpandSharedProperties(Message);
			if (PromptUser && !ActionUtility.AskYesNo(context, message))
				return;
			if (AbortIfFailed && !File.Exists(ActionUtility.SystemFile("shutdown.exe")))
				throw new InvalidOperationException("Windows could not be restarted.");
			ActionUtility.RestartWindowsAfterUpdate(context, "/r /t 30" + (string.IsNullOrEmpty(message) ? string.Empty : " /c \"" + message.Replace("\"", "'") + "\""));
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Runs a command line ("&lt;path1&gt;" and "&lt;path2&gt;" stand for the two folders); rollback
	/// runs the rollback command line.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "RunCommandLineActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "RunCommandLineActionPaletteItem")]
	public class RunCommandLineAction : UpdateAction
	{
		public RunCommandLineAction()
		{
			TargetFolder1 = new TargetFolderInfo();
			TargetFolder2 = new TargetFolderInfo();
		}

		public bool AbortWithNonZeroExitCode { get; set; }

		public string ExecuteCommandLine { get; set; }

		public string ExitCodeSharedPropertyName { get; set; }

		public string RollbackCommandLine { get; set; }

		public bool StoreExitCode { get; set; }

		public TargetFolderInfo TargetFolder1 { get; set; }

		public TargetFolderInfo TargetFolder2 { get; set; }

		public override void Execute(UpdateContext context)
		{
			int exitCode = run(context, ExecuteCommandLine);
			if (StoreExitCode)
				ActionUtility.SetProperty(context, ExitCodeSharedPropertyName, (decimal)exitCode);
			if (AbortWithNonZeroExitCode && (exitCode != 0))
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The command line ended with exit code {0}.", exitCode));
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (!string.IsNullOrEmpty(RollbackCommandLine))
				run(context, RollbackCommandLine);
		}

		private int run(UpdateContext context, string commandLine)
		{
			string fileName, arguments;
			ActionUtility.SplitCommandLine(ActionUtility.ExpandCommandLine(context, commandLine,
				"<path1>", TargetFolder1.GetPath(context), "<path2>", TargetFolder2.GetPath(context)), out fileName, out arguments);
			return ActionUtility.Run(context, fileName, arguments);
		}
	}

	/// <summary>
	/// Runs msiexec with the given arguments ("&lt;path&gt;" stands for the target folder).
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ExecuteMsiActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ExecuteMsiActionPaletteItem")]
	public class ExecuteMsiAction : UpdateAction
	{
		public ExecuteMsiAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public string ExecuteCommandLine { get; set; }

		public string ExitCodeSharedPropertyName { get; set; }

		public MsiFailureBehavior FailureBehavior { get; set; }

		public string RollbackCommandLine { get; set; }

		public bool StoreExitCode { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			int exitCode = MsiUtility.Run(context, ActionUtility.ExpandCommandLine(context, ExecuteCommandLine, "<path>", TargetFolder.GetPath(context)));
			MsiUtility.CheckExitCode(context, exitCode, StoreExitCode ? ExitCodeSharedPropertyName : null, FailureBehavior);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (!string.IsNullOrEmpty(RollbackCommandLine))
				MsiUtility.Run(context, ActionUtility.ExpandCommandLine(context, RollbackCommandLine, "<path>", TargetFolder.GetPath(context)));
		}
	}

	/// <summary>
	/// Installs a Windows Installer package from the update package; rollback can uninstall it.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ExecuteMsi2ActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ExecuteMsi2ActionPaletteItem")]
	public class ExecuteMsiAction2 : UpdateAction
	{
		private bool mInstalled;

		public ExecuteMsiAction2()
		{
			FileMapping = new FileMappingInfo();
		}

		public bool ApplyPassiveSwitch { get; set; }

		public bool ApplyQuietSwitch { get; set; }

		public string DisplayName { get; set; }

		public string ExitCodeSharedPropertyName { get; set; }

		public MsiFailureBehavior FailureBehavior { get; set; }

		public FileMappingInfo FileMapping { get; set; }

		public int MaxWaitForInstallerInSeconds { get; set; }

		/// <summary>Extra PROPERTY=value pairs for msiexec.</summary>
		public string MsiExecPropertiesTag { get; set; }

		public MsiRollbackBehavior RollbackBehavior { get; set; }

		/// <summary>Installs into the application folder (TARGETDIR), the folder the LannoRex Manager knows.</summary>
		public bool SetManagerAppDir { get; set; }

		public bool StoreExitCode { get; set; }

		public override void Execute(UpdateContext context)
		{
			OnProgressChanged(new UpdateProgressChangedEventArgs(0, 0, string.IsNullOrEmpty(DisplayName) ? FileMapping.SourceFileName : DisplayName));
			MsiUtility.WaitForInstaller(context, MaxWaitForInstallerInSeconds);
			string arguments = "/i \"" + ActionUtility.PackageFile(context, FileMapping.SourceFileName) + "\"" + switches() + " " + context.ExpandSharedProperties(MsiExecPropertiesTag);
			if (SetManagerAppDir)
				arguments += " TARGETDIR=\"" + context.ApplicationDirectory + "\"";
			int exitCode = MsiUtility.Run(context, arguments.Trim());
			mInstalled = MsiUtility.CheckExitCode(context, exitCode, StoreExitCode ? ExitCodeSharedPropertyName : null, FailureBehavior);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mInstalled && (RollbackBehavior == MsiRollbackBehavior.Uninstall))
				MsiUtility.Run(context, "/x \"" + ActionUtility.PackageFile(context, FileMapping.SourceFileName) + "\"" + switches());
			mInstalled = false;
		}

		private string switches()
		{
			return (ApplyQuietSwitch ? " /quiet" : string.Empty) + (ApplyPassiveSwitch ? " /passive" : string.Empty) + " /norestart";
		}
	}

	internal static class MsiUtility
	{
		internal static int Run(UpdateContext context, string arguments)
		{
			return ActionUtility.Run(context, ActionUtility.SystemFile("msiexec.exe"), arguments);
		}

		/// <summary>
		/// Waits while another installation holds the Windows Installer.
		/// </summary>
		internal static void WaitForInstaller(UpdateContext context, int maxWaitSeconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(maxWaitSeconds);
			Mutex mutex;
			while (Mutex.TryOpenExisting(@"Global\_MSIExecute", out mutex))
			{
				mutex.Dispose();
				if (DateTime.UtcNow >= end)
					break;
				ActionUtility.Log(context, "Waiting for the Windows Installer...");
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Stores the exit code when asked, and fails the action on an error code when the failure
		/// behavior is Abort. Returns whether msiexec succeeded.
		/// </summary>
		internal static bool CheckExitCode(UpdateContext context, int exitCode, string propertyName, MsiFailureBehavior failureBehavior)
		{
			if (!string.IsNullOrEmpty(propertyName))
				ActionUtility.SetProperty(context, propertyName, (decimal)exitCode);
			// 3010 and 1641: success, a restart is needed.
			bool succeeded = (exitCode == 0) || (exitCode == 3010) || (exitCode == 1641);
			if (!succeeded && (failureBehavior == MsiFailureBehavior.Abort))
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The Windows Installer ended with exit code {0}.", exitCode));
			return succeeded;
		}
	}

	/// <summary>
	/// Runs RegAsm with the given arguments ("&lt;path&gt;" stands for the target folder).
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "RegisterAssemblyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "RegisterAssemblyActionPaletteItem")]
	public class RegisterAssemblyAction : UpdateAction
	{
		public RegisterAssemblyAction()
		{
			TargetFolder = new TargetFolderInfo();
		}

		public string ExecuteCommandLine { get; set; }

		public bool Force32Bit { get; set; }

		public string RollbackCommandLine { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public override void Execute(UpdateContext context)
		{
			if (run(context, ExecuteCommandLine) != 0)
				throw new InvalidOperationException("RegAsm could not register the assembly.");
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (!string.IsNullOrEmpty(RollbackCommandLine))
				run(context, RollbackCommandLine);
		}

		private int run(UpdateContext context, string arguments)
		{
			string framework = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
			if (Force32Bit)
				framework = framework.Replace("Framework64", "Framework");
			return ActionUtility.Run(context, Path.Combine(framework, "RegAsm.exe"), ActionUtility.ExpandCommandLine(context, arguments, "<path>", TargetFolder.GetPath(context)));
		}
	}

	/// <summary>
	/// Records the application folder for the LannoRex Manager (shared property
	/// LannoRexManagerAppDirectory).
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "LannoRexManagerFindAppDirectoryActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "LannoRexManagerFindAppDirectoryActionPaletteItem")]
	public class LannoRexManagerFindAppDirectoryAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
			ActionUtility.SetProperty(context, "LannoRexManagerAppDirectory", context.ApplicationDirectory);
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Records the version the application has after the update for the LannoRex Manager (shared
	/// property LannoRexManagerVersion): the file version of the application's executables.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "LannoRexManagerSetVersionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "LannoRexManagerSetVersionActionPaletteItem")]
	public class LannoRexManagerSetVersionAction : UpdateAction
	{
		public override void Execute(UpdateContext context)
		{
			Version version = null;
			foreach (string file in Directory.GetFiles(context.ApplicationDirectory, "*.exe"))
			{
				System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
				Version fileVersion = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
				if ((version == null) || (fileVersion > version))
					version = fileVersion;
			}
			ActionUtility.SetProperty(context, "LannoRexManagerVersion", (version == null) ? string.Empty : version.ToString());
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}
}
