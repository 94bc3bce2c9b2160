using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Csla;
using Csla.Validation;

using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// An update configuration.
	/// </summary>
	sealed partial class UpdateProject : BusinessBase<UpdateProject>, IActionProject, IDisposable
	{
		/// <summary>
		/// Gets and sets whether or not to allow updates with uncompressed files (a potential security risk).
		/// </summary>
		public bool AllowUncompressedFiles
		{
			get
			{
				return mAllowUncompressedFiles;
			}
			set
			{
				if (mAllowUncompressedFiles == value) return;
				mAllowUncompressedFiles = value;
				PropertyHasChanged("AllowUncompressedFiles");
			}
		}

		/// <summary>
		/// Gets and sets the password for the key pair (if any).
		/// </summary>
		public string KeyPairPassword
		{
			get
			{
				return mKeyPairPassword;
			}
			set
			{
				if (mKeyPairPassword == value) return;
				mKeyPairPassword = value;
				PropertyHasChanged("KeyPairPassword");
			}
		}

		/// <summary>
		/// Gets whether a custom UAC launcher is used.
		/// </summary>
		public bool HasCustomUacLauncher
		{
			get
			{
				return mHasCustomUacLauncher;
			}
		}

		/// <summary>
		/// Gets whether the project has a UAC launcher.
		/// </summary>
		/// <remarks>
		/// A UAC launcher is not required when the Windows Installer is used because it already has one embedded.
		/// In fact, if one is embedded by default with an MSI, it will throw an exception because the launcher is the MSI and not the .NET assembly.
		/// </remarks>
		public bool HasUacLauncher
		{
			get
			{
				return mUacLauncherData != null;
			}
		}

		/// <summary>
		/// Gets the location that this configuration was saved to.
		/// </summary>
		/// <remarks>
		/// If this property is empty then it has not been saved yet.
		/// </remarks>
		public string SaveLocation
		{
			get
			{
				if (mFile != null) return mFile.FileName;
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the log file.
		/// </summary>
		public ProjectLogFile LogFile
		{
			get
			{
				return mLogFile;
			}
		}
		
		/// <summary>
		/// Gets or sets a local directory which represents the base directory of the actions' base directory setting.
		/// </summary>
		/// <remarks>
		/// This setting is stored in the user preferences and not the project.
		/// </remarks>
		public string ActionBaseDirectory
		{
			get
			{
				if (UserPreferences.GetUserPreferences().LocalActionBasePaths.ContainsKey(ApplicationId))
					return UserPreferences.GetUserPreferences().LocalActionBasePaths[ApplicationId];
				else return mActionBaseDirectory;
			}
			set
			{
				if (value != mActionBaseDirectory)
				{
					mActionBaseDirectory = value;
					if (UserPreferences.GetUserPreferences().LocalActionBasePaths.ContainsKey(ApplicationId))
						UserPreferences.GetUserPreferences().LocalActionBasePaths[ApplicationId] = mActionBaseDirectory;
					else
					{
						UserPreferences.GetUserPreferences().LocalActionBasePaths.Add(ApplicationId, mActionBaseDirectory);
						UserPreferences.GetUserPreferences().Save();
					}
					PropertyHasChanged("ActionBaseDirectory");
				}
			}
		}

		/// <summary>
		/// Gets or sets the local directory for publishing to be done locally.
		/// </summary>
		/// <remarks>
		/// This setting is stored in the user preferences and not the project.
		/// </remarks>
		public string LocalPublishDirectory
		{
			get
			{
				if (UserPreferences.GetUserPreferences().LocalPublishDirectories.ContainsKey(ApplicationId))
					return UserPreferences.GetUserPreferences().LocalPublishDirectories[ApplicationId];
				return string.Empty;
			}
			set
			{
				string current = string.Empty;
				if (UserPreferences.GetUserPreferences().LocalPublishDirectories.ContainsKey(ApplicationId)) current = UserPreferences.GetUserPreferences().LocalPublishDirectories[ApplicationId];

				if (value != current)
				{
					if (UserPreferences.GetUserPreferences().LocalPublishDirectories.ContainsKey(ApplicationId)) UserPreferences.GetUserPreferences().LocalPublishDirectories[ApplicationId] = value;
					else
					{
						UserPreferences.GetUserPreferences().LocalPublishDirectories.Add(ApplicationId, value);
						UserPreferences.GetUserPreferences().Save();
					}
					PropertyHasChanged("LocalPublishDirectory");
				}
			}
		}

		/// <summary>
		/// Gets or sets whether publish to a local directory is done during a build.
		/// </summary>
		/// <remarks>
		/// This setting is stored in the user preferences and not the project.
		/// </remarks>
		public bool LocalPublishEnabled
		{
			get
			{
				return (UserPreferences.GetUserPreferences().LocalPublishEnabled.ContainsKey(ApplicationId) && UserPreferences.GetUserPreferences().LocalPublishEnabled[ApplicationId]);
			}
			set
			{
				bool current = false;
				if (UserPreferences.GetUserPreferences().LocalPublishEnabled.ContainsKey(ApplicationId)) current = UserPreferences.GetUserPreferences().LocalPublishEnabled[ApplicationId];

				if (value != current)
				{
					if (UserPreferences.GetUserPreferences().LocalPublishEnabled.ContainsKey(ApplicationId)) UserPreferences.GetUserPreferences().LocalPublishEnabled[ApplicationId] = value;
					else
					{
						UserPreferences.GetUserPreferences().LocalPublishEnabled.Add(ApplicationId, value);
						UserPreferences.GetUserPreferences().Save();
					}
					PropertyHasChanged("LocalPublishEnabled");
				}
			}
		}

		/// <summary>
		/// Gets or set the default format settings for rich "plain" text.
		/// </summary>
		public RichTextFormatSettings DefaultRichTextSettings
		{
			get
			{
				return mDefaultRichTextSettings;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (value != mDefaultRichTextSettings)
				{
					mDefaultRichTextSettings = value;
					PropertyHasChanged("DefaultRichTextSettings");
				}
			}
		}

		/// <summary>
		/// Gets or sets the update type used.
		/// </summary>
		public UpdateType UpdateType
		{
			get
			{
				return mUpdateType;
			}
			set
			{
				// Only the named values, KJUpdate through LannoRexManager, are accepted; anything else
				// throws before the field changes, so the stored type is never out of range.
				if (value == mUpdateType) return;
				else if (value < UpdateType.KJUpdate || value > UpdateType.LannoRexManager) throw new InvalidEnumArgumentException("value", (int)value, typeof(UpdateType));
				mUpdateType = value;

				// CustomUpdaterFileName is reported as well because its getter depends on the
				// update type and returns empty for KJUpdate.
				PropertyHasChanged("UpdateType");
				PropertyHasChanged("CustomUpdaterFileName");

				// Default MSI arguments are filled in only when none exist yet, a file name is set
				// and that file name currently passes validation, so user-entered arguments are
				// never overwritten.
				if (mUpdateType == UpdateType.WindowsInstaller && string.IsNullOrEmpty(mCustomUpdaterArguments) && !string.IsNullOrEmpty(mCustomUpdaterFileName) && string.IsNullOrEmpty(((IDataErrorInfo)this)["CustomUpdaterFileName"]))
					setDefaultMsiArguments();
				else if (mUpdateType == UpdateType.CustomUpdater && string.IsNullOrEmpty(mCustomUpdaterArguments))
					CustomUpdaterArguments = "\"<applicationDirectory>\"";
			}
		}

		/// <summary>
		/// Gets and sets the file name of the custom update program (from the publish location) if <see cref="UpdateType"/> is not set to <see cref="UpdateType.KJUpdate"/>.
		/// </summary>
		[ResourceDisplayName("UpdateProject_CustomUpdaterFileName")]
		public string CustomUpdaterFileName
		{
			get
			{
				if (mUpdateType == UpdateType.KJUpdate) return string.Empty;
				return mCustomUpdaterFileName;
			}
			set
			{
				if (value == mCustomUpdaterFileName) return;
				if (value == null) value = string.Empty;

				IDataErrorInfo error = this;
				// Computed before the field changes: defaults are applied only if the arguments
				// are empty and the previous file name was empty or invalid, so switching between
				// two valid names leaves earlier defaults alone.
				bool fileCheckNeeded = (mUpdateType == UpdateType.WindowsInstaller && string.IsNullOrEmpty(mCustomUpdaterArguments) && (string.IsNullOrEmpty(mCustomUpdaterFileName) || !string.IsNullOrEmpty(error["CustomUpdaterFileName"])));

				mCustomUpdaterFileName = value;

				PropertyHasChanged("CustomUpdaterFileName");

				// The new name must pass validation too, so an invalid entry never generates MSI
				// arguments.
				if (fileCheckNeeded && !string.IsNullOrEmpty(mCustomUpdaterFileName) && string.IsNullOrEmpty(error["CustomUpdaterFileName"]))
					setDefaultMsiArguments();
			}
		}

		/// <summary>
		/// Sets the UAC launcher data.
		/// </summary>
		/// <param name="data">The new UAC launcher data.</param>
		/// <param name="isCustom">Whether the UAC launcher is custom or a default.</param>
		private void setUacLauncherData(byte[] data, bool isCustom)
		{
			if (data != mUacLauncherData)
			{
				// Captured first so HasUacLauncher is reported only when the null or non-null
				// state actually flips.
				bool hasLauncherBeforeChange = HasUacLauncher;
				mUacLauncherData = data;
				if (mHasCustomUacLauncher != isCustom)
				{
					mHasCustomUacLauncher = isCustom;
					PropertyHasChanged("HasCustomUacLauncher");
				}
				if (HasUacLauncher != hasLauncherBeforeChange)
					PropertyHasChanged("HasUacLauncher");
				// Launcher data is not a tracked property, so the dirty flag has to be set
				// explicitly.
				MarkDirty();
			}
		}

		/// <summary>
		/// Sets the default arguments for the Windows Installer.
		/// </summary>
		private void setDefaultMsiArguments()
		{
			// Only names ending in "msi" or "msp", in any case, get arguments; any other file name
			// leaves the arguments unchanged.
			if (mCustomUpdaterFileName.EndsWith("msi", StringComparison.OrdinalIgnoreCase))
				CustomUpdaterArguments = @"/i ""<package>"" REINSTALL=ALL REINSTALLMODE=vomus";
			else if (mCustomUpdaterFileName.EndsWith("msp", StringComparison.OrdinalIgnoreCase))
				CustomUpdaterArguments = @"/p ""<package>"" REINSTALL=ALL REINSTALLMODE=omus";
		}

		/// <summary>
		/// Gets and sets the command-line arguments of the custom update program (from the publish location) if <see cref="UpdateType"/> is not set to <see cref="UpdateType.KJUpdate"/>.
		/// </summary>
		[ResourceDisplayName("UpdateProject_CustomUpdaterArguments")]
		public string CustomUpdaterArguments
		{
			get
			{
				if (mUpdateType == UpdateType.KJUpdate) return string.Empty;
				return mCustomUpdaterArguments;
			}
			set
			{
				if (value == mCustomUpdaterArguments) return;
				if (value == null) value = string.Empty;

				mCustomUpdaterArguments = value;

				PropertyHasChanged("CustomUpdaterArguments");
			}
		}

		/// <summary>
		/// Gets and sets the logo image (from the publish location) to use with updates.
		/// </summary>
		[ResourceDisplayName("UpdateProject_UpdateLogoImage")]
		public Image UpdateLogoImage
		{
			get
			{
				return mUpdateLogoImage;
			}
			set
			{
				if (value == mUpdateLogoImage) return;
				if (value != null)
				{
					// Images larger than the maximum in either dimension are scaled to fit while
					// keeping their aspect ratio. With a maximum of 64, a 200x100 image becomes
					// 64x32 and is drawn centred at offset (0,16) on a transparent 64x64 square.
					if (value.Width > UpdateLogoImageMaxSize || value.Height > UpdateLogoImageMaxSize)
					{
						int scaledWidth, scaledHeight;
						if (value.Width > value.Height)
						{
							scaledWidth = UpdateLogoImageMaxSize;
							scaledHeight = ((int)(((float)scaledWidth / value.Width) * value.Height));
						}
						else
						{
							scaledHeight = UpdateLogoImageMaxSize;
							scaledWidth = ((int)(((float)scaledHeight / value.Height) * value.Width));
						}
						// A very thin image can scale to zero in one dimension, for example 1000x1
						// with a maximum of 64 gives 64x0; such an image is dropped and the logo
						// becomes null.
						if (scaledWidth > 0 && scaledHeight > 0)
						{
							// The bitmap is always square at the maximum size, so the scaled image
							// ends up letterboxed instead of stretched.
							Bitmap scaled = new Bitmap(UpdateLogoImageMaxSize, UpdateLogoImageMaxSize);
							using (Graphics g = Graphics.FromImage(scaled))
							{
								g.SmoothingMode = SmoothingMode.HighQuality;
								g.Clear(Color.Transparent);
								g.DrawImage(value, new Rectangle((UpdateLogoImageMaxSize - scaledWidth) / 2, (UpdateLogoImageMaxSize - scaledHeight) / 2, scaledWidth, scaledHeight), new Rectangle(0, 0, value.Width, value.Height), GraphicsUnit.Pixel);
							}

							value = scaled;
						}
						else value = null;
					}
				}
				mUpdateLogoImage = value;
				PropertyHasChanged("UpdateLogoImage");
			}
		}

		/// <summary>
		/// Gets and sets the title text (from the publish location) to use with updates.
		/// </summary>
		[ResourceDisplayName("UpdateProject_UpdateTitleText")]
		public string UpdateTitleText
		{
			get
			{
				return mUpdateTitleText;
			}
			set
			{
				// Null is normalized to empty before the comparison, so setting null on an empty
				// title raises no change.
				if (value == null) value = string.Empty;
				if (value == mUpdateTitleText) return;
				mUpdateTitleText = value;
				PropertyHasChanged("UpdateTitleText");
			}
		}

		/// <summary>
		/// Gets or sets PowerShell commands to execute (if any) before starting a build.
		/// </summary>
		public string PreBuildScript
		{
			get
			{
				return mPreBuildScript;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (value == mPreBuildScript) return;
				mPreBuildScript = value;
				PropertyHasChanged("PreBuildScript");
			}
		}

		/// <summary>
		/// Gets or sets PowerShell commands to execute (if any) after finishing a build.
		/// </summary>
		public string PostBuildScript
		{
			get
			{
				return mPostBuildScript;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (value == mPostBuildScript) return;
				mPostBuildScript = value;
				PropertyHasChanged("PostBuildScript");
			}
		}

		/// <summary>
		/// Gets the extra files to copy after each action in the update is processed during a build.
		/// </summary>
		public ExtraFileNameCollection ExtraFileNames
		{
			get
			{
				return mExtraFileNames;
			}
		}

		/// <summary>
		/// Gets extra languages to translate the update to.
		/// </summary>
		public CultureInfoCollection ExtraLanguages
		{
			get
			{
				return mExtraLanguages;
			}
		}

		/// <summary>
		/// Gets and sets whether built-in update UI is used or a custom one.
		/// </summary>
		public bool UseCustomUpdateUI
		{
			get
			{
				return mUseCustomUpdateUI;
			}
			set
			{
				if (value != mUseCustomUpdateUI)
				{
					mUseCustomUpdateUI = value;
					PropertyHasChanged("UseCustomUpdateUI");
				}
			}
		}

		/// <summary>
		/// Gets and sets whether to use the ASP.NET update reporting UI when creating a custom updater (or launcher if applicable).
		/// </summary>
		public bool UseAspNetReportingUI
		{
			get
			{
				return mUseAspNetReportingUI;
			}
			set
			{
				if (value != mUseAspNetReportingUI)
				{
					mUseAspNetReportingUI = value;
					PropertyHasChanged("UseAspNetReportingUI");
				}
			}
		}

		/// <summary>
		/// Gets and sets whether rich action summaries are used when reporting.
		/// </summary>
		public bool UseRichSummaries
		{
			get
			{
				return mUseRichSummaries;
			}
			set
			{
				if (value != mUseRichSummaries)
				{
					mUseRichSummaries = value;
					PropertyHasChanged("UseRichSummaries");
				}
			}
		}

		/// <summary>
		/// Gets whether custom the update UI assembly is in use.
		/// </summary>
		public bool HasCustomUpdateUI
		{
			get
			{
				return (mCustomUIData != null);
			}
		}

		/// <summary>
		/// Gets whether this project was created by the old update controller or not.
		/// </summary>
		public bool CreatedByController
		{
			get { return mCreatedByController; }
		}

		/// <summary>
		/// Gets the translated plain-text action summaries.
		/// </summary>
		public TranslatedTextDictionary TranslatedPlainSummaryTexts
		{
			get
			{
				return mTranslatedPlainSummaryTexts;
			}
		}

		/// <summary>
		/// Gets the translated rich action summaries.
		/// </summary>
		public TranslatedTextDictionary TranslatedRichSummaries
		{
			get
			{
				return mTranslatedRichSummaries;
			}
		}

		/// <summary>
		/// Gets the translated plain-text no-update text.
		/// </summary>
		public TranslatedTextDictionary TranslatedPlainNoUpdateDisplayTexts
		{
			get
			{
				return mTranslatedPlainNoUpdateDisplayTexts;
			}
		}

		/// <summary>
		/// Gets the translated rich no-update text.
		/// </summary>
		public TranslatedTextDictionary TranslatedRichNoUpdateDisplayTexts
		{
			get
			{
				return mTranslatedRichNoUpdateDisplayTexts;
			}
		}

		/// <summary>
		/// Gets the translated update title texts.
		/// </summary>
		public TranslatedTextDictionary TranslatedUpdateTitleTexts
		{
			get
			{
				return mTranslatedUpdateTitleTexts;
			}
		}

		/// <summary>
		/// Gets a read-only list of languages that require string/asset stripping on generation.
		/// </summary>
		public ReadOnlyCollection<CultureInfo> StrippedLanguages
		{
			get
			{
				return mStrippedLanguages;
			}
		}

		/// <summary>
		/// Whether this project is dirty (and needs to be saved).
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				// Child collections keep their own dirty state, so the project counts as dirty if
				// any one of them is dirty.
				return (base.IsDirty || mActionListSet.IsDirty || mTargets.IsDirty || mAssemblyReferences.IsDirty || mCustomUIDependencies.IsDirty || mDynamicActionAssemblyReferences.IsDirty || mExtraFileNames.IsDirty);
			}
		}

		/// <summary>
		/// Gets the sets of actions to process during an update run.
		/// </summary>
		public BindingList<ProjectActionList> ActionLists
		{
			get
			{
				return mActionListSet;
			}
		}

		DotNetProjectResolver IActionProject.ProjectResolver
		{
			get
			{
				return mProjectResolver;
			}
		}

		/// <summary>
		/// Gets the collection of normal assembly references for DotNet actions.
		/// </summary>
		public AssemblyReferenceCollection AssemblyReferences
		{
			get
			{
				return mAssemblyReferences;
			}
		}

		/// <summary>
		/// Gets the assemblies needed by the custom update UI.
		/// </summary>
		public ExtraFileNameCollection CustomUIDependencies
		{
			get
			{
				return mCustomUIDependencies;
			}
		}

		/// <summary>
		/// Gets and sets whether the project has been saved since it was last pushed.
		/// </summary>
		/// <remarks>
		/// This will always return true if the project was not saved from the current version of the program.
		/// It is useful for the graphical host for determining whether to publish on clicking OK.
		/// </remarks>
		public bool SavedSincePushed { get; set; }

		/// <summary>
		/// Gets and sets the target .NET framework to use in dynamic actions.
		/// </summary>
		public TargetFramework DynamicActionTargetFramework
		{
			get
			{
				return mDynamicActionTargetFramework;
			}
			set
			{
				// Null, an unchanged value or a framework not in the available list is ignored
				// without an error.
				if (value == null || value == mDynamicActionTargetFramework || !TargetFramework.AvailableFrameworks.Contains(value)) return;
				TargetFramework oldFramework = mDynamicActionTargetFramework;

				List<DynamicActionReferenceBackup> removedReferences = null; //List of backups of removed references
				if (mDynamicActionTargetFramework != null)
				{
					//Remove DynamicActionAssemblyReferences which have less specific counterparts in the new framework, since a set framework is already less specific than a specific runtime version or whatnot
					try
					{
						// Locked references have to be removable here; the finally block turns
						// this off again even if a removal throws.
						mDynamicActionAssemblyReferences.EnableLockedRemoval = true;
						removedReferences = new List<DynamicActionReferenceBackup>(); //List of backups of removed references

						for (int i = mDynamicActionAssemblyReferences.Count - 1; i >= 0; i--)
						{
							DynamicActionAssemblyReference reference = mDynamicActionAssemblyReferences[i];

							if (mDynamicActionTargetFramework.ContainsAssembly(reference.AssemblyName.FullName, false))
							{
								removedReferences.Add(new DynamicActionReferenceBackup(reference, i, mDynamicActionAssemblyReferences.IsLocked(reference)));
								mDynamicActionAssemblyReferences.RemoveAt(i);
							}
						}
					}
					finally
					{
						mDynamicActionAssemblyReferences.EnableLockedRemoval = false;
					}
				}
				mDynamicActionTargetFramework = value;

				//Now add back more specific variants in their place (in the same order as they were removed)
				if (removedReferences != null)
				{
					// Entries are restored from the lowest original index upward. Each one that
					// cannot be restored lowers the offset by one, so later entries move up to
					// fill the gap. For example, with originals at 2 and 5 where 2 fails, the
					// second is inserted at 4.
					int indexOffset = 0; //How many items away from the original index to insert (decreased when one can't be added)
					for (int i = removedReferences.Count - 1; i >= 0; i--)
					{
						DynamicActionAssemblyReference reference = removedReferences[i].Reference;

						//If the reference is still used, add it back in its original index
						if (mDynamicActionTargetFramework.ContainsAssembly(reference.AssemblyName.FullName, true)) //Check, since removing the same reference in the old framework twice breaks the index wrap-around
						{
							string filePath = mDynamicActionTargetFramework.GetAssemblyFilePath(reference.AssemblyName, reference.Path);
							if (!string.IsNullOrEmpty(filePath))
							{
								// The replacement reference is built from the new framework's
								// file, so its full name comes from that file and not from the
								// removed reference.
								DynamicActionAssemblyReference newReference = new DynamicActionAssemblyReference(filePath, AssemblyName.GetAssemblyName(filePath).FullName);
								mDynamicActionAssemblyReferences.Insert(removedReferences[i].OldIndex + indexOffset, newReference, removedReferences[i].WasLocked);
							}
							else indexOffset--;
						}
						else indexOffset--;
					}
				}

				// Reported only when the field actually changed; this always holds, because an
				// equal value returned earlier.
				if (mDynamicActionTargetFramework != oldFramework)
					PropertyHasChanged("DynamicActionTargetFramework");
			}
		}

		/// <summary>
		/// Gets and sets whether debugging of dynamic actions is enabled.
		/// </summary>
		public bool EnableDynamicActionDebugging
		{
			get
			{
				return mEnableDynamicActionDebugging;
			}
			set
			{
				bool oldValue = mEnableDynamicActionDebugging;
				mEnableDynamicActionDebugging = value;
				if (mEnableDynamicActionDebugging != oldValue)
					PropertyHasChanged("EnableDynamicActionDebugging");
			}
		}

		/// <summary>
		/// Gets the collection of references for dynamic actions.
		/// </summary>
		public DynamicActionAssemblyReferenceCollection DynamicActionAssemblyReferences
		{
			get
			{
				return mDynamicActionAssemblyReferences;
			}
		}

		/// <summary>
		/// Gets the action serializer to use.
		/// </summary>
		internal static ActionSerializer Serializer
		{
			get
			{
				// Double-checked lazy creation under a shared lock, so only one instance is ever
				// stored even when several threads ask at once.
				if (mSerializer == null)
				{
					lock (mSerializerLock)
					{
						if (mSerializer == null)
							mSerializer = new ActionSerializer("http://www.vendor.example/LannoRexUpdate/UpdateSchema");
					}
				}
				return mSerializer;
			}
		}

		/// <summary>
		/// Gets the action serializer to use for raw binary data.
		/// </summary>
		internal static ActionSerializer RawSerializer
		{
			get
			{
				if (mRawSerializer == null)
				{
					lock (mSerializerLock)
					{
						if (mRawSerializer == null)
							mRawSerializer = new ActionSerializer(null);
					}
				}
				return mRawSerializer;
			}
		}

		/// <summary>
		/// Ensures that the publish version is up-to-date.
		/// </summary>
		private void ensurePublishVersion()
		{
			lock (PublishVersionSourceFileLock)
			{
				// The version read from the source file is cached in mReadPublishVersion and read
				// again only after ResetLinkedVersion clears it.
				if (mPublishVersionMode == PublishVersionMode.AssemblyVersion)
				{
					if (mReadPublishVersion == null)
					{
						//Validate automatic assembly or file version
						string fileName = ReconstructPath(mPublishVersionSourceFile);
						if (File.Exists(fileName))
						{
							Exception error;
							mReadPublishVersion = AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(fileName, out error);
						}
						// When no version can be read, the PublishVersion rule is rerun so the
						// editor shows the error.
						if (mReadPublishVersion == null)
						{
							ValidationRules.CheckRules("PublishVersion");
							return;
						}
					}
				}
				else if (mPublishVersionMode == PublishVersionMode.FileVersion)
				{
					if (mReadPublishVersion == null)
					{
						string fileName = ReconstructPath(mPublishVersionSourceFile);
						if (File.Exists(fileName))
						{
							try
							{
								FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
								mReadPublishVersion = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
							}
							catch (FileNotFoundException)
							{ }
							catch (ArgumentOutOfRangeException)
							{ }
						}
						if (mReadPublishVersion == null)
						{
							ValidationRules.CheckRules("PublishVersion");
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a new set of actions to the end of the collection.
		/// </summary>
		public ProjectActionList AddActionList()
		{
			ProjectActionList newList = new ProjectActionList(this, Serializer, RawSerializer);
			Dictionary<string, object> existingNames = new Dictionary<string, object>();
			// Lists without a name are skipped. Add throws if two lists already share a name.
			foreach (ProjectActionList list in mActionListSet)
				if (!string.IsNullOrEmpty(list.Name)) existingNames.Add(list.Name, null);

			string baseName = "New List", name = baseName;
			int number = 2;
			// The first free name is used: "New List", then the duplicate format with 2, 3 and so
			// on.
			while (existingNames.ContainsKey(name))
				name = string.Format(CultureInfo.CurrentCulture, Resources.Project_NewListDuplicateNameFormat, baseName, number++);
			newList.Name = name;

			mActionListSet.Add(newList);
			return newList;
		}

		/// <summary>
		/// Moves a set of actions from one index to another.
		/// </summary>
		public void MoveActionList(int oldIndex, int newIndex)
		{
			mActionListSet.Move(oldIndex, newIndex);
		}

		/// <summary>
		/// Marks a project as being unchanged.
		/// </summary>
		public new void MarkClean()
		{
			mActionListSet.MarkClean();
			mTargets.MarkClean();
			mAssemblyReferences.MarkClean();
			mCustomUIDependencies.MarkClean();
			mDynamicActionAssemblyReferences.MarkClean();
			mExtraFileNames.MarkClean();
			// Child collections are cleaned first. IsDirty also checks them, so leaving any out
			// would keep the project dirty.
			base.MarkClean();
		}

		/// <summary>
		/// Raises the <see cref="ExtraLanguagesChanged"/> event.
		/// </summary>
		internal void RaiseExtraLanguagesChanged()
		{
			OnExtraLanguagesChanged(EventArgs.Empty);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Raises the <see cref="SaveRequested"/> event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		private void OnSaveRequested(EventArgs e)
		{
			EventHandler handler = SaveRequested;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="UnsetReadOnlyRequested"/> event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		private void OnUnsetReadOnlyRequested(CancelEventArgs e)
		{
			CancelEventHandler handler = UnsetReadOnlyRequested;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ExtraLanguagesChanged"/> event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		private void OnExtraLanguagesChanged(EventArgs e)
		{
			EventHandler handler = ExtraLanguagesChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Resets the file version/assembly version linked field.
		/// </summary>
		public void ResetLinkedVersion()
		{
			mReadPublishVersion = null;
		}

		/// <summary>
		/// Resets to the UAC launcher to the default.
		/// </summary>
		private void resetUacLauncher()
		{
			setUacLauncherData(null, false);
		}

		/// <summary>
		/// Clears any custom UAC launcher that may be present.
		/// </summary>
		public void ClearCustomUacLauncher()
		{
			setUacLauncherData(null, false);
		}

		/// <summary>
		/// Creates and sets a custom UAC launcher.
		/// </summary>
		public void CreateCustomUacLauncher(string fileName, string iconFile)
		{
			byte[] consoleData;
			byte[] windowsData;
			UacLauncherCreator.CompileLaunchers(PublicKey, iconFile, out consoleData, out windowsData);
			File.WriteAllBytes(fileName, consoleData);

			setUacLauncherData(consoleData, true);
		}

		/// <summary>
		/// Updates the custom UAC launcher for a new one.
		/// </summary>
		public void UpdateCustomUacLauncher(string newLauncherFileName)
		{
			// Importing is allowed only over an existing custom launcher, since its public key is
			// what the new file is checked against.
			if (!HasCustomUacLauncher) throw new InvalidOperationException(Resources.InvalidOperationException_CannotImportWithoutCustomLauncher);

			using (FileStream launcherData = File.Open(newLauncherFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				//Verify public key match, if possible
				AssemblyName assemblyName = null;
				try
				{
					assemblyName = AssemblyName.GetAssemblyName(newLauncherFileName);
				}
				catch (ArgumentException)
				{ }
				catch (IOException)
				{ }
				catch (System.Security.SecurityException)
				{ }
				catch (BadImageFormatException)
				{ }
				catch (OutOfMemoryException)
				{ }
				// Files that are not managed assemblies cannot be checked and are imported as they
				// are.
				if (assemblyName != null)
				{
					// With no current key, an empty array stands in, so any new file that has a
					// key fails the length check.
					byte[] publicKey = getUacLauncherPublicKey() ?? new byte[0];
					byte[] newPublicKey = assemblyName.GetPublicKey();
					if (newPublicKey == null || newPublicKey.Length != publicKey.Length) throw new ArgumentException(Resources.ArgumentException_InvalidImportedLauncher);
					for (int i = 0; i < newPublicKey.Length; i++)
						if (newPublicKey[i] != publicKey[i]) throw new ArgumentException(Resources.ArgumentException_InvalidImportedLauncher);
				}

				byte[] data = new byte[launcherData.Length];
				launcherData.Read(data, 0, data.Length);
				// The data is set through the shared setter, so the project is marked dirty.
				setUacLauncherData(data, true);
			}
		}

		/// <summary>
		/// Gets the public key of the custom UAC launcher, if there is one.
		/// </summary>
		/// <returns>The public key of the custom UAC launcher if one is present and available; otherwise null.</returns>
		private byte[] getUacLauncherPublicKey()
		{
			string beforeFile = null;
			try
			{
				// AssemblyName.GetAssemblyName takes only a path, so the stored bytes are first
				// written to a temporary file.
				beforeFile = Path.GetTempFileName();
				File.WriteAllBytes(beforeFile, mUacLauncherData);
				return AssemblyName.GetAssemblyName(beforeFile).GetPublicKey();
			}
			finally
			{
				if (beforeFile != null)
				{
					// Failure to delete the temporary file is ignored so that it cannot hide the
					// result or an earlier exception.
					try
					{
						File.Delete(beforeFile);
					}
					catch (ArgumentException)
					{ }
					catch (IOException)
					{ }
					catch (NotSupportedException)
					{ }
					catch (UnauthorizedAccessException)
					{ }
				}
			}
		}

		/// <summary>
		/// Gets a copy of the custom UI that needs to be written during compilation, or null if no such file.
		/// </summary>
		internal byte[] GetCustomUIData()
		{
			return mCustomUIData;
		}

		/// <summary>
		/// Checks the validity of a selected custom update UI assembly.
		/// If given a proper update UI, a byte array contianing the assembly itself is returned.
		/// Otherwise, an exception is thrown.
		/// </summary>
		/// <param name="fileName">The file name of the assembly.</param>
		/// <param name="assemblyResolveEventHandler">An optional handler for assembly resolution.</param>
		private static byte[] validateCustomUpdateUI(string fileName, ResolveEventHandler assemblyResolveEventHandler)
		{
			using (FileStream fileData = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (IsolatedAssemblyTester tester = new IsolatedAssemblyTester(assemblyResolveEventHandler))
				{
					int updateUICount = tester.GetUpdateUICount(fileName);
					// -1 means the assembly could not be examined; the UI must implement the
					// update UI interface exactly once.
					if (updateUICount == -1) throw new ArgumentException(Resources.ArgumentException_InvalidCustomUI);
					else if (updateUICount == 0) throw new ArgumentException(Resources.ArgumentException_CustomUIMissingInterface);
					else if (updateUICount > 1) throw new ArgumentException(Resources.ArgumentException_CustomUIMultipleInterfaces);
				}

				// The file is read only after the isolated tester has been disposed, while the
				// stream stays open with read sharing.
				byte[] data = new byte[fileData.Length];
				fileData.Read(data, 0, data.Length);
				return data;
			}
		}

		/// <summary>
		/// Checks the validity of a selected custom update UI assembly.
		/// If given a proper update UI, it is loaded.
		/// Otherwise, an exception is thrown.
		/// </summary>
		/// <param name="newUIFileName">The file name to load the UI from.</param>
		/// <param name="assemblyResolveEventHandler">An optional handler for assembly resolution.</param>
		public void SetCustomUpdateUI(string newUIFileName, ResolveEventHandler assemblyResolveEventHandler)
		{
			setCustomUpdateUI(validateCustomUpdateUI(newUIFileName, assemblyResolveEventHandler));
		}

		/// <summary>
		/// Sets a validate custom update UI.
		/// </summary>
		/// <param name="validatedData">The data to set to the custom UI, which must be of a validated update UI assembly.</param>
		private void setCustomUpdateUI(byte[] validatedData)
		{
			bool hadUI = mCustomUIData != null;
			mCustomUIData = validatedData;
			// Change notifications go out only on the move from no UI to a UI. Replacing one UI
			// with another only marks the project dirty.
			if (!hadUI)
			{
				PropertyHasChanged("HasCustomUpdateUI");
				PropertyHasChanged("UseCustomUpdateUI");
			}
			MarkDirty();
		}

		/// <summary>
		/// Clears any custom update UI dll that may be set.
		/// </summary>
		public void ClearCustomUpdateUI()
		{
			if (mCustomUIData != null)
			{
				mCustomUIData = null;
				PropertyHasChanged("HasCustomUpdateUI");
				PropertyHasChanged("UseCustomUpdateUI");
				MarkDirty();
			}
		}

		/// <summary>
		/// Saves the director file for the specified upload directory.
		/// </summary>
		/// <remarks>
		/// This method is for internal use when writing updates.
		/// </remarks>
		public void SaveDirectorFile(string uploadDirectory, UpdateDirectory directory)
		{
			SavedDirectorFile savedFile;
			// Keyed by upload directory: an existing entry is updated in place, otherwise a new
			// one is added.
			if (mSavedDirectorFiles.TryGetValue(uploadDirectory, out savedFile))
				savedFile.Update(directory);
			else
			{
				savedFile = new SavedDirectorFile(uploadDirectory, directory);
				mSavedDirectorFiles.Add(uploadDirectory, savedFile);
			}
		}

		public SavedDirectorFile GetSavedDirector(string uploadDirectory)
		{
			SavedDirectorFile savedFile;
			if (mSavedDirectorFiles.TryGetValue(uploadDirectory, out savedFile))
				return savedFile;
			return null;
		}

		/// <summary>
		/// Gets whether the collection is valid as a whole.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				bool valid = true;
				foreach (ProjectActionList list in mActionListSet)
				{
					if (list.IsInUse)
					{
						foreach (ActionBuilder builder in list.ActionBuilders)
						{
							// Only builders in lists that are in use and not skipped affect
							// validity, so errors in unused lists do not block a build.
							if (!list.ActionBuilders.IsBuilderSkipped(builder))
								valid = (valid && builder.IsValid);
						}
					}
				}
				return (base.IsValid && valid && mExtraFileNames.IsValid);
			}
		}

		/// <summary>
		/// Gets whether the collection is valid as a whole and also validates all properties that need to be validated individually.
		/// </summary>
		public bool Validate()
		{
			// Reentrancy guard: a rule or change handler that calls Validate again gets the
			// current validity instead of recursing.
			if (mValidating) return IsValid;
			try
			{
				mValidating = true;
				ValidationRules.CheckRules();

				// A raised change for PublishVersion makes bound editors refresh the linked
				// version and its error state.
				if (mPublishVersionMode != PublishVersionMode.Direct)
					OnPropertyChanged("PublishVersion");

				return IsValid;
			}
			finally
			{
				mValidating = false;
			}
		}

		protected override void AddBusinessRules()
		{
			ValidationRules.AddRule(UpdateRules.StringRequired, "ApplicationName");
			ValidationRules.AddRule(validatePublishLocations, "PublishLocations");
			ValidationRules.AddRule(validateActions, "Actions");
			ValidationRules.AddRule(validateActionLists, "ActionLists");
			ValidationRules.AddRule(validateExtraFileNames, "ExtraFileNames");
			ValidationRules.AddRule(validateCustomUpdater, "CustomUpdaterFileName");
			ValidationRules.AddRule(UpdateRules.StringLength, new StringMaxLengthRuleArgs("CustomUpdaterArguments", 2003));
			ValidationRules.AddRule(validatePublishVersionSettings, "PublishVersionMode");
			ValidationRules.AddRule(validatePublishVersionSettings, "PublishVersion");
			ValidationRules.AddRule(validatePublishVersionSettings, "PublishVersionSourceFile");
			ValidationRules.AddRule(validateCustomUpdateUI, "UseCustomUpdateUI");
		}

		private static bool validateCustomUpdateUI(object target, RuleArgs e)
		{
			UpdateProject project = (UpdateProject)target;
			if (project.UseCustomUpdateUI && !project.HasCustomUpdateUI)
			{
				e.Description = Resources.Project_InvalidCustomUpdateUI;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets whether a publish location is valid.
		/// If it's invalid, a description of the reason is placed in the error out argument.
		/// </summary>
		public bool ValidatePublishLocation(PublishLocation publishLocation, out string error)
		{
			if (publishLocation == null) throw new ArgumentNullException("publishLocation");

			string uploadDirectory = publishLocation.GetUploadDirectory(this);
			// Besides a parsable absolute URI, only http, https, ftp and file schemes are
			// accepted; an empty directory is always an error.
			if (!string.IsNullOrEmpty(uploadDirectory))
			{
				try
				{
					Uri uploadURI = new Uri(uploadDirectory);
					if (!Uri.CheckSchemeName(uploadURI.Scheme))
					{
						error = Resources.Validation_InvalidPublishLocationUriScheme;
						return false;
					}
					if (uploadURI.Scheme != Uri.UriSchemeHttp && uploadURI.Scheme != Uri.UriSchemeFtp && uploadURI.Scheme != Uri.UriSchemeFile && uploadURI.Scheme != "https")
					{
						error = Resources.Validation_UnsupportedPublishLocationScheme;
						return false;
					}
				}
				catch (UriFormatException)
				{
					error = Resources.Validation_InvalidPublishLocationUri;
					return false;
				}
			}
			else
			{
				error = Resources.Validation_MissingPublishLocationUri;
				return false;
			}

			error = null;
			return true;
		}

		private static bool validatePublishLocations(object target, RuleArgs e)
		{
			UpdateProject project = (UpdateProject)target;
			StringBuilder publishLocationErrors = null;

			int i = 0;
			foreach (PublishLocation publishLocation in project.mPublishLocations)
			{
				string publishLocationError;
				if (!project.ValidatePublishLocation(publishLocation, out publishLocationError))
				{
					if (publishLocationErrors == null)
						publishLocationErrors = new StringBuilder();
					else if (publishLocationErrors.Length > 0)
						publishLocationErrors.AppendLine();
					// Errors are numbered from 1 and placed one per line, so several bad locations
					// appear in a single description.
					publishLocationErrors.AppendFormat(Resources.Validation_PublishLocationErrorFormat, i + 1, publishLocationError);
				}
				i++;
			}

			// Having no publish locations at all is itself an error, added after any per-location
			// messages.
			if (project.mPublishLocations.Count == 0)
			{
				if (publishLocationErrors == null)
					publishLocationErrors = new StringBuilder();
				else if (publishLocationErrors.Length > 0)
					publishLocationErrors.AppendLine();
				publishLocationErrors.Append(Resources.Validation_NoPublishLocations);
			}

			if (publishLocationErrors != null && publishLocationErrors.Length > 0)
			{
				e.Description = publishLocationErrors.ToString();
				return false;
			}
			return true;
		}
	}
}
