/*
 * Shows one publish location's update directory in a list, lets the user remove updates, edit them
 * or change the directory-wide global data, and then publishes the edits as a chain of background
 * tasks. After the form is shown, the list loads the directory; its events drive the status icon,
 * the repair and login panels, and the switch into editing mode once the check completes.
 * Publishing queues a directory download, then global data, remove and replace tasks, then the
 * upload and the AUP publish. Those tasks share one properties dictionary, reading the directory
 * under "Director" and passing removed versions along under "VersionsToRemove". Closing the form
 * with unpublished changes asks whether to publish first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Also acts as the IAnimationContainer for its own status animation, which is built with this
	/// form as its container.
	/// </summary>
	internal class ManageSingleLocationForm : Form, IAnimationContainer
	{
	    /// <summary>
	    /// Project and location are set once in the constructor and handed to the list, the file
	    /// cache, the editor and every publish task.
	    /// </summary>
	    private UpdateProject mProject;
        private PublishLocation mLocation;
        /// <summary>
        /// Snapshot of the global data taken when the directory check completes; update tasks
        /// compare against it to detect edits made by someone else meanwhile.
        /// </summary>
        private UpdateDirectoryGlobalData mOriginalGlobalData;
        /// <summary>
        /// Starts as the same object as the snapshot and is replaced only when the no-updates text
        /// dialog returns OK, so a != against the snapshot signals a pending global-data edit.
        /// </summary>
        private UpdateDirectoryGlobalData mChangedGlobalData;
        /// <summary>
        /// Starts from the location's DoNotUpdateGlobalData, so any difference from that property
        /// counts as a change; the final value goes to PublishChangesTask, which writes it back to
        /// the location.
        /// </summary>
        private bool mSkipWarningForLocation;
        private UpdateFileCache mFileCache;
        private Animation<Image> mListStatusAnimation;
	    /// <summary>
	    /// Lets btnLogin_Click tell whether the password box holds real typed input or only the
	    /// filler that marks a saved password.
	    /// </summary>
	    private bool mChangedPassword;
        /// <summary>
        /// Stays false until the first directory check completes; until then nothing is pushed from
        /// the editor, Publish stays disabled and getHasChanges reports no changes.
        /// </summary>
        private bool mIsEditing;
        /// <summary>
        /// Set just before a deliberate close so OnClosing skips the unpublished-changes prompt.
        /// </summary>
        private bool mCloseWithoutPrompt;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private PictureBox picServer;
        private Label lblPublishLocation;
        private Label label1;
        private Button btnPublish;
        private Button btnCancel;
        private Panel pnlNoUpdate;
        private GradientHeaderControl gradientHeaderControl1;
        private UpdateDirectoryList list;
        private Panel panel3;
        private DirectoryUpdateEditor editor;
        private MiniHelpControl hlpUpdateList;
        private Panel panel2;
        private PictureBox pictureBox3;
        private Button btnLogin;
        private Label label2;
        private Panel panel4;
        private CheckBox chkStoreCredentials;
        private Label label4;
        private TextBox txtPassword;
        private Label label3;
        private TextBox txtUserName;
        private Panel pnlNoUpdatesAvailableChanged;
        private Label label5;
        private PictureBox pictureBox4;
        private Panel pnlPlaceholder;
        private GroupBox groupBox1;
        private Panel pnlEditNoUpdatesText;
        private LinkLabel lnkEditNoUpdatesText;
        private PictureBox picEditNoUpdatesText;
        private Panel panel5;
        private TableLayoutPanel pnlRepair;
        private Label lblCorruptedPublishLocation;
        private PictureBox pictureBox5;
        private TableLayoutPanel pnlLogin;

	    public ManageSingleLocationForm(UpdateProject project, PublishLocation location)
	    {
	        InitializeComponent();

	        // Pressing Escape now triggers btnCancel, which closes without the prompt.
	        this.CancelButton = this.btnCancel;

	        mProject = project;
	        mLocation = location;
	        // Captured before any edit so getHasGlobalDataChange can compare it with the live
	        // location setting.
	        mSkipWarningForLocation = mLocation.DoNotUpdateGlobalData;
	        // Passing this form as the container lets the animation query IsDisposed, Visible and
	        // SupportsInvoke through the explicit interface members below.
	        mListStatusAnimation = new Animation<Image>(this);
	        mListStatusAnimation.Animate += mListStatusAnimation_Animate;
	        mFileCache = new UpdateFileCache(mProject, mLocation);
	        lblPublishLocation.Text = mLocation.GetDisplayText();
	        // The icon is chosen from the upload directory, replacing the default server image set
	        // by the designer.
	        picServer.Image = FileSourceImageHelper.GetFileSourceImage(
                mLocation.GetUploadDirectory(project));
            list.ApplicationId = mProject.ApplicationId;
	        // Only prepares the list; loading starts in OnShown.
	        list.Initialize(mProject, mLocation);
	    }

	    protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // The editor is cleared before the file cache it was given in ShowUpdates is
                // disposed.
                editor.ClearUpdate();
                mFileCache.Dispose();
                if (mListStatusAnimation != null)
                    mListStatusAnimation.Dispose();

                if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Starting the check here, not in the constructor, means list events arrive only once the
        /// form and its handle exist.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            list.StartChecking(null, null);
        }

        /// <summary>
        /// Called on every animation tick to push the current frame into the help control.
        /// </summary>
        private void mListStatusAnimation_Animate(object sender, AnimationEventArgs<Image> e)
        {
            hlpUpdateList.Image = mListStatusAnimation.CurrentFrame;
        }

        private void list_StatusImageChanged(object sender, EventArgs e)
        {
            // The list's status image becomes the animation source; the frame is copied at once,
            // and the help control is hidden when there is no image.
            mListStatusAnimation.Data = list.StatusImage;
            hlpUpdateList.Image = mListStatusAnimation.CurrentFrame;
            hlpUpdateList.Visible = hlpUpdateList.Image != null;
        }

        private void list_StatusTextChanged(object sender, EventArgs e)
        {
            hlpUpdateList.HelpText = list.StatusText;
        }

        private void list_ErrorChanged(object sender, EventArgs e)
        {
            // Both panels are hidden first so only the one matching the new error is shown, and
            // clearing the error hides both.
            pnlRepair.Visible = pnlLogin.Visible = false;
            // A load failure offers repair only when a saved copy of the directory exists for this
            // upload directory; without one, both panels stay hidden and checking is not stopped.
            if (list.Error is UpdateDirectoryLoadException)
            {
                SavedDirectorFile savedDirector = mProject.GetSavedDirector(
                    mLocation.GetUploadDirectory(mProject));
                if (savedDirector != null)
                {
                    // The prompt shows when the saved copy was created, converted from UTC to
                    // local time.
                    lblCorruptedPublishLocation.Text = string.Format(CultureInfo.CurrentCulture, 
                        Properties.Resources.PublishSettingsPage_CorruptRepairPromptFormat,
                        savedDirector.CreatedTimeUtc.ToLocalTime());
                    // Checking stops while the repair panel is up.
                    list.StopChecking();
                    pnlRepair.Visible = true;
                    return;
                }
            }
            else if (Engine.FileTransferHelper.IsCredentialsError(list.Error))
            {
                txtUserName.Text = mLocation.GetUserName(null);
                if (mLocation.GetHasPassword())
                {
                    // Put something there so we know one is saved, but won't
                    // see it
                    txtPassword.Text = new String(' ', 10);
                }
                else
                {
                    txtPassword.Text = string.Empty;
                }
                // Setting txtPassword.Text above raises TextChanged, which sets the flag, so it is
                // reset here afterwards.
                mChangedPassword = false;
                chkStoreCredentials.Checked = mLocation.StoreCredentials;
                // Checking is paused until btnLogin restarts it with the new credentials.
                list.StopChecking();
                pnlLogin.Visible = true;
            }

        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            // Fires for programmatic changes too, which is why list_ErrorChanged resets the flag
            // after filling the box.
            mChangedPassword = true;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            pnlLogin.Visible = false;
            mLocation.SetUserName(txtUserName.Text, null);
            // The saved password is overwritten only when the user edited the box, so the
            // ten-space filler is never stored as a password.
            if (mChangedPassword)
            {
                mLocation.SetPassword(txtPassword.Text, null);
            }
            mLocation.StoreCredentials = chkStoreCredentials.Checked;
            // Restarting the check goes back through ErrorChanged, which shows the login panel
            // again if the new credentials also fail.
            list.StartChecking(null, null);
        }

        private void list_DirectoryCheckCompleted(object sender, EventArgs e)
        {
            // When the location already has a directory, its global data is used; otherwise
            // defaults are created from the project. Both fields get the same object, so no
            // global-data change is pending yet.
            if (list.HasDirector)
                mChangedGlobalData = mOriginalGlobalData = list.GetGlobalData();
            else
                mChangedGlobalData = mOriginalGlobalData = UpdateDirectoryGlobalData.CreateForProject(mProject);

            // Editing controls become usable from here; the placeholder is swapped for the
            // no-update panel and the first item, if any, is selected.
            showGlobalDataStatus();
            pnlEditNoUpdatesText.Enabled = true;
            pnlNoUpdate.Visible = true;
            pnlPlaceholder.Visible = false;
            mIsEditing = true;
            // With an empty list nothing is selected, so the no-update panel stays visible.
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        private void showGlobalDataStatus()
        {
            // The notice panel shows whenever the global data or the location's skip setting
            // differs from its starting value.
            pnlNoUpdatesAvailableChanged.Visible = getHasGlobalDataChange();
        }

        /// <summary>
        /// Pushes the editor's pending edits back into the list; callers run it before reading the
        /// list for changes or publishing. It does nothing until the first check completes.
        /// </summary>
        private void updateData()
        {
            if (mIsEditing)
            {
                editor.UpdateList();
            }
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which shows the no-update panel and
            // hides the editor.
            if (list.SelectedIndex >= 0)
            {
                pnlNoUpdate.Visible = false;
                // The selection is copied into a plain array so the editor gets a snapshot of the
                // multi-selection.
                int[] selectedIndices = new int[list.SelectedIndices.Count];
                for (int i = 0; i < selectedIndices.Length; i++)
                    selectedIndices[i] = list.SelectedIndices[i];
                editor.ShowUpdates(mProject, mFileCache, mLocation, list, selectedIndices);
                editor.Visible = true;
            }
            else
            {
                pnlNoUpdate.Visible = true;
                editor.Visible = false;
            }
        }

        private void list_DataChanged(object sender, EventArgs e)
        {
            // Data changes before editing starts are ignored; once enabled, Publish is not
            // disabled again here.
            if (mIsEditing)
                btnPublish.Enabled = true;
        }

        private bool getHasGlobalDataChange()
        {
            // Either the skip setting differs from its original value or the global data object
            // was replaced by the edit dialog.
            if (mSkipWarningForLocation != mLocation.DoNotUpdateGlobalData)
                return true;
            else if (mChangedGlobalData != mOriginalGlobalData)
                return true;

            return false;
        }

	    /// <summary>
	    /// Reports unpublished edits: false before editing starts; otherwise pushes editor state,
	    /// then checks global data and then each list item for a replace or remove flag, returning
	    /// on the first hit.
	    /// </summary>
	    private bool getHasChanges()
	    {
	        if (!mIsEditing)
	        {
	            return false;
	        }

	        // Without this, edits still held in the editor would not show as replaced items.
	        updateData();

	        if (getHasGlobalDataChange())
	            return true;

	        for(int i = 0; i < list.Items.Count; i++)
	        {
	            if (list.GetIsUpdateReplacedAt(i) ||
                    list.GetIsUpdateRemovedAt(i))
	            {
	                return true;
	            }
	        }

	        return false;
	    }

        /// <summary>
        /// Returns true when closing may go on: no changes, the user chose No to discard them, or
        /// publishing fully completed. Cancel returns false so the form stays open.
        /// </summary>
        private bool promptAndPublishIfNeeded()
        {
            if (!getHasChanges())
                return true;

            DialogResult result = ErrorInfoDialog.ShowMessage(this,
                Properties.Resources.EditPublishLocation_UnpublishedChangesWarning_MainText,
                Properties.Resources.EditPublishLocation_UnpublishedChangesWarning_Details,
                MessageBoxIcon.Question,
                Properties.Resources.EditPublishLocation_UnpublishedChangesWarning_YesButton, DialogResult.Yes,
                Properties.Resources.EditPublishLocation_UnpublishedChangesWarning_NoButton, DialogResult.No,
                Properties.Resources.Button_Cancel, DialogResult.Cancel, 1, 3);
            if (result == DialogResult.No)
                return true;
            if (result == DialogResult.Cancel)
                return false;
            return publish();
        }

        /// <summary>
        /// The download task comes first; the update tasks that follow read the directory it leaves
        /// under "Director" and check it against the snapshots taken here before changing it.
        /// </summary>
        private bool publish()
        {
            List<BackgroundTask> tasks = new List<BackgroundTask>();
            tasks.Add(new DownloadDirectoryTask(mLocation, false));
            if (getHasGlobalDataChange())
            {
                tasks.Add(new UpdateGlobalDataTask(
                    mOriginalGlobalData, mChangedGlobalData));
            }
            List<Version> removedVersions = new List<Version>();
            // Remove is checked before replace, so an item flagged both ways is only removed. Each
            // task gets the originally loaded update to detect concurrent edits on the server.
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (list.GetIsUpdateRemovedAt(i))
                {
                    tasks.Add(new RemoveUpdateTask(list.GetOriginalUpdateAt(i)));
                    removedVersions.Add(list.GetUpdateAt(i).Version);
                }
                else if (list.GetIsUpdateReplacedAt(i))
                {
                    tasks.Add(new UpdateUpdateTask(list.GetOriginalUpdateAt(i),
                        list.GetUpdateAt(i)));
                }
            }

            // Queued after all edit tasks so the upload includes every change and can delete the
            // files of versions removed earlier.
            tasks.Add(new PublishChangesTask(mLocation, mSkipWarningForLocation));
            tasks.Add(new PublishAupTask());
            using (BackgroundTasksForm form = new BackgroundTasksForm(mProject,
                Properties.Resources.EditPublishLocation_PublishingTitle,
                tasks))
            {
                // Runs the queued tasks modally; the result counts as success only if every task
                // completed.
                form.ShowDialog(this);
                return form.AllCompleted;
            }
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            // Flushes editor edits into the list before the task list is built from it.
            updateData();
            if (publish())
            {
                // Set only after a full publish so OnClosing closes without asking again; a failed
                // publish leaves the form open.
                mCloseWithoutPrompt = true;
                this.Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Edits still in the editor are pushed first so the prompt sees them.
            updateData();

            if (!mCloseWithoutPrompt)
            {
                // A false result means the user cancelled or publishing did not complete, so the
                // close is cancelled and checking keeps running.
                if (!promptAndPublishIfNeeded())
                {
                    e.Cancel = true;
                    return;
                }
            } 

            // Reached only when the form really closes.
            list.StopChecking();
        }

        private void picEditNoUpdatesText_Click(object sender, EventArgs e)
        {
            editNoUpdatesAvailableText();
        }

        private void lnkEditNoUpdatesText_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            editNoUpdatesAvailableText();
        }

        private void editNoUpdatesAvailableText()
        {
            // Editor edits are pushed before the modal dialog opens.
            updateData();
            using (EditNoUpdateDisplayTextForm form = new EditNoUpdateDisplayTextForm(
                mProject, mLocation, mChangedGlobalData))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    mChangedGlobalData = form.GlobalData;
                    // The skip flag becomes true exactly when the global data now differs from the
                    // snapshot, and that value is later passed to PublishChangesTask.
                    mSkipWarningForLocation = mChangedGlobalData != mOriginalGlobalData;
                    showGlobalDataStatus();
                    // Publish is enabled only after the check has completed, since publishing
                    // needs the loaded list.
                    if (getHasGlobalDataChange() && mIsEditing)
                        btnPublish.Enabled = true;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closes without the prompt, so unpublished edits are discarded.
            mCloseWithoutPrompt = true;
            Close();
        }

        bool IAnimationContainer.IsDisposed
        {
            get { return IsDisposed; }
        }

        bool IAnimationContainer.Visible
        {
            get { return Visible; }
        }

	    /// <summary>
	    /// Reports false until the window handle exists, since controls cannot marshal calls to the
	    /// UI thread before then.
	    /// </summary>
	    public bool SupportsInvoke
	    {
	        get { return IsHandleCreated; }
	    }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageSingleLocationForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.hlpUpdateList = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
            this.picServer = new System.Windows.Forms.PictureBox();
            this.lblPublishLocation = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnPublish = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlNoUpdate = new System.Windows.Forms.Panel();
            this.gradientHeaderControl1 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.GradientHeaderControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnlRepair = new System.Windows.Forms.TableLayoutPanel();
            this.lblCorruptedPublishLocation = new System.Windows.Forms.Label();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.editor = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.DirectoryUpdateEditor();
            this.pnlLogin = new System.Windows.Forms.TableLayoutPanel();
            this.btnLogin = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.chkStoreCredentials = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlPlaceholder = new System.Windows.Forms.Panel();
            this.pnlNoUpdatesAvailableChanged = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlEditNoUpdatesText = new System.Windows.Forms.Panel();
            this.lnkEditNoUpdatesText = new System.Windows.Forms.LinkLabel();
            this.picEditNoUpdatesText = new System.Windows.Forms.PictureBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.list = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picServer)).BeginInit();
            this.pnlNoUpdate.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlRepair.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.pnlLogin.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.pnlNoUpdatesAvailableChanged.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.pnlEditNoUpdatesText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picEditNoUpdatesText)).BeginInit();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Window;
            this.panel3.Controls.Add(this.hlpUpdateList);
            this.panel3.Controls.Add(this.picServer);
            this.panel3.Controls.Add(this.lblPublishLocation);
            this.panel3.Controls.Add(this.label1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panel3.Name = "panel3";
            // 
            // hlpUpdateList
            // 
            this.hlpUpdateList.FadeImage = false;
            resources.ApplyResources(this.hlpUpdateList, "hlpUpdateList");
            this.hlpUpdateList.Name = "hlpUpdateList";
            this.hlpUpdateList.ShowImageInTooltip = false;
            this.hlpUpdateList.UseDefaultImage = false;
            // 
            // picServer
            // 
            resources.ApplyResources(this.picServer, "picServer");
            this.picServer.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.WebServer32;
            this.picServer.Name = "picServer";
            this.picServer.TabStop = false;
            // 
            // lblPublishLocation
            // 
            resources.ApplyResources(this.lblPublishLocation, "lblPublishLocation");
            this.lblPublishLocation.AutoEllipsis = true;
            this.lblPublishLocation.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblPublishLocation.Name = "lblPublishLocation";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnPublish
            // 
            resources.ApplyResources(this.btnPublish, "btnPublish");
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlNoUpdate
            // 
            this.pnlNoUpdate.BackColor = System.Drawing.SystemColors.Window;
            this.pnlNoUpdate.Controls.Add(this.gradientHeaderControl1);
            resources.ApplyResources(this.pnlNoUpdate, "pnlNoUpdate");
            this.pnlNoUpdate.Name = "pnlNoUpdate";
            // 
            // gradientHeaderControl1
            // 
            resources.ApplyResources(this.gradientHeaderControl1, "gradientHeaderControl1");
            this.gradientHeaderControl1.LeftMargin = 0;
            this.gradientHeaderControl1.LeftText = "(No update selected)";
            this.gradientHeaderControl1.Name = "gradientHeaderControl1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panel2.Controls.Add(this.pnlRepair);
            this.panel2.Controls.Add(this.editor);
            this.panel2.Controls.Add(this.pnlNoUpdate);
            this.panel2.Controls.Add(this.pnlLogin);
            this.panel2.Controls.Add(this.pnlPlaceholder);
            this.panel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panel2.Name = "panel2";
            // 
            // pnlRepair
            // 
            this.pnlRepair.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.pnlRepair, "pnlRepair");
            this.pnlRepair.Controls.Add(this.lblCorruptedPublishLocation, 1, 0);
            this.pnlRepair.Controls.Add(this.pictureBox5, 0, 0);
            this.pnlRepair.Name = "pnlRepair";
            // 
            // lblCorruptedPublishLocation
            // 
            resources.ApplyResources(this.lblCorruptedPublishLocation, "lblCorruptedPublishLocation");
            this.lblCorruptedPublishLocation.Name = "lblCorruptedPublishLocation";
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Error32;
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // editor
            // 
            this.editor.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.editor, "editor");
            this.editor.ForeColor = System.Drawing.SystemColors.WindowText;
            this.editor.Name = "editor";
            // 
            // pnlLogin
            // 
            this.pnlLogin.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.pnlLogin, "pnlLogin");
            this.pnlLogin.Controls.Add(this.btnLogin, 1, 2);
            this.pnlLogin.Controls.Add(this.panel4, 1, 1);
            this.pnlLogin.Controls.Add(this.pictureBox3, 0, 0);
            this.pnlLogin.Controls.Add(this.label2, 1, 0);
            this.pnlLogin.Name = "pnlLogin";
            // 
            // btnLogin
            // 
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.chkStoreCredentials);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.txtPassword);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.txtUserName);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // chkStoreCredentials
            // 
            resources.ApplyResources(this.chkStoreCredentials, "chkStoreCredentials");
            this.chkStoreCredentials.Name = "chkStoreCredentials";
            this.chkStoreCredentials.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txtUserName
            // 
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Key32;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pnlPlaceholder
            // 
            this.pnlPlaceholder.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.pnlPlaceholder, "pnlPlaceholder");
            this.pnlPlaceholder.Name = "pnlPlaceholder";
            // 
            // pnlNoUpdatesAvailableChanged
            // 
            resources.ApplyResources(this.pnlNoUpdatesAvailableChanged, "pnlNoUpdatesAvailableChanged");
            this.pnlNoUpdatesAvailableChanged.Controls.Add(this.label5);
            this.pnlNoUpdatesAvailableChanged.Controls.Add(this.pictureBox4);
            this.pnlNoUpdatesAvailableChanged.Name = "pnlNoUpdatesAvailableChanged";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.NewAnnotation;
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.pnlEditNoUpdatesText);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pnlEditNoUpdatesText
            // 
            this.pnlEditNoUpdatesText.Controls.Add(this.lnkEditNoUpdatesText);
            this.pnlEditNoUpdatesText.Controls.Add(this.picEditNoUpdatesText);
            resources.ApplyResources(this.pnlEditNoUpdatesText, "pnlEditNoUpdatesText");
            this.pnlEditNoUpdatesText.Name = "pnlEditNoUpdatesText";
            // 
            // lnkEditNoUpdatesText
            // 
            resources.ApplyResources(this.lnkEditNoUpdatesText, "lnkEditNoUpdatesText");
            this.lnkEditNoUpdatesText.Name = "lnkEditNoUpdatesText";
            this.lnkEditNoUpdatesText.TabStop = true;
            this.lnkEditNoUpdatesText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEditNoUpdatesText_LinkClicked);
            // 
            // picEditNoUpdatesText
            // 
            this.picEditNoUpdatesText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picEditNoUpdatesText.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.EditText;
            resources.ApplyResources(this.picEditNoUpdatesText, "picEditNoUpdatesText");
            this.picEditNoUpdatesText.Name = "picEditNoUpdatesText";
            this.picEditNoUpdatesText.TabStop = false;
            this.picEditNoUpdatesText.Click += new System.EventHandler(this.picEditNoUpdatesText_Click);
            // 
            // panel5
            // 
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Controls.Add(this.list);
            this.panel5.Name = "panel5";
            // 
            // list
            // 
            resources.ApplyResources(this.list, "list");
            this.list.FormattingEnabled = true;
            this.list.Name = "list";
            this.list.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.list.ShowUpdateToolTips = false;
            this.list.StatusImageChanged += new System.EventHandler(this.list_StatusImageChanged);
            this.list.StatusTextChanged += new System.EventHandler(this.list_StatusTextChanged);
            this.list.ErrorChanged += new System.EventHandler(this.list_ErrorChanged);
            this.list.DirectoryCheckCompleted += new System.EventHandler(this.list_DirectoryCheckCompleted);
            this.list.DataChanged += new System.EventHandler(this.list_DataChanged);
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            // 
            // ManageSingleLocationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pnlNoUpdatesAvailableChanged);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnPublish);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel5);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageSingleLocationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picServer)).EndInit();
            this.pnlNoUpdate.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlRepair.ResumeLayout(false);
            this.pnlRepair.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.pnlLogin.ResumeLayout(false);
            this.pnlLogin.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.pnlNoUpdatesAvailableChanged.ResumeLayout(false);
            this.pnlNoUpdatesAvailableChanged.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.pnlEditNoUpdatesText.ResumeLayout(false);
            this.pnlEditNoUpdatesText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picEditNoUpdatesText)).EndInit();
            this.panel5.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Replaces the downloaded directory's global data with the edited version, but first
        /// checks that nobody changed it since this form loaded it.
        /// </summary>
        private class UpdateGlobalDataTask : BackgroundTask
        {
            private UpdateDirectoryGlobalData mOldData;
            private UpdateDirectoryGlobalData mNewData;

            public UpdateGlobalDataTask(
                UpdateDirectoryGlobalData oldData,
                UpdateDirectoryGlobalData newData) :
                base(Properties.Resources.UpdateGlobalDataTask_Title, 
                false)
            {
                mOldData = oldData;
                mNewData = newData;
            }

            protected override bool PerformCore(UpdateProject project, 
                System.Collections.Generic.Dictionary<object, object> properties, 
                Update.Engine.Core.IUpdateLog log)
            {
                // -1 is the value these tasks report when no percentage is known.
                ReportProgress(-1);

                UpdateDirectory director =
                    (UpdateDirectory)properties["Director"];

                // A mismatch means the server's global data differs from the snapshot; the user
                // must choose Yes to overwrite it, and any other result fails the task.
                if (director.GlobalData != mOldData)
                {
                    log.WriteLine(Properties.Resources.UpdateGlobalDataTask_Log_FoundDifferent);
                    using (GlobalDataConcurrencyErrorForm form = new GlobalDataConcurrencyErrorForm())
                    {
                        if (ShowDialog(form, DialogResult.No) != DialogResult.Yes)
                        {
                            log.WriteLine(Properties.Resources.UpdateGlobalDataTask_Log_LeavingChangedData);
                            return false;
                        }
                        else
                        {
                            log.WriteLine(Properties.Resources.UpdateGlobalDataTask_Log_ChangingChangedData);
                        }
                    }
                }

                director.ReplaceGlobalData(mNewData);
                log.WriteLine(Properties.Resources.UpdateGlobalDataTask_Log_Updated);

                return true;
            }
        }

        /// <summary>
        /// Replaces one update in the downloaded directory with the edited version after three
        /// checks against the originally loaded copy.
        /// </summary>
        private class UpdateUpdateTask : BackgroundTask
        {
            private UpdateDirectoryUpdate mOldUpdate;
            private UpdateDirectoryUpdate mNewUpdate;

            public UpdateUpdateTask(
                UpdateDirectoryUpdate oldUpdate, UpdateDirectoryUpdate newUpdate) :
                base(string.Format(CultureInfo.CurrentCulture, Properties.Resources.UpdateUpdateTask_TitleFormat, oldUpdate.Version),
                false)
            {
                mOldUpdate = oldUpdate;
                mNewUpdate = newUpdate;
            }

            protected override bool PerformCore(UpdateProject project, 
                System.Collections.Generic.Dictionary<object, object> properties, 
                Update.Engine.Core.IUpdateLog log)
            {
                ReportProgress(-1);

                UpdateDirectory director =
                    (UpdateDirectory)properties["Director"];

                // Fails when the update was deleted on the server after this form loaded it.
                if (!director.ContainsUpdate(mOldUpdate.Version))
                {
                    log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_CannotUpdateRemovedUpdate);
                    return false;
                }

                UpdateDirectoryUpdate currentUpdate = director.GetUpdate(mOldUpdate.Version);
                // Fails when the update under this version no longer matches the loaded copy's
                // fixed data, so it is treated as replaced.
                if (!UpdateDirectoryUpdate.UpdatesMatchFixedData(currentUpdate, mOldUpdate))
                {
                    log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_CannotUpdateReplacedUpdate);
                    return false;
                }

                // Only the changeable data differs, so the user may choose to overwrite it;
                // anything but Yes fails the task.
                if (!UpdateDirectoryUpdate.UpdatesMatchChangableData(currentUpdate, mOldUpdate))
                {
                    log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_FoundDifferentData);
                    using (UpdateConcurrencyErrorForm form = new UpdateConcurrencyErrorForm(string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.UpdateUpdateTask_ItemNameFormat, mOldUpdate.Version)))
                    {
                        if (ShowDialog(form, DialogResult.No) != DialogResult.Yes)
                        {
                            log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_LeavingChangedData);
                            return false;
                        }
                        else
                        {
                            log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_ChangingChangedData);
                        }
                    }
                }

                director.AddOrReplaceUpdate(mNewUpdate);
                log.WriteLine(Properties.Resources.UpdateUpdateTask_Log_Updated);

                return true;
            }
        }

        /// <summary>
        /// Removes one update from the downloaded directory after the same existence and
        /// concurrency checks as UpdateUpdateTask, and records its version so the upload task can
        /// delete its file.
        /// </summary>
        private class RemoveUpdateTask : BackgroundTask
        {
            private UpdateDirectoryUpdate mOldUpdate;

            public RemoveUpdateTask(UpdateDirectoryUpdate oldUpdate) :
                base(string.Format(CultureInfo.CurrentCulture, Properties.Resources.RemoveUpdateTask_TitleFormat, oldUpdate.Version),
                false)
            {
                mOldUpdate = oldUpdate;
            }

            protected override bool PerformCore(UpdateProject project, 
                System.Collections.Generic.Dictionary<object, object> properties, 
                Update.Engine.Core.IUpdateLog log)
            {
                ReportProgress(-1);

                UpdateDirectory director =
                    (UpdateDirectory)properties["Director"];

                if (!director.ContainsUpdate(mOldUpdate.Version))
                {
                    log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_CannotRemoveRemovedUpdate);
                    return false;
                }

                UpdateDirectoryUpdate currentUpdate = 
                    director.GetUpdate(mOldUpdate.Version);
                if (!UpdateDirectoryUpdate.UpdatesMatchFixedData(currentUpdate, mOldUpdate))
                {
                    log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_CannotRemoveReplacedUpdate);
                    return false;
                }

                if (!UpdateDirectoryUpdate.UpdatesMatchChangableData(currentUpdate, mOldUpdate))
                {
                    log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_FoundDifferentData);
                    using (UpdateConcurrencyErrorForm form = new UpdateConcurrencyErrorForm(string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.RemoveUpdateTask_ItemNameFormat, mOldUpdate.Version)))
                    {
                        if (ShowDialog(form, DialogResult.No) != DialogResult.Yes)
                        {
                            log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_LeavingChangedData);
                            return false;
                        }
                        else
                        {
                            log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_ChangingChangedData);
                        }
                    }
                }

                director.RemoveUpdate(mOldUpdate.Version);
                System.Collections.Generic.List<Version> versions;
                // The first removal creates the shared list and later ones append to it, so
                // PublishChangesTask sees every removed version in one list.
                if (properties.ContainsKey("VersionsToRemove"))
                {
                    versions = (System.Collections.Generic.List<Version>)
                        properties["VersionsToRemove"];
                }
                else
                {
                    versions = new System.Collections.Generic.List<Version>();
                    properties.Add("VersionsToRemove", versions);
                }
                versions.Add(mOldUpdate.Version);
                log.WriteLine(Properties.Resources.RemoveUpdateTask_Log_Removed);

                return true;
            }
        }

        /// <summary>
        /// Backs up and uploads the edited directory as Director.Xml, then deletes the file of each
        /// version recorded by the remove tasks.
        /// </summary>
        private class PublishChangesTask : PublishTask
        {
            private bool mNewSkipLocationWarning;
            private int mReservedPercent;

            public PublishChangesTask(
                PublishLocation location, bool newSkipLocationWarning) :
                base(MakeUpdate.Properties.Resources.PublishUpdateTask_TitleFormat,
                location, true)
            {
                mNewSkipLocationWarning = newSkipLocationWarning;
            }

            protected override bool PerformCore(UpdateProject project, 
                System.Collections.Generic.Dictionary<object, object> properties, 
                Update.Engine.Core.IUpdateLog log)
            {
                ReportProgress(-1);

                UpdateDirectory director =
                    (UpdateDirectory)properties["Director"];

                System.Collections.Generic.List<Version> versionsToRemove;
                object value;
                if (properties.TryGetValue("VersionsToRemove", out value))
                {
                    versionsToRemove = (System.Collections.Generic.List<Version>)value;
                }
                else
                {
                    versionsToRemove = new System.Collections.Generic.List<Version>();
                }

                // Up to 10 percent of the bar is kept for deletes, one point per removed version;
                // with 3 removed versions 3 points are reserved, and with none the upload fills
                // the whole bar.
                mReservedPercent = Math.Min(10, versionsToRemove.Count);

                log.WriteLine(MakeUpdate.Properties.Resources.PublishUpdateTask_Log_BackingUp);
                // The local backup and project save happen before the upload, so a copy of the
                // directory is kept even if the upload fails.
                project.SaveDirectorFile(Location.GetUploadDirectory(project), director);
                project.EnsureSaved();

                string uploadDirectory = Engine.FileTransferHelper.AppendPath(
                    Location.GetUploadDirectory(project),
                    "Director.Xml");

                FileUploader uploader = new FileUploader();
                // Upload progress events are wired only when the uploader reports progress support
                // for this path; otherwise progress stays at -1.
                bool sessionStatusAvailable =
                    uploader.SupportsProgressForPath(uploadDirectory,
                    Location.GetUserName(null),
                    Location.GetPassword(null),
                    Utilities.UserPreferences.WebProxy);
                try
                {
                    if (sessionStatusAvailable)
                    {
                        ReportProgress(0);
                        uploader.UploadProgressChanged +=
                            uploader_UploadProgressChanged;
                    }
                    else
                    {
                        ReportProgress(-1);
                    }

                    // Last cancellation point before the location setting is changed and the
                    // upload starts.
                    CheckCancel();

                    bool oldDoNotUpdateGlobalData =
                        Location.DoNotUpdateGlobalData;
                    try
                    {
                        // The new skip setting is written before the upload and restored to the
                        // old value if anything in this block throws, so a failed upload leaves
                        // the location as it was.
                        Location.DoNotUpdateGlobalData = mNewSkipLocationWarning;

                        log.WriteLine(MakeUpdate.Properties.Resources.PublishUpdateTask_Log_Uploading);
                        using (MemoryStream stream = new MemoryStream())
                        {
                            director.Save(stream,
                                (Location.GetUploadDirectory(project) == ServerLoginManager.PUBLISHLOCATION));
                            // The stream is rewound after saving so the uploader reads it from the
                            // start.
                            stream.Seek(0, SeekOrigin.Begin);

                            uploader.UploadFile(stream, uploadDirectory,
                                Location.GetUserName(null),
                                Location.GetPassword(null),
                                Utilities.UserPreferences.WebProxy,
                                (ThreadStart)null, project.ApplicationId);

                            log.WriteLine(MakeUpdate.Properties.Resources.PublishUpdateTask_Log_Complete);
                        }
                    }
                    catch 
                    {
                        Location.DoNotUpdateGlobalData =
                            oldDoNotUpdateGlobalData;
                        throw;
                    }

                }
                finally
                {
                    if (sessionStatusAvailable)
                    {
                        uploader.UploadProgressChanged -=
                            uploader_UploadProgressChanged;
                    }
                }

                if (versionsToRemove.Count > 0)
                {
                    log.WriteLine(Properties.Resources.PublishChangesTask_Log_StartingDeletes);
                    try
                    {
                        log.Indent();
                        // Each delete runs as a subtask whose failure is logged but does not stop
                        // the loop or fail this task.
                        for (int i = 0; i < versionsToRemove.Count; i++)
                        {
                            Exception subTaskException;
                            TryPerformSubTask(
                                new DeleteUpdateFileTask(
                                    Location, versionsToRemove[i]), out subTaskException);
                            // If subtask failed, log already includes this info

                            if (sessionStatusAvailable)
                                ReportProgress(
                                    100 - mReservedPercent + 
                                    ((i + 1) * mReservedPercent / versionsToRemove.Count));
                        }
                    }
                    finally
                    {
                        log.Unindent();
                    }
                    log.WriteLine(Properties.Resources.PublishChangesTask_Log_FinishedDeletes);
                }

                log.WriteLine(Properties.Resources.PublishChangesTask_Log_Complete);

                return true;
            }

            /// <summary>
            /// Scales upload progress into the unreserved part of the bar; with 3 points reserved,
            /// a 50 percent upload reports 50*97/100 = 48.
            /// </summary>
            private void uploader_UploadProgressChanged(
                object sender, ProgressChangedEventArgs e)
            {
                int percent = e.ProgressPercentage;
                // Leave the reserved part at the end for deleting
                // removed versions.
                percent = percent * (100 - mReservedPercent) / 100;

                // The result is clamped to 0 through 100 before it is reported.
                ReportProgress(Math.Min(100, Math.Max(0, percent)));
            }
        }

        /// <summary>
        /// Deletes the "&lt;version&gt;.zip" file for one removed version from the upload
        /// directory, passing CheckCancel to the uploader as its callback.
        /// </summary>
        private class DeleteUpdateFileTask : PublishTask
        {
            private Version mVersion;

            public DeleteUpdateFileTask(PublishLocation location,
                Version version) :
                base(string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.DeleteUpdateFileTask_TitleFormat, version), 
                location, false)
            {
                mVersion = version;
            }

            protected override bool PerformCore(UpdateProject project, 
                System.Collections.Generic.Dictionary<object, object> properties, 
                Update.Engine.Core.IUpdateLog log)
            {
                ReportProgress(-1);

                FileUploader uploader = new FileUploader();

                CheckCancel();

                log.WriteLine(Properties.Resources.DeleteUpdateFileTask_Log_Starting);

                string filename = Engine.FileTransferHelper.AppendPath(
                    Location.GetUploadDirectory(project), 
                        mVersion + ".zip");
                uploader.DeleteFile(filename, Location.GetUserName(null),
                    Location.GetPassword(null),
                    Utilities.UserPreferences.WebProxy,
                    new ThreadStart(CheckCancel), project.ApplicationId);

                log.WriteLine(Properties.Resources.DeleteUpdateFileTask_Log_Finished);

                return true;
            }
        }
    }
}
