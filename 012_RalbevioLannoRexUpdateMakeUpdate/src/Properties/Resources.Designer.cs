namespace Ralbevio.LannoRex.Update.MakeUpdate.Properties
{
    internal partial class Resources {

        internal static string ComparedFolderAction_Log_ExpansionInFolder_ComparedFolderAction {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_ExpansionInFolder_ComparedFolderAction", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_ExpansionInFolder_DeleteFilesAction {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_ExpansionInFolder_DeleteFilesAction", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_ExpansionInFolder_FolderAction {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_ExpansionInFolder_FolderAction", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_FoundDynamicExpressions {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_FoundDynamicExpressions", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_NoTargets {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_NoTargets", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_PatchFileActionWarning {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_PatchFileActionWarning", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_PreviewComplete {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_PreviewComplete", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_PreviewFailed {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_PreviewFailed", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_PreviewStarting {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_PreviewStarting", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_Skipped_AddedInUpdate {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_Skipped_AddedInUpdate", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_Skipped_AddedInUpdate_Preview {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_Skipped_AddedInUpdate_Preview", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_Skipped_BaseUpToDate {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_Skipped_BaseUpToDate", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_Skipped_BaseUpToDate_Preview {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_Skipped_BaseUpToDate_Preview", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_Start {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_Start", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_Log_XmlActionWarning {
            get {
                return ResourceManager.GetString("ComparedFolderAction_Log_XmlActionWarning", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_UIDescription {
            get {
                return ResourceManager.GetString("ComparedFolderAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string ComparedFolderAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ComparedFolderAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_BaseFolderNotFound {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_BaseFolderNotFound", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_Error_InvalidCharacterInFilter {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_Error_InvalidCharacterInFilter", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_InvalidBasePathCharacters {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_InvalidBasePathCharacters", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_InvalidComparePathCharacters {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_InvalidComparePathCharacters", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_InvalidTargetPathCharacters {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_InvalidTargetPathCharacters", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_Log_ComparisonModeExact {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_Log_ComparisonModeExact", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_Log_ComparisonModeFormat {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_Log_ComparisonModeFormat", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_Log_ComparisonModeModifiedTime {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_Log_ComparisonModeModifiedTime", resourceCulture);
            }
        }
        
        internal static string ComparedFolderActionBuilder_NoBaseVersion {
            get {
                return ResourceManager.GetString("ComparedFolderActionBuilder_NoBaseVersion", resourceCulture);
            }
        }
        
        internal static string CopyFolderContentsAction_UIDescription {
            get {
                return ResourceManager.GetString("CopyFolderContentsAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string CopyFolderContentsAction_UIDisplayText {
            get {
                return ResourceManager.GetString("CopyFolderContentsAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string CopyFolderContentsActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("CopyFolderContentsActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string CopyFolderContentsActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("CopyFolderContentsActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        internal static string CopyFolderContentsActionBuilder_Log {
            get {
                return ResourceManager.GetString("CopyFolderContentsActionBuilder_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CopyFolderContentsActionIcon {
            get {
                object obj = ResourceManager.GetObject("CopyFolderContentsActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CreateFileShortcutAction {
            get {
                object obj = ResourceManager.GetObject("CreateFileShortcutAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CreateFileShortcutAction_UIDescription {
            get {
                return ResourceManager.GetString("CreateFileShortcutAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutAction_UIDisplayText {
            get {
                return ResourceManager.GetString("CreateFileShortcutAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Error_IconSourceMustBeFile {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Error_IconSourceMustBeFile", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Error_LocationRequired {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Error_LocationRequired", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Error_TargetRequired {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Error_TargetRequired", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_ArgumentsFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_ArgumentsFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_DescriptionFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_DescriptionFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_ExistingShortcutFoundBehaviorFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_ExistingShortcutFoundBehaviorFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_IconSourceFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_IconSourceFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_InitialStateFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_InitialStateFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_ShortcutLocationFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_ShortcutLocationFormat", resourceCulture);
            }
        }
        
        internal static string CreateFileShortcutActionBuilder_Log_WorkingDirectoryFormat {
            get {
                return ResourceManager.GetString("CreateFileShortcutActionBuilder_Log_WorkingDirectoryFormat", resourceCulture);
            }
        }
        
        internal static string CreateFolderAction_UIDescription {
            get {
                return ResourceManager.GetString("CreateFolderAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string CreateFolderAction_UIDisplayText {
            get {
                return ResourceManager.GetString("CreateFolderAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string CreateFolderActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("CreateFolderActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string CreateFolderActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("CreateFolderActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CreateFolderActionIcon {
            get {
                object obj = ResourceManager.GetObject("CreateFolderActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CreateRegistryKeyAction_UIDescription {
            get {
                return ResourceManager.GetString("CreateRegistryKeyAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string CreateRegistryKeyAction_UIDisplayText {
            get {
                return ResourceManager.GetString("CreateRegistryKeyAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string CreateRegistryKeyActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("CreateRegistryKeyActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string CreateRegistryKeyActionBuilder_KeyRequired {
            get {
                return ResourceManager.GetString("CreateRegistryKeyActionBuilder_KeyRequired", resourceCulture);
            }
        }
        
        internal static string CreateRegistryKeyActionBuilder_KeyRequiredAfterRoot {
            get {
                return ResourceManager.GetString("CreateRegistryKeyActionBuilder_KeyRequiredAfterRoot", resourceCulture);
            }
        }
        
        internal static string DataActionBuilder_Log_TimeoutFormat {
            get {
                return ResourceManager.GetString("DataActionBuilder_Log_TimeoutFormat", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_AppSettingsConfigSection_CS {
            get {
                return ResourceManager.GetString("DataConnectionSource_AppSettingsConfigSection_CS", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_AppSettingsConfigSection_DP {
            get {
                return ResourceManager.GetString("DataConnectionSource_AppSettingsConfigSection_DP", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_ConnectionStringConfigSection_CS {
            get {
                return ResourceManager.GetString("DataConnectionSource_ConnectionStringConfigSection_CS", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_ConnectionStringConfigSection_DP {
            get {
                return ResourceManager.GetString("DataConnectionSource_ConnectionStringConfigSection_DP", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_Direct_CS {
            get {
                return ResourceManager.GetString("DataConnectionSource_Direct_CS", resourceCulture);
            }
        }
        
        internal static string DataConnectionSource_Direct_DP {
            get {
                return ResourceManager.GetString("DataConnectionSource_Direct_DP", resourceCulture);
            }
        }
        
        internal static string DataReadFailureAction_AbortUpdate {
            get {
                return ResourceManager.GetString("DataReadFailureAction_AbortUpdate", resourceCulture);
            }
        }
        
        internal static string DataReadFailureAction_UseDefaultValue {
            get {
                return ResourceManager.GetString("DataReadFailureAction_UseDefaultValue", resourceCulture);
            }
        }
        
        internal static string DbType_AnsiString {
            get {
                return ResourceManager.GetString("DbType_AnsiString", resourceCulture);
            }
        }
        
        internal static string DbType_AnsiStringFixedLength {
            get {
                return ResourceManager.GetString("DbType_AnsiStringFixedLength", resourceCulture);
            }
        }
        
        internal static string DbType_Binary {
            get {
                return ResourceManager.GetString("DbType_Binary", resourceCulture);
            }
        }
        
        internal static string DbType_Boolean {
            get {
                return ResourceManager.GetString("DbType_Boolean", resourceCulture);
            }
        }
        
        internal static string DbType_Byte {
            get {
                return ResourceManager.GetString("DbType_Byte", resourceCulture);
            }
        }
        
        internal static string DbType_Currency {
            get {
                return ResourceManager.GetString("DbType_Currency", resourceCulture);
            }
        }
        
        internal static string DbType_Date {
            get {
                return ResourceManager.GetString("DbType_Date", resourceCulture);
            }
        }
        
        internal static string DbType_DateTime {
            get {
                return ResourceManager.GetString("DbType_DateTime", resourceCulture);
            }
        }
        
        internal static string DbType_Decimal {
            get {
                return ResourceManager.GetString("DbType_Decimal", resourceCulture);
            }
        }
        
        internal static string DbType_Double {
            get {
                return ResourceManager.GetString("DbType_Double", resourceCulture);
            }
        }
        
        internal static string DbType_Guid {
            get {
                return ResourceManager.GetString("DbType_Guid", resourceCulture);
            }
        }
        
        internal static string DbType_Int16 {
            get {
                return ResourceManager.GetString("DbType_Int16", resourceCulture);
            }
        }
        
        internal static string DbType_Int32 {
            get {
                return ResourceManager.GetString("DbType_Int32", resourceCulture);
            }
        }
        
        internal static string DbType_Int64 {
            get {
                return ResourceManager.GetString("DbType_Int64", resourceCulture);
            }
        }
        
        internal static string DbType_Object {
            get {
                return ResourceManager.GetString("DbType_Object", resourceCulture);
            }
        }
        
        internal static string DbType_SByte {
            get {
                return ResourceManager.GetString("DbType_SByte", resourceCulture);
            }
        }
        
        internal static string DbType_Single {
            get {
                return ResourceManager.GetString("DbType_Single", resourceCulture);
            }
        }
        
        internal static string DbType_String {
            get {
                return ResourceManager.GetString("DbType_String", resourceCulture);
            }
        }
        
        internal static string DbType_StringFixedLength {
            get {
                return ResourceManager.GetString("DbType_StringFixedLength", resourceCulture);
            }
        }
        
        internal static string DbType_Time {
            get {
                return ResourceManager.GetString("DbType_Time", resourceCulture);
            }
        }
        
        internal static string DbType_UInt16 {
            get {
                return ResourceManager.GetString("DbType_UInt16", resourceCulture);
            }
        }
        
        internal static string DbType_UInt32 {
            get {
                return ResourceManager.GetString("DbType_UInt32", resourceCulture);
            }
        }
        
        internal static string DbType_UInt64 {
            get {
                return ResourceManager.GetString("DbType_UInt64", resourceCulture);
            }
        }
        
        internal static string DbType_VarNumeric {
            get {
                return ResourceManager.GetString("DbType_VarNumeric", resourceCulture);
            }
        }
        
        internal static string DbType_Xml {
            get {
                return ResourceManager.GetString("DbType_Xml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap delete_16 {
            get {
                object obj = ResourceManager.GetObject("delete_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DeleteFilesAction_UIDescription {
            get {
                return ResourceManager.GetString("DeleteFilesAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string DeleteFilesAction_UIDisplayText {
            get {
                return ResourceManager.GetString("DeleteFilesAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_DuplicateFiles {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_DuplicateFiles", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_FileListSeparator {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_FileListSeparator", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_InvalidFileNameCharacters {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_InvalidFileNameCharacters", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_InvalidTargetPathCharacters {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_InvalidTargetPathCharacters", resourceCulture);
            }
        }
        
        internal static string DeleteFilesActionBuilder_Log_FileCountFormat {
            get {
                return ResourceManager.GetString("DeleteFilesActionBuilder_Log_FileCountFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteFilesActionIcon {
            get {
                object obj = ResourceManager.GetObject("DeleteFilesActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DeleteFolderAction_UIDescription {
            get {
                return ResourceManager.GetString("DeleteFolderAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string DeleteFolderAction_UIDisplayText {
            get {
                return ResourceManager.GetString("DeleteFolderAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteFolderActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("DeleteFolderActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        internal static string DeleteFolderActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("DeleteFolderActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteFolderActionIcon {
            get {
                object obj = ResourceManager.GetObject("DeleteFolderActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteRegistryKey {
            get {
                object obj = ResourceManager.GetObject("DeleteRegistryKey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DeleteRegistryKeyAction_UIDescription {
            get {
                return ResourceManager.GetString("DeleteRegistryKeyAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryKeyAction_UIDisplayText {
            get {
                return ResourceManager.GetString("DeleteRegistryKeyAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryKeyActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("DeleteRegistryKeyActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryKeyActionBuilder_KeyRequired {
            get {
                return ResourceManager.GetString("DeleteRegistryKeyActionBuilder_KeyRequired", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryKeyActionBuilder_KeyRequiredAfterRoot {
            get {
                return ResourceManager.GetString("DeleteRegistryKeyActionBuilder_KeyRequiredAfterRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteRegistryValues {
            get {
                object obj = ResourceManager.GetObject("DeleteRegistryValues", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DeleteRegistryValues_Validation_DefaultNotAllowed {
            get {
                return ResourceManager.GetString("DeleteRegistryValues_Validation_DefaultNotAllowed", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryValuesAction_UIDescription {
            get {
                return ResourceManager.GetString("DeleteRegistryValuesAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryValuesAction_UIDisplayText {
            get {
                return ResourceManager.GetString("DeleteRegistryValuesAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryValuesActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("DeleteRegistryValuesActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteRegistryValuesActionBuilder_Log_ValueCountFormat {
            get {
                return ResourceManager.GetString("DeleteRegistryValuesActionBuilder_Log_ValueCountFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteXmlNode {
            get {
                object obj = ResourceManager.GetObject("DeleteXmlNode", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DeleteXmlNode_MultiNodeBehavior_Abort {
            get {
                return ResourceManager.GetString("DeleteXmlNode_MultiNodeBehavior_Abort", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNode_MultiNodeBehavior_ActOnAll {
            get {
                return ResourceManager.GetString("DeleteXmlNode_MultiNodeBehavior_ActOnAll", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNode_MultiNodeBehavior_ActOnFirst {
            get {
                return ResourceManager.GetString("DeleteXmlNode_MultiNodeBehavior_ActOnFirst", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNode_MultiNodeBehavior_ActOnLast {
            get {
                return ResourceManager.GetString("DeleteXmlNode_MultiNodeBehavior_ActOnLast", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNode_MultiNodeBehavior_SkipAll {
            get {
                return ResourceManager.GetString("DeleteXmlNode_MultiNodeBehavior_SkipAll", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNodeActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("DeleteXmlNodeActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNodeActionPaletteItem_UIDescription {
            get {
                return ResourceManager.GetString("DeleteXmlNodeActionPaletteItem_UIDescription", resourceCulture);
            }
        }
        
        internal static string DeleteXmlNodeActionPaletteItem_UIDisplayText {
            get {
                return ResourceManager.GetString("DeleteXmlNodeActionPaletteItem_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DirectorAction_AddTarget {
            get {
                return ResourceManager.GetString("DirectorAction_AddTarget", resourceCulture);
            }
        }
        
        internal static string DirectorAction_ChangeCustomData {
            get {
                return ResourceManager.GetString("DirectorAction_ChangeCustomData", resourceCulture);
            }
        }
        
        internal static string DirectorAction_ChangeSummaryText {
            get {
                return ResourceManager.GetString("DirectorAction_ChangeSummaryText", resourceCulture);
            }
        }
        
        internal static string DirectorAction_ChangeTranslatedSummaryText {
            get {
                return ResourceManager.GetString("DirectorAction_ChangeTranslatedSummaryText", resourceCulture);
            }
        }
        
        internal static string DirectorAction_ClearTargets {
            get {
                return ResourceManager.GetString("DirectorAction_ClearTargets", resourceCulture);
            }
        }
        
        internal static string DirectorAction_RemoveTarget {
            get {
                return ResourceManager.GetString("DirectorAction_RemoveTarget", resourceCulture);
            }
        }
        
        internal static string DirectorAction_RemoveUpdate {
            get {
                return ResourceManager.GetString("DirectorAction_RemoveUpdate", resourceCulture);
            }
        }
        
        internal static string DirectorAction_SetIsTestFalse {
            get {
                return ResourceManager.GetString("DirectorAction_SetIsTestFalse", resourceCulture);
            }
        }
        
        internal static string DirectorAction_SetIsTestTrue {
            get {
                return ResourceManager.GetString("DirectorAction_SetIsTestTrue", resourceCulture);
            }
        }
        
        internal static string DirectorFile {
            get {
                return ResourceManager.GetString("DirectorFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap doc_search_16 {
            get {
                object obj = ResourceManager.GetObject("doc_search_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DownloadDirectoryTask_LeavingGlobalDataNonInteractive {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_LeavingGlobalDataNonInteractive", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_CannotReadDirectoryFormat {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_CannotReadDirectoryFormat", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_CreatingDirectory {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_CreatingDirectory", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_DirectoryGlobalDataOutOfDate {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_DirectoryGlobalDataOutOfDate", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_LoginRequiredFormat {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_LoginRequiredFormat", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_NoDirectoryFound {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_NoDirectoryFound", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_NotUpdatingGlobalData {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_NotUpdatingGlobalData", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_OtherProjectDirectoryFound {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_OtherProjectDirectoryFound", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_ReadingDirectory {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_ReadingDirectory", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Log_UpdatingGlobalData {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Log_UpdatingGlobalData", resourceCulture);
            }
        }
        
        internal static string DownloadDirectoryTask_Title {
            get {
                return ResourceManager.GetString("DownloadDirectoryTask_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DynamicAction {
            get {
                object obj = ResourceManager.GetObject("DynamicAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DynamicAction_UIDescription {
            get {
                return ResourceManager.GetString("DynamicAction_UIDescription", resourceCulture);
            }
        }
        
        internal static string DynamicAction_UIDisplayText {
            get {
                return ResourceManager.GetString("DynamicAction_UIDisplayText", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Error_DuplicateClassNameFormat {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Error_DuplicateClassNameFormat", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Error_InvalidActionClass {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Error_InvalidActionClass", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Error_MultipleActionClasses {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Error_MultipleActionClasses", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Error_NoClassDefined {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Error_NoClassDefined", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Error_SyntaxErrorFormat {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Error_SyntaxErrorFormat", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Preview_ErrorFormat {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Preview_ErrorFormat", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Preview_Failed {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Preview_Failed", resourceCulture);
            }
        }
        
        internal static string DynamicActionBuilder_Preview_NoProject {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Preview_NoProject", resourceCulture);
            }
        }
    }
}
