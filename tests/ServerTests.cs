/*
 * Tests the editor's server work by giving each public test the name of a private scenario, which
 * inServerDomain runs in a fresh AppDomain whose configuration points PublishLocation at a free
 * local port. Each scenario creates a Server before anything else: it writes the account,
 * application and access-list files, starts the server executable through mono, waits for its
 * first console line, and replaces the static ServerLoginManager.BuilderServer with a new client.
 * Scenarios then call the client and background tasks directly, or drive the main window's start
 * pane through onStartPane. onStartPane records every modal dialog it answers into a list that the
 * test compares as one ';'-joined string. State shared across these methods includes the static
 * BuilderServer, the static cancelSavePrompt flag and the server's console queue, which NextLine
 * reads.
 */
extern alias editor;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Xunit;
using EditorForms = editor::Ralbevio.LannoRex.Update.MakeUpdate.UI;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The editor's work with the server (sign-in, projects pushed and attached, publishing, the
    /// latest-published status) through its start pane and main window and through 012's server
    /// client and tasks, against the server stand-in started on a free 127.0.0.1 port with a new
    /// data folder. The editor finds the server through
    /// its "PublishLocation" app setting, so each test runs in an AppDomain whose configuration names
    /// that port.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// These ids are written into applications.txt and accesslists.txt by Server and used as
        /// project ids, so the server and the projects agree on which account owns which
        /// application.
        /// </summary>
        private static readonly Guid AnnsApp = new Guid("5d1c8a52-0e7b-4d0e-9d5e-2f6f0a1b3c01");
        private static readonly Guid AnnsPublishedApp = new Guid("5d1c8a52-0e7b-4d0e-9d5e-2f6f0a1b3c02");
        private static readonly Guid BobsApp = new Guid("5d1c8a52-0e7b-4d0e-9d5e-2f6f0a1b3c03");
        /// <summary>
        /// Written as the third word of the first account's line in accounts.txt; CLIPublishTask
        /// must send this token for a command-line publish to be accepted.
        /// </summary>
        private const string CliToken = "0f8fad5b-d9cb-469f-a165-70867728950e";

        /// <summary>
        /// Each fact only passes a scenario name, because the scenario has to run inside the domain
        /// that carries the port-specific configuration.
        /// </summary>
        [Fact]
        public void UpdatePublishedToTheServerWithAnAccessListIsTheLatestListedInItsDirectorAndFoundByAController()
        {
            inServerDomain(nameof(publishWithAccessList));
        }

        [Fact]
        public void StartPaneAttachesALocalProjectOfItsOwnIdToAnApplicationPublishedFromTheCommandLineAndShowsTheLatestUpdate()
        {
            inServerDomain(nameof(attachToPublishedApplication));
        }

        [Fact]
        public void SignInResultsFollowTheServersAnswer()
        {
            inServerDomain(nameof(signInResults));
        }

        [Fact]
        public void PushOfAnotherAccountsApplicationIsRefused()
        {
            inServerDomain(nameof(pushRefused));
        }

        [Fact]
        public void StartPaneSignsInWithTheCodeThenANewProjectIsPushedOpenedAgainAndSignedOut()
        {
            inServerDomain(nameof(startPaneNewProject));
        }

        /// <summary>
        /// The expected string lists, in order, what the dialog answerer and the scenario add to
        /// steps: the refused sign-in's error text, the code prompt's label, the listed project,
        /// the login label, the dialogs of the new-project flow, the pushed item, the reopened
        /// project, then two sign-out attempts.
        /// </summary>
        private static void startPaneNewProject()
        {
            using (Server server = new Server())
            {
                Assert.Equal("Invalid Credentials You username or password does not match.;Enter Email code:;Bob's app;Logged in as: bob;New Project Information;New Project;LannoRex Update;Bob's new app True;"
                    + "opened Bob's new app;Logout;LannoRex Update;Logged in as: bob;Logout;LannoRex Update;Not logged in", onStartPane(server, (form, pane, steps) =>
                {
                    signInWith(pane, "ann", "wrong");
                    // The refused sign-in adds nothing until the answerer has recorded its error
                    // dialog, which makes the step count reach one.
                    waitFor(() => steps.Count == 1);
                    signInWith(pane, "bob", "pass");
                    waitFor(() => ((Control)field(pane, "pnlSendCode")).Visible);
                    // The label is recorded before the code is typed; the code is the last word of
                    // the server's next console line.
                    steps.Add(((Control)field(pane, "lblProvider")).Text);
                    ((TextBox)field(pane, "txtCode")).Text = server.NextLine().Split(' ').Last();
                    ((Button)field(pane, "btnSendCode")).PerformClick();
                    ListView projects = (ListView)field(pane, "lvwMyProjects");
                    waitFor(() => projects.Items.Count > 0);
                    steps.AddRange(projects.Items.Cast<ListViewItem>().Select(i => i.Text));
                    ToolStripItem loginLabel = (ToolStripItem)field(form, "tsLoginLabel");
                    steps.Add(loginLabel.Text);

                    // A new project for the application never published, renamed in the form; closing it pushes it.
                    projects.Items[0].Selected = true;
                    ((Button)field(pane, "btnSelectProject")).PerformClick();
                    // mUpdateProject is non-null once the main window has a project open.
                    waitFor(() => field(form, "mUpdateProject") != null);
                    ((ToolStripItem)field(form, "tsmCloseProject")).PerformClick();
                    // The wait covers the project closing and the list refreshing to show the
                    // renamed application, so reading Items[0] afterwards does not race the
                    // refresh.
                    waitFor(() => field(form, "mUpdateProject") == null && projects.Items.Count > 0 && projects.Items[0].Text == "Bob's new app");
                    // HasAup being true in the expected "Bob's new app True" shows that closing
                    // the project pushed its file.
                    MyApplicationListItem item = (MyApplicationListItem)projects.Items[0].Tag;
                    steps.Add(item.Name + " " + item.HasAup);

                    // Opened again from the list, then signed out; Cancel at the save prompt of its
                    // unpushed changes keeps the project open and the user signed in.
                    projects.Items[0].Selected = true;
                    ((Button)field(pane, "btnSelectProject")).PerformClick();
                    waitFor(() => field(form, "mUpdateProject") != null);
                    steps.Add("opened " + ((UpdateProject)field(form, "mUpdateProject")).ApplicationName);
                    ((UpdateProject)field(form, "mUpdateProject")).SavedSincePushed = true;
                    // With the flag set, the answerer returns Cancel to the message box titled
                    // "LannoRex Update", which is the save prompt for the unpushed changes.
                    cancelSavePrompt = true;
                    int shown = steps.Count;
                    ((ToolStripSplitButton)field(form, "tsLogoutButton")).PerformButtonClick();
                    // Two new steps are expected here: the sign-out dialog answered OK and the
                    // save prompt answered Cancel. After them the login label must still show the
                    // signed-in user.
                    waitFor(() => steps.Count == shown + 2);
                    steps.Add(loginLabel.Text);
                    // With the flag cleared, the same prompt is answered Yes on the second
                    // sign-out, so the user is signed out and the label reads "Not logged in".
                    cancelSavePrompt = false;
                    ((ToolStripSplitButton)field(form, "tsLogoutButton")).PerformButtonClick();
                    waitFor(() => loginLabel.Text == "Not logged in");
                    steps.Add(loginLabel.Text);
                }));
            }
        }

        /// <summary>Set by a scenario: the editor's save prompt is answered Cancel.</summary>
        private static bool cancelSavePrompt;

        /// <summary>
        /// The main window's start pane as a user works it, on a UI thread of its own; each dialog
        /// or message box is noted by its title (ErrorInfoDialog: its main text) and closed
        /// (message boxes with Yes, the save prompt with Cancel while cancelSavePrompt is set, others with OK).
        /// </summary>
        private static string onStartPane(Server server, Action<EditorForms.MainForm, object, List<string>> scenario)
        {
            // Both the UI thread and the timer append to this list. Both run on the same thread,
            // so the appends do not race each other.
            List<string> steps = new List<string>();
            Thread ui = new Thread(() =>
            {
                // Per-user data the editor finds through XDG_DATA_HOME goes under the server's
                // data folder, which Server.Dispose deletes.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(server.Data, "user"));
                EditorForms.MainForm form = new EditorForms.MainForm();
                form.Show();
                // A WinForms timer fires on this thread while waitFor pumps messages, so it can
                // find and answer modal dialogs that the scenario's clicks open.
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
                // A dialog is answered each time it is shown (a file dialog's window is shown again), and again when Mono lost the answer.
                HashSet<Form> answered = new HashSet<Form>();
                answerer.Tick += delegate
                {
                    // Dialogs that have been hidden are forgotten, so the next time the same
                    // window is shown it is treated as new and answered again.
                    answered.RemoveWhere(d => !d.Visible);
                    // A visible modal form is answered when it is newly added to the set, or when
                    // its DialogResult is still None, meaning an earlier answer did not close it.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(d => d.Modal && d.Visible && (answered.Add(d) || d.DialogResult == DialogResult.None)).ToList())
                    {
                        // The new-project dialog gets its application name before it is confirmed.
                        // That is why a project appears later as "Bob's new app".
                        EditorForms.NewProjectInformationForm newProject = dialog as EditorForms.NewProjectInformationForm;
                        if (newProject != null)
                            newProject.ApplicationName = "Bob's new app";
                        // ErrorInfoDialog is recorded as its main and details text joined by a
                        // space; every other dialog is recorded by its title.
                        steps.Add(dialog is EditorForms.ErrorInfoDialog ? ((EditorForms.ErrorInfoDialog)dialog).MainText + " " + ((EditorForms.ErrorInfoDialog)dialog).DetailsText : dialog.Text);
                        // Mono's file dialog takes the file name set on it when its Open button is clicked.
                        Button open = dialog.GetType().Name == "DialogForm" ? dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open") : null;
                        // If an Open button was found, clicking it makes the file dialog accept
                        // the file name the scenario set on it; no DialogResult is set in that
                        // case.
                        if (open != null)
                            open.PerformClick();
                        else
                            dialog.DialogResult = dialog.GetType().Name != "MessageBoxForm" ? DialogResult.OK
                                : cancelSavePrompt && dialog.Text == "LannoRex Update" ? DialogResult.Cancel : DialogResult.Yes;
                    }
                };
                answerer.Start();
                // The start pane is read from a private field of the main window, and it is passed
                // to the scenario untyped.
                object pane = field(form, "startPane");
                try
                {
                    // The scenario runs on this UI thread, so its control access needs no Invoke;
                    // its waits pump messages, which lets the timer run.
                    scenario(form, pane, steps);
                }
                catch (Exception ex)
                {
                    // An exception left on this thread would end the test run.
                    steps.Add("failed: " + ex);
                }
                // The timer is disposed first so it cannot answer, or add steps, while the windows
                // are being disposed.
                answerer.Dispose();
                // Every window this thread made goes before the domain does: under Mono a window
                // finalized at unload stops the run.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                    open.Dispose();
                form.Dispose();
                // Collecting and waiting for finalizers here runs any pending window finalizers on
                // this thread before the domain's later teardown.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            });
            // WinForms dialogs such as the file dialog expect a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if it hangs past the Join
            // timeout.
            ui.IsBackground = true;
            ui.Start();
            // The thread gets up to two minutes; after that the test fails without waiting for the
            // scenario to finish.
            Assert.True(ui.Join(120000), "The start pane did not finish.");
            // Joining with ';' lets a scenario compare every recorded step against one expected
            // string.
            return string.Join(";", steps);
        }

        /// <summary>
        /// Fills in the start pane's sign-in fields and clicks its login button, exactly as a user
        /// would.
        /// </summary>
        private static void signInWith(object pane, string user, string password)
        {
            ((TextBox)field(pane, "txtUsername")).Text = user;
            ((TextBox)field(pane, "txtPassword")).Text = password;
            ((Button)field(pane, "btnLogin")).PerformClick();
        }

        /// <summary>
        /// Polls up to 1500 times with 20 ms sleeps (about 30 seconds), pumping messages each time.
        /// It returns silently on timeout, so a missed condition shows up as a wrong step string or
        /// a failed cast rather than here.
        /// </summary>
        private static void waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 1500 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Reads a private instance field by name. The scenarios use it to reach the editor's
        /// controls and the open project.
        /// </summary>
        private static object field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Saves a new project to the temp folder, and gives it a server publish location whose ACL
        /// manager uses version-setting mode with the server's "Beta testers" list. It then builds
        /// and publishes version 1.1 through four tasks that share one property dictionary. Finally
        /// it checks the server's project list, the latest-published info, the downloaded director,
        /// the stored zip, and an update controller at version 1.0.
        /// </summary>
        private static void publishWithAccessList()
        {
            using (Server server = new Server())
            {
                LannoRexServer client = signIn();
                UpdateProject project = newProject(AnnsApp, "Ann's app");
                try
                {
                    project.SaveUpdateProject(Path.Combine(Path.GetTempPath(), AnnsApp + ".aup"));
                    PublishLocation location = new PublishLocation { RawUploadDirectory = ServerLoginManager.PUBLISHLOCATION, IsActive = true };
                    location.ServerACLManager = new ServerACLManager(location) { Mode = AccessMode.VersionSetting };
                    // The list is read from the server, so its id comes from accesslists.txt: 7
                    // for this application.
                    location.ServerACLManager.Lists.Add(client.GetAppAccessListsAsync(AnnsApp).Result.Single(l => l.Name == "Beta testers"));
                    project.PublishLocations.Add(location);
                    runTasks(project, new Version(1, 1), new BuildUpdateTask(null, ForceElevationMode.Default), new PreparePublishLocationTask(location),
                        new PublishUpdateTask(location), new PublishAupTask());
                }
                finally
                {
                    // Runs whether or not the tasks fail, so the temp project file and its
                    // companion file are removed either way.
                    close(project);
                }
                Assert.True(client.GetMyProjects().Result.Single(p => p.ApplicationId == AnnsApp).HasAup);

                PublishedUpdateInfo latest = client.GetLatestPublishedUpdateInfoAsync(AnnsApp).Result;
                Assert.Equal(new Version(1, 1), latest.Version);
                using (UpdateDirectoryChecker checker = new UpdateDirectoryChecker())
                {
                    // Downloads the director from the application's folder on the server into
                    // checker.Directory. It must hold exactly one update, published with the
                    // access list chosen above.
                    checker.DownloadDirector(ServerLoginManager.PUBLISHLOCATION, AnnsApp, null, null, null, true);
                    UpdateDirectoryUpdate update = Assert.Single(checker.Directory.Updates);
                    Assert.Equal(latest.PostedDateUTC, update.PostedDateUtc);
                    Assert.Equal(AccessMode.VersionSetting, update.VersionAccessMode);
                    // Id 7 is the one accesslists.txt gives the "Beta testers" list.
                    Assert.Equal(7, Assert.Single(update.AccessLists).Id);
                }
                // The zip's name follows the published version, so 1.1 becomes "1.1.zip" in the
                // application's published folder.
                Assert.True(File.Exists(Path.Combine(server.Data, AnnsApp.ToString(), "published", "1.1.zip")));

                // A controller pointed at the application's folder on the server finds the update.
                using (Ralbevio.LannoRex.Update.Controller.UpdateController controller = new Ralbevio.LannoRex.Update.Controller.UpdateController
                    { ApplicationId = AnnsApp, UpdateLocation = ServerLoginManager.PUBLISHLOCATION + AnnsApp + "/", Version = new Version(1, 0) })
                {
                    // The check completes through an event, so the test blocks on this event for
                    // up to 30 seconds and then reads the captured arguments.
                    ManualResetEvent done = new ManualResetEvent(false);
                    Ralbevio.LannoRex.Update.Controller.CheckForUpdateCompletedEventArgs result = null;
                    controller.CheckForUpdateCompleted += (sender, e) => { result = e; done.Set(); };
                    controller.CheckForUpdateAsync();
                    Assert.True(done.WaitOne(30000));
                    // A true Result means an update newer than the controller's version 1.0 was
                    // found.
                    Assert.True(result.Error == null && result.Result, "" + result.Error);
                    Assert.Equal(new Version(1, 1), controller.CurrentUpdate.Version);
                }
            }
        }

        /// <summary>
        /// Publishes version 2.0 of an application with the command-line task and the token, with
        /// no project file pushed. It also writes three files that must be refused: another
        /// application's project, a Windows Installer project and plain text. The start pane is
        /// then given each file in turn and must attach only the matching project. After that, the
        /// server must hold the project file, its public key and a director whose one update
        /// carries the "Staff" list (id 8).
        /// </summary>
        private static void attachToPublishedApplication()
        {
            using (Server server = new Server())
            {
                LannoRexServer client = signIn();
                // All of these files live in the server's data folder, which is deleted when the
                // server is disposed.
                string localFile = Path.Combine(server.Data, "local.aup"), otherFile = Path.Combine(server.Data, "other.aup"), installerFile = Path.Combine(server.Data, "installer.aup");
                string notAProject = Path.Combine(server.Data, "notes.aup");
                string publicKey;
                UpdateProject project = newProject(AnnsPublishedApp, "Published app");
                try
                {
                    // Published by the command-line builder, with its user name and CLI token.
                    project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = ServerLoginManager.PUBLISHLOCATION, IsActive = true });
                    project.SaveUpdateProject(localFile);
                    // The key is read before the project is disposed; after the attach it must
                    // appear in the server's manager.json.
                    publicKey = project.PublicKey;
                    Dictionary<object, object> properties = runTasks(project, new Version(2, 0), new BuildUpdateTask(null, ForceElevationMode.Default),
                        new CLIPublishTask(AnnsPublishedApp, new Guid(CliToken), "ann", new List<string> { "Staff" }));

                    // A token the server doesn't know: the publish fails with the server's answer.
                    CLIPublishTask refused = new CLIPublishTask(AnnsPublishedApp, Guid.NewGuid(), "ann");
                    // A random token is one the server does not know. The task records the failure
                    // in State and Error instead of throwing, and its message is the server's
                    // answer.
                    refused.PerformNonInteractive(new BackgroundThreadManager(), project, properties, new BackgroundTaskLogger(null));
                    Assert.Equal(BackgroundTaskState.Failed, refused.State);
                    Assert.Equal("Unknown user, token or application", refused.Error.Message);
                }
                finally
                {
                    project.CloseFile();
                    project.Dispose();
                }
                using (project = newProject(BobsApp, "Other app"))
                {
                    project.SaveUpdateProject(otherFile);
                    project.CloseFile();
                }
                using (project = newProject(AnnsPublishedApp, "Installer app"))
                {
                    // The same application id with another update type, so this file fails as not
                    // being an action list rather than on its id.
                    project.UpdateType = UpdateType.WindowsInstaller;
                    project.SaveUpdateProject(installerFile);
                    project.CloseFile();
                }
                // Text that is not XML, refused with the XML parser's root-level error.
                File.WriteAllText(notAProject, "Notes");
                MyApplicationListItem item = client.GetMyProjects().Result.Single(p => p.ApplicationId == AnnsPublishedApp);
                // The command-line publish listed the application with its version but pushed no
                // project file; this is the state the start pane attaches to.
                Assert.False(item.HasAup);
                Assert.Equal(new Version(2, 0), item.Version);

                // The published application has no project file: the start pane attaches the one chosen
                // in its file dialog; a file of another application, one that isn't an action list and
                // one that isn't a project are refused, and leave nothing that stops the next attach.
                string attached = Path.Combine(Path.GetTempPath(), AnnsPublishedApp + ".aup");
                // The files are tried in the order other, installer, notes, local. Each try adds
                // "Open" for the file dialog, and each refused file adds its error dialog. The
                // last try adds the new-project dialog, which renames the project "Bob's new app";
                // the latest-published label is cut after its first comma.
                Assert.Equal("Open;Error Opening Project Unexpected error opening project:\n\nApplication ID doesn't match.;"
                    + "Open;Error Opening Project Unexpected error opening project:\n\nProject not an Action List;"
                    + "Open;Error Opening Project Unexpected error opening project:\n\nData at the root level is invalid. Line 1, position 1.;"
                    + "Open;New Project Information;attached Bob's new app;Latest published update: 2.0, ",
                    onStartPane(server, (form, pane, steps) =>
                {
                    signInWith(pane, "ann", "secret");
                    ListView projects = (ListView)field(pane, "lvwMyProjects");
                    // The account owns two applications in applications.txt, so waiting for more
                    // than one row means the list has finished loading.
                    waitFor(() => projects.Items.Count > 1);
                    ListViewItem row = projects.Items.Cast<ListViewItem>().Single(i => i.Text == "Published app");
                    OpenFileDialog dialog = (OpenFileDialog)field(pane, "openFileDialog");
                    foreach (string file in new[] { otherFile, installerFile, notAProject, localFile })
                    {
                        int shown = steps.Count;
                        // The answerer clicks the file dialog's Open button, which accepts this
                        // name, so each click tries a different file.
                        dialog.FileName = file;
                        row.Selected = true;
                        ((Button)field(pane, "btnSelectProject")).PerformClick();
                        // Each try ends either with the project opening or with an error step
                        // recorded after this try began.
                        waitFor(() => field(form, "mUpdateProject") != null || steps.Count > shown && steps.Last().StartsWith("Error"));
                    }
                    steps.Add("attached " + ((UpdateProject)field(form, "mUpdateProject")).ApplicationName);
                    ToolStripItem latest = (ToolStripItem)field(form, "sslLatestPublished");
                    waitFor(() => latest.Text.Length > 0);
                    // IndexOf(',') + 2 keeps the comma and the space after it. For "Latest
                    // published update: 2.0, ..." this gives "Latest published update: 2.0, ".
                    steps.Add(latest.Text.Substring(0, latest.Text.IndexOf(',') + 2));
                    ((ToolStripItem)field(form, "tsmCloseProject")).PerformClick();
                    waitFor(() => field(form, "mUpdateProject") == null);
                }));
                // The attach leaves this file in the temp folder. It and its companion with the
                // extra "l" are deleted, as close does for saved projects.
                File.Delete(attached);
                File.Delete(attached + "l");
                // The server's manager settings now hold the attached project's public key, and the
                // attach pushed the project: the server lists the application with its file.
                Assert.Contains(publicKey, File.ReadAllText(Path.Combine(server.Data, AnnsPublishedApp.ToString(), "manager.json")));
                Assert.True(File.Exists(Path.Combine(server.Data, AnnsPublishedApp.ToString(), "project.aup")));
                Assert.True(client.GetMyProjects().Result.Single(p => p.ApplicationId == AnnsPublishedApp).HasAup);
                using (FileStream stream = File.OpenRead(Path.Combine(server.Data, AnnsPublishedApp.ToString(), "published", "Director.Xml")))
                    Assert.Equal(8, Assert.Single(Assert.Single(UpdateDirectory.Load(stream).Updates).AccessLists).Id);
            }
        }

        /// <summary>
        /// Each account's third word in accounts.txt decides the server's answer: a wrong password,
        /// "locked", "unconfirmed", and "verify" give the four results in turn. A wrong emailed
        /// code is refused, and the sign-in is not kept after any of these.
        /// </summary>
        private static void signInResults()
        {
            using (Server server = new Server())
            {
                LannoRexServer client = ServerLoginManager.BuilderServer;
                Assert.Equal(ServerLoginResult.Unauthorized, client.LoginAsync("ann", "wrong").Result);
                Assert.Equal(ServerLoginResult.LockedOut, client.LoginAsync("carl", "pw").Result);
                Assert.Equal(ServerLoginResult.UnConfirmed, client.LoginAsync("dora", "pw").Result);
                Assert.False(client.IsLoggedIn);
                Assert.Equal(ServerLoginResult.VerificationRequired, client.LoginAsync("bob", "pass").Result);
                client.RequestVerificationCode().Wait();
                // The code line is read off the queue so it does not stay there. It is not used,
                // because the code sent is deliberately wrong.
                server.NextLine();
                Assert.Equal("invalidCode", client.SendVerificationCode("000000", "Email", false, false).Result);
                Assert.False(client.IsLoggedIn);
                // The uploader's own sign-in sees refused credentials.
                WebException refused = Assert.Throws<WebException>(() => ServerLoginManager.LoginToLannoRexServer(ServerLoginManager.PUBLISHLOCATION, "ann", "wrong", null));
                // The uploader's sign-in throws a WebException for refused credentials, and
                // FileTransferHelper classes that exception as a credentials error.
                Assert.True(FileTransferHelper.IsCredentialsError(refused));
            }
            // By now the server process has been killed, so a new client at the same location
            // cannot reach it.
            Assert.Equal(ServerLoginResult.ServerNotFound, new LannoRexServer(ServerLoginManager.PUBLISHLOCATION, null).LoginAsync("ann", "secret").Result);
        }

        /// <summary>
        /// The signed-in account pushes a project whose id applications.txt gives to another
        /// account. The push must be refused, and no project file may be written on the server.
        /// </summary>
        private static void pushRefused()
        {
            using (Server server = new Server())
            {
                LannoRexServer client = signIn();
                UpdateProject project = newProject(BobsApp, "Not Ann's");
                try
                {
                    project.SaveUpdateProject(Path.Combine(Path.GetTempPath(), BobsApp + ".aup"));
                    ServerApiResponse<bool> result = client.SaveProjectAsync(project).Result;
                    Assert.False(result.Result);
                    Assert.Equal("The application is not one of this account's", result.Message);
                    // The project still counts as saved since its last push, so the editor offers the push again.
                    Assert.True(project.SavedSincePushed);
                }
                finally
                {
                    close(project);
                }
                Assert.False(File.Exists(Path.Combine(server.Data, BobsApp.ToString(), "project.aup")));
            }
        }

        /// <summary>
        /// BuilderServer is static and replaced by each Server constructor, so this must run after
        /// the Server is made.
        /// </summary>
        private static LannoRexServer signIn()
        {
            Assert.Equal(ServerLoginResult.Success, ServerLoginManager.BuilderServer.LoginAsync("ann", "secret").Result);
            return ServerLoginManager.BuilderServer;
        }

        private static UpdateProject newProject(Guid applicationId, string name)
        {
            // ResetKeyPair gives the project its own keys. The one action added below keeps the
            // first action list non-empty.
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            project.ResetKeyPair();
            project.ApplicationId = applicationId;
            project.ApplicationName = name;
            project.UpdateType = UpdateType.KJUpdate;
            project.ActionLists[0].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(
                new CreateFolderAction { TargetFolder = new TargetFolderInfo { SubPath = "logs" } }, project, null));
            return project;
        }

        /// <summary>
        /// Closes the project and deletes its file, as the main window does.
        /// </summary>
        private static void close(UpdateProject project)
        {
            // The path is read before the project is closed and disposed; the companion file ends
            // in an extra "l".
            string path = project.SaveLocation;
            project.CloseFile();
            project.Dispose();
            File.Delete(path);
            File.Delete(path + "l");
        }

        /// <summary>
        /// Runs the tasks in order on one property dictionary, seeded with UpdateVersion, so a
        /// later task sees what an earlier one stored. Any task that fails or is left incomplete
        /// fails the test with the log text attached. The dictionary is returned so a caller can
        /// run another task against it.
        /// </summary>
        private static Dictionary<object, object> runTasks(UpdateProject project, Version version, params BackgroundTask[] tasks)
        {
            var properties = new Dictionary<object, object> { { "UpdateVersion", version } };
            var log = new BackgroundTaskLogger(null);
            foreach (BackgroundTask task in tasks)
            {
                task.PerformNonInteractive(new BackgroundThreadManager(), project, properties, log);
                Assert.True(task.Error == null && task.State == BackgroundTaskState.Complete, task.Name + ": " + task.Error + Environment.NewLine + log.GetText());
            }
            return properties;
        }

        /// <summary>
        /// The server program on the port of the PublishLocation setting, with a new data folder
        /// (accounts, applications, access lists), and the editor's client made as the main window makes it.
        /// </summary>
        private sealed class Server : IDisposable
        {
            /// <summary>
            /// A unique folder per Server, so tests never share accounts, applications or published
            /// files.
            /// </summary>
            public readonly string Data = Path.Combine(Path.GetTempPath(), "ServerTests." + Guid.NewGuid().ToString("N"));
            private readonly Process mProcess;
            /// <summary>
            /// Filled by the output handler on a reader thread and drained by NextLine, which
            /// blocks until a line arrives.
            /// </summary>
            private readonly BlockingCollection<string> mConsole = new BlockingCollection<string>();

            public Server()
            {
                Directory.CreateDirectory(Data);
                // Each line is a name, a password, and either the CLI token or a word that selects
                // the account's state.
                File.WriteAllLines(Path.Combine(Data, "accounts.txt"), new[] { "ann secret " + CliToken, "bob pass verify", "carl pw locked", "dora pw unconfirmed" });
                File.WriteAllLines(Path.Combine(Data, "applications.txt"), new[] { AnnsApp + " ann Ann's app", AnnsPublishedApp + " ann Published app", BobsApp + " bob Bob's app" });
                File.WriteAllLines(Path.Combine(Data, "accesslists.txt"), new[] { AnnsApp + " 7 Beta testers", AnnsPublishedApp + " 8 Staff" });
                string exe = Path.Combine(TestPackage.RepositoryFolder, "stubs", "LannoRexServer", "bin", "Debug", "LannoRexServer.exe");
                // The server gets the port from the configured PublishLocation and the data folder
                // as arguments. Standard output is redirected so that NextLine can read it.
                mProcess = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", exe, new Uri(ServerLoginManager.PUBLISHLOCATION).Port, Data))
                    { UseShellExecute = false, RedirectStandardOutput = true });
                mProcess.OutputDataReceived += (sender, e) => { if (e.Data != null) mConsole.Add(e.Data); };
                mProcess.BeginOutputReadLine();
                // Waiting for the startup line ensures the server is listening before any request
                // is made.
                Assert.StartsWith("LannoRex server on", NextLine());
                // A fresh client per server, so sign-in state from an earlier test cannot carry
                // over.
                ServerLoginManager.BuilderServer = new LannoRexServer(ServerLoginManager.PUBLISHLOCATION, null);
            }

            public string NextLine()
            {
                string line;
                // Fails the test if no line arrives within 60 seconds.
                Assert.True(mConsole.TryTake(out line, 60000), "The server wrote nothing.");
                return line;
            }

            public void Dispose()
            {
                // The process is killed and waited for before the data folder is deleted, so the
                // server no longer holds files in it.
                mProcess.Kill();
                mProcess.WaitForExit();
                Directory.Delete(Data, true);
            }
        }

        private static void inServerDomain(string test)
        {
            // The port is read per call, so each test domain gets its own server address.
            int port = TestPackage.FreePort();
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // The PublishLocation setting is inserted as the first element under the root of a
            // copy of this domain's configuration.
            config.Root.AddFirst(new XElement("appSettings", new XElement("add", new XAttribute("key", "PublishLocation"), new XAttribute("value", "http://127.0.0.1:" + port + "/"))));
            string configFile = Path.GetTempFileName();
            config.Save(configFile);
            // The same application base lets the new domain load the test and editor assemblies;
            // only the configuration file differs.
            AppDomain domain = AppDomain.CreateDomain(test, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            try
            {
                // The scenario's name is passed as domain data, because DoCallBack runs a delegate
                // with no arguments inside the other domain.
                domain.SetData("test", test);
                domain.DoCallBack(runInDomain);
            }
            finally
            {
                // The domain stays loaded: under Mono, unloading it finalizes its WinForms windows, which can stop the run.
                File.Delete(configFile);
            }
        }

        private static void runInDomain()
        {
            try
            {
                // Finds the private static scenario by its name. Invoke wraps anything the
                // scenario throws in a TargetInvocationException.
                typeof(ServerTests).GetMethod((string)AppDomain.CurrentDomain.GetData("test"), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException ex)
            {
                // Only plain exceptions cross back to the test's domain.
                throw new Exception(ex.InnerException.ToString());
            }
        }
    }
}
