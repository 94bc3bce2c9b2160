/*
 * Main window of the update-builder tool. It opens one update project at a time and shows the
 * start pane while none is open. attachProject and detachProject form a pair: attachProject
 * subscribes to the project's events, sets the working directory, picks the pane that matches the
 * project's UpdateType and enables the commands. detachProject asks whether to push unsaved work
 * to the server, undoes every subscription, deletes the temp working copy and shows the start pane
 * again. The same form also configures an UpdateController that checks for updates of the tool
 * itself, keeps its proxy settings in sync with UserPreferences, and saves the window geometry to
 * those preferences.
 */
using System;
using System.Collections.Generic;
using System.Net;

using System.Windows.Forms;

using System.IO;
using Ralbevio.LannoRex.Update.Controller;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;
using System.Diagnostics;
using System.Drawing;

using Ralbevio.LannoRex.Update.MakeUpdate;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;
using System.Threading.Tasks;
using System.Net.Http;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// The project currently shown, or null while the start pane is visible; attachProject sets
        /// it and detachProject disposes and clears it.
        /// </summary>
        UpdateProject mUpdateProject;
        /// <summary>
        /// Path that saveProject writes to. It is empty when no location is known, and saveProject
        /// then fills it with the temp working-copy path.
        /// </summary>
        string mPersistedLocation;
        /// <summary>
        /// Designer-time location, size and state, captured by saveDefaultSizingPreferences before
        /// any saved preferences are applied; they are restored when the preferences are still at
        /// their defaults.
        /// </summary>
        Point mDefaultLocation;
        Size mDefaultSize;
        FormWindowState mDefaultWindowState;
        /// <summary>
        /// True only while the constructor runs, so that OnMove and OnResize do not write the moves
        /// made during setup back into the user preferences.
        /// </summary>
        bool mLoadingSettings;
        /// <summary>
        /// Controller for updates of this tool itself; Dispose in the designer part disposes it and
        /// sets it to null.
        /// </summary>
        UpdateController mUpdateController;

        /// <summary>
        /// Application id the self-update controller uses when no tester file is present.
        /// </summary>
        public static Guid UPDATESETTINGS_APPID = new Guid("00000000-0000-0000-0000-000000000000");
        /// <summary>
        /// Public key, in XML key-value form, that the self-update controller uses when no tester
        /// file is present.
        /// </summary>
        public static string UPDATESETTINGS_PUBLICKEY = "<RSAKeyValue><Modulus>YOUR_UPDATE_PUBLIC_KEY_MODULUS</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public MainForm()
        {
            // Set before InitializeComponent and applySizingPreferences, both of which can raise
            // Move and Resize; it is cleared as the last step.
            mLoadingSettings = true;

            // Loads the shared action assemblies from the custom-actions folder under the
            // application base directory, with Program's resolve handler available for dependent
            // assemblies.
            ActionAssemblyManager.LoadGlobalReferences(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Resources.CustomActionsFolder),
                new ResolveEventHandler(Program.AppDomain_AssemblyResolve));

            InitializeComponent();

            // The server client is created after InitializeComponent, with the fixed publish
            // location and the proxy from the user's preferences; the other code in this file
            // reaches it through ServerLoginManager.BuilderServer.
            ServerLoginManager.BuilderServer = new LannoRexServer(ServerLoginManager.PUBLISHLOCATION, UserPreferences.GetUserPreferences().WebProxy);
            Utilities.MainForm = this;
            startPane.Parent = this;
            mPersistedLocation = string.Empty;

            // Built with the form's component container.
            mUpdateController = new UpdateController(Container);

            // A local settings file redirects the self-update check to a test location
            if (File.Exists("TesterUpdateLocation.txt"))
            {
                // The file path is relative, so it is resolved against the process current
                // directory at start-up, before updateCurrentDirectory changes it. The file needs
                // at least three lines: a GUID for the application id, the update location, and
                // the public key token.
                string[] testerSettings = File.ReadAllLines("TesterUpdateLocation.txt");
                mUpdateController.ApplicationId = new Guid(testerSettings[0]);
                mUpdateController.UpdateLocation = testerSettings[1];
                mUpdateController.PublicKeyToken = testerSettings[2];
                mUpdateController.ElevationType = UpdateElevationType.LannoRexUpdateService;
            }
            else
            {
                mUpdateController.ApplicationId = UPDATESETTINGS_APPID;
                mUpdateController.UpdateLocation = ServerLoginManager.PUBLISHLOCATION;
                mUpdateController.PublicKeyToken = UPDATESETTINGS_PUBLICKEY;
                mUpdateController.ElevationType = UpdateElevationType.None;
            }

            // Settings below apply in both branches, whichever source supplied the application id
            // and location.
            mUpdateController.ClientAccessKey = UserPreferences.GetUserPreferences().ClientAccessKey;
            mUpdateController.UseHostAssemblyVersion = true;
            mUpdateController.EnableAutoChaining = true;
            // UpdateStarting lets the form cancel an update when the user keeps development tools
            // open or declines to release the project.
            mUpdateController.UpdateStarting += mUpdateController_UpdateStarting;

            // From here on every preference change is pushed to the controller; the call below
            // copies the current values once, because the event reports only later changes.
            Utilities.UserPreferences.PropertyChanged += UserPreferences_PropertyChanged;
            setUpdateControllerProxySettings(Utilities.UserPreferences);

            // No project is open yet, so this disables every project command.
            enableCommands();

            // The defaults must be captured before applySizingPreferences overwrites Location,
            // Size and WindowState.
            saveDefaultSizingPreferences();
            applySizingPreferences();

            mLoadingSettings = false;
        }

        /// <summary>
        /// Read-only view of the current project; null when none is open.
        /// </summary>
        internal UpdateProject Project
        {
            get
            {
                return mUpdateProject;
            }
        }

        /// <summary>
        /// Opening is cancelled when the current project cannot be released at once.
        /// </summary>
        private async void startPane_ProjectOpening(object sender, CancelEventArgs e)
        {
            Task<bool> detaching = detachProject();
            // If detachProject completed synchronously, its result decides the outcome, and false
            // (the user cancelled, or the server save failed) cancels the opening. If it is still
            // waiting on the server save, the opening is cancelled at once, because the event
            // arguments are read when this handler returns.
            e.Cancel = !detaching.IsCompleted || !await detaching;
        }

        private void startPane_ProjectOpened(object sender, ProjectOpenedEventArgs e)
        {
            // The opened project becomes current, and its save location, or an empty string,
            // becomes the target for later saves.
            attachProject(e.Project);
            mPersistedLocation = e.Project.SaveLocation ?? string.Empty;
        }

        private void startPane_ProjectLoadFailed(object sender, ProjectLoadFailedEventArgs e)
        {
            // The file name is passed along but the message is built from the exception type
            // alone.
            handleProjectLoadFailed(e.Error, e.FileName);
        }

        private void handleProjectLoadFailed(Exception error, string fileName)
        {
            string msg;

            // Order matters for derived types: FileNotFoundException and
            // DirectoryNotFoundException are IOExceptions and land here with their own message
            // text, while the other branches use fixed resource strings.
            if (error is IOException)
            {
                msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.OpeningProjectError_IOException, error.Message);
            }
            else if (error is UnauthorizedAccessException)
            {
                msg = Properties.Resources.OpeningProjectError_UnauthorizedAccessException;
            }
            else if ((error is InvalidOperationException) || (error is XmlException) || (error is XmlSchemaValidationException))
            {
                msg = Properties.Resources.OpeningProjectError_Invalid;
            }
            else if (error is ReadOnlyException)
            {
                msg = Properties.Resources.OpeningProjectError_CannotConvertReadOnly;
            }
            else
            {
                msg = Properties.Resources.OpeningProjectError;
            }

            // Utilities.MsgBoxOptions(this) supplies the right-to-left options that match this
            // form.
            MessageBox.Show(msg, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
        }

        private async void openProject(string path)
        {
            // The current project must be released first; if the user cancels its save prompt or
            // the server push fails, nothing is loaded.
            if (!await detachProject())
            {
                return;
            }

            // The helper reports through two out values that are checked independently, so an
            // error message can be shown and a project still be attached if both come back set.
            ProjectLoadHelper.TryLoadUpdateProject(this, this, path,
                out UpdateProject project, out Exception error);

            if (error != null)
            {
                handleProjectLoadFailed(error, path);
            }

            if (project != null)
            {
                attachProject(project);
                // Later saveProject(false) calls write back to the file that was opened.
                mPersistedLocation = path;
                // Preferences are saved right after a successful open.
                Utilities.UserPreferences.Save();
            }
        }

        private bool saveProject(bool forceNewLocation)
        {
            // Returns false with nothing open; callers treat false as "not saved".
            if (mUpdateProject == null)
            {
                return false;
            }

            // With forceNewLocation, or when no path is known, the project is written to a working
            // copy in the temp folder named after its ApplicationId with the .aup extension;
            // detachProject later deletes exactly this path.
            if (forceNewLocation || string.IsNullOrEmpty(mPersistedLocation))
            {
                mPersistedLocation = Path.Combine(Path.GetTempPath(), string.Format("{0}.aup", mUpdateProject.ApplicationId));
            }

            using (new WaitCursor(this))
            {
                try
                {
                    mUpdateProject.SaveUpdateProject(mPersistedLocation);
                    // A save can change the project's action base directory, so the process
                    // working directory is refreshed.
                    updateCurrentDirectory();
                }
                catch (IOException)
                {
                    // CenterWinDialog centers the message box over this form while the block is
                    // open.
                    using (new CenterWinDialog(this))
                    {
                        MessageBox.Show(this, Properties.Resources.SaveError, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                        return false;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    using (new CenterWinDialog(this))
                    {
                        MessageBox.Show(this, Properties.Resources.SaveError, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                    }

                    return false;
                }
                catch (InvalidOperationException)
                {
                    using (new CenterWinDialog(this))
                    {
                        MessageBox.Show(this, Properties.Resources.Error_CannotSaveActions, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                    }

                    return false;
                }
                catch (ReadOnlyException)
                {
                }
            }

            return true;
        }

        private static FileAttributes getFileAttributes(string path)
        {
            FileAttributes attributes = FileAttributes.Normal;

            try
            {
                attributes = File.GetAttributes(path);
            }
            catch (ArgumentException)
            {
            }
            catch (PathTooLongException)
            {
            }
            catch (NotSupportedException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            return attributes;
        }

        private async void cmdCloseProject_Click(object sender, EventArgs e)
        {
            // Focus moves away from the tool strip first, so that bound edits in the panes are
            // committed before the project is detached.
            focusToolStripItem(sender);

            // The result is ignored: if the user cancelled, the project simply stays open. The
            // project list is refreshed only when a server session exists.
            await detachProject();
            if (ServerLoginManager.BuilderServer.IsLoggedIn)
                await startPane.refreshMyProjects();
        }

        private async void cmdExitProject_Click(object sender, EventArgs e)
        {
            focusToolStripItem(sender);

            if (await detachProject())
            {
                Close();
            } 
        }

        private void tsmProjectCreateUpdate_Click(object sender, EventArgs e)
        {
            focusToolStripItem(sender);

            // These commands are enabled only while a project is open (see enableCommands), so
            // mUpdateProject is non-null here. Validate returns false when broken rules exist;
            // their text is shown and no build starts.
            if (!mUpdateProject.Validate())
            {
                // If the project is invalid, tell the user why
                MessageBox.Show(
                    this,
                    Properties.Resources.Output_Build_InvalidProject + Environment.NewLine + mUpdateProject.CreateBrokenRulesText(true),
                    Properties.Resources.LannoRexUpdate,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    Utilities.MsgBoxOptions(this));

                return;
            }

            // Make sure the user can see both the wizard and the action list
            actionListProjectPane.FocusListBox();

            // The wizard is modal; after it closes, the published-update label is refreshed
            // because a build may have been published.
            using (BuildWizardForm form = new BuildWizardForm(mUpdateProject))
            {
                form.ShowDialog(this);
                startShowLatestPublishedUpdateAsync();
            }
        }

        private void tsmProjectManageUpdates_Click(object sender, EventArgs e)
        {
            // The publish locations may have changed, so the latest-published label is queried
            // again afterwards.
            ManagePublishLocationsHelper.ShowDialog(this, mUpdateProject);
            startShowLatestPublishedUpdateAsync();
        }

        private void tsmProjectSettings_Click(object sender, EventArgs e)
        {
            using (ProjectSettingsForm form = new ProjectSettingsForm(mUpdateProject, null, null))
            {
                form.ShowDialog(this);

                // Settings changes can add or remove broken rules, so the project is validated
                // again and the build icons are updated to match.
                mUpdateProject.Validate();
                showProjectError();

                startShowLatestPublishedUpdateAsync();
            }
        }

        private void tsmProjectCopySettings_Click(object sender, EventArgs e)
        {
            using (CopyControllerSettingsForm form = new CopyControllerSettingsForm(mUpdateProject))
            {
                form.ShowDialog(this);
            }
        }

        private void tsmLogViewer_Click(object sender, EventArgs e)
        {
            // With no project open, the log viewer is opened without an application filter.
            Guid? appId = null;
            if (mUpdateProject != null)
            {
                appId = mUpdateProject.ApplicationId;
            }
            LogViewerCommunicator.ShowViewer(appId);
        }

        private void tsmToolsServiceUtility_Click(object sender, EventArgs e)
        {
            try
            {
                // The utility is expected next to the assembly that contains
                // LogViewerCommunicator. Failures to start it, including a missing file, are
                // caught and ignored, so the click then does nothing.
                Process.Start(Path.Combine(
                    Path.GetDirectoryName(typeof(LogViewerCommunicator).Assembly.Location),
                    "ServiceRegistrationUtility.exe"));
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }

        private void tsmCopyTesterSetting_Click(object sender, EventArgs e)
        {
            using (CopyTesterSettingsForm form = new CopyTesterSettingsForm())
            {
                form.ShowDialog(this);
            }
        }

        private void cmdSettings_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this, true))
                using (OptionsForm Dialog = new OptionsForm())
                {
                    Utilities.UserPreferences.IsDialogHidden("EditDirectorHelp");
                    // OptionsForm changes UserPreferences, and UserPreferences_PropertyChanged
                    // passes those changes on to the controller.
                    Dialog.ShowDialog(this);
                    return;
                }
        }

        private void tsmHelpContents_Click(object sender, EventArgs e)
        {
            // Relative help file name, resolved by HelpUtility.
            HelpUtility.ShowHelpTableOfContents("LannoRex.Update.chm");
        }

        private void tsmHelpSearch_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelpSearch("LannoRex.Update.chm");
        }

        private void tsmApiReference_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelpTableOfContents("..\\API Help\\Ralbevio.LannoRex.Update.API.chm");
        }

        private void tsmSupport_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
                using (SupportForm About = new SupportForm())
                {
                    About.ShowDialog(this);
                    return;
                }
        }

        private void tsmAbout_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
                using (AboutForm About = new AboutForm())
                {
                    // The About box shows the version the self-update controller reports, not the
                    // version of an open project.
                    About.SoftwareVersion = mUpdateController.Version;
                    About.ShowDialog(this);
                    return;
                }
        }

        protected override void OnHelpRequested(HelpEventArgs e)
        {
            // F1 shows the menus topic when a menu is open or the cursor is over a strip item, and
            // the contents page otherwise; Handled stops the request from travelling up to parent
            // controls.
            if (!showToolStripHelpIfNeeded())
                HelpUtility.ShowHelpTableOfContents("LannoRex.Update.chm");
            e.Handled = true;
        }

        private void pnlUpper_HelpRequested(object sender, HelpEventArgs e)
        {
            if (!showToolStripHelpIfNeeded())
                HelpUtility.ShowHelpTopic(HelpTopic.UpdateDashboard);
        }

        private void pnlPastContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (!showToolStripHelpIfNeeded())
                HelpUtility.ShowHelpTopic(HelpTopic.PastUpdatesTab);
        }

        private bool showToolStripHelpIfNeeded()
        {
            // An open logout drop-down always counts as menu context, so it skips the hit tests
            // and goes straight to the Menus topic.
            if (!startMenuStrip.Visible)
            {
                bool topMenuActive = false;
                // The cursor is converted to strip coordinates so that it can be compared with
                // item Bounds, which are relative to their owning strip.
                Point cursorLoc = menuStrip1.PointToClient(Cursor.Position);
                foreach (ToolStripItem item in menuStrip1.Items)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    // An open drop-down counts even when the cursor has moved off the menu bar.
                    if (menuItem != null && menuItem.DropDown.Visible)
                    {
                        topMenuActive = true;
                        break;
                    }
                    if (item.Bounds.Contains(cursorLoc))
                    {
                        topMenuActive = true;
                        break;
                    }
                }
                if (!topMenuActive)
                {
                    // The toolbar is checked only if the menu bar found nothing, using the same
                    // two tests against its own coordinates.
                    cursorLoc = tsBuildManage.PointToClient(Cursor.Position);
                    foreach (ToolStripItem item in tsBuildManage.Items)
                    {
                        ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
                        if (dropDownItem != null && dropDownItem.DropDown.Visible)
                        {
                            topMenuActive = true;
                            break;
                        }
                        if (item.Bounds.Contains(cursorLoc))
                        {
                            topMenuActive = true;
                            break;
                        }
                    }
                }

                // false tells the caller to show its own context-specific topic instead.
                if (!topMenuActive)
                    return false;
            }

            HelpUtility.ShowHelpTopic(HelpTopic.Menus);
            return true;
        }

        private IProjectPane CurrentProjectPane
        {
            get
            {
                if (mUpdateProject != null)
                {
                    // KJUpdate and LannoRexManager projects share the action list pane,
                    // WindowsInstaller gets the installer pane, and any other type falls back to
                    // the custom updater pane. Because the choice reads mUpdateProject, the
                    // property must be used before that field is cleared.
                    if (mUpdateProject.UpdateType == UpdateType.KJUpdate || mUpdateProject.UpdateType == UpdateType.LannoRexManager)
                    {
                        return actionListProjectPane;
                    }
                    else if (mUpdateProject.UpdateType == UpdateType.WindowsInstaller)
                    {
                        return msiProjectPane;
                    }
                    else
                    {
                        return customUpdaterProjectPane;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        private void attachProject(UpdateProject project)
        {
            using (new WaitCursor(this))
            {
                // A project that is still attached is closed and disposed here; the usual callers
                // have already detached it, so this path normally sees null.
                if (mUpdateProject != null)
                {
                    mUpdateProject.CloseFile();
                    mUpdateProject.Dispose();
                }

                // Must be assigned before the calls below, which all read mUpdateProject.
                mUpdateProject = project;

                // Runs without being awaited; the label fills in when the server answers.
                startShowLatestPublishedUpdateAsync();

                updateCurrentDirectory();

                // Collects the display names of the stripped languages into one warning. For
                // example, two languages become a single string joined with the resource list
                // separator.
                if (mUpdateProject.StrippedLanguages.Count > 0)
                {
                    string[] languageNames = new string[mUpdateProject.StrippedLanguages.Count];
                    for (int count = 0; count < mUpdateProject.StrippedLanguages.Count; count++)
                    {
                        languageNames[count] = mUpdateProject.StrippedLanguages[count].DisplayName;
                    }

                    MessageBox.Show(this, string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.Warning_MissingLanguageResources,
                        string.Join(Properties.Resources.Warning_MissingLanguageResources_ListSeparator, languageNames)),
                        Properties.Resources.LannoRexUpdate,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.None,
                        MessageBoxDefaultButton.Button1,
                        Utilities.MsgBoxOptions(this));
                }

                ActionLoadErrorInfo errorInfo;
                // Registers the project's action assemblies; any replacement problems come back in
                // errorInfo and are shown before the pane appears.
                ActionAssemblyManager.SetCurrentProject(mUpdateProject, out errorInfo);
                showReplacementErrors(mUpdateProject, errorInfo);

                updateText();
                // Each subscription here is undone in detachProject; a handler left attached would
                // keep the disposed project updating this form.
                mUpdateProject.PropertyChanged += mUpdateProject_PropertyChanged;
                mUpdateProject.SaveRequested += mUpdateProject_SaveRequested;
                mUpdateProject.BrokenRulesCollection.ListChanged += BrokenRulesCollection_ListChanged;
                mUpdateProject.UndoChangesCompleted += mUpdateProject_UndoChangesCompleted;

                // Validate runs after the ListChanged subscription, so the broken rules it finds
                // already update the build icons.
                mUpdateProject.Validate();
                enableCommands();

                // The pane gets the project before it is made visible. The start pane is hidden
                // first so that only one pane shows at a time.
                CurrentProjectPane.Project = mUpdateProject;
                CurrentProjectPane.Enabled = true;
                startPane.Visible = false;
                CurrentProjectPane.Visible = true;

                // A project with no save location gets the new-project help. A project created by
                // the controller is saved once at its location and the flag is set; OnShown, which
                // WinForms raises only the first time the form is displayed, then shows the
                // matching help dialog.
                if (string.IsNullOrEmpty(mUpdateProject.SaveLocation))
                {
                    NewProjectHelpDialog.ShowIfNotHidden(this);
                }
                else if (mUpdateProject.CreatedByController)
                {
                    mUpdateProject.SaveUpdateProject(mUpdateProject.SaveLocation);
                    mShowNewFromControllerDialog = true;
                }
            }
        }

        // Sets the current directory for this process to the action base directory for the project, or to the executable's directory if the project is null
        private void updateCurrentDirectory()
        {
            if (mUpdateProject != null)
            {
                try
                {
                    // If the directory cannot be resolved or entered, the previous working
                    // directory is kept.
                    Environment.CurrentDirectory = mUpdateProject.GetFullActionBaseDirectory();
                }
                catch (ArgumentException)
                {
                }
                catch (System.IO.IOException)
                {
                }
                catch (System.Security.SecurityException)
                {
                }
            }
            else
            {
                // With no project, relative paths resolve against the application folder again.
                Environment.CurrentDirectory = Application.StartupPath;
            }
        }

        private void showReplacementErrors(UpdateProject project, ActionLoadErrorInfo errorInfo)
        {
            // Nothing is shown when the assembly manager reported no errors.
            if (errorInfo.HasErrors)
            {
                MessageBox.Show(
                    this,
                    Utilities.GetReplacementErrorText(project, errorInfo),
                    Properties.Resources.LannoRexUpdate,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    Utilities.MsgBoxOptions(this));
            }
        }
  
        private void mUpdateProject_SaveRequested(object sender, EventArgs e)
        {
            // This event may have been raised on a thread other than the one that owns the
            // controls.  If needed, re-raise the event on the correct thread:
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(mUpdateProject_SaveRequested), sender, e);
                return;
            }

            // false keeps the current location; a temp working copy is used only when no location
            // is known.
            saveProject(false);
        }

        private void showProjectError()
        {
            // No broken rules restores the normal build icons; otherwise the rule text decides,
            // and an empty text also counts as valid.
            if (mUpdateProject.BrokenRulesCollection.Count == 0)
            {
                clearProjectError();
            }
            else
            {
                showProjectError(mUpdateProject.CreateBrokenRulesText(false));
            }
        }

        private void BrokenRulesCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            // This event may have been raised on a thread other than the one that owns the
            // controls.  If needed, re-raise the event on the correct thread:
            if (this.InvokeRequired)
            {
                this.Invoke(new ListChangedEventHandler(BrokenRulesCollection_ListChanged), sender, e);
                return;
            }

            showProjectError();
        }

        private void mUpdateProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This event may have been raised on a thread other than the one that owns the
            // controls.  If needed, re-raise the event on the correct thread:
            if (this.InvokeRequired)
            {
                this.Invoke(new PropertyChangedEventHandler(mUpdateProject_PropertyChanged), sender, e);
                return;
            }

            // An empty or null property name means all properties changed, so both updates run.
            bool updateAllProperties = string.IsNullOrEmpty(e.PropertyName);

            if (updateAllProperties || (e.PropertyName == "ApplicationName"))
            {
                updateText();
            }

            if (updateAllProperties || (e.PropertyName == "ActionBaseDirectory"))
            {
                updateCurrentDirectory();
            }
        }

        private void updateText()
        {
            if (mUpdateProject != null)
            {
                // The window title carries the application name of the open project; with none
                // open it shows only the product name.
                Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MainForm_Text_Project, mUpdateProject.ApplicationName);
            }
            else
            {
                Text = Properties.Resources.LannoRexUpdate;
            }
        }

        /// <summary>
        /// Shared across instances; the build menu item and toolbar button switch between the
        /// normal and the invalid image in both sizes.
        /// </summary>
        private static readonly Image mBuildUpdateImageSmall = Properties.Resources.BuildUpdate_16;
        private static readonly Image mBuildUpdateImageLarge = Properties.Resources.BuildUpdate_32;
        private static readonly Image mBuildUpdateImageInvalidSmall = Properties.Resources.BuildUpdateInvalid_16;
        private static readonly Image mBuildUpdateImageInvalidLarge = Properties.Resources.BuildUpdateInvalid_32;

        private void clearProjectError()
        {
            tsmProjectCreateUpdate.Image = mBuildUpdateImageSmall;
            tsbCreateUpdate.Image = mBuildUpdateImageLarge;
        }

        /// <summary>
        /// Only a non-empty error text switches to the invalid images.
        /// </summary>
        private void showProjectError(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                tsmProjectCreateUpdate.Image = mBuildUpdateImageInvalidSmall;
                tsbCreateUpdate.Image = mBuildUpdateImageInvalidLarge;
            }
            else
            {
                clearProjectError();
            }
        }

        private async Task<bool> detachProject()
        {
            using (new WaitCursor(this))
            {
                // Nothing open counts as a successful detach and completes synchronously, which
                // OnFormClosing depends on when it calls Close again.
                if (mUpdateProject == null)
                {
                    return true;
                }
                // Only when SavedSincePushed is set does the user get the prompt. Yes pushes the
                // project to the server and keeps it open if the push fails, No detaches without
                // pushing, and Cancel keeps it open.
                Project.EnsureSaved();

                if (Project.SavedSincePushed)
                    using (new CenterWinDialog(this))
                    {
                        DialogResult Result = MessageBox.Show(this, Properties.Resources.ConfirmSave, Properties.Resources.LannoRexUpdate, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                        if (Result == DialogResult.Yes)
                        {
                            if (!(await ServerLoginManager.BuilderServer.SaveProjectAsync(mUpdateProject)).Result)
                                return false;
                        }
                        else if (Result == DialogResult.Cancel)
                        {
                            return false;
                        }
                    }

                // Bindings on every control and all their children are cleared before the project
                // is disposed, so no binding reads from a disposed object.
                foreach (Control ctl in Controls)
                {
                    ctl.DataBindings.Clear();
                    clearBindings(ctl);
                }

                clearProjectError();

                // Every handler that attachProject subscribed is removed here.
                mUpdateProject.PropertyChanged -= mUpdateProject_PropertyChanged;
                mUpdateProject.BrokenRulesCollection.ListChanged -= BrokenRulesCollection_ListChanged;
                mUpdateProject.SaveRequested -= mUpdateProject_SaveRequested;
                mUpdateProject.UndoChangesCompleted -= mUpdateProject_UndoChangesCompleted;

                ActionAssemblyManager.ClearCurrentProject();

                // Must run while mUpdateProject is still set, because CurrentProjectPane picks the
                // pane from its UpdateType.
                CurrentProjectPane.Project = null;

                // The path is captured before CloseFile and Dispose. It is used afterwards to
                // delete the working copy and its sibling with the same name and an .aupl
                // extension, for example x.aup and x.aupl.
                string path = mUpdateProject.SaveLocation;
                // Only the working copy in the temp folder is deleted, not a file the user opened.
                bool isWorkingCopy = path == Path.Combine(Path.GetTempPath(), string.Format("{0}.aup", mUpdateProject.ApplicationId));
                // The project is closed and disposed; the later steps rely only on the captured
                // path and on mUpdateProject being null.
                mUpdateProject.CloseFile();
                mUpdateProject.Dispose();
                mUpdateProject = null;

                sslLatestPublished.Text = string.Empty;
                sslLatestPublished.ToolTipText = string.Empty;

                // With mUpdateProject null, these calls reset the working directory to the startup
                // path, the title to the product name, and disable all project commands.
                updateCurrentDirectory();
                updateText();
                enableCommands();

                // Every project pane is hidden and disabled, not just the current one, and the
                // start pane is brought in front of them.
                actionListProjectPane.Visible = false;
                msiProjectPane.Visible = false;
                customUpdaterProjectPane.Visible = false;

                actionListProjectPane.Enabled = false;
                msiProjectPane.Enabled = false;
                customUpdaterProjectPane.Enabled = false;

                startPane.Visible = true;
                startPane.BringToFront();

                try
                {
                    if (isWorkingCopy)
                    {
                        File.Delete(path);
                        File.Delete(Path.Combine(Path.GetDirectoryName(path), string.Format("{0}.aupl", Path.GetFileNameWithoutExtension(path))));
                    }
                }
                catch (Exception)
                {
                    //not worried about if this fails: users temp directory
                }
                // True tells callers that the project is gone and they may continue.
                return true;
            }
        }

        private void enableCommands()
        {
            // Every project command follows this one flag: enabled while a project is attached,
            // disabled otherwise.
            bool projectOpen = (mUpdateProject != null);

            tsb_CloseProject.Enabled =
                 tsmCloseProject.Enabled = projectOpen;
            tsmProjectCreateUpdate.Enabled = projectOpen;
            tsmProjectManageUpdates.Enabled = projectOpen;
            tsmProjectSettings.Enabled = projectOpen;
            tsmProjectCopySettings.Enabled = projectOpen;

            tsbCreateUpdate.Enabled = projectOpen;
            tsbManageUpdates.Enabled = projectOpen;
        }

        private void clearBindings(Control ctl)
        {
            // Recursive depth-first walk that clears the bindings of the control and of every
            // descendant.
            ctl.DataBindings.Clear();
            foreach (Control child in ctl.Controls)
            {
                clearBindings(child);
            }

        }

        private void saveDefaultSizingPreferences()
        {
            // Values as set by InitializeComponent and the designer resources.
            mDefaultLocation = Location;
            mDefaultSize = Size;
            mDefaultWindowState = WindowState;
        }
        
        private void applySizingPreferences()
        {
            // Preferences still at their defaults mean no geometry was ever saved, so the designer
            // defaults are used and the form is centered.
            if (!Utilities.UserPreferences.IsDefault)
            {
                StartPosition = FormStartPosition.Manual;
                Left = Utilities.UserPreferences.UIWindowLocation.X;
                Top = Utilities.UserPreferences.UIWindowLocation.Y;
                // A zero or negative saved size keeps the current dimension; location and window
                // state are always applied.
                if (Utilities.UserPreferences.UIWindowSize.Width > 0)
                    Width = Utilities.UserPreferences.UIWindowSize.Width;
                if (Utilities.UserPreferences.UIWindowSize.Height > 0)
                    Height = Utilities.UserPreferences.UIWindowSize.Height;
                WindowState = Utilities.UserPreferences.UIWindowState;

                // The visibility check runs only for the Normal state, because a maximized window
                // is placed by the system.
                if (WindowState == FormWindowState.Normal)
                {
                    // Make sure window is on the screen by looking for intersecting screen areas
                    Rectangle bounds = Bounds;
                    bool isOnOneOfTheScreens = false;
                    // A window counts as visible if its bounds overlap the working area of any
                    // monitor, even partly.
                    foreach (Screen currentScreen in Screen.AllScreens)
                    {
                        if (currentScreen.WorkingArea.IntersectsWith(bounds))
                        {
                            isOnOneOfTheScreens = true;
                            break;
                        }
                    }

                    // If the window isn't on one of the screens, show it in the center of the first screen
                    if (!isOnOneOfTheScreens)
                    {
                        Rectangle screenBounds = Screen.PrimaryScreen.WorkingArea;
                        // Centers on the primary working area. For example, with X=0 and
                        // Width=1920 and a window 1000 wide, Left = 0 + (1920 - 1000) / 2 = 460.
                        Left = screenBounds.X + (screenBounds.Width - bounds.Width) / 2;
                        Top = screenBounds.Y + (screenBounds.Height - bounds.Height) / 2;
                    }
                }
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
                Location = mDefaultLocation;
                Size = mDefaultSize;
                WindowState = mDefaultWindowState;
            }
        }
        
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            // Only the restored-window position is stored, so maximizing or minimizing does not
            // overwrite the position used on the next start.
            if (!mLoadingSettings && WindowState != FormWindowState.Minimized && WindowState != FormWindowState.Maximized)
            {
                Utilities.UserPreferences.UIWindowLocation = Location;
            }
        }
        
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!mLoadingSettings)
            {
                // Minimized is stored as Normal so that the next start never opens minimized. Size
                // is stored only in the Normal state, for the same reason as the location in
                // OnMove.
                Utilities.UserPreferences.UIWindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
                if (WindowState != FormWindowState.Maximized && WindowState != FormWindowState.Minimized)
                {
                    Utilities.UserPreferences.UIWindowSize = Size;
                }
            }
        }

        private void UserPreferences_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            // An empty property name refreshes every mapped setting; otherwise only the named one
            // is copied to the controller.
            bool updateAllProperties = string.IsNullOrEmpty(e.PropertyName);

            // The sender is cast directly; this handler is subscribed only to the UserPreferences
            // instance.
            UserPreferences userPreferences = (UserPreferences)sender;

            if (updateAllProperties || (e.PropertyName == "AutoDetectProxy"))
            {
                mUpdateController.AutoDetectProxy = userPreferences.AutoDetectProxy;
            }

            if (updateAllProperties || (e.PropertyName == "ProxyAddress"))
            {
                // A malformed or empty address leaves the controller with no explicit proxy
                // address.
                if (!string.IsNullOrEmpty(userPreferences.ProxyAddress))
                {
                    try
                    {
                        mUpdateController.ProxyAddress = new Uri(userPreferences.ProxyAddress);
                    }
                    catch (UriFormatException)
                    {
                        mUpdateController.ProxyAddress = null;
                    }
                }
                else
                {
                    mUpdateController.ProxyAddress = null;
                }
            }

            if (updateAllProperties || (e.PropertyName == "ProxyDomain"))
            {
                mUpdateController.ProxyDomain = userPreferences.ProxyDomain;
            }

            if (updateAllProperties || (e.PropertyName == "ProxyPassword"))
            {
                mUpdateController.ProxyPassword = userPreferences.ProxyPassword;
            }

            if (updateAllProperties || (e.PropertyName == "UseDefaultProxyCredentials"))
            {
                mUpdateController.ProxyUseDefaultCredentials = userPreferences.UseDefaultProxyCredentials;
            }

            if (updateAllProperties || (e.PropertyName == "BypassProxyOnLocal"))
            {
                mUpdateController.BypassProxyOnLocal = userPreferences.BypassProxyOnLocal;
            }
        }

        /// <summary>
        /// Set by attachProject for controller-created projects and cleared in OnShown once the
        /// dialog has been shown.
        /// </summary>
        bool mShowNewFromControllerDialog;
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (mShowNewFromControllerDialog)
            {
                // Cleared first so that the dialog is offered only once.
                mShowNewFromControllerDialog = false;
                NewFromControllerHelpDialog.ShowIfNotHidden(this);
            }
        }

        protected override async void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Focus commits pending edits in the panes before the project is detached.
            Focus();

            // If the detach is still waiting on the server push, this close is cancelled and Close
            // is called again once it succeeds; on that second pass mUpdateProject is null,
            // detachProject returns true synchronously, and the close goes through.
            Task<bool> detaching = detachProject();
            if (!detaching.IsCompleted)
            {
                e.Cancel = true;
                if (await detaching)
                {
                    Close();
                }
                return;
            }
            // A synchronous false result (the user cancelled) keeps the form open.
            e.Cancel = !await detaching;

            if (!e.Cancel)
            {
                // Preferences are saved and the owned log viewer is closed only when the form is
                // actually closing.
                Utilities.UserPreferences.Save();
                LogViewerCommunicator.CloseOwnedViewer();
            }
        }

        private void focusToolStripItem(object toolStripItem)
        {
            ToolStripItem item = toolStripItem as ToolStripItem;
            if (item != null)
            {
                // Walks up from a sub-menu item to its top-level item, whose Owner is the strip
                // placed on the form.
                while (item.OwnerItem != null)
                {
                    item = item.OwnerItem;
                }
                // When that strip has a parent control, the parent gets focus and the method stops
                // there; the pane fallback below runs only for items whose top-level strip has no
                // parent.
                if (item.Owner != null && item.Owner.Parent != null)
                {
                    item.Owner.Parent.Focus();
                    return;
                }

                // Give keyboard focus to the active project pane so the appropriate shortcut keys can be used.
                IProjectPane currentPane = CurrentProjectPane;
                if (currentPane != null)
                {
                    currentPane.Focus();
                }
                else
                {
                    Focus();
                }
            }
        }

        private async void mUpdateController_UpdateStarting(object sender, UpdateStartingEventArgs e)
        {
            // Brings this window to the front so that the prompts below are visible.
            Activate();

            // Only the controller that started the update scans the chain; a chained update skips
            // the development-tool check.
            if (e.IsInitiatingController)
            {
                bool hasCloseVSUpdate = false;
                foreach (UpdateInformation info in mUpdateController.GetUpdateChain())
                {
                    // The update's custom data must contain "RequiresVSClosed" with the value
                    // "true", compared case-insensitively, so "TRUE" also matches; the first match
                    // ends the scan.
                    MakeUpdateCustomData data = new MakeUpdateCustomData(info.CustomData);
                    string buildPrompt;
                    if (data.DataTable.TryGetValue("RequiresVSClosed", out buildPrompt) &&
                        string.Compare(buildPrompt, "true", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        hasCloseVSUpdate = true;
                        break;
                    }
                }

                if (hasCloseVSUpdate)
                {
                    // Declining the close-tools prompt cancels the update before the project is
                    // touched.
                    if (!promptToCloseVisualStudio())
                    {
                        e.Response = UpdateStartingResponse.Cancel;
                        return;
                    }
                }
            }

            // The open project must be released before the update can proceed. If the user
            // declines, or it cannot be released at once, the update is cancelled.
            Task<bool> detaching = detachProject();
            if (!detaching.IsCompleted || !await detaching)
            {
                e.Response = UpdateStartingResponse.Cancel;
                return;
            }

            // Log viewers are closed only after the update was allowed to continue.
            LogViewerCommunicator.CloseAllViewers();
        }

        private bool promptToCloseVisualStudio()
        {
            // The dictionary serves as a case-insensitive set of process names;
            // Process.ProcessName has no .exe extension, which is why the entries have none.
            Dictionary<string, object> BuildProcessNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            BuildProcessNames.Add("devenv", null);
            BuildProcessNames.Add("vcexpress", null);
            BuildProcessNames.Add("vbexpress", null);
            BuildProcessNames.Add("vcsexpress", null);
            BuildProcessNames.Add("vwdexpress", null);

            bool showPrompt;
            // Scans the running processes on each pass. Retry scans again after the user has
            // closed windows, Cancel returns false, and the method returns true only once a scan
            // finds none of the names.
            do
            {
                showPrompt = false;
                foreach (Process process in Process.GetProcesses())
                {
                    if (BuildProcessNames.ContainsKey(process.ProcessName))
                    {
                        showPrompt = true;
                        break;
                    }
                }
                if (showPrompt)
                {
                    if (ErrorInfoDialog.ShowMessage(this, "Visual Studio must be closed before performing this update",
                        "Please close all running instances of Microsoft Visual Studio or Visual Studio Express Edition before continuing.",
                        MessageBoxIcon.Asterisk,
                        MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            } while (showPrompt);

            return true;
        }

        void mUpdateProject_UndoChangesCompleted(object sender, EventArgs e)
        {
            // Subscribes the broken-rules handler again once an undo has completed.
            mUpdateProject.BrokenRulesCollection.ListChanged += BrokenRulesCollection_ListChanged;
        }

        private void setUpdateControllerProxySettings(UserPreferences userPreferences)
        {
            // Force the new default HttpClient to use the current credentials at the point of execution.
            // (User preferences haven't been initialized yet.)
            // Normally this is done using the 'UseDefaultCredentials' property on the WebProxy Class,
            // however we now need access to the main WebProxy instance to support both Web API,
            // and the remoting server talking to the LannoRex Web API services. 
            // See: https://docs.microsoft.com/en-us/dotnet/framework/network-programming/network-credentials
            System.Net.WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            // Copies every proxy setting once at start-up; the later single-property updates come
            // from UserPreferences_PropertyChanged.
            mUpdateController.AutoDetectProxy = userPreferences.AutoDetectProxy;

            if (!string.IsNullOrEmpty(userPreferences.ProxyAddress))
            {
                try
                {
                    // A malformed address falls back to null instead of throwing out of the
                    // constructor.
                    mUpdateController.ProxyAddress = new Uri(userPreferences.ProxyAddress);
                }
                catch (UriFormatException)
                {
                    mUpdateController.ProxyAddress = null;
                }
            }
            else
            {
                mUpdateController.ProxyAddress = null;
            }

            // The user name is copied here as well, next to domain, password and the credential
            // flags.
            mUpdateController.ProxyDomain = userPreferences.ProxyDomain;
            mUpdateController.ProxyUserName = userPreferences.ProxyUserName;
            mUpdateController.ProxyPassword = userPreferences.ProxyPassword;
            mUpdateController.ProxyUseDefaultCredentials = userPreferences.UseDefaultProxyCredentials;
            mUpdateController.BypassProxyOnLocal = userPreferences.BypassProxyOnLocal;
        }

        private async void startShowLatestPublishedUpdateAsync()
        {
          
            // With no project open, the label and its tooltip are cleared.
            if (mUpdateProject != null)
            {
                // result stays null when either exception below is caught, so both failures clear
                // the label.
                PublishedUpdateInfo result = null;
                try
                {
                     // The request fails with ServerApiException when the user is not logged in
                     // and the project has no anonymous access, and with HttpRequestException when
                     // the server can't be reached. In either case the label is cleared.
                     result = await ServerLoginManager.BuilderServer.GetLatestPublishedUpdateInfoAsync(mUpdateProject.ApplicationId);

                }
                catch (ServerApiException)
                {
                    // Not logged in and no anonymous access for this project. 
                }
                catch (HttpRequestException)
                {
                    // The server can't be reached.
                }

                if (result == null)
                {
                    sslLatestPublished.Text = sslLatestPublished.ToolTipText = string.Empty;
                }
                else
                {
                    // Shows the version and the posted time converted from UTC to local time; the
                    // second format argument is an empty string.
                    sslLatestPublished.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.LatestUpdate_Format, result.Version, string.Empty, result.PostedDateUTC.ToLocalTime());
                }
            }
            else
            {
                sslLatestPublished.Text = sslLatestPublished.ToolTipText = string.Empty;
            }
        }

        private void tsmCheckForUpdates_Click(object sender, EventArgs e)
        {
            // ForceCheck asks the controller to check now; if it starts an update,
            // mUpdateController_UpdateStarting runs first.
            mUpdateController.UpdateInteractive(ApplyUpdateOptions.ForceCheck);
        }

        private void startPane_LoggedIn(object sender, LoginEventArgs e)
        {
            // Shows the user name reported by the start pane and enables the logout button in the
            // status strip.
            tsLoginLabel.Text = $"Logged in as: {e.Username}";
            tsLogoutButton.Visible = true;
            tsLogoutButton.Enabled = true;
        }

        private async void tsLogoutButton_ButtonClick(object sender, EventArgs e)
        {
            using (new CenterWinDialog(this))
            {
                // The question box is centered by the enclosing CenterWinDialog.
                if (DialogResult.Yes == MessageBox.Show("Are you sure you want to log out?", "Logout", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    try
                    {
                        if (!await detachProject())
                            return;
                        // Logging out expires the session cookies for the publish location. The
                        // project is detached first so the save prompt still has a live session;
                        // when it stays open (Cancel, or its push failed), the user stays logged in.
                        foreach (Cookie cookie in ServerLoginManager.BuilderServer.CookieContainer.GetCookies(new Uri(ServerLoginManager.PUBLISHLOCATION)))
                        {
                            cookie.Expired = true;
                        }

                        // The status strip returns to the logged-out state, then the start pane is
                        // told to log out as well.
                        tsLoginLabel.Text = "Not logged in";
                        tsLogoutButton.Visible = false;
                        tsLogoutButton.Enabled = false;

                        startPane.logout();
                    }
                    catch (Exception ex)
                    {
                        // Shows the inner exception's message when there is one, otherwise the
                        // exception's own message.
                        ErrorInfoDialog.ShowMessage(this, "Error Logging out", $"An unexpected error occurred: \n\n{ex.InnerException?.Message ?? ex.Message}", MessageBoxIcon.Error, MessageBoxButtons.OK);
                    }

                }
            }
        }

    }
}
