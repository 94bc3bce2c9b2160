/*
 * Walks a publish location through up to three asynchronous steps on one PublishUrlManager: a
 * check that the location exists, a folder creation only when it is missing and the user clicks
 * Create, then a read test through PublicLocation. Window_Loaded builds the manager and attaches
 * the three completion handlers, and each handler either starts the next step or ends the flow.
 * PublishLocation, PublicLocation and PublicLocationCredentials must be set before the window
 * loads, because they are read only then and in startTest. Every end path goes through finish,
 * which leaves the outcome in txtStatus and hides the busy indicator.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    using System;
    using System.Globalization;
    using System.Net;
    using System.Windows;
    using Ralbevio.LannoRex.Update.Controller.Design;

    /// <summary>
    /// Verifies the publish location of the new-project window: checks that it exists, offers to
    /// create it (with an empty Director.Xml), then tests that a file written there can be read back
    /// through the public location.
    /// </summary>
    internal partial class CreateVerifyPublishLocation {
        /// <summary>
        /// Handed to CreateDirectoryAsync when the user asks for the missing folder to be created.
        /// </summary>
        private readonly Guid mAppId;
        /// <summary>
        /// Created in Window_Loaded and shared by the click handler and all three completion
        /// handlers; it stays null when GetManager throws.
        /// </summary>
        private PublishUrlManager mManager;

        public CreateVerifyPublishLocation(Guid applicationId) {
            this.InitializeComponent();
            mAppId = applicationId;
        }

        public string PublicLocation { get; set; }

        public NetworkCredential PublicLocationCredentials { get; set; }

        public string PublishLocation { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                mManager = PublishUrlManager.GetManager(PublishLocation, null);
            }
            catch(ArgumentException ex) {
                // A location that GetManager rejects ends the flow here: no handler is attached
                // and no check starts, so the window only shows the failure text.
                finish(string.Format(CultureInfo.CurrentCulture, Properties.Resources.CheckUrl_Failed, ex.Message));
                return;
            }
            // The handlers are attached before CheckUrlAsync is called, so no completion can
            // arrive unhandled.
            mManager.CheckUrlCompleted += manager_CheckUrlCompleted;
            mManager.CreateDirectoryCompleted += manager_CreateDirectoryCompleted;
            mManager.TestPublicUrlCompleted += manager_TestPublicUrlCompleted;
            this.txtStatus.Text = PublishLocation;
            mManager.CheckUrlAsync();
        }

        private void manager_CheckUrlCompleted(object sender, CheckUrlCompletedEventArgs e) {
            if(e.Error != null) {
                finish(string.Format(CultureInfo.CurrentCulture, Properties.Resources.CheckUrl_Failed, e.Error.Message));
            }
            else if(e.Result) {
                // The folder already exists, so creation is skipped and the read test begins.
                startTest();
            }
            else {
                // The folder is missing: the busy indicator gives way to the Create button, and
                // nothing more happens until btnCreate_Click.
                this.txtStatus.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.CreateDirectory_Prompt, PublishLocation);
                this.busy.Visibility = Visibility.Hidden;
                this.btnCreate.Visibility = Visibility.Visible;
            }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e) {
            // The button is collapsed at once, so a second click cannot start the creation twice.
            this.btnCreate.Visibility = Visibility.Collapsed;
            this.busy.Visibility = Visibility.Visible;
            mManager.CreateDirectoryAsync(mAppId);
        }

        private void manager_CreateDirectoryCompleted(object sender, CreateDirectoryCompletedEventArgs e) {
            if(e.Error != null || !e.Result) {
                // A false result without an exception also counts as a failure; in that case the
                // detail argument of the message is empty.
                finish(string.Format(CultureInfo.CurrentCulture, Properties.Resources.CreateDirectory_Cant, PublishLocation, e.Error == null ? string.Empty : e.Error.Message));
            }
            else {
                startTest();
            }
        }

        private void startTest() {
            // The status now shows the public location, which the test reads through with the
            // stored credentials.
            this.txtStatus.Text = PublicLocation;
            mManager.TestPublicUrlAsync(PublicLocation, PublicLocationCredentials);
        }

        private void manager_TestPublicUrlCompleted(object sender, TestPublicUrlCompletedEventArgs e) {
            // Both authorization exception types get the credentials message, pointing the user at
            // PublicLocationCredentials rather than at the location itself.
            if(e.Error is AuthorizationException || e.Error is ReadTestFileAuthorizationException) {
                finish(string.Format(CultureInfo.CurrentCulture, Properties.Resources.TestPublicUrl_Creds, e.Error.Message));
            }
            else if(e.Error != null) {
                finish(string.Format(CultureInfo.CurrentCulture, Properties.Resources.TestPublicUrl_Failed, e.Error.Message));
            }
            else {
                // With no error, Result chooses between the verified text and the text for a test
                // file that read back different.
                finish(e.Result ? Properties.Resources.TestPublicUrl_Verified : Properties.Resources.TestPublicUrl_Different);
            }
        }

        /// <summary>
        /// Shared last step of every path; it leaves the visibility of the Create button as it is.
        /// </summary>
        private void finish(string message) {
            this.txtStatus.Text = message;
            this.busy.Visibility = Visibility.Hidden;
        }
    }
}
