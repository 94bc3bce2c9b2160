/*
 * Runs the UpdateController's Windows Forms designer on a DesignSurface, inside a separate
 * application domain named "Designer". A test wrapped in designing() is first forwarded by its
 * method name to DomainHost in that domain. There a fresh instance builds the surface, adds a
 * DesignerUI that records every message in mMessages, creates the controller component, and runs
 * the test body. Smart-tag items are looked up by display name in action(). run() invokes them
 * while a WinForms timer hands each visible top-level form to a callback, which fills fields and
 * clicks buttons. Each instance owns a temporary folder under mRoot, which is deleted on Dispose;
 * some tests call the design classes directly without a surface.
 */
extern alias editor;

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Controller.Design;
using Xunit;
using DesignResources = Ralbevio.LannoRex.Update.Controller.Design.Properties.Resources;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The Windows Forms designer of UpdateController on a DesignSurface, as Visual Studio
    /// hosts it (this host gives the IUIService): new setup with its publish-location check, paste
    /// project settings, the version editor, the tools; then the rules they rest on.
    /// </summary>
    public class ControllerDesignTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format makes the folder unique to this instance, so tests never share
        /// files; the constructor creates it and Dispose removes it.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "ControllerDesignTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by designing() only in the designer domain, and read by action() and the test bodies
        /// while test() runs.
        /// </summary>
        private DesignSurface mSurface;
        private UpdateController mController;
        /// <summary>
        /// Shared with DesignerUI, which appends every error and message text, so tests can assert
        /// the exact sequence the designer reported.
        /// </summary>
        private readonly List<string> mMessages = new List<string>();

        public ControllerDesignTests()
        {
            Directory.CreateDirectory(mRoot);
        }

        public void Dispose()
        {
            // Deletes recursively, so everything a test wrote under mRoot goes, including the
            // folder of any failing test.
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// Under Mono, once a thread has made WinForms controls, another thread's message loop no
        /// longer ends (see ActionBuilderProjectTests): the designer runs in a domain of its own.
        /// </summary>
        private static readonly Lazy<DomainHost> host = new Lazy<DomainHost>(() => (DomainHost)AppDomain.CreateDomain("Designer", null, AppDomain.CurrentDomain.SetupInformation)
            .CreateInstanceAndUnwrap(typeof(DomainHost).Assembly.FullName, typeof(DomainHost).FullName));

        /// <summary>
        /// As a MarshalByRefObject it is called through a proxy from the default domain, and only
        /// the test name and the failure text cross between the domains.
        /// </summary>
        public class DomainHost : MarshalByRefObject
        {
            /// <summary>
            /// Builds a new test instance in this domain and invokes the public test method by
            /// name; that method calls designing() again, which now sees the "Designer" domain and
            /// runs the body.
            /// </summary>
            public string Run(string test)
            {
                using (ControllerDesignTests tests = new ControllerDesignTests())
                {
                    try
                    {
                        // The name comes from CallerMemberName in designing(), so it must be the
                        // public [Fact] method's own name; reflection wraps whatever the test
                        // throws in TargetInvocationException.
                        typeof(ControllerDesignTests).GetMethod(test).Invoke(tests, null);
                        // Null tells the caller that the test passed.
                        return null;
                    }
                    catch (TargetInvocationException ex)
                    {
                        // The inner exception's full text, stack trace included, becomes the
                        // failure message shown in the calling domain.
                        return ex.InnerException.ToString();
                    }
                }
            }

            /// <summary>
            /// A null lease keeps the proxy alive indefinitely, so the one cached host still
            /// answers tests run long after it was created.
            /// </summary>
            public override object InitializeLifetimeService() { return null; }
        }

        /// <summary>
        /// Runs the test, in the designer's domain, with an UpdateController on a design surface.
        /// </summary>
        private void designing(Action test, [CallerMemberName] string name = null)
        {
            // In the default domain the test is only forwarded; the Lazy creates the designer
            // domain on first use and reuses it for every later test.
            if (AppDomain.CurrentDomain.FriendlyName != "Designer")
            {
                string failure = host.Value.Run(name);
                // The failure text is passed as the assertion message, so the designer-side
                // exception appears in the test report.
                Assert.True(failure == null, failure);
                return;
            }
            using (mSurface = new DesignSurface())
            {
                // Loading typeof(Form) makes a form the root component, and the controller is then
                // added to it as a non-visual component.
                mSurface.BeginLoad(typeof(Form));
                ((IServiceContainer)mSurface.GetService(typeof(IServiceContainer))).AddService(typeof(IUIService), new DesignerUI(mMessages));
                // CreateComponent sites the controller on the surface and creates its designer,
                // which action() reads afterwards.
                mController = (UpdateController)((IDesignerHost)mSurface.GetService(typeof(IDesignerHost))).CreateComponent(typeof(UpdateController));
                test();
            }
            // Sends the closing of this test's windows to the X server.
            Application.DoEvents();
            // Runs after the surface is disposed, so every test that touched the clipboard ends
            // the same way.
            TestPackage.ReleaseClipboard();
        }

        /// <summary>
        /// The smart-tag item of that name, as the panel runs it: its method on the action list.
        /// </summary>
        private Action action(string name)
        {
            // GetDesigner returns the designer created for mController when it was added in
            // designing().
            ComponentDesigner designer = (ComponentDesigner)((IDesignerHost)mSurface.GetService(typeof(IDesignerHost))).GetDesigner(mController);
            // Returns null when no method item has that display name, which tests use to prove an
            // item is not offered; otherwise the delegate calls the list's method of that
            // MemberName by reflection.
            return designer.ActionLists.Cast<DesignerActionList>().SelectMany(l => l.GetSortedActionItems().OfType<DesignerActionMethodItem>()
                .Where(i => i.DisplayName == name).Select(i => (Action)(() => l.GetType().GetMethod(i.MemberName).Invoke(l, null)))).FirstOrDefault();
        }

        /// <summary>
        /// Runs the designer's action while a timer plays the user on each window that opens.
        /// </summary>
        private void run(string name, Action<Form> drive)
        {
            HashSet<Form> done = new HashSet<Form>();
            // A WinForms timer ticks on this thread whenever messages are pumped, including inside
            // the modal loops of dialogs the action opens, so the callback can reach them every
            // 200 ms.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    // The last open form is taken as the one on top; a form that is not yet or no
                    // longer visible is skipped until a later tick.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (top != null && top.Visible)
                        drive(top);
                };
                timer.Start();
                // Runs synchronously: it returns only once the action and every dialog it opened
                // have closed, and the timer is disposed then.
                action(name)();
            }
        }

        /// <summary>
        /// Pumps messages every 20 ms until the condition holds or 20 seconds pass; a timeout
        /// returns silently, so the assertion that follows reports the failure.
        /// </summary>
        private static void waitFor(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static Control find(Control parent, string name)
        {
            // Searches all nested controls and throws unless exactly one control has that name.
            return parent.Controls.Find(name, true).Single();
        }

        private static void click(Form form, Button button)
        {
            // Posting the click lets the timer callback return first; a click that opens a modal
            // dialog would otherwise nest that dialog's loop inside the tick.
            form.BeginInvoke((MethodInvoker)button.PerformClick);
        }

        [Fact]
        public void NewSetupVerifiesTheFolderSavesTheProjectAndSetsUpTheController()
        {
            designing(() =>
            {
                // A fresh controller already offers the paste item before any setup.
                Assert.NotNull(action("Paste Project Settings"));
                string publish = Path.Combine(mRoot, "updates"), verified = null;
                // New Setup saves its project into this folder in the user's documents; the
                // earlier listing lets the test pick out the one file this run added.
                string projects = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LannoRex Update Projects");
                string[] before = Directory.Exists(projects) ? Directory.GetFiles(projects) : new string[0];
                // The timer ticks repeatedly, so filled keeps the setup dialog from being filled
                // twice, and verifying lets the setup be confirmed only after the verify window
                // has appeared.
                bool filled = false, verifying = false;
                run("New Setup...", form =>
                {
                    if (form is NewSetupDialog && !filled)
                    {
                        filled = true;
                        // The public location is the folder with a trailing slash, while the
                        // publish location is the bare folder; the controller later takes the
                        // public one as its UpdateLocation.
                        find(form, "txtPublicUpdateLocation").Text = publish + "/";
                        find(form, "txtPublishUpdateLocation").Text = publish;
                        find(form, "txtApplicationName").Text = "Demo";
                        ((RadioButton)find(form, "rdoUAC")).Checked = true;
                        click(form, (Button)find(form, "btnVerifyPublishLocation"));
                    }
                    else if (form is CreateVerifyPublishLocation verify)
                    {
                        verifying = true;
                        // The first button on the verify window is the one that creates the
                        // missing folder.
                        Button create = verify.Controls.OfType<Button>().First();
                        // Once finished, the single label holds the result text, which is kept for
                        // the assertion before the window is closed.
                        if (verify.Finished)
                        {
                            verified = verify.Controls.OfType<Label>().Single().Text;
                            verify.Close();
                        }
                        else if (create.Visible)
                            click(verify, create);
                    }
                    else if (form is NewSetupDialog && verifying && verified != null)
                        click(form, (Button)find(form, "btnSetup"));
                    else if (form.AcceptButton != null && !(form is NewSetupDialog))
                        click(form, (Button)form.AcceptButton);
                });
                // Verification passed; a failure would leave a different text, or null if the
                // window never finished.
                Assert.Equal(DesignResources.TestPublicUrl_Verified, verified);
                // Created with an empty index of this application; the test file is gone.
                Assert.Equal(new[] { "Director.Xml" }, Directory.GetFiles(publish).Select(Path.GetFileName));
                // The index names the controller's ApplicationId in "D" format, with hyphens.
                Assert.Contains("AppId=\"" + mController.ApplicationId.ToString("D") + "\"", File.ReadAllText(Path.Combine(publish, "Director.Xml")));
                // Exactly one project file must have been added to the projects folder by this
                // run.
                string saved = Directory.GetFiles(projects).Except(before).Single();
                try
                {
                    Assert.Equal(publish + "/", mController.UpdateLocation);
                    Assert.Equal(UpdateElevationType.UAC, mController.ElevationType);
                    // The user name comes out as an empty string, not null.
                    Assert.Equal(string.Empty, mController.UpdateLocationUserName);
                    Assert.True(mController.UseHostAssemblyVersion);
                    // The public key token holds an RSA key in XML form.
                    Assert.Contains("<RSAKeyValue>", mController.PublicKeyToken);
                    Assert.Contains(mController.ApplicationId.ToString(), File.ReadAllText(saved));
                }
                finally
                {
                    // Removes the saved project from the user's documents even when an assertion
                    // above fails.
                    File.Delete(saved);
                }
            });
        }

        private static void copySettings(Dictionary<string, string> settings)
        {
            // As 010's ControllerSyncHelper.CopyControllerProjectSettings writes them.
            DataObject data = new DataObject();
            // The dictionary goes on the clipboard under the Serializable format, as the paste
            // action reads it.
            data.SetData(DataFormats.Serializable, settings);
            // copy: true keeps the data on the clipboard after this process ends; the call retries
            // 5 times, 100 ms apart, while the clipboard is busy.
            Clipboard.SetDataObject(data, true, 5, 100);
        }

        [Fact]
        public void PastedProjectSettingsSetTheControllerInOneUndoStep()
        {
            designing(() =>
            {
                // The editor's Copy Controller Settings window, "Copy for designer", with the project's folder location.
                MakeUpdate.UpdateProject project = ProjectModelTests.newProject();
                // The designer gets this folder path, without a trailing slash, as the
                // controller's UpdateLocation.
                string location = Path.Combine(mRoot, "updates");
                project.PublishLocations.Add(new MakeUpdate.PublishLocation { RawUploadDirectory = location, IsActive = true });
                // The form is qualified through the editor alias declared at the top of the file.
                using (Form copy = new editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.CopyControllerSettingsForm(project))
                {
                    copy.Show();
                    // The button text includes the ampersand of its keyboard mnemonic.
                    copy.Controls.OfType<Button>().Single(button => button.Text == "Copy for &designer").PerformClick();
                }
                // The project's ApplicationId and PublicKey are still read below to compare with
                // what was pasted.
                project.Dispose();
                IDesignerHost host = (IDesignerHost)mSurface.GetService(typeof(IDesignerHost));
                List<string> transactions = new List<string>();
                // Records the description of every transaction opened, so the assertion below
                // proves there was exactly one, with the expected description.
                host.TransactionOpened += delegate { transactions.Add(host.TransactionDescription); };
                // Pasting opens no dialog, so the driver does nothing; results reach mMessages
                // through DesignerUI.
                run("Paste Project Settings", form => { });
                Assert.Equal(new[] { DesignResources.PasteProjectSettings_TransactionDescription }, transactions);
                // The transaction has been closed again, so the paste is a single undo step.
                Assert.False(host.InTransaction);
                Assert.Equal(new[] { DesignResources.PasteProjectSettings_Success }, mMessages);
                Assert.Equal(project.ApplicationId, mController.ApplicationId);
                Assert.Equal(project.PublicKey, mController.PublicKeyToken);
                Assert.Equal(location, mController.UpdateLocation);
            });
        }

        [Fact]
        public void VersionEditorEditsTheControllersVersion()
        {
            designing(() =>
            {
                mController.Version = new Version(1, 2, 3, 4);
                PropertyDescriptor version = TypeDescriptor.GetProperties(mController)["Version"];
                // The editor's drop-down control goes to this callback instead of being shown, so
                // the user's edits happen before EditValue returns.
                UITypeEditorHost editorService = new UITypeEditorHost(editor =>
                {
                    Assert.Equal("1", find(editor, "txtMajor").Text);
                    find(editor, "txtMinor").Text = "5";
                    find(editor, "txtRevision").Text = "";
                });
                // The editor is the one the Version property declares; the context passed is null.
                object edited = ((System.Drawing.Design.UITypeEditor)version.GetEditor(typeof(System.Drawing.Design.UITypeEditor)))
                    .EditValue(null, editorService, mController.Version);
                Assert.Equal(new Version(1, 5, 3), edited);
            });
        }

        /// <summary>
        /// Supplies only IWindowsFormsEditorService and returns null for any other service;
        /// DropDownControl runs the callback synchronously, and ShowDialog always answers Cancel
        /// without showing anything.
        /// </summary>
        private class UITypeEditorHost : IServiceProvider, IWindowsFormsEditorService
        {
            private readonly Action<Control> mUser;

            public UITypeEditorHost(Action<Control> user) { mUser = user; }

            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }

            public void DropDownControl(Control control) { mUser(control); }

            public void CloseDropDown() { }

            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        [Fact]
        public void LogViewerStartsFromTheInstallFolderWithTheApplicationId()
        {
            designing(() =>
            {
                // The designer finds the install folder through this machine-wide key, whose
                // default value is set to the PublicAssemblies folder below; the viewer is
                // expected in the MakeUpdate folder beside it.
                const string key = @"Software\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx\Ralbevio.LannoRex.Update";
                Directory.CreateDirectory(Path.Combine(mRoot, "MakeUpdate"));
                Directory.CreateDirectory(Path.Combine(mRoot, "PublicAssemblies"));
                // A stand-in viewer that writes down its arguments.
                CompilerResults built = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(mRoot, "MakeUpdate", "UpdateLogViewer.exe") },
                    "class P { static void Main(string[] a) { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"args.txt\", string.Join(\" \", a)); } }");
                // The compiled program must build without errors, or there is nothing for the
                // designer to start.
                Assert.Empty(built.Errors);
                // Before the registry key exists, the viewer item is not offered at all.
                Assert.Null(action("Update Execution Log Viewer"));
                using (RegistryKey install = Registry.LocalMachine.CreateSubKey(key))
                    install.SetValue(null, Path.Combine(mRoot, "PublicAssemblies"));
                try
                {
                    // The viewer should receive this id as its only argument, in "N" format.
                    mController.ApplicationId = Guid.NewGuid();
                    run("Update Execution Log Viewer", form => { });
                    string args = Path.Combine(mRoot, "MakeUpdate", "args.txt");
                    // The viewer runs as a separate process, so the test polls until it has
                    // written a non-empty file.
                    waitFor(() => File.Exists(args) && new FileInfo(args).Length > 0);
                    Assert.Equal(mController.ApplicationId.ToString("N"), File.ReadAllText(args));
                    // No error was reported through the designer's UI service.
                    Assert.Empty(mMessages);
                }
                finally
                {
                    // Removes the key even when the test fails, so later tests start without it.
                    Registry.LocalMachine.DeleteSubKeyTree(key);
                }
            });
        }

        [Fact]
        public void PublishUrlManagerIsChosenByTheLocationsScheme()
        {
            // Both http and https get the HTTP manager.
            Assert.IsType<HttpPublishUrlManager>(PublishUrlManager.GetManager("http://127.0.0.1/updates/", null));
            Assert.IsType<HttpPublishUrlManager>(PublishUrlManager.GetManager("https://127.0.0.1/updates/", null));
            // An ftp URL without a trailing slash gets one added to Url.
            Assert.Equal("ftp://127.0.0.1/updates/", Assert.IsType<FtpPublishUrlManager>(PublishUrlManager.GetManager("ftp://127.0.0.1/updates", null)).Url);
            // A plain local path gets the file manager.
            Assert.IsType<FilePublishUrlManager>(PublishUrlManager.GetManager(mRoot, null));
            // An unsupported scheme throws an ArgumentException carrying the scheme message.
            Assert.Equal(DesignResources.InvalidDownloadPath_Scheme, Assert.Throws<ArgumentException>(() => PublishUrlManager.GetManager("mailto:a@127.0.0.1", null)).Message);
            // A relative path is not a valid location and throws with the format message.
            Assert.Equal(DesignResources.InvalidDownloadPath_Format, Assert.Throws<ArgumentException>(() => PublishUrlManager.GetManager("updates", null)).Message);
        }

        [Fact]
        public void AMissingFtpFolderWhoseNameHasASpaceIsCreated()
        {
            // TransportTests supplies the FTP server and its root folder, both cleaned up when it
            // is disposed.
            using (TransportTests ftp = new TransportTests())
            {
                Guid id = Guid.NewGuid();
                // The missing folder name contains a space, and the port is whichever one the test
                // server was started on.
                PublishUrlManager manager = PublishUrlManager.GetManager("ftp://127.0.0.1:" + ftp.startFtpServer() + "/updates/my dir",
                    new System.Net.NetworkCredential(TransportTests.User, TransportTests.Password));
                CreateDirectoryCompletedEventArgs created = null;
                // The completion event may arrive on another thread, so the test blocks on this
                // event for up to 30 seconds.
                ManualResetEvent done = new ManualResetEvent(false);
                manager.CreateDirectoryCompleted += (sender, e) => { created = e; done.Set(); };
                manager.CreateDirectoryAsync(id);
                Assert.True(done.WaitOne(30000));
                // Both folders are made on the server, with an empty index of the application in the last.
                Assert.True(created.Error == null, "" + created.Error);
                Assert.True(created.Result);
                // The server serves files from the served folder under its root, so the created
                // folders appear there.
                string folder = Path.Combine(ftp.mRoot, "served", "updates", "my dir");
                Assert.Contains("AppId=\"" + id.ToString("D") + "\"", File.ReadAllText(Path.Combine(folder, "Director.Xml")));
            }
        }

        [Fact]
        public void SettingsWithoutTheMarkerKeyAreNotPasted()
        {
            designing(() =>
            {
                // This dictionary lacks the key the paste action looks for, so nothing is pasted.
                copySettings(new Dictionary<string, string> { { "AppId", Guid.NewGuid().ToString() } });
                run("Paste Project Settings", form => { });
                Assert.Equal(new[] { DesignResources.PasteProjectSettings_Error_NoSettingsOnClipboard }, mMessages);
                // The controller keeps its empty ApplicationId.
                Assert.Equal(Guid.Empty, mController.ApplicationId);
            });
        }

        [Fact]
        public void EachElevationChoiceOfTheDialogMapsToItsOwnControllerValue()
        {
            // The private static mapping is reached by reflection; it takes the choice as an int.
            MethodInfo map = typeof(NewSetupDialog).Assembly.GetType("Ralbevio.LannoRex.Update.Controller.Design.ActionListHelper")
                .GetMethod("getUpdateElevationType", BindingFlags.NonPublic | BindingFlags.Static);
            // Each of the three dialog choices gives a different elevation type name, in this
            // order.
            Assert.Equal(new[] { "None", "UAC", "LannoRexUpdateService" },
                new[] { LannoRexElevationType.ClientOnly, LannoRexElevationType.UACExpected, LannoRexElevationType.ServiceHostApp }
                    .Select(choice => (string)map.Invoke(null, new object[] { (int)choice })));
        }

        [Fact]
        public void AFolderThatCannotBeCreatedShowsTheError()
        {
            designing(() =>
            {
                // A plain file named "file" blocks the parent path, so creating the folder beneath
                // it must fail.
                File.WriteAllText(Path.Combine(mRoot, "file"), "");
                string publish = Path.Combine(mRoot, "file", "updates");
                // The verify window is built directly, without the setup dialog, for a new
                // application id.
                using (CreateVerifyPublishLocation verify = new CreateVerifyPublishLocation(Guid.NewGuid()) { PublishLocation = publish, PublicLocation = publish + "/" })
                {
                    verify.Show();
                    Button create = verify.Controls.OfType<Button>().First();
                    // Waits until the window offers to create the missing folder.
                    waitFor(() => create.Visible);
                    create.PerformClick();
                    waitFor(() => verify.Finished);
                    // Only the start of the text is compared: the message formatted with an empty
                    // second argument, since the error detail appended to it depends on the
                    // machine.
                    Assert.StartsWith(string.Format(DesignResources.CreateDirectory_Cant, publish, ""), verify.Controls.OfType<Label>().Single().Text);
                    // The failed creation wrote no index.
                    Assert.False(File.Exists(Path.Combine(publish, "Director.Xml")));
                }
            });
        }

        /// <summary>
        /// The designer host's messages and dialogs.
        /// </summary>
        private class DesignerUI : IUIService
        {
            /// <summary>
            /// The test's own list, so messages are seen by the test after the designer call
            /// returns.
            /// </summary>
            private readonly List<string> mMessages;

            public DesignerUI(List<string> messages) { mMessages = messages; }

            IDictionary IUIService.Styles { get { return new Hashtable(); } }

            bool IUIService.CanShowComponentEditor(object component) { return false; }

            IWin32Window IUIService.GetDialogOwnerWindow() { return null; }

            void IUIService.SetUIDirty() { }

            bool IUIService.ShowComponentEditor(object component, IWin32Window parent) { return false; }

            /// <summary>
            /// Dialogs are really shown modally, which lets run()'s timer drive them.
            /// </summary>
            DialogResult IUIService.ShowDialog(Form form) { return form.ShowDialog(); }

            void IUIService.ShowError(string message) { mMessages.Add(message); }

            void IUIService.ShowError(Exception ex) { mMessages.Add(ex.Message); }

            /// <summary>
            /// The message is followed by the full exception text, separated by a space.
            /// </summary>
            void IUIService.ShowError(Exception ex, string message) { mMessages.Add(message + " " + ex); }

            void IUIService.ShowMessage(string message) { mMessages.Add(message); }

            /// <summary>
            /// The caption is dropped; only the message is recorded.
            /// </summary>
            void IUIService.ShowMessage(string message, string caption) { mMessages.Add(message); }

            DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
            {
                mMessages.Add(message);
                // YesNo questions are answered Yes, so confirmations go ahead; every other button
                // set gets OK.
                return buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
            }

            bool IUIService.ShowToolWindow(Guid toolWindow) { return false; }
        }
    }
}
