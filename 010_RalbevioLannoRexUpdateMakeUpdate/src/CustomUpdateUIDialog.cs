/*
 * Runs a modal dialog where a project's custom update UI assembly is imported or cleared and then
 * tried out in a separate tester process. The nested tester starts that process, which gets a
 * fresh GUID and this process's id on its command line. It polls an IPC remoting endpoint named
 * after the GUID until it answers, then sends the assembly bytes from a thread-pool thread.
 * Finishing, by process exit, remote completion or Stop, is funnelled through one guarded method
 * that raises Finished once. The form marshals that event to the UI thread, shows any error and
 * restores its controls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Threading;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
	internal class CustomUpdateUIDialog : Form {
		internal CustomUpdateUIDialog(UpdateProject project) {
			if (project == null) {
				throw new ArgumentNullException("project");
			}

			this.InitializeComponent();
			this.AcceptButton = btnClose;
			this.CancelButton = btnClose;

			// mEnabled is false only while a test runs, and OnClosing uses it to refuse closing.
			mEnabled = true;

			mProject = project;
			mProject.PropertyChanged += new PropertyChangedEventHandler(mProject_PropertyChanged);
			// Calling the handler with an empty property name sets the initial label visibility
			// and testing group state before any real change arrives.
			this.mProject_PropertyChanged(mProject, new PropertyChangedEventArgs(string.Empty));
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}

				// Unsubscribing here stops the project from holding this disposed form through its
				// event list.
				mProject.PropertyChanged -= new PropertyChangedEventHandler(mProject_PropertyChanged);
			}
			base.Dispose(disposing);
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);

			if (mTesterInfo != null) {
				// If the user confirms, the test is stopped and the close is remembered, so the
				// Finished handler can call Close once controls are re-enabled. If Finished has
				// already run by the time the next line is reached, mEnabled is true again and
				// this close goes ahead.
				if (MessageBox.Show(this, Resources.CustomUI_Abort, Resources.LannoRexUpdate, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this)) == DialogResult.Yes) {
					mTesterInfo.Stop();
					mCloseAfterTestFinished = true;
				}
			}

			e.Cancel = !mEnabled;
		}

		private void mProject_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			lblDefault.Visible = false;
			lblCustom.Visible = false;

			if (mProject.HasCustomUpdateUI) {
				lblCustom.Visible = true;
			}
			else {
				lblDefault.Visible = true;
			}

			grpTesting.Enabled = mProject.HasCustomUpdateUI;
		}

		protected override void OnHelpButtonClicked(CancelEventArgs e) {
			HelpUtility.HandleQuickHelp(this, this.ActiveControl);
			e.Cancel = true;
		}

		protected override void OnHelpRequested(HelpEventArgs e) {
			HelpUtility.ShowHelpTopic(HelpTopic.CustomUpdateUI);
			e.Handled = true;
		}

		private void btnImport_Click(object sender, EventArgs e) {
			if (ofdCustomUI.ShowDialog(this) == DialogResult.OK) {
				try {
					mProject.SetCustomUpdateUI(ofdCustomUI.FileName, Program.AppDomain_AssemblyResolve);

					MessageBox.Show(this, Resources.CustomUI_ImportComplete, Resources.LannoRexUpdate, MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
				}
				catch (Exception ex) {
					// These fatal exceptions are rethrown; any other import failure is shown to
					// the user with its message.
					if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException) {
						throw;
					}
					MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.Error_InvalidCustomUI, ex.Message), Resources.LannoRexUpdate, MessageBoxButtons.OK,
						MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
				}
			}
		}

		private void btnClearCustomLauncher_Click(object sender, EventArgs e) {
			mProject.ClearCustomUpdateUI();
		}

		private void picDefault_Click(object sender, EventArgs e) {
			ImageForm form = new ImageForm(Properties.Resources.CustomUIDefault);

			form.ShowPopup(this, picDefault.Parent.RectangleToScreen(picDefault.Bounds), true);
		}

		private void picCustomized_Click(object sender, EventArgs e) {
			ImageForm form = new ImageForm(Properties.Resources.CustomUICustom);

			form.ShowPopup(this, picCustomized.Parent.RectangleToScreen(picCustomized.Bounds), true);
		}

		private void btnTest_Click(object sender, EventArgs e) {
			setEnabledForTesting(false);

			mTesterInfo = new CustomUITesterInfo();
			// This follows setEnabledForTesting(false), which also disables the stop button, so
			// the stop button ends up as the only enabled control.
			btnStopTest.Enabled = true;
			mTesterInfo.Finished += new EventHandler(mTesterInfo_Finished);
			mTesterInfo.TestAsync(mProject.GetCustomUIData(), chkAutoClose.Checked, chkGenerateError.Checked, chkYesNoDialog.Checked);
		}

		private void mTesterInfo_Finished(object sender, EventArgs e) {
			// Finished can be raised from the process Exited event or a thread-pool thread, so the
			// handler re-enters itself on the UI thread.
			if (this.InvokeRequired) {
				this.Invoke(new EventHandler(mTesterInfo_Finished), sender, e);
				return;
			}

			// A null tester means this notification was already handled or no test is active.
			if (mTesterInfo == null) {
				return;
			}

			mTesterInfo.Finished -= new EventHandler(mTesterInfo_Finished);

			if (mTesterInfo.Error != null) {
				Exception ex = mTesterInfo.Error;
				// A remote call can wrap the tester's exception, so the inner one is what the
				// error dialog shows.
				TargetInvocationException tie = ex as TargetInvocationException;
				if (tie != null) {
					ex = tie.InnerException;
				}

				using (CustomUpdateUIErrorDialog dlg = new CustomUpdateUIErrorDialog(ex)) {
					dlg.ShowDialog(this);
				}
			}

			setEnabledForTesting(true);

			btnStopTest.Enabled = false;
			mTesterInfo = null;
			this.Focus();

			if (mCloseAfterTestFinished) {
				this.Close();
			}
		}

		private void setEnabledForTesting(bool enabled) {
			// The chained assignment gives every listed control the same state and records it in
			// mEnabled.
			btnImport.Enabled = btnClearCustomLauncher.Enabled = btnClose.Enabled = chkGenerateError.Enabled = chkYesNoDialog.Enabled = chkAutoClose.Enabled = picDefault.Enabled = picCustomized.Enabled = btnTest.Enabled = btnStopTest.Enabled = (mEnabled = enabled);
		}

		private void btnStopTest_Click(object sender, EventArgs e) {
			if (mTesterInfo != null) {
				try {
					// The form is disabled while Stop blocks, which can include a 100 ms wait and
					// a kill.
					this.Enabled = false;

					mTesterInfo.Stop();
				}
				finally {
					this.Enabled = true;
				}
			}
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomUpdateUIDialog));
			this.picDefault = new PictureBox();
			this.picCustomized = new PictureBox();
			this.label2 = new Label();
			this.label3 = new Label();
			this.ofdCustomUI = new OpenFileDialog();
			this.label5 = new Label();
			this.btnImport = new Button();
			this.btnClose = new Button();
			this.lblCustom = new Label();
			this.lblDefault = new Label();
			this.btnClearCustomLauncher = new Button();
			this.grpTesting = new GroupBox();
			this.btnTest = new Button();
			this.chkAutoClose = new CheckBox();
			this.chkYesNoDialog = new CheckBox();
			this.chkGenerateError = new CheckBox();
			this.btnStopTest = new Button();
			((ISupportInitialize)(this.picDefault)).BeginInit();
			((ISupportInitialize)(this.picCustomized)).BeginInit();
			this.grpTesting.SuspendLayout();
			this.SuspendLayout();
			//
			// picDefault
			//
			this.picDefault.Cursor = Cursors.Hand;
			this.picDefault.Image = Properties.Resources.CustomUIDefaultThumb;
			resources.ApplyResources(this.picDefault, "picDefault");
			this.picDefault.Name = "picDefault";
			this.picDefault.TabStop = false;
			this.picDefault.Click += new EventHandler(this.picDefault_Click);
			//
			// picCustomized
			//
			this.picCustomized.Cursor = Cursors.Hand;
			this.picCustomized.Image = Properties.Resources.CustomUICustomThumb;
			resources.ApplyResources(this.picCustomized, "picCustomized");
			this.picCustomized.Name = "picCustomized";
			this.picCustomized.TabStop = false;
			this.picCustomized.Click += new EventHandler(this.picCustomized_Click);
			//
			// label2
			//
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			//
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			// ofdCustomUI
			//
			this.ofdCustomUI.DefaultExt = "exe";
			resources.ApplyResources(this.ofdCustomUI, "ofdCustomUI");
			//
			// label5
			//
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			//
			// btnImport
			//
			resources.ApplyResources(this.btnImport, "btnImport");
			this.btnImport.Name = "btnImport";
			this.btnImport.UseVisualStyleBackColor = true;
			this.btnImport.Click += new EventHandler(this.btnImport_Click);
			//
			// btnClose
			//
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.DialogResult = DialogResult.OK;
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			//
			// lblCustom
			//
			resources.ApplyResources(this.lblCustom, "lblCustom");
			this.lblCustom.Name = "lblCustom";
			//
			// lblDefault
			//
			resources.ApplyResources(this.lblDefault, "lblDefault");
			this.lblDefault.Name = "lblDefault";
			//
			// btnClearCustomLauncher
			//
			resources.ApplyResources(this.btnClearCustomLauncher, "btnClearCustomLauncher");
			this.btnClearCustomLauncher.Name = "btnClearCustomLauncher";
			this.btnClearCustomLauncher.UseVisualStyleBackColor = true;
			this.btnClearCustomLauncher.Click += new EventHandler(this.btnClearCustomLauncher_Click);
			//
			// grpTesting
			//
			this.grpTesting.Controls.Add(this.btnStopTest);
			this.grpTesting.Controls.Add(this.btnTest);
			this.grpTesting.Controls.Add(this.chkAutoClose);
			this.grpTesting.Controls.Add(this.chkYesNoDialog);
			this.grpTesting.Controls.Add(this.chkGenerateError);
			resources.ApplyResources(this.grpTesting, "grpTesting");
			this.grpTesting.Name = "grpTesting";
			this.grpTesting.TabStop = false;
			//
			// btnTest
			//
			resources.ApplyResources(this.btnTest, "btnTest");
			this.btnTest.Name = "btnTest";
			this.btnTest.UseVisualStyleBackColor = true;
			this.btnTest.Click += new EventHandler(this.btnTest_Click);
			//
			// chkAutoClose
			//
			resources.ApplyResources(this.chkAutoClose, "chkAutoClose");
			this.chkAutoClose.Name = "chkAutoClose";
			this.chkAutoClose.UseVisualStyleBackColor = true;
			//
			// chkYesNoDialog
			//
			resources.ApplyResources(this.chkYesNoDialog, "chkYesNoDialog");
			this.chkYesNoDialog.Name = "chkYesNoDialog";
			this.chkYesNoDialog.UseVisualStyleBackColor = true;
			//
			// chkGenerateError
			//
			resources.ApplyResources(this.chkGenerateError, "chkGenerateError");
			this.chkGenerateError.Name = "chkGenerateError";
			this.chkGenerateError.UseVisualStyleBackColor = true;
			//
			// btnStopTest
			//
			resources.ApplyResources(this.btnStopTest, "btnStopTest");
			this.btnStopTest.Name = "btnStopTest";
			this.btnStopTest.UseVisualStyleBackColor = true;
			this.btnStopTest.Click += new EventHandler(this.btnStopTest_Click);
			//
			// CustomUpdateUIDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.grpTesting);
			this.Controls.Add(this.btnClearCustomLauncher);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.picCustomized);
			this.Controls.Add(this.picDefault);
			this.Controls.Add(this.lblCustom);
			this.Controls.Add(this.lblDefault);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomUpdateUIDialog";
			this.ShowInTaskbar = false;
			((ISupportInitialize)(this.picDefault)).EndInit();
			((ISupportInitialize)(this.picCustomized)).EndInit();
			this.grpTesting.ResumeLayout(false);
			this.grpTesting.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private class CustomUITesterInfo {
			internal CustomUITesterInfo() {
				mLock = new object();
			}

			internal bool IsRunning {
				get {
					lock (mLock) {
						return !mIsFinished;
					}
				}
			}

			internal Exception Error {
				get {
					lock (mLock) {
						return mError;
					}
				}
			}

			internal void TestAsync(byte[] assemblyBytes, bool autoClose, bool generateError, bool showYesNoDialog) {
				// The "N" format gives 32 hex digits with no dashes, used both as the IPC channel
				// name and as the tester's first argument.
				string guid = Guid.NewGuid().ToString("N");
				mRemotingUrl = "ipc://" + guid;

				mProcess = new Process();
				mProcess.StartInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, "Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester.exe"), guid + " " + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));
				mProcess.EnableRaisingEvents = true;
				mProcess.Exited += new EventHandler(mProcess_Exited);

				lock (mLock) {
					mIsFinished = false;
					try {
						mProcess.Start();
					}
					catch (InvalidOperationException) {
						// A failed start goes straight to finish, so Finished is raised and the
						// polling loop below is skipped. finish takes the same lock, which a
						// Monitor lets the owning thread enter again.
						finish();
					}
					catch (System.ComponentModel.Win32Exception) {
						finish();
					}
				}

				bool connected = false;
				// Polling continues until the tester answers Test or its process has ended, with
				// no delay between attempts.
				while (!connected && this.IsRunning) {
					try {
						Communicator communicator = getCommunicator();
						communicator.Test();
						connected = true;
					}
					catch (RemotingException) {
						// Attempt to connect is expected a few times before the tester app's remoting service is ready.
					}
					catch (TargetInvocationException) {
						// Attempt to connect is expected a few times before the tester app's remoting service is ready.
					}
				}

				// The long-running test call goes to the thread pool so this method returns at
				// once.
				if (connected) {
					ThreadPool.QueueUserWorkItem(new WaitCallback(startAsync), new StartInfo(
						assemblyBytes, autoClose, generateError, showYesNoDialog));
				}
			}

			private void startAsync(object value) {
				StartInfo startInfo = (StartInfo)value;

				try {
					// An error returned by the tester is stored for the Finished handler. Remoting
					// failures leave it null, and Stop always follows.
					mError = getCommunicator().TestCustomUI(startInfo.AssemblyBytes, startInfo.AutoClose, startInfo.GenerateError, startInfo.ShowYesNoDialog);
				}
				catch (RemotingException) {
				}
				catch (TargetInvocationException) {
				}

				this.Stop();
			}

			internal void Stop() {
				// While not finished, the tester is first asked to stop over remoting. Failures
				// are ignored because the process may already be gone.
				if (!this.mIsFinished) {
					try {
						getCommunicator().Stop();
					}
					catch (RemotingException) {
					}
					catch (TargetInvocationException) {
					}
				}

				bool checkFinished = false;
				// With the bound of 1 the loop makes one pass: one check of mIsFinished, then a
				// 100 ms sleep.
				for (int i = 0; !checkFinished && i < 1; i++) {
					lock (mLock) {
						checkFinished = this.mIsFinished;
					}

					Thread.Sleep(100);
				}

				// If the process still has not reported its exit, it is killed. Kill errors such
				// as an already-exited process are ignored.
				if (!checkFinished) {
					lock (mLock) {
						if (mProcess != null) {
							try {
								mProcess.Kill();
							}
							catch (System.ComponentModel.Win32Exception) {
							}
							catch (NotSupportedException) {
							}
							catch (InvalidOperationException) {
							}
						}
					}
				}

				finish();
			}

			private Communicator getCommunicator() {
				// Each call builds a new client proxy bound to the tester's IPC URL.
				return (Communicator)Activator.CreateInstance(typeof(Communicator), null, new object[] { new UrlAttribute(mRemotingUrl) });
			}

			private void mProcess_Exited(object sender, EventArgs e) {
				finish();
			}

			private void finish() {
				lock (mLock) {
					// Only the first caller gets past this check, so Finished is raised once per
					// test no matter how many paths reach it.
					if (mIsFinished) {
						return;
					}

					mIsFinished = true;
					mProcess = null;
				}

				// The event is raised outside the lock so a handler that calls back into this
				// object cannot hold mLock while it runs.
				OnFinished(EventArgs.Empty);
			}

			private void OnFinished(EventArgs e) {
				EventHandler finished = Finished;
				if (finished != null) {
					finished(this, e);
				}
			}

			internal event EventHandler Finished;

			/// <summary>
			/// Bundles the test arguments into the single object that a WaitCallback can carry.
			/// </summary>
			private class StartInfo {
				internal StartInfo(byte[] assemblyBytes, bool autoClose, bool generateError, bool showYesNoDialog) {
					this.AssemblyBytes = assemblyBytes;
					this.AutoClose = autoClose;
					this.GenerateError = generateError;
					this.ShowYesNoDialog = showYesNoDialog;
				}

				internal byte[] AssemblyBytes;
				internal bool AutoClose;
				internal bool GenerateError;
				internal bool ShowYesNoDialog;
			}

			#region Fields
			private object mLock;
			private Process mProcess;
			private string mRemotingUrl;
			private bool mIsFinished;
			private Exception mError;
			#endregion
		}

		#region Fields
		private UpdateProject mProject;
		private bool mEnabled;
		private CustomUITesterInfo mTesterInfo;
		private bool mCloseAfterTestFinished;

		private IContainer components;
		private PictureBox picDefault;
		private PictureBox picCustomized;
		private Label label2;
		private Label label3;
		private OpenFileDialog ofdCustomUI;
		private Label label5;
		private Button btnImport;
		private Button btnClose;
		private Label lblCustom;
		private Label lblDefault;
		private Button btnClearCustomLauncher;
		private GroupBox grpTesting;
		private CheckBox chkYesNoDialog;
		private CheckBox chkGenerateError;
		private Button btnTest;
		private CheckBox chkAutoClose;
		private Button btnStopTest;
		#endregion
	}
}
