/*
 * Shows a borderless splash window that runs an optional update check and download through
 * UpdateController, then hands over to the application's main form. Three flags decide when it may
 * close: the main form has been built (OnShown), the timer has ticked or the user has clicked, and
 * the update work has ended (skipped, up to date, or failed). Every path that ends the update work
 * restarts the 5-second timer, whose tick calls Close. OnClosing cancels the close until all three
 * flags hold, and then shows the main form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

using Ralbevio.LannoRex.Update.Controller;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal class SplashForm : Form
	{
		/// <summary>
		/// Set in OnShown once the application context's main form has been constructed.
		/// </summary>
		private bool mMainFormLoaded;
		/// <summary>
		/// Set by a timer tick or a click; reset to false whenever update work ends, so the final
		/// status message stays up for a full timer interval.
		/// </summary>
		private bool mTimerElapsed;
		/// <summary>
		/// True once no further update work is pending, because it was skipped, nothing was found,
		/// or a step failed.
		/// </summary>
		private bool mUpdateCheckComplete = false;

		private UpdateController mController;
		private MakeUpdateApplicationContext mApplicationContext;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Panel pnlUpdate;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label lblUpdateStatus;
		
		public SplashForm(MakeUpdateApplicationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			setPositionFromPreferences();
			// With checking skipped, the flags are set at once and the timer started, so the
			// splash can close after one interval.
			if (Utilities.UserPreferences.SkipCheckForUpdates)
			{
				mUpdateCheckComplete = true;
				timer.Enabled = true;
			}
			else
				checkForUpdates();

			// Only OnShown and OnClosing use this, and both run after the constructor returns.
			mApplicationContext = context;
		}
		private void checkForUpdates()
		//----------------------------------------------------------------------
		{
			mController = new UpdateController(Container);
			mController.ApplicationId		= MainForm.UPDATESETTINGS_APPID;
			mController.UpdateLocation		= ServerLoginManager.PUBLISHLOCATION;
			mController.PublicKeyToken		= MainForm.UPDATESETTINGS_PUBLICKEY;
			mController.UseHostAssemblyVersion = true;
			mController.EnableAutoChaining = true;
			mController.ElevationType = UpdateElevationType.UAC;

			// Handlers are attached before CheckForUpdateAsync starts the chain: check, then
			// download, then apply.
			mController.CheckForUpdateCompleted += new CheckForUpdateCompletedEventHandler(MController_CheckForUpdateCompleted);
			mController.DownloadUpdateProgressChanged += new DownloadUpdateProgressChangedEventHandler(MController_DownloadUpdateProgressChanged);
			mController.DownloadUpdateCompleted += new AsyncCompletedEventHandler(MController_DownloadUpdateCompleted);
			mController.UpdateStarting +=new Controller.UpdateStartingEventHandler(MController_UpdateStarting);

			mController.ClientAccessKey = UserPreferences.GetUserPreferences().ClientAccessKey;

			mController.CheckForUpdateAsync();
		}
		private void MController_UpdateStarting(object sender, Controller.UpdateStartingEventArgs e)
		//----------------------------------------------------------------------
		{
		}

		private void MController_DownloadUpdateCompleted(object sender, AsyncCompletedEventArgs e)
		//----------------------------------------------------------------------
		{
			if (e.Error != null)
			{
				errorInUpdateProcess(string.Format("Download failed: {0}", e.Error.Message));
				return;
			}
			
			// make sure that the download went ok
			LastUpdate lastUpdate = this.mController.ReadLastUpdateInformation();
			// If the recorded last update already matches the version just downloaded, it stops
			// here rather than applying that version again and repeating a shutdown for the same
			// update.
			if(lastUpdate != null && lastUpdate.UpdateVersion ==  this.mController.CurrentUpdate.Version)
			{
				// should check to see whether there was already an update version, if so
				// bail out and do nothing, we dont want to do a perpetual closedown loop.
				
				errorInUpdateProcess("Update to the current version was found but not initiated.");
				return;
			}

			// A false result from ApplyUpdate is reported through the same error path as a failed
			// download.
			if (!mController.ApplyUpdate(ApplyUpdateOptions.KeepOpen))
			{
				errorInUpdateProcess("An update was initiated, but another instance of LannoRex Builder canceled the operation.");
				return;
			}
		}

		/// <summary>
		/// Shows the message, hides the progress bar, marks the update work as complete, and
		/// restarts the timer so the message stays visible before the splash may close.
		/// </summary>
		private void errorInUpdateProcess(string msg)
		//----------------------------------------------------------------------
		{
			this.lblUpdateStatus.Text = msg;
			this.progressBar1.Visible = false;
			this.mUpdateCheckComplete = true;
			this.mTimerElapsed = false;
			this.timer.Enabled = true;
		}
		
		private void MController_DownloadUpdateProgressChanged(object sender, DownloadUpdateProgressChangedEventArgs e)
		//----------------------------------------------------------------------
		{
			progressBar1.Value = e.ProgressPercentage;
			// Sizes are divided by 1000, so 1,536,000 bytes shows as 1536 KB.
			lblUpdateStatus.Text = String.Format("Downloaded {0} of {1} KB.", e.DownloadedBytes / 1000, e.TotalBytes / 1000);
		}

		private void MController_CheckForUpdateCompleted(object sender, CheckForUpdateCompletedEventArgs e)
		//----------------------------------------------------------------------
		{	
			if (e.Error != null)
			{
				errorInUpdateProcess(string.Format("Update failed: {0}.", e.Error.Message));
				return;
			}

			if (e.Result)
			{
				// The bar starts in marquee style; switching to continuous lets progress events
				// show real percentages.
				progressBar1.Style = ProgressBarStyle.Continuous;
				progressBar1.Value = 0;
				lblUpdateStatus.Text = string.Format("Downloading update to version {0}", mController.CurrentUpdate.Version);
				mController.DownloadUpdateAsync();
			}
			else
			{
				// Same state changes as errorInUpdateProcess, but with an up-to-date message.
				lblUpdateStatus.Text = string.Format("LannoRex Builder is up-to-date. Version {0}", mController.Version);
				progressBar1.Visible = false;
				this.mUpdateCheckComplete = true;
				this.mTimerElapsed = false;
				this.timer.Enabled = true;
			}
		}

		#region Private Methods
		/// <summary>
		/// Centres the splash on the screen that holds the saved main-window rectangle. For
		/// example, a 540x258 form on a 1920x1040 working area at (0,0) is placed at (690,391).
		/// Zero or negative saved sizes count as 100 only for the screen test. If no screen
		/// intersects the rectangle, the primary screen is used.
		/// </summary>
		private void setPositionFromPreferences()
		//----------------------------------------------------------------------
		{
			if (!Utilities.UserPreferences.IsDefault)
			{
				this.StartPosition = FormStartPosition.Manual;

				Rectangle rc = new Rectangle(Utilities.UserPreferences.UIWindowLocation.X,
					Utilities.UserPreferences.UIWindowLocation.Y,
					(Utilities.UserPreferences.UIWindowSize.Width > 0 ?
					Utilities.UserPreferences.UIWindowSize.Width : 100),
					(Utilities.UserPreferences.UIWindowSize.Height > 0 ?
					Utilities.UserPreferences.UIWindowSize.Height : 100));

				Rectangle rcWork = Rectangle.Empty;
				bool foundScreen = false;
				foreach(Screen s in Screen.AllScreens)
				{
					rcWork = s.WorkingArea;
					if(rcWork.IntersectsWith(rc))
					{
						foundScreen = true;
						break;
					}
				}
				if(!foundScreen)
				{
					rcWork = Screen.PrimaryScreen.WorkingArea;
				}

				this.Location = new Point(rcWork.X + (rcWork.Width - this.Width) / 2,
					rcWork.Y + (rcWork.Height - this.Height) / 2);
			}
			else
			{
				this.StartPosition = FormStartPosition.CenterScreen;
			}
		}

		#endregion

		protected override void OnClosing(CancelEventArgs e)
		//----------------------------------------------------------------------
		{
			base.OnClosing(e);
			// This overwrites any Cancel value set by the base call or by handlers. The close goes
			// ahead only when all three flags are true.
			e.Cancel = !mMainFormLoaded || !mTimerElapsed || !mUpdateCheckComplete;

			if (!e.Cancel)
			{
				this.mApplicationContext.MainForm.Show();
			}
		}

		protected override void OnShown(EventArgs e)
		//----------------------------------------------------------------------
		{
			base.OnShown(e);

			// The main form is built after the splash is visible, so the splash stays on screen
			// while it loads.
			this.mApplicationContext.MainForm = new MainForm();
			this.mMainFormLoaded = true;
		}

		protected override void OnClick(EventArgs e)
		//----------------------------------------------------------------------
		{
			base.OnClick(e);
			// Stopping the timer prevents a further tick, but the close is still cancelled until
			// the other two flags are set.
			this.timer.Enabled = false;
			this.mTimerElapsed = true;
			this.Close();
		}

		private void timer_Tick(object sender, System.EventArgs e)
		//----------------------------------------------------------------------
		{
			// The timer keeps running, so the close is retried every interval until OnClosing
			// allows it.
			this.mTimerElapsed = true;
			this.Close();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// components owns the timer, so the timer is disposed along with it.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SplashForm));
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.pnlUpdate = new System.Windows.Forms.Panel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lblUpdateStatus = new System.Windows.Forms.Label();
			this.pnlUpdate.SuspendLayout();
			this.SuspendLayout();
//
// timer
//
			this.timer.Interval = 5000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
//
// pnlUpdate
//
			this.pnlUpdate.Controls.Add(this.progressBar1);
			this.pnlUpdate.Controls.Add(this.lblUpdateStatus);
			this.pnlUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlUpdate.Location = new System.Drawing.Point(0, 225);
			this.pnlUpdate.Name = "pnlUpdate";
			this.pnlUpdate.Size = new System.Drawing.Size(540, 33);
			this.pnlUpdate.TabIndex = 0;
//
// progressBar1
//
			this.progressBar1.Location = new System.Drawing.Point(3, 23);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(540, 5);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 1;
//
// lblUpdateStatus
//
			this.lblUpdateStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.lblUpdateStatus.Location = new System.Drawing.Point(2, 6);
			this.lblUpdateStatus.Name = "lblUpdateStatus";
			this.lblUpdateStatus.Size = new System.Drawing.Size(538, 20);
			this.lblUpdateStatus.TabIndex = 0;
			this.lblUpdateStatus.Text = "Checking for updates...";
//
// SplashForm
//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image) (resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size(540, 258);
			this.ControlBox = false;
			this.Controls.Add(this.pnlUpdate);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlUpdate.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

	}
}
