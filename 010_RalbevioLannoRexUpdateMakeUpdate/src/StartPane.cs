/*
 * A user control that signs a user in to a build server, lists the applications the account owns,
 * and opens an update project for one of them or from a local file. The login, verification-code
 * and project-list panels sit in one container, and only their visibility changes as login moves
 * forward. mTwoFactorProvider carries the provider name from btnLogin_Click to btnSendCode_Click.
 * Every open first raises the cancelable ProjectOpening event, then raises ProjectOpened with the
 * loaded project, or ProjectLoadFailed if loading threw. Picking a server application goes one of
 * three ways: download its stored project, create a new one, or import a local project file and
 * upload it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;
using Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;
using Csla;
using System.Threading.Tasks;
using Ralbevio.LannoRex.Update.Controller;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Makes ProjectOpened the event the Windows Forms designer wires up when the control is
	/// double-clicked.
	/// </summary>
	[DefaultEvent("ProjectOpened")]
	class StartPane : UserControl
	{
		/// <summary>
		/// Comparer installed as the list view's ItemSorter in the constructor;
		/// lvwMyProjects_ColumnClick changes its column and order and then re-sorts.
		/// </summary>
		private ListViewColumnSorter mSorter;
		/// <summary>
		/// Set by btnLogin_Click from the server's verification-code response, shown in the code
		/// prompt, and sent back with the code in btnSendCode_Click.
		/// </summary>
		private string mTwoFactorProvider;

		#region Events

		/// <summary>
		/// Raised after a successful login, either straight from btnLogin_Click or after the
		/// second-factor code is accepted, carrying the user name as typed.
		/// </summary>
		[Browsable(true)]
		public event EventHandler<LoginEventArgs> LoggedIn;

		/// <summary>
		/// Handlers live in the control's Events list under ProjectOpeningEvent; any handler that
		/// sets Cancel stops the open before a file is loaded.
		/// </summary>
		public event CancelEventHandler ProjectOpening
		{
			add { this.Events.AddHandler(ProjectOpeningEvent, value); }
			remove { this.Events.RemoveHandler(ProjectOpeningEvent, value); }
		}

		public event EventHandler<ProjectOpenedEventArgs> ProjectOpened
		{
			add { this.Events.AddHandler(ProjectOpenedEvent, value); }
			remove { this.Events.RemoveHandler(ProjectOpenedEvent, value); }
		}

		public event EventHandler<ProjectLoadFailedEventArgs> ProjectLoadFailed
		{
			add { this.Events.AddHandler(ProjectLoadFailedEvent, value); }
			remove { this.Events.RemoveHandler(ProjectLoadFailedEvent, value); }
		}

		
		/// <summary>
		/// Only the reference identity of these objects matters; each one is the key for one
		/// event's delegate in the inherited EventHandlerList.
		/// </summary>
		private static readonly object ProjectOpenedEvent = new object();
		private static readonly object ProjectOpeningEvent = new object();
		private static readonly object ProjectLoadFailedEvent = new object();
		
		#endregion

		
		/// <summary>
        /// Creates a new start pane.
		/// </summary>
        public StartPane()
		{
			// Must run first, because the list view that the following lines set up is created
			// here.
			InitializeComponent();
            mSorter = new ListViewColumnSorter();
            // The sorter is attached before the columns are added, and the Sort call at the end
            // applies its starting order to the empty list.
            lvwMyProjects.ListViewItemSorter = mSorter;
            // These four columns match the four-element string arrays built for each row in
            // refreshMyProjects.
            lvwMyProjects.Columns.Add("Application Name");
            lvwMyProjects.Columns.Add("Current Version");
            lvwMyProjects.Columns.Add("Last Publish Date");
            lvwMyProjects.Columns.Add("Local Base Action Path");
            // Columns[0].ListView refers back to lvwMyProjects, so this sets a bold font on the
            // whole list view; refreshMyProjects gives each row a regular font, so the bold shows
            // only where rows do not override it, such as the column headers.
            lvwMyProjects.Columns[0].ListView.Font =
                new Font(lvwMyProjects.Columns[0].ListView.Font, FontStyle.Bold);
            lvwMyProjects.View = System.Windows.Forms.View.Details;
            lvwMyProjects.FullRowSelect = true;
            lvwMyProjects.GridLines = true;
            lvwMyProjects.Sort();
        }


        #region Helpers
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				if(components != null) components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Raises ProjectOpening with fresh arguments and returns true if any handler set Cancel;
		/// with no subscribers Cancel stays false and the open goes ahead.
		/// </summary>
		private bool checkCancelOpen()
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnProjectOpening(e);
			return e.Cancel;
		}

		#endregion

		#region Events

		/// <summary>
		/// Reports failures through the ProjectLoadFailed event instead of throwing, and returns
		/// null so callers skip ProjectOpened. The parent form is passed via 'as', so it arrives as
		/// null when the parent is not a MainForm. User preferences are saved only when a project
		/// actually came back.
		/// </summary>
		private UpdateProject loadProject(string fileName)
		{
			UpdateProject project;
			Exception exc;
			ProjectLoadHelper.TryLoadUpdateProject(this.ParentForm as MainForm, this, fileName, out project, out exc);

			if (exc != null)
			{
				this.OnProjectLoadFailed(new ProjectLoadFailedEventArgs(fileName, exc));
			}

			if (project != null)
			{
				Utilities.UserPreferences.Save();
			}

			return project;
		}

		private void pnlOpenProject_Click(object sender, EventArgs e)
		{
			openProject();
		}

		/// <summary>
		/// The wait cursor lasts for the whole dialog and load because of the using block. The
		/// cancel check runs only after the user picks a file and before anything is loaded.
		/// </summary>
		private void openProject()
		{
			using (new WaitCursor(this, true))
			{	
				if( this.openFileDialog.ShowDialog(this) == DialogResult.OK )
				{
					if (checkCancelOpen()) return;

					var project = loadProject(this.openFileDialog.FileName);
					if (project != null)
						OnProjectOpened(new ProjectOpenedEventArgs(project));
				}
			}
		}

		/// <summary>
		/// Fetches the combined delegate stored under the key and invokes every subscriber in turn;
		/// the lookup yields null when nobody has subscribed.
		/// </summary>
		protected virtual void OnProjectOpened( ProjectOpenedEventArgs e )
		{
			EventHandler<ProjectOpenedEventArgs> handler = (EventHandler<ProjectOpenedEventArgs>) this.Events[ProjectOpenedEvent];
			if (handler != null) handler( this, e );
		}

		protected virtual void OnProjectOpening( CancelEventArgs e )
		{
			CancelEventHandler handler = (CancelEventHandler) this.Events[ProjectOpeningEvent];
			if (handler != null) handler( this, e );
		}

		protected virtual void OnProjectLoadFailed(ProjectLoadFailedEventArgs e)
		{
			EventHandler<ProjectLoadFailedEventArgs> handler = (EventHandler<ProjectLoadFailedEventArgs>)this.Events[ProjectLoadFailedEvent];
			if (handler != null) handler(this, e);
		}

		#endregion

		/// <summary>
		/// Disables the whole pane and shows a wait cursor for the server round trip; the finally
		/// block restores both and clears the code box whatever happens. The server's reply is a
		/// string compared by exact, case-sensitive match, and any unmatched reply falls through to
		/// the generic error message.
		/// </summary>
		private async void btnSendCode_Click(object sender, EventArgs e)
		{
			try
			{
				this.ParentForm.Cursor = Cursors.WaitCursor;
				this.Enabled = false;
				var result = await ServerLoginManager.BuilderServer.SendVerificationCode(
					this.txtCode.Text, mTwoFactorProvider, false, chkRememberBrowser.Checked);

                if (result == "success")
				{
					// Even a "success" reply changes nothing unless the server object now reports
					// a logged-in session.
					if (ServerLoginManager.BuilderServer.IsLoggedIn)
                    {
                        LoggedIn?.Invoke(this, new LoginEventArgs(this.txtUsername.Text));
						// Cookie state is saved for the server's URL only on this
						// verification-code path; the plain login in btnLogin_Click does not call
						// SaveCookieState.
						CookieContainerEx.SaveCookieState(ServerLoginManager.BuilderServer.CookieContainer,
							new Uri(ServerLoginManager.BuilderServer.Url));
                        // The list is filled before the panels switch, so the project panel never
                        // shows up empty while the request is pending.
                        await refreshMyProjects();
						pnlProjects.Visible = true;
                        pnlLogin.Visible = false;
                        pnlSendCode.Visible = false;
                    }
				}
				else if (result == "invalidCode")
				{
                    ErrorInfoDialog.ShowMessage(this.ParentForm, "Invalid Code", "The verification code is invalid.", MessageBoxIcon.Error, MessageBoxButtons.OK);
					this.txtCode.Text = "";
				}
				else if (result == "lockedOut")
				{
					ErrorInfoDialog.ShowMessage(this.ParentForm, "User is Locked Out", "This user is currently locked out. Try again later.", MessageBoxIcon.Error, MessageBoxButtons.OK);
				}
				else if (result == "ServerNotFound")
				{
					ErrorInfoDialog.ShowMessage(this.ParentForm, "Server Unavailable", "The LannoRex Cloud server is not responding.", MessageBoxIcon.Error, MessageBoxButtons.OK);
				}
				else
				{
					ErrorInfoDialog.ShowMessage(this.ParentForm, "Server Error", "An error occurred while logging in.", MessageBoxIcon.Error, MessageBoxButtons.OK);
				}
			}
			finally
			{
				this.Enabled = true;
				this.ParentForm.Cursor = Cursors.Default;
				txtCode.Text = string.Empty;
			}
		}
		/// <summary>
		/// Runs the first login step with the same disable, wait-cursor and restore pattern as
		/// btnSendCode_Click, and clears the password in finally on every outcome. Each
		/// ServerLoginResult value gets its own branch; values not matched here leave the login
		/// panel showing with no message.
		/// </summary>
		private async void btnLogin_Click(object sender, EventArgs e)
		{
			try
			{
				this.ParentForm.Cursor = Cursors.WaitCursor;
				this.Enabled = false;

				var result = await ServerLoginManager.BuilderServer.LoginAsync(this.txtUsername.Text, this.txtPassword.Text);

				// This is a separate if, so after the message the else-if chain below still runs,
				// but none of its branches match UnConfirmed.
				if (result == ServerLoginResult.UnConfirmed)
				{
					ErrorInfoDialog.ShowMessage(this.ParentForm, "Unconfirmed Account",
						"Your email must be confirmed. An email has just been sent. Please check your inbox and click the link provided.",
						MessageBoxIcon.Information, MessageBoxButtons.OK);
				}
				if (result == ServerLoginResult.VerificationRequired)
				{
					// Only a Result of 1 moves to the code panel; any other value leaves the login
					// panel in place with no message.
					var sendCodeResult = await ServerLoginManager.BuilderServer.RequestVerificationCode();
					if (sendCodeResult.Result == 1)
					{
						this.pnlLogin.Visible = false;
						mTwoFactorProvider = sendCodeResult.Provider;
						lblProvider.Text = $"Enter {mTwoFactorProvider} code:";
						pnlSendCode.Visible = true;
					}
				}
				else if(result == ServerLoginResult.Success)
				{
					if (ServerLoginManager.BuilderServer.IsLoggedIn)
					{
						LoggedIn?.Invoke(this, new LoginEventArgs(this.txtUsername.Text));
						await refreshMyProjects();
						pnlProjects.Visible = true;
						pnlLogin.Visible = false;
					}
				}
                else if (result == ServerLoginResult.Unauthorized)
                {
                    ErrorInfoDialog.ShowMessage(this.ParentForm, "Invalid Credentials", "You username or password does not match.", MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
                else if (result == ServerLoginResult.UnknownError)
                {
                    ErrorInfoDialog.ShowMessage(this.ParentForm, "Server Error", "An error occurred while logging in.", MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
				else if (result == ServerLoginResult.ServerNotFound)
				{
					ErrorInfoDialog.ShowMessage(this.ParentForm, "Server Unavailable", "The LannoRex Cloud server is not responding.", MessageBoxIcon.Error, MessageBoxButtons.OK);
				}
			}
			finally
			{
				this.Enabled = true;
				this.ParentForm.Cursor = Cursors.Default;
				this.txtPassword.Text = string.Empty;
			}
		}

        /// <summary>
        /// Replaces the list contents with the server's applications, one four-column row each, and
        /// stores the application object in the row's Tag, where getAndAttachProject reads it back.
        /// Columns are resized to fit once every row has been added.
        /// </summary>
        internal async Task refreshMyProjects()
        {
            var projects = await ServerLoginManager.BuilderServer.GetMyProjects();
            lvwMyProjects.Items.Clear();
            foreach (var app in projects)
            {
                var newItem = new string[4];
                newItem[0] = app.Name;
                newItem[1] = app.Version == null ? "0.0.0.0" : app.Version.ToString();
                // DateTime.MinValue marks an application that has never been published and shows
                // "none". Other dates convert from UTC to local time in the short "g" format; for
                // example, 14:00 UTC shows as 16:00 on a machine at UTC+2.
                newItem[2] = app.LastPublishedDateUTC == DateTime.MinValue ? "none"
                    : app.LastPublishedDateUTC.ToLocalTime()
                    .ToString("g");

                // The local base path comes from user preferences, keyed by application id;
                // applications with no entry get an empty cell.
                if (UserPreferences.GetUserPreferences()
                    .LocalActionBasePaths.ContainsKey(app.ApplicationId))
                {
                    newItem[3] = UserPreferences.GetUserPreferences()
                        .LocalActionBasePaths[app.ApplicationId];
                }
                else
                {
                    newItem[3] = string.Empty;
                }

                var lvi = new ListViewItem(newItem);
                lvi.Tag = app;
                // Overrides the bold font set on the list view in the constructor, so row text is
                // regular.
                lvi.Font = new Font(Font, FontStyle.Regular);
                lvwMyProjects.Items.Add(lvi);
            }
            Utilities.ResizeListViewColumns(lvwMyProjects);
        }

        /// <summary>
        /// Only panel visibility changes; the project list and text boxes keep their contents.
        /// </summary>
        internal void logout()
		{
			pnlProjects.Visible = false;
			pnlLogin.Visible = true;
		}
        #region Methods

        /// <summary>
        /// Makes the same panel switch as a successful login, for callers whose session already
        /// exists.
        /// </summary>
        internal void ShowProjectsPane()
        {
            pnlProjects.Visible = true;
            pnlLogin.Visible = false;
        }

        private async void btnSelectProject_Click(object sender, EventArgs e)
        {
            await getAndAttachProject();
        }

        /// <summary>
        /// Acts on the first selected row only, and does nothing if its Tag is not a
        /// MyApplicationListItem. It branches three ways: the server already holds a project
        /// (HasAup); the application has never been published, so a new project is created; or it
        /// was published without a stored project, so a local file is imported. Any exception is
        /// caught here and shown, and finally re-enables the pane even after the early returns.
        /// </summary>
        private async Task getAndAttachProject()
        {
            if (lvwMyProjects.SelectedItems.Count > 0)
            {
                var selectedItem = lvwMyProjects.SelectedItems[0].Tag as MyApplicationListItem;
                if (selectedItem != null)
                {
                    try
                    {
                        this.ParentForm.Cursor = Cursors.WaitCursor;
                        this.Enabled = false;
                        if (selectedItem.HasAup)
                        {
                            // The response's Result is treated as a local file path; if it is
                            // empty or the file does not exist, nothing opens and no message is
                            // shown.
                            var response = await ServerLoginManager.BuilderServer.GetProjectAsync(selectedItem.ApplicationId);
                            if (!string.IsNullOrEmpty(response.Result) && File.Exists(response.Result))
                            {
                                var project = loadProject(response.Result);

                                // The prompt is prefilled with any persisted password, and Persist
                                // is ticked exactly when one was found. A wrong pass code or a
                                // cancelled prompt closes and disposes the project and returns
                                // without raising ProjectOpened.
                                if (project != null && project.KeyPairPasswordNeeded)
                                {
                                    using (var dialog = new KeyPairPassCodePromptDialog())
                                    {
                                        dialog.Password = KeyPairPasswordHelper.GetPersisted(project.ApplicationId);
                                        dialog.Persist = !string.IsNullOrEmpty(dialog.Password);
                                        if (DialogResult.OK == dialog.ShowDialog(this))
                                        {
                                            project.KeyPairPassword = dialog.Password;
                                            if (!project.DecryptKeyPair())
                                            {
                                                MessageBox.Show(this, "The pass code is not correct.", "Wrong Pass Code", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                                                project.KeyPairPassword = string.Empty;
                                                project.CloseFile();
                                                project.Dispose();
                                                return;
                                            }
                                            // When the user unticks Persist, an empty string is
                                            // passed in place of the password.
                                            KeyPairPasswordHelper.Persist(project.ApplicationId, dialog.Persist ? dialog.Password : string.Empty);
                                        }
                                        else
                                        {
                                            project.CloseFile();
                                            project.Dispose();
                                            return;
                                        }
                                    }
                                }
                                // Project is null here when loading failed, which loadProject has
                                // already reported through ProjectLoadFailed.
                                if (project != null)
                                    OnProjectOpened(new ProjectOpenedEventArgs(project));
                            }

                        }
                        else
                        {
                            UpdateProject project;
                            ManagerSettingsPayload managerSettings;

                            // The never-published case builds a project from scratch, with a fresh
                            // key pair, the server's id and name, and the KJUpdate type.
                            if (!selectedItem.HasAup && selectedItem.LastPublishedDateUTC == DateTime.MinValue)
                            {
                                project = UpdateProject.NewUpdateProject(this.ParentForm);
                                project.ResetKeyPair();
                                project.ApplicationId = selectedItem.ApplicationId;
                                project.ApplicationName = selectedItem.Name;
                                project.UpdateType = UpdateType.KJUpdate;

                                // The server's manager settings are stamped with this project's id
                                // and new public key, so the settings saved below match the key
                                // pair.
                                managerSettings =
                                    await ServerLoginManager.BuilderServer.GetManagerSettings(
                                        project.ApplicationId);
                                managerSettings.ApplicationId = project.ApplicationId;
                                managerSettings.PublicKey = project.PublicKey;

                                // Cancelling this dialog returns before anything is sent to the
                                // server, and no project is opened.
                                using (var newProjectInfoDialog = new NewProjectInformationForm())
                                {
                                    newProjectInfoDialog.ApplicationName = project.ApplicationName;

                                    if (DialogResult.OK == newProjectInfoDialog.ShowDialog(this.ParentForm))
                                    {
                                        project.ActionBaseDirectory = newProjectInfoDialog.WorkingDirectory;
                                        if (project.ApplicationName != newProjectInfoDialog.ApplicationName)
                                        {
                                            project.ApplicationName = newProjectInfoDialog.ApplicationName;
                                        }
                                        // Derives both names from the executable name in lower
                                        // case. "MyApp.EXE" ends in ".exe" once lowered, so
                                        // Substring drops its last 4 characters, giving
                                        // ProcessName "myapp" and PrimaryExecutable "myapp.exe".
                                        // "MyApp" gives the same two values by appending ".exe".
                                        // An empty entry leaves the fetched settings unchanged.
                                        if (!string.IsNullOrEmpty(newProjectInfoDialog.PrimaryExe))
                                        {
                                            if (newProjectInfoDialog.PrimaryExe.ToLower().EndsWith(".exe"))
                                            {
                                                managerSettings.ProcessName = newProjectInfoDialog.PrimaryExe.Substring(0,
                                                                                  newProjectInfoDialog.PrimaryExe.Length -
                                                                                  4)
                                                                              .ToLower();
                                                managerSettings.PrimaryExecutable = newProjectInfoDialog.PrimaryExe.ToLower();
                                            }
                                            else
                                            {
                                                managerSettings.ProcessName = newProjectInfoDialog.PrimaryExe.ToLower();
                                                managerSettings.PrimaryExecutable = newProjectInfoDialog.PrimaryExe.ToLower()
                                                                                    + ".exe";
                                            }
                                        }

                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                                // The project is saved before the settings. HasAup is then set on
                                // the cached list item, so the next selection takes the download
                                // branch without a list refresh.
                                await ServerLoginManager.BuilderServer.SaveProjectAsync(project);
                                await ServerLoginManager.BuilderServer.UpdateManagerSettings(managerSettings);
                                selectedItem.HasAup = true;
                                OnProjectOpened(new ProjectOpenedEventArgs(project));
                            }
                            else if (!selectedItem.HasAup && selectedItem.LastPublishedDateUTC > DateTime.MinValue)
                            {
                                using (new WaitCursor(this, true))
                                {
                                    if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
                                    {
                                        if (checkCancelOpen()) return;

                                        // Works on copies in the temp folder named by application
                                        // id, so the picked file itself is not loaded. The log
                                        // file is looked for next to the picked file with "l"
                                        // appended, for example "C:\p\app.aup" gives
                                        // "C:\p\app.aupl", and is copied only if it exists.
                                        string localAupLocation = Path.Combine(Path.GetTempPath(),
                                            $"{selectedItem.ApplicationId}.aup");
                                        string localLogLocation = Path.Combine(Path.GetDirectoryName(localAupLocation),
                                            $"{selectedItem.ApplicationId}.aupl");

                                        File.Copy(this.openFileDialog.FileName, localAupLocation);
                                        var logFile = this.openFileDialog.FileName + "l";
                                        if (File.Exists(logFile))
                                        {
                                            File.Copy(logFile, localLogLocation);
                                        }

                                        // On a load failure both temp copies are deleted and the
                                        // exception is rethrown to the outer catch, which shows
                                        // the error.
                                        try
                                        {
                                            project = UpdateProject.LoadUpdateProject(localAupLocation, this);
                                        }
                                        catch
                                        {
                                            if (File.Exists(localAupLocation)) File.Delete(localAupLocation);
                                            if (File.Exists(localLogLocation)) File.Delete(localLogLocation);
                                            throw;
                                        }

                                        // The file must belong to the selected application and be
                                        // one of the two accepted update types. Otherwise it is
                                        // closed, the temp copies are removed, and the thrown
                                        // message reaches the user through the outer catch.
                                        if (project.ApplicationId != selectedItem.ApplicationId)
                                        {
                                            project.CloseFile();
                                            if (File.Exists(localAupLocation)) File.Delete(localAupLocation);
                                            if (File.Exists(localLogLocation)) File.Delete(localLogLocation);
                                            throw new InvalidOperationException("Application ID doesn't match.");
                                        }
                                        if (project.UpdateType != UpdateType.KJUpdate && 
                                            project.UpdateType != UpdateType.LannoRexManager)
                                        {
                                            project.CloseFile();
                                            if (File.Exists(localAupLocation)) File.Delete(localAupLocation);
                                            if (File.Exists(localLogLocation)) File.Delete(localLogLocation);
                                            throw new InvalidOperationException("Project not an Action List");
                                        }

                                        managerSettings =
                                            await ServerLoginManager.BuilderServer.GetManagerSettings(
                                                project.ApplicationId);
                                        managerSettings.ApplicationId = project.ApplicationId;
                                        managerSettings.PublicKey = project.PublicKey;
                                        // The working directory defaults to the folder of the
                                        // picked file. Unlike the new-project branch, the
                                        // application name is assigned whether or not it changed.
                                        using (var newProjectInfoDialog = new NewProjectInformationForm())
                                        {
                                            newProjectInfoDialog.ApplicationName = project.ApplicationName;
                                            newProjectInfoDialog.WorkingDirectory =
                                                Path.GetDirectoryName(this.openFileDialog.FileName);
                                            if (DialogResult.OK == newProjectInfoDialog.ShowDialog(this.ParentForm))
                                            {
                                                project.ActionBaseDirectory = newProjectInfoDialog.WorkingDirectory;
                                                project.ApplicationName = newProjectInfoDialog.ApplicationName;

                                                if (!string.IsNullOrEmpty(newProjectInfoDialog.PrimaryExe))
                                                {
                                                    if (newProjectInfoDialog.PrimaryExe.ToLower().EndsWith(".exe"))
                                                    {
                                                        managerSettings.ProcessName = newProjectInfoDialog.PrimaryExe
                                                            .Substring(0,
                                                                newProjectInfoDialog.PrimaryExe.Length -
                                                                4)
                                                            .ToLower();
                                                        managerSettings.PrimaryExecutable =
                                                            newProjectInfoDialog.PrimaryExe.ToLower();
                                                    }
                                                    else
                                                    {
                                                        managerSettings.ProcessName =
                                                            newProjectInfoDialog.PrimaryExe.ToLower();
                                                        managerSettings.PrimaryExecutable =
                                                            newProjectInfoDialog.PrimaryExe.ToLower()
                                                            + ".exe";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                project.CloseFile();
                                                if (File.Exists(localAupLocation)) File.Delete(localAupLocation);
                                                if (File.Exists(localLogLocation)) File.Delete(localLogLocation);
                                                return;
                                            }
                                        }

                                        // The loaded copy is unchanged, so it is marked for the push.
                                        project.SavedSincePushed = true;
                                        // Same order as the new-project branch: the project, then
                                        // the manager settings, then the cached HasAup flag.
                                        await ServerLoginManager.BuilderServer.SaveProjectAsync(project);
                                        await ServerLoginManager.BuilderServer.UpdateManagerSettings(managerSettings);

                                        selectedItem.HasAup = true;
                                        OnProjectOpened(new ProjectOpenedEventArgs(project));
                                    }

                                    // Also reached when the file dialog is cancelled, which ends
                                    // the flow with no message.
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the inner exception's message when there is one, so a wrapped
                        // failure shows only the underlying cause.
                        ErrorInfoDialog.ShowMessage(ParentForm, "Error Opening Project",
                            $"Unexpected error opening project:\n\n{(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}",
                            MessageBoxIcon.Error, MessageBoxButtons.OK);
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns after
                        // cancelled dialogs and wrong pass codes.
                        this.Enabled = true;
                        this.ParentForm.Cursor = Cursors.Default;
                    }
                }
            }
        }


        #endregion

        #region Controls and Event Handling

        /// <summary>
        /// Clicking the current sort column flips its direction; clicking a different column sorts
        /// it ascending. Either way the list is re-sorted at once.
        /// </summary>
        private void lvwMyProjects_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == mSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (mSorter.Order == SortOrder.Ascending)
                {
                    mSorter.Order = SortOrder.Descending;
                }
                else
                {
                    mSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                mSorter.SortColumn = e.Column;
                mSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            lvwMyProjects.Sort();
        }

        private void lvwMyProjects_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Deselecting one row and selecting another fires two events, deselect then select, so
            // the button ends up enabled; clearing the selection leaves it disabled.
            btnSelectProject.Enabled = e.IsSelected;
        }

        /// <summary>
        /// A double-click runs the same selection flow as the select button.
        /// </summary>
        private async void lvwMyProjects_DoubleClick(object sender, EventArgs e)
        {
            await getAndAttachProject();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container for designer components that need disposal, such as the tool tip; released in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private OpenFileDialog openFileDialog;
        private FolderBrowserDialog folderBrowserDialog;
        private ToolTip toolTip;
        private Panel pnlLeft;
        /// <summary>
        /// pnlProjects, pnlLogin and pnlSendCode share pnlLeft, and the code switches between them
        /// by toggling Visible.
        /// </summary>
        private StartPanePanel pnlProjects;
        private Panel pnlProjectsInner;
        private Panel pnlNewProject;
        private Panel pnlOpenProject;
        private FlowLayoutPanel pnlRecent;
        private StartPanePanel pnlLogin;
        private Panel pnlLoginInner;
        private Button btnLogin;
        private TextBox txtPassword;
        private Label label1;
        private TextBox txtUsername;
        private Label lblUsername;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel2;
        private Panel panel3;
        private GradientBoxLabel gradientBoxLabel1;
        private Button btnSelectProject;
        private ListView lvwMyProjects;
        private StartPanePanel pnlSendCode;
        private Label lblProvider;
        private CheckBox chkRememberBrowser;
        private Button btnSendCode;
        private TextBox txtCode;
        private Label label2;

        /// <summary>
        /// Builds the control tree with layout suspended; most sizes, positions and text come from
        /// the resource file through ApplyResources. Both pnlOpenProject on the project panel and
        /// panel3 on the login panel are wired to pnlOpenProject_Click, so a local file can be
        /// opened before anyone logs in.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartPane));
            this.openFileDialog = new OpenFileDialog();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.toolTip = new ToolTip(this.components);
            this.pnlLeft = new Panel();
            this.pnlSendCode = new StartPanePanel();
            this.lblProvider = new Label();
            this.chkRememberBrowser = new CheckBox();
            this.btnSendCode = new Button();
            this.txtCode = new TextBox();
            this.label2 = new Label();
            this.pnlLogin = new StartPanePanel();
            this.pnlLoginInner = new Panel();
            this.btnLogin = new Button();
            this.txtPassword = new TextBox();
            this.label1 = new Label();
            this.txtUsername = new TextBox();
            this.lblUsername = new Label();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.pnlProjects = new StartPanePanel();
            this.pnlProjectsInner = new Panel();
            this.lvwMyProjects = new ListView();
            this.btnSelectProject = new Button();
            this.gradientBoxLabel1 = new GradientBoxLabel();
            this.pnlRecent = new FlowLayoutPanel();
            this.pnlNewProject = new Panel();
            this.pnlOpenProject = new Panel();
            this.pnlLeft.SuspendLayout();
            this.pnlSendCode.SuspendLayout();
            this.pnlLogin.SuspendLayout();
            this.pnlLoginInner.SuspendLayout();
            this.pnlProjects.SuspendLayout();
            this.pnlProjectsInner.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            // 
            // pnlLeft
            // 
            resources.ApplyResources(this.pnlLeft, "pnlLeft");
            this.pnlLeft.Controls.Add(this.pnlSendCode);
            this.pnlLeft.Controls.Add(this.pnlLogin);
            this.pnlLeft.Controls.Add(this.pnlProjects);
            this.pnlLeft.Name = "pnlLeft";
            // 
            // pnlSendCode
            // 
            this.pnlSendCode.AllowImageClick = false;
            resources.ApplyResources(this.pnlSendCode, "pnlSendCode");
            this.pnlSendCode.BackColor = SystemColors.Window;
            this.pnlSendCode.Controls.Add(this.lblProvider);
            this.pnlSendCode.Controls.Add(this.chkRememberBrowser);
            this.pnlSendCode.Controls.Add(this.btnSendCode);
            this.pnlSendCode.Controls.Add(this.txtCode);
            this.pnlSendCode.Controls.Add(this.label2);
            this.pnlSendCode.ImageContextMenuStrip = null;
            this.pnlSendCode.Name = "pnlSendCode";
            this.pnlSendCode.TitleImage = null;
            // 
            // lblProvider
            // 
            resources.ApplyResources(this.lblProvider, "lblProvider");
            this.lblProvider.Name = "lblProvider";
            // 
            // chkRememberBrowser
            // 
            resources.ApplyResources(this.chkRememberBrowser, "chkRememberBrowser");
            this.chkRememberBrowser.Name = "chkRememberBrowser";
            this.chkRememberBrowser.UseVisualStyleBackColor = true;
            // 
            // btnSendCode
            // 
            resources.ApplyResources(this.btnSendCode, "btnSendCode");
            this.btnSendCode.Name = "btnSendCode";
            this.btnSendCode.UseVisualStyleBackColor = true;
            this.btnSendCode.Click += new EventHandler(this.btnSendCode_Click);
            // 
            // txtCode
            // 
            resources.ApplyResources(this.txtCode, "txtCode");
            this.txtCode.Name = "txtCode";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pnlLogin
            // 
            this.pnlLogin.AllowImageClick = false;
            resources.ApplyResources(this.pnlLogin, "pnlLogin");
            this.pnlLogin.Controls.Add(this.pnlLoginInner);
            this.pnlLogin.ImageContextMenuStrip = null;
            this.pnlLogin.Name = "pnlLogin";
            this.pnlLogin.TitleImage = null;
            // 
            // pnlLoginInner
            // 
            resources.ApplyResources(this.pnlLoginInner, "pnlLoginInner");
            this.pnlLoginInner.BackColor = SystemColors.Window;
            this.pnlLoginInner.Controls.Add(this.btnLogin);
            this.pnlLoginInner.Controls.Add(this.txtPassword);
            this.pnlLoginInner.Controls.Add(this.label1);
            this.pnlLoginInner.Controls.Add(this.txtUsername);
            this.pnlLoginInner.Controls.Add(this.lblUsername);
            this.pnlLoginInner.Controls.Add(this.flowLayoutPanel1);
            this.pnlLoginInner.Controls.Add(this.panel2);
            this.pnlLoginInner.Controls.Add(this.panel3);
            this.pnlLoginInner.Name = "pnlLoginInner";
            // 
            // btnLogin
            // 
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtUsername
            // 
            resources.ApplyResources(this.txtUsername, "txtUsername");
            this.txtUsername.Name = "txtUsername";
            // 
            // lblUsername
            // 
            resources.ApplyResources(this.lblUsername, "lblUsername");
            this.lblUsername.Name = "lblUsername";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Cursor = Cursors.Hand;
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Cursor = Cursors.Hand;
            this.panel3.Name = "panel3";
            this.panel3.Click += new EventHandler(this.pnlOpenProject_Click);
            // 
            // pnlProjects
            // 
            this.pnlProjects.AllowImageClick = false;
            this.pnlProjects.Controls.Add(this.pnlProjectsInner);
            resources.ApplyResources(this.pnlProjects, "pnlProjects");
            this.pnlProjects.ImageContextMenuStrip = null;
            this.pnlProjects.Name = "pnlProjects";
            this.pnlProjects.TitleImage = Properties.Resources.AupIcon16;
            // 
            // pnlProjectsInner
            // 
            resources.ApplyResources(this.pnlProjectsInner, "pnlProjectsInner");
            this.pnlProjectsInner.BackColor = SystemColors.Window;
            this.pnlProjectsInner.Controls.Add(this.lvwMyProjects);
            this.pnlProjectsInner.Controls.Add(this.btnSelectProject);
            this.pnlProjectsInner.Controls.Add(this.gradientBoxLabel1);
            this.pnlProjectsInner.Controls.Add(this.pnlRecent);
            this.pnlProjectsInner.Controls.Add(this.pnlNewProject);
            this.pnlProjectsInner.Controls.Add(this.pnlOpenProject);
            this.pnlProjectsInner.Name = "pnlProjectsInner";
            // 
            // lvwMyProjects
            // 
            resources.ApplyResources(this.lvwMyProjects, "lvwMyProjects");
            this.lvwMyProjects.HideSelection = false;
            this.lvwMyProjects.Name = "lvwMyProjects";
            this.lvwMyProjects.UseCompatibleStateImageBehavior = false;
            this.lvwMyProjects.ColumnClick += new ColumnClickEventHandler(this.lvwMyProjects_ColumnClick);
            this.lvwMyProjects.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.lvwMyProjects_ItemSelectionChanged);
            this.lvwMyProjects.DoubleClick += new EventHandler(this.lvwMyProjects_DoubleClick);
            // 
            // btnSelectProject
            // 
            resources.ApplyResources(this.btnSelectProject, "btnSelectProject");
            this.btnSelectProject.Name = "btnSelectProject";
            this.btnSelectProject.UseVisualStyleBackColor = true;
            this.btnSelectProject.Click += new EventHandler(this.btnSelectProject_Click);
            // 
            // gradientBoxLabel1
            // 
            this.gradientBoxLabel1.HighlightColor = SystemColors.Desktop;
            resources.ApplyResources(this.gradientBoxLabel1, "gradientBoxLabel1");
            this.gradientBoxLabel1.Name = "gradientBoxLabel1";
            // 
            // pnlRecent
            // 
            resources.ApplyResources(this.pnlRecent, "pnlRecent");
            this.pnlRecent.Name = "pnlRecent";
            // 
            // pnlNewProject
            // 
            resources.ApplyResources(this.pnlNewProject, "pnlNewProject");
            this.pnlNewProject.Cursor = Cursors.Hand;
            this.pnlNewProject.Name = "pnlNewProject";
            // 
            // pnlOpenProject
            // 
            resources.ApplyResources(this.pnlOpenProject, "pnlOpenProject");
            this.pnlOpenProject.Cursor = Cursors.Hand;
            this.pnlOpenProject.Name = "pnlOpenProject";
            this.pnlOpenProject.Click += new EventHandler(this.pnlOpenProject_Click);
            // 
            // StartPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.pnlLeft);
            this.ForeColor = SystemColors.WindowText;
            this.Name = "StartPane";
            this.pnlLeft.ResumeLayout(false);
            this.pnlSendCode.ResumeLayout(false);
            this.pnlSendCode.PerformLayout();
            this.pnlLogin.ResumeLayout(false);
            this.pnlLoginInner.ResumeLayout(false);
            this.pnlLoginInner.PerformLayout();
            this.pnlProjects.ResumeLayout(false);
            this.pnlProjectsInner.ResumeLayout(false);
            this.pnlProjectsInner.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
