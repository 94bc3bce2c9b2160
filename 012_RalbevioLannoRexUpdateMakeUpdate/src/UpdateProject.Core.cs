using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Schema;

using Csla;

using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Called while a project file is loaded, with the version of the program that wrote it; a
	/// false return stops the load. willConvert tells that the file is rewritten in the current
	/// format, after a copy of it is kept as backupFileName.
	/// </summary>
	internal delegate bool LoadProjectCallback(Version projectVersion, bool willConvert, string fileName, string backupFileName);

	/// <summary>
	/// Asked during a build whether to stop it.
	/// </summary>
	internal delegate bool CancelCheckCallback();

	/// <summary>
	/// The fields, the settings kept in the project file and the saving of it.
	/// </summary>
	sealed partial class UpdateProject
	{
		#region Constants and statics

		internal const int UpdateLogoImageMaxSize = 64;
		internal const string UacLauncherFileName = "UacLauncher.exe";
		internal const string CustomUpdateUIFileName = "CustomUpdateUI.dll";
		private const string ProjectSchemaNamespace = "http://www.talvinor.com/LannoRexUpdate/ProjectSchema";

		private static readonly object PublishVersionSourceFileLock = new object();

		/// <summary>
		/// Used when no action of a build has a compiled fragment: every action is serialized.
		/// </summary>
		private static readonly Dictionary<ActionBuilder, string> DefaultBuilderXmlFragmentsTable = new Dictionary<ActionBuilder, string>();

		private static readonly object mSerializerLock = new object();
		private static ActionSerializer mSerializer;
		private static ActionSerializer mRawSerializer;
		private static XmlSchemaSet mProjectSchemas;

		/// <summary>
		/// The engine's resource assemblies for a language, by culture name: a container that a build
		/// extracts into the package's culture folder. None ship with this program.
		/// </summary>
		private static readonly Dictionary<string, LockedFile> mKnownResources = new Dictionary<string, LockedFile>(StringComparer.OrdinalIgnoreCase);

		private static readonly string[] mExpectedResourceAssemblies = new string[] { "Ralbevio.LannoRex.Update.Engine.resources.dll", "Ralbevio.LannoRex.Update.Engine.UI.resources.dll" };

		static UpdateProject()
		{
			CultureInfoCollection.ResetCultures();
		}

		#endregion

		#region Fields

		private readonly ProjectActionListSet mActionListSet;
		private readonly TargetVersionCollection mTargets = new TargetVersionCollection();
		private readonly AssemblyReferenceCollection mAssemblyReferences = new AssemblyReferenceCollection();
		private readonly ExtraFileNameCollection mCustomUIDependencies = new ExtraFileNameCollection();
		private readonly ExtraFileNameCollection mExtraFileNames = new ExtraFileNameCollection();
		private readonly DotNetProjectResolver mProjectResolver = new DotNetProjectResolver();
		private readonly DynamicActionAssemblyReferenceCollection mDynamicActionAssemblyReferences;
		private TargetFramework mDynamicActionTargetFramework = TargetFramework.AvailableFrameworks[0];
		private bool mEnableDynamicActionDebugging;

		private readonly CultureInfoCollection mExtraLanguages = new CultureInfoCollection();
		private readonly TranslatedTextDictionary mTranslatedPlainSummaryTexts;
		private readonly TranslatedTextDictionary mTranslatedRichSummaries;
		private readonly TranslatedTextDictionary mTranslatedPlainNoUpdateDisplayTexts;
		private readonly TranslatedTextDictionary mTranslatedRichNoUpdateDisplayTexts;
		private readonly TranslatedTextDictionary mTranslatedUpdateTitleTexts;
		private ReadOnlyCollection<CultureInfo> mStrippedLanguages = new ReadOnlyCollection<CultureInfo>(new CultureInfo[0]);

		private LockedFile mFile;
		private ProjectLogFile mLogFile;
		private readonly List<PublishLocation> mPublishLocations = new List<PublishLocation>();
		private readonly Dictionary<string, SavedDirectorFile> mSavedDirectorFiles = new Dictionary<string, SavedDirectorFile>();
		private ActionListsUndoManager mUndoManager;
		private ISynchronizeInvoke mSynchronizingObject;
		private FileSystemWatcher mPublishVersionSourceFileWatcher;

		private Guid mApplicationId = Guid.NewGuid();
		private string mApplicationName = string.Empty;
		private string mKeyPair;
		private string mEncryptedKeyPair;
		private string mKeyPairPassword;
		private bool mKeyPairPasswordNeeded;
		private bool mIsTest;
		private bool mAllowChaining = true;
		private UpdateTargetMode mTargetMode = UpdateTargetMode.PreviousPublishVersions;
		private Version mPublishVersion = new Version(1, 0, 0, 0);
		private PublishVersionMode mPublishVersionMode = PublishVersionMode.Direct;
		private string mPublishVersionSourceFile = string.Empty;
		private Version mReadPublishVersion;
		private string mActionBaseDirectory = string.Empty;

		private UpdateType mUpdateType = UpdateType.KJUpdate;
		private string mCustomUpdaterFileName = string.Empty;
		private string mCustomUpdaterArguments = string.Empty;
		private bool mAllowUncompressedFiles;
		private Image mUpdateLogoImage;
		private string mUpdateTitleText = string.Empty;
		private byte[] mUacLauncherData;
		private bool mHasCustomUacLauncher;
		private byte[] mCustomUIData;
		private bool mUseCustomUpdateUI;
		private bool mUseAspNetReportingUI;
		private bool mUseRichSummaries;
		private bool mCreatedByController;
		private RichTextFormatSettings mDefaultRichTextSettings = new RichTextFormatSettings();

		private string mCurrentPlainSummary = string.Empty;
		private string mCurrentRichSummary = string.Empty;
		private string mCurrentCustomData = string.Empty;
		private string mPlainNoUpdateDisplayText = string.Empty;
		private string mRichNoUpdateDisplayText = string.Empty;
		private string mPreBuildScript = string.Empty;
		private string mPostBuildScript = string.Empty;

		private Version mBuildingUpdateVersion;
		private DateTime mBuildingCreateDate;
		private CancelCheckCallback mCancelCheckCallback;
		private bool mValidating;
		private bool mSkipBuilderRevalidation;

		#endregion

		private UpdateProject()
		{
			mDynamicActionAssemblyReferences = new DynamicActionAssemblyReferenceCollection(this, mProjectResolver);
			mTranslatedPlainSummaryTexts = new TranslatedTextDictionary(this, "TranslatedPlainSummaryTexts");
			mTranslatedRichSummaries = new TranslatedTextDictionary(this, "TranslatedRichSummaries");
			mTranslatedPlainNoUpdateDisplayTexts = new TranslatedTextDictionary(this, "TranslatedPlainNoUpdateDisplayTexts");
			mTranslatedRichNoUpdateDisplayTexts = new TranslatedTextDictionary(this, "TranslatedRichNoUpdateDisplayTexts");
			mTranslatedUpdateTitleTexts = new TranslatedTextDictionary(this, "TranslatedUpdateTitleTexts");
			mActionListSet = new ProjectActionListSet(this);
			mActionListSet.ValidationNeeded += mActionListSet_ValidationNeeded;
		}

		#region Events

		public event ProgressChangedEventHandler AsyncProgressChanged;

		public event EventHandler<WriteOutputTextEventArgs> WriteOutputText;

		/// <summary>
		/// Raised when the project must be saved (before a build) and has no file yet.
		/// </summary>
		public event EventHandler SaveRequested;

		/// <summary>
		/// Raised when the project file is read-only and is about to be made writable to save it.
		/// </summary>
		public event CancelEventHandler UnsetReadOnlyRequested;

		public event EventHandler ExtraLanguagesChanged;

		public event EventHandler UndoChangesCompleted;

		#endregion

		#region Properties

		public Guid ApplicationId
		{
			get { return mApplicationId; }
			set
			{
				if (value == mApplicationId) return;
				mApplicationId = value;
				PropertyHasChanged("ApplicationId");
			}
		}

		[ResourceDisplayName("UpdateProject_ApplicationName")]
		public string ApplicationName
		{
			get { return mApplicationName; }
			set
			{
				if (value == null) value = string.Empty;
				if (value == mApplicationName) return;
				mApplicationName = value;
				PropertyHasChanged("ApplicationName");
			}
		}

		/// <summary>
		/// The RSA key pair (XML) that signs the packages; null while its pass code is needed.
		/// </summary>
		public string KeyPair
		{
			get { return mKeyPair; }
		}

		/// <summary>
		/// The public half of the key pair (XML), which checks the packages' signatures.
		/// </summary>
		public string PublicKey
		{
			get
			{
				if (string.IsNullOrEmpty(mKeyPair)) return null;
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString(mKeyPair);
					return rsa.ToXmlString(false);
				}
			}
		}

		/// <summary>
		/// Whether the key pair is kept encrypted in the file and <see cref="KeyPairPassword"/> has not opened it.
		/// </summary>
		public bool KeyPairPasswordNeeded
		{
			get { return mKeyPairPasswordNeeded; }
		}

		public bool IsTest
		{
			get { return mIsTest; }
			set
			{
				if (value == mIsTest) return;
				mIsTest = value;
				PropertyHasChanged("IsTest");
			}
		}

		public bool AllowChaining
		{
			get { return mAllowChaining; }
			set
			{
				if (value == mAllowChaining) return;
				mAllowChaining = value;
				PropertyHasChanged("AllowChaining");
			}
		}

		/// <summary>
		/// The installed versions the next update applies to; empty for all versions.
		/// </summary>
		public TargetVersionCollection Targets
		{
			get { return mTargets; }
		}

		public UpdateTargetMode TargetMode
		{
			get { return mTargetMode; }
			set
			{
				if (value == mTargetMode) return;
				mTargetMode = value;
				PropertyHasChanged("TargetMode");
			}
		}

		public string CurrentPlainSummary
		{
			get { return mCurrentPlainSummary; }
			set { setText(ref mCurrentPlainSummary, value, "CurrentPlainSummary"); }
		}

		public string CurrentRichSummary
		{
			get { return mCurrentRichSummary; }
			set { setText(ref mCurrentRichSummary, value, "CurrentRichSummary"); }
		}

		public string CurrentCustomData
		{
			get { return mCurrentCustomData; }
			set { setText(ref mCurrentCustomData, value, "CurrentCustomData"); }
		}

		public string PlainNoUpdateDisplayText
		{
			get { return mPlainNoUpdateDisplayText; }
			set { setText(ref mPlainNoUpdateDisplayText, value, "PlainNoUpdateDisplayText"); }
		}

		public string RichNoUpdateDisplayText
		{
			get { return mRichNoUpdateDisplayText; }
			set { setText(ref mRichNoUpdateDisplayText, value, "RichNoUpdateDisplayText"); }
		}

		/// <summary>
		/// The version of the next update: the one typed in, or in the linked modes the version read
		/// from <see cref="PublishVersionSourceFile"/> (null when it cannot be read).
		/// </summary>
		public Version PublishVersion
		{
			get
			{
				if (mPublishVersionMode == PublishVersionMode.Direct) return mPublishVersion;
				ensurePublishVersion();
				return mReadPublishVersion;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (value == mPublishVersion) return;
				mPublishVersion = value;
				PropertyHasChanged("PublishVersion");
			}
		}

		public PublishVersionMode PublishVersionMode
		{
			get { return mPublishVersionMode; }
			set
			{
				if (value == mPublishVersionMode) return;
				mPublishVersionMode = value;
				ResetLinkedVersion();
				setupPublishVersionSourceFileWatcher();
				PropertyHasChanged("PublishVersionMode");
				PropertyHasChanged("PublishVersion");
			}
		}

		/// <summary>
		/// The assembly or file whose version the linked modes read, relative to the action base directory when it can be.
		/// </summary>
		public string PublishVersionSourceFile
		{
			get { return mPublishVersionSourceFile; }
			set
			{
				if (value == null) value = string.Empty;
				if (value == mPublishVersionSourceFile) return;
				mPublishVersionSourceFile = value;
				ResetLinkedVersion();
				setupPublishVersionSourceFileWatcher();
				PropertyHasChanged("PublishVersionSourceFile");
				PropertyHasChanged("PublishVersion");
			}
		}

		public List<PublishLocation> PublishLocations
		{
			get { return mPublishLocations; }
		}

		/// <summary>
		/// The location last managed and the one last compared with it (this session only).
		/// </summary>
		public PublishLocation LastManagedLocation { get; set; }

		public PublishLocation LastComparedLocation { get; set; }

		public ActionListsUndoManager ActionsUndoManager
		{
			get { return mUndoManager; }
		}

		/// <summary>
		/// The version of the update being built; null outside a build.
		/// </summary>
		public Version BuildingUpdateVersion
		{
			get { return mBuildingUpdateVersion; }
		}

		public DateTime BuildingDateTime
		{
			get { return mBuildingCreateDate; }
		}

		#endregion

		private void setText(ref string field, string value, string propertyName)
		{
			if (value == null) value = string.Empty;
			if (value == field) return;
			field = value;
			PropertyHasChanged(propertyName);
		}

		/// <summary>
		/// A translated text changed: the project is dirty and the property reports it.
		/// </summary>
		internal void HandleTranslatedPropertyChanged(string propertyName)
		{
			PropertyHasChanged(propertyName);
		}

		internal void OnWriteOutputText(WriteOutputTextEventArgs e)
		{
			EventHandler<WriteOutputTextEventArgs> handler = WriteOutputText;
			if (handler != null)
				handler(this, e);
		}

		private void mActionListSet_ValidationNeeded(object sender, ActionValidationNeededEventArgs e)
		{
			mSkipBuilderRevalidation = e.SkipBuilderRevalidation;
			try
			{
				ValidationRules.CheckRules("Actions");
				ValidationRules.CheckRules("ActionLists");
			}
			finally
			{
				mSkipBuilderRevalidation = false;
			}
		}

		#region Key pair

		/// <summary>
		/// Makes a new key pair; packages signed with the old one no longer pass as updates.
		/// </summary>
		public void ResetKeyPair()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				mKeyPair = rsa.ToXmlString(true);
			}
			mKeyPairPasswordNeeded = false;
			PropertyHasChanged("KeyPair");
		}

		/// <summary>
		/// Opens the key pair as the file keeps it: as it is, or encrypted with <see cref="KeyPairPassword"/>.
		/// </summary>
		/// <returns>Whether the key pair is open.</returns>
		public bool DecryptKeyPair()
		{
			mKeyPair = null;
			mKeyPairPasswordNeeded = false;
			if (string.IsNullOrEmpty(mEncryptedKeyPair))
				return false;
			if (mEncryptedKeyPair.StartsWith("<", StringComparison.Ordinal))
			{
				mKeyPair = mEncryptedKeyPair;
				return true;
			}
			if (!string.IsNullOrEmpty(mKeyPairPassword))
			{
				try
				{
					string keyPair = new SymmetricEncryption(mKeyPairPassword).Decrypt(mEncryptedKeyPair);
					using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
					{
						rsa.FromXmlString(keyPair);
					}
					mKeyPair = keyPair;
					return true;
				}
				catch (CryptographicException)
				{ }
				catch (XmlException)
				{ }
				catch (System.Security.XmlSyntaxException)
				{ }
				catch (FormatException)
				{ }
			}
			mKeyPairPasswordNeeded = true;
			return false;
		}

		/// <summary>
		/// The key pair as the file keeps it: encrypted when there is a pass code.
		/// </summary>
		private string getStoredKeyPair()
		{
			if (mKeyPair == null)
				return mEncryptedKeyPair;
			if (string.IsNullOrEmpty(mKeyPairPassword))
				return mKeyPair;
			return new SymmetricEncryption(mKeyPairPassword).Encrypt(mKeyPair);
		}

		#endregion

		#region Languages

		/// <summary>
		/// The languages a project can be translated to: every culture but the invariant one.
		/// </summary>
		internal static CultureInfo[] GetSupportedCultures()
		{
			List<CultureInfo> cultures = new List<CultureInfo>();
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures | CultureTypes.SpecificCultures))
			{
				if (!string.IsNullOrEmpty(culture.Name))
					cultures.Add(culture);
			}
			return cultures.ToArray();
		}

		#endregion

		#region Publish version source file

		/// <summary>
		/// Watches the linked version's source file, so that a rebuilt file gives the new version.
		/// </summary>
		private void setupPublishVersionSourceFileWatcher()
		{
			if (mPublishVersionSourceFileWatcher != null)
			{
				mPublishVersionSourceFileWatcher.Dispose();
				mPublishVersionSourceFileWatcher = null;
			}
			if (mPublishVersionMode == PublishVersionMode.Direct || string.IsNullOrEmpty(mPublishVersionSourceFile))
				return;

			string fileName = ReconstructPath(mPublishVersionSourceFile);
			string directory = Path.GetDirectoryName(fileName);
			if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
				return;

			mPublishVersionSourceFileWatcher = new FileSystemWatcher(directory, Path.GetFileName(fileName));
			mPublishVersionSourceFileWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size;
			mPublishVersionSourceFileWatcher.Changed += publishVersionSourceFile_Changed;
			mPublishVersionSourceFileWatcher.Created += publishVersionSourceFile_Changed;
			mPublishVersionSourceFileWatcher.Deleted += publishVersionSourceFile_Changed;
			mPublishVersionSourceFileWatcher.Renamed += publishVersionSourceFile_Changed;
			mPublishVersionSourceFileWatcher.SynchronizingObject = mSynchronizingObject;
			mPublishVersionSourceFileWatcher.EnableRaisingEvents = true;
		}

		private void publishVersionSourceFile_Changed(object sender, FileSystemEventArgs e)
		{
			lock (PublishVersionSourceFileLock)
			{
				ResetLinkedVersion();
			}
			ValidationRules.CheckRules("PublishVersion");
			OnPropertyChanged("PublishVersion");
		}

		#endregion

		#region Saving and closing

		/// <summary>
		/// Saves the project to the file, which becomes the project's file (with its log beside it).
		/// </summary>
		public void SaveUpdateProject(string saveLocation)
		{
			if (string.IsNullOrEmpty(saveLocation)) throw new ArgumentNullException("saveLocation");

			if (mFile == null)
			{
				mFile = new LockedFile(saveLocation, FileAccess.ReadWrite, true, false);
				mLogFile = new ProjectLogFile(mFile.FileName);
			}
			else if (string.Compare(Path.GetFullPath(saveLocation), mFile.FileName, StringComparison.OrdinalIgnoreCase) != 0)
			{
				string oldLogFileName = mFile.FileName + "l";
				mFile.SetFileName(saveLocation, true);
				mLogFile.Close();
				if (File.Exists(oldLogFileName) && !File.Exists(mFile.FileName + "l"))
					File.Copy(oldLogFileName, mFile.FileName + "l");
				mLogFile = new ProjectLogFile(mFile.FileName);
			}

			if (mFile.IsReadOnly)
			{
				CancelEventArgs e = new CancelEventArgs();
				OnUnsetReadOnlyRequested(e);
				if (!e.Cancel)
					mFile.MakeWritable(true);
			}

			using (IFileTransaction transaction = mFile.BeginTransaction())
			{
				using (XmlWriter writer = XmlWriter.Create(transaction.Stream, ActionSerializer.CreateWriterSettings()))
				{
					persistToFile(writer);
				}
				transaction.Commit();
			}
			MarkClean();
			SavedSincePushed = true;
		}

		/// <summary>
		/// Lets go of the project file and its log; the project stays open, unsaved.
		/// </summary>
		public void CloseFile()
		{
			if (mFile != null)
			{
				mFile.Close();
				mFile = null;
			}
			if (mLogFile != null)
			{
				mLogFile.Close();
				mLogFile = null;
			}
		}

		public void Dispose()
		{
			CloseFile();
			if (mPublishVersionSourceFileWatcher != null)
			{
				mPublishVersionSourceFileWatcher.Dispose();
				mPublishVersionSourceFileWatcher = null;
			}
		}

		/// <summary>
		/// Writes the project file: the sections in the order <see cref="createFromStream"/> reads them.
		/// </summary>
		private void persistToFile(XmlWriter writer)
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("UpdateProject", ProjectSchemaNamespace);
			writer.WriteAttributeString("BuilderVersion", AssemblyInfo.Version);

			writer.WriteStartElement("Properties");
			writer.WriteAttributeString("ApplicationID", XmlConvert.ToString(mApplicationId));
			writer.WriteAttributeString("ApplicationName", mApplicationName);
			if (getStoredKeyPair() != null)
				writer.WriteAttributeString("KeyPair", getStoredKeyPair());
			writer.WriteAttributeString("PublishVersionMode", mPublishVersionMode.ToString());
			writer.WriteAttributeString("PublishVersion", mPublishVersion.ToString());
			writer.WriteAttributeString("PublishVersionSourceFile", mPublishVersionSourceFile);
			writer.WriteAttributeString("IsTest", XmlConvert.ToString(mIsTest));
			writer.WriteAttributeString("AllowChaining", XmlConvert.ToString(mAllowChaining));
			writer.WriteAttributeString("TargetMode", mTargetMode.ToString());
			writer.WriteAttributeString("ActionBaseDirectory", mActionBaseDirectory);
			writer.WriteAttributeString("UpdateType", mUpdateType.ToString());
			if (mUpdateType != UpdateType.KJUpdate)
			{
				writer.WriteAttributeString("CustomUpdaterFileName", mCustomUpdaterFileName);
				writer.WriteAttributeString("AllowUncompressedFiles", XmlConvert.ToString(mAllowUncompressedFiles));
				writer.WriteAttributeString("CustomUpdaterArguments", mCustomUpdaterArguments);
			}
			else
			{
				if (mUpdateLogoImage != null)
					writer.WriteAttributeString("UpdateLogoImage", getLogoImageString());
				writer.WriteAttributeString("UpdateTitleText", mUpdateTitleText);
				if (mDynamicActionTargetFramework != null)
					writer.WriteAttributeString("DynamicActionTargetFramework", mDynamicActionTargetFramework.CompilerVersion);
				writer.WriteAttributeString("EnableDynamicActionDebugging", XmlConvert.ToString(mEnableDynamicActionDebugging));
			}
			if (mUacLauncherData != null)
				writer.WriteAttributeString("UACLauncher", Convert.ToBase64String(mUacLauncherData));
			writer.WriteAttributeString("HasCustomUACLauncher", XmlConvert.ToString(mHasCustomUacLauncher));
			if (mCustomUIData != null)
				writer.WriteAttributeString("CustomUpdateUI", Convert.ToBase64String(mCustomUIData));
			writer.WriteAttributeString("UseCustomUpdateUI", XmlConvert.ToString(mUseCustomUpdateUI));
			writer.WriteAttributeString("UseAspNetReportingUI", XmlConvert.ToString(mUseAspNetReportingUI));
			writer.WriteAttributeString("UseRichTextSummaries", XmlConvert.ToString(mUseRichSummaries));
			writer.WriteEndElement();

			writer.WriteElementString("CurrentSummary", mCurrentPlainSummary);
			writer.WriteElementString("CurrentRichSummary", mCurrentRichSummary);
			writer.WriteStartElement("DefaultRichTextFormat");
			writer.WriteAttributeString("FontName", mDefaultRichTextSettings.FontName);
			writer.WriteAttributeString("FontSizeInt", XmlConvert.ToString(mDefaultRichTextSettings.FontSize));
			writer.WriteAttributeString("Bold", XmlConvert.ToString(mDefaultRichTextSettings.Bold));
			writer.WriteAttributeString("Italic", XmlConvert.ToString(mDefaultRichTextSettings.Italic));
			writer.WriteAttributeString("Underline", XmlConvert.ToString(mDefaultRichTextSettings.Underline));
			writer.WriteEndElement();
			writer.WriteElementString("CurrentCustomData", mCurrentCustomData);
			writer.WriteElementString("NoUpdateDisplayText", mPlainNoUpdateDisplayText);
			writer.WriteElementString("RichNoUpdateDisplayText", mRichNoUpdateDisplayText);
			writer.WriteElementString("PreBuildScript", mPreBuildScript);
			writer.WriteElementString("PostBuildScript", mPostBuildScript);

			writer.WriteStartElement("AssemblyReferences");
			foreach (AssemblyReference reference in mAssemblyReferences)
			{
				writer.WriteStartElement("Reference");
				writer.WriteAttributeString("Location", reference.Directory);
				writer.WriteAttributeString("AssemblyName", reference.AssemblyName.FullName);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writeFiles(writer, "CustomUIDependencies", mCustomUIDependencies);

			// The loader puts each target before the ones read earlier, so they are written last first.
			writer.WriteStartElement("CurrentTargets");
			for (int i = mTargets.Count - 1; i >= 0; i--)
			{
				writer.WriteStartElement("Target");
				writer.WriteAttributeString("number", mTargets[i].Version.ToString());
				writer.WriteAttributeString("includeAllGreater", XmlConvert.ToString(mTargets[i].IncludeAllGreater));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("Actions");
			writeActions(writer, mActionListSet[0]);
			writer.WriteEndElement();
			if (mActionListSet.Count > 1)
			{
				writer.WriteStartElement("SecondaryActionLists");
				for (int i = 1; i < mActionListSet.Count; i++)
				{
					writer.WriteStartElement("ActionList");
					writer.WriteAttributeString("name", mActionListSet[i].Name);
					writer.WriteStartElement("Actions");
					writeActions(writer, mActionListSet[i]);
					writer.WriteEndElement();
					writeSkippedIndexes(writer, "SkippedIndexes", mActionListSet[i]);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			writeFiles(writer, "ExtraFiles", mExtraFileNames);

			writer.WriteStartElement("ExtraLanguages");
			foreach (CultureInfo culture in mExtraLanguages)
			{
				writer.WriteStartElement("Culture");
				writer.WriteAttributeString("name", culture.Name);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writeTranslatedTexts(writer, "TranslatedSummaryTexts", mTranslatedPlainSummaryTexts);
			writeTranslatedTexts(writer, "TranslatedRichSummaries", mTranslatedRichSummaries);
			writeTranslatedTexts(writer, "TranslatedUpdateTitleTexts", mTranslatedUpdateTitleTexts);
			writeTranslatedTexts(writer, "TranslatedNoUpdateDisplayTexts", mTranslatedPlainNoUpdateDisplayTexts);
			writeTranslatedTexts(writer, "TranslatedRichNoUpdateDisplayTexts", mTranslatedRichNoUpdateDisplayTexts);

			writeSkippedIndexes(writer, "SkippedBuilderIndexes", mActionListSet[0]);

			writer.WriteStartElement("DynamicActionAssemblyReferences");
			foreach (DynamicActionAssemblyReference reference in mDynamicActionAssemblyReferences)
			{
				writer.WriteStartElement("Reference");
				writer.WriteAttributeString("Path", reference.Path);
				writer.WriteAttributeString("AssemblyName", reference.AssemblyName.FullName);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// Only the LannoRex server location is kept in the file; a local one lives in the user's preferences.
			writer.WriteStartElement("PublishLocations");
			foreach (PublishLocation location in mPublishLocations)
			{
				if (location.RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION)
					location.SaveToXml(writer);
			}
			writer.WriteEndElement();

			writer.WriteStartElement("SavedDirectorFiles");
			foreach (SavedDirectorFile directorFile in mSavedDirectorFiles.Values)
				directorFile.SaveToXml(writer);
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndDocument();
		}

		private static void writeFiles(XmlWriter writer, string elementName, ExtraFileNameCollection files)
		{
			writer.WriteStartElement(elementName);
			foreach (string file in files)
			{
				writer.WriteStartElement("File");
				writer.WriteAttributeString("Name", file);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private static void writeTranslatedTexts(XmlWriter writer, string elementName, TranslatedTextDictionary texts)
		{
			writer.WriteStartElement(elementName);
			foreach (KeyValuePair<string, string> item in texts)
			{
				writer.WriteStartElement("Item");
				writer.WriteAttributeString("culture", item.Key);
				writer.WriteString(item.Value ?? string.Empty);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private static void writeActions(XmlWriter writer, ProjectActionList list)
		{
			foreach (ActionBuilder builder in list.ActionBuilders)
			{
				ActionSerializationInfo info = new ActionSerializationInfo(builder.Description,
					list.ActionBuilders.UseCondition(builder), list.ActionBuilders.Condition(builder));
				Serializer.Serialize(writer, builder.Action, "Action", info);
			}
		}

		private static void writeSkippedIndexes(XmlWriter writer, string elementName, ProjectActionList list)
		{
			writer.WriteStartElement(elementName);
			for (int i = 0; i < list.ActionBuilders.Count; i++)
			{
				if (list.ActionBuilders.IsBuilderSkipped(list.ActionBuilders[i]))
				{
					writer.WriteStartElement("BuilderIndex");
					writer.WriteAttributeString("value", XmlConvert.ToString(i));
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		#endregion

		#region Loading

		/// <summary>
		/// Reads the header (the root's BuilderVersion): a file of an earlier major or minor version is
		/// rewritten in this version's format once the callback agrees, after a copy of it is kept.
		/// </summary>
		/// <returns>Whether the file is to be rewritten.</returns>
		private static bool readNewProjectHeader(MemoryStream persistedProject, LockedFile file, LoadProjectCallback callback, UpdateProject project, XmlReader reader)
		{
			string versionText = reader.GetAttribute("BuilderVersion");
			Version projectVersion = string.IsNullOrEmpty(versionText) ? new Version(0, 0) : new Version(versionText);
			Version currentVersion = new Version(AssemblyInfo.Version);
			bool willConvert = new Version(projectVersion.Major, projectVersion.Minor) < new Version(currentVersion.Major, currentVersion.Minor);
			string backupFileName = willConvert ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}.bak", file.FileName, projectVersion) : null;

			if (callback != null && !callback(projectVersion, willConvert, file.FileName, backupFileName))
				throw new LoadCanceledException();

			if (willConvert)
				File.WriteAllBytes(backupFileName, persistedProject.ToArray());
			return willConvert;
		}

		/// <summary>
		/// Reads the Action elements of the Actions element the reader is on into the list, and
		/// leaves the reader on the next element that is not inside it.
		/// </summary>
		private static void readActionList(XmlReader reader, UpdateProject project, ProjectActionList list, string name)
		{
			if (name != null)
				list.Name = name;

			int depth = reader.Depth;
			bool isEmpty = reader.IsEmptyElement;
			reader.Read();
			if (!isEmpty)
			{
				while (reader.Depth > depth)
				{
					if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Action")
					{
						bool useCondition;
						string condition;
						ActionBuilder builder = ReadActionOrPlaceholder(reader.ReadOuterXml(), project, out useCondition, out condition);
						list.ActionBuilders.Add(builder);
						list.ActionBuilders.SetUseCondition(builder, useCondition, true);
						list.ActionBuilders.SetCondition(builder, condition, true);
					}
					else
						reader.Read();
				}
			}
			while (!(reader.IsStartElement() && reader.Depth <= depth) && reader.Read()) { }
		}

		/// <summary>
		/// Creates the builder of an action element (in the project file's namespace or in none);
		/// an action that cannot be created becomes a placeholder that keeps the element.
		/// </summary>
		internal static ActionBuilder ReadActionOrPlaceholder(string actionXml, IActionProject project, out bool useCondition, out string condition)
		{
			ActionSerializationInfo info;
			PlaceholderActionBuilder placeholderBuilder = new PlaceholderActionBuilder();
			ActionSerializer serializer;
			using (XmlReader reader = XmlReader.Create(new StringReader(actionXml)))
			{
				reader.MoveToContent();
				serializer = string.IsNullOrEmpty(reader.NamespaceURI) ? RawSerializer : Serializer;
				placeholderBuilder.Initialize(serializer.DeserializeAsPlaceholder(reader, out info), false);
			}
			useCondition = info.UseCondition;
			condition = info.Condition;

			PlaceholderReason reason;
			Exception error;
			UpdateAction action = placeholderBuilder.TryCreateOriginalAction(serializer, out reason, out error);
			if (action != null)
			{
				try
				{
					return UpdateActionInfo.CreateBuilderForAction(action, project, info.Description);
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException)
						throw;
					reason = PlaceholderReason.Exception;
					error = ex;
				}
			}
			placeholderBuilder.Action.SetReason(reason, PlaceholderAction.GetReasonDescription(reason, error));
			placeholderBuilder.Description = info.Description;
			placeholderBuilder.ValidateAction();
			return placeholderBuilder;
		}

		#endregion

		#region Helper types

		/// <summary>
		/// A list on the stack of action-list calls: how far its actions have been followed.
		/// </summary>
		private sealed class ActionListCallState
		{
			public ActionListCallState(ProjectActionList list)
			{
				List = list;
			}

			public ProjectActionList List { get; private set; }

			/// <summary>The next builder to look at, skipped ones counted.</summary>
			public int ActionIndex { get; set; }

			/// <summary>The number of the last action looked at, as the list shows it.</summary>
			public int VisibleIndex { get; set; }
		}

		/// <summary>
		/// A dynamic action reference taken out while the target framework changes.
		/// </summary>
		private sealed class DynamicActionReferenceBackup
		{
			public DynamicActionReferenceBackup(DynamicActionAssemblyReference reference, int oldIndex, bool wasLocked)
			{
				Reference = reference;
				OldIndex = oldIndex;
				WasLocked = wasLocked;
			}

			public DynamicActionAssemblyReference Reference { get; private set; }

			public int OldIndex { get; private set; }

			public bool WasLocked { get; private set; }
		}

		#endregion
	}
}
