/*
 * Registry update steps, each of which undoes its own change on rollback. Before changing
 * anything, Execute records in instance fields what rollback will need. That record is the highest
 * key it is about to create (found by RegistryUtility.FirstMissingKey), a RegistrySnapshot of the
 * values or of the whole subtree, a program's old display version, or the names of the public keys
 * it replaced. RollbackExecute uses that record and then clears it, so a second rollback does
 * nothing. Key paths, value names and data pass through ExpandSharedProperties, and the read
 * actions put their results into shared properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Creates a registry key; rollback deletes what it created.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "CreateRegistryKeyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CreateRegistryKeyActionPaletteItem")]
	public class CreateRegistryKeyAction : UpdateAction
	{
		/// <summary>
		/// Null when the key already existed, so rollback deletes nothing; otherwise it is the
		/// topmost key Execute added, and deleting it removes the whole new branch.
		/// </summary>
		private RegistryKeyInfo mCreated;

		public CreateRegistryKeyAction()
		{
			Key = new RegistryKeyInfo();
		}

		public RegistryKeyInfo Key { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Must run before the key is created; afterwards every part of the path would exist
			// and the result would be null.
			mCreated = RegistryUtility.FirstMissingKey(context, Key);
			// Only the side effect is wanted, so the returned handle is disposed at once.
			Key.GetOrCreateKey(context, false).Dispose();
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mCreated != null)
				mCreated.DeleteKey(context);
			mCreated = null;
		}
	}

	/// <summary>
	/// Deletes a registry key with its subkeys; rollback writes it back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "DeleteRegistryKeyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "DeleteRegistryKeyActionPaletteItem")]
	public class DeleteRegistryKeyAction : UpdateAction
	{
		/// <summary>
		/// The whole subtree as it was before deletion; null when the key did not exist, so
		/// rollback recreates nothing.
		/// </summary>
		private RegistrySnapshot mSnapshot;

		public DeleteRegistryKeyAction()
		{
			Key = new RegistryKeyInfo();
		}

		public RegistryKeyInfo Key { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Opened writable because a snapshot with subkeys opens each subkey through
			// CreateSubKey.
			using (IRegistryKey key = Key.OpenKey(context, true))
				mSnapshot = (key == null) ? null : new RegistrySnapshot(key, true);
			Key.DeleteKey(context);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mSnapshot != null)
				using (IRegistryKey key = Key.GetOrCreateKey(context, true))
					mSnapshot.Write(key);
			mSnapshot = null;
		}
	}

	/// <summary>
	/// Writes values to a registry key (creating it); rollback puts back the values it replaced.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SetRegistryValuesActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SetRegistryValuesActionPaletteItem")]
	public class SetRegistryValuesAction : UpdateAction
	{
		private RegistryKeyInfo mCreated;
		private RegistrySnapshot mSnapshot;

		public SetRegistryValuesAction()
		{
			Key = new RegistryKeyInfo();
			Values = new List<RegistryValue>();
		}

		public RegistryKeyInfo Key { get; set; }

		public List<RegistryValue> Values { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Recorded before GetOrCreateKey so rollback can tell a new branch from a key that
			// already existed.
			mCreated = RegistryUtility.FirstMissingKey(context, Key);
			using (IRegistryKey key = Key.GetOrCreateKey(context, true))
			{
				// Taken before any write, so it holds the values the loop is about to replace.
				mSnapshot = new RegistrySnapshot(key, false);
				foreach (RegistryValue value in Values)
				{
					// Binary text is passed on unexpanded; for other kinds shared properties are
					// expanded before RegistryValue.GetData converts the text to data of that
					// kind.
					string text = (value.ValueKind == RegistryValueKind.Binary) ? value.ValueText : context.ExpandSharedProperties(value.ValueText);
					// A null name writes the key's unnamed default value.
					key.SetValue(value.Name ?? string.Empty, RegistryValue.GetData(text, value.ValueKind), value.ValueKind);
					ActionUtility.Log(context, "{0}\\{1} = {2}", Key, value.Name, text);
				}
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			// A newly created branch is simply deleted; for a key that already existed, each
			// written name gets its old data back, or is deleted if it had none before Execute.
			if (mCreated != null)
				mCreated.DeleteKey(context);
			else if (mSnapshot != null)
				using (IRegistryKey key = Key.OpenKey(context, true))
					if (key != null)
						foreach (RegistryValue value in Values)
							mSnapshot.RestoreValue(key, value.Name ?? string.Empty);
			mCreated = null;
			mSnapshot = null;
		}
	}

	/// <summary>
	/// Deletes values of a registry key; rollback writes them back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "DeleteRegistryValuesActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "DeleteRegistryValuesActionPaletteItem")]
	public class DeleteRegistryValuesAction : UpdateAction
	{
		private RegistrySnapshot mSnapshot;

		public DeleteRegistryValuesAction()
		{
			Key = new RegistryKeyInfo();
			ValueNames = new StringCollection();
		}

		public RegistryKeyInfo Key { get; set; }

		public StringCollection ValueNames { get; set; }

		public override void Execute(UpdateContext context)
		{
			using (IRegistryKey key = Key.OpenKey(context, true))
			{
				// A missing key leaves mSnapshot null, so rollback does nothing.
				if (key == null)
					return;
				// All values are captured, though only the named ones are deleted and later
				// restored.
				mSnapshot = new RegistrySnapshot(key, false);
				foreach (string name in ValueNames)
					key.DeleteValue(context.ExpandSharedProperties(name));
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			// Each name is expanded as in Execute and its data is restored from the snapshot.
			if (mSnapshot != null)
				using (IRegistryKey key = Key.GetOrCreateKey(context, true))
					foreach (string name in ValueNames)
						mSnapshot.RestoreValue(key, context.ExpandSharedProperties(name));
			mSnapshot = null;
		}
	}

	/// <summary>
	/// Reads a registry value into a shared property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ReadRegistryValueActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ReadRegistryValueActionPaletteItem")]
	public class ReadRegistryValueAction : UpdateAction
	{
		public ReadRegistryValueAction()
		{
			Key = new RegistryKeyInfo();
		}

		public string DefaultValue { get; set; }

		/// <summary>
		/// AbortUpdate makes a missing key or value throw; any other choice stores DefaultValue
		/// instead.
		/// </summary>
		public DataReadFailureAction FailureAction { get; set; }

		public RegistryKeyInfo Key { get; set; }

		public string PropertyName { get; set; }

		public string ValueName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Stays null both when the key is missing and when the value is missing.
			object value = null;
			using (IRegistryKey key = Key.OpenKey(context, false))
				if (key != null)
					value = key.GetValue(context.ExpandSharedProperties(ValueName) ?? string.Empty);
			// Multi-string data becomes lines joined by line breaks, binary data becomes hex byte
			// pairs (bytes 1 and 171 give "01-AB", then "01 AB"), DWORD and QWORD numbers become
			// decimal, and strings pass unchanged.
			if (value == null)
			{
				if (FailureAction == DataReadFailureAction.AbortUpdate)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The registry value {0}\\{1} could not be read.", Key, ValueName));
				value = context.ExpandSharedProperties(DefaultValue);
			}
			else if (value is string[])
				value = string.Join(Environment.NewLine, (string[])value);
			else if (value is byte[])
				value = BitConverter.ToString((byte[])value).Replace("-", " ");
			else if ((value is int) || (value is long))
				value = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			// The converted object is stored as it is; the default value and plain strings are
			// stored as text.
			ActionUtility.SetProperty(context, PropertyName, value);
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Sets the version Windows shows for an installed program (its DisplayVersion under
	/// Uninstall\{product id}); rollback puts the old version back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "UpdateWindowsApplicationDisplayVersionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "UpdateWindowsApplicationDisplayVersionActionPaletteItem")]
	public class UpdateWindowsApplicationDisplayVersionAction : UpdateAction
	{
		/// <summary>
		/// The view that held the program's key; it stays null until Execute succeeds, which tells
		/// rollback there is nothing to undo.
		/// </summary>
		private RegistryView? mView;
		/// <summary>
		/// Null when the program had no DisplayVersion, so rollback deletes the value instead of
		/// writing one.
		/// </summary>
		private object mOldVersion;

		public string MSIProductId { get; set; }

		public string UpdateVersion { get; set; }

		public override void Execute(UpdateContext context)
		{
			string productId = context.ExpandSharedProperties(MSIProductId).Trim();
			// Example: "ABC-123" becomes "{ABC-123}", and an id that already starts with a brace
			// stays as it is.
			if (!productId.StartsWith("{", StringComparison.Ordinal))
				productId = "{" + productId + "}";
			// The 64-bit view is tried first, and the first view that has the program's key is the
			// only one changed.
			foreach (RegistryView view in new RegistryView[] { RegistryView.Registry64, RegistryView.Registry32 })
				using (RegistryKey key = openUninstallKey(view, productId))
					if (key != null)
					{
						mOldVersion = key.GetValue("DisplayVersion");
						key.SetValue("DisplayVersion", context.ExpandSharedProperties(UpdateVersion), RegistryValueKind.String);
						mView = view;
						ActionUtility.Log(context, "DisplayVersion of {0} = {1}", productId, UpdateVersion);
						return;
					}
			// Reached only when neither view has the key.
			throw new InvalidOperationException("No installed program has the product id " + productId + ".");
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mView == null)
				return;
			string productId = context.ExpandSharedProperties(MSIProductId).Trim();
			// The id is normalised as in Execute so the key can be reopened in the recorded view.
			using (RegistryKey key = openUninstallKey(mView.Value, productId.StartsWith("{", StringComparison.Ordinal) ? productId : "{" + productId + "}"))
				if (mOldVersion == null)
					key.DeleteValue("DisplayVersion", false);
				else
					key.SetValue("DisplayVersion", mOldVersion);
			mView = null;
		}

		/// <summary>
		/// Opens the program's Uninstall key writable in the given view; the base key is disposed
		/// here, and the returned subkey is for the caller to dispose.
		/// </summary>
		private static RegistryKey openUninstallKey(RegistryView view, string productId)
		{
			using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
				return root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productId, true);
		}
	}

	/// <summary>
	/// Replaces the public key that the LannoRex Update service trusts for this application's
	/// updates: every registration (value under HKLM\Software\TalviNor\LannoRexUpdate\Service\Applications,
	/// named by the executable, holding its key) with OldKey gets NewKey.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ReplacePublicKeyActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ReplacePublicKeyActionPaletteItem")]
	public class ReplacePublicKeyAction : UpdateAction
	{
		/// <summary>
		/// Names of the registrations Execute changed; rollback writes OldKey back only to these.
		/// </summary>
		private readonly List<string> mReplaced = new List<string>();

		public string NewKey { get; set; }

		public string OldKey { get; set; }

		public override void Execute(UpdateContext context)
		{
			// A missing registrations key changes nothing; otherwise only values whose data equals
			// OldKey exactly, by ordinal comparison, get NewKey.
			using (IRegistryKey key = registrations().OpenKey(context, true))
				if (key != null)
					foreach (string name in key.GetValueNames())
						if (string.Equals(key.GetValue(name) as string, OldKey, StringComparison.Ordinal))
						{
							key.SetValue(name, NewKey, RegistryValueKind.String);
							mReplaced.Add(name);
							ActionUtility.Log(context, "New public key for {0}", name);
						}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mReplaced.Count > 0)
				using (IRegistryKey key = registrations().OpenKey(context, true))
					foreach (string name in mReplaced)
						key.SetValue(name, OldKey, RegistryValueKind.String);
			mReplaced.Clear();
		}

		/// <summary>
		/// Builds a fresh description of the registrations key under HKLM for each use.
		/// </summary>
		private static RegistryKeyInfo registrations()
		{
			RegistryKeyInfo info = new RegistryKeyInfo();
			info.Hive = RegistryKeyBase.LocalMachine;
			info.KeyPath = @"Software\TalviNor\LannoRexUpdate\Service\Applications";
			return info;
		}
	}

	internal static class RegistryUtility
	{
		/// <summary>
		/// The highest key on the path of key that does not exist yet; null when key exists.
		/// </summary>
		internal static RegistryKeyInfo FirstMissingKey(UpdateContext context, RegistryKeyInfo key)
		{
			// Example: for "\A\B\C" with A present and B missing, the parts are A, B and C; the
			// loop tests A, then A\B, and returns A\B.
			string[] parts = (context.ExpandSharedProperties(key.KeyPath) ?? string.Empty).Trim('\\').Split('\\');
			for (int i = 1; i <= parts.Length; i++)
			{
				RegistryKeyInfo partial = new RegistryKeyInfo();
				partial.Hive = key.Hive;
				partial.KeyPath = string.Join(@"\", parts, 0, i);
				using (IRegistryKey existing = partial.OpenKey(context, false))
					if (existing == null)
						return partial;
			}
			// Every prefix exists, the full path included.
			return null;
		}
	}

	/// <summary>
	/// The values and subkeys of a registry key at one moment.
	/// </summary>
	internal sealed class RegistrySnapshot
	{
		/// <summary>
		/// Value names are matched without regard to case, as registry names are, so RestoreValue
		/// finds a value whatever case its caller uses.
		/// </summary>
		private readonly Dictionary<string, KeyValuePair<object, RegistryValueKind>> mValues = new Dictionary<string, KeyValuePair<object, RegistryValueKind>>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// One recursive snapshot per subkey name, filled only when the subtree is captured.
		/// </summary>
		private readonly Dictionary<string, RegistrySnapshot> mSubKeys = new Dictionary<string, RegistrySnapshot>();

		/// <summary>
		/// Takes the values, and with withSubKeys the subkeys (the key must be open for writing).
		/// </summary>
		public RegistrySnapshot(IRegistryKey key, bool withSubKeys)
		{
			// Each value keeps its kind as well as its data, so Write and RestoreValue write back
			// the same registry type.
			foreach (string name in key.GetValueNames())
				mValues[name] = new KeyValuePair<object, RegistryValueKind>(key.GetValue(name), key.GetValueKind(name));
			// Each subkey is opened through CreateSubKey, which is why the key must be writable,
			// and it is captured with its own subkeys.
			if (withSubKeys)
				foreach (string name in key.GetSubKeyNames())
					using (IRegistryKey subKey = key.CreateSubKey(name))
						mSubKeys[name] = new RegistrySnapshot(subKey, true);
		}

		/// <summary>
		/// Gives the value its old data, or deletes it when it did not exist.
		/// </summary>
		public void RestoreValue(IRegistryKey key, string name)
		{
			KeyValuePair<object, RegistryValueKind> value;
			if (mValues.TryGetValue(name, out value))
				key.SetValue(name, value.Key, value.Value);
			else
				key.DeleteValue(name);
		}

		public void Write(IRegistryKey key)
		{
			// Values are written first, then each subkey is created and filled recursively; values
			// added after the snapshot are left in place.
			foreach (KeyValuePair<string, KeyValuePair<object, RegistryValueKind>> value in mValues)
				key.SetValue(value.Key, value.Value.Key, value.Value.Value);
			foreach (KeyValuePair<string, RegistrySnapshot> subKey in mSubKeys)
				using (IRegistryKey created = key.CreateSubKey(subKey.Key))
					subKey.Value.Write(created);
		}
	}
}
