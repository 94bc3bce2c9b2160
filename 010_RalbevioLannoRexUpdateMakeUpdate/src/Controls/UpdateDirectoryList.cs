/*
 * Shows the updates published at one location as an owner-drawn list, and can be paired with a
 * second list so that the two show matching rows side by side. StartChecking drives an
 * UpdateDirectoryChecker in two stages, first loading the directory and then checking each
 * update's state. Its completion callbacks are passed to the UI thread, and the status image, text
 * and error are exposed as properties that raise change events. createSynchronizedList rebuilds
 * both paired lists while holding both lists' locks, and merges their updates by version into one
 * ordering, which the index-based calls between the two lists rely on. Replace, remove and their
 * undo operations change one row and then tell the partner about the same index, while drawing and
 * tooltips read the per-row UpdateInfo flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using System.Threading;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// Every item is an UpdateInfo: each accessor that takes an index casts Items[index] to it, so
	/// an item added any other way than through createSynchronizedList would fail those casts.
	/// </summary>
	internal class UpdateDirectoryList : ListBox
	{
		/// <summary>
		/// Sets variable owner drawing on the base, so OnMeasureItem runs for each row; the
		/// DrawMode override ignores any later assignment. The tooltip is owner-drawn: its Popup
		/// handler sizes it for the row under the pointer and its Draw handler paints that row's
		/// details. mMouseOverIndex starts at -1, meaning no row.
		/// </summary>
		public UpdateDirectoryList()
		{
			base.DrawMode = DrawMode.OwnerDrawVariable;
			// Shared with the partner list, which takes this same object during rebuilds.
			mPublishLocationCheckerLock = new object();
			mStatusText = string.Empty;
			mMouseOverIndex = -1;

			mToolTip = new ToolTip();
			// 30 * 1000 milliseconds, so a tooltip stays up for thirty seconds.
			mToolTip.AutoPopDelay = 30 * 1000;
			mToolTip.OwnerDraw = true;
			mToolTip.UseAnimation = true;
			mToolTip.UseFading = true;
			mToolTip.Popup += mToolTip_Popup;
			mToolTip.Draw += mToolTip_Draw;
		}

		/// <summary>
		/// Clearing the location stops the check first, which detaches this list from the checker's
		/// completion events so no result arrives for a disposed control. The two derived fonts
		/// were created by recreateFonts and are owned here; the base Font is left alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				clearPublishLocation();
				mToolTip.Dispose();
				if (mSmallFont != null)
				{
					mSmallFont.Dispose();
				}
				if (mLargeFont != null)
				{
					mLargeFont.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set only inside this class; assigning the same reference again raises no
		/// StatusImageChanged.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnimationData<Image> StatusImage
		{
			get
			{
				return mStatusImage;
			}
			private set
			{
				if (mStatusImage != value)
				{
					mStatusImage = value;
					OnStatusImageChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Starts as the empty string, and only a value that compares unequal raises
		/// StatusTextChanged.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StatusText
		{
			get
			{
				return mStatusText;
			}
			private set
			{
				if (mStatusText != value)
				{
					mStatusText = value;
					OnStatusTextChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Holds the exception from a failed directory load and is cleared whenever a new check
		/// starts or stops.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Exception Error
		{
			get
			{
				return mError;
			}
			private set
			{
				if (mError != value)
				{
					mError = value;
					OnErrorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Maps directly onto the tooltip's Active flag, so turning it off stops the popups while
		/// hover tracking continues.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool ShowUpdateToolTips
		{
			get { return mToolTip.Active; }
			set { mToolTip.Active = value; }
		}

		/// <summary>
		/// Compared with the downloaded directory's application id to decide whether its updates
		/// belong in this list. Changing it cancels any running check, because results found for
		/// the old id no longer apply.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid ApplicationId
		{
			get
			{
				return mApplicationId;
			}
			set
			{
				if (value != mApplicationId)
				{
					StopChecking();
					mApplicationId = value;
				}
			}
		}

		/// <summary>
		/// Set only by Initialize, and cleared by Uninitialize or Dispose; null means there is no
		/// location to check.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PublishLocation PublishLocation
		{
			get
			{
				return mPublishLocation;
			}
		}

		[DefaultValue(false)]
		public bool ShowDifferentUpdates
		{
			get
			{
				return mShowDifferentUpdates;
			}
			set
			{
				if (value != mShowDifferentUpdates)
				{
					mShowDifferentUpdates = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// This list's location icon. It is drawn beside native rows, the partner draws it for its
		/// foreign rows, and its height feeds OnMeasureItem.
		/// </summary>
		[DefaultValue(null)]
		public Image ListIdImage
		{
			get
			{
				return mListIdImage;
			}
			set
			{
				if (value == mListIdImage)
				{
					return;
				}
				mListIdImage = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Pairing is symmetric: setting A.PairedList = B makes B.PairedList return A, and any
		/// earlier partners of either list are released. A list cannot be paired with itself. In a
		/// trace, A first releases its old partner C, whose setter reaches back to A only to find
		/// A's field already null. A then stores B and sets B.PairedList = A, which releases B's
		/// old partner and calls A's setter again. There value equals mPairedList, so it returns at
		/// once.
		/// </summary>
		[DefaultValue(null)]
		public UpdateDirectoryList PairedList
		{
			get
			{
				return mPairedList;
			}
			set
			{
				if (value == this)
				{
					throw new ArgumentException(Resources.ArgumentException_CannotPairUpdateListWithItself, "value");
				}
				if (value == mPairedList)
				{
					return;
				}

				// lock out the update thread so that we can effectively "transfer" any running check to the paired list
				lock (mPublishLocationCheckerLock)
				{
					// unpair the list
					if (mPairedList != null)
					{
						// The field is cleared before the old partner is told, so when the old
						// partner's setter calls back here with null it has nothing left to do.
						UpdateDirectoryList oldPairedList = mPairedList;
						mPairedList = null;
						oldPairedList.PairedList = null;
					}
					// pair this list
					mPairedList = value;
					// set our paired list's paired list, which will unpair it and pair us
					if (mPairedList != null)
					{
						mPairedList.PairedList = this;
					}
					// Rebuilds the rows for the new partner; with a partner present this also
					// rebuilds that list, so both sides show the merged rows.
					createSynchronizedList();
				}
			}
		}

		/// <summary>
		/// No custom drawing allowed - just a regular list!
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override DrawMode DrawMode
		{
			get
			{
				return base.DrawMode;
			}
			// Ignores every assignment, including one from the designer, so the OwnerDrawVariable
			// mode set in the constructor stays in force.
			set
			{
				// no-op
			}
		}

		/// <summary>
		/// Reports whether the current checker holds a loaded directory.
		/// </summary>
		public bool HasDirector
		{
			get { return mPublishLocationChecker.Directory != null; }
		}

		/// <summary>
		/// Both arguments are required. Calling again with the same project and location keeps any
		/// running check and its rows. A different pair stops the check before the new values are
		/// stored, so StartChecking has to follow to load the new location. StartChecking reads
		/// both values, so this must run first.
		/// </summary>
		public void Initialize(UpdateProject project, PublishLocation location)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}
			if (location == null)
			{
				throw new ArgumentNullException("location");
			}
			if (location != mPublishLocation || project != mProject)
			{
				clearPublishLocation();
				mProject = project;
				mPublishLocation = location;
			}
		}

		/// <summary>
		/// Stops any check and forgets the project and the location; StartChecking reads both, so
		/// Initialize has to be called again first.
		/// </summary>
		public void Uninitialize()
		{
			clearPublishLocation();
			mProject = null;
			mPublishLocation = null;
		}

		/// <summary>
		/// Compares references, not versions. A row matches when either the update it shows now or
		/// the one it was loaded with is the same object. The first such row is returned, or -1
		/// when there is none.
		/// </summary>
		public int IndexOfUpdate(UpdateDirectoryUpdate update)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				UpdateInfo info = (UpdateInfo)Items[i];
				if (info.Update == update || info.OriginalUpdate == update)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads from the current checker's directory, so it has meaning only while a check is
		/// running and its directory has loaded (see HasDirector).
		/// </summary>
		public UpdateDirectoryGlobalData GetGlobalData()
		{
			return mPublishLocationChecker.Directory.GlobalData;
		}

		/// <summary>
		/// A row whose update was replaced by one copied from the partner reports as not native
		/// here, because IsForeign then follows the origin of the replacement.
		/// </summary>
		public bool GetIsUpdateNative(int index)
		{
			// note: this is not the same as GetOriginalUpdateStateAt(index) != PublishedUpdateState.Good
			return !((UpdateInfo)Items[index]).IsForeign;
		}

		/// <summary>
		/// Gives the replacement when the row has one, and the row's own update otherwise;
		/// GetOriginalUpdateAt returns the row's own update in every case.
		/// </summary>
		public UpdateDirectoryUpdate GetUpdateAt(int index)
		{
			return ((UpdateInfo)Items[index]).Update;
		}

		public UpdateDirectoryUpdate GetOriginalUpdateAt(int index)
		{
			return ((UpdateInfo)Items[index]).OriginalUpdate;
		}

		/// <summary>
		/// The enum's default value until the checker reports a state or a rebuild carries over an
		/// earlier state for the same version.
		/// </summary>
		public PublishedUpdateState GetUpdateStateAt(int index)
		{
			return ((UpdateInfo)Items[index]).State;
		}

		/// <summary>
		/// Puts newUpdate in the row at index. It counts as foreign only when sourceList is this
		/// list's partner; any other source, including this list, marks it native. CanUpdateFrom is
		/// recomputed for every row, because replacing one update can change which later versions
		/// can be reached. The partner then hears about the same index: first the unremove, if one
		/// happened, then the replace, which clears the match flags on its row.
		/// </summary>
		public void ReplaceUpdateAt(int index, UpdateDirectoryList sourceList, UpdateDirectoryUpdate newUpdate)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			// must unremove first, because additional state (e.g. HasForeignCounterpart) is not preserved while removed
			bool wasRemoved = info.IsRemoved;
			if (wasRemoved)
			{
				UnremoveUpdateAt(index);
			}
			info.ReplaceUpdate(newUpdate, sourceList == mPairedList);
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
			OnDataChanged(EventArgs.Empty);
			if (mPairedList != null)
			{
				if (wasRemoved)
				{
					mPairedList.handleForeignUpdateUnremovedAt(index);
				}
				mPairedList.handleForeignUpdateReplacedAt(index);
			}
		}

		/// <summary>
		/// With the replacement cleared, Update returns to the row's own update and IsForeign
		/// returns to the origin the row was created with. The partner then recomputes whether its
		/// row at index matches this one.
		/// </summary>
		public void UnreplaceUpdateAt(int index)
		{
			((UpdateInfo)Items[index]).ReplaceUpdate(null, false);
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
			OnDataChanged(EventArgs.Empty);
			if (mPairedList != null)
			{
				mPairedList.handleForeignUpdateUnreplacedAt(index);
			}
		}

		/// <summary>
		/// Marks the row for removal instead of dropping it, so row indices stay aligned with the
		/// partner. A removed row can neither match nor differ from the partner's row, so both
		/// flags are cleared.
		/// </summary>
		public void RemoveUpdateAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			info.IsRemoved = true;
			info.HasForeignCounterpart = false;
			info.IsDifferent = false;
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
			OnDataChanged(EventArgs.Empty);
			if (mPairedList != null)
			{
				mPairedList.handleForeignUpdateRemovedAt(index);
			}
		}

		/// <summary>
		/// Recomputes the link to the partner from the partner's row at the same index. The row has
		/// a counterpart when that row is native and the fixed data of the two updates match, and
		/// it is different when their changeable data does not match.
		/// </summary>
		public void UnremoveUpdateAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			info.IsRemoved = false;
			if (mPairedList != null)
			{
				UpdateInfo foreignInfo = (UpdateInfo)mPairedList.Items[index];
				info.HasForeignCounterpart = !foreignInfo.IsForeign && UpdateDirectoryUpdate.UpdatesMatchFixedData(info.Update, foreignInfo.Update);
				info.IsDifferent = info.HasForeignCounterpart && !UpdateDirectoryUpdate.UpdatesMatchChangableData(info.Update, foreignInfo.Update);
			}
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
			OnDataChanged(EventArgs.Empty);
			if (mPairedList != null)
			{
				mPairedList.handleForeignUpdateUnremovedAt(index);
			}
		}

		public bool GetIsUpdateDifferentAt(int index)
		{
			return ((UpdateInfo)Items[index]).IsDifferent;
		}

		public bool GetIsUpdateReplacedAt(int index)
		{
			return ((UpdateInfo)Items[index]).IsReplaced;
		}

		/// <summary>
		/// Foreign rows report false even when IsRemoved is set, because
		/// handleForeignUpdateRemovedAt sets it on them only to mirror the partner's removal.
		/// </summary>
		public bool GetIsUpdateRemovedAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			return !info.IsForeign && info.IsRemoved;
		}

		public bool GetUpdateIsPresentInBothLists(int index)
		{
			return ((UpdateInfo)Items[index]).HasForeignCounterpart;
		}

		/// <summary>
		/// Called by the partner after it replaced its row at index. This row's match flags
		/// described the partner's earlier update, so they are cleared.
		/// </summary>
		private void handleForeignUpdateReplacedAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			info.HasForeignCounterpart = false;
			info.IsDifferent = false;
			Invalidate(GetItemRectangle(index));
		}

		/// <summary>
		/// Called by the partner after it cleared its replacement. It runs the same counterpart and
		/// difference test as UnremoveUpdateAt against the partner's restored row.
		/// </summary>
		private void handleForeignUpdateUnreplacedAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			UpdateInfo foreignInfo = (UpdateInfo)mPairedList.Items[index];
			info.HasForeignCounterpart = !foreignInfo.IsForeign && UpdateDirectoryUpdate.UpdatesMatchFixedData(info.Update, foreignInfo.Update);
			info.IsDifferent = info.HasForeignCounterpart && !UpdateDirectoryUpdate.UpdatesMatchChangableData(info.Update, foreignInfo.Update);
			Invalidate(GetItemRectangle(index));
		}

		/// <summary>
		/// Called by the partner after it marked its row at index as removed. A foreign row here
		/// that had been replaced from the partner is unreplaced first, which reaches the partner
		/// again through UnreplaceUpdateAt, so the branch that follows sees the row's created
		/// origin. Native rows then lose their match flags, and foreign placeholder rows are marked
		/// removed to mirror the partner.
		/// </summary>
		private void handleForeignUpdateRemovedAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			// can't be both replaced and foreign
			if (info.IsReplaced && info.IsForeign)
			{
				UnreplaceUpdateAt(index);
			}
			// can't be both missing from other list and removed from this list
			if (!info.IsForeign)
			{
				info.IsDifferent = false;
				info.HasForeignCounterpart = false;
			}
			else
			{
				info.IsRemoved = true;
			}
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
		}

		/// <summary>
		/// The reverse of handleForeignUpdateRemovedAt: native rows recompute their match against
		/// the partner's row, and foreign rows drop the removed mark.
		/// </summary>
		private void handleForeignUpdateUnremovedAt(int index)
		{
			UpdateInfo info = (UpdateInfo)Items[index];
			if (!info.IsForeign)
			{
				UpdateInfo foreignInfo = (UpdateInfo)mPairedList.Items[index];
				info.HasForeignCounterpart = !foreignInfo.IsForeign && UpdateDirectoryUpdate.UpdatesMatchFixedData(info.Update, foreignInfo.Update);
				info.IsDifferent = info.HasForeignCounterpart && !UpdateDirectoryUpdate.UpdatesMatchChangableData(info.Update, foreignInfo.Update);
			}
			else
			{
				info.IsRemoved = false;
			}
			recalculateHasUpdateForAllItems();
			Invalidate(GetItemRectangle(index));
		}

		/// <summary>
		/// Starts checking the publish user list at the current publish location.
		/// </summary>
		/// <param name="userNameOverride">Username to use instead of what is in the updatefile directory, or null.</param>
		/// <param name="passwordOverride">Password to use instead of what is in the updatefile directory, or null.</param>
		public void StartChecking(string userNameOverride, string passwordOverride)
		{
			// Held for the whole start, so a completion from the checker being replaced cannot run
			// between stopping it and installing the new one.
			lock (mPublishLocationCheckerLock)
			{
				StopChecking();
				// The checker reports from other threads, which reach this one only through the
				// handle: a list started while its form is still making its windows makes it first.
				if (!IsHandleCreated)
					CreateHandle();
				// A null override falls back to the credentials stored with the location. They are
				// kept in fields because the second stage, BeginCheckUpdates, reuses them.
				mUserName = userNameOverride ?? mPublishLocation.GetUserName(null);
				mPassword = passwordOverride ?? mPublishLocation.GetPassword(null);
				// A new checker for each start. Both handlers compare the sender with this field,
				// so results from a stopped checker are ignored.
				mPublishLocationChecker = new UpdateDirectoryChecker();
				mPublishLocationChecker.DownloadDirectorCompleted += mPublishLocationChecker_DownloadDirectorCompleted;
				mPublishLocationChecker.DirectoryUpdateCheckCompleted += mPublishLocationChecker_DirectoryUpdateCheckCompleted;
				createSynchronizedList();
				StatusImage = AnimationDatas.Working;
				StatusText = Resources.UpdateListStatus_CheckingDirectory;
				Error = null;
				// First stage, the directory download; its completion handler starts the
				// per-update checks when the directory belongs to this application and lists
				// updates.
				mPublishLocationChecker.BeginDownloadDirector(mPublishLocation.GetUploadDirectory(mProject), mProject.ApplicationId, mUserName, mPassword, Utilities.UserPreferences.WebProxy, false);
			}
		}

		/// <summary>
		/// Cancels any currently running check of the publish user list.
		/// </summary>
		public void StopChecking()
		{
			lock (mPublishLocationCheckerLock)
			{
				if (mPublishLocationChecker != null)
				{
					// The field is cleared before Cancel, so any completion raised during or after
					// cancelling fails the sender test in the handlers.
					UpdateDirectoryChecker checker = mPublishLocationChecker;
					mPublishLocationChecker = null;
					checker.Cancel();
					checker.DownloadDirectorCompleted -= mPublishLocationChecker_DownloadDirectorCompleted;
					checker.DirectoryUpdateCheckCompleted -= mPublishLocationChecker_DirectoryUpdateCheckCompleted;
					mUserName = null;
					mPassword = null;
					// With no checker, the rebuild keeps none of this list's own rows; rows merged
					// in from a checked partner can remain.
					createSynchronizedList();
					StatusImage = null;
					StatusText = string.Empty;
					Error = null;
				}
			}
		}

		/// <summary>
		/// The location is set to null first, so a handler already queued for the UI thread returns
		/// at its null-location test.
		/// </summary>
		private void clearPublishLocation()
		{
			mPublishLocation = null;
			StopChecking();
		}

		/// <summary>
		/// Runs twice for a completion raised off the UI thread. The first pass, under the lock,
		/// drops results from a checker that is no longer current and posts itself again with
		/// BeginInvoke. The second pass, on the UI thread, handles the result. If the control is
		/// disposed or has lost its handle, the post throws and the result is dropped.
		/// </summary>
		private void mPublishLocationChecker_DownloadDirectorCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// handle threading
			lock (mPublishLocationCheckerLock)
			{
				if (sender != mPublishLocationChecker)
				{
					return;
				}
				try
				{
					if (InvokeRequired)
					{
						BeginInvoke(new AsyncCompletedEventHandler(mPublishLocationChecker_DownloadDirectorCompleted), sender, e);
						return;
					}
				}
				catch (ObjectDisposedException)
				{
					// closed while we were waiting for the UI thread
					return;
				}
				catch (InvalidOperationException)
				{
					// closed while we were waiting for the UI thread
					return;
				}
			}
			// Checked again on the UI thread, because StopChecking or clearPublishLocation may
			// have run while the call was queued.
			lock (mPublishLocationCheckerLock)
			{
				if (mPublishLocationChecker == null || mPublishLocation == null)
				{
					return;
				}

				// see if we got an error
				if (e.Cancelled)
				{
					// A cancelled load clears the rows and the status.
					createSynchronizedList();
					StatusImage = null;
					StatusText = string.Empty;
				}
				else if (e.Error != null)
				{
					// Errors leave the rows as they are and choose one of three statuses: a
					// directory load exception, a credentials error as judged by
					// FileTransferHelper, or any other access failure.
					if (e.Error is UpdateDirectoryLoadException)
					{
						StatusImage = AnimationDatas.Error;
						StatusText = Resources.UpdateListStatus_DirectoryLoadFailed;
						Error = e.Error;
					}
					else if (FileTransferHelper.IsCredentialsError(e.Error))
					{
						StatusImage = AnimationDatas.LoginRequired;
						StatusText = Resources.UpdateListStatus_CredentialsError;
						Error = e.Error;
					}
					else
					{
						StatusImage = AnimationDatas.Error;
						StatusText = Resources.UpdateListStatus_DirectoryAccessFailed;
						Error = e.Error;
					}
				}
				else if (!mPublishLocationChecker.DirectoryIsPresent ||
					(mPublishLocationChecker.Directory.GlobalData.ApplicationId == mApplicationId && mPublishLocationChecker.Directory.Updates.Count == 0))
				{
					// A missing directory, or one for this application with no updates, counts as
					// a successful empty result. The list loses its own rows, the status is
					// cleared and DirectoryCheckCompleted fires, with no per-update checks to
					// follow.
					createSynchronizedList();
					StatusImage = null;
					StatusText = string.Empty;
					Error = null;
					OnDirectoryCheckCompleted(EventArgs.Empty);
				}
				else if (mPublishLocationChecker.Directory.GlobalData.ApplicationId != mApplicationId)
				{
					// A directory that belongs to another application shows an error status
					// without a rebuild, and no update checks start. createSynchronizedList would
					// skip its updates anyway, because of its application id test.
					StatusImage = AnimationDatas.Error;
					StatusText = Resources.UpdateListStatus_OtherProjectFound;
					Error = null;
				}
				else
				{
					// The rows appear now, carrying over earlier states by version.
					// BeginCheckUpdates then reports each update's state through
					// DirectoryUpdateCheckCompleted, and the working image set at start stays
					// until the last report arrives.
					createSynchronizedList();
					mPublishLocationChecker.BeginCheckUpdates(mPublishLocation.GetUploadDirectory(mProject), mProject.ApplicationId, mUserName, mPassword, Utilities.UserPreferences.WebProxy, false);
					OnDirectoryCheckCompleted(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Rebuilds this list's rows, and then the partner's, from both checkers' directories,
		/// while holding this list's lock and the partner's lock together. The partner's rebuild
		/// takes both locks again on the same thread, and its call back into this list stops at the
		/// mCreatingList guard. Items is cleared and refilled with new UpdateInfo objects, so row
		/// indexes held across this call may point at other rows. Only State survives, looked up by
		/// version; replace and remove marks start fresh, and match flags are set by the merge.
		/// </summary>
		private void createSynchronizedList()
		{
			lock (mPublishLocationCheckerLock)
			{
				if (mPairedList != null)
				{
					Monitor.Enter(mPairedList.mPublishLocationCheckerLock);
				}
				try
				{
					// don't enter a "recursive" Update-like loop
					if (mCreatingList)
					{
						return;
					}
					try
					{
						mCreatingList = true;
						// Stops the ListBox from repainting for each added row; EndUpdate sits in
						// the finally so painting resumes even if the rebuild throws.
						BeginUpdate();

						// compile a list of update states that we should honor
						Dictionary<Version, PublishedUpdateState> updateStates = new Dictionary<Version, PublishedUpdateState>();
						// The partner's states go in first and this list's states second, so for a
						// version present in both lists this list's state is kept.
						if (mPairedList != null && mPairedList.Items.Count > 0)
						{
							foreach (UpdateInfo info in mPairedList.Items)
							{
								updateStates[info.Update.Version] = info.State;
							}
						}
						foreach (UpdateInfo info in Items)
						{
							updateStates[info.Update.Version] = info.State;
						}

						// create the new lists
						Items.Clear();
						List<UpdateInfo> updates = new List<UpdateInfo>();
						// only add these if we've completed the check
						if (mPublishLocationChecker != null && mPublishLocationChecker.DirectoryCheckComplete
							&& mPublishLocationChecker.Directory != null && mPublishLocationChecker.Directory.GlobalData.ApplicationId == mApplicationId)
						{
							// Own rows come in directory order. The first always gets
							// CanUpdateFrom true, and each later one gets it only when an earlier
							// directory entry applies to its version (findUpdateHasUpdate).
							for (int i = 0; i < mPublishLocationChecker.Directory.Updates.Count; i++)
							{
								UpdateDirectoryUpdate update = mPublishLocationChecker.Directory.Updates[i];
								UpdateInfo info = new UpdateInfo(update, false, i == 0 || findUpdateHasUpdate(mPublishLocationChecker.Directory, update));
								// use the replaced updates' state if possible
								PublishedUpdateState state;
								if (updateStates.TryGetValue(update.Version, out state))
								{
									info.State = state;
								}
								updates.Add(info);
							}
						}
						// copy the native updates from the paired list, using the same index
						if (mPairedList != null && mPairedList.mPublishLocationChecker != null && mPairedList.mPublishLocationChecker.DirectoryCheckComplete
							&& mPairedList.mPublishLocationChecker.Directory != null && mPairedList.mPublishLocationChecker.Directory.GlobalData.ApplicationId == mApplicationId)
						{
							// try to keep from having to do an O(N^2) loop while remaining robust if the two lists are not perfectly matched
							int nextStartIndex = 0;
							// Each partner update is matched against the rows built so far, by
							// version, scanning from the last match onward. A row with the same
							// version becomes its counterpart; otherwise a foreign row is inserted
							// before the first older row, or at the end. Example with own versions
							// 3, 2, 1 and partner versions 3, 1.5: 3 matches row 0; 1.5 passes 3
							// and 2, meets the older 1 and goes in front of it, giving 3, 2, 1.5
							// (foreign), 1.
							for (int i = 0; i < mPairedList.mPublishLocationChecker.Directory.Updates.Count; i++)
							{
								UpdateDirectoryUpdate update = mPairedList.mPublishLocationChecker.Directory.Updates[i];
								int insertIndex = updates.Count;
								bool foundDupe = false;
								for (int j = nextStartIndex; j < updates.Count; j++)
								{
									if (updates[j].Update.Version < update.Version)
									{
										// insert before the first older update
										insertIndex = j;
										break;
									}
									if (!foundDupe && updates[j].Update.Version == update.Version)
									{
										nextStartIndex = j;
										foundDupe = true;
										// A row with the same version but different fixed data
										// still counts as found, so no foreign row is added for
										// that version; the row simply gets no counterpart, and
										// IsDifferent stays false.
										updates[j].HasForeignCounterpart = UpdateDirectoryUpdate.UpdatesMatchFixedData(updates[j].Update, update);
										if (!updates[j].HasForeignCounterpart)
										{
											break;
										}
										updates[j].IsDifferent = !UpdateDirectoryUpdate.UpdatesMatchChangableData(updates[j].Update, update);
										break;
									}
								}
								if (!foundDupe)
								{
									// Foreign rows start with CanUpdateFrom true, and
									// recalculateHasUpdateForAllItems keeps unreplaced foreign
									// rows at true.
									UpdateInfo info = new UpdateInfo(update, true, true);
									// use the unreplaced updates' state if possible
									PublishedUpdateState state;
									if (updateStates.TryGetValue(update.Version, out state))
									{
										info.State = state;
									}
									updates.Insert(insertIndex, info);
								}
							}
						}

						// finish off the list
						foreach (UpdateInfo info in updates)
						{
							Items.Add(info);
						}

						// recurse into paired list, if necessary
						if (mPairedList != null)
						{
							// The partner repeats the merge from its side; its call back into this
							// list returns at the mCreatingList guard.
							mPairedList.createSynchronizedList();
						}
					}
					finally
					{
						EndUpdate();
						mCreatingList = false;
					}
				}
				finally
				{
					// Released on every path, including the early return at the recursion guard,
					// to balance the Monitor.Enter above.
					if (mPairedList != null)
					{
						Monitor.Exit(mPairedList.mPublishLocationCheckerLock);
					}
				}
			}
		}

		/// <summary>
		/// Recomputes CanUpdateFrom for each row and repaints only the rows whose value changed.
		/// The first row that is native or replaced and not removed is true outright. Every later
		/// such row is true only when an earlier such row applies to its version. Foreign
		/// placeholders and removed rows are always true, so they never show the no-updates icon.
		/// </summary>
		private void recalculateHasUpdateForAllItems()
		{
			bool firstHasUpdateFound = false;
			for (int i = 0; i < Items.Count; i++)
			{
				UpdateInfo info = (UpdateInfo)Items[i];
				bool value;
				if (info.IsNativeOrReplaced && !info.IsRemoved)
				{
					if (firstHasUpdateFound)
					{
						value = findUpdateHasUpdateInList(info.Update);
					}
					else
					{
						value = true;
						firstHasUpdateFound = true;
					}
				}
				else
				{
					value = true;
				}
				if (value != info.CanUpdateFrom)
				{
					info.CanUpdateFrom = value;
					Invalidate(GetItemRectangle(i));
				}
			}
		}

		/// <summary>
		/// Scans rows from the top and stops at the row that holds this exact update object. It
		/// returns true if an earlier row that is native or replaced, and not removed, has an
		/// update that applies to the given version according to VersionUtility. It returns false
		/// otherwise, including when the update is not in the list.
		/// </summary>
		private bool findUpdateHasUpdateInList(UpdateDirectoryUpdate update)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				UpdateInfo info = (UpdateInfo)Items[i];
				// can't update if missing
				if (info.IsNativeOrReplaced && !info.IsRemoved)
				{
					UpdateDirectoryUpdate item = info.Update;
					// can't update if our update is found first
					if (item == update)
					{
						break;
					}
					if (VersionUtility.UpdateAppliesToVersion(item, update.Version))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The same test over the raw directory, used while rows are being built. It looks only at
		/// directory entries ahead of update, with no removed or replaced rows to consider.
		/// </summary>
		private static bool findUpdateHasUpdate(UpdateDirectory directory, UpdateDirectoryUpdate update)
		{
			for (int i = 0; i < directory.Updates.Count; i++)
			{
				UpdateDirectoryUpdate item = directory.Updates[i];
				// can't update if our update is found first
				if (item == update)
				{
					break;
				}
				if (VersionUtility.UpdateAppliesToVersion(item, update.Version))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same two-pass hand-off to the UI thread as the directory handler. On the UI
		/// thread it finds the row showing e.Update by reference and stores the state and error. It
		/// then raises UpdateStateUpdated with the row index and the row's original update, and
		/// lets the partner copy the state to its row for the same update object.
		/// </summary>
		private void mPublishLocationChecker_DirectoryUpdateCheckCompleted(object sender, DirectoryUpdateCheckCompletedEventArgs e)
		{
			// handle threading
			lock (mPublishLocationCheckerLock)
			{
				if (sender != mPublishLocationChecker)
				{
					return;
				}
				try
				{
					if (InvokeRequired)
					{
						BeginInvoke(new EventHandler<DirectoryUpdateCheckCompletedEventArgs>(mPublishLocationChecker_DirectoryUpdateCheckCompleted), sender, e);
						return;
					}
				}
				catch (ObjectDisposedException)
				{
					// closed while we were waiting for the UI thread
					return;
				}
				catch (InvalidOperationException)
				{
					// closed while we were waiting for the UI thread
					return;
				}
			}
			lock (mPublishLocationCheckerLock)
			{
				if (mPublishLocationChecker == null || mPublishLocation == null)
				{
					return;
				}

				// find the update with the same version
				for (int i = 0; i < Items.Count; i++)
				{
					UpdateInfo info = (UpdateInfo)Items[i];
					if (info.Update == e.Update)
					{
						info.State = e.State;
						info.Error = e.Error;
						Invalidate(GetItemRectangle(i));
						OnUpdateStateUpdated(new UpdateStateUpdatedEventArgs(i, info.OriginalUpdate, e.State));
						if (mPairedList != null)
						{
							mPairedList.handleForeignUpdateChecked(e);
						}
						break;
					}
				}

				// if this is the last update, turn off the directory checker status image
				if (e.UpdateIndex == mPublishLocationChecker.Directory.Updates.Count - 1)
				{
					StatusImage = null;
					StatusText = null;
					Error = null;
				}
			}
		}

		/// <summary>
		/// Touches only foreign rows, because native rows here get their state from this list's own
		/// checker. The match is by reference, so it also reaches a row that was replaced with the
		/// partner's update object.
		/// </summary>
		private void handleForeignUpdateChecked(DirectoryUpdateCheckCompletedEventArgs e)
		{
			// check for foreign item
			lock (mPublishLocationCheckerLock)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					UpdateInfo info = (UpdateInfo)Items[i];
					if (info.IsForeign && info.Update == e.Update)
					{
						info.State = e.State;
						Invalidate(GetItemRectangle(i));
						break;
					}
				}
			}
		}

		/// <summary>
		/// After the base handles either of the two message codes tested, the partner scrolls to
		/// the same top row. This happens only when both lists have the same row count and height,
		/// since equal TopIndex values line rows up only then.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 0x115 || m.Msg == 0x20A)
			{
				if (mPairedList != null && mPairedList.Items.Count == Items.Count && mPairedList.Height == Height)
				{
					mPairedList.TopIndex = TopIndex;
				}
			}
		}

		/// <summary>
		/// Copies the selection into the partner after the base has moved it, when both lists have
		/// the same row count.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (mPairedList != null && mPairedList.Items.Count == Items.Count)
			{
				mPairedList.SelectedIndex = SelectedIndex;
			}
		}

		/// <summary>
		/// Setting the partner's index makes the partner's own override set this list's
		/// SelectedIndex to the value it already holds.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// The paired list follows first, so handlers read both selections at the same row.
			if (mPairedList != null && mPairedList.Items.Count == Items.Count)
			{
				mPairedList.SelectedIndex = SelectedIndex;
			}
			base.OnSelectedIndexChanged(e);
		}

		/// <summary>
		/// Hides the tooltip once the pointer leaves the list.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			updateMouseOverIndex(-1);
		}

		/// <summary>
		/// Tracks the row under the pointer for the tooltip. While the left button is held for a
		/// drag-select, the partner's selection follows, and so does its scroll position when the
		/// heights are equal.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			updateMouseOverIndex(IndexFromPoint(e.X, e.Y));
			if (((e.Button & MouseButtons.Left) == MouseButtons.Left) && mPairedList != null && mPairedList.Items.Count == Items.Count)
			{
				mPairedList.SelectedIndex = SelectedIndex;
				if (mPairedList.Height == Height)
				{
					mPairedList.TopIndex = TopIndex;
				}
			}
		}

		/// <summary>
		/// Any index outside the rows, such as the -1 that IndexFromPoint gives off the items,
		/// becomes -1. Nothing happens while the pointer stays on the same row. The text string is
		/// never painted, because mToolTip_Draw draws its own content, so any non-empty string
		/// serves.
		/// </summary>
		private void updateMouseOverIndex(int newIndex)
		{
			if (newIndex < 0 || newIndex >= Items.Count)
			{
				newIndex = -1;
			}
			if (newIndex != mMouseOverIndex)
			{
				mMouseOverIndex = newIndex;
				if (newIndex >= 0)
				{
					// triggers mToolTip.Popup event to update and show the tooltip
					mToolTip.SetToolTip(this, "placeholder");
				}
				else
				{
					// hides the tooltip
					mToolTip.SetToolTip(this, null);
				}
			}
		}

		/// <summary>
		/// Builds a new tree of drawing items for one row. Popup measures one tree and Draw builds
		/// another to paint, so both see the same row and fonts. Foreign placeholder rows get a
		/// faded title and a line about the other location with the partner's icon. Native or
		/// replaced rows stack the title, posted date, state row and test row, and, when paired, a
		/// line on how the row relates to the partner. Rows with CanUpdateFrom false end with the
		/// no-updates line.
		/// </summary>
		private DrawingItem createToolTip(UpdateInfo update)
		{
			Color forecolor;
			if (!update.IsNativeOrReplaced)
			{
				// Blends from the info background toward the info text color by FadedAlpha, 0xB4
				// of 0xFF, about 71 percent of the way.
				forecolor = tweenColor(SystemColors.Info, SystemColors.InfoText, FadedAlpha);
			}
			else
			{
				forecolor = SystemColors.InfoText;
			}
			DrawingItem title = new DrawingText(update.Update.Version.ToString(), mLargeFont, forecolor, true);
			DrawingItem text;
			if (!update.IsNativeOrReplaced)
			{
				string updateAddress;
				Image updateLogo;
				// Without a partner that has a location, the other-location line gets an empty
				// address and no icon.
				if (mPairedList != null && mPairedList.mPublishLocation != null)
				{
					updateAddress = "updates.example";
					updateLogo = mPairedList.ListIdImage;
				}
				else
				{
					updateAddress = string.Empty;
					updateLogo = null;
				}
				DrawingItem image = new DrawingImage(updateLogo, FadedAlpha);
				DrawingItem removed = new DrawingText(string.Format(CultureInfo.CurrentCulture, Resources.UpdateListToolTip_PlaceholderForOtherLocationFormat, updateAddress), Font, forecolor, false);
				DrawingItem sub = new DrawingSequence(DrawingOrientation.Horizontal, image, removed);
				text = new DrawingSequence(DrawingOrientation.Vertical, title, sub);
			}
			else
			{
				DrawingItem date = new DrawingText(string.Format(CultureInfo.CurrentCulture, Resources.UpdateListToolTip_DateTimeFormat, update.Update.PostedDateUtc.ToLocalTime()), Font, forecolor, false);
				Image image;
				int alpha;
				getUpdateImageTransparencyAndGrayscale(update, out image, out alpha);

				DrawingItem stateImage = new DrawingImage(image, alpha);
				DrawingItem status = new DrawingText(getToolTipStateText(update.State, update.Error), Font, forecolor, false);
				DrawingItem stateRow = new DrawingSequence(DrawingOrientation.Horizontal, stateImage, status);

				// A horizontal spacer adds only height, here ToolTipStateSpacer pixels between the
				// date and the state row.
				DrawingItem spacer = new DrawingSpacer(DrawingOrientation.Horizontal, ToolTipStateSpacer);

				DrawingItem test;
				if (update.Update.IsTest)
				{
					DrawingItem testImage = new DrawingImage(TestImage);
					DrawingItem testText = new DrawingText(getTestText(true), mSmallFont, forecolor, false);
					DrawingItem subSpacer = new DrawingSpacer(DrawingOrientation.Horizontal, ToolTipTestSpacer);
					test = new DrawingSequence(DrawingOrientation.Horizontal, subSpacer, testImage, testText);
				}
				else
				{
					// A zero-height spacer stands in for the missing test row, so the vertical
					// sequence keeps the same number of parts.
					test = new DrawingSpacer(DrawingOrientation.Horizontal, 0);
				}

				text = new DrawingSequence(DrawingOrientation.Vertical,
					title,
					date,
					spacer,
					stateRow,
					test);
				// The relation line is chosen in this order: marked for removal, present in both
				// lists (alike or different), copied in from the partner, present only here.
				if (mPairedList != null)
				{
					DrawingItem listInfo;
					if (update.IsRemoved)
					{
						DrawingItem deletedImage = new DrawingImage(DeletedImage);
						DrawingItem deleted = new DrawingText(Resources.UpdateListToolTip_WillRemove, Font, forecolor, false);
						listInfo = new DrawingSequence(DrawingOrientation.Horizontal, deletedImage, deleted);
					}
					else if (update.HasForeignCounterpart)
					{
						if (update.IsDifferent)
						{
							DrawingItem differentImage = new DrawingImage(DifferentImage);
							DrawingItem different = new DrawingText(Resources.UpdateListToolTip_DifferentBetweenLocations, Font, forecolor, false);
							listInfo = new DrawingSequence(DrawingOrientation.Horizontal, differentImage, different);
						}
						else
						{
							listInfo = new DrawingText(Resources.UpdateListToolTip_PresentInBothLocations, Font, forecolor, false);
						}
					}
					else if (update.IsForeign && update.IsReplaced)
					{
						// The vertical spacer of -6 inside the horizontal sequence takes back 6
						// pixels of width, so the changed marker, pushed down 2 pixels, overlaps
						// the right edge of the partner's icon.
						DrawingItem foreignListImage = new DrawingImage(mPairedList.ListIdImage);
						DrawingItem overlayImage = new DrawingSequence(DrawingOrientation.Vertical,
								new DrawingSpacer(DrawingOrientation.Horizontal, 2),
								new DrawingImage(ChangedImage));
						DrawingItem listImage = new DrawingSequence(DrawingOrientation.Horizontal,
							foreignListImage,
							new DrawingSpacer(DrawingOrientation.Vertical, -6),
							overlayImage);
						DrawingItem copied = new DrawingText(Resources.UpdateListToolTip_WillCopy, Font, forecolor, false);
						listInfo = new DrawingSequence(DrawingOrientation.Horizontal, listImage, copied);
					}
					else
					{
						DrawingItem listIdImage = new DrawingImage(mListIdImage);
						DrawingItem message = new DrawingText(Resources.UpdateListToolTip_PresentOnlyHere, Font, forecolor, false);
						listInfo = new DrawingSequence(DrawingOrientation.Horizontal, listIdImage, message);
					}
					// A zero-size spacer; it adds nothing to the measured size.
					DrawingItem listSizer = new DrawingSpacer(DrawingOrientation.Horizontal, 0);
					text = new DrawingSequence(DrawingOrientation.Vertical, text, listInfo, listSizer);
				}
			}
			if (!update.CanUpdateFrom)
			{
				// Unreplaced foreign rows always keep CanUpdateFrom true, so the faded icon here
				// is reached only by rows replaced from the partner.
				int alpha;
				if (update.IsForeign)
				{
					alpha = ForeignAlpha;
				}
				else
				{
					alpha = 0xFF;
				}
				DrawingItem nextUpdateImage = new DrawingImage(HasNoUpdatesImage, alpha);
				DrawingItem noUpdates = new DrawingText(Resources.UpdateListToolTip_HasNoUpdates, Font, forecolor, false);
				DrawingItem nextUpdates = new DrawingSequence(DrawingOrientation.Horizontal, nextUpdateImage, noUpdates);
				text = new DrawingSequence(DrawingOrientation.Vertical, text, nextUpdates);
			}
			return text;
		}

		/// <summary>
		/// Cancels the popup when no valid row is under the pointer. Otherwise it measures the
		/// row's content within 396 pixels of width (ToolTipMaxWidth less a margin on each side)
		/// and the working-area height of the screen, then adds the margins back. Content measuring
		/// 150 by 60 gives a tooltip of 154 by 64. Fonts are refreshed first because the content
		/// uses them.
		/// </summary>
		private void mToolTip_Popup(object sender, PopupEventArgs e)
		{
			recreateFonts(Font);
			if (mMouseOverIndex == -1 || mMouseOverIndex >= Items.Count)
			{
				e.Cancel = true;
				return;
			}
			UpdateInfo info = (UpdateInfo)Items[mMouseOverIndex];
			using (Graphics g = CreateGraphics())
			{
				DrawingItem item = createToolTip(info);
				Size size = item.Measure(g, new Size(ToolTipMaxWidth - 2 * ToolTipImageMargin, Screen.GetWorkingArea(this).Height));
				e.ToolTipSize = new Size(2 * ToolTipImageMargin + size.Width, 2 * ToolTipImageMargin + size.Height);
			}
		}

		/// <summary>
		/// Paints the info background and border, then rebuilds the same content as Popup and draws
		/// it inset by ToolTipImageMargin. The width offered matches the width used when measuring,
		/// so the text wraps the same way.
		/// </summary>
		private void mToolTip_Draw(object sender, DrawToolTipEventArgs e)
		{
			recreateFonts(Font);
			if (mMouseOverIndex == -1)
			{
				return;
			}
			
			e.Graphics.FillRectangle(SystemBrushes.Info, e.Bounds);
			e.DrawBorder();
			
			UpdateInfo info = (UpdateInfo)Items[mMouseOverIndex];
			Rectangle area = new Rectangle(ToolTipImageMargin, ToolTipImageMargin, ToolTipMaxWidth - 2 * ToolTipImageMargin, Screen.GetWorkingArea(this).Height);
			DrawingItem item = createToolTip(info);
			item.Draw(e.Graphics, area);
		}

		private static string getTestText(bool isTest)
		{
			if (isTest)
			{
				return Resources.UpdateListToolTip_IsTest;
			}
			return Resources.UpdateListToolTip_NoTest;
		}

		/// <summary>
		/// The error state shows the exception message through the error format when an exception
		/// was recorded. Any state not tested here falls back to the unknown text.
		/// </summary>
		private static string getToolTipStateText(PublishedUpdateState state, Exception error)
		{
			if (state == PublishedUpdateState.Error)
			{
				if (error != null)
				{
					return string.Format(CultureInfo.CurrentCulture, Resources.UpdateListToolTip_Status_ErrorFormat, error.Message);
				}
				return Resources.UpdateListToolTip_Status_Error;
			}
			if (state == PublishedUpdateState.Good)
			{
				return Resources.UpdateListToolTip_Status_PresentValid;
			}
			if (state == PublishedUpdateState.Invalid)
			{
				return Resources.UpdateListToolTip_Status_PresentInvalid;
			}
			if (state == PublishedUpdateState.Missing)
			{
				return Resources.UpdateListToolTip_Status_Missing;
			}
			return Resources.UpdateListToolTip_Status_Unknown;
		}

		/// <summary>
		/// Row height is twice ItemMargin plus the larger of 16 and the taller of list icon or
		/// version text, plus the date text. Width is LeftMargin plus ItemMargin plus the wider of
		/// the two texts. Example: a 15-pixel version line, a 13-pixel date line and 16-pixel icons
		/// give 4 + max(16, 16 + 13) = 33. The partner's icon counts as well, so each list leaves
		/// room for either icon.
		/// </summary>
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}
			UpdateInfo info = (UpdateInfo)Items[e.Index];

			recreateFonts(Font);
			int width = LeftMargin + ItemMargin;
			int height = 2 * ItemMargin;
			// measure version string
			Size version = TextRenderer.MeasureText(e.Graphics, info.Update.Version.ToString(), Font, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
			// measure date string
			Size date = TextRenderer.MeasureText(e.Graphics,
				info.Update.PostedDateUtc.ToLocalTime().ToString("D", CultureInfo.CurrentCulture),
				mSmallFont, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
			// measure list images
			int listImageHeight;
			if (mListIdImage != null)
			{
				listImageHeight = mListIdImage.Height;
			}
			else
			{
				listImageHeight = 0;
			}
			if (mPairedList != null && mPairedList.mListIdImage != null)
			{
				listImageHeight = Math.Max(listImageHeight, mPairedList.mListIdImage.Height);
			}
			// calculate height
			height += Math.Max(16, Math.Max(listImageHeight, version.Height) + date.Height);
			// calculate width
			width += Math.Max(version.Width, date.Width);
			e.ItemWidth = width;
			e.ItemHeight = height;
		}

		/// <summary>
		/// Draws one row. Foreign placeholders get a hatched background with the no-update text and
		/// nothing else. Other rows get the state icon, a list or annotation icon, the version and
		/// date text, the test overlay and the no-updates icon, all faded by origin and state.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}
			UpdateInfo info = (UpdateInfo)Items[e.Index];

			// draw the background
			using (SolidBrush background = new SolidBrush(e.BackColor))
			{
				e.Graphics.FillRectangle(background, e.Bounds);
			}
			recreateFonts(Font);

			// no update graphic - overridden below
			if (info.IsForeign && !info.IsReplaced)
			{
				// The hatch lines are blended 80/255 and the text 160/255 from the background
				// toward the fore color, so the placeholder reads as muted in any color scheme.
				using (HatchBrush hatch = new HatchBrush(HatchStyle.ForwardDiagonal, tweenColor(e.BackColor, e.ForeColor, 80), e.BackColor))
				{
					e.Graphics.FillRectangle(hatch, e.Bounds);
				}
				TextRenderer.DrawText(e.Graphics, Resources.UpdateDirectoryList_NoUpdate, mLargeFont, e.Bounds, tweenColor(e.BackColor, e.ForeColor, 160), e.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				return;
			}

			// draw main status image
			Image updateImage;
			int updateImageAlpha;
			getUpdateImageTransparencyAndGrayscale(info, out updateImage, out updateImageAlpha);
			drawUpdateImage(e.Graphics, updateImage, updateImageAlpha, e.Bounds.X + ItemMargin, e.Bounds.Y + ItemMargin);

			// draw list/update icon
			int ySubOffset = e.Bounds.Y;
			// Chooses the icon drawn beside the state icon. Removed rows get the deleted marker
			// when paired, and native rows get this list's icon or the different marker. A row
			// that exactly matches the partner draws no icon but keeps its text shifted as if it
			// had one (listImageAlreadySet). Foreign rows get the partner's icon, drawn at
			// LeftMargin with the changed marker offset over it when the row was replaced.
			bool listImageAlreadySet = false;
			int imageXOffset;
			Image listImage;
			if (info.IsRemoved && mPairedList != null)
			{
				listImage = DeletedImage;
				ySubOffset += ItemMargin + 1;
				imageXOffset = LeftMargin + ItemMargin;
			}
			else if (!info.IsForeign)
			{
				listImage = mListIdImage;
				if (info.HasForeignCounterpart)
				{
					if (info.IsDifferent)
					{
						listImage = DifferentImage;
						imageXOffset = LeftMargin + ItemMargin;
						ySubOffset += ItemMargin;
					}
					else
					{
						listImageAlreadySet = true;
						imageXOffset = 0;
						listImage = null;
					}
				}
				else
				{
					imageXOffset = LeftMargin + LineMargin;
				}
			}
			else
			{
				if (info.IsReplaced)
				{
					listImage = ChangedImage;
					drawUpdateImage(e.Graphics, mPairedList.ListIdImage, updateImageAlpha, LeftMargin, e.Bounds.Y);
					imageXOffset = LeftMargin + 10;
					ySubOffset += ItemMargin;
				}
				else
				{
					listImage = mPairedList.ListIdImage;
					imageXOffset = LeftMargin;
				}
			}
			// Text moves right by LeftMargin plus 2 * ItemMargin, 24 pixels, whenever an icon was
			// drawn or reserved; otherwise it starts right after LeftMargin.
			int textXOffset;
			if (listImage != null || listImageAlreadySet)
			{
				textXOffset = LeftMargin + 2 * ItemMargin;
				if (listImage != null)
				{
					drawUpdateImage(e.Graphics, listImage, updateImageAlpha, imageXOffset, ySubOffset);
				}
			}
			else
			{
				textXOffset = 0;
			}

			// select colors and fonts
			Color versionForeColor;
			Color dateForeColor;
			// Foreign rows, and rows whose state is unknown or error, are blended toward the
			// background, and foreign rows in those states the most. The date always gets three
			// fifths of the version's blend, so a checked native row shows the full fore color for
			// its version and 153/255 for its date.
			if (!info.IsNativeOrReplaced)
			{
				if (info.State == PublishedUpdateState.Unknown || info.State == PublishedUpdateState.Error)
				{
					versionForeColor = tweenColor(e.BackColor, e.ForeColor, FadedForeignAlpha);
					dateForeColor = tweenColor(e.BackColor, e.ForeColor, 3 * FadedForeignAlpha / 5);
				}
				else
				{
					versionForeColor = tweenColor(e.BackColor, e.ForeColor, ForeignAlpha);
					dateForeColor = tweenColor(e.BackColor, e.ForeColor, 3 * ForeignAlpha / 5);
				}
			}
			else
			{
				if (info.State == PublishedUpdateState.Unknown || info.State == PublishedUpdateState.Error)
				{
					versionForeColor = tweenColor(e.BackColor, e.ForeColor, FadedAlpha);
					dateForeColor = tweenColor(e.BackColor, e.ForeColor, 3 * FadedAlpha / 5);
				}
				else
				{
					versionForeColor = e.ForeColor;
					dateForeColor = tweenColor(e.BackColor, e.ForeColor, 3 * 0xFF / 5);
				}
			}

			// draw test overlay, if any
			if (info.Update.IsTest)
			{
				// A 21 by 10 pixel region of the test image is drawn at the row's bottom-left, 11
				// pixels above the bottom, and faded to ForeignAlpha for foreign rows.
				if (info.IsForeign)
				{
					using (ImageAttributes attrs = new ImageAttributes())
					{
						attrs.SetColorMatrix(getAlphaMatrix(ForeignAlpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						e.Graphics.DrawImage(TestImage, new Rectangle(e.Bounds.X, e.Bounds.Bottom - 11, 21, 10), 0, 0, 21, 10, GraphicsUnit.Pixel, attrs);
					}
				}
				else
				{
					e.Graphics.DrawImage(TestImage, new Rectangle(e.Bounds.X, e.Bounds.Bottom - 11, 21, 10), 0, 0, 21, 10, GraphicsUnit.Pixel);
				}
			}

			// calculate right margin
			int rightMarginBottom;
			// The text has to stop short of both right-side icons: the no-updates icon (16 plus
			// ItemMargin when shown) and the removed, replaced or different marker (its width plus
			// ItemMargin). Whichever needs more room sets the margin.
			if (info.CanUpdateFrom)
			{
				rightMarginBottom = ItemMargin;
			}
			else
			{
				rightMarginBottom = 16 + ItemMargin;
			}
			int rightMarginTop;
			if (info.IsRemoved)
			{
				rightMarginTop = DeletedImage.Width + ItemMargin;
			}
			else if (info.IsReplaced)
			{
				rightMarginTop = ChangedImage.Width + ItemMargin;
			}
			else if (info.IsDifferent)
			{
				rightMarginTop = DifferentImage.Width + ItemMargin;
			}
			else
			{
				rightMarginTop = ItemMargin;
			}
			int rightMargin = Math.Max(rightMarginBottom, rightMarginTop);

			// calculate sizes
			Size versionSize = TextRenderer.MeasureText(e.Graphics, "A", e.Font);
			if (listImage != null)
			{
				versionSize.Height = Math.Max(16, versionSize.Height);
			}
			Size dateSize = TextRenderer.MeasureText(e.Graphics, "A", mSmallFont);
			
			// draw version
			TextRenderer.DrawText(e.Graphics, info.Update.Version.ToString(), e.Font, new Rectangle(e.Bounds.X + LeftMargin + textXOffset, e.Bounds.Y + ItemMargin, e.Bounds.Width - LeftMargin - rightMargin - textXOffset, versionSize.Height), versionForeColor, e.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			
			// draw posted date
			TextRenderer.DrawText(e.Graphics, info.Update.PostedDateUtc.ToLocalTime().ToString("D", CultureInfo.CurrentCulture), mSmallFont, new Rectangle(e.Bounds.X + LeftMargin + textXOffset, e.Bounds.Y + ItemMargin + versionSize.Height, e.Bounds.Width - LeftMargin - rightMargin, dateSize.Height), dateForeColor, e.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
			
			// draw no-more-updates icon
			if (!info.CanUpdateFrom)
			{
				// Drawn as a 16 by 16 image, rightMarginBottom pixels in from the right edge, and
				// faded for rows replaced from the partner.
				if (info.IsForeign)
				{
					using (ImageAttributes attrs = new ImageAttributes())
					{
						attrs.SetColorMatrix(getAlphaMatrix(ForeignAlpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						e.Graphics.DrawImage(HasNoUpdatesImage, new Rectangle(e.Bounds.Right - rightMarginBottom, e.Bounds.Y + ItemMargin, 16, 16), 0, 0, 16, 16, GraphicsUnit.Pixel, attrs);
					}
				}
				else
				{
					e.Graphics.DrawImage(HasNoUpdatesImage, new Rectangle(e.Bounds.Right - rightMarginBottom, e.Bounds.Y + ItemMargin, 16, 16), 0, 0, 16, 16, GraphicsUnit.Pixel);
				}
			}
			// The removed marker goes at the bottom-right only when unpaired, since with a partner
			// it already took the list-icon spot. The changed marker appears here only for native
			// replacements; foreign ones carry it over the partner's icon.
			if (info.IsRemoved && mPairedList == null)
			{
				drawUpdateImage(e.Graphics, DeletedImage, updateImageAlpha, e.Bounds.Right - rightMarginTop, e.Bounds.Bottom - DeletedImage.Height);
			}
			else if (info.IsReplaced)
			{
				if (!info.IsForeign)
				{
					drawUpdateImage(e.Graphics, ChangedImage, updateImageAlpha, e.Bounds.Right - rightMarginTop, e.Bounds.Bottom - ChangedImage.Height);
				}
			}
		}

		/// <summary>
		/// A null image draws nothing. Full opacity draws directly; anything lower goes through an
		/// alpha color matrix at the image's natural size.
		/// </summary>
		private static void drawUpdateImage(Graphics g, Image updateImage, int updateImageAlpha, int x, int y)
		{
			if (updateImage != null)
			{
				if (updateImageAlpha < 0xFF)
				{
					using (ImageAttributes attrs = new ImageAttributes())
					{
						attrs.SetColorMatrix(getAlphaMatrix(updateImageAlpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						g.DrawImage(updateImage, new Rectangle(x, y, updateImage.Width, updateImage.Height), 0, 0, updateImage.Width, updateImage.Height, GraphicsUnit.Pixel, attrs);
					}
				}
				else
				{
					g.DrawImage(updateImage, x, y, updateImage.Width, updateImage.Height);
				}
			}
		}
		
		/// <summary>
		/// Maps state to icon and opacity: good, missing and invalid get their own icons, error
		/// gets the gray error icon, and any other state gets no icon. Native or replaced rows draw
		/// at full opacity, except error at FadedAlpha. Foreign placeholders draw at ForeignAlpha,
		/// except error at FadedForeignAlpha. OnDrawItem also uses the returned alpha for the list
		/// icon.
		/// </summary>
		private static void getUpdateImageTransparencyAndGrayscale(UpdateInfo info, out Image updateImage, out int updateImageAlpha)
		{
			if (!info.IsNativeOrReplaced)
			{
				if (info.State == PublishedUpdateState.Good)
				{
					updateImage = ValidImage;
					updateImageAlpha = ForeignAlpha;
				}
				else if (info.State == PublishedUpdateState.Missing)
				{
					updateImage = MissingImage;
					updateImageAlpha = ForeignAlpha;
				}
				else if (info.State == PublishedUpdateState.Invalid)
				{
					updateImage = InvalidImage;
					updateImageAlpha = ForeignAlpha;
				}
				else if (info.State == PublishedUpdateState.Error)
				{
					updateImage = GrayErrorImage;
					updateImageAlpha = FadedForeignAlpha;
				}
				else
				{
					updateImage = null;
					updateImageAlpha = ForeignAlpha;
				}
			}
			else
			{
				if (info.State == PublishedUpdateState.Good)
				{
					updateImage = ValidImage;
					updateImageAlpha = 0xFF;
				}
				else if (info.State == PublishedUpdateState.Missing)
				{
					updateImage = MissingImage;
					updateImageAlpha = 0xFF;
				}
				else if (info.State == PublishedUpdateState.Invalid)
				{
					updateImage = InvalidImage;
					updateImageAlpha = 0xFF;
				}
				else if (info.State == PublishedUpdateState.Error)
				{
					updateImage = GrayErrorImage;
					updateImageAlpha = FadedAlpha;
				}
				else
				{
					updateImage = null;
					updateImageAlpha = 0xFF;
				}
			}
		}

		/// <summary>
		/// Loaded once from resources and shared by every instance; nothing in this class disposes
		/// them.
		/// </summary>
		private static readonly Image ValidImage = Resources.UpdateStatusValid;
		private static readonly Image InvalidImage = Resources.UpdateStatusInvalid;
		private static readonly Image MissingImage = Resources.UpdateStatusMissing;
		private static readonly Image GrayErrorImage = Resources.ErrorGray;
		private static readonly Image TestImage = Resources.TestAnnotation;
		private static readonly Image HasNoUpdatesImage = Resources.NoUp;
		private static readonly Image ChangedImage = Resources.NewAnnotation;
		private static readonly Image DifferentImage = Resources.ChangedImage;
		private static readonly Image DeletedImage = Resources.DeleteAnnotation;

		private const int ToolTipMaxWidth = 400;
		private const int ToolTipImageMargin = 2;
		private const int ToolTipMargin = 2;
		private const int ToolTipStateSpacer = 6;
		private const int ToolTipTestSpacer = 4;
		private const int ItemMargin = 2;
		private const int LineMargin = 0;
		private const int LeftMargin = 20;

		/// <summary>
		/// Opacity levels on a 0 to 255 scale, used both as image alpha and as tweenColor blend
		/// amounts: 0xB4 is about 71 percent, 0x8C about 55 and 0x64 about 39.
		/// </summary>
		private const int FadedAlpha = 0xB4;
		private const int ForeignAlpha = 0x8C;
		private const int FadedForeignAlpha = 0x64;
		private const int NoTestAlpha = 0x32;
		private const int NoTestForeignAlpha = 0x28;

		/// <summary>
		/// Shared by all instances. They are created on first use, and every call overwrites the
		/// alpha cell.
		/// </summary>
		private static ColorMatrix mAlphaMatrix;
		private static ColorMatrix mGrayscaleMatrix;
		private Guid mApplicationId;
		private UpdateProject mProject;
		private PublishLocation mPublishLocation;
		private UpdateDirectoryChecker mPublishLocationChecker;
		private string mUserName;
		private string mPassword;
		/// <summary>
		/// Guards the checker field and list rebuilds. The partner takes this same object in
		/// createSynchronizedList, so a partner's rebuild and this list's callbacks cannot run at
		/// the same time.
		/// </summary>
		private object mPublishLocationCheckerLock;
		private UpdateDirectoryList mPairedList;
		/// <summary>
		/// Set during a rebuild, so the partner's nested rebuild does not start this one again.
		/// </summary>
		private bool mCreatingList;
		private bool mShowDifferentUpdates;
		/// <summary>
		/// The control Font for which the small and large fonts were last made; recreateFonts
		/// compares against it by reference.
		/// </summary>
		private Font mFont;
		private Font mSmallFont;
		private Font mLargeFont;
		private AnimationData<Image> mStatusImage;
		private string mStatusText;
		private Exception mError;
		private Image mListIdImage;
		private ToolTip mToolTip;
		/// <summary>
		/// The row under the pointer for the tooltip, or -1.
		/// </summary>
		private int mMouseOverIndex;

		/// <summary>
		/// One row's data: the update loaded for this list (or the partner's update, for foreign
		/// placeholders), an optional replacement with its own origin, the checked state and error,
		/// and flags for removal and for how the row relates to the partner's row at the same
		/// index.
		/// </summary>
		private class UpdateInfo
		{
			private UpdateDirectoryUpdate mUpdate;
			private UpdateDirectoryUpdate mNewUpdate;
			private PublishedUpdateState mState;
			private bool mIsForeign;
			private bool mIsDifferent;
			private bool mIsRemoved;
			private Exception mError;

			/// <summary>
			/// hasUpdate seeds CanUpdateFrom, and recalculateHasUpdateForAllItems may change it
			/// later.
			/// </summary>
			public UpdateInfo(UpdateDirectoryUpdate update, bool isForeign, bool hasUpdate)
			{
				mUpdate = update;
				mIsForeign = isForeign;
				mCanUpdateFrom = hasUpdate;
			}

			/// <summary>Get the update to be used for this list entry.  This is the replaced update if there is one, else the native update.</summary>
			public UpdateDirectoryUpdate Update
			{
				get
				{
					return mNewUpdate ?? mUpdate;
				}
			}

			/// <summary>Get the update from this list's version of the directory.  This may not be the same as Update.</summary>
			public UpdateDirectoryUpdate OriginalUpdate
			{
				get
				{
					return mUpdate;
				}
			}

			public PublishedUpdateState State
			{
				get
				{
					return mState;
				}
				set
				{
					mState = value;
				}
			}

			/// <summary>Returns whether the update is native or has been replaced.</summary>
			public bool IsNativeOrReplaced
			{
				get
				{
					// A replaced row counts here even when the replacement came from the partner,
					// in which case IsForeign is still true.
					return !mIsForeign || mNewUpdate != null;
				}
			}

			/// <summary>Returns whether the update in use comes from the paired list.</summary>
			public bool IsForeign
			{
				get
				{
					// While a replacement exists this follows the replacement's origin;
					// ReplaceUpdate(null, ...) therefore brings back the origin the row was
					// created with.
					if (mNewUpdate != null)
					{
						return mNewUpdateIsForeign;
					}
					return mIsForeign;
				}
			}

			/// <summary>Gets or sets whether the update, when both foreign and non-foreign, differs.</summary>
			public bool IsDifferent
			{
				get
				{
					// Reads false whenever the update in use is foreign, whatever was stored, so a
					// row replaced from the partner hides an earlier difference until it is
					// unreplaced.
					return !IsForeign && mIsDifferent;
				}
				set
				{
					mIsDifferent = value;
				}
			}

			public bool HasForeignCounterpart
			{
				get
				{
					// Masked by IsForeign in the same way as IsDifferent.
					return !IsForeign && mHasForeignCounterpart;
				}
				set
				{
					mHasForeignCounterpart = value;
				}
			}

			public Exception Error
			{
				get
				{
					return mError;
				}
				set
				{
					mError = value;
				}
			}

			private bool mCanUpdateFrom;
			/// <summary>Gets or sets whether there are any more updates after this one, taking into account other foreign updates that could be posted.</summary>
			public bool CanUpdateFrom
			{
				get
				{
					return mCanUpdateFrom;
				}
				set
				{
					mCanUpdateFrom = value;
				}
			}

			private bool mNewUpdateIsForeign;

			/// <summary>Returns whether the update has been replaced.</summary>
			public bool IsReplaced
			{
				get
				{
					return mNewUpdate != null;
				}
			}

			private bool mHasForeignCounterpart;

			/// <summary>Gets or sets whether the update has been removed from the publish location.</summary>
			public bool IsRemoved
			{
				get
				{
					return mIsRemoved;
				}
				set
				{
					mIsRemoved = value;
				}
			}

			/// <summary>
			/// Passing null removes the replacement. Every call also clears the removed mark.
			/// </summary>
			public void ReplaceUpdate(UpdateDirectoryUpdate newUpdate, bool isForeign)
			{
				mNewUpdate = newUpdate;
				mNewUpdateIsForeign = isForeign;
				mIsRemoved = false;
			}
		}

		private enum DrawingOrientation
		{
			Vertical, Horizontal
		}

		/// <summary>
		/// Tooltip layout parts. Measure has to report the size that Draw will use, because
		/// DrawingSequence places each child by its measured size.
		/// </summary>
		private abstract class DrawingItem
		{
			/// <summary>Determines the size of the item that would be drawn with the given graphics object with the given maxmimum size requirements.</summary>
			/// <param name="g">The graphics object that will be use for drawing.</param>
			/// <param name="maximumSize">The maximum size the item may be drawn in.</param>
			public abstract Size Measure(Graphics g, Size maximumSize);

			/// <summary>Draws the item on the given graphics object within the given boundaries.</summary>
			/// <param name="g">The graphics object onto which the item should be drawn.</param>
			/// <param name="bounds">The bounds within which the item should be drawn.</param>
			public abstract void Draw(Graphics g, Rectangle bounds);
		}

		/// <summary>
		/// Draws nothing. A Horizontal spacer adds only height and a Vertical one only width, each
		/// capped by the space offered; negative lengths pass the cap and pull the next item back.
		/// </summary>
		private class DrawingSpacer : DrawingItem
		{
			private DrawingOrientation mType;
			private int mLength;

			public DrawingSpacer(DrawingOrientation type, int length)
			{
				mType = type;
				mLength = length;
			}

			public override Size Measure(Graphics g, Size maximumSize)
			{
				if (mType == DrawingOrientation.Horizontal)
				{
					return new Size(0, Math.Min(maximumSize.Height, mLength));
				}
				return new Size(Math.Min(maximumSize.Width, mLength), 0);
			}

			public override void Draw(Graphics g, Rectangle bounds)
			{
			}
		}

		private class DrawingText : DrawingItem
		{
			private string mText;
			private Font mFont;
			private Color mColor;
			private TextFormatFlags mFormatFlags;

			/// <summary>
			/// Single-line text is cut with an ellipsis at the end; otherwise it wraps at word
			/// breaks within the width offered. NoPrefix keeps an ampersand as a literal character.
			/// </summary>
			public DrawingText(string text, Font font, Color color, bool singleLine)
			{
				mText = text;
				mFont = font;
				mColor = color;
				if (singleLine)
				{
					mFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
				}
				else
				{
					mFormatFlags = TextFormatFlags.WordBreak;
				}
				mFormatFlags |= TextFormatFlags.NoPrefix;
			}

			public override Size Measure(Graphics g, Size maximumSize)
			{
				return TextRenderer.MeasureText(g, mText, mFont, maximumSize, mFormatFlags);
			}

			public override void Draw(Graphics g, Rectangle bounds)
			{
				TextRenderer.DrawText(g, mText, mFont, bounds, mColor, Color.Transparent, mFormatFlags);
			}
		}

		/// <summary>
		/// Reports the image's natural size whatever space is offered, and an empty size for a null
		/// image; the default alpha of 255 draws directly.
		/// </summary>
		private class DrawingImage : DrawingItem
		{
			private Image mImage;
			private int mAlpha;

			public DrawingImage(Image image) : this(image, 255)
			{
			}

			public DrawingImage(Image image, int alpha)
			{
				mImage = image;
				mAlpha = alpha;
			}

			public override Size Measure(Graphics g, Size maximumSize)
			{
				if (mImage != null)
				{
					return mImage.Size;
				}
				return Size.Empty;
			}

			public override void Draw(Graphics g, Rectangle bounds)
			{
				if (mImage != null)
				{
					if (mAlpha == 0xFF)
					{
						g.DrawImage(mImage, bounds.X, bounds.Y, mImage.Width, mImage.Height);
					}
					else
					{
						using (ImageAttributes attrs = new ImageAttributes())
						{
							attrs.SetColorMatrix(getAlphaMatrix(mAlpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
							g.DrawImage(mImage, new Rectangle(bounds.X, bounds.Y, mImage.Width, mImage.Height), 0, 0, mImage.Width, mImage.Height, GraphicsUnit.Pixel, attrs);
						}
					}
				}
			}
		}

		/// <summary>
		/// Lays children end to end. Along its direction the sizes add up and the space offered
		/// shrinks by each child; across it the largest child wins. Example, horizontal and 396
		/// wide: a 16 by 16 icon and then text measuring 100 by 15 in the remaining 380 give 116 by
		/// 16. Draw measures each child again against the space left before placing it. A null
		/// params array becomes empty.
		/// </summary>
		private class DrawingSequence : DrawingItem
		{
			private DrawingOrientation mType;
			private DrawingItem[] mAreas;
			private static readonly DrawingItem[] EmptyAreas = new DrawingItem[0];

			public DrawingSequence(DrawingOrientation type, params DrawingItem[] areas)
			{
				mType = type;
				mAreas = areas ?? EmptyAreas;
			}

			public override Size Measure(Graphics g, Size maximumSize)
			{
				int width = 0;
				int height = 0;
				int maxWidth = 0;
				int maxHeight = 0;
				Size maxLeft = maximumSize;
				for (int i = 0; i < mAreas.Length; i++)
				{
					Size sub = mAreas[i].Measure(g, maxLeft);
					if (mType == DrawingOrientation.Horizontal)
					{
						maxLeft.Width -= sub.Width;
					}
					else
					{
						maxLeft.Height -= sub.Height;
					}
					width += sub.Width;
					height += sub.Height;
					maxWidth = Math.Max(maxWidth, sub.Width);
					maxHeight = Math.Max(maxHeight, sub.Height);
				}
				if (mType == DrawingOrientation.Horizontal)
				{
					return new Size(width, maxHeight);
				}
				return new Size(maxWidth, height);
			}

			public override void Draw(Graphics g, Rectangle bounds)
			{
				Rectangle left = bounds;
				for (int i = 0; i < mAreas.Length; i++)
				{
					Size sub = mAreas[i].Measure(g, left.Size);
					mAreas[i].Draw(g, left);
					if (mType == DrawingOrientation.Horizontal)
					{
						left.X += sub.Width;
						left.Width -= sub.Width;
					}
					else
					{
						left.Y += sub.Height;
						left.Height -= sub.Height;
					}
				}
			}
		}

		#region Utility Methods

		/// <summary>
		/// Blends each RGB channel from background toward color by amount/255 and clamps to 0 to
		/// 255; the result is fully opaque. White toward black at 0xB4 gives 255 + (0 - 255) * 180
		/// / 255 = 75 per channel.
		/// </summary>
		private static Color tweenColor(Color background, Color color, int amount)
		{
			return Color.FromArgb((byte)Math.Min(0xFF, Math.Max(0, background.R + (color.R - background.R) * amount / 0xFF)),
				(byte)Math.Min(0xFF, Math.Max(0, background.G + (color.G - background.G) * amount / 0xFF)),
				(byte)Math.Min(0xFF, Math.Max(0, background.B + (color.B - background.B) * amount / 0xFF)));
		}
		
		/// <summary>
		/// An identity matrix with the alpha scale set to alpha/255, so 0x8C gives about 0.549. One
		/// matrix object is shared and rewritten by every call, and each caller passes it to
		/// SetColorMatrix right after getting it.
		/// </summary>
		private static ColorMatrix getAlphaMatrix(int alpha)
		{
			float alphaValue = alpha / (float)0xFF;
			if (mAlphaMatrix == null)
			{
				mAlphaMatrix = new ColorMatrix(new float[][]
				{
					new float[] { 1, 0, 0, 0, 0},
					new float[] { 0, 1, 0, 0, 0},
					new float[] { 0, 0, 1, 0, 0},
					new float[] { 0, 0, 0, 1, 0},
					new float[] { 0, 0, 0, 0, 1},
				});
			}
			mAlphaMatrix[3, 3] = alphaValue;
			return mAlphaMatrix;
		}

		/// <summary>
		/// The same shape, but every output color channel is 0.30 R + 0.59 G + 0.11 B of the input,
		/// which turns the image gray; the alpha scale is set the same way.
		/// </summary>
		private static ColorMatrix getGrayscaleMatrix(int alpha)
		{
			float alphaValue = alpha / (float)0xFF;
			if (mGrayscaleMatrix == null)
			{
				mGrayscaleMatrix = new ColorMatrix(new float[][]
				{
					new float[] { 0.30F, 0.30F, 0.30F, 0, 0},
					new float[] { 0.59F, 0.59F, 0.59F, 0, 0},
					new float[] { 0.11F, 0.11F, 0.11F, 0, 0},
					new float[] {    0F,    0F,    0F, 1, 0},
					new float[] {    0F,    0F,    0F, 0, 1},
				});
			}
			mGrayscaleMatrix[3, 3] = alphaValue;
			return mGrayscaleMatrix;
		}

		/// <summary>
		/// Rebuilds the two derived fonts only when the control's Font reference has changed, or on
		/// first use, and disposes the old ones. A 9-point font gives an 8-point italic small font
		/// and a 10-point bold large font.
		/// </summary>
		private void recreateFonts(Font font)
		{
			if (Font != mFont)
			{
				mFont = Font;
				if (mSmallFont != null)
				{
					mSmallFont.Dispose();
				}
				if (mLargeFont != null)
				{
					mLargeFont.Dispose();
				}
				mSmallFont = new Font(font.FontFamily, (float)(font.Size - 1.0), FontStyle.Italic);
				mLargeFont = new Font(font.FontFamily, (float)(font.Size + 1.0), FontStyle.Bold);
			}
		}

		#endregion

		#region Events

		/// <summary>The StatusImageChanged event key.</summary>
		private static readonly object StatusImageChangedEvent = new object();
		/// <summary>The StatusTextChanged event key.</summary>
		private static readonly object StatusTextChangedEvent = new object();
		/// <summary>The ErrorChanged event key.</summary>
		private static readonly object ErrorChangedEvent = new object();
		/// <summary>The DirectoryCheckCompleted event key.</summary>
		private static readonly object DirectoryCheckCompletedEvent = new object();
		/// <summary>The UpdateStateUpdated event key.</summary>
		private static readonly object UpdateStateUpdatedEvent = new object();
		/// <summary>The DataChanged event key.</summary>
		private static readonly object DataChangedEvent = new object();

		/// <summary>Raises the <see cref="StatusImageChanged"/> event.</summary>
		/// <param name="e">The <see cref="EventArgs"/> describing the event.</param>
		protected virtual void OnStatusImageChanged(EventArgs e)
		{
			// Handlers are kept in the control's Events list under a static key object, so a
			// control with no subscribers stores nothing for the event.
			EventHandler eventHandler = (EventHandler)Events[StatusImageChangedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}
		
		/// <summary>Raises the <see cref="StatusTextChanged"/> event.</summary>
		/// <param name="e">The <see cref="EventArgs"/> describing the event.</param>
		protected virtual void OnStatusTextChanged(EventArgs e)
		{
			EventHandler eventHandler = (EventHandler)Events[StatusTextChangedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}
		
		/// <summary>Raises the <see cref="ErrorChanged"/> event.</summary>
		/// <param name="e">The <see cref="EventArgs"/> describing the event.</param>
		protected virtual void OnErrorChanged(EventArgs e)
		{
			EventHandler eventHandler = (EventHandler)Events[ErrorChangedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}
		
		/// <summary>Raises the <see cref="DirectoryCheckCompleted"/> event.</summary>
		/// <param name="e">The <see cref="EventArgs"/> describing the event.</param>
		protected virtual void OnDirectoryCheckCompleted(EventArgs e)
		{
			// Raised after a successful directory load, either when there is nothing to check or
			// just as the per-update checks begin. It is not raised after errors, cancellation or
			// a directory that belongs to another application.
			EventHandler eventHandler = (EventHandler)Events[DirectoryCheckCompletedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}
		
		/// <summary>Raises the <see cref="UpdateStateUpdated"/> event.</summary>
		/// <param name="e">The <see cref="UpdateStateUpdatedEventArgs"/> describing the event.</param>
		protected virtual void OnUpdateStateUpdated(UpdateStateUpdatedEventArgs e)
		{
			// Raised on the UI thread from the update-check handler, with the row index at that
			// moment and the row's original update.
			EventHandler<UpdateStateUpdatedEventArgs> eventHandler = (EventHandler<UpdateStateUpdatedEventArgs>)Events[UpdateStateUpdatedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}
		
		/// <summary>Raises the <see cref="DataChanged"/> event.</summary>
		/// <param name="e">The <see cref="EventArgs"/> describing the event.</param>
		protected virtual void OnDataChanged(EventArgs e)
		{
			// Raised by replace, unreplace, remove and unremove on the list they were called on;
			// the partner's handle methods repaint but do not raise it themselves.
			EventHandler eventHandler = (EventHandler)Events[DataChangedEvent];
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		/// <summary>Raised when the value of <see cref="StatusImage"/> changes.</summary>
		public event EventHandler StatusImageChanged
		{
			add
			{
				// Add and remove go straight to the shared Events list; a delegate added twice
				// runs twice.
				Events.AddHandler(StatusImageChangedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(StatusImageChangedEvent, value);
			}
		}

		/// <summary>Raised when the value of <see cref="StatusText"/> changes.</summary>
		public event EventHandler StatusTextChanged
		{
			add
			{
				Events.AddHandler(StatusTextChangedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(StatusTextChangedEvent, value);
			}
		}

		/// <summary>Raised when the value of <see cref="Error"/> changes.</summary>
		public event EventHandler ErrorChanged
		{
			add
			{
				Events.AddHandler(ErrorChangedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(ErrorChangedEvent, value);
			}
		}

		/// <summary>Raised when a directory check is completed.</summary>
		public event EventHandler DirectoryCheckCompleted
		{
			add
			{
				Events.AddHandler(DirectoryCheckCompletedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(DirectoryCheckCompletedEvent, value);
			}
		}

		/// <summary>Raised when the state of an update is updated.</summary>
		public event EventHandler<UpdateStateUpdatedEventArgs> UpdateStateUpdated
		{
			add
			{
				Events.AddHandler(UpdateStateUpdatedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(UpdateStateUpdatedEvent, value);
			}
		}

		/// <summary>Raised when the data in the update list has been changed.</summary>
		public event EventHandler DataChanged
		{
			add
			{
				Events.AddHandler(DataChangedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(DataChangedEvent, value);
			}
		}

		#endregion
	}
}
