using System;
using System.ComponentModel;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// The registry tree a key path starts from.
	/// </summary>
	public enum RegistryKeyBase
	{
		[ResourceFieldDisplayName("HKEY_CLASSES_ROOT")]
		ClassesRoot,
		[ResourceFieldDisplayName("HKEY_CURRENT_CONFIG")]
		CurrentConfig,
		/// <summary>HKEY_CURRENT_USER of the account the engine runs as.</summary>
		[ResourceFieldDisplayName("HKEY_CURRENT_USER")]
		CurrentUser,
		/// <summary>The current user's virtualized copy of HKEY_LOCAL_MACHINE (UAC VirtualStore); paths start with SOFTWARE.</summary>
		[ResourceFieldDisplayName("HKEY_CURRENT_USER VirtualStore (HKEY_LOCAL_MACHINE)")]
		CurrentUserMachineSoftware,
		[ResourceFieldDisplayName("HKEY_LOCAL_MACHINE")]
		LocalMachine,
		[ResourceFieldDisplayName("HKEY_PERFORMANCE_DATA")]
		PerformanceData,
		/// <summary>The hive of the user the update is applied for, even when the engine runs as another account.</summary>
		[ResourceFieldDisplayName("HKEY_CURRENT_USER (application user)")]
		PerUserConfiguration,
		[ResourceFieldDisplayName("HKEY_USERS")]
		Users
	}

	/// <summary>
	/// An open registry key.
	/// </summary>
	public interface IRegistryKey : IDisposable
	{
		void SetValue(string name, object value, RegistryValueKind valueKind);

		/// <summary>Null when the value does not exist.</summary>
		object GetValue(string name);

		RegistryValueKind GetValueKind(string name);

		void DeleteValue(string name);

		string[] GetValueNames();

		string[] GetSubKeyNames();

		IRegistryKey CreateSubKey(string name);
	}

	/// <summary>
	/// A registry key: a hive and a key path, which may hold shared-property expansions.
	/// </summary>
	public class RegistryKeyInfo
	{
		private const string VirtualStorePath = @"Software\Classes\VirtualStore\MACHINE";

		public RegistryKeyInfo()
		{
			KeyPath = string.Empty;
		}

		public RegistryKeyBase Hive { get; set; }

		public string KeyPath { get; set; }

		/// <summary>
		/// The key that every key path in the hive must start with; empty when any path is allowed.
		/// </summary>
		public static string GetRequiredRootKeyForHive(RegistryKeyBase hive)
		{
			if (!Enum.IsDefined(typeof(RegistryKeyBase), hive))
				throw new InvalidEnumArgumentException("hive", (int)hive, typeof(RegistryKeyBase));
			return (hive == RegistryKeyBase.CurrentUserMachineSoftware) ? "SOFTWARE" : string.Empty;
		}

		/// <summary>
		/// Opens the key, creating it and its parents when missing.
		/// </summary>
		public IRegistryKey GetOrCreateKey(UpdateContext context, bool writable)
		{
			using (RegistryKey root = openRoot(context))
			{
				string path = getPath(context);
				RegistryKey key = (path.Length == 0) ? root.OpenSubKey(string.Empty, writable) : root.CreateSubKey(path, writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);
				return new RegistryKeyWrapper(key);
			}
		}

		/// <summary>
		/// Opens the key; null when it does not exist.
		/// </summary>
		public IRegistryKey OpenKey(UpdateContext context, bool writable)
		{
			using (RegistryKey root = openRoot(context))
			{
				RegistryKey key = root.OpenSubKey(getPath(context), writable);
				return (key == null) ? null : new RegistryKeyWrapper(key);
			}
		}

		/// <summary>
		/// Deletes the key with its subkeys; nothing happens when it does not exist.
		/// </summary>
		public void DeleteKey(UpdateContext context)
		{
			using (RegistryKey root = openRoot(context))
				root.DeleteSubKeyTree(getPath(context), false);
		}

		public override string ToString()
		{
			return Hive + @"\" + KeyPath;
		}

		private string getPath(UpdateContext context)
		{
			return (context.ExpandSharedProperties(KeyPath) ?? string.Empty).Trim('\\');
		}

		private RegistryKey openRoot(UpdateContext context)
		{
			switch (Hive)
			{
				case RegistryKeyBase.ClassesRoot: return Registry.ClassesRoot;
				case RegistryKeyBase.CurrentConfig: return Registry.CurrentConfig;
				case RegistryKeyBase.CurrentUser: return Registry.CurrentUser;
				case RegistryKeyBase.CurrentUserMachineSoftware: return Registry.CurrentUser.CreateSubKey(VirtualStorePath);
				case RegistryKeyBase.LocalMachine: return Registry.LocalMachine;
				case RegistryKeyBase.PerformanceData: return Registry.PerformanceData;
				case RegistryKeyBase.Users: return Registry.Users;
				case RegistryKeyBase.PerUserConfiguration:
					// HKEY_CURRENT_USER is cached per process, so the target user's hive is reached
					// through HKEY_USERS by the user's SID.
					if ((context.TargetApplicationIdentity == null) || (Type.GetType("Mono.Runtime") != null))
						return Registry.CurrentUser;
					return Registry.Users.CreateSubKey(context.TargetApplicationIdentity.User.Value);
				default:
					throw new InvalidEnumArgumentException("Hive", (int)Hive, typeof(RegistryKeyBase));
			}
		}

		private sealed class RegistryKeyWrapper : IRegistryKey
		{
			private readonly RegistryKey mKey;

			public RegistryKeyWrapper(RegistryKey key)
			{
				mKey = key;
			}

			public void SetValue(string name, object value, RegistryValueKind valueKind)
			{
				mKey.SetValue(name, value, valueKind);
			}

			public object GetValue(string name)
			{
				return mKey.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			}

			public RegistryValueKind GetValueKind(string name)
			{
				return mKey.GetValueKind(name);
			}

			public void DeleteValue(string name)
			{
				mKey.DeleteValue(name, false);
			}

			public string[] GetValueNames()
			{
				return mKey.GetValueNames();
			}

			public string[] GetSubKeyNames()
			{
				return mKey.GetSubKeyNames();
			}

			public IRegistryKey CreateSubKey(string name)
			{
				return new RegistryKeyWrapper(mKey.CreateSubKey(name));
			}

			public void Dispose()
			{
				mKey.Close();
			}
		}
	}
}
