namespace Ralbevio.LannoRex.Update.Controller.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Ralbevio.LannoRex.Update.Controller.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Settings.
        /// </summary>
        internal static string Category_UpdateSettings {
            get {
                return ResourceManager.GetString("Category_UpdateSettings", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerCheckingLargeError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerCheckingLargeError", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerCheckingSmallError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerCheckingSmallError", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking for updates....
        /// </summary>
        internal static string ControllerDisplay_LongText_Checking {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_Checking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading the update....
        /// </summary>
        internal static string ControllerDisplay_LongText_Downloading {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_Downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update failed. Click to try again..
        /// </summary>
        internal static string ControllerDisplay_LongText_ErrorWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_ErrorWithUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updates are checked in the background..
        /// </summary>
        internal static string ControllerDisplay_LongText_Idle {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_Idle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to check for updates..
        /// </summary>
        internal static string ControllerDisplay_LongText_IdleWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_IdleWithUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application is up to date..
        /// </summary>
        internal static string ControllerDisplay_LongText_NoUpdateAvailable {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_NoUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An update is ready and will be applied..
        /// </summary>
        internal static string ControllerDisplay_LongText_ReadyToApply {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_ReadyToApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An update is ready. Click to apply it..
        /// </summary>
        internal static string ControllerDisplay_LongText_ReadyToApplyWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_ReadyToApplyWithUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Applying the update....
        /// </summary>
        internal static string ControllerDisplay_LongText_Updating {
            get {
                return ResourceManager.GetString("ControllerDisplay_LongText_Updating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking....
        /// </summary>
        internal static string ControllerDisplay_ShortText_Checking {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_Checking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading....
        /// </summary>
        internal static string ControllerDisplay_ShortText_Downloading {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_Downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        internal static string ControllerDisplay_ShortText_ErrorWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_ErrorWithUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Idle.
        /// </summary>
        internal static string ControllerDisplay_ShortText_Idle {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_Idle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check for updates.
        /// </summary>
        internal static string ControllerDisplay_ShortText_IdleWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_IdleWithUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to date.
        /// </summary>
        internal static string ControllerDisplay_ShortText_NoUpdateAvailable {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_NoUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update ready.
        /// </summary>
        internal static string ControllerDisplay_ShortText_ReadyToApply {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_ReadyToApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply update.
        /// </summary>
        internal static string ControllerDisplay_ShortText_ReadyToApplyWithUI {
            get {
                return ResourceManager.GetString("ControllerDisplay_ShortText_ReadyToApplyWithUI", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerDownloadingLargeError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerDownloadingLargeError", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerDownloadingSmallError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerDownloadingSmallError", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerIdleLarge {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerIdleLarge", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerIdleSmall {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerIdleSmall", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string ControllerMenuItem_Cancel {
            get {
                return ResourceManager.GetString("ControllerMenuItem_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check for updates.
        /// </summary>
        internal static string ControllerMenuItem_Check {
            get {
                return ResourceManager.GetString("ControllerMenuItem_Check", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        internal static string ControllerMenuItem_Retry {
            get {
                return ResourceManager.GetString("ControllerMenuItem_Retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update now.
        /// </summary>
        internal static string ControllerMenuItem_Update {
            get {
                return ResourceManager.GetString("ControllerMenuItem_Update", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerNoUpdateAvailableLarge {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerNoUpdateAvailableLarge", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerNoUpdateAvailableSmall {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerNoUpdateAvailableSmall", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerReadyToApplyLarge {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerReadyToApplyLarge", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerReadyToApplyLargeError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerReadyToApplyLargeError", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerReadyToApplySmall {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerReadyToApplySmall", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap ControllerReadyToApplySmallError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ControllerReadyToApplySmallError", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whether updates published as tests are offered..
        /// </summary>
        internal static string Description_EnableTestUpdates {
            get {
                return ResourceManager.GetString("Description_EnableTestUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update controller is already checking, downloading or applying an update..
        /// </summary>
        internal static string Error_Busy {
            get {
                return ResourceManager.GetString("Error_Busy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update controller has been disposed..
        /// </summary>
        internal static string Error_Disposed {
            get {
                return ResourceManager.GetString("Error_Disposed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update location does not hold a valid Director.Xml..
        /// </summary>
        internal static string Error_InvalidDirector {
            get {
                return ResourceManager.GetString("Error_InvalidDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update launcher was not found at {0}..
        /// </summary>
        internal static string Error_LauncherNotFound {
            get {
                return ResourceManager.GetString("Error_LauncherNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No update has been found; check for updates first..
        /// </summary>
        internal static string Error_NoUpdate {
            get {
                return ResourceManager.GetString("Error_NoUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No update location is set..
        /// </summary>
        internal static string Error_NoUpdateLocation {
            get {
                return ResourceManager.GetString("Error_NoUpdateLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update has not been downloaded..
        /// </summary>
        internal static string Error_NotDownloaded {
            get {
                return ResourceManager.GetString("Error_NotDownloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The downloaded update package does not match its signature; it was refused..
        /// </summary>
        internal static string Error_PackageInvalid {
            get {
                return ResourceManager.GetString("Error_PackageInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Director.Xml at the update location belongs to another application..
        /// </summary>
        internal static string Error_WrongApplication {
            get {
                return ResourceManager.GetString("Error_WrongApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} bytes.
        /// </summary>
        internal static string FileSizeFormat_Bytes {
            get {
                return ResourceManager.GetString("FileSizeFormat_Bytes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:0.00} GB.
        /// </summary>
        internal static string FileSizeFormat_GB {
            get {
                return ResourceManager.GetString("FileSizeFormat_GB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:0.0} KB.
        /// </summary>
        internal static string FileSizeFormat_KB {
            get {
                return ResourceManager.GetString("FileSizeFormat_KB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:0.0} MB.
        /// </summary>
        internal static string FileSizeFormat_MB {
            get {
                return ResourceManager.GetString("FileSizeFormat_MB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update failed: {0}.
        /// </summary>
        internal static string Interactive_Failed {
            get {
                return ResourceManager.GetString("Interactive_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application is up to date..
        /// </summary>
        internal static string Interactive_NoUpdate {
            get {
                return ResourceManager.GetString("Interactive_NoUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        internal static string Interactive_Title {
            get {
                return ResourceManager.GetString("Interactive_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version {0} is available. Download and install it now?.
        /// </summary>
        internal static string Interactive_UpdateFound {
            get {
                return ResourceManager.GetString("Interactive_UpdateFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update controller has no setting named {0}..
        /// </summary>
        internal static string PasteProjectSettings_Error_PropertyNotFound {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Error_PropertyNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to apply the update..
        /// </summary>
        internal static string UpdateControl_ToolTip_ClickToApply {
            get {
                return ResourceManager.GetString("UpdateControl_ToolTip_ClickToApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to show the update details..
        /// </summary>
        internal static string UpdateControl_ToolTip_ClickToShowForm {
            get {
                return ResourceManager.GetString("UpdateControl_ToolTip_ClickToShowForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to check for updates..
        /// </summary>
        internal static string UpdateControl_ToolTip_ClickToStart {
            get {
                return ResourceManager.GetString("UpdateControl_ToolTip_ClickToStart", resourceCulture);
            }
        }
    }
}
