/*
 * Code-behind for a setup dialog that collects a public update URL, a publish URL, optional
 * credentials for the public URL, an application name, and versioning and elevation choices, and
 * exposes them as read-only properties after the dialog returns true. Typing a public URL mirrors
 * it into the publish URL while the two still share a prefix, enables verification only when both
 * parse as absolute URIs, and enables Setup when both are non-empty. The verify button opens
 * CreateVerifyPublishLocation with the window's application id, the same Guid that ApplicationId
 * returns.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    using System;
    using System.Drawing;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Converters;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

    internal partial class NewProjectSetupWindow {
        /// <summary>
        /// The default value comes from osIsAtLeastVista, run once when the static field is
        /// initialized, so every window shares the same answer.
        /// </summary>
        public static readonly DependencyProperty OsIsAtLeastVistaProperty = DependencyProperty.Register(
            "OsIsAtLeastVista", typeof(bool), typeof(NewProjectSetupWindow), new PropertyMetadata(osIsAtLeastVista()));

        /// <summary>
        /// Created once per window; both the verification dialog and ApplicationId use this same
        /// value.
        /// </summary>
        private Guid mAppId = Guid.NewGuid();

        public NewProjectSetupWindow() {
            this.InitializeComponent();

            // Durations are in milliseconds: 45 seconds for the update location tip and 30 seconds
            // for the other two.
            ToolTipService.SetShowDuration(this.infoUpdateLocation, 45000);
            ToolTipService.SetShowDuration(this.infoVersioning, 30000);
            ToolTipService.SetShowDuration(this.infoElevation, 30000);

            this.infoUpdateLocation.ToolTip = Properties.Resources.Tooltip_UpdateLocation;
            this.infoVersioning.ToolTip = Properties.Resources.Tooltip_Versioning;
            this.infoElevation.ToolTip = Properties.Resources.Tooltip_Elevation;

            // The system shield icon is converted to a WPF ImageSource by IconConverter; the
            // unused converter arguments are passed as null.
            this.imgUacShield.Source = (System.Windows.Media.ImageSource)new IconConverter().Convert(SystemIcons.Shield, null, null, null);

            // Disable VSX if not run from VS
            if (DTEHelper.GetDTE() == null) {
                this.chkRegisterApp.InputBindings.Clear();
                this.chkRegisterApp.IsChecked = false;
                this.chkRegisterApp.IsEnabled = false;
            }
        }

        public string UpdateLocation {
            get { return this.txtPublicUpdateLocation.Text; }
        }

        public string PublishLocation {
            get { return this.txtPublishUpdateLocation.Text; }
        }

        public string UpdateLocationUsername {
            get { return this.txtPublicUpdateLocationUsername.Text; }
        }

        public string UpdateLocationPassword {
            get { return this.txtPublicUpdateLocationPassword.Password; }
        }

        public string UpdateLocationDomain {
            get { return this.txtPublicUpdateLocationDomain.Text; }
        }

        public string ApplicationName {
            get { return this.txtApplicationName.Text; }
        }

        public bool UseHostAssemblyVersion {
            get { return (bool)this.rdoUseHostAssemblyVersion.IsChecked; }
        }

        public bool RegisterApplication {
            get {
                // A disabled box reports false whatever its checked state, so RegisterApplication
                // is false whenever no DTE was found.
                if (this.chkRegisterApp.IsEnabled) {
                    return (bool)this.chkRegisterApp.IsChecked;
                }

                return false;
            }
        }

        public int ElevationType {
            get {
                // Returns 2 for service, 1 for UAC and 0 otherwise; service wins if both buttons
                // report checked.
                if (this.rdoService.IsChecked == true) {
                    return 2;
                }

                if (this.rdoUAC.IsChecked == true) {
                    return 1;
                }

                return 0;
            }
        }

        public Guid ApplicationId {
            get { return this.mAppId; }
        }

        private bool OsIsAtLeastVista {
            get { return (bool)GetValue(OsIsAtLeastVistaProperty); }
        }

        private void txtPublicUpdateLocation_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if ((string.IsNullOrEmpty(this.txtPublishUpdateLocation.Text))
                || (this.txtPublicUpdateLocation.Text.StartsWith(this.txtPublishUpdateLocation.Text, StringComparison.Ordinal))
                || (this.txtPublishUpdateLocation.Text.StartsWith(this.txtPublicUpdateLocation.Text, StringComparison.Ordinal))) {
                this.txtPublishUpdateLocation.Text = this.txtPublicUpdateLocation.Text;
            }

            // Verification needs both URLs to parse as absolute, while Setup only needs both
            // fields to be non-empty.
            this.btnVerifyPublishLocation.IsEnabled = this.verifyUpdateLocationPaths();
            this.checkValidity();
        }

        private void checkValidity() {
            this.btnSetup.IsEnabled = (!string.IsNullOrEmpty(this.txtPublicUpdateLocation.Text))
                                      && (!string.IsNullOrEmpty(this.txtPublishUpdateLocation.Text));
        }

        private bool verifyUpdateLocationPaths() {
            System.Uri publicUri;
            System.Uri publishUri;

            // A relative entry such as "updates/" fails TryCreate, which keeps the verify button
            // disabled.
            return (System.Uri.TryCreate(this.txtPublicUpdateLocation.Text, UriKind.Absolute, out publicUri))
                   && (System.Uri.TryCreate(this.txtPublishUpdateLocation.Text, UriKind.Absolute, out publishUri));
        }

        private void btnVerifyPublishLocation_Click(object sender, RoutedEventArgs e) {
            var browser = new CreateVerifyPublishLocation(this.mAppId);
            browser.Owner = this;
            browser.PublicLocation = this.txtPublicUpdateLocation.Text;
            // Credentials are passed only when the checkbox is checked; otherwise the verification
            // dialog receives none.
            if (this.chkCredentialsRequired.IsChecked == true) {
                browser.PublicLocationCredentials =
                    new NetworkCredential(this.txtPublicUpdateLocationUsername.Text, this.txtPublicUpdateLocationPassword.Password, this.txtPublicUpdateLocationDomain.Text);
            }

            browser.PublishLocation = this.txtPublishUpdateLocation.Text;
            browser.ShowDialog();
        }

        private void btnSetup_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult to true tells the caller to read the collected values from the
            // properties.
            this.DialogResult = true;
            this.Close();
        }

        private static bool osIsAtLeastVista() {
            // Initialize the OSVERSIONINFOEX structure.
            
            var startupInfo = new NativeMethods.OSVERSIONINFOEX();
            // The size field must hold the structure's marshalled size before the native call can
            // use it.
            startupInfo.dwOSVersionInfoSize = Marshal.SizeOf(startupInfo);
            // Requesting 6.0 with greater-or-equal on major and minor makes the call return true
            // on Windows 6.0 and later.
            startupInfo.dwMajorVersion = 6;
            startupInfo.dwMinorVersion = 0;

            // Initialize the condition mask.
            var dwlConditionMask = default(ulong);
            dwlConditionMask = NativeMethods.VerSetConditionMask(
                dwlConditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION,
                NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);
            dwlConditionMask = NativeMethods.VerSetConditionMask(
                dwlConditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);

            // Only the major and minor fields are named in the type mask, so the other fields of
            // the structure do not take part in the comparison.
            return NativeMethods.VerifyVersionInfo(
                ref startupInfo,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION | NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                dwlConditionMask);
        }
    }
}
