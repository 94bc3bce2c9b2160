/*
 * Keeps one settings object per process. GetUserPreferences loads it on first use by deserializing
 * the settings file with BinaryFormatter, or creates a fresh instance marked as default when the
 * file is absent, and DataPortal_Update serializes the whole object back to the same path. Every
 * scalar setter goes through set, which calls PropertyHasChanged only when the value really
 * differs, while the dictionaries are handed out as live objects. WebProxy builds a proxy object
 * from the stored proxy fields on each read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The editor's settings of the current user, kept in a file in the user's local application
	/// data. There is one instance per process; <see cref="Csla.BusinessBase{T}.Save"/> writes it.
	/// </summary>
	[Serializable]
	internal class UserPreferences : Csla.BusinessBase<UserPreferences>
	{
		/// <summary>
		/// Shared by every caller of GetUserPreferences. It is assigned only when still null, so
		/// the first successful load or creation stays for the life of the process.
		/// </summary>
		private static UserPreferences mInstance;

		/// <summary>
		/// Never written to the file, so a deserialized instance always has false. Only the fresh
		/// instance created when no file exists starts with true, and it keeps true until its first
		/// write.
		/// </summary>
		[NonSerialized]
		private bool mIsDefault;

		/// <summary>
		/// The five dictionaries are returned as the live objects by their properties, so callers
		/// change them in place. Such changes bypass set and therefore never call
		/// PropertyHasChanged.
		/// </summary>
		private Dictionary<Guid, string> mLocalActionBasePaths = new Dictionary<Guid, string>();
		private Dictionary<Guid, string> mLocalPublishDirectories = new Dictionary<Guid, string>();
		private Dictionary<Guid, bool> mLocalPublishEnabled = new Dictionary<Guid, bool>();
		private Dictionary<string, bool> mHiddenDialogs = new Dictionary<string, bool>();
		private Dictionary<string, bool> mCollapsedActionCategories = new Dictionary<string, bool>();
		private SpellCheckSettings mSpellCheckSettings;
		private string mClientAccessKey;
		private DynamicActionLanguage mDefaultDynamicActionLanguage;
		/// <summary>
		/// These true defaults apply only to a newly constructed instance. BinaryFormatter does not
		/// run field initializers, so a loaded instance takes every value from the file.
		/// </summary>
		private bool mAutoDetectProxy = true;
		private string mProxyAddress;
		private bool mBypassProxyOnLocal = true;
		private bool mUseDefaultProxyCredentials = true;
		private string mProxyUserName;
		private string mProxyPassword;
		private string mProxyDomain;
		private string mPublishPassword;
		private bool mAlwaysWarnWhenRebuilding;
		private bool mSkipCheckForUpdates;
		private bool mShowUpdateCreationDetails;
		private bool mShowUpdateSettingDetails;
		private bool mActionPaletteCollapsed;
		private int mUIActionPaletteWidth;
		private int mUIActionListHeight;
		private Point mUIWindowLocation;
		private Size mUIWindowSize;
		private FormWindowState mUIWindowState;
		private Size mUIEditActionAssembliesWindowSize;
		private int mUIEditActionAssembliesAssemblyColumnWidth;
		private int mUIEditActionAssembliesLocationColumnWidth;
		private int mUIEditActionAssembliesStatusColumnWidth;

		private static string FileName
		{
			get
			{
				// Rebuilt on every use. DataPortal_Update writes to exactly the path that
				// GetUserPreferences reads.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"Northwind Labs", "LannoRex Update", "UserPreferences.dat");
			}
		}

		/// <summary>
		/// Loads the settings on first use. A file written by an incompatible version throws
		/// InvalidCastException.
		/// </summary>
		public static UserPreferences GetUserPreferences()
		{
			// An exception from opening or deserializing the file propagates before mInstance is
			// assigned, so it stays null and the next call tries to load again.
			if (mInstance == null)
			{
				if (File.Exists(FileName))
				{
					using (Stream stream = File.OpenRead(FileName))
						mInstance = (UserPreferences)new BinaryFormatter().Deserialize(stream);
				}
				else
					mInstance = new UserPreferences { mIsDefault = true };
			}
			return mInstance;
		}

		protected override void DataPortal_Update()
		{
			// Creates any missing parent folders (and does nothing when they exist). Without it
			// the first File.Create on a new machine would fail.
			Directory.CreateDirectory(Path.GetDirectoryName(FileName));
			// File.Create truncates an existing file, so the old settings are replaced completely
			// and never merged.
			using (Stream stream = File.Create(FileName))
				new BinaryFormatter().Serialize(stream, this);
			// Reached only if Serialize did not throw. Because mIsDefault is NonSerialized,
			// clearing it after writing has no effect on the file's contents.
			mIsDefault = false;
		}

		/// <summary>
		/// Whether the settings were never saved, so the window layout is the default one.
		/// </summary>
		public bool IsDefault
		{
			get { return mIsDefault; }
		}

		/// <summary>
		/// The proxy that the settings describe: the system's when detected automatically, none
		/// when no address is given.
		/// </summary>
		public IWebProxy WebProxy
		{
			get
			{
				IWebProxy proxy;
				// Precedence example: AutoDetectProxy true with an address set still gives the
				// system proxy and ignores the address. With auto-detect off and no address, the
				// result is null and no credential setting is looked at.
				if (mAutoDetectProxy)
					proxy = WebRequest.GetSystemWebProxy();
				else if (!string.IsNullOrEmpty(mProxyAddress))
					proxy = new WebProxy(mProxyAddress, mBypassProxyOnLocal);
				else
					return null;
				// Default credentials win over a user name. When neither applies, the proxy keeps
				// whatever credentials it was created with. Each read of WebProxy builds a new
				// proxy object.
				if (mUseDefaultProxyCredentials)
					proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
				else if (!string.IsNullOrEmpty(mProxyUserName))
					proxy.Credentials = new NetworkCredential(mProxyUserName, mProxyPassword, mProxyDomain);
				return proxy;
			}
		}

		/// <summary>Per application id: the folder the actions' paths are relative to.</summary>
		public Dictionary<Guid, string> LocalActionBasePaths
		{
			get { return mLocalActionBasePaths; }
		}

		/// <summary>Per application id: the local folder that builds are also published to.</summary>
		public Dictionary<Guid, string> LocalPublishDirectories
		{
			get { return mLocalPublishDirectories; }
		}

		/// <summary>Per application id: whether builds are also published to the local folder.</summary>
		public Dictionary<Guid, bool> LocalPublishEnabled
		{
			get { return mLocalPublishEnabled; }
		}

		/// <summary>Per dialog key: whether the user chose not to see the help dialog again.</summary>
		public Dictionary<string, bool> HiddenDialogs
		{
			get { return mHiddenDialogs; }
		}

		public bool IsDialogHidden(string key)
		{
			bool hidden;
			// An absent key gives false; only a stored true gives true. A null key makes
			// TryGetValue throw ArgumentNullException.
			return mHiddenDialogs.TryGetValue(key, out hidden) && hidden;
		}

		/// <summary>Per category of the action palette: whether it is collapsed.</summary>
		public Dictionary<string, bool> CollapsedActionCategories
		{
			get { return mCollapsedActionCategories; }
		}

		public bool IsActionCategoryCollapsed(string category)
		{
			bool collapsed;
			// Same rule as IsDialogHidden: an absent category counts as not collapsed.
			return mCollapsedActionCategories.TryGetValue(category, out collapsed) && collapsed;
		}

		public SpellCheckSettings SpellCheckSettings
		{
			get { return mSpellCheckSettings; }
			set { set(ref mSpellCheckSettings, value); }
		}

		public string ClientAccessKey
		{
			get { return mClientAccessKey; }
			set { set(ref mClientAccessKey, value); }
		}

		public DynamicActionLanguage DefaultDynamicActionLanguage
		{
			get { return mDefaultDynamicActionLanguage; }
			set { set(ref mDefaultDynamicActionLanguage, value); }
		}

		public bool AutoDetectProxy
		{
			get { return mAutoDetectProxy; }
			set { set(ref mAutoDetectProxy, value); }
		}

		public string ProxyAddress
		{
			get { return mProxyAddress; }
			set { set(ref mProxyAddress, value); }
		}

		public bool BypassProxyOnLocal
		{
			get { return mBypassProxyOnLocal; }
			set { set(ref mBypassProxyOnLocal, value); }
		}

		public bool UseDefaultProxyCredentials
		{
			get { return mUseDefaultProxyCredentials; }
			set { set(ref mUseDefaultProxyCredentials, value); }
		}

		public string ProxyUserName
		{
			get { return mProxyUserName; }
			set { set(ref mProxyUserName, value); }
		}

		public string ProxyPassword
		{
			get { return mProxyPassword; }
			set { set(ref mProxyPassword, value); }
		}

		public string ProxyDomain
		{
			get { return mProxyDomain; }
			set { set(ref mProxyDomain, value); }
		}

		public string PublishPassword
		{
			get { return mPublishPassword; }
			set { set(ref mPublishPassword, value); }
		}

		public bool AlwaysWarnWhenRebuilding
		{
			get { return mAlwaysWarnWhenRebuilding; }
			set { set(ref mAlwaysWarnWhenRebuilding, value); }
		}

		public bool SkipCheckForUpdates
		{
			get { return mSkipCheckForUpdates; }
			set { set(ref mSkipCheckForUpdates, value); }
		}

		public bool ShowUpdateCreationDetails
		{
			get { return mShowUpdateCreationDetails; }
			set { set(ref mShowUpdateCreationDetails, value); }
		}

		public bool ShowUpdateSettingDetails
		{
			get { return mShowUpdateSettingDetails; }
			set { set(ref mShowUpdateSettingDetails, value); }
		}

		public bool ActionPaletteCollapsed
		{
			get { return mActionPaletteCollapsed; }
			set { set(ref mActionPaletteCollapsed, value); }
		}

		public int UIActionPaletteWidth
		{
			get { return mUIActionPaletteWidth; }
			set { set(ref mUIActionPaletteWidth, value); }
		}

		public int UIActionListHeight
		{
			get { return mUIActionListHeight; }
			set { set(ref mUIActionListHeight, value); }
		}

		public Point UIWindowLocation
		{
			get { return mUIWindowLocation; }
			set { set(ref mUIWindowLocation, value); }
		}

		public Size UIWindowSize
		{
			get { return mUIWindowSize; }
			set { set(ref mUIWindowSize, value); }
		}

		public FormWindowState UIWindowState
		{
			get { return mUIWindowState; }
			set { set(ref mUIWindowState, value); }
		}

		public Size UIEditActionAssembliesWindowSize
		{
			get { return mUIEditActionAssembliesWindowSize; }
			set { set(ref mUIEditActionAssembliesWindowSize, value); }
		}

		public int UIEditActionAssembliesAssemblyColumnWidth
		{
			get { return mUIEditActionAssembliesAssemblyColumnWidth; }
			set { set(ref mUIEditActionAssembliesAssemblyColumnWidth, value); }
		}

		public int UIEditActionAssembliesLocationColumnWidth
		{
			get { return mUIEditActionAssembliesLocationColumnWidth; }
			set { set(ref mUIEditActionAssembliesLocationColumnWidth, value); }
		}

		public int UIEditActionAssembliesStatusColumnWidth
		{
			get { return mUIEditActionAssembliesStatusColumnWidth; }
			set { set(ref mUIEditActionAssembliesStatusColumnWidth, value); }
		}

		/// <summary>
		/// CallerMemberName supplies the calling property's name, for example "ProxyAddress" when
		/// called from that setter, so PropertyHasChanged gets the right name without it being
		/// passed.
		/// </summary>
		private void set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
		{
			// EqualityComparer<TValue>.Default compares strings, Size and Point by value. Setting
			// UIWindowSize to an equal Size therefore returns here without any change
			// notification. Note that null and an empty string count as different.
			if (EqualityComparer<TValue>.Default.Equals(field, value))
				return;
			field = value;
			PropertyHasChanged(propertyName);
		}
	}
}
