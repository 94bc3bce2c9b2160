/*
 * These tests drive the editor's build wizard and location-management dialogs as a user would, on
 * an STA thread of their own, and then check the files written to folder or FTP locations. Each
 * test saves a project with newProject and shows a form modally through run. The Shown handler in
 * run queues the test's steps with BeginInvoke, so the steps execute inside the dialog's own
 * message loop. Nested modal dialogs are handled by onDialog, which polls Application.OpenForms on
 * a timer; its DialogHandler must be disposed after the dialog returns so that any failure inside
 * it is rethrown. Private controls are reached by reflection through field, and pump spins the
 * message loop while background tasks run.
 */
extern alias editor;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using editor::Ralbevio.LannoRex.Update.MakeUpdate.UI;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// The editor's build wizard: settings, publish to folder locations, the progress page, the
	/// build-errors page and retry; then managing one location and comparing two, one of them on FTP.
	/// </summary>
	public class PublishWizardTests : IDisposable
	{
		/// <summary>
		/// A new temporary folder for each test instance, since xUnit creates one instance per
		/// test. It holds the saved project and the folder locations, and Dispose deletes it.
		/// </summary>
		private readonly string mRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"))).FullName;

		public void Dispose()
		{
			// Only the direct subfolders have their attributes reset to Normal before the
			// recursive delete; deeper folders keep theirs.
			foreach (string dir in Directory.GetDirectories(mRoot))
				new DirectoryInfo(dir).Attributes = FileAttributes.Normal;
			Directory.Delete(mRoot, true);
		}

		[Fact]
		public void WizardBuildsAndPublishesToTwoFolders()
		{
			onUiThread(() =>
			{
				UpdateProject project = newProject(2);
				using (var wizard = new BuildWizardForm(project))
				run(wizard, () =>
				{
					var settings = Assert.IsType<BuildSettingsPage>(wizard.CurrentPage);
					// The first page had its Shown when the window was first activated; a later activation does not repeat it.
					int shown = 0;
					settings.Shown += delegate { shown++; };
					activate(wizard);
					Assert.Equal(0, shown);
					field<TextBox>(settings, "txtVersion").Text = "1.2.0.0";
					// The handler has to be registered before the click, because PerformClick
					// shows the targets dialog modally and blocks until it closes; the handler's
					// timer ticks inside that nested loop.
					DialogHandler targets = onDialog<BuildTargetsForm>(dialog =>
					{
						field<ComboBox>(dialog, "cboVersion").Text = "1.0";
						click(dialog, "btnAdd");
						click(dialog, "btnOK");
					});
					click(settings, "btnEditVersionsToUpdate");
					// Disposing the handler rethrows here any assertion that failed inside the
					// dialog.
					targets.Dispose();
					var summary = field<editor::MSDN.Html.Editor.HtmlEditorControl>(settings, "richSummary");
					// Switching the language combo between the two typings stores one summary per
					// language; newProject adds German as the extra language, and both texts are
					// expected in Director.Xml later.
					field<ComboBox>(settings, "cboCurrentLanguage").SelectedIndex = 0;
					type(summary, "Fixes the report.");
					field<ComboBox>(settings, "cboCurrentLanguage").SelectedIndex = 1;
					type(summary, "Behebt den Bericht.");
					field<TextBox>(settings, "txtCustomData").Text = "channel=beta";
					click(wizard, "btnNext");
					Assert.IsType<PublishSettingsPage>(wizard.CurrentPage);
					click(wizard, "btnNext");
					Assert.IsType<PublishProgressPage>(wizard.CurrentPage);
					// Either button ends the wait: Finish means every task completed, and Next
					// leads to the errors page. The wait lasts at most 120 seconds, and the next
					// assert reports the log if Finish is not enabled.
					pump(() => field<Button>(wizard, "btnFinish").Enabled || field<Button>(wizard, "btnNext").Enabled, 120);
					Assert.True(field<Button>(wizard, "btnFinish").Enabled, field<TextBox>(wizard.CurrentPage, "txtLog").Text);
					click(wizard, "btnFinish");
				});
				// Every active location receives its own Director.Xml, which holds the version,
				// both summaries and the custom data, and a package named after the version that
				// contains update.xml.
				foreach (PublishLocation location in project.PublishLocations)
				{
					string director = File.ReadAllText(Path.Combine(location.RawUploadDirectory, "Director.Xml"));
					Assert.Contains("1.2.0.0", director);
					Assert.Contains("Fixes the report.", director);
					Assert.Contains("Behebt den Bericht.", director);
					Assert.Contains("channel=beta", director);
					using (var package = new ZReader(File.OpenRead(Path.Combine(location.RawUploadDirectory, "1.2.0.0.zip"))))
						Assert.Contains(package.Entries, entry => entry.Name == "update.xml");
				}
				// The target added in the dialog as "1.0" is stored on the project as Version 1.0.
				Assert.Equal(new Version(1, 0), Assert.Single(project.Targets).Version);
				project.Dispose();
			});
		}

		[Fact]
		public void LocationThatCannotBeWrittenShowsTheErrorsPageAndRetryPublishesThere()
		{
			onUiThread(() =>
			{
				UpdateProject project = newProject(2);
				string blocked = project.PublishLocations[1].RawUploadDirectory;
				// A file written at location 1's folder path stops that folder from being created,
				// so only that location's preparation fails.
				File.WriteAllText(blocked, "a file where the folder should be");
				using (var wizard = new BuildWizardForm(project))
				run(wizard, () =>
				{
					Assert.False(field<Button>(wizard, "btnPrevious").Enabled);
					field<TextBox>(wizard.CurrentPage, "txtVersion").Text = "2.0";
					click(wizard, "btnNext");
					Assert.IsType<PublishSettingsPage>(wizard.CurrentPage);
					// Going back and forward again keeps the version typed on the first page.
					click(wizard, "btnPrevious");
					Assert.IsType<BuildSettingsPage>(wizard.CurrentPage);
					click(wizard, "btnNext");
					click(wizard, "btnNext");
					var progress = Assert.IsType<PublishProgressPage>(wizard.CurrentPage);
					Assert.False(field<Button>(wizard, "btnPrevious").Enabled);
					pump(() => field<Button>(wizard, "btnFinish").Enabled || field<Button>(wizard, "btnNext").Enabled);
					// Finish stays disabled because a task failed, and Next is what leads on to
					// the errors page.
					Assert.False(field<Button>(wizard, "btnFinish").Enabled);
					// Task names include the location's folder path, which is how the states of
					// the two locations are told apart.
					var states = field<List<BackgroundTask>>(progress, "mTaskList").ToDictionary(task => task.Name, task => task.State);
					Assert.Equal(BackgroundTaskState.Complete, states["Build the update"]);
					Assert.Equal(BackgroundTaskState.Complete, states["Publish changes to " + project.PublishLocations[0].RawUploadDirectory]);
					Assert.Equal(BackgroundTaskState.Failed, states["Prepare " + blocked]);

					click(wizard, "btnNext");
					var errors = Assert.IsType<BuildErrorsPage>(wizard.CurrentPage);
					// The errors page lists only the failed location, by its folder path.
					Assert.Equal(blocked, Assert.Single(field<CheckedListBox>(errors, "lstLocations").Items.Cast<object>()).ToString());
					// The blocking file is removed first so that the retry can create the folder.
					File.Delete(blocked);
					click(errors, "btnRetry");
					progress = Assert.IsType<PublishProgressPage>(wizard.CurrentPage);
					// The retry runs only two tasks, not the full list of the first run.
					Assert.Equal(2, field<List<BackgroundTask>>(progress, "mTaskList").Count);
					pump(() => field<Button>(wizard, "btnFinish").Enabled || field<Button>(wizard, "btnNext").Enabled);
					Assert.True(field<Button>(wizard, "btnFinish").Enabled, field<TextBox>(progress, "txtLog").Text);
					click(wizard, "btnFinish");
				});
				Assert.Contains("2.0", File.ReadAllText(Path.Combine(blocked, "Director.Xml")));
				Assert.True(File.Exists(Path.Combine(blocked, "2.0.zip")));
				project.Dispose();
			});
		}

		[Fact]
		public void WithNoActiveLocationTheRunSaysNoUpdateWasPublished()
		{
			onUiThread(() =>
			{
				UpdateProject project = newProject(1);
				// With the only location inactive, the run still builds but ends on a task named
				// "No update published", and the folder is never created.
				project.PublishLocations[0].IsActive = false;
				using (var wizard = new BuildWizardForm(project))
				run(wizard, () =>
				{
					click(wizard, "btnNext");
					click(wizard, "btnNext");
					pump(() => field<Button>(wizard, "btnFinish").Enabled || field<Button>(wizard, "btnNext").Enabled);
					Assert.True(field<Button>(wizard, "btnFinish").Enabled);
					var tasks = field<List<BackgroundTask>>(wizard.CurrentPage, "mTaskList");
					Assert.Equal("No update published", tasks.Last().Name);
					Assert.All(tasks, task => Assert.Equal(BackgroundTaskState.Complete, task.State));
					click(wizard, "btnFinish");
				});
				Assert.False(Directory.Exists(project.PublishLocations[0].RawUploadDirectory));
				project.Dispose();
			});
		}

		[Fact]
		public void ManageOneFtpLocationEditsAnUpdateChangesTheNoUpdateTextAndRemovesAVersion()
		{
			// TransportTests supplies the FTP server and its root folder; the using disposes it
			// after the UI thread has finished.
			using (var ftp = new TransportTests())
			onUiThread(() =>
			{
				// No folder locations are added, so the FTP location is the project's only one.
				UpdateProject project = newProject(0, ftp);
				// Publishing two versions first gives the manage list two rows: 1.1 at row 0 and
				// 1.0 at row 1.
				publish(project, "1.0");
				publish(project, "1.1");
				// This is registered before ShowDialog below, which opens this form for the
				// project's single location.
				DialogHandler manage = onDialog<ManageSingleLocationForm>(form =>
				{
					// Read with the user name and password stored on the location, without a sign-in.
					var list = field<editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList>(form, "list");
					// Waits up to 30 seconds for both rows and for the form to enter editing mode,
					// which follows its read from the server.
					pump(() => list.Items.Count == 2 && field<bool>(form, "mIsEditing"), 30);
					Assert.False(field<Control>(form, "pnlLogin").Visible);
					DialogHandler text = onDialog<EditNoUpdateDisplayTextForm>(dialog =>
					{
						field<TextBox>(dialog, "txtText").Text = "You have the latest version.";
						dialog.AcceptButton.PerformClick();
					});
					// PictureBox has no PerformClick, so its protected OnClick is invoked through
					// raise.
					raise(field<PictureBox>(form, "picEditNoUpdatesText"), "OnClick");
					text.Dispose();
					// The edit is the list's own: its row stays native and draws.
					pick(list, 0);
					// Marks the row 0 update (1.1) as a test update through the form's editor
					// panel.
					field<CheckBox>(field<object>(form, "editor"), "chkIsTest").Checked = true;
					Assert.True(list.GetIsUpdateReplacedAt(0) && list.GetIsUpdateNative(0));
					// Refresh forces the edited row to draw; a drawing exception would reach
					// Application.ThreadException, and onUiThread turns that into a failure.
					list.Refresh();
					pick(list, 1);
					Assert.Equal(new Version(1, 0), list.GetUpdateAt(1).Version);
					// Removes the selected 1.0 row from the list.
					click(field<object>(form, "editor"), "btnRemove");
					Assert.True(list.GetIsUpdateRemovedAt(1));
					// Must come before btnPublish, because publishing shows the background-tasks
					// window modally.
					closeTasksWhenDone();
					click(form, "btnPublish");
				});
				ManagePublishLocationsHelper.ShowDialog(null, project);
				manage.Dispose();
				string director = File.ReadAllText(Path.Combine(ftp.mRoot, "served", "updates", "Director.Xml"));
				Assert.Contains("You have the latest version.", director);
				// After publishing, only 1.1 remains, and it carries the test flag set in the
				// form.
				Assert.DoesNotContain("number=\"1.0\"", director);
				using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(director)))
					Assert.True(Assert.Single(UpdateDirectory.Load(stream).Updates).IsTest);
				project.Dispose();
			});
		}

		[Fact]
		public void CompareAFolderWithAnFtpLocationShowsDifferencesAndCopiesAnUpdateFromAToB()
		{
			using (var ftp = new TransportTests())
			onUiThread(() =>
			{
				// One folder location at index 0 plus the FTP location at index 1.
				UpdateProject project = newProject(1, ftp);
				publish(project, "1.0");
				// Deactivating FTP after the first publish leaves 1.0 on both locations and 1.1
				// only on the folder (A).
				project.PublishLocations[1].IsActive = false;
				publish(project, "1.1");
				// The select form, with compare checked, leads on to the compare form handled
				// next.
				DialogHandler select = onDialog<ManageSelectLocationForm>(form =>
				{
					field<CheckBox>(form, "chkCompare").Checked = true;
					form.AcceptButton.PerformClick();
				});
				DialogHandler compare = onDialog<ManageCompareLocationsForm>(form =>
				{
					var listA = field<editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList>(form, "lstA");
					var listB = field<editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList>(form, "lstB");
					// B is read with the credentials stored on the location, without a sign-in.
					pump(() => field<bool>(form, "mReadyA") && field<bool>(form, "mReadyB"), 30);
					Assert.False(field<Control>(form, "pnlLoginB").Visible);
					// In B, row 1 holds 1.0 and row 0 is not native to B.
					Assert.Equal(new Version(1, 0), listB.GetUpdateAt(1).Version);
					Assert.False(listB.GetIsUpdateNative(0));
					listA.SelectedIndex = 1;
					DialogHandler differences = onDialog<CompareUpdateDifferencesForm>(dialog =>
					{
						// The differences dialog's header names the version selected in A, here
						// row 1, which is 1.0.
						Assert.Equal("1.0", field<Control>(dialog, "header").Text);
						click(dialog, "btnClose");
					});
					field<ToolStripMenuItem>(form, "tsmShowDifferencesA").PerformClick();
					differences.Dispose();
					// Copies row 0 of A, which is 1.1, into B, and B's row 0 then shows as
					// replaced.
					listA.SelectedIndex = 0;
					click(form, "btnCopyAToB");
					Assert.True(listB.GetIsUpdateReplacedAt(0));
					closeTasksWhenDone();
					click(form, "btnPublish");
					// Publishing leaves the compare form open, so Cancel closes it and ShowDialog
					// can return.
					click(form, "btnCancel");
				});
				ManagePublishLocationsHelper.ShowDialog(null, project);
				select.Dispose();
				compare.Dispose();
				string siteB = Path.Combine(ftp.mRoot, "served", "updates");
				Assert.Contains("number=\"1.1\"", File.ReadAllText(Path.Combine(siteB, "Director.Xml")));
				Assert.True(File.Exists(Path.Combine(siteB, "1.1.zip")));
				project.Dispose();
			});
		}

		[Fact]
		public void ATaskWhoseProgressIsUnknownShowsItsOwnProgressAgainAfterItsSubTask()
		{
			onUiThread(() =>
			{
				// The public constructor builds a parent task that carries one sub-task.
				var task = new ProgressTask();
				using (var form = new BackgroundTasksForm(newProject(0), "Tasks", new List<BackgroundTask> { task }))
				run(form, () =>
				{
					// The parent first reports unknown progress, then the sub-task reports 50,
					// then the parent reports 80; the wait ends once the bar is back at the
					// parent's own 80.
					pump(() => field<ProgressBar>(form, "prgProgress").Value == 80, 30);
					int shown = field<ProgressBar>(form, "prgProgress").Value;
					// Releases the parent, which blocks on Seen so the bar can be read while it
					// still shows 80.
					task.Seen.Set();
					pump(() => form.Completed, 60);
					Assert.True(form.AllCompleted, field<TextBox>(form, "txtLog").Text);
					Assert.Equal(80, shown);
				});
			});
		}

		/// <summary>Reports unknown progress, runs a sub-task at 50 %, then reports 80 % and waits until the test has looked.</summary>
		private class ProgressTask : BackgroundTask
		{
			public readonly System.Threading.ManualResetEvent Seen = new System.Threading.ManualResetEvent(false);
			private readonly ProgressTask mSubTask;

			/// <summary>
			/// The public constructor makes the parent; the private one, with null, makes the
			/// sub-task.
			/// </summary>
			public ProgressTask() : this(new ProgressTask(null)) { }

			private ProgressTask(ProgressTask subTask) : base("progress", true) { mSubTask = subTask; }

			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, Ralbevio.LannoRex.Update.Engine.Core.IUpdateLog log)
			{
				// A null sub-task marks the sub-task itself, which only reports 50.
				if (mSubTask == null)
				{
					ReportProgress(50);
					return true;
				}
				ReportProgress(-1);
				PerformSubTask(mSubTask);
				ReportProgress(80);
				// Waits at most 30 seconds, so a test that never sets Seen cannot block the task
				// forever.
				Seen.WaitOne(30000);
				return true;
			}
		}

		/// <summary>Publishes a version through the wizard with what the project holds.</summary>
		private static void publish(UpdateProject project, string version)
		{
			using (var wizard = new BuildWizardForm(project))
			run(wizard, () =>
			{
				field<TextBox>(wizard.CurrentPage, "txtVersion").Text = version;
				// Two Next clicks accept the build settings and the publish settings as the
				// project holds them, which starts the publish.
				click(wizard, "btnNext");
				click(wizard, "btnNext");
				pump(() => field<Button>(wizard, "btnFinish").Enabled || field<Button>(wizard, "btnNext").Enabled);
				click(wizard, "btnFinish");
			});
		}

		/// <summary>Closes the next background-tasks window once its tasks have run, as the user does.</summary>
		private static void closeTasksWhenDone()
		{
			// Assigned null first so that the lambda can refer to the handler's own timer.
			DialogHandler tasks = null;
			tasks = onDialog<BackgroundTasksForm>(form =>
			{
				pump(() => form.Completed, 60);
				// This handler is never returned, so its timer is disposed here to stop further
				// polling.
				tasks.Timer.Dispose();
				Assert.True(form.AllCompleted, field<TextBox>(form, "txtLog").Text);
				click(form, "btnClose");
			});
		}

		private static void raise(Control control, string onEvent)
		{
			// GetMethod with NonPublic and Instance also finds protected methods declared on base
			// classes, such as Control.OnClick.
			control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>Folder locations and, when given, an FTP location on that server with its user name and password stored on it.</summary>
		private UpdateProject newProject(int locations, TransportTests ftp = null)
		{
			// as the main window makes it; nothing listens on this port
			ServerLoginManager.BuilderServer = new LannoRexServer("http://127.0.0.1:9/", null);
			UpdateProject project = UpdateProject.NewUpdateProject(null);
			// Gives the project a fresh key pair.
			project.ResetKeyPair();
			project.ApplicationName = "Wizard App";
			// German becomes the extra language, so the build page's language combo has a second
			// entry.
			project.ExtraLanguages.Add(CultureInfo.GetCultureInfo("de"));
			for (int i = 0; i < locations; i++)
				project.PublishLocations.Add(new PublishLocation { RawUploadDirectory = Path.Combine(mRoot, "site" + i), IsActive = true });
			if (ftp != null)
				project.PublishLocations.Add(TransportTests.locationWithCredentials("ftp://127.0.0.1:" + ftp.startFtpServer() + "/updates"));
			// The project is saved to app.aup inside mRoot, so it has a file location.
			project.SaveUpdateProject(Path.Combine(mRoot, "app.aup"));
			return project;
		}

		/// <summary>Handles the next modal dialog of type T that opens; disposing it reports a failure there.</summary>
		private static DialogHandler onDialog<T>(Action<T> handle) where T : Form
		{
			var handler = new DialogHandler();
			handler.Timer.Tick += delegate
			{
				// Takes the first open form of type T and waits until it is visible.
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (dialog != null && dialog.Visible)
				{
					// Stopped before handling, so the timer cannot fire again while the handler
					// pumps messages.
					handler.Timer.Stop();
					try { handle(dialog); }
					catch (Exception e)
					{
						// What closing the dialog asks (publish the changes?) is answered No.
						handler.Failure = e;
						// A second timer answers with No any other visible modal form while the
						// failed dialog closes.
						var prompts = new Timer { Interval = 50 };
						prompts.Tick += delegate
						{
							foreach (Form prompt in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible && form != dialog).ToList())
								prompt.DialogResult = DialogResult.No;
						};
						prompts.Start();
						// Close may raise a modal prompt; the prompts timer answers it inside that
						// prompt's loop, which lets Close return.
						dialog.Close();
						prompts.Dispose();
					}
				}
			};
			handler.Timer.Start();
			return handler;
		}

		private class DialogHandler : IDisposable
		{
			/// <summary>
			/// Ticks every 50 ms on the UI thread, so handlers run inside whichever modal loop is
			/// pumping.
			/// </summary>
			public readonly Timer Timer = new Timer { Interval = 50 };
			public Exception Failure;

			/// <summary>
			/// Stops polling and wraps any recorded failure so that it surfaces on the calling
			/// thread.
			/// </summary>
			public void Dispose()
			{
				Timer.Dispose();
				if (Failure != null)
					throw new Exception(Failure.Message, Failure);
			}
		}

		/// <summary>Clicks a row of a list, as the user does.</summary>
		private static void pick(ListBox list, int index)
		{
			// In a multi-select list, setting SelectedIndex adds to the selection; clearing it
			// first leaves only this row selected.
			list.ClearSelected();
			list.SelectedIndex = index;
		}

		/// <summary>Shows the form as the editor does (modal) and runs the user's steps in it.</summary>
		private static void run(Form form, Action steps)
		{
			Exception failure = null;
			// Shown fires once the modal loop has started. BeginInvoke queues the steps after
			// Shown returns, so they run inside that loop.
			form.Shown += delegate
			{
				activate(form);
				form.BeginInvoke(new MethodInvoker(delegate
				{
					// A failure is kept rather than thrown, so the form still closes and
					// ShowDialog returns.
					try { steps(); }
					catch (Exception e) { failure = e; }
					// Closing the form when the steps did not close it ends ShowDialog.
					if (form.Visible)
						form.Close();
				}));
			};
			form.ShowDialog();
			// The captured failure is rethrown only after ShowDialog has returned.
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		/// <summary>Runs a test's windows on a thread of their own, as the editor's UI thread.</summary>
		private static void onUiThread(Action body)
		{
			Exception failure = null;
			// WinForms needs an STA thread, and Join blocks the test thread until the body ends.
			var thread = new System.Threading.Thread(() =>
			{
				// An exception on this UI thread (a list's drawing, say) fails the test.
				System.Threading.ThreadExceptionEventHandler onError = (sender, e) => failure = failure ?? e.Exception;
				Application.ThreadException += onError;
				try { body(); }
				catch (Exception e) { failure = e; }
				Application.ThreadException -= onError;
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		/// <summary>Activates the form as a window manager does on a click (Xvfb has none, so Mono raises no Activated).</summary>
		private static void activate(Form form)
		{
			// Invoke dispatches virtually, so a derived form's OnActivated override runs and the
			// Activated event is raised.
			typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
		}

		/// <summary>Enters the editor, as a click into it does, and types the text.</summary>
		private static void type(editor::MSDN.Html.Editor.HtmlEditorControl editor, string text)
		{
			// Focusing the parent and then the editor, as a click into the editor would.
			editor.Parent.Focus();
			editor.Focus();
			// DoEvents processes the focus messages before ContainsFocus is checked.
			Application.DoEvents();
			Assert.True(editor.ContainsFocus);
			editor.SetPlainText(text);
		}

		private static void click(object owner, string button)
		{
			field<Button>(owner, button).PerformClick();
			// DoEvents runs any messages the click posted before the next step reads state.
			Application.DoEvents();
		}

		/// <summary>
		/// Polls every 20 ms until done or until the given seconds (180 by default) pass. It
		/// returns silently on timeout, so callers assert afterwards.
		/// </summary>
		private static void pump(Func<bool> done, int seconds = 180)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		private static T field<T>(object owner, string name)
		{
			// GetField with NonPublic does not return private fields declared on a base class, so
			// each base type is searched in turn.
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			// Reached only when no type in the chain declares the name.
			throw new MissingFieldException(owner.GetType().Name, name);
		}
	}
}
