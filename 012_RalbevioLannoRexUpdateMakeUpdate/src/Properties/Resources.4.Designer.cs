namespace Ralbevio.LannoRex.Update.MakeUpdate.Properties {
    internal partial class Resources {
        
        internal static string ReplaceFilesOnRestartAction_UIDescription {
            get {
                return ResourceManager.GetString("ReplaceFilesOnRestartAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string ReplaceFilesOnRestartAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ReplaceFilesOnRestartAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        internal static string ReplaceFilesOnRestartActionBuilder_Log_SuppressingRestart {
            get {
                return ResourceManager.GetString("ReplaceFilesOnRestartActionBuilder_Log_SuppressingRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReplaceFilesOnRestartActionIcon {
            get {
                object obj = ResourceManager.GetObject("ReplaceFilesOnRestartActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReplacePublicKey {
            get {
                object obj = ResourceManager.GetObject("ReplacePublicKey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ReplacePublicKeyAction_UIDescription {
            get {
                return ResourceManager.GetString("ReplacePublicKeyAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string ReplacePublicKeyAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ReplacePublicKeyAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string ReplacePublicKeyActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ReplacePublicKeyActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string ReplacePublicKeyActionBuilder_Log_NewKeyFormat {
            get {
                return ResourceManager.GetString("ReplacePublicKeyActionBuilder_Log_NewKeyFormat", resourceCulture);
            }
        }
        
        internal static string ReplacePublicKeyActionBuilder_NoKey {
            get {
                return ResourceManager.GetString("ReplacePublicKeyActionBuilder_NoKey", resourceCulture);
            }
        }
        
        internal static string RestartWindowsAction_UIDescription {
            get {
                return ResourceManager.GetString("RestartWindowsAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string RestartWindowsAction_UIDisplayText {
            get {
                return ResourceManager.GetString("RestartWindowsAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string RestartWindowsActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("RestartWindowsActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string RestartWindowsActionBuilder_Log_AbortIfFailedFormat {
            get {
                return ResourceManager.GetString("RestartWindowsActionBuilder_Log_AbortIfFailedFormat", resourceCulture);
            }
        }
        
        internal static string RestartWindowsActionBuilder_Log_PromptUserHeader {
            get {
                return ResourceManager.GetString("RestartWindowsActionBuilder_Log_PromptUserHeader", resourceCulture);
            }
        }
        
        internal static string RestartWindowsActionBuilder_PromptWithoutMessage {
            get {
                return ResourceManager.GetString("RestartWindowsActionBuilder_PromptWithoutMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RestartWindowsActionIcon {
            get {
                object obj = ResourceManager.GetObject("RestartWindowsActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RunActionListAction {
            get {
                object obj = ResourceManager.GetObject("RunActionListAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string RunActionListAction_UIDescription {
            get {
                return ResourceManager.GetString("RunActionListAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string RunActionListAction_UIDisplayText {
            get {
                return ResourceManager.GetString("RunActionListAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string RunActionListActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("RunActionListActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string RunActionListActionBuilder_Error_BadListNameFormat {
            get {
                return ResourceManager.GetString("RunActionListActionBuilder_Error_BadListNameFormat", resourceCulture);
            }
        }
        
        internal static string RunActionListActionBuilder_Error_ListNameMissing {
            get {
                return ResourceManager.GetString("RunActionListActionBuilder_Error_ListNameMissing", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Error_NonZeroExitCode {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Error_NonZeroExitCode", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Log_ExecutedFormat {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Log_ExecutedFormat", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Log_Executing {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Log_Executing", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Log_Expanding {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Log_Expanding", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Log_FinalScriptHeader {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Log_FinalScriptHeader", resourceCulture);
            }
        }
        
        internal static string RunBuildScriptTask_Log_SavingProject {
            get {
                return ResourceManager.GetString("RunBuildScriptTask_Log_SavingProject", resourceCulture);
            }
        }
        
        internal static string RunCommandLineAction_UIDescription {
            get {
                return ResourceManager.GetString("RunCommandLineAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string RunCommandLineAction_UIDisplayText {
            get {
                return ResourceManager.GetString("RunCommandLineAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_Log_ExitCode_AbortIfNonZero {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_Log_ExitCode_AbortIfNonZero", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_Log_ExitCode_Ignore {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_Log_ExitCode_Ignore", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_Log_ExitCode_StoreFormat {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_Log_ExitCode_StoreFormat", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_Log_ExitCodeHeader {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_Log_ExitCodeHeader", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_MissingExitCodePropertyName {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_MissingExitCodePropertyName", resourceCulture);
            }
        }
        
        internal static string RunCommandLineActionBuilder_NoCommandLine {
            get {
                return ResourceManager.GetString("RunCommandLineActionBuilder_NoCommandLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RunCommandLineActionIcon {
            get {
                object obj = ResourceManager.GetObject("RunCommandLineActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string RunPostBuildScriptTask_Name {
            get {
                return ResourceManager.GetString("RunPostBuildScriptTask_Name", resourceCulture);
            }
        }
        
        internal static string RunPreBuildScriptTask_Name {
            get {
                return ResourceManager.GetString("RunPreBuildScriptTask_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SearchServicesByAssemblyName {
            get {
                object obj = ResourceManager.GetObject("SearchServicesByAssemblyName", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SearchServicesByServiceName {
            get {
                object obj = ResourceManager.GetObject("SearchServicesByServiceName", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ServiceActionBuilder_Log_TimeoutActionFormat {
            get {
                return ResourceManager.GetString("ServiceActionBuilder_Log_TimeoutActionFormat", resourceCulture);
            }
        }
        
        internal static string ServiceActionBuilder_Log_TimeoutFormat {
            get {
                return ResourceManager.GetString("ServiceActionBuilder_Log_TimeoutFormat", resourceCulture);
            }
        }
        
        internal static string ServiceActionBuilder_NoService {
            get {
                return ResourceManager.GetString("ServiceActionBuilder_NoService", resourceCulture);
            }
        }
        
        internal static string ServiceTimeout_Abort {
            get {
                return ResourceManager.GetString("ServiceTimeout_Abort", resourceCulture);
            }
        }
        
        internal static string ServiceTimeout_Continue {
            get {
                return ResourceManager.GetString("ServiceTimeout_Continue", resourceCulture);
            }
        }
        
        internal static string SetProjectUpdateTargetTask_AllVersions {
            get {
                return ResourceManager.GetString("SetProjectUpdateTargetTask_AllVersions", resourceCulture);
            }
        }
        
        internal static string SetProjectUpdateTargetTask_NameFormat {
            get {
                return ResourceManager.GetString("SetProjectUpdateTargetTask_NameFormat", resourceCulture);
            }
        }
        
        internal static string SetProjectUpdateTargetTask_VersionFormat {
            get {
                return ResourceManager.GetString("SetProjectUpdateTargetTask_VersionFormat", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesAction_UIDescription {
            get {
                return ResourceManager.GetString("SetRegistryValuesAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SetRegistryValuesAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("SetRegistryValuesActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesActionBuilder_Log_ValueNameHeaderFormat {
            get {
                return ResourceManager.GetString("SetRegistryValuesActionBuilder_Log_ValueNameHeaderFormat", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesActionBuilder_Log_ValuesHeaderFormat {
            get {
                return ResourceManager.GetString("SetRegistryValuesActionBuilder_Log_ValuesHeaderFormat", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesActionBuilder_Log_ValueTypeFormat {
            get {
                return ResourceManager.GetString("SetRegistryValuesActionBuilder_Log_ValueTypeFormat", resourceCulture);
            }
        }
        
        internal static string SetRegistryValuesActionBuilder_Log_ValueValueFormat {
            get {
                return ResourceManager.GetString("SetRegistryValuesActionBuilder_Log_ValueValueFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SetSharedProperty {
            get {
                object obj = ResourceManager.GetObject("SetSharedProperty", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SetSharedPropertyAction_UIDescription {
            get {
                return ResourceManager.GetString("SetSharedPropertyAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_ApplicationNameDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_ApplicationNameDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_BlankDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_BlankDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_DirectoryDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_DirectoryDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_Error_SharedPropertyRequired {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_Error_SharedPropertyRequired", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_ProcessorTypeDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_ProcessorTypeDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_PublishDateTimeDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_PublishDateTimeDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_UnknownUpdateVersionDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_UnknownUpdateVersionDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyActionBuilder_UpdateVersionDisplayText {
            get {
                return ResourceManager.GetString("SetSharedPropertyActionBuilder_UpdateVersionDisplayText", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_ApplicationName {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_ApplicationName", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_Blank {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_Blank", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_Directory {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_Directory", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_Number {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_Number", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_ProcessorType {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_ProcessorType", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_PublishDateTime {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_PublishDateTime", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_Text {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_Text", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_TextList {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_TextList", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_Unknown {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_Unknown", resourceCulture);
            }
        }
        
        internal static string SetSharedPropertyValueType_UpdateVersion {
            get {
                return ResourceManager.GetString("SetSharedPropertyValueType_UpdateVersion", resourceCulture);
            }
        }
        
        internal static string SetTargetToLastPublishedVersionTask_Name {
            get {
                return ResourceManager.GetString("SetTargetToLastPublishedVersionTask_Name", resourceCulture);
            }
        }
        
        internal static string SetUpdateVersionInnerTask_Log_SetFormat {
            get {
                return ResourceManager.GetString("SetUpdateVersionInnerTask_Log_SetFormat", resourceCulture);
            }
        }
        
        internal static string SetUpdateVersionInnerTask_NameFormat {
            get {
                return ResourceManager.GetString("SetUpdateVersionInnerTask_NameFormat", resourceCulture);
            }
        }
        
        internal static string SetUpdateVersionTask_Log_RetrievedVersion {
            get {
                return ResourceManager.GetString("SetUpdateVersionTask_Log_RetrievedVersion", resourceCulture);
            }
        }
        
        internal static string SetUpdateVersionTask_Name {
            get {
                return ResourceManager.GetString("SetUpdateVersionTask_Name", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeText_MultiNodeBehavior_Abort {
            get {
                return ResourceManager.GetString("SetXmlNodeText_MultiNodeBehavior_Abort", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeText_MultiNodeBehavior_ActOnAll {
            get {
                return ResourceManager.GetString("SetXmlNodeText_MultiNodeBehavior_ActOnAll", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeText_MultiNodeBehavior_ActOnFirst {
            get {
                return ResourceManager.GetString("SetXmlNodeText_MultiNodeBehavior_ActOnFirst", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeText_MultiNodeBehavior_ActOnLast {
            get {
                return ResourceManager.GetString("SetXmlNodeText_MultiNodeBehavior_ActOnLast", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeText_MultiNodeBehavior_SkipAll {
            get {
                return ResourceManager.GetString("SetXmlNodeText_MultiNodeBehavior_SkipAll", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeTextAction_UIDescription {
            get {
                return ResourceManager.GetString("SetXmlNodeTextAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeTextAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SetXmlNodeTextAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SetXmlNodeTextActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("SetXmlNodeTextActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SetXmlValue {
            get {
                object obj = ResourceManager.GetObject("SetXmlValue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ShortcutInitialWindowState_Maximized {
            get {
                return ResourceManager.GetString("ShortcutInitialWindowState_Maximized", resourceCulture);
            }
        }
        
        internal static string ShortcutInitialWindowState_Minimized {
            get {
                return ResourceManager.GetString("ShortcutInitialWindowState_Minimized", resourceCulture);
            }
        }
        
        internal static string ShortcutInitialWindowState_Normal {
            get {
                return ResourceManager.GetString("ShortcutInitialWindowState_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SiteOffline {
            get {
                object obj = ResourceManager.GetObject("SiteOffline", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SiteOffline_Description {
            get {
                return ResourceManager.GetString("SiteOffline_Description", resourceCulture);
            }
        }
        
        internal static string SiteOfflineAction_Category {
            get {
                return ResourceManager.GetString("SiteOfflineAction_Category", resourceCulture);
            }
        }
        
        internal static string SiteOfflineAction_DisplayName {
            get {
                return ResourceManager.GetString("SiteOfflineAction_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SiteOnline {
            get {
                object obj = ResourceManager.GetObject("SiteOnline", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SiteOnline_Category {
            get {
                return ResourceManager.GetString("SiteOnline_Category", resourceCulture);
            }
        }
        
        internal static string SiteOnline_Description {
            get {
                return ResourceManager.GetString("SiteOnline_Description", resourceCulture);
            }
        }
        
        internal static string SiteOnline_DisplayName {
            get {
                return ResourceManager.GetString("SiteOnline_DisplayName", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DaDa {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DaDa", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DeCh {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DeCh", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DeDe {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DeDe", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_ElGr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_ElGr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnAu {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnAu", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnCa {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnCa", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnGb {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnGb", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnUs {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnUs", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnUsGb {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnUsGb", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EsEs {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EsEs", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_FrFr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_FrFr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_ItIt {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_ItIt", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_NlNl {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_NlNl", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_NoNo {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_NoNo", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_PtBr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_PtBr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_PtPt {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_PtPt", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_AddToDictionary {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_AddToDictionary", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_IgnoreAll {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_IgnoreAll", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_RemoveRepeat {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_RemoveRepeat", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Error_ConnectionRequired {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Error_ConnectionRequired", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Error_TransactionOrConnectionRequired {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Error_TransactionOrConnectionRequired", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Error_TransactionRequired {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Error_TransactionRequired", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Log_SharedPropertyName_Connection {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Log_SharedPropertyName_Connection", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Log_SharedPropertyName_Transaction {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Log_SharedPropertyName_Transaction", resourceCulture);
            }
        }
        
        internal static string SqlDbActionBuilder_Log_SharedPropertyName_TransactionOrConnection {
            get {
                return ResourceManager.GetString("SqlDbActionBuilder_Log_SharedPropertyName_TransactionOrConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbBackupDatabaseAction {
            get {
                object obj = ResourceManager.GetObject("SqlDbBackupDatabaseAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SqlDbBackupDatabaseAction_UIDescription {
            get {
                return ResourceManager.GetString("SqlDbBackupDatabaseAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SqlDbBackupDatabaseAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SqlDbBackupDatabaseAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbBackupDatabaseActionBuilder_DisplayText {
            get {
                return ResourceManager.GetString("SqlDbBackupDatabaseActionBuilder_DisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbBackupDatabaseActionBuilder_Error_NoBackupDevice {
            get {
                return ResourceManager.GetString("SqlDbBackupDatabaseActionBuilder_Error_NoBackupDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbBeginTransactionAction {
            get {
                object obj = ResourceManager.GetObject("SqlDbBeginTransactionAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SqlDbBeginTransactionAction_DefaultKey {
            get {
                return ResourceManager.GetString("SqlDbBeginTransactionAction_DefaultKey", resourceCulture);
            }
        }
        
        internal static string SqlDbBeginTransactionAction_UIDescription {
            get {
                return ResourceManager.GetString("SqlDbBeginTransactionAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SqlDbBeginTransactionAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SqlDbBeginTransactionAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbBeginTransactionActionBuilder_DisplayText {
            get {
                return ResourceManager.GetString("SqlDbBeginTransactionActionBuilder_DisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbCloseConnectionAction {
            get {
                object obj = ResourceManager.GetObject("SqlDbCloseConnectionAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SqlDbCloseConnectionAction_UIDescription {
            get {
                return ResourceManager.GetString("SqlDbCloseConnectionAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SqlDbCloseConnectionAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SqlDbCloseConnectionAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbCloseConnectionActionBuilder_DisplayText {
            get {
                return ResourceManager.GetString("SqlDbCloseConnectionActionBuilder_DisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbCommitTransactionAction {
            get {
                object obj = ResourceManager.GetObject("SqlDbCommitTransactionAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SqlDbCommitTransactionAction_UIDescription {
            get {
                return ResourceManager.GetString("SqlDbCommitTransactionAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SqlDbCommitTransactionAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SqlDbCommitTransactionAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbCommitTransactionActionBuilder_DisplayText {
            get {
                return ResourceManager.GetString("SqlDbCommitTransactionActionBuilder_DisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbConnection {
            get {
                object obj = ResourceManager.GetObject("SqlDbConnection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SqlDbOpenConnectionAction {
            get {
                object obj = ResourceManager.GetObject("SqlDbOpenConnectionAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SqlDbOpenConnectionAction_DefaultKey {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionAction_DefaultKey", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionAction_UIDescription {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionAction_UIDisplayText {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionActionBuilder_DisplayText {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionActionBuilder_DisplayText", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionActionBuilder_Error_InvalidSingleUserWait {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionActionBuilder_Error_InvalidSingleUserWait", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_Immediate {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_Immediate", resourceCulture);
            }
        }
        
        internal static string SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_WaitFormat {
            get {
                return ResourceManager.GetString("SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_WaitFormat", resourceCulture);
            }
        }
    }
}
