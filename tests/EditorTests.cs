/*
 * Drives the editor's real windows from tests. Each test names a public scenario method of
 * EditorHost, and that method runs on one long-lived STA thread inside a separate application
 * domain. The scenario records what it sees as steps, joined with semicolons and compared exactly
 * against the expected text. Scenarios reach private controls, fields and handlers through
 * reflection and press buttons with PerformClick. Modal dialogs block the scenario's own call, so
 * answers are queued before the click. A 100 ms WinForms timer on the same thread hands each newly
 * shown modal form to the next queued answer, and cancels it when none is queued.
 */
extern alias editor;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate;
using editor::Ralbevio.LannoRex.Update.MakeUpdate.UI;
using EditorUtilities = editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.Utilities;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// The editor (010) as a user drives it: its own windows, started behind the licence check with
	/// <c>new MakeUpdateApplicationContext()</c>. Each run has an application domain and a UI thread
	/// of its own (see ActionBuilderProjectTests' EditorHost); dialogs the run opens are answered by
	/// a timer on that thread. The server is 127.0.0.1:1, where nothing listens.
	/// </summary>
	public class EditorTests : IClassFixture<EditorTests.EditorThreadEnd>
	{
		/// <summary>Ends the editor's UI thread after the last run, so other tests' message loops end again.</summary>
		public class EditorThreadEnd : IDisposable
		{
			/// <summary>
			/// Runs once after the last test of the class; the host's thread is stopped only if
			/// some scenario created the host, so no domain is made just to be stopped.
			/// </summary>
			public void Dispose()
			{
				// The domain stays loaded: under Mono, unloading it finalizes its WinForms windows, which can stop the run.
				if (host.IsValueCreated)
					host.Value.Stop();
			}
		}

		/// <summary>
		/// One application domain and one UI thread for all runs: under Mono, once one thread has
		/// made WinForms controls, the message loop of another no longer ends (see
		/// ActionBuilderProjectTests' EditorHost).
		/// </summary>
		private static readonly Lazy<EditorHost> host = new Lazy<EditorHost>(() =>
		{
			// Copies the current domain's setup, so the new domain resolves the test and editor
			// assemblies from the same base folder.
			AppDomain domain = AppDomain.CreateDomain("Editor", null, AppDomain.CurrentDomain.SetupInformation);
			// The host is built inside the new domain and comes back as a remoting proxy, because
			// it derives from MarshalByRefObject. Its constructor, thread and all WinForms state
			// therefore live there, and each Run call crosses the domain boundary.
			return (EditorHost)domain.CreateInstanceAndUnwrap(typeof(EditorHost).Assembly.FullName, typeof(EditorHost).FullName);
		});

		/// <summary>
		/// Runs the named scenario and compares the whole step string. The actual steps are the
		/// assertion message, so a failure shows every step reached, including any 'error' or
		/// 'failed:' entries.
		/// </summary>
		private static void check(string expected, string scenario)
		{
			string steps = host.Value.Run(scenario);
			Assert.True(steps == expected, steps);
		}

		[Fact]
		public void StartShowsTheSplashThenTheMainWindowAndEndsWithIt()
		{
			check("splash;main;ended", nameof(EditorHost.Start));
		}

		[Fact]
		public void OpenEditAndCloseALocalProjectKeepsTheFile()
		{
			// The steps trace the scenario: two actions are added and the second is skipped, then
			// moved to the top. Copy and paste give 3, undo goes back to 2 and redo to 3. The
			// condition dialog's test reports True, and the project file stays on disk after
			// closing.
			check("ActionListProjectPane;2;skipped;moved;pasted 3;undone 2;redone 3;condition True;closed;file kept", nameof(EditorHost.EditProject));
		}

		[Fact]
		public void ActionListsAreAddedRenamedAndDeletedAndABadNameIsRefused()
		{
			// An empty name records 'refused:' followed by the message box's title. The list keeps
			// 'Setup', and deleting it leaves one list.
			check("added 2;renamed Setup;refused:LannoRex Update;kept Setup;deleted 1", nameof(EditorHost.ActionLists));
		}

		[Fact]
		public void AFileThatIsNoProjectShowsItsMessage()
		{
			check("message:LannoRex Update;no project", nameof(EditorHost.OpenBadFile));
		}

		[Fact]
		public void CustomUpdaterProjectGetsItsPaneAndSettings()
		{
			check("CustomUpdaterProjectPane;setup.exe", nameof(EditorHost.CustomUpdater));
		}

		[Fact]
		public void OptionsSetTheProxyOfTheSelfUpdate()
		{
			check("http://127.0.0.1:3128/;help reset", nameof(EditorHost.Options));
		}

		[Fact]
		public void EachDialogOfTheMenusOpensAndProjectSettingsReachTheProject()
		{
			check("ProjectSettingsForm;Renamed app True;CopyControllerSettingsForm;CopyTesterSettingsForm;AboutForm;SupportForm;EditActionAssembliesForm", nameof(EditorHost.Dialogs));
		}

		[Fact]
		public void CheckForUpdatesOffersANewerVersionPublishedAtTheTesterLocation()
		{
			check("found:Version 99.0 is available. Download and install it now?;not downloaded", nameof(EditorHost.CheckForUpdates));
		}

		public class EditorHost : MarshalByRefObject
		{
			/// <summary>
			/// Observations of the running scenario, cleared at its start; Run also reads them from
			/// the calling thread when it times out.
			/// </summary>
			private readonly List<string> mSteps = new List<string>();
			/// <summary>
			/// Handlers for modal forms, taken in order by answer(). Each is consumed by the next
			/// modal form that appears, so the order of enqueueing must match the order in which
			/// dialogs open.
			/// </summary>
			private readonly Queue<Action<Form>> mAnswers = new Queue<Action<Form>>();
			/// <summary>
			/// Every modal form already handed an answer. It is never cleared, so a form gets at
			/// most one queued answer across all runs.
			/// </summary>
			private readonly HashSet<Form> mAnswered = new HashSet<Form>();

			/// <summary>
			/// Scenario names passed from Run to the UI thread; CompleteAdding in Stop ends the
			/// thread's consuming loop.
			/// </summary>
			private readonly System.Collections.Concurrent.BlockingCollection<string> mScenarios = new System.Collections.Concurrent.BlockingCollection<string>();
			private readonly Thread mThread;
			/// <summary>
			/// One step string per scenario, handed back in the order the scenarios ran.
			/// </summary>
			private readonly System.Collections.Concurrent.BlockingCollection<string> mResults = new System.Collections.Concurrent.BlockingCollection<string>();

			public EditorHost()
			{
				// The editor's preferences (Mono: under XDG_DATA_HOME) go to a folder of the test run.
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "EditorTests", Guid.NewGuid().ToString("N")));
				// All scenarios run on this single thread one after another: the consuming loop
				// takes the next name only after the previous runHere has returned.
				mThread = new Thread(() =>
				{
					EditorUtilities.UserPreferences.SkipCheckForUpdates = true;
					// Exceptions left unhandled in event handlers on this thread become steps, so
					// they show up in the scenario's result string rather than in a WinForms error
					// dialog.
					Application.ThreadException += (sender, e) => mSteps.Add("error " + e.Exception);
					foreach (string scenario in mScenarios.GetConsumingEnumerable())
						mResults.Add(runHere(scenario));
				});
				// WinForms windows, dialogs and the clipboard need a single-threaded apartment.
				mThread.SetApartmentState(ApartmentState.STA);
				// Background, so a thread stuck in a modal loop does not keep the test process
				// alive.
				mThread.IsBackground = true;
				mThread.Start();
			}

			public void Stop()
			{
				// Lets the consuming loop finish after the current scenario, then waits up to 30 s
				// for the thread.
				mScenarios.CompleteAdding();
				mThread.Join(TimeSpan.FromSeconds(30));
			}

			/// <summary>
			/// Called from the test thread through the proxy; blocks for up to 90 s waiting for the
			/// scenario's result.
			/// </summary>
			public string Run(string scenario)
			{
				mScenarios.Add(scenario);
				string result;
				// On timeout the scenario is still running on the UI thread. The message lists the
				// steps so far and every open form with its modality, visibility and DialogResult,
				// which shows which dialog is stuck.
				return mResults.TryTake(out result, TimeSpan.FromSeconds(90)) ? result : "timed out: " + string.Join(";", mSteps)
					+ "; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Modal ? " modal" : "") + (f.Visible ? " visible" : "") + " " + f.DialogResult));
			}

			private string runHere(string scenario)
			{
				// Each run starts with no steps and no answers left over from a previous scenario.
				mSteps.Clear();
				mAnswers.Clear();
				// A WinForms timer ticks through this thread's message loop, and modal dialogs
				// keep that loop pumping. So answer() still runs while a scenario is blocked
				// inside a dialog.
				var answerer = new System.Windows.Forms.Timer { Interval = 100 };
				answerer.Tick += delegate { answer(); };
				answerer.Start();
				try
				{
					// Finds the public instance method by its name; the tests pass nameof, so a
					// renamed scenario fails to compile instead of failing here.
					GetType().GetMethod(scenario).Invoke(this, null);
				}
				catch (TargetInvocationException ex)
				{
					// An exception thrown by the scenario arrives wrapped. Its inner exception is
					// recorded, and the cleanup below still runs.
					mSteps.Add("failed: " + ex.InnerException);
				}
				answerer.Dispose();
				TestPackage.ReleaseClipboard();
				// Each run's main window listens to the one preferences object; the next run starts
				// without the closed windows' handlers, as a new program would.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					form.Dispose();
				// Clears the backing field of Csla's BusinessBase PropertyChanged event, so
				// handlers added by disposed main windows no longer run. The field is looked up on
				// BusinessBase because a private field is not found through a derived type.
				typeof(Csla.Core.BusinessBase).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(EditorUtilities.UserPreferences, null);
				return string.Join(";", mSteps);
			}

			/// <summary>
			/// Null means the remoting lease never expires, so the proxy held by the test domain
			/// stays usable however long the gaps between tests are.
			/// </summary>
			public override object InitializeLifetimeService()
			{
				return null;
			}

			/// <summary>Hands the next modal window (dialog or message box) to the next answer.</summary>
			private void answer()
			{
				// Works on a copy, because an answer may open or close forms. Only one new modal
				// form is answered per tick; others wait for later ticks, so nested dialogs are
				// answered in the order they become visible.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (!form.Modal || !form.Visible)
						continue;
					if (!mAnswered.Add(form))
					{
						// Mono can lose an answer given while the dialog's loop starts: give it again.
						if (form.DialogResult != DialogResult.None)
							form.DialogResult = form.DialogResult;
						continue;
					}
					// An unexpected dialog with no queued answer is cancelled so the scenario can
					// go on; the missing step then shows in the result.
					if (mAnswers.Count > 0)
						mAnswers.Dequeue()(form);
					else
						form.DialogResult = DialogResult.Cancel;
					return;
				}
			}

			/// <summary>
			/// Reads a private instance field declared on the object's runtime type. A field
			/// declared only on a base type is not found, and the call then throws.
			/// </summary>
			private static object field(object owner, string name)
			{
				return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
			}

			/// <summary>
			/// Invokes a private instance method. An exception it throws arrives as a
			/// TargetInvocationException, which runHere records by its inner exception.
			/// </summary>
			private static object call(object owner, string name, params object[] args)
			{
				return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
			}

			/// <summary>
			/// The field must be either a tool strip item or a Button; anything else fails the
			/// cast. PerformClick runs the Click handler synchronously, so a dialog it opens blocks
			/// until answer() closes it.
			/// </summary>
			private static void click(object owner, string name)
			{
				object item = field(owner, name);
				if (item is ToolStripItem)
					((ToolStripItem)item).PerformClick();
				else
					((Button)item).PerformClick();
			}

			private void expect(string step, DialogResult result)
			{
				// Records the step prefix followed by the form's title, for example 'message:'
				// plus the message box caption, then closes the form with the given result. A null
				// step closes the form without recording anything.
				mAnswers.Enqueue(form => { if (step != null) mSteps.Add(step + form.Text); form.DialogResult = result; });
			}

			private static MainForm newMainForm()
			{
				var form = new MainForm();
				// Set before Show, so anything the form does while showing already sees this
				// server.
				ServerLoginManager.BuilderServer = new LannoRexServer("http://127.0.0.1:1/", null);
				form.Show();
				// Processes pending messages so that Load and layout have run before the scenario
				// touches any controls.
				Application.DoEvents();
				return form;
			}

			/// <summary>Opens the project as StartPane's "Open project" does once its file dialog returns.</summary>
			private static UpdateProject open(MainForm form, string path)
			{
				object startPane = field(form, "startPane");
				var project = (UpdateProject)call(startPane, "loadProject", path);
				// A null project, as for a file that isn't one, skips the opened event, so the
				// form keeps no project.
				if (project != null)
					call(startPane, "OnProjectOpened", new ProjectOpenedEventArgs(project));
				Application.DoEvents();
				return project;
			}

			private static string newProjectFile(UpdateType type)
			{
				// Every project gets its own temporary folder, so scenarios never share a file.
				// The project object is disposed once saved, and the editor loads it again from
				// disk.
				string folder = Path.Combine(Path.GetTempPath(), "EditorTests", Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				string path = Path.Combine(folder, "Sample.aup");
				using (UpdateProject project = UpdateProject.NewUpdateProject(null))
				{
					project.UpdateType = type;
					project.SaveUpdateProject(path);
				}
				return path;
			}

			public void Start()
			{
				var context = new MakeUpdateApplicationContext();
				// The driver watches the real start-up under its own message loop. It first looks
				// for the splash form, then for a visible main form once the splash is gone, and
				// closes that main form.
				var driver = new System.Windows.Forms.Timer { Interval = 200 };
				int ticks = 0;
				driver.Tick += delegate
				{
					ticks++;
					// Steps can only be added in order: 'splash' needs no earlier step and 'main'
					// needs exactly one. So a missing splash also leaves 'main' unrecorded.
					if (mSteps.Count == 0 && Application.OpenForms.OfType<SplashForm>().Any())
						mSteps.Add("splash");
					else if (mSteps.Count == 1 && !Application.OpenForms.OfType<SplashForm>().Any() && context.MainForm is MainForm && context.MainForm.Visible)
					{
						mSteps.Add("main");
						context.MainForm.Close();
					}
					// After 150 ticks of 200 ms, about 30 s, the loop is ended anyway, so a stuck
					// start still returns; its steps then lack 'main'.
					if (ticks > 150)
						context.ExitThread();
				};
				driver.Start();
				// Returns once the context ends this thread's loop, either by closing its main
				// form or by ExitThread.
				Application.Run(context);
				driver.Stop();
				mSteps.Add("ended");
			}

			public void EditProject()
			{
				string path = newProjectFile(UpdateType.KJUpdate);
				MainForm form = newMainForm();
				UpdateProject project = open(form, path);
				var pane = (ActionListProjectPane)field(form, "actionListProjectPane");
				mSteps.Add(pane.Visible && pane.Project == project ? "ActionListProjectPane" : "no pane");
				// The live builder collection of the first list, so every count below reflects the
				// toolbar action just taken.
				ActionBuilderCollection builders = project.ActionLists[0].ActionBuilders;

				call(pane, "addActionToProject", typeof(CommentAction), -1);
				call(pane, "addActionToProject", typeof(CheckFileExistsAction), -1);
				// Both added actions land in the first list, which gives the count 2.
				mSteps.Add(builders.Count.ToString());

				var list = (ActionList)field(pane, "actionList");
				// Selects the second builder, the file check. The include button then skips it,
				// and the move-up button brings it to index 0.
				list.ActiveBuilder = builders[1];
				click(pane, "tsbIncludeAction");
				mSteps.Add(builders.IsBuilderSkipped(builders[1]) ? "skipped" : "included");
				click(pane, "tsbMoveActionUp");
				mSteps.Add(builders[0] is CheckFileExistsActionBuilder ? "moved" : "not moved");
				// Copy and paste of the selected builder make 3; undo removes the paste (2) and
				// redo restores it (3).
				click(pane, "tsbCopyActions");
				click(pane, "tsbPasteActions");
				mSteps.Add("pasted " + builders.Count);
				click(pane, "tsbUndo");
				mSteps.Add("undone " + builders.Count);
				click(pane, "tsbRedo");
				mSteps.Add("redone " + builders.Count);

				list.ActiveBuilder = builders[0];
				((CheckBox)field(pane, "chkUseCondition")).Checked = true;
				// Queued before the click, because the condition dialog is modal and the click
				// returns only after the dialog closes.
				mAnswers.Enqueue(dialog =>
				{
					((TextBox)field(dialog, "txtCondition")).Text = "1 < 2";
					click(dialog, "btnTest");
					// '1 < 2' is true, so the result label must contain True.
					mSteps.Add("condition " + ((Label)field(dialog, "lblResult")).Text.Contains("True"));
					dialog.DialogResult = DialogResult.OK;
				});
				click(pane, "btnEditCondition");
				Application.DoEvents();

				click(form, "tsb_CloseProject");
				Application.DoEvents();
				mSteps.Add(form.Project == null ? "closed" : "open");
				// Closing the project must leave its file on disk.
				mSteps.Add(File.Exists(path) ? "file kept" : "file deleted");
				form.Close();
			}

			public void ActionLists()
			{
				MainForm form = newMainForm();
				UpdateProject project = open(form, newProjectFile(UpdateType.KJUpdate));
				var pane = (ActionListProjectPane)field(form, "actionListProjectPane");
				click(pane, "tsbAddActionList");
				// A new project has one list, so adding one gives 2.
				mSteps.Add("added " + project.ActionLists.Count);
				ProjectActionList added = project.ActionLists[1];
				rename(pane, "Setup");
				mSteps.Add("renamed " + added.Name);
				// Clicking the tab of the shown list starts its renaming.
				var tabs = (ToolStrip)field(pane, "tsActionLists");
				ToolStripItem tab = tabs.Items.Cast<ToolStripItem>().Single(item => item.Tag == added);
				tab.PerformClick();
				// Clicked a second time when the first click only selected the tab and no name box
				// appeared.
				if (!tabs.Items.OfType<ToolStripTextBox>().Any())
					tab.PerformClick();
				// The empty name must open a message box. This answer records 'refused:' plus the
				// box's title, and the list keeps 'Setup'.
				expect("refused:", DialogResult.OK);
				rename(pane, "");
				mSteps.Add("kept " + added.Name);
				// Answers the delete confirmation with Yes without recording a step.
				expect(null, DialogResult.Yes);
				click(pane, "tsmDeleteActionList");
				mSteps.Add("deleted " + project.ActionLists.Count);
				form.Close();
			}

			/// <summary>Types the name in the tab's name box and leaves it, as the user does.</summary>
			private static void rename(ActionListProjectPane pane, string name)
			{
				var tabs = (ToolStrip)field(pane, "tsActionLists");
				// Single: exactly one name box must be open, which the preceding tab click
				// provides.
				ToolStripTextBox box = tabs.Items.OfType<ToolStripTextBox>().Single();
				box.Text = name;
				// Commits the typed name as leaving the box would; DoEvents lets the resulting UI
				// changes settle.
				call(pane, "destroyActionListTextBox", box);
				Application.DoEvents();
			}

			public void OpenBadFile()
			{
				string path = Path.Combine(Path.GetTempPath(), "EditorTests", Guid.NewGuid().ToString("N") + ".aup");
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// Plain text under the project extension, so loading it fails and shows a message
				// box, which is answered before open returns.
				File.WriteAllText(path, "not a project");
				MainForm form = newMainForm();
				expect("message:", DialogResult.OK);
				open(form, path);
				mSteps.Add(form.Project == null ? "no project" : "opened");
				form.Close();
			}

			public void CustomUpdater()
			{
				MainForm form = newMainForm();
				UpdateProject project = open(form, newProjectFile(UpdateType.CustomUpdater));
				var pane = (CustomUpdaterProjectPane)field(form, "customUpdaterProjectPane");
				// Both other panes must be hidden: only the custom updater pane is shown for this
				// project type.
				bool otherPanes = ((Control)field(form, "actionListProjectPane")).Visible || ((Control)field(form, "msiProjectPane")).Visible;
				mSteps.Add(pane.Visible && pane.Project == project && !otherPanes ? "CustomUpdaterProjectPane" : "no pane");
				((Control)field(pane, "txtCustomUpdaterFileName")).Text = "setup.exe";
				// Typing in the box must update the project at once, without a save.
				mSteps.Add(project.CustomUpdaterFileName);
				form.Close();
			}

			public void Options()
			{
				MainForm form = newMainForm();
				// Hides the new-project help first, so the reset link has something to undo; 'help
				// reset' is recorded only if that help is shown again.
				EditorUtilities.UserPreferences.HiddenDialogs[HidableDialogKeys.NewProjectHelp] = true;
				mAnswers.Enqueue(dialog =>
				{
					((TabControl)field(dialog, "tabControl")).SelectedIndex = 1;
					Application.DoEvents();
					((CheckBox)field(dialog, "chkAutoDetectProxy")).Checked = false;
					((TextBox)field(dialog, "txtProxyAddress")).Text = "http://127.0.0.1:3128/";
					((CheckBox)field(dialog, "chkEnableSpellCheck")).Checked = true;
					// Posted so it runs after this answer returns, with the options dialog's modal
					// loop already running. The answer queued inside then closes the message box
					// that the reset link opens.
					dialog.BeginInvoke(new MethodInvoker(() =>
					{
						expect(null, DialogResult.OK);
						call(dialog, "lnkResetHelpDialog_LinkClicked", dialog, null);
						click(dialog, "btnOK");
						// Setting DialogResult after the OK click makes sure the options dialog's
						// modal loop ends.
						dialog.DialogResult = DialogResult.OK;
					}));
				});
				click(form, "cmdSettings");
				// Reads the form's controller to see that the proxy typed in the options reached
				// it.
				var controller = (Ralbevio.LannoRex.Update.Controller.UpdateController)field(form, "mUpdateController");
				mSteps.Add(Convert.ToString(controller.ProxyAddress));
				if (!EditorUtilities.UserPreferences.IsDialogHidden(HidableDialogKeys.NewProjectHelp))
					mSteps.Add("help reset");
				form.Close();
			}

			public void Dialogs()
			{
				MainForm form = newMainForm();
				UpdateProject project = open(form, newProjectFile(UpdateType.KJUpdate));
				mAnswers.Enqueue(dialog =>
				{
					mSteps.Add(dialog.GetType().Name);
					// Controls are found by name at any depth. Pressing the accept button must
					// write both values into the open project.
					dialog.Controls.Find("ApplicationName", true).Single().Text = "Renamed app";
					((CheckBox)dialog.Controls.Find("IsTest", true).Single()).Checked = true;
					((Button)dialog.AcceptButton).PerformClick();
				});
				click(form, "tsmProjectSettings");
				mSteps.Add(project.ApplicationName + " " + project.IsTest);
				// Each of these dialogs is only opened, recorded by type name and cancelled. One
				// answer is queued before each click, since each click blocks until its dialog
				// closes.
				foreach (string item in new[] { "tsmProjectCopySettings", "tsmCopyTesterSetting", "tsmAbout", "tsmSupport" })
				{
					mAnswers.Enqueue(dialog => { mSteps.Add(dialog.GetType().Name); dialog.DialogResult = DialogResult.Cancel; });
					click(form, item);
				}
				mAnswers.Enqueue(dialog => { mSteps.Add(dialog.GetType().Name); dialog.DialogResult = DialogResult.Cancel; });
				// The action assemblies dialog opens from the pane's menu, not from the form's.
				click(field(form, "actionListProjectPane"), "tsmSelectActions");
				form.Close();
			}

			/// <summary>
			/// Help > Check for updates with TesterUpdateLocation.txt naming a folder where a newer
			/// version of that application is published with its key; the offer is declined.
			/// </summary>
			public void CheckForUpdates()
			{
				string folder = Path.Combine(Path.GetTempPath(), "EditorTests", Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				UpdateProject project = ProjectModelTests.newProject();
				project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = Path.Combine(folder, "updates"), IsActive = true });
				project.SaveUpdateProject(Path.Combine(folder, "app.aup"));
				ProjectModelTests.publish(project, new Version(99, 0));
				// Three lines: application id, update folder and public key. The file exists only
				// while newMainForm runs; the finally deletes it and disposes the project even if
				// making the form throws.
				File.WriteAllLines("TesterUpdateLocation.txt", new[] { project.ApplicationId.ToString(), Path.Combine(folder, "updates"), project.PublicKey });
				MainForm form;
				try
				{
					form = newMainForm();
				}
				finally
				{
					File.Delete("TesterUpdateLocation.txt");
					project.Dispose();
				}
				mAnswers.Enqueue(dialog => { mSteps.Add("found:" + field(dialog, "msgbox_text")); dialog.DialogResult = DialogResult.No; });
				click(form, "tsmCheckForUpdates");
				// The found message appears only after the click has returned. Messages are pumped
				// every 20 ms until it is recorded or 60 s have passed.
				for (DateTime end = DateTime.Now.AddSeconds(60); mSteps.Count == 0 && DateTime.Now < end; Thread.Sleep(20))
					Application.DoEvents();
				var controller = (Ralbevio.LannoRex.Update.Controller.UpdateController)field(form, "mUpdateController");
				// Declining with No must leave the current update undownloaded.
				mSteps.Add(controller.CurrentUpdate != null && !controller.CurrentUpdate.IsDownloaded ? "not downloaded" : "downloaded");
				form.Close();
			}
		}
	}
}
