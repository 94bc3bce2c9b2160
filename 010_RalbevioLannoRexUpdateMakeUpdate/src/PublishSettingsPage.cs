/*
 * Lets the user pick which publish locations are active, whether chaining is allowed, and the
 * server access settings of the selected location, while listing updates already found there. Each
 * time the page shows, it reads the project from the wizard's shared data, fills the tree with one
 * checkable node per location and copies the chaining flag. When it hides or is disposed, it
 * writes the checkboxes, the chaining flag and the access lists back before dropping the project
 * and the selection. Selecting a node saves the old location's access settings, then loads the
 * update list and access selector for the new one. Status changes from the update list drive an
 * animated image beside it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Allows the user to specify any additional publish locations and to
    /// select the publish location that should be used for entries in this
    /// page.
    /// </summary>
    internal class PublishSettingsPage : BuildWizardPage, IAnimationContainer
    {
        private const int UpdateListMargin = 2;
        private const int UpdateListImageMargin = 2;
        private const int UpdateListLineMargin = 0;

        /// <summary>
        /// Set only between OnShowing and OnHidden; the tree selection handler treats null as the
        /// page closing.
        /// </summary>
        private UpdateProject mProject;
        /// <summary>
        /// Location whose update list and access settings are currently loaded;
        /// clearSelectedPublishLocation resets it to null.
        /// </summary>
        private PublishLocation mSelectedPublishLocation;
        private System.Windows.Forms.Timer mPublishLocationRecheckTimer;
        private Animation<Image> mListStatusAnimation;
        /// <summary>
        /// Set when the access selector finishes loading before the page has a window handle, so
        /// that OnShown starts the check later.
        /// </summary>
        private bool mPendingCheck;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox chkAllowChaining;
        private MiniHelpControl miniHelpControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TreeView tvPublishLocations;
        private System.Windows.Forms.Label label3;
        private ServerACLSelector serverACLSelector1;
        private UpdateDirectoryList lstPreviousUpdates;
        private MiniHelpControl hlpUpdateList;
        private System.Windows.Forms.Panel panel1;

        #region Construction and Destruction

        /// <summary>
        /// Constructs a new instance of the class with the default initial
        /// settings.
        /// </summary>
        public PublishSettingsPage()
        {
            InitializeComponent();
            // The animation is bound to this page through IAnimationContainer, and each frame it
            // raises is copied into hlpUpdateList.
            mListStatusAnimation = new Animation<Image>(this);
            mListStatusAnimation.Animate += new EventHandler<AnimationEventArgs<Image>>(mListStatusAnimation_Animate);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Saving comes before clearing the selection because saveToPublishLocation needs
                // the selected location to store its access lists.
                saveToProject();
                lstPreviousUpdates.Uninitialize();
                clearSelectedPublishLocation();
                uninitialize();
                if (mListStatusAnimation != null)
                {
                    mListStatusAnimation.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Overriden Methods

        protected override void OnMovingToPreviousPage(GetPageEventArgs e)
        {
            base.OnMovingToPreviousPage(e);
            // Back always returns to the build settings page and Next always goes to the publish
            // progress page, whatever the base class chose.
            e.Page = GetPage<BuildSettingsPage>();
        }

        protected override void OnMovingToNextPage(GetPageEventArgs e)
        {
            base.OnMovingToNextPage(e);
            e.Page = GetPage<PublishProgressPage>();
        }

        protected override void OnShowing(EventArgs e)
        {
            base.OnShowing(e);
            // Clear out the publish locations that we tried the last time.
            SharedData["RetryLocations"] = null;
            // A missing project leaves the page as it is, since initialize ignores null.
            initialize(GetSharedDataOrDefault<UpdateProject>("Project"));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            loadFromPublishLocation();
            // Uses up the flag left by an access-selector load that finished while no handle
            // existed.
            if (mPendingCheck)
            {
                lstPreviousUpdates.StartChecking(null, null);
                mPendingCheck = false;
            }
        }

        protected override void OnHidden(EventArgs e)
        {
            // Save data into project object.
            base.OnHidden(e);
            // Values go into the project while mProject and the selection are still set;
            // uninitialize drops both only afterwards.
            saveToProject();
            lstPreviousUpdates.StopChecking();
            clearSelectedPublishLocation();
            uninitialize();
        }

        #endregion

        #region Initialization and Uninitialization Private Methods to page

        private void initialize(UpdateProject project)
        {
            if (project != null)
            {
                mProject = project;
                loadFromProject();
            }
        }


        private void uninitialize()
        {
            if (mProject != null)
            {
                mProject = null;
                if (mSelectedPublishLocation != null)
                {
                    clearSelectedPublishLocation();
                }
            }
        }

        #endregion

        #region Update Page Values from Project Methods

        private void loadFromProject()
        {
            if (mProject != null)
            {
                lstPreviousUpdates.ApplicationId = mProject.ApplicationId;
                refreshPublishLocations();
                chkAllowChaining.Checked = mProject.AllowChaining;
                // Next is enabled only when a project has been loaded.
                CanMoveToNextPage = true;
            }
            else
            {
                CanMoveToNextPage = false;
            }
        }

        /// <summary>
        /// Rebuilds the tree from the project's locations and returns whether any of them is
        /// active. Example: with A inactive, B active and C active, and C selected before, B
        /// becomes selected during the loop, C is reselected afterwards, and the result is true.
        /// </summary>
        private bool refreshPublishLocations()
        {
            bool hasActive = false;
            try
            {
                tvPublishLocations.BeginUpdate();

                // store the currently selected item to preserve the current selection
                PublishLocation selected;
                if (tvPublishLocations.SelectedNode != null)
                {
                    selected = (PublishLocation)tvPublishLocations.SelectedNode.Tag;
                }
                else
                {
                    selected = null;
                }

                tvPublishLocations.Nodes.Clear();

                TreeNode reselect = null;
                foreach (PublishLocation location in mProject.PublishLocations)
                {
                    TreeNode node = new TreeNode(location.GetDisplayText());
                    node.Tag = location;
                    node.Checked = location.IsActive;

                    hasActive |= location.IsActive;

                    tvPublishLocations.Nodes.Add(node);
                    if (location.IsActive && tvPublishLocations.SelectedNode == null)
                    {
                        tvPublishLocations.SelectedNode = node;
                    }
                    if (location == selected)
                    {
                        reselect = node;
                    }
                }
                if (reselect != null)
                {
                    tvPublishLocations.SelectedNode = reselect;
                }
            }
            finally
            {
                // EndUpdate runs in finally so that the tree is redrawn even if reading the
                // project throws.
                tvPublishLocations.EndUpdate();
            }
            return hasActive;
        }

        #endregion

        #region Update Project Values from Page Methods

        private void saveToProject()
        {
            if (mProject != null)
            {
                mProject.AllowChaining = chkAllowChaining.Checked;
                // Node i is matched to PublishLocations[i], which relies on
                // refreshPublishLocations having added the nodes in list order.
                for (int i = 0; i < tvPublishLocations.Nodes.Count; i++)
                {
                    mProject.PublishLocations[i].IsActive = tvPublishLocations.Nodes[i].Checked;
                }
                saveToPublishLocation();
                //Rechecking the checkbox value again to be sure - as we have seen checked value getting changed.
                mProject.AllowChaining = chkAllowChaining.Checked;
            }
        }

        #endregion

        private void mListStatusAnimation_Animate(object sender, AnimationEventArgs<Image> e)
        {
            hlpUpdateList.Image = mListStatusAnimation.CurrentFrame;
        }

        private void lstPreviousUpdates_StatusImageChanged(object sender, EventArgs e)
        {
            mListStatusAnimation.Data = lstPreviousUpdates.StatusImage;
            hlpUpdateList.Image = mListStatusAnimation.CurrentFrame;
            // The help control is hidden whenever the current frame is null, for example when the
            // list reports no status image.
            hlpUpdateList.Visible = hlpUpdateList.Image != null;
        }

        private void lstPreviousUpdates_StatusTextChanged(object sender, EventArgs e)
        {
            hlpUpdateList.HelpText = lstPreviousUpdates.StatusText;
        }

        /// <summary>
        /// The update check starts at once and runs again after the access selector finishes
        /// loading; if no handle exists by then, the second start is left to OnShown through
        /// mPendingCheck.
        /// </summary>
        private async void loadFromPublishLocation()
        {
            if (mSelectedPublishLocation == null)
            {
                return;
            }
            // The timer gets a one-second interval and a tick handler here but is not started in
            // this method.
            mPublishLocationRecheckTimer = new System.Windows.Forms.Timer();
            mPublishLocationRecheckTimer.Interval = 1000;
            mPublishLocationRecheckTimer.Tick += new EventHandler(mPublishLocationRecheckTimer_Tick);
            lstPreviousUpdates.Initialize(mProject, mSelectedPublishLocation);
            lstPreviousUpdates.StartChecking(null, null);

            await serverACLSelector1.Initialize(mProject, mSelectedPublishLocation, true);

            if (IsHandleCreated)
            {
                lstPreviousUpdates.StartChecking(null, null);
            }
            else
            {
                mPendingCheck = true;
            }
        }

        private void saveToPublishLocation()
        {
            if ((mSelectedPublishLocation != null) && (mSelectedPublishLocation.ServerACLManager != null))
            {
                mSelectedPublishLocation.ServerACLManager.Mode = serverACLSelector1.VersionAccessMode;
                // Cleared first so that a repeated save replaces the stored lists instead of
                // adding to them.
                mSelectedPublishLocation.ServerACLManager.Lists.Clear();
                // For any mode other than VersionSetting the stored list stays empty. Only lists the user
                // ticked are kept.
                if ((serverACLSelector1.VersionAccessMode == AccessMode.VersionSetting) && (serverACLSelector1.ServerLists != null))
                {
                    foreach (ServerAccessList list in serverACLSelector1.ServerLists)
                    {
                        if (list.IsSelected)
                        {
                            mSelectedPublishLocation.ServerACLManager.Lists.Add(list);
                        }
                    }
                }
            }
        }

        private void mPublishLocationRecheckTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each start produce one tick; the check is then
            // restarted from scratch and completion is subscribed.
            mPublishLocationRecheckTimer.Stop();
            lstPreviousUpdates.StopChecking();
            mPendingCheck = false;
            lstPreviousUpdates.StartChecking(null, null);
            lstPreviousUpdates.DirectoryCheckCompleted += new EventHandler(lstPreviousUpdates_DirectoryCheckCompleted);
        }

        private void lstPreviousUpdates_DirectoryCheckCompleted(object sender, EventArgs e)
        {
            // Removing a newly built delegate works because delegates for the same method and
            // target compare equal.
            lstPreviousUpdates.DirectoryCheckCompleted -= new EventHandler(lstPreviousUpdates_DirectoryCheckCompleted);
        }

        #region IAnimationContainer Members

        bool IAnimationContainer.IsDisposed
        {
            get { return IsDisposed; }
        }

        bool IAnimationContainer.Visible
        {
            get { return Visible; }
        }

        /// <summary>
        /// Invoke needs a window handle, so marshalling to the UI thread is offered only once one
        /// exists.
        /// </summary>
        public bool SupportsInvoke
        {
            get { return IsHandleCreated; }
        }
        #endregion

        /// <summary>
        /// With lstPreviousUpdates.Height 200 and serverACLSelector1.Top 40, the selector becomes
        /// 166 pixels tall.
        /// </summary>
        private void PublishSettingsPage_Showing(object sender, EventArgs e)
        {
            //Resizing this because the default sizes in designer mode only partially fit the space, so the user has to resize the form before being able to see it fully - creating bad user experience
            serverACLSelector1.Height = lstPreviousUpdates.Height - serverACLSelector1.Top + 6;
        }

        private void tvPublishLocations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (mProject == null)
            {
                // Ignore when closing the window.
                return;
            }
            PublishLocation selected;
            if (tvPublishLocations.SelectedNode != null)
            {
                selected = (PublishLocation)tvPublishLocations.SelectedNode.Tag;
            }
            else
            {
                selected = null;
            }

            // Reselecting the same location does nothing, so its check and access settings are not
            // reloaded.
            if (selected != mSelectedPublishLocation)
            {
                // Save off the ACLs to the previous server before going to the new server
                saveToPublishLocation();
                clearSelectedPublishLocation();

                if (selected != null)
                {
                    mSelectedPublishLocation = selected;
                    loadFromPublishLocation();
                }
            }
        }

        /// <summary>
        /// Both child controls are uninitialized and the timer's tick handler is detached before
        /// disposal, so no tick reaches the page after it has let go of its location.
        /// </summary>
        private void clearSelectedPublishLocation()
        {
            mSelectedPublishLocation = null;
            lstPreviousUpdates.Uninitialize();
            serverACLSelector1.Uninitialize();
            if (mPublishLocationRecheckTimer != null)
            {
                mPublishLocationRecheckTimer.Tick -= new EventHandler(mPublishLocationRecheckTimer_Tick);
                mPublishLocationRecheckTimer.Dispose();
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PublishSettingsPage));
            this.chkAllowChaining = new System.Windows.Forms.CheckBox();
            this.miniHelpControl1 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.serverACLSelector1 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.ServerACLSelector();
            this.tvPublishLocations = new System.Windows.Forms.TreeView();
            this.label3 = new System.Windows.Forms.Label();
            this.lstPreviousUpdates = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList();
            this.hlpUpdateList = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkAllowChaining
            // 
            resources.ApplyResources(this.chkAllowChaining, "chkAllowChaining");
            this.chkAllowChaining.Name = "chkAllowChaining";
            this.chkAllowChaining.UseVisualStyleBackColor = true;
            // 
            // miniHelpControl1
            // 
            this.miniHelpControl1.HelpText = resources.GetString("miniHelpControl1.HelpText");
            resources.ApplyResources(this.miniHelpControl1, "miniHelpControl1");
            this.miniHelpControl1.Name = "miniHelpControl1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.serverACLSelector1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // serverACLSelector1
            // 
            resources.ApplyResources(this.serverACLSelector1, "serverACLSelector1");
            this.serverACLSelector1.Name = "serverACLSelector1";
            this.serverACLSelector1.VersionAccessMode = AccessMode.Unrestricted;
            // 
            // tvPublishLocations
            // 
            resources.ApplyResources(this.tvPublishLocations, "tvPublishLocations");
            this.tvPublishLocations.CheckBoxes = true;
            this.tvPublishLocations.FullRowSelect = true;
            this.tvPublishLocations.HideSelection = false;
            this.tvPublishLocations.Name = "tvPublishLocations";
            this.tvPublishLocations.ShowLines = false;
            this.tvPublishLocations.ShowPlusMinus = false;
            this.tvPublishLocations.ShowRootLines = false;
            this.tvPublishLocations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvPublishLocations_AfterSelect);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lstPreviousUpdates
            // 
            resources.ApplyResources(this.lstPreviousUpdates, "lstPreviousUpdates");
            this.lstPreviousUpdates.FormattingEnabled = true;
            this.lstPreviousUpdates.Name = "lstPreviousUpdates";
            this.lstPreviousUpdates.StatusImageChanged += new System.EventHandler(this.lstPreviousUpdates_StatusImageChanged);
            this.lstPreviousUpdates.StatusTextChanged += new System.EventHandler(this.lstPreviousUpdates_StatusTextChanged);
            // 
            // hlpUpdateList
            // 
            this.hlpUpdateList.FadeImage = false;
            resources.ApplyResources(this.hlpUpdateList, "hlpUpdateList");
            this.hlpUpdateList.Name = "hlpUpdateList";
            this.hlpUpdateList.ShowImageInTooltip = false;
            this.hlpUpdateList.UseDefaultImage = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.hlpUpdateList);
            this.panel1.Controls.Add(this.lstPreviousUpdates);
            this.panel1.Name = "panel1";
            // 
            // PublishSettingsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.chkAllowChaining);
            this.Controls.Add(this.tvPublishLocations);
            this.Controls.Add(this.miniHelpControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.DescriptionText = "Publishing makes this update available to your software.";
            this.MainText = "Publish the Update";
            this.Name = "PublishSettingsPage";
            this.NextButtonText = "&Build >";
            this.Showing += new System.EventHandler(this.PublishSettingsPage_Showing);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
