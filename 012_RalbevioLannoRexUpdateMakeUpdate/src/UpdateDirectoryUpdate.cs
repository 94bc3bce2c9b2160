using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// An immutable description of one listed update. Text fields are sanitized and defaulted to
	/// empty in the constructor. Signature, hash and access lists may be null.
	/// </summary>
	internal class UpdateDirectoryUpdate
	{
		private Version mVersion;
		private string mPlainSummaryText;
		private ReadOnlyCollection<TranslatedTextItem> mTranslatedPlainSummaryTexts;
		private string mRichSummary;
		private ReadOnlyCollection<TranslatedTextItem> mTranslatedRichSummaries;
		private string mCustomData;

		private ReadOnlyCollection<TargetVersion> mTargetVersions;
		private bool mIsTest;
		private bool mAllowChaining;
		private ForceElevationMode mForceElevationMode;
		private DateTime mPostedDate;
		private string mSignature;
		private long mFileSize;
		private string mUacLauncherHash;
		private AccessMode mVersionAccessMode;
		private List<ServerAccessList> mAccessLists; 

		private static readonly ReadOnlyCollection<TargetVersion> EmptyTargets
			= new ReadOnlyCollection<TargetVersion>(new TargetVersion[0]);

		/// <summary>
		/// Returns whether updates are identical for a significant set of fields.
		/// </summary>
		public static bool UpdatesMatchFixedData(UpdateDirectoryUpdate x, UpdateDirectoryUpdate y)
		{
			 // To be UpToDate, the two directories must describe the same data
            if (x == null)
            	return y == null;
            if (y == null)
            	return false;
            return x.Signature == y.Signature
            	&& x.FileSize == y.FileSize
            	&& x.UacLauncherHash == y.UacLauncherHash;
		}
		
		/// <summary>
		/// Returns whether updates are identical for a moderately significant set of fields.
		/// </summary>
		public static bool UpdatesMatchChangableData(UpdateDirectoryUpdate x, UpdateDirectoryUpdate y)
		{
			// That fields that may change after the date has been first posted may
			// include the textual comments and explicit target version for now.
			// but they also COULD include the file size, even though that would defeat the
			// very purpose of consumers being able to cache their date, because the files
			// could change, too.

			// We expect the file size to be the same as a non-volatile field because
			// there's no particular reason to ever change it once it's been set if we're
			// always going to replace the file with the new correct one anyway.  This could
			// occur if someone uploaded a file incorrectly and had to fix it up by
			// uploading a new version later.  Well, if that happens, everyone really
            // should download a fresh copy and not be using the old one.

			if (x.HasVolatileSummaryData || y.HasVolatileSummaryData)
				return false;
			
			return x.IsTest == y.IsTest
				&& x.AllowChaining == y.AllowChaining
				&& x.CustomData == y.CustomData
				&& x.ForceElevationMode == y.ForceElevationMode
				&& x.PlainSummaryText == y.PlainSummaryText
				&& x.RichSummary == y.RichSummary
				&& UpdateDirectory.CompareTranslations(x.TranslatedPlainSummaryTexts, y.TranslatedPlainSummaryTexts)
				&& UpdateDirectory.CompareTranslations(x.TranslatedRichSummaries, y.TranslatedRichSummaries)
				&& x.VersionAccessMode == y.VersionAccessMode
				&& UpdatesMatchTargetVersions(x, y);
		}

		/// <summary>
		/// Order-sensitive: the same targets listed in a different order count as a change. Neither
		/// argument may be null.
		/// </summary>
		public static bool UpdatesMatchTargetVersions(UpdateDirectoryUpdate x, UpdateDirectoryUpdate y)
		{
			if (x.mTargetVersions.Count == y.mTargetVersions.Count)
			{
				bool isSameAsBefore = true;
				for (int i = 0; i < x.mTargetVersions.Count; i++)
				{
					TargetVersion oldTarget = x.mTargetVersions[i];
					TargetVersion newTarget = y.mTargetVersions[i];
					
					if (oldTarget.IsAllVersions != newTarget.IsAllVersions)
					{
						isSameAsBefore = false;
						break;
					}
					
					// For all-versions targets, Version and IncludeAllGreater are not compared, so
					// those targets match whatever those fields hold.
					if (! oldTarget.IsAllVersions) // avoid reference cast
					{
						if (oldTarget.IncludeAllGreater != newTarget.IncludeAllGreater
							|| oldTarget.Version != newTarget.Version)
						{
							isSameAsBefore = false;
							break;
						}
					}
				}
				
				return isSameAsBefore;
			}
			else
				return false;
		}

		/// <summary>
		/// Create a new update definition based on an existing update definition.
		/// </summary>
		public UpdateDirectoryUpdate(Version version, string summaryText,
			IList<TranslatedTextItem> translatedSummaryTexts, string richSummary,
			IList<TranslatedTextItem> translatedRichSummaries, string customData, IList<TargetVersion> targetVersions,
			bool isTest, bool allowChaining, ForceElevationMode forceElevationMode, DateTime postedDate,
			string signature, long fileSize, string uacLauncherHash, AccessMode versionAccessMode,
			List<ServerAccessList> accessLists	)
		{
			// Null inputs become a 0.0 version or an empty string, so the getters never return
			// null for these fields.
			mVersion = version ?? new Version();
			mPlainSummaryText = XmlSanitizer.Sanitize(summaryText) ?? string.Empty;
			mTranslatedPlainSummaryTexts = UpdateDirectory.CreateReadOnlyList(translatedSummaryTexts);
			mRichSummary = XmlSanitizer.Sanitize(richSummary) ?? string.Empty;
			mTranslatedRichSummaries = UpdateDirectory.CreateReadOnlyList(translatedRichSummaries);
			mCustomData = customData ?? string.Empty;

			// Null entries and entries without a Version are dropped. The result can therefore be
			// empty even when the input list was not.
			if (targetVersions != null && targetVersions.Count > 0)
			{
				List<TargetVersion> targetVersionList = new List<TargetVersion>(targetVersions.Count);
				foreach (TargetVersion targetVersion in targetVersions)
				{
					if (targetVersion != null && targetVersion.Version != null)
						targetVersionList.Add(targetVersion);
				}
				mTargetVersions = new ReadOnlyCollection<TargetVersion>(targetVersionList);
			}
			else
				mTargetVersions = EmptyTargets;

			mIsTest = isTest;
			mAllowChaining = allowChaining;
			mForceElevationMode = forceElevationMode;
			mPostedDate = postedDate;
			mSignature = signature;
			mFileSize = fileSize;
			mUacLauncherHash = uacLauncherHash;
			mVersionAccessMode = versionAccessMode;
			// The list is stored by reference, not copied. Later changes made by the caller are
			// visible through AccessLists.
			mAccessLists = accessLists;
		}

		/// <summary>
		/// Whether one or more of the summary fields are significantly volatile.  That means
		/// that summary field may change after an update is distributed.
		/// </summary>
		protected virtual bool HasVolatileSummaryData
		{
			get		{ return false; }
		}
		
		/// <summary>
		/// The version of this update.
		/// </summary>
		public Version Version
		{
			get	{ return mVersion; }
		}
		
		/// <summary>
		/// The date this update was posted in Coordinated Universal Time.
		/// </summary>
		public DateTime PostedDateUtc
		{
			get	{ return mPostedDate; }
		}


		/// <summary>
		/// The plain text summary of the update, in the preferred language.
		/// </summary>
		public virtual string PlainSummaryText
		{
			get	{ return mPlainSummaryText; }
		}
		
		/// <summary>
		/// Stores the summary in alternate laguages. If the PreferredCultureName or recommended cultures are specified then
		/// This can be used.
		/// </summary>
		public virtual ReadOnlyCollection<TranslatedTextItem> TranslatedPlainSummaryTexts
		{
			get { return mTranslatedPlainSummaryTexts; }
		}

		/// <summary>
		/// Gets the rich summary text, usually in rtf format in the preferred language.
		/// </summary>
		public virtual string RichSummary
		{
			get { return mRichSummary; }
		}

		/// <summary>
		/// Contains a number of translated rich summaries.
		/// </summary>
		public virtual ReadOnlyCollection<TranslatedTextItem> TranslatedRichSummaries
		{
			get { return mTranslatedRichSummaries; }
		}

		/// <summary>
		/// Application-defined custom data included with the update listing.
		/// </summary>
		public string CustomData
		{
			get { return mCustomData; }
		}

		/// <summary>
		/// The size of the update file in bytes.  If the file size is not known, this is zero.
		/// </summary>
		public long FileSize
		{
			get	{ return mFileSize; }
		}
		
		/// <summary>
		/// Whether this update is for test purposes only.
		/// </summary>
		public bool IsTest
		{
			get	{ return mIsTest; }
		}
		
		/// <summary>
		/// Whether consumers are allowed to apply multiple updates in one sesssion.
		/// </summary>
		public bool AllowChaining
		{
			get	{ return mAllowChaining; }
		}
		
		/// <summary>
		/// How elevated consumer should force the launcher to start as an administrator. This is important for vista installations.
		/// </summary>
		public ForceElevationMode ForceElevationMode
		{
			get { return mForceElevationMode; }
		}

		/// <summary>
		/// A collection of <see cref="TargetVersion" />s that explicitly declare
		/// which versions of your application this update can be safely applied to.
		/// </summary>
		/// <remarks>
		/// All version numbers that match one of these target versions will use this
		/// update instead of any other update that may be available.  If this collection is
		/// not empty, all other default target version checking will be completely ignored.  Thus
		/// if you specify explicit target versions, they must indeed be the authority.
		/// </remarks>
		public ReadOnlyCollection<TargetVersion> TargetVersions
		{
			get	{ return mTargetVersions; }
		}
		
		/// <summary>
		/// A cryptographic signature used to verify that the update file has not been tampered with.
		/// </summary>
		public string Signature
		{
			get	{ return mSignature; }
		}
		
		/// <summary>
		/// A SHA-1 hash of the updater launcher executable, or null if there is none.
		/// </summary>
		public string UacLauncherHash
		{
			get { return mUacLauncherHash; }
		}

		public AccessMode VersionAccessMode
		{
			get { return mVersionAccessMode;}
		}


		public List<ServerAccessList> AccessLists
		{
			get { return mAccessLists; }
		}
	}

	/// <summary>
	/// Represents a translated summary text item.
	/// </summary>
	internal class TranslatedTextItem
	{
		private CultureInfo mCulture;
		private string mText;

		public TranslatedTextItem(CultureInfo culture, string text)
		{
			mCulture = culture;
			// The culture is not null-checked. CultureName throws if it was constructed with null.
			mText = XmlSanitizer.Sanitize(text);
		}

		/// <summary>
		/// The culctureinfo for the text.
		/// </summary>
		public CultureInfo Culture
		{
			get { return mCulture;}
		}

		/// <summary>
		/// Tbe culturename is retrieved from Culture for fast serialization.
		/// </summary>
		public string CultureName
		{
			get { return mCulture.Name; }
		}

		/// <summary>
		/// The text for prompt/updating in the respective culture
		/// </summary>
		public string Text
		{
			// Null text after sanitizing is exposed as empty.
			get { return mText??string.Empty; }
		}
	}
}
