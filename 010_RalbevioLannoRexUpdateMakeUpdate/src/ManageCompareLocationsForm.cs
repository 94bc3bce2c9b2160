/*
 * Compares the updates published at two locations side by side, lets the user edit either list,
 * and publishes those edits back to both locations. Each UpdateDirectoryList checks its directory
 * in the background. The form listens to the lists' status, error and completion events, shows a
 * login or repair panel when a check fails, and enables the edit buttons only after both checks
 * finish. Edits stay in the lists until publish turns each removed or replaced row into
 * BackgroundTask objects, which one BackgroundTasksForm runs over a shared properties dictionary.
 * A download task stores each director under "DirectorA" or "DirectorB", edit tasks change it and
 * record version lists, and PublishChangesTask uploads archives, then the director, then
 * deletions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Globalization;
using System.Threading;
using Ralbevio.LannoRex.Update;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	partial class ManageCompareLocationsForm : Form, IAnimationContainer
	{
		/// <summary>
		/// Project whose application ID, saved directors and caches all the lists and tasks use.
		/// </summary>
		UpdateProject mProject;
		/// <summary>
		/// The two locations compared; list A, cache A and the A panels always belong to
		/// mLocationA, and likewise for B.
		/// </summary>
		PublishLocation mLocationA;
		PublishLocation mLocationB;

		#region Status animation
		/// <summary>
		/// Per-list animations that play the list's StatusImage frames into its help control;
		/// reset() replaces them, so handlers always read the current field.
		/// </summary>
		Animation<System.Drawing.Image> mListAStatusAnimation;
		Animation<System.Drawing.Image> mListBStatusAnimation;
		#endregion

		/// <summary>
		/// Has the password been changed since the form appeared?
		/// </summary>
		bool mChangedPasswordA;
		bool mChangedPasswordB;

		/// <summary>
		/// Set when the matching list raises DirectoryCheckCompleted; enableButtons and
		/// getHasChanges treat the form as editable only while both are true.
		/// </summary>
		bool mReadyA;
		bool mReadyB;

		/// <summary>
		/// Should we close the form without prompting to save changes?
		/// </summary>
		bool mCloseWithoutPrompt;

		/// <summary>
		/// File caches per location; an update copied into one location is fetched into and
		/// uploaded from the other location's cache.
		/// </summary>
		UpdateFileCache mCacheA;
		UpdateFileCache mCacheB;

		/// <summary>
		/// Stores the project and locations, builds the animations, caches and labels, and
		/// initializes both lists; checking is started later, in OnShown and reset().
		/// </summary>
		public ManageCompareLocationsForm(UpdateProject project, PublishLocation locationA, PublishLocation locationB)
		{
			// Must run first because every control used below is created here.
			InitializeComponent();

			// Escape then performs btnCancel's click, which closes without the publish prompt.
			CancelButton = btnCancel;

			mProject = project;
			mLocationA = locationA;
			mLocationB = locationB;

			// Init status animation
			mListAStatusAnimation = new Animation<System.Drawing.Image>(this);
			mListAStatusAnimation.Animate += new EventHandler<AnimationEventArgs<System.Drawing.Image>>(mListAStatusAnimation_Animate);

			mListBStatusAnimation = new Animation<System.Drawing.Image>(this);
			mListBStatusAnimation.Animate += new EventHandler<AnimationEventArgs<System.Drawing.Image>>(mListBStatusAnimation_Animate);

			// Each cache is bound to one location; reset() and Dispose dispose them, so they are
			// owned by this form.
			mCacheA = new UpdateFileCache(mProject, mLocationA);
			mCacheB = new UpdateFileCache(mProject, mLocationB);

			// Init location labels
			lblLocationA.Text = mLocationA.GetShortDisplayText();
			lblLocationB.Text = mLocationB.GetShortDisplayText();
			// The label shows the short display text, so the full raw upload directory is offered
			// as a tooltip.
			toolTip.SetToolTip(lblLocationA, mLocationA.RawUploadDirectory);
			toolTip.SetToolTip(lblLocationB, mLocationB.RawUploadDirectory);

			// Set up application IDs
			lstA.ApplicationId = mProject.ApplicationId;
			lstB.ApplicationId = mProject.ApplicationId;

			// Lists are bound to the project and location here, but no check starts until
			// StartChecking.
			lstA.Initialize(mProject, mLocationA);
			lstB.Initialize(mProject, mLocationB);
		}

		/// <summary>
		/// Discards all edits and reloads both lists: clears the ready and password flags, replaces
		/// caches and animations, hides the login and repair panels, and restarts both checks.
		/// </summary>
		void reset()
		{
			// Cancel all changes
			mChangedPasswordA = false;
			mChangedPasswordB = false;

			// Clearing these before enableButtons makes it disable every edit button until both
			// new checks complete.
			mReadyA = false;
			mReadyB = false;

			// Delete caches
			mCacheA.Dispose();
			// The old caches are disposed before new ones are created for the same locations, so
			// no cached files from the previous session survive.
			mCacheB.Dispose();

			mCacheA = new UpdateFileCache(mProject, mLocationA);
			mCacheB = new UpdateFileCache(mProject, mLocationB);

			// Reload the lists
			enableButtons();
			pnlLoginA.Visible = false;
			pnlLoginB.Visible = false;
			pnlRepairA.Visible = false;
			pnlRepairB.Visible = false;
			lstA.Parent.Visible = true;
			lstB.Parent.Visible = true;

			// The old animations are disposed and new ones built with the same handlers, so no
			// frames from the previous check keep playing.
			if (mListAStatusAnimation != null)
				mListAStatusAnimation.Dispose();

			if (mListBStatusAnimation != null)
				mListBStatusAnimation.Dispose();

			mListAStatusAnimation = new Animation<System.Drawing.Image>(this);
			mListAStatusAnimation.Animate += new EventHandler<AnimationEventArgs<System.Drawing.Image>>(mListAStatusAnimation_Animate);
			mListBStatusAnimation = new Animation<System.Drawing.Image>(this);
			mListBStatusAnimation.Animate += new EventHandler<AnimationEventArgs<System.Drawing.Image>>(mListBStatusAnimation_Animate);

			// Stopping first ensures a running check is ended before a fresh one begins.
			lstA.StopChecking();
			lstB.StopChecking();

			lstA.StartChecking(null, null);
			lstB.StartChecking(null, null);
		}

		/// <summary>
		/// Disposes both caches along with the designer components only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mCacheA.Dispose();
				mCacheB.Dispose();

				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Events

		/// <summary>
		/// Checks start once the form is shown, so status and error events arrive after the window
		/// exists.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			lstA.StartChecking(null, null);
			lstB.StartChecking(null, null);
		}

		#region Status and error text

		#region List A

		/// <summary>
		/// Runs for each animation step and copies the current frame into the help control.
		/// </summary>
		private void mListAStatusAnimation_Animate(object sender, AnimationEventArgs<System.Drawing.Image> e)
		{
			hlpUpdateListA.Image = mListAStatusAnimation.CurrentFrame;
		}

		/// <summary>
		/// Gives the list's new status image to the animation and shows the first frame at once;
		/// the help control is hidden when the frame is null.
		/// </summary>
		private void lstA_StatusImageChanged(object sender, EventArgs e)
		{
			mListAStatusAnimation.Data = lstA.StatusImage;

			hlpUpdateListA.Image = mListAStatusAnimation.CurrentFrame;
			hlpUpdateListA.Visible = (hlpUpdateListA.Image != null);
		}

		#endregion // List A

		#region List B

		private void mListBStatusAnimation_Animate(object sender, AnimationEventArgs<System.Drawing.Image> e)
		{
			hlpUpdateListB.Image = mListBStatusAnimation.CurrentFrame;
		}

		private void lstB_StatusImageChanged(object sender, EventArgs e)
		{
			mListBStatusAnimation.Data = lstB.StatusImage;

			hlpUpdateListB.Image = mListBStatusAnimation.CurrentFrame;
			hlpUpdateListB.Visible = (hlpUpdateListB.Image != null);
		}

		#endregion // List B

		#region Status and Error

		/// <summary>
		/// The list's status text becomes the help control's tooltip text.
		/// </summary>
		private void lstA_StatusTextChanged(object sender, EventArgs e)
		{
			hlpUpdateListA.HelpText = lstA.StatusText;
		}

		private void lstB_StatusTextChanged(object sender, EventArgs e)
		{
			hlpUpdateListB.HelpText = lstB.StatusText;
		}

		/// <summary>
		/// The field mChangedPasswordA is passed by ref, so showLoadError's reset of the flag lands
		/// on the field that txtPasswordA_TextChanged sets.
		/// </summary>
		private void lstA_ErrorChanged(object sender, EventArgs e)
		{
			showLoadError(mProject, lstA, mLocationA, pnlRepairA, pnlLoginA, lblCorruptedLocationA, txtUserNameA, txtPasswordA, chkStoreCredentialsA, ref mChangedPasswordA);
		}

		private void lstB_ErrorChanged(object sender, EventArgs e)
		{
			showLoadError(mProject, lstB, mLocationB, pnlRepairB, pnlLoginB, lblCorruptedLocationB, txtUserNameB, txtPasswordB, chkStoreCredentialsB, ref mChangedPasswordB);
		}

		/// <summary>
		/// Chooses what to show after a list's Error changes. Both panels are hidden and the list
		/// shown first. A load exception with a saved director shows the repair panel. A
		/// credentials error shows the login panel. Any other error, or a load exception with no
		/// saved director, leaves the list visible. In both panel cases the list's check is
		/// stopped.
		/// </summary>
		static void showLoadError(UpdateProject project, UpdateDirectoryList list, PublishLocation location, Panel corruptedPanel, Panel loginPanel, Label corruptedLabel, TextBox userNameTextBox, TextBox passwordTextBox, CheckBox storeCredentialsCheckBox, ref bool changedPassword)
		{
			corruptedPanel.Visible = loginPanel.Visible = false;
			list.Parent.Visible = true;

			if (list.Error is UpdateDirectoryLoadException)
			{
				// A saved copy of the director for this location's upload directory is needed for
				// the repair prompt; without one no repair panel is offered.
				SavedDirectorFile directorFile = project.GetSavedDirector(location.GetUploadDirectory(project));

				if (directorFile != null)
				{
					// The prompt shows when that saved director was created, converted from UTC to
					// local time.
					corruptedLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.PublishSettingsPage_CorruptRepairPromptFormat, directorFile.CreatedTimeUtc.ToLocalTime());

					list.StopChecking();
					list.Parent.Visible = false;
					corruptedPanel.Visible = true;
				}
			}
			else if (FileTransferHelper.IsCredentialsError(list.Error))
			{
				// Fills the login panel from the location's current user name and credential
				// setting.
				userNameTextBox.Text = location.GetUserName(null);
				// When a password exists, ten spaces stand in for it, so the real password is
				// never put into the box.
				if (location.GetHasPassword())
					passwordTextBox.Text = new string(' ', 10);
				else
					passwordTextBox.Text = string.Empty;
				// Must follow the Text assignment, because setting Text raises TextChanged, which
				// sets this flag; clearing it afterwards marks the placeholder as unedited.
				changedPassword = false;
				storeCredentialsCheckBox.Checked = location.StoreCredentials;

				list.StopChecking();
				list.Parent.Visible = false;
				loginPanel.Visible = true;
			}
		}

		#endregion

		private void btnRepairDirectoryA_Click(object sender, EventArgs e)
		{
		}

		private void btnRepairDirectoryB_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Any edit, including clearing the placeholder, marks the box's text as the password to
		/// save on login.
		/// </summary>
		private void txtPasswordA_TextChanged(object sender, EventArgs e)
		{
			mChangedPasswordA = true;
		}

		private void txtPasswordB_TextChanged(object sender, EventArgs e)
		{
			mChangedPasswordB = true;
		}

		/// <summary>
		/// Saves the user name and store-credentials choice, saves the password only if the box was
		/// edited so the placeholder spaces are never stored, then rechecks list A.
		/// </summary>
		private void btnLoginA_Click(object sender, EventArgs e)
		{
			pnlLoginA.Visible = false;
			mLocationA.SetUserName(txtUserNameA.Text, null);
			if (mChangedPasswordA)
				mLocationA.SetPassword(txtPasswordA.Text, null);
			mLocationA.StoreCredentials = chkStoreCredentialsA.Checked;

			lstA.StartChecking(null, null);
		}

		private void btnLoginB_Click(object sender, EventArgs e)
		{
			pnlLoginB.Visible = false;
			mLocationB.SetUserName(txtUserNameB.Text, null);
			if (mChangedPasswordB)
				mLocationB.SetPassword(txtPasswordB.Text, null);
			mLocationB.StoreCredentials = chkStoreCredentialsB.Checked;

			lstB.StartChecking(null, null);
		}

		/// <summary>
		/// List A has finished loading, so its panel is shown again and the buttons are enabled if
		/// B is done too.
		/// </summary>
		private void lstA_DirectoryCheckCompleted(object sender, EventArgs e)
		{
			mReadyA = true;
			lstA.Parent.Visible = true;
			showIfReady();
		}

		private void lstB_DirectoryCheckCompleted(object sender, EventArgs e)
		{
			mReadyB = true;
			lstB.Parent.Visible = true;
			showIfReady();
		}

		/// <summary>
		/// Called after each list completes; only the second completion enables the buttons.
		/// </summary>
		void showIfReady()
		{
			if (mReadyA && mReadyB)
				enableButtons();
		}

		#endregion

		#region Button press events

		private void lstA_SelectedIndexChanged(object sender, EventArgs e)
		{
			enableButtons();
		}

		private void lstB_SelectedIndexChanged(object sender, EventArgs e)
		{
			enableButtons();
		}

		/// <summary>
		/// Recomputes every edit button and its context-menu twin from the current selections;
		/// while either list is still checking, all buttons except the menu items are disabled.
		/// </summary>
		private void enableButtons()
		{
			if (mReadyA && mReadyB)
			{
				// Reset button just undoes edits
				btnResetA.Enabled = tsmResetA.Enabled = ((((lstA.SelectedIndex >= 0 &&
					(lstA.GetIsUpdateRemovedAt(lstA.SelectedIndex) ||
					lstA.GetIsUpdateReplacedAt(lstA.SelectedIndex))))));

				// Remove button removes update from list A when
				// remove is possible and the update was previously present
				btnRemoveA.Enabled = tsmRemoveA.Enabled = ((((lstA.SelectedIndex >= 0 &&
					lstA.GetIsUpdateNative(lstA.SelectedIndex) &&
					!lstA.GetIsUpdateRemovedAt(lstA.SelectedIndex)))));

				// Copy button copies from list A to list B only when
				// the update will need changing and is native
				btnCopyAToB.Enabled = tsmCopyAToB.Enabled = ((((btnRemoveA.Enabled &&
					(lstA.GetIsUpdateDifferentAt(lstA.SelectedIndex) ||
					!lstB.GetIsUpdateNative(lstB.SelectedIndex) ||
					!lstA.GetUpdateIsPresentInBothLists(lstA.SelectedIndex) ||
					lstB.GetUpdateStateAt(lstB.SelectedIndex) != PublishedUpdateState.Good)) &&
					(lstA.GetUpdateStateAt(lstA.SelectedIndex) == PublishedUpdateState.Good))));

				// Same rule for B as for A: Reset is enabled when the selected row is marked
				// removed or replaced.
				btnResetB.Enabled = tsmResetB.Enabled = ((((lstB.SelectedIndex >= 0 &&
					(lstB.GetIsUpdateRemovedAt(lstB.SelectedIndex) ||
					lstB.GetIsUpdateReplacedAt(lstB.SelectedIndex))))));

				// Remove button removes update from list B when
				// remove is possible and the update was previously present
				btnRemoveB.Enabled = tsmRemoveB.Enabled = ((((lstB.SelectedIndex >= 0 &&
					lstB.GetIsUpdateNative(lstB.SelectedIndex) &&
					!lstB.GetIsUpdateRemovedAt(lstB.SelectedIndex)))));

				// Copy button copies from list B to list A only when
				// the update will need changing and is native
				btnCopyBToA.Enabled = tsmCopyBToA.Enabled = ((((btnRemoveB.Enabled &&
					(lstB.GetIsUpdateDifferentAt(lstB.SelectedIndex) ||
					!lstA.GetIsUpdateNative(lstA.SelectedIndex) ||
					!lstB.GetUpdateIsPresentInBothLists(lstB.SelectedIndex) ||
					lstA.GetUpdateStateAt(lstA.SelectedIndex) != PublishedUpdateState.Good)) &&
					(lstB.GetUpdateStateAt(lstB.SelectedIndex) == PublishedUpdateState.Good))));

				// Compare is enabled only when both selections are removable native updates that
				// each list marks as different and present in both lists; for example, a version
				// published in both places with different data qualifies.
				lnkCompare.Enabled = tsmShowDifferencesA.Enabled = tsmShowDifferencesB.Enabled = ((((btnRemoveA.Enabled &&
					btnRemoveB.Enabled &&
					lstA.GetIsUpdateDifferentAt(lstA.SelectedIndex) &&
					lstA.GetUpdateIsPresentInBothLists(lstA.SelectedIndex) &&
					lstB.GetIsUpdateDifferentAt(lstB.SelectedIndex) &&
					lstB.GetUpdateIsPresentInBothLists(lstB.SelectedIndex)))));

				// Publish is enabled whenever any row in either list carries an edit.
				btnPublish.Enabled = getHasChanges();
			}
			else
			{
				btnResetA.Enabled = btnRemoveA.Enabled = btnCopyAToB.Enabled = false;
				btnResetB.Enabled = btnRemoveB.Enabled = btnCopyBToA.Enabled = false;
				lnkCompare.Enabled = false;
				btnPublish.Enabled = false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether we have changes that would
		/// require republishing.
		/// </summary>
		bool getHasChanges()
		{
			// Returns true at the first removed or replaced row in A, then B; no edits, or either
			// list still loading, gives false.
			if (!mReadyA || !mReadyB)
				return false;

			for (int i = 0; i < lstA.Items.Count; i++)
			{
				if (lstA.GetIsUpdateReplacedAt(i) || lstA.GetIsUpdateRemovedAt(i))
					return true;
			}

			for (int i = 0; i < lstB.Items.Count; i++)
			{
				if (lstB.GetIsUpdateReplacedAt(i) || lstB.GetIsUpdateRemovedAt(i))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Prompt the user to publish changes, if needed
		/// </summary>
		/// <returns>
		/// A value indicating whether the user requested to publish
		/// and the visible conditions were satisfied.
		/// </returns>
		bool promptAndPublishIfNeeded()
		{
			// With no edits, closing or switching goes ahead without a dialog.
			if (!getHasChanges())
				return true;

			DialogResult r = ErrorInfoDialog.ShowMessage(this,
				Resources.EditPublishLocation_UnpublishedChangesWarning_MainText,
				Resources.EditPublishLocation_UnpublishedChangesWarning_Details,
				MessageBoxIcon.Question,
				Resources.EditPublishLocation_UnpublishedChangesWarning_YesButton, DialogResult.Yes,
				Resources.EditPublishLocation_UnpublishedChangesWarning_NoButton, DialogResult.No,
				Resources.Button_Cancel, DialogResult.Cancel);

			// No discards edits and lets the caller continue, Cancel stops the caller, and Yes
			// continues only if publishing succeeds.
			if (r == DialogResult.No) // No
				return true;
			else if (r == DialogResult.Cancel) // Cancel
				return false;

			// Yes
			return publish();
		}

		/// <summary>
		/// Builds one task list for both locations and runs it in a single BackgroundTasksForm;
		/// returns true only if every task completed.
		/// </summary>
		bool publish()
		{
			// Make a list of background tasks so we can do it all with one
			// form
			List<BackgroundTask> tasks = new List<BackgroundTask>();

			// These flags ensure each location's director is downloaded once, before its first
			// edit task, and that a PublishChangesTask is queued only for locations that were
			// edited.
			bool downloaded = false;
			bool uploaded = false;

			#region For each update in each list, generate download tasks
			// Index i is used in both lists, so the loop relies on the paired lists holding
			// matching rows at each index.
			for (int i = 0; i < lstA.Items.Count; i++)
			{
				#region Calculate if we need to do a full or partial publish
				// When the two original updates compare equal with ==, or their fixed data does
				// not match, the whole update file is transferred. Otherwise a file transfer
				// happens only when the target row's state is not Good.
				bool updateSignaturesMatch = (lstA.GetOriginalUpdateAt(i) == lstB.GetOriginalUpdateAt(i));
				bool isFullUpdate = (updateSignaturesMatch ||
					!UpdateDirectoryUpdate.UpdatesMatchFixedData(lstA.GetOriginalUpdateAt(i), lstB.GetOriginalUpdateAt(i)));
				#endregion

				// Add list A tasks
				if (lstA.GetIsUpdateRemovedAt(i))
				{
					if (!downloaded)
					{
						// Downloads location A's director into the "DirectorA" property; later A
						// tasks edit that same object.
						tasks.Add(new DownloadNamedDirectoryTask(mLocationA, "DirectorA"));
						downloaded = true;
					}

					tasks.Add(new RemoveUpdateTask("DirectorA", mLocationA, lstA.GetOriginalUpdateAt(i)));
				}
				else if (lstA.GetIsUpdateReplacedAt(i))
				{
					if (!downloaded)
					{
						tasks.Add(new DownloadNamedDirectoryTask(mLocationA, "DirectorA"));
						downloaded = true;
					}

					// When the originals compare equal the old update is passed as null, so the
					// task adds a version that must not already be listed; otherwise it replaces
					// the listed original. The file comes from B's cache, since the replacement
					// came from list B.
					tasks.Add(new UpdateUpdateTask("DirectorA", mLocationA,
						(updateSignaturesMatch ? null : lstA.GetOriginalUpdateAt(i)), lstA.GetUpdateAt(i),
						(isFullUpdate || (lstA.GetUpdateStateAt(i) != PublishedUpdateState.Good)),
						mCacheB));
				}

				// Add list B tasks
				if (lstB.GetIsUpdateRemovedAt(i))
				{
					if (!uploaded)
					{
						tasks.Add(new DownloadNamedDirectoryTask(mLocationB, "DirectorB"));
						uploaded = true;
					}

					tasks.Add(new RemoveUpdateTask("DirectorB", mLocationB, lstB.GetOriginalUpdateAt(i)));
				}
				else if (lstB.GetIsUpdateReplacedAt(i))
				{
					if (!uploaded)
					{
						tasks.Add(new DownloadNamedDirectoryTask(mLocationB, "DirectorB"));
						uploaded = true;
					}

					// Mirror of the A branch: B's edits use "DirectorB" and fetch copied files
					// through A's cache.
					tasks.Add(new UpdateUpdateTask("DirectorB", mLocationB,
						(updateSignaturesMatch ? null : lstB.GetOriginalUpdateAt(i)), lstB.GetUpdateAt(i),
						(isFullUpdate || (lstB.GetUpdateStateAt(i) != PublishedUpdateState.Good))
						, mCacheA));
				}
			}
			#endregion // For each update in each list, generate download tasks

			// If any directory has ben updated, generate uploads
			if (downloaded)
				tasks.Add(new PublishChangesTask(mLocationA, "DirectorA", mCacheB));

			// Each PublishChangesTask is queued after all edit tasks, so it reads the finished
			// director and version lists; A uploads from B's cache and B from A's, matching the
			// caches the edits filled.
			if (uploaded)
				tasks.Add(new PublishChangesTask(mLocationB, "DirectorB", mCacheA));

			// Create form and show it
			using (BackgroundTasksForm frm = new BackgroundTasksForm(mProject,
				Properties.Resources.EditPublishLocation_PublishingTitle,
				tasks))
			{
				// Showing the dialog runs the tasks; disposal happens when the using block ends.
				frm.ShowDialog(this);

				return frm.AllCompleted;
			}
		}

		/// <summary>
		/// Publishes or discards pending edits first; Cancel in the prompt keeps the form open.
		/// </summary>
		private void btnSwitchLocations_Click(object sender, EventArgs e)
		{
			if (!promptAndPublishIfNeeded())
			{
				return;
			}

			// Close dialog
			DialogResult = DialogResult.Retry;
			// DialogResult Retry tells the caller a switch was requested; this flag keeps
			// OnClosing from prompting a second time.
			mCloseWithoutPrompt = true;
			Close();
		}

		private void btnPublish_Click(object sender, EventArgs e)
		{
			// After a successful publish both lists are reloaded from the locations so they show
			// what is now published.
			if (publish())
				reset();
		}

		/// <summary>
		/// Unless a button already handled it, closing asks about unpublished edits, and Cancel in
		/// that prompt keeps the form open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (!mCloseWithoutPrompt)
			{
				if (!promptAndPublishIfNeeded())
				{
					e.Cancel = true;
					return;
				}
			}

			// Background checks are stopped only when the close goes ahead.
			lstA.StopChecking();
			lstB.StopChecking();
		}

		/// <summary>
		/// Closes without the publish prompt, so pending edits are dropped.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			mCloseWithoutPrompt = true;
			Close();
		}

		private void btnResetA_Click(object sender, EventArgs e)
		{
			reset(lstA);
		}

		private void btnResetB_Click(object sender, EventArgs e)
		{
			reset(lstB);
		}

		/// <summary>
		/// Undoes a removal and a replacement on the selected row, then refreshes the buttons;
		/// nothing happens with no selection.
		/// </summary>
		void reset(UpdateDirectoryList list)
		{
			if (list.SelectedIndex >= 0)
			{
				if (list.GetIsUpdateRemovedAt(list.SelectedIndex))
					list.UnremoveUpdateAt(list.SelectedIndex);

				if (list.GetIsUpdateReplacedAt(list.SelectedIndex))
					list.UnreplaceUpdateAt(list.SelectedIndex);

				enableButtons();
			}
		}

		private void btnRemoveA_Click(object sender, EventArgs e)
		{
			remove(lstA);
		}

		private void btnRemoveB_Click(object sender, EventArgs e)
		{
			remove(lstB);
		}

		/// <summary>
		/// Marks the selected row removed only if it is not already removed; the change is applied
		/// at the location only on publish.
		/// </summary>
		void remove(UpdateDirectoryList list)
		{
			if (list.SelectedIndex >= 0 && !list.GetIsUpdateRemovedAt(list.SelectedIndex))
			{
				list.RemoveUpdateAt(list.SelectedIndex);

				enableButtons();
			}
		}

		private void btnCopyAToB_Click(object sender, EventArgs e)
		{
			copy(lstA, lstB);
		}

		private void btnCopyBToA_Click(object sender, EventArgs e)
		{
			copy(lstB, lstA);
		}

		/// <summary>
		/// Copies only when both lists select the same index and the source row is native; the
		/// destination row is marked replaced with the source's update.
		/// </summary>
		void copy(UpdateDirectoryList source, UpdateDirectoryList dest)
		{
			if (source.SelectedIndex >= 0 && dest.SelectedIndex >= 0 &&
				source.SelectedIndex == dest.SelectedIndex &&
				source.GetIsUpdateNative(source.SelectedIndex))
			{
				dest.ReplaceUpdateAt(dest.SelectedIndex, source, source.GetUpdateAt(source.SelectedIndex));

				enableButtons();
			}
		}

		private void tsmShowDifferences_Click(object sender, EventArgs e)
		{
			showDifferences();
		}

		private void lnkCompare_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			showDifferences();
		}

		/// <summary>
		/// Opens a comparison of the two selected rows' original updates, not their edited ones.
		/// </summary>
		void showDifferences()
		{
			if (lstA.SelectedIndex >= 0 && lstB.SelectedIndex >= 0)
			{
				using (CompareUpdateDifferencesForm frm = new CompareUpdateDifferencesForm(lstA.GetOriginalUpdateAt(lstA.SelectedIndex), lstB.GetOriginalUpdateAt(lstB.SelectedIndex), mLocationA, mLocationB))
				{
					frm.ShowDialog(this);
				}
			}
		}

		#endregion // Button press events

		#endregion // Events

		#region IAnimationContainer Members

		bool IAnimationContainer.IsDisposed
		{
			get { return this.IsDisposed; }
		}

		bool IAnimationContainer.Visible
		{
			get { return this.Visible; }
		}

		/// <summary>
		/// Invoke and BeginInvoke on a control need a window handle, so invoking is reported as
		/// possible only after the handle exists.
		/// </summary>
		public bool SupportsInvoke
		{
			get { return this.IsHandleCreated; }
		}

		#endregion

		#region Background tasks
		/// <summary>
		/// The base task leaves its downloaded director under "Director", which the next download
		/// would overwrite, so a successful result is also stored under a per-location key.
		/// </summary>
		class DownloadNamedDirectoryTask : DownloadDirectoryTask
		{
			string mPropertyName;

			public DownloadNamedDirectoryTask(PublishLocation location, string propertyName)
				: base (location, false, string.Format(CultureInfo.CurrentCulture, Resources.DownloadNamedDirectoryTask_TitleFormat,
						location.GetDisplayText()))
			{
				mPropertyName = propertyName;
			}

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				bool result = base.PerformCore(project, properties, log);

				// Store the downloaded director under our own name
				if (result)
					properties[mPropertyName] = properties["Director"];

				return result;
			}
		}

		/// <summary>
		/// Applies one added or replaced update to a downloaded director in memory and, when asked,
		/// queues its archive for upload.
		/// </summary>
		class UpdateUpdateTask : BackgroundTask
		{
			string mDirectorPropertyName;
			UpdateDirectoryUpdate mOldUpdate;
			UpdateDirectoryUpdate mNewUpdate;
			
			bool mTransferUpdateFile;
			UpdateFileCache mDownloadCache;

			public UpdateUpdateTask(string directorPropertyName, PublishLocation location, UpdateDirectoryUpdate oldUpdate,
				UpdateDirectoryUpdate newUpdate, bool transferUpdateFile, UpdateFileCache downloadCache)
				: base (string.Format(CultureInfo.CurrentCulture, Resources.UpdateUpdateTask_TitleFormat2,
						newUpdate.Version, location.GetDisplayText()), false)
			{
				mDirectorPropertyName = directorPropertyName;
				mOldUpdate = oldUpdate;
				mNewUpdate = newUpdate;

				mTransferUpdateFile = transferUpdateFile;
				mDownloadCache = downloadCache;
			}

			/// <summary>
			/// Checks that the live director still matches what the list showed, transfers the file
			/// into the cache if needed, then writes the new update into the director.
			/// </summary>
			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				ReportProgress(-1);

				// Perform sanity checks
				UpdateDirectory director = (UpdateDirectory)properties[mDirectorPropertyName];
				// With an old update given, that version must still exist with matching fixed
				// data. If only its changeable data differs, the user decides, and closing the
				// dialog counts as No.
				if (mOldUpdate != null)
				{
					if (!director.ContainsUpdate(mOldUpdate.Version))
					{
						log.WriteLine(Resources.UpdateUpdateTask_Log_CannotUpdateRemovedUpdate);
						return false;
					}

					UpdateDirectoryUpdate existingUpdate = director.GetUpdate(mOldUpdate.Version);
					if (!UpdateDirectoryUpdate.UpdatesMatchFixedData(existingUpdate, mOldUpdate))
					{
						log.WriteLine(Resources.UpdateUpdateTask_Log_CannotUpdateReplacedUpdate);
						return false; // Not allowed!
					}

					// Ask if they want to update the update
					if (!UpdateDirectoryUpdate.UpdatesMatchChangableData(existingUpdate, mOldUpdate))
					{
						log.WriteLine(Resources.UpdateUpdateTask_Log_FoundDifferentData);

						using (UpdateConcurrencyErrorForm frm = new UpdateConcurrencyErrorForm(string.Format(CultureInfo.CurrentCulture, Resources.UpdateUpdateTask_ItemNameFormat, mOldUpdate.Version)))
						{
							if (ShowDialog(frm, DialogResult.No) != DialogResult.Yes)
							{
								log.WriteLine(Resources.UpdateUpdateTask_Log_LeavingChangedData);
								return false;
							}
							log.WriteLine(Resources.UpdateUpdateTask_Log_ChangingChangedData);
						}
					}
				}
				else if (director.ContainsUpdate(mNewUpdate.Version))
				{
					// With no old update, the new version must not already be listed at the
					// location.
					log.WriteLine(Resources.UpdateUpdateTask_Log_CannotUpdateAddedUpdate);
					return false; // Don't add an update that is already in the director!
				}


				// The file is loaded into the cache only when missing, and the version is recorded
				// under "<director name>VersionsToUpload" for PublishChangesTask.
				if (mTransferUpdateFile)
				{
					// Perform copy
					if (!mDownloadCache.HasFile(mNewUpdate.Version))
					{
						using (UpdateFileCacheLoader loader = mDownloadCache.GetLoader(mNewUpdate.Version, mNewUpdate.Signature))
						{
							PerformSubTask(loader.Task);
						}
					}

					// Save the list of updates to upload
					string uploadKey = mDirectorPropertyName + "VersionsToUpload";
					List<Version> versionsToUpload;
					if (properties.ContainsKey(uploadKey))
						versionsToUpload = (List<Version>)properties[uploadKey];
					else
					{
						versionsToUpload = new List<Version>();
						properties.Add(uploadKey, versionsToUpload);
					}
					versionsToUpload.Add(mNewUpdate.Version);
				}

				// Only the in-memory director changes here; nothing reaches the location until
				// PublishChangesTask.
				director.AddOrReplaceUpdate(mNewUpdate);
				log.WriteLine(Resources.UpdateUpdateTask_Log_Updated);

				return true;
			}
		}

		/// <summary>
		/// Removes one update from a downloaded director in memory after the same concurrency
		/// checks as UpdateUpdateTask, and records its version for deletion.
		/// </summary>
		class RemoveUpdateTask : BackgroundTask
		{
			UpdateDirectoryUpdate mOldUpdate;
			string mDirectorPropertyName;

			public RemoveUpdateTask(string directorPropertyName, PublishLocation location,
				UpdateDirectoryUpdate oldUpdate)
				: base (string.Format(CultureInfo.CurrentCulture, Resources.RemoveUpdateTask_TitleFormat2,
						oldUpdate.Version, location.GetDisplayText()), false)
			{
				mOldUpdate = oldUpdate;
				mDirectorPropertyName = directorPropertyName;
			}

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				ReportProgress(-1);
				// Perform sanity checks
				UpdateDirectory director = (UpdateDirectory)properties[mDirectorPropertyName];
				if (!director.ContainsUpdate(mOldUpdate.Version))
				{
					log.WriteLine(Resources.RemoveUpdateTask_Log_CannotRemoveRemovedUpdate);
					return false;
				}

				UpdateDirectoryUpdate existingUpdate = director.GetUpdate(mOldUpdate.Version);
				if (!UpdateDirectoryUpdate.UpdatesMatchFixedData(existingUpdate, mOldUpdate))
				{
					log.WriteLine(Resources.RemoveUpdateTask_Log_CannotRemoveReplacedUpdate);
					return false; // Not allowed!
				}

				// Ask if they want to update the update
				if (!UpdateDirectoryUpdate.UpdatesMatchChangableData(existingUpdate, mOldUpdate))
				{
					log.WriteLine(Resources.RemoveUpdateTask_Log_FoundDifferentData);

					using (UpdateConcurrencyErrorForm frm = new UpdateConcurrencyErrorForm(string.Format(CultureInfo.CurrentCulture, Resources.RemoveUpdateTask_ItemNameFormat, mOldUpdate.Version)))
					{
						if (ShowDialog(frm, DialogResult.No) != DialogResult.Yes)
						{
							log.WriteLine(Resources.RemoveUpdateTask_Log_LeavingChangedData);
							return false;
						}
						log.WriteLine(Resources.RemoveUpdateTask_Log_ChangingChangedData);
					}
				}

				// Perform remove
				director.RemoveUpdate(mOldUpdate.Version);

				// Save the list of updates to remove
				string removeKey = mDirectorPropertyName +"VersionsToRemove";
				// Collected under "<director name>VersionsToRemove"; PublishChangesTask deletes
				// these archives after the director is uploaded.
				List<Version> versionsToRemove;

				if (properties.ContainsKey(removeKey))
					versionsToRemove = (List<Version>)properties[removeKey];
				else
				{
					versionsToRemove = new List<Version>();
					properties.Add(removeKey, versionsToRemove);
				}

				versionsToRemove.Add(mOldUpdate.Version);
				log.WriteLine(Resources.RemoveUpdateTask_Log_Removed);

				return true;
			}
		}

		/// <summary>
		/// Publishes one edited director: backs it up locally, uploads the queued archives, uploads
		/// the director, then deletes removed archives, reporting progress across those phases.
		/// </summary>
		class PublishChangesTask : PublishTask
		{
			int mReservedDeletePercent;
			int mReservedUploadPercent;
			string mDirectorPropertyName;
			UpdateFileCache mUploadFileCache;

			public PublishChangesTask(PublishLocation location, string directorPropertyName, UpdateFileCache uploadFileCache)
				: base (Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PublishUpdateTask_TitleFormat, location, true)
			{
				mDirectorPropertyName = directorPropertyName;
				mUploadFileCache = uploadFileCache;
			}

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				ReportProgress(-1);

				UpdateDirectory director = (UpdateDirectory)properties[mDirectorPropertyName];

				#region Determine number of steps

				List<Version> versionsToRemove;
				string removeKey = mDirectorPropertyName + "VersionsToRemove";
				object val;

				if (properties.TryGetValue(removeKey, out val))
					versionsToRemove = (List<Version>)val;
				else
					versionsToRemove = new List<Version>();

				List<Version> versionsToUpload;
				string uploadKey = mDirectorPropertyName + "VersionsToUpload"; // Hard-coded adding the directory name as something to append to the default name
				if (properties.TryGetValue(uploadKey, out val))
					versionsToUpload = (List<Version>)val;
				else
					versionsToUpload = new List<Version>();

				#region Figure out the progress value
				// Up to 10 percent is reserved for each phase, one percent per file; for example,
				// 3 uploads and 25 removals reserve 3 and 10.
				mReservedDeletePercent = Math.Min(10, versionsToRemove.Count);
				mReservedUploadPercent = Math.Min(10, versionsToUpload.Count);
				#endregion

				#endregion

				#region Backup the old director file

				// The edited director is saved to the project before anything is uploaded.
				log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PublishUpdateTask_Log_BackingUp);
				project.SaveDirectorFile(Location.GetUploadDirectory(project), director);
				project.EnsureSaved();

				#endregion

				#region Upload files first

				#region Initialize the main uploader to test the uploader capability

				// This uploader tests progress support and uploads the director; its SessionId is
				// handed to each archive upload.
				FileUploader mainUploader = new FileUploader();
				// Now Director.xml is downloaded, upload updates first
				string tempDirectorPath = FileTransferHelper.AppendPath(Location.GetUploadDirectory(project), "Director.Xml");
				// Progress is asked about for the director's path, and the answer governs progress
				// for every phase of this task.
				bool writeProgress = mainUploader.SupportsProgressForPath(tempDirectorPath, Location.GetUserName(null), Location.GetPassword(null), Utilities.UserPreferences.WebProxy);

				#endregion

				#region Upload the updates
				if (versionsToUpload.Count > 0)
				{
					log.WriteLine(Resources.PublishChangesTask_Log_StartingUploads);
					try
					{
						log.Indent();

						for (int i = 0; i < versionsToUpload.Count; i++)
						{
							// Each archive is sent through a subtask, so the director is uploaded
							// only after every archive it lists has been sent.
							PerformSubTask(new UploadUpdateFileTask(Location, director.GetUpdate(versionsToUpload[i]), mUploadFileCache, mainUploader.SessionId));

							// Update progress
							if (writeProgress)
							{
								// With 3 uploads and 3 percent reserved, progress goes 1, 2, 3.
								ReportProgress((i + 1) * mReservedUploadPercent / versionsToUpload.Count);
							}
						}
					}
					finally
					{
						log.Unindent();
					}
					log.WriteLine(Resources.PublishChangesTask_Log_FinishedUploads);
				}
				#endregion

				#region Upload director

				try
				{
					if (writeProgress)
					{
						// Update progress
						ReportProgress(0);
						// The handler maps the director's upload progress into the middle band; it
						// is removed in the finally block.
						mainUploader.UploadProgressChanged += uploader_UploadProgressChanged;
					}
					else
					{
						ReportProgress(-1); // Must report progress so BackgroundTasksForm can display our status updates
					}

					// The last point to cancel before the location's director is replaced.
					CheckCancel();

					// If the upload throws, the location's DoNotUpdateGlobalData value is restored
					// before the exception is rethrown.
					bool origDoNotUpdateGlobalData = Location.DoNotUpdateGlobalData;
					try
					{
						log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PublishUpdateTask_Log_Uploading);
						using (MemoryStream mStream = new MemoryStream())
						{
							// The flag passed to Save is whether the upload directory equals
							// ServerLoginManager.PUBLISHLOCATION.
							director.Save(mStream, Location.GetUploadDirectory(project) == ServerLoginManager.PUBLISHLOCATION);
							mStream.Seek(0L, SeekOrigin.Begin);
							mainUploader.UploadFile(
												mStream,
												tempDirectorPath,
												Location.GetUserName(null),
												Location.GetPassword(null),
												Utilities.UserPreferences.WebProxy,
												null, project.ApplicationId);
							log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PublishUpdateTask_Log_Complete);
						}
					}
					catch
					{
						Location.DoNotUpdateGlobalData = origDoNotUpdateGlobalData;
						throw;
					}
				}
				finally
				{
					if (writeProgress)
						mainUploader.UploadProgressChanged -= uploader_UploadProgressChanged;
				}
				#endregion

				#endregion

				#region Remove files
				// Deletes run only after the new director is uploaded.
				if (versionsToRemove.Count > 0)
				{
					log.WriteLine(Resources.PublishChangesTask_Log_StartingDeletes);
					try
					{
						log.Indent();

						for (int i = 0; i < versionsToRemove.Count; i++)
						{
							// Perform the remove - ignore errors
							Exception ex;

							TryPerformSubTask(new DeleteUpdateFileTask(Location, versionsToRemove[i]), out ex);

							// Update progress
							if (writeProgress)
							{
								// Deletes fill the top band; with 2 removals and 2 percent
								// reserved, progress goes 99, then 100.
								ReportProgress((100 - mReservedDeletePercent) + (i + 1) * mReservedDeletePercent / versionsToRemove.Count);
							}
						}
					}
					finally
					{
						log.Unindent();
					}
					log.WriteLine(Resources.PublishChangesTask_Log_FinishedDeletes);
				}
				
				#endregion

				log.WriteLine(Resources.PublishChangesTask_Log_Complete);
				return true;
			}

			/// <summary>
			/// With 3 percent reserved for uploads, 2 for deletes, and the uploader at 50, progress
			/// is 3 + 50 * 95 / 100 = 50, then clamped to 0 to 100.
			/// </summary>
			void uploader_UploadProgressChanged(object sender, ProgressChangedEventArgs e)
			{
				int progress = e.ProgressPercentage;
				// Scale
				progress = mReservedUploadPercent + (progress * (100 - mReservedUploadPercent - mReservedDeletePercent) / 100);

				ReportProgress(Math.Min(100, Math.Max(0, progress)));
			}
		}

		/// <summary>
		/// Uploads one update's archive from a cache to the location as "&lt;version&gt;.zip",
		/// optionally inside an existing uploader session.
		/// </summary>
		class UploadUpdateFileTask : PublishTask
		{
			UpdateDirectoryUpdate mUpdate;
			UpdateFileCache mCache;
			public UploadUpdateFileTask(PublishLocation location, UpdateDirectoryUpdate update, UpdateFileCache cache)
				: this(location, update, cache, Guid.Empty) { }

			Guid mSessionId = Guid.Empty;
			public UploadUpdateFileTask(PublishLocation location, UpdateDirectoryUpdate update, UpdateFileCache cache, Guid sessionId)
				: base (string.Format(CultureInfo.CurrentCulture, Resources.UploadUpdateFileTask_TitleFormatFormat, update.Version), location, false)
			{
				mUpdate = update;
				mCache = cache;
				mSessionId = sessionId;
			}

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				// The archive is read from the cache by version and signature; UpdateUpdateTask
				// filled that cache earlier.
				Stream stream = mCache.GetFileStream(null, mUpdate.Version, mUpdate.Signature);

				string uploadPath = FileTransferHelper.AppendPath(Location.GetUploadDirectory(project), 
					string.Empty + mUpdate.Version.ToString() + ".zip");

				FileUploader uploader = null;
				// Guid.Empty means no session to join, so a fresh uploader is created.
				if (mSessionId == Guid.Empty)
				{
					uploader = new FileUploader();
				}
				else
				{
					uploader = new FileUploader(mSessionId);
				}

				bool writeProgress = uploader.SupportsProgressForPath(uploadPath, Location.GetUserName(null), Location.GetPassword(null), Utilities.UserPreferences.WebProxy);
				try
				{
					if (writeProgress)
					{
						// Update progress
						ReportProgress(0);
						uploader.UploadProgressChanged += uploader_UploadProgressChanged;
					}
					else
					{
						ReportProgress(-1); // Must report progress so BackgroundTasksForm can display our status updates
					}

					CheckCancel();

					log.WriteLine(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.PublishUpdateTask_Log_Uploading);

					// CheckCancel is passed as a callback so the upload can be cancelled while it
					// runs.
					uploader.UploadFile(
										stream,
										uploadPath,
										Location.GetUserName(null),
										Location.GetPassword(null),
										Utilities.UserPreferences.WebProxy,
										new System.Threading.ThreadStart(CheckCancel), project.ApplicationId);

					CheckCancel();

					log.WriteLine(Resources.UploadUpdateFileTask_Log_Finished);
				}
				finally
				{
					if (writeProgress)
						uploader.UploadProgressChanged -= uploader_UploadProgressChanged;
				}

				return true;
			}

			/// <summary>
			/// The uploader's percentage is passed on, clamped to 0 to 100.
			/// </summary>
			void uploader_UploadProgressChanged(object sender, ProgressChangedEventArgs e)
			{
				ReportProgress(Math.Min(100, Math.Max(0, e.ProgressPercentage)));
			}
		}

		/// <summary>
		/// Deletes the "&lt;version&gt;.zip" archive of one removed update from the location.
		/// </summary>
		class DeleteUpdateFileTask : PublishTask
		{
			Version mVersion;
			public DeleteUpdateFileTask(PublishLocation location, Version version)
				: base (string.Format(CultureInfo.CurrentCulture, Resources.DeleteUpdateFileTask_TitleFormatFormat, version), location, false)
			{
				mVersion = version;
			}

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log)
			{
				ReportProgress(-1);

                FileUploader uploader = new FileUploader();

				CheckCancel();

				log.WriteLine(Resources.DeleteUpdateFileTask_Log_Starting);
				string uploadPath = FileTransferHelper.AppendPath(Location.GetUploadDirectory(project),
					string.Empty + mVersion.ToString() + ".zip");
				// Uses the same path rule as UploadUpdateFileTask, so it targets the archive that
				// task would have uploaded for this version.
				uploader.DeleteFile(
					uploadPath,
					Location.GetUserName(null),
					Location.GetPassword(null),
					Utilities.UserPreferences.WebProxy,
					new System.Threading.ThreadStart(CheckCancel), project.ApplicationId);

				log.WriteLine(Resources.DeleteUpdateFileTask_Log_Finished);
				return true;
			}
		}
		#endregion // Background tasks
	}
}
