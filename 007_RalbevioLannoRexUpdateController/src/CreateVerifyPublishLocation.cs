/*
 * Runs a dialog that checks a publish location in a chain of asynchronous steps on a
 * PublishUrlManager. OnLoad gets the manager for PublishLocation, hooks its three completion
 * events and starts the existing-folder check. That check either ends with an error, goes on to
 * the public-location test, or shows the create button. The create step then leads to the same
 * test or ends with a message. PublishLocation, PublicLocation and PublicLocationCredentials must
 * be set before the form loads, because OnLoad and startTest read them.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Controller.Design.Properties;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// Verifies the publish location of the new-setup dialog: checks that it exists, offers to
    /// create it (with an empty Director.Xml), then tests that a file written there can be read
    /// back through the public location.
    /// </summary>
    internal class CreateVerifyPublishLocation : Form
    {
        /// <summary>
        /// Used only as the argument to CreateDirectoryAsync when the user chooses to create the
        /// folder.
        /// </summary>
        readonly Guid mAppId;
        /// <summary>
        /// Stays null if GetManager throws, in which case no event is hooked and no step ever uses
        /// it.
        /// </summary>
        PublishUrlManager mManager;
        readonly Label lblStatus = new Label();
        readonly Button btnCreate = new Button();
        readonly Button btnClose = new Button();

        public CreateVerifyPublishLocation(Guid applicationId)
        {
            mAppId = applicationId;
            this.Text = Resources.CreateDirectory_Prompt_Title;
            this.Icon = Resources.ControllerIcon;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = this.MaximizeBox = false;
            this.ClientSize = new Size(440, 150);
            lblStatus.SetBounds(12, 12, 416, 90);
            btnCreate.SetBounds(232, 112, 110, 26);
            btnCreate.Text = "Create folder";
            // Hidden until the check reports that the folder is missing, so creation is offered
            // only in that case.
            btnCreate.Visible = false;
            btnCreate.Click += new EventHandler(btnCreate_Click);
            btnClose.SetBounds(350, 112, 78, 26);
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.Cancel;
            // Escape and Close both cancel the dialog at any stage, even while an asynchronous
            // step is still running.
            this.CancelButton = btnClose;
            this.Controls.AddRange(new Control[] { lblStatus, btnCreate, btnClose });
        }

        public string PublicLocation { get; set; }

        public NetworkCredential PublicLocationCredentials { get; set; }

        public string PublishLocation { get; set; }

        /// <summary>
        /// Set when the last step has finished, whatever its outcome.
        /// </summary>
        internal bool Finished { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                mManager = PublishUrlManager.GetManager(PublishLocation, null);
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException from GetManager ends the dialog at once, with no check
                // started.
                finish(string.Format(CultureInfo.CurrentCulture, Resources.CheckUrl_Failed, ex.Message));
                return;
            }
            // Handlers are attached before CheckUrlAsync starts, so no completion can be missed.
            mManager.CheckUrlCompleted += new CheckUrlCompletedEventHandler(manager_CheckUrlCompleted);
            mManager.CreateDirectoryCompleted += new CreateDirectoryCompletedEventHandler(manager_CreateDirectoryCompleted);
            mManager.TestPublicUrlCompleted += new TestPublicUrlCompletedEventHandler(manager_TestPublicUrlCompleted);
            lblStatus.Text = PublishLocation;
            mManager.CheckUrlAsync();
        }

        void manager_CheckUrlCompleted(object sender, CheckUrlCompletedEventArgs e)
        {
            // The error is tested first, so Result is read only when the check succeeded.
            if (e.Error != null)
                finish(string.Format(CultureInfo.CurrentCulture, Resources.CheckUrl_Failed, e.Error.Message));
            else if (e.Result)
                startTest();
            else
            {
                lblStatus.Text = string.Format(CultureInfo.CurrentCulture, Resources.CreateDirectory_Prompt, PublishLocation);
                btnCreate.Visible = true;
            }
        }

        void btnCreate_Click(object sender, EventArgs e)
        {
            // Hiding the button first stops a second click from starting another create.
            btnCreate.Visible = false;
            mManager.CreateDirectoryAsync(mAppId);
        }

        void manager_CreateDirectoryCompleted(object sender, CreateDirectoryCompletedEventArgs e)
        {
            // A false result with no error still counts as failure; the message then gets an empty
            // string for the error detail.
            if (e.Error != null || !e.Result)
                finish(string.Format(CultureInfo.CurrentCulture, Resources.CreateDirectory_Cant, PublishLocation, e.Error == null ? string.Empty : e.Error.Message));
            else
                startTest();
        }

        void startTest()
        {
            lblStatus.Text = PublicLocation;
            mManager.TestPublicUrlAsync(PublicLocation, PublicLocationCredentials);
        }

        void manager_TestPublicUrlCompleted(object sender, TestPublicUrlCompletedEventArgs e)
        {
            // Both authorization exception types get the credentials message and any other error
            // gets the general one; on success, e.Result chooses between the verified and
            // different messages.
            if (e.Error is AuthorizationException || e.Error is ReadTestFileAuthorizationException)
                finish(string.Format(CultureInfo.CurrentCulture, Resources.TestPublicUrl_Creds, e.Error.Message));
            else if (e.Error != null)
                finish(string.Format(CultureInfo.CurrentCulture, Resources.TestPublicUrl_Failed, e.Error.Message));
            else
                finish(e.Result ? Resources.TestPublicUrl_Verified : Resources.TestPublicUrl_Different);
        }

        void finish(string message)
        {
            lblStatus.Text = message;
            // Set only here, so it stays false while the dialog waits for the user to click
            // create.
            Finished = true;
        }
    }
}
