namespace Ralbevio.LannoRex.Update.Controller.Design.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ralbevio.LannoRex.Update.Controller.Design.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The FTP server refused the user name or password..
        /// </summary>
        internal static string AuthorizationException_Ftp {
            get {
                return ResourceManager.GetString("AuthorizationException_Ftp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon ControllerIcon {
            get {
                object obj = ResourceManager.GetObject("ControllerIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web server did not accept the request to open its publishing service (FrontPage Server Extensions)..
        /// </summary>
        internal static string HttpPublish_OpenService {
            get {
                return ResourceManager.GetString("HttpPublish_OpenService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The location is not a valid URL or path..
        /// </summary>
        internal static string InvalidDownloadPath_Format {
            get {
                return ResourceManager.GetString("InvalidDownloadPath_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The location must be an http, https, ftp or file location..
        /// </summary>
        internal static string InvalidDownloadPath_Scheme {
            get {
                return ResourceManager.GetString("InvalidDownloadPath_Scheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another operation is already in progress..
        /// </summary>
        internal static string InvalidOperationException_AsyncInProgress {
            get {
                return ResourceManager.GetString("InvalidOperationException_AsyncInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Update Execution Log Viewer could not be found. Check that LannoRex Update is installed..
        /// </summary>
        internal static string LaunchLogViewer_NotFound {
            get {
                return ResourceManager.GetString("LaunchLogViewer_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Execution Log Viewer.
        /// </summary>
        internal static string LaunchLogViewer_Title {
            get {
                return ResourceManager.GetString("LaunchLogViewer_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Update Execution Log Viewer could not be started..
        /// </summary>
        internal static string LaunchLogViewer_UnknownError {
            get {
                return ResourceManager.GetString("LaunchLogViewer_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Update could not be found. Check that LannoRex Update is installed..
        /// </summary>
        internal static string LaunchMakeUpdate_NotFound {
            get {
                return ResourceManager.GetString("LaunchMakeUpdate_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Update.
        /// </summary>
        internal static string LaunchMakeUpdate_Title {
            get {
                return ResourceManager.GetString("LaunchMakeUpdate_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Update could not be started..
        /// </summary>
        internal static string LaunchMakeUpdate_UnknownError {
            get {
                return ResourceManager.GetString("LaunchMakeUpdate_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This controller is already set up for an application. Set it up again for a new application?.
        /// </summary>
        internal static string NewSetup_AlreadySetup {
            get {
                return ResourceManager.GetString("NewSetup_AlreadySetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Update Setup.
        /// </summary>
        internal static string NewSetup_AlreadySetup_Title {
            get {
                return ResourceManager.GetString("NewSetup_AlreadySetup_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        internal static string NewSetup_DirectorTemplate {
            get {
                return ResourceManager.GetString("NewSetup_DirectorTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update project could not be saved: {0}.
        /// </summary>
        internal static string NewSetup_Error {
            get {
                return ResourceManager.GetString("NewSetup_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LannoRex Update Project (*.aup)|*.aup.
        /// </summary>
        internal static string NewSetup_SaveDialogFilter {
            get {
                return ResourceManager.GetString("NewSetup_SaveDialogFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save LannoRex Update Project.
        /// </summary>
        internal static string NewSetup_SaveDialogTitle {
            get {
                return ResourceManager.GetString("NewSetup_SaveDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New update setup.
        /// </summary>
        internal static string NewSetup_TransactionDescription {
            get {
                return ResourceManager.GetString("NewSetup_TransactionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The designer could not be reached, so the settings were not pasted..
        /// </summary>
        internal static string PasteProjectSettings_Error_CannotAccessDesigner {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Error_CannotAccessDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The clipboard could not be read..
        /// </summary>
        internal static string PasteProjectSettings_Error_ClipboardFailed {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Error_ClipboardFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The clipboard holds no project settings. In Make Update, copy the controller settings of a project first..
        /// </summary>
        internal static string PasteProjectSettings_Error_NoSettingsOnClipboard {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Error_NoSettingsOnClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project settings were pasted into the controller..
        /// </summary>
        internal static string PasteProjectSettings_Success {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste Project Settings.
        /// </summary>
        internal static string PasteProjectSettings_Title {
            get {
                return ResourceManager.GetString("PasteProjectSettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste project settings.
        /// </summary>
        internal static string PasteProjectSettings_TransactionDescription {
            get {
                return ResourceManager.GetString("PasteProjectSettings_TransactionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LannoRex Update publish location test file..
        /// </summary>
        internal static string PublishFolderTestContents {
            get {
                return ResourceManager.GetString("PublishFolderTestContents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are not allowed to read the test file from the public location..
        /// </summary>
        internal static string ReadTestFile_File {
            get {
                return ResourceManager.GetString("ReadTestFile_File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The FTP server refused the user name or password for the public location..
        /// </summary>
        internal static string ReadTestFile_Ftp {
            get {
                return ResourceManager.GetString("ReadTestFile_Ftp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web server refused the user name or password for the public location..
        /// </summary>
        internal static string ReadTestFile_Http {
            get {
                return ResourceManager.GetString("ReadTestFile_Http", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This application is already registered with the elevation service..
        /// </summary>
        internal static string RegUtility_AlreadyRegisteredError {
            get {
                return ResourceManager.GetString("RegUtility_AlreadyRegisteredError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Elevation Service Registration Utility could not be found. Check that LannoRex Update is installed..
        /// </summary>
        internal static string RegUtility_NotFound {
            get {
                return ResourceManager.GetString("RegUtility_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation Service Registration Utility.
        /// </summary>
        internal static string RegUtility_Title {
            get {
                return ResourceManager.GetString("RegUtility_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Elevation Service Registration Utility reported an error..
        /// </summary>
        internal static string RegUtility_UnknownError {
            get {
                return ResourceManager.GetString("RegUtility_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to How the update gets the rights to change the application folder: no elevation, a UAC prompt, or the LannoRex elevation service (the application is registered with the service)..
        /// </summary>
        internal static string ToolTip_Elevation {
            get {
                return ResourceManager.GetString("ToolTip_Elevation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The public location is where the application looks for updates (a web, FTP or folder address). The publish location is where Make Update writes them; it can differ, for example a share behind the web address..
        /// </summary>
        internal static string ToolTip_UpdateLocation {
            get {
                return ResourceManager.GetString("ToolTip_UpdateLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use the host assembly version: the controller and the update project take the version of the built application. Manual: you set the version yourself..
        /// </summary>
        internal static string ToolTip_Versioning {
            get {
                return ResourceManager.GetString("ToolTip_Versioning", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to The publish location could not be checked: {0}.
        /// </summary>
        internal static string CheckUrl_Failed {
            get {
                return ResourceManager.GetString("CheckUrl_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The publish location {0} could not be created. {1}.
        /// </summary>
        internal static string CreateDirectory_Cant {
            get {
                return ResourceManager.GetString("CreateDirectory_Cant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The publish location {0} does not exist yet. Create it now?.
        /// </summary>
        internal static string CreateDirectory_Prompt {
            get {
                return ResourceManager.GetString("CreateDirectory_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verify Publish Location.
        /// </summary>
        internal static string CreateDirectory_Prompt_Title {
            get {
                return ResourceManager.GetString("CreateDirectory_Prompt_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The public location refused the credentials: {0}.
        /// </summary>
        internal static string TestPublicUrl_Creds {
            get {
                return ResourceManager.GetString("TestPublicUrl_Creds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The publish location works, but a file written there could not be read back through the public location. Check that both name the same folder..
        /// </summary>
        internal static string TestPublicUrl_Different {
            get {
                return ResourceManager.GetString("TestPublicUrl_Different", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The public location could not be tested: {0}.
        /// </summary>
        internal static string TestPublicUrl_Failed {
            get {
                return ResourceManager.GetString("TestPublicUrl_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The publish location works, and files written there can be read through the public location..
        /// </summary>
        internal static string TestPublicUrl_Verified {
            get {
                return ResourceManager.GetString("TestPublicUrl_Verified", resourceCulture);
            }
        }
    }
}
