/*
 * Shows the progress window for an update run and serves as its IUpdateUI, with the engine calling
 * Open, Update, Finish, ShowYesNoPrompt and Close. The private helpers they reach re-invoke
 * themselves on the UI thread through Invoke when called from another thread. Closing is vetoed
 * until mFinished is set; instead the window pauses the engine, asks for confirmation, requests
 * cancellation if the user agrees and always resumes. The cancel flags decide whether the window
 * closes itself or shows a cancelled message once FinishCancel runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    internal class MainForm : Form, IUpdateUI
    {
        /// <summary>
        /// Set once the user confirms cancelling, so later close attempts do not ask again.
        /// </summary>
        private bool mTriedToCancel;
        /// <summary>
        /// Stays true only when the cancel was confirmed from a window close, not the button;
        /// FinishCancel then closes the window instead of showing the cancelled message.
        /// </summary>
        private bool mTriedToClose;
        /// <summary>
        /// Once true, OnClosing lets a close proceed, so it must be set before calling Close.
        /// </summary>
        private bool mFinished;
        /// <summary>
        /// Prevents OnClosing from opening a second confirmation while one is already open.
        /// </summary>
        private bool mStartedCancel;
        /// <summary>
        /// Kept so the finish helpers can close the confirmation dialog if the update ends while it
        /// is open.
        /// </summary>
        private ConfirmCancelForm mConfirmCancelForm;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblBorder;
        private System.Windows.Forms.Panel pnlProgress;
        private System.Windows.Forms.Label lblDetail;
        private System.Windows.Forms.Label lblMainInstruction;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlTopContent;
        private System.Windows.Forms.Label lblTopSpacer;
        private System.Windows.Forms.Label lblBottomSpacer;
        private System.Windows.Forms.Label lblMiddleProgressSpacer;
        private System.Windows.Forms.Label lblMiddleLabelSpacer;
        private System.Windows.Forms.Timer tmrProgress;
        private System.Windows.Forms.Panel pnlTopTextArea;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblImageSpacer;
        private System.Windows.Forms.Label lblUpdateChain;

        #region Constructor

        internal MainForm()
        {
            InitializeComponent();
            lblDetail.Text = String.Empty;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="MainForm"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmnaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The logo and its spacer are shown or hidden together; a null or empty title keeps the
        /// caption from the resources.
        /// </summary>
        internal void Initialize(System.Drawing.Image logoImage, String titleText)
        {
            if (logoImage != null)
            {
                picLogo.Image = logoImage;
                picLogo.Visible = true;
                lblImageSpacer.Visible = true;
            }
            else
            {
                picLogo.Visible = false;
                lblImageSpacer.Visible = false;
            }

            if (!String.IsNullOrEmpty(titleText))
            {
                Text = titleText;
            }
        }

        #endregion

        #region Event Handler Methods

        /// <summary>
        /// Invoke is synchronous, so the calling thread waits for the UI thread. mFinished is set
        /// before Close so OnClosing does not veto it. With close false the window stays open, the
        /// button becomes an enabled Close button and the bar is hidden.
        /// </summary>
        private void FinishComplete(Boolean close)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Boolean>(FinishComplete), close);
                return;
            }

            if (mConfirmCancelForm != null)
            {
                mConfirmCancelForm.Close();
                mConfirmCancelForm = null;
            }
            mFinished = true;
            if (close)
            {
                Close();
            }
            else
            {
                btnCancel.Text = Resources.Close;
                btnCancel.Enabled = true;
                lblMainInstruction.Text = Resources.UpdateComplete;
                lblDetail.Text = Resources.UpdateComplete_Detail;
                progressBar.Visible = false;
            }
        }

        private void FinishCancel(Boolean close)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Boolean>(FinishCancel), close);
                return;
            }

            tmrProgress.Enabled = false;
            if (mConfirmCancelForm != null)
            {
                mConfirmCancelForm.Close();
                mConfirmCancelForm = null;
            }
            mFinished = true;
            // A cancel confirmed through the window's close closes it now; one confirmed through
            // the button shows the cancelled message, because btnCancel_Click clears
            // mTriedToClose.
            if (close || mTriedToClose)
            {
                Close();
            }
            else
            {
                btnCancel.Text = Resources.Close;
                btnCancel.Enabled = true;
                lblMainInstruction.Text = Resources.UpdateCancelled;
                lblDetail.Text = Resources.UpdateCancelled_Detail;
                progressBar.Visible = false;
            }
        }

        private void UpdateProgressInfo(UpdateEngineProgressEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<UpdateEngineProgressEventArgs>(UpdateProgressInfo), e);
                return;
            }

            lblDetail.Text = e.ProgressDescription;
            // Maximum is set first because ProgressBar.Value throws ArgumentOutOfRangeException
            // outside Minimum..Maximum; going from maximum 10 to 100 with value 50 only works in
            // this order.
            progressBar.Maximum = e.MaximumValue;
            progressBar.Value = e.ProgressValue;
        }

        /// <summary>
        /// Response stays unset if the dialog closes with anything other than Yes or No, and
        /// ShowYesNoPrompt then treats it as No.
        /// </summary>
        private void ShowYesNoRequest(UpdateYesNoRequestEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<UpdateYesNoRequestEventArgs>(ShowYesNoRequest), e);
                return;
            }

            using (var form = new ActionYesNoForm(e.Message))
            {
                var dr = form.ShowDialog(this);
                if (dr == DialogResult.Yes)
                {
                    e.Response = true;
                }
                else if (dr == DialogResult.No)
                {
                    e.Response = false;
                }
            }
        }

        #endregion

        #region Event Overrides

        /// <summary>
        /// Raises the <see cref="Form.Closing"/> event
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!mFinished)
            {
                // The close stays cancelled even after a confirmed cancel; the window closes later
                // through FinishCancel, a Close button click or IUpdateUI.Close.
                e.Cancel = true;
                if (!mStartedCancel && !mTriedToCancel)
                {
                    // RequestResume is raised in finally, so the engine resumes whether the user
                    // declines, confirms or the dialog throws.
                    try
                    {
                        mStartedCancel = true;
                        OnRequestPause(EventArgs.Empty);
                        mConfirmCancelForm = new ConfirmCancelForm();
                        if (mConfirmCancelForm.ShowDialog(this) == DialogResult.OK)
                        {
                            btnCancel.Enabled = false;
                            mTriedToCancel = true;
                            mTriedToClose = true;
                            OnRequestCancel(EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        mStartedCancel = false;
                        OnRequestResume(EventArgs.Empty);
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close runs OnClosing, which asks for confirmation. Clearing mTriedToClose afterwards
            // marks a cancel confirmed from this button, so FinishCancel leaves the window open
            // with its message. While the flag is true, clicks do nothing.
            if (!mTriedToClose)
            {
                Close();
                mTriedToClose = false;
            }
        }

        #endregion

        #region IUpdateUI Support

        private void ShowExtractionStarted()
        {
            if (InvokeRequired)
            {
                Invoke((ThreadStart)ShowExtractionStarted);
                return;
            }

            lblDetail.Text = Resources.Extracting;

            // Without visual styles enabled by the user, tmrProgress animates a continuous bar in
            // place of the marquee.
            if (System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser)
            {
                progressBar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                progressBar.Style = ProgressBarStyle.Continuous;
                tmrProgress.Enabled = true;
            }
        }

        private void ShowExtractionFinished()
        {
            if (InvokeRequired)
            {
                Invoke((ThreadStart)ShowExtractionFinished);
                return;
            }

            lblDetail.Text = string.Empty;
            tmrProgress.Enabled = false;
            progressBar.Style = ProgressBarStyle.Blocks;
            progressBar.Value = 0;
        }

        /// <summary>
        /// Every 50 ms the bar advances by its Step of 4; once Value reaches Maximum the next tick
        /// returns it to Minimum, so the fill repeats.
        /// </summary>
        private void tmrProgress_Tick(object sender, EventArgs e)
        {
            if (progressBar.Value < progressBar.Maximum)
            {
                progressBar.PerformStep();
            }
            else
            {
                progressBar.Value = progressBar.Minimum;
            }
        }

        #endregion

        #region IUpdateUI Members

        public void Open(UpdateUIContext context)
        {
            if (context.ChainedUpdateCount > 1)
            {
                // The label's resource text is the format string, filled with ChainedUpdateIndex +
                // 1 and ChainedUpdateCount; index 0 of 3 passes 1 and 3.
                lblUpdateChain.Text = String.Format(CultureInfo.CurrentCulture, lblUpdateChain.Text, context.ChainedUpdateIndex + 1, context.ChainedUpdateCount);
                lblUpdateChain.Visible = true;
            }
            else
            {
                lblUpdateChain.Visible = false;
            }

            Show();
        }

        void IUpdateUI.Close()
        {
            // mFinished is set before Close so the engine can close the window without the
            // confirmation prompt.
            tmrProgress.Enabled = false;
            mFinished = true;
            Close();
        }

        event EventHandler IUpdateUI.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
        {
            // NotStarted (extracting) shows indeterminate progress; other states show the given value and
            // maximum.
            if (uiState == UpdateUIState.NotStarted)
            {
                ShowExtractionStarted();
            }
            else
            {
                // Stops any extraction animation and returns to block style before applying the
                // reported value and maximum.
                tmrProgress.Enabled = false;
                progressBar.Style = ProgressBarStyle.Blocks;
                UpdateProgressInfo(new UpdateEngineProgressEventArgs(progressValue, progressMaximum, description, PauseState.NoPause, default(UpdateState)));
            }
        }

        /// <summary>
        /// Success and Cancelled leave the window open in a finished state; any other result shows
        /// the error dialog, owned by this window unless it is already disposed.
        /// </summary>
        public void Finish(UpdateResult result, String description, Exception error)
        {
            tmrProgress.Enabled = false;
            if (result == UpdateResult.Success)
            {
                FinishComplete(false);
            }
            else if (result == UpdateResult.Cancelled)
            {
                FinishCancel(false);
            }
            else
            {
                using (var errDlg = new BasicUpdateErrorForm(description, error, ErrorDisplayLevel.ShowExceptionMessage, !IsDisposed))
                {
                    errDlg.ShowDialog(IsDisposed ? null : this);
                }
            }
        }

        /// <summary>
        /// Blocks until the dialog closes, even on a worker thread, because ShowYesNoRequest uses
        /// the synchronous Invoke.
        /// </summary>
        public YesNoResponse ShowYesNoPrompt(String message)
        {
            var e = new UpdateYesNoRequestEventArgs(message);
            ShowYesNoRequest(e);
            return e.Response ?? false ? YesNoResponse.Yes : YesNoResponse.No;
        }

        public event EventHandler RequestCancel;
        protected virtual void OnRequestCancel(EventArgs e)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call; RequestPause and RequestResume follow the same pattern.
            var handler = RequestCancel;
            if (handler != null) handler(this, e);
        }

        public event EventHandler RequestPause;
        protected virtual void OnRequestPause(EventArgs e)
        {
            var handler = RequestPause;
            if (handler != null) handler(this, e);
        }

        public event EventHandler RequestResume;
        protected virtual void OnRequestResume(EventArgs e)
        {
            var handler = RequestResume;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Sizes, positions and texts come from the form's resources through ApplyResources;
        /// tmrProgress is created inside components, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lblBorder = new System.Windows.Forms.Label();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.pnlTopContent = new System.Windows.Forms.Panel();
            this.lblBottomSpacer = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.pnlTopTextArea = new System.Windows.Forms.Panel();
            this.lblDetail = new System.Windows.Forms.Label();
            this.lblMiddleLabelSpacer = new System.Windows.Forms.Label();
            this.lblMainInstruction = new System.Windows.Forms.Label();
            this.lblImageSpacer = new System.Windows.Forms.Label();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblTopSpacer = new System.Windows.Forms.Label();
            this.lblMiddleProgressSpacer = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrProgress = new System.Windows.Forms.Timer(this.components);
            this.lblUpdateChain = new System.Windows.Forms.Label();
            this.pnlProgress.SuspendLayout();
            this.pnlTopContent.SuspendLayout();
            this.pnlTopTextArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblBorder
            // 
            this.lblBorder.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.lblBorder, "lblBorder");
            this.lblBorder.Name = "lblBorder";
            // 
            // pnlProgress
            // 
            this.pnlProgress.BackColor = System.Drawing.SystemColors.Window;
            this.pnlProgress.Controls.Add(this.pnlTopContent);
            this.pnlProgress.Controls.Add(this.label2);
            this.pnlProgress.Controls.Add(this.label1);
            resources.ApplyResources(this.pnlProgress, "pnlProgress");
            this.pnlProgress.Name = "pnlProgress";
            // 
            // pnlTopContent
            // 
            this.pnlTopContent.Controls.Add(this.lblBottomSpacer);
            this.pnlTopContent.Controls.Add(this.progressBar);
            this.pnlTopContent.Controls.Add(this.pnlTopTextArea);
            resources.ApplyResources(this.pnlTopContent, "pnlTopContent");
            this.pnlTopContent.Name = "pnlTopContent";
            // 
            // lblBottomSpacer
            // 
            resources.ApplyResources(this.lblBottomSpacer, "lblBottomSpacer");
            this.lblBottomSpacer.Name = "lblBottomSpacer";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 4;
            // 
            // pnlTopTextArea
            // 
            this.pnlTopTextArea.Controls.Add(this.lblDetail);
            this.pnlTopTextArea.Controls.Add(this.lblMiddleLabelSpacer);
            this.pnlTopTextArea.Controls.Add(this.lblMainInstruction);
            this.pnlTopTextArea.Controls.Add(this.lblImageSpacer);
            this.pnlTopTextArea.Controls.Add(this.picLogo);
            this.pnlTopTextArea.Controls.Add(this.lblTopSpacer);
            this.pnlTopTextArea.Controls.Add(this.lblMiddleProgressSpacer);
            resources.ApplyResources(this.pnlTopTextArea, "pnlTopTextArea");
            this.pnlTopTextArea.Name = "pnlTopTextArea";
            // 
            // lblDetail
            // 
            resources.ApplyResources(this.lblDetail, "lblDetail");
            this.lblDetail.Name = "lblDetail";
            // 
            // lblMiddleLabelSpacer
            // 
            resources.ApplyResources(this.lblMiddleLabelSpacer, "lblMiddleLabelSpacer");
            this.lblMiddleLabelSpacer.Name = "lblMiddleLabelSpacer";
            // 
            // lblMainInstruction
            // 
            resources.ApplyResources(this.lblMainInstruction, "lblMainInstruction");
            this.lblMainInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblMainInstruction.Name = "lblMainInstruction";
            // 
            // lblImageSpacer
            // 
            resources.ApplyResources(this.lblImageSpacer, "lblImageSpacer");
            this.lblImageSpacer.Name = "lblImageSpacer";
            // 
            // picLogo
            // 
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            // 
            // lblTopSpacer
            // 
            resources.ApplyResources(this.lblTopSpacer, "lblTopSpacer");
            this.lblTopSpacer.Name = "lblTopSpacer";
            // 
            // lblMiddleProgressSpacer
            // 
            resources.ApplyResources(this.lblMiddleProgressSpacer, "lblMiddleProgressSpacer");
            this.lblMiddleProgressSpacer.Name = "lblMiddleProgressSpacer";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tmrProgress
            // 
            this.tmrProgress.Interval = 50;
            this.tmrProgress.Tick += new System.EventHandler(this.tmrProgress_Tick);
            // 
            // lblUpdateChain
            // 
            resources.ApplyResources(this.lblUpdateChain, "lblUpdateChain");
            this.lblUpdateChain.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblUpdateChain.Name = "lblUpdateChain";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblUpdateChain);
            this.Controls.Add(this.lblBorder);
            this.Controls.Add(this.pnlProgress);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.pnlProgress.ResumeLayout(false);
            this.pnlTopContent.ResumeLayout(false);
            this.pnlTopTextArea.ResumeLayout(false);
            this.pnlTopTextArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
