/*
 * Service steps for an update: creating, removing, starting and stopping Windows services, and
 * looking services up into shared properties. Creation and removal run sc.exe with command lines
 * built through ServiceUtility, where each argument goes through Quote. Removal first reads the
 * service's registry entry, so that rollback can run sc create with the same program, start type
 * and display name. Start and stop use ServiceController and remember whether they changed
 * anything, so rollback reverses only a real change. The lookup actions read ImagePath values
 * under the Services key and reduce them to the program path with GetProgram.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Creates a Windows service for a program in the target folder (sc create); rollback deletes
	/// the service it created.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "InstallServiceActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InstallServiceActionPaletteItem")]
	public class InstallServiceAction : UpdateAction
	{
		/// <summary>
		/// Set only when sc create returned 0, so rollback deletes only a service this action
		/// created and never one it found already there.
		/// </summary>
		private bool mCreated;

		public InstallServiceAction()
		{
			Depend = new StringCollection();
			// New services start automatically unless configured otherwise.
			StartOptions = ServiceStartOptions.auto;
			TargetFolderInfo = new TargetFolderInfo();
		}

		public string Account { get; set; }

		public StringCollection Depend { get; set; }

		/// <summary>The description of the service.</summary>
		public string Description { get; set; }

		public string DisplayName { get; set; }

		public ServiceErrorOptions ErrorOptions { get; set; }

		public string ExeName { get; set; }

		public string Group { get; set; }

		/// <summary>
		/// Passed to sc only together with Account.
		/// </summary>
		public string Password { get; set; }

		/// <summary>Whether an existing service of the name fails the update (otherwise it is left as it is).</summary>
		public bool RollbackOnExists { get; set; }

		/// <summary>Whether a failed installation fails the update (otherwise the update goes on).</summary>
		public bool RollbackOnFail { get; set; }

		public string ServiceName { get; set; }

		public ServiceTypeOptions ServiceType { get; set; }

		public ServiceStartOptions StartOptions { get; set; }

		public TargetFolderInfo TargetFolderInfo { get; set; }

		public override void Execute(UpdateContext context)
		{
			string name = context.ExpandSharedProperties(ServiceName);
			// Exists compares names without regard to case.
			if (ServiceUtility.Exists(name))
			{
				if (RollbackOnExists)
					throw new InvalidOperationException("The service " + name + " already exists.");
				ActionUtility.Log(context, "The service {0} already exists.", name);
				return;
			}
			// The program path is the target folder joined with the expanded ExeName.
			string exe = Path.Combine(TargetFolderInfo.GetPath(context), context.ExpandSharedProperties(ExeName));
			// binPath is quoted twice: Quote(exe) wraps the path in quotes, and the outer Quote
			// escapes those quotes as \" inside a second pair, so sc receives the quoted path as
			// the binPath value. delayedAuto is written as sc's delayed-auto, and the other
			// options are written by their enum names.
			string arguments = string.Format(CultureInfo.InvariantCulture, "create {0} binPath= {1} type= {2} start= {3} error= {4}",
				ServiceUtility.Quote(name), ServiceUtility.Quote(ServiceUtility.Quote(exe)), ServiceType, (StartOptions == ServiceStartOptions.delayedAuto) ? "delayed-auto" : StartOptions.ToString(), ErrorOptions);
			if (!string.IsNullOrEmpty(DisplayName))
				arguments += " DisplayName= " + ServiceUtility.Quote(context.ExpandSharedProperties(DisplayName));
			if (!string.IsNullOrEmpty(Group))
				arguments += " group= " + ServiceUtility.Quote(Group);
			if (Depend.Count > 0)
			{
				string[] depend = new string[Depend.Count];
				Depend.CopyTo(depend, 0);
				// Several dependencies are joined by "/", so A and B become "A/B".
				arguments += " depend= " + ServiceUtility.Quote(string.Join("/", depend));
			}
			// Account, DisplayName and Description are expanded for shared properties; Group,
			// Depend and Password are passed as written.
			if (!string.IsNullOrEmpty(Account))
				arguments += " obj= " + ServiceUtility.Quote(context.ExpandSharedProperties(Account)) + " password= " + ServiceUtility.Quote(Password);
			// Only exit code 0 counts as created, and the description is set only for a created
			// service.
			mCreated = ServiceUtility.RunSc(context, arguments) == 0;
			if (mCreated && !string.IsNullOrEmpty(Description))
				ServiceUtility.RunSc(context, "description " + ServiceUtility.Quote(name) + " " + ServiceUtility.Quote(context.ExpandSharedProperties(Description)));
			// Without RollbackOnFail, a failed sc create lets the update continue without the
			// service.
			if (!mCreated && RollbackOnFail)
				throw new InvalidOperationException("The service " + name + " could not be installed.");
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mCreated)
				ServiceUtility.Delete(context, context.ExpandSharedProperties(ServiceName));
			mCreated = false;
		}
	}

	/// <summary>
	/// Stops and deletes a Windows service; rollback creates it again (running as RollbackAccount).
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "RemoveServiceActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "RemoveServiceActionPaletteItem")]
	public class RemoveServiceAction : UpdateAction
	{
		/// <summary>
		/// Indexed by the registry Start value from 0 to 4; larger values are clamped to 4.
		/// </summary>
		private static readonly string[] StartTypes = { "boot", "system", "auto", "demand", "disabled" };
		/// <summary>
		/// The sc create command line that rebuilds the service; null when nothing was removed, so
		/// rollback does nothing.
		/// </summary>
		private string mRemovedArguments;

		public string RollbackAccount { get; set; }

		public string RollbackPassword { get; set; }

		public string ServiceName { get; set; }

		public override void Execute(UpdateContext context)
		{
			string name = context.ExpandSharedProperties(ServiceName);
			using (RegistryKey key = ServiceUtility.OpenServiceKey(name))
			{
				if (key == null)
				{
					ActionUtility.Log(context, "The service {0} does not exist.", name);
					return;
				}
				// Example: Start 2 gives "auto", a missing Start reads as 3 and gives "demand",
				// and 9 is clamped to "disabled"; a missing DisplayName falls back to the service
				// name.
				mRemovedArguments = string.Format(CultureInfo.InvariantCulture, "create {0} binPath= {1} start= {2} DisplayName= {3}", ServiceUtility.Quote(name),
					ServiceUtility.Quote(Convert.ToString(key.GetValue("ImagePath"), CultureInfo.InvariantCulture)), StartTypes[Math.Min(Convert.ToInt32(key.GetValue("Start", 3), CultureInfo.InvariantCulture), 4)],
					ServiceUtility.Quote(Convert.ToString(key.GetValue("DisplayName", name), CultureInfo.InvariantCulture)));
			}
			// Runs only after the arguments have been captured, while the service's registry entry
			// could still be read.
			ServiceUtility.Delete(context, name);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mRemovedArguments == null)
				return;
			string arguments = mRemovedArguments;
			// The removed service's account is not captured; when RollbackAccount is given, it and
			// RollbackPassword are added unexpanded.
			if (!string.IsNullOrEmpty(RollbackAccount))
				arguments += " obj= " + ServiceUtility.Quote(RollbackAccount) + " password= " + ServiceUtility.Quote(RollbackPassword);
			ServiceUtility.RunSc(context, arguments);
			mRemovedArguments = null;
		}
	}

	/// <summary>
	/// The base of the actions that start or stop a service and wait for it.
	/// </summary>
	public abstract class ServiceAction : UpdateAction
	{
		/// <summary>
		/// True only when Execute actually sent a start or stop; a service that was already in the
		/// wanted state is also left alone by rollback.
		/// </summary>
		private bool mChanged;

		protected ServiceAction()
		{
			// Default wait in seconds for the new status.
			TimeoutSeconds = 30;
		}

		/// <summary>Whether running out of time fails the update (otherwise the update goes on).</summary>
		public bool RollbackOnTimeout { get; set; }

		public string ServiceName { get; set; }

		public int TimeoutSeconds { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Rollback sends the opposite command only if this call changed the status.
			mChanged = change(context, Starts);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mChanged)
				change(context, !Starts);
			mChanged = false;
		}

		/// <summary>Whether Execute starts the service (else it stops it).</summary>
		protected abstract bool Starts { get; }

		private bool change(UpdateContext context, bool start)
		{
			using (ServiceController service = new ServiceController(context.ExpandSharedProperties(ServiceName)))
			{
				// Start waits for Running and stop for Stopped; any other status, such as a
				// pending one, counts as not there yet, and the command is sent.
				ServiceControllerStatus wanted = start ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
				if (service.Status == wanted)
					return false;
				ActionUtility.Log(context, "{0} the service {1}", start ? "Starting" : "Stopping", service.ServiceName);
				if (start)
					service.Start();
				else
					service.Stop();
				try
				{
					// WaitForStatus throws System.ServiceProcess.TimeoutException when the status
					// is not reached within TimeoutSeconds.
					service.WaitForStatus(wanted, TimeSpan.FromSeconds(TimeoutSeconds));
				}
				catch (System.ServiceProcess.TimeoutException)
				{
					// Rethrown only with RollbackOnTimeout; otherwise the timeout is logged and
					// the change still counts, so rollback will try to reverse it.
					if (RollbackOnTimeout)
						throw;
					ActionUtility.Log(context, "The service {0} did not change in time.", service.ServiceName);
				}
				return true;
			}
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "StartServiceActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "StartServiceActionPaletteItem")]
	public class StartServiceAction : ServiceAction
	{
		protected override bool Starts
		{
			get { return true; }
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "StopServiceActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "StopServiceActionPaletteItem")]
	public class StopServiceAction : ServiceAction
	{
		protected override bool Starts
		{
			get { return false; }
		}
	}

	/// <summary>
	/// Stores "True" or "False" in a shared property: whether the service exists.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "CheckServiceExistsActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CheckServiceExistsActionPaletteItem")]
	public class CheckServiceExistsAction : UpdateAction
	{
		public string PropertyName { get; set; }

		public string ServiceName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// bool.ToString gives "True" or "False", and the name comparison ignores case.
			ActionUtility.SetProperty(context, PropertyName, ServiceUtility.Exists(context.ExpandSharedProperties(ServiceName)).ToString());
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Stores the folder of a service's program in a shared property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "FindServiceByNameActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "FindServiceByNameActionPaletteItem")]
	public class FindServiceByNameAction : UpdateAction
	{
		public string DefaultValue { get; set; }

		public DataReadFailureAction FailureAction { get; set; }

		public string ServiceNameToSearchFor { get; set; }

		public string SPToReadResultTo { get; set; }

		public override void Execute(UpdateContext context)
		{
			string name = context.ExpandSharedProperties(ServiceNameToSearchFor);
			string directory = null;
			// A missing service key or an empty ImagePath leaves directory null, which takes the
			// failure path.
			using (RegistryKey key = ServiceUtility.OpenServiceKey(name))
				if (key != null)
					directory = Path.GetDirectoryName(ServiceUtility.GetProgram(key));
			if (directory == null)
			{
				// AbortUpdate throws; otherwise the expanded DefaultValue is stored.
				if (FailureAction == DataReadFailureAction.AbortUpdate)
					throw new InvalidOperationException("The service " + name + " was not found.");
				directory = context.ExpandSharedProperties(DefaultValue);
			}
			ActionUtility.SetProperty(context, SPToReadResultTo, directory);
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Stores the names of the services that run a given program, and the folders of their
	/// programs, as lists in two shared properties.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "FindServicesByAssemblyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "FindServicesByAssemblyActionPaletteItem")]
	public class FindServicesByAssemblyAction : UpdateAction
	{
		public string AssemblyToSearchFor { get; set; }

		public string SPForDirectoryResults { get; set; }

		public string SPForServiceNameResults { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Compared with the program's file name, with or without extension and ignoring case,
			// so "svc" and "svc.exe" both find C:\App\svc.exe.
			string assembly = context.ExpandSharedProperties(AssemblyToSearchFor);
			List<string> directories = new List<string>();
			List<string> names = new List<string>();
			// Every service subkey is scanned, and matches keep the same order in both lists, so
			// the n-th directory belongs to the n-th name.
			using (RegistryKey services = Registry.LocalMachine.OpenSubKey(ServiceUtility.ServicesKey))
				foreach (string name in services.GetSubKeyNames())
					using (RegistryKey key = services.OpenSubKey(name))
					{
						string program = ServiceUtility.GetProgram(key);
						if ((program != null) && (string.Equals(Path.GetFileName(program), assembly, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(program), assembly, StringComparison.OrdinalIgnoreCase)))
						{
							names.Add(name);
							directories.Add(Path.GetDirectoryName(program));
						}
					}
			// Both properties receive lists rather than strings, and empty lists when nothing
			// matches.
			ActionUtility.SetProperty(context, SPForDirectoryResults, directories);
			ActionUtility.SetProperty(context, SPForServiceNameResults, names);
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	internal static class ServiceUtility
	{
		internal const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

		internal static bool Exists(string name)
		{
			// Each ServiceController returned by GetServices is disposed as the loop passes it,
			// the matching one included.
			foreach (ServiceController service in ServiceController.GetServices())
				using (service)
					if (string.Equals(service.ServiceName, name, StringComparison.OrdinalIgnoreCase))
						return true;
			return false;
		}

		internal static RegistryKey OpenServiceKey(string name)
		{
			// Null when the service has no key; the key is opened read-only.
			return Registry.LocalMachine.OpenSubKey(ServicesKey + @"\" + name);
		}

		/// <summary>
		/// The program of a service (its ImagePath without arguments); null when there is none.
		/// </summary>
		internal static string GetProgram(RegistryKey serviceKey)
		{
			string imagePath = serviceKey.GetValue("ImagePath") as string;
			if (string.IsNullOrEmpty(imagePath))
				return null;
			// Environment variables such as %SystemRoot% are expanded before the program path is
			// split off.
			imagePath = Environment.ExpandEnvironmentVariables(imagePath).Trim();
			// Example: "C:\Program Files\App\svc.exe" -run, with those quotes, gives the text
			// between the first two quotes, C:\Program Files\App\svc.exe.
			if (imagePath.StartsWith("\"", StringComparison.Ordinal))
				return imagePath.Substring(1, imagePath.IndexOf('"', 1) - 1);
			// Unquoted paths are cut after the first ".exe", so C:\App\svc.exe -run gives
			// C:\App\svc.exe; a path without ".exe" is returned whole, arguments included.
			int exe = imagePath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
			return (exe < 0) ? imagePath : imagePath.Substring(0, exe + 4);
		}

		internal static string Quote(string value)
		{
			// Null becomes an empty quoted string, and inner quotes are escaped with a backslash,
			// so a"b becomes "a\"b".
			return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
		}

		internal static int RunSc(UpdateContext context, string arguments)
		{
			// Runs sc.exe from the system folder and returns its exit code.
			return ActionUtility.Run(context, ActionUtility.SystemFile("sc.exe"), arguments);
		}

		internal static void Delete(UpdateContext context, string name)
		{
			// A service that is not stopped is stopped first and given up to 60 seconds; a timeout
			// throws from WaitForStatus.
			using (ServiceController service = new ServiceController(name))
				if (service.Status != ServiceControllerStatus.Stopped)
				{
					service.Stop();
					service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
				}
			// Any non-zero sc exit code makes the delete fail the update.
			if (RunSc(context, "delete " + Quote(name)) != 0)
				throw new InvalidOperationException("The service " + name + " could not be deleted.");
		}
	}
}
