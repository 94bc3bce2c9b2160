namespace Ralbevio.LannoRex.Update.MakeUpdate.Properties {
    /// <summary>
    ///   The piece of the strongly-typed resource class from MassFileActionBuilder_FilesCopied to
    ///   RemoveService, between Resources.3.Designer.cs and Resources.4.Designer.cs.
    /// </summary>
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Files copied: {0}.
        /// </summary>
        internal static string MassFileActionBuilder_FilesCopied {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_FilesCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid filter characters..
        /// </summary>
        internal static string MassFileActionBuilder_InvalidFilterCharacters {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_InvalidFilterCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid source and target path characters..
        /// </summary>
        internal static string MassFileActionBuilder_InvalidSourceAndTargetPathCharacters {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_InvalidSourceAndTargetPathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid source path characters..
        /// </summary>
        internal static string MassFileActionBuilder_InvalidSourcePathCharacters {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_InvalidSourcePathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid target path characters..
        /// </summary>
        internal static string MassFileActionBuilder_InvalidTargetPathCharacters {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_InvalidTargetPathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mass file: {0}.
        /// </summary>
        internal static string MassFileActionBuilder_Log {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mask: {0}.
        /// </summary>
        internal static string MassFileActionBuilder_Mask {
            get {
                return ResourceManager.GetString("MassFileActionBuilder_Mask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LannoRex Update.
        /// </summary>
        internal static string MessageBoxCaption {
            get {
                return ResourceManager.GetString("MessageBoxCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Abort.
        /// </summary>
        internal static string MsiFailureBehavior_Abort {
            get {
                return ResourceManager.GetString("MsiFailureBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        internal static string MsiFailureBehavior_Continue {
            get {
                return ResourceManager.GetString("MsiFailureBehavior_Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leave.
        /// </summary>
        internal static string MsiRollbackBehavior_Leave {
            get {
                return ResourceManager.GetString("MsiRollbackBehavior_Leave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uninstall.
        /// </summary>
        internal static string MsiRollbackBehavior_Uninstall {
            get {
                return ResourceManager.GetString("MsiRollbackBehavior_Uninstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] Net40VersionChecker {
            get {
                object obj = ResourceManager.GetObject("Net40VersionChecker", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap new_document_16 {
            get {
                object obj = ResourceManager.GetObject("new_document_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap NewRegistryKey {
            get {
                object obj = ResourceManager.GetObject("NewRegistryKey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output file exists.
        /// </summary>
        internal static string OutputFileExists {
            get {
                return ResourceManager.GetString("OutputFileExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating: {0}.
        /// </summary>
        internal static string PatchFileActionBuilder_Creating_Format {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_Creating_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation finished: {0}, {1}.
        /// </summary>
        internal static string PatchFileActionBuilder_CreationFinished {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_CreationFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch file: {0}.
        /// </summary>
        internal static string PatchFileActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch file (no base file).
        /// </summary>
        internal static string PatchFileActionBuilder_DefaultDisplayTextNoBaseFile {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_DefaultDisplayTextNoBaseFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing base file..
        /// </summary>
        internal static string PatchFileActionBuilder_MissingBaseFile {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_MissingBaseFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing target file..
        /// </summary>
        internal static string PatchFileActionBuilder_MissingTargetFile {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_MissingTargetFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing windows sdk..
        /// </summary>
        internal static string PatchFileActionBuilder_MissingWindowsSdk {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_MissingWindowsSdk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch compression: {0}.
        /// </summary>
        internal static string PatchFileActionBuilder_PatchCompressionFormat {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_PatchCompressionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch file size: {0}.
        /// </summary>
        internal static string PatchFileActionBuilder_PatchFileSizeFormat {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_PatchFileSizeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch short no percent: {0}, {1}.
        /// </summary>
        internal static string PatchFileActionBuilder_PatchShortNoPercent {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_PatchShortNoPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch short with percent: {0}, {1}, {2}.
        /// </summary>
        internal static string PatchFileActionBuilder_PatchShortWithPercent {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_PatchShortWithPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch was larger.
        /// </summary>
        internal static string PatchFileActionBuilder_PatchWasLarger {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_PatchWasLarger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target file size: {0}.
        /// </summary>
        internal static string PatchFileActionBuilder_TargetFileSizeFormat {
            get {
                return ResourceManager.GetString("PatchFileActionBuilder_TargetFileSizeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File missing.
        /// </summary>
        internal static string PatchFileActionEditor_FileMissing {
            get {
                return ResourceManager.GetString("PatchFileActionEditor_FileMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File no version.
        /// </summary>
        internal static string PatchFileActionEditor_FileNoVersion {
            get {
                return ResourceManager.GetString("PatchFileActionEditor_FileNoVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch folder (no sub path): {0}.
        /// </summary>
        internal static string PatchFolderActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch folder (with sub path): {0}, {1}.
        /// </summary>
        internal static string PatchFolderActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files patched and copied: {0}, {1}.
        /// </summary>
        internal static string PatchFolderActionBuilder_FilesPatchedAndCopied {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_FilesPatchedAndCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid base source path characters..
        /// </summary>
        internal static string PatchFolderActionBuilder_InvalidBaseSourcePathCharacters {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_InvalidBaseSourcePathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid target path characters..
        /// </summary>
        internal static string PatchFolderActionBuilder_InvalidTargetPathCharacters {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_InvalidTargetPathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid target source path characters..
        /// </summary>
        internal static string PatchFolderActionBuilder_InvalidTargetSourcePathCharacters {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_InvalidTargetSourcePathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch folder: {0}, {1}.
        /// </summary>
        internal static string PatchFolderActionBuilder_Log {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating patch: {0}.
        /// </summary>
        internal static string PatchFolderActionBuilder_Log_CreatingPatch {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_Log_CreatingPatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Found target file: {0}, {1}.
        /// </summary>
        internal static string PatchFolderActionBuilder_Log_FoundTargetFile {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_Log_FoundTargetFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skipping file.
        /// </summary>
        internal static string PatchFolderActionBuilder_Log_SkippingFile {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_Log_SkippingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skipping patch: {0}.
        /// </summary>
        internal static string PatchFolderActionBuilder_Log_SkippingPatch {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_Log_SkippingPatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing base source path..
        /// </summary>
        internal static string PatchFolderActionBuilder_MissingBaseSourcePath {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_MissingBaseSourcePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing target source path..
        /// </summary>
        internal static string PatchFolderActionBuilder_MissingTargetSourcePath {
            get {
                return ResourceManager.GetString("PatchFolderActionBuilder_MissingTargetSourcePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path does not exist.
        /// </summary>
        internal static string PathDoesNotExist {
            get {
                return ResourceManager.GetString("PathDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path is empty.
        /// </summary>
        internal static string PathIsEmpty {
            get {
                return ResourceManager.GetString("PathIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevent application restart.
        /// </summary>
        internal static string PreventApplicationRestartActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("PreventApplicationRestartActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action list default header.
        /// </summary>
        internal static string Project_ActionListDefaultHeader {
            get {
                return ResourceManager.GetString("Project_ActionListDefaultHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action list header: {0}.
        /// </summary>
        internal static string Project_ActionListHeaderFormat {
            get {
                return ResourceManager.GetString("Project_ActionListHeaderFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actions invalid.
        /// </summary>
        internal static string Project_ActionsInvalid {
            get {
                return ResourceManager.GetString("Project_ActionsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Broken sub rule: {0}.
        /// </summary>
        internal static string Project_BrokenSubRule {
            get {
                return ResourceManager.GetString("Project_BrokenSubRule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Builder log warning: {0}.
        /// </summary>
        internal static string Project_BuilderLog_WarningFormat {
            get {
                return ResourceManager.GetString("Project_BuilderLog_WarningFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot read assembly version from source file: {0}.
        /// </summary>
        internal static string Project_CannotReadAssemblyVersionFromSourceFile {
            get {
                return ResourceManager.GetString("Project_CannotReadAssemblyVersionFromSourceFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot read file version from source file: {0}.
        /// </summary>
        internal static string Project_CannotReadFileVersionFromSourceFile {
            get {
                return ResourceManager.GetString("Project_CannotReadFileVersionFromSourceFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate action list name description: {0}.
        /// </summary>
        internal static string Project_DuplicateActionListNameDescriptionFormat {
            get {
                return ResourceManager.GetString("Project_DuplicateActionListNameDescriptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate action list names..
        /// </summary>
        internal static string Project_DuplicateActionListNames {
            get {
                return ResourceManager.GetString("Project_DuplicateActionListNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid action description line: {0}, {1}.
        /// </summary>
        internal static string Project_InvalidActionDescriptionLine {
            get {
                return ResourceManager.GetString("Project_InvalidActionDescriptionLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid action details header..
        /// </summary>
        internal static string Project_InvalidActionDetailsHeader {
            get {
                return ResourceManager.GetString("Project_InvalidActionDetailsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid custom update UI..
        /// </summary>
        internal static string Project_InvalidCustomUpdateUI {
            get {
                return ResourceManager.GetString("Project_InvalidCustomUpdateUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid extra files: {0}.
        /// </summary>
        internal static string Project_InvalidExtraFiles {
            get {
                return ResourceManager.GetString("Project_InvalidExtraFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing publish version source file..
        /// </summary>
        internal static string Project_MissingPublishVersionSourceFile {
            get {
                return ResourceManager.GetString("Project_MissingPublishVersionSourceFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New list duplicate name: {0}, {1}.
        /// </summary>
        internal static string Project_NewListDuplicateNameFormat {
            get {
                return ResourceManager.GetString("Project_NewListDuplicateNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recursive error call with action: {0}, {1}.
        /// </summary>
        internal static string Project_RecursiveError_CallWithActionFormat {
            get {
                return ResourceManager.GetString("Project_RecursiveError_CallWithActionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recursive error call without action: {0}.
        /// </summary>
        internal static string Project_RecursiveError_CallWithoutActionFormat {
            get {
                return ResourceManager.GetString("Project_RecursiveError_CallWithoutActionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recursive error header.
        /// </summary>
        internal static string Project_RecursiveError_Header {
            get {
                return ResourceManager.GetString("Project_RecursiveError_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recursive warning header.
        /// </summary>
        internal static string Project_RecursiveWarning_Header {
            get {
                return ResourceManager.GetString("Project_RecursiveWarning_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backing up.
        /// </summary>
        internal static string PublishUpdateTask_Log_BackingUp {
            get {
                return ResourceManager.GetString("PublishUpdateTask_Log_BackingUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        internal static string PublishUpdateTask_Log_Complete {
            get {
                return ResourceManager.GetString("PublishUpdateTask_Log_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uploading.
        /// </summary>
        internal static string PublishUpdateTask_Log_Uploading {
            get {
                return ResourceManager.GetString("PublishUpdateTask_Log_Uploading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Publish changes to {0}.
        /// </summary>
        internal static string PublishUpdateTask_TitleFormat {
            get {
                return ResourceManager.GetString("PublishUpdateTask_TitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a "Read file version" step to the update..
        /// </summary>
        internal static string ReadFileVersionAction_UIDescription {
            get {
                return ResourceManager.GetString("ReadFileVersionAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read file version.
        /// </summary>
        internal static string ReadFileVersionAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ReadFileVersionAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read file version: {0}, {1}, {2}.
        /// </summary>
        internal static string ReadFileVersionActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ReadFileVersionActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No file name..
        /// </summary>
        internal static string ReadFileVersionActionBuilder_NoFileName {
            get {
                return ResourceManager.GetString("ReadFileVersionActionBuilder_NoFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No property name..
        /// </summary>
        internal static string ReadFileVersionActionBuilder_NoPropertyName {
            get {
                return ResourceManager.GetString("ReadFileVersionActionBuilder_NoPropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReadFileVersionNumber {
            get {
                object obj = ResourceManager.GetObject("ReadFileVersionNumber", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The object is read-only..
        /// </summary>
        internal static string ReadOnlyException_DefaultMessage {
            get {
                return ResourceManager.GetString("ReadOnlyException_DefaultMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read registry value: {0}.
        /// </summary>
        internal static string ReadRegistryValueActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ReadRegistryValueActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default value: {0}.
        /// </summary>
        internal static string ReadRegistryValueActionBuilder_Log_DefaultValueFormat {
            get {
                return ResourceManager.GetString("ReadRegistryValueActionBuilder_Log_DefaultValueFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure action: {0}.
        /// </summary>
        internal static string ReadRegistryValueActionBuilder_Log_FailureActionFormat {
            get {
                return ResourceManager.GetString("ReadRegistryValueActionBuilder_Log_FailureActionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value: {0}.
        /// </summary>
        internal static string ReadRegistryValueActionBuilder_Log_ValueFormat {
            get {
                return ResourceManager.GetString("ReadRegistryValueActionBuilder_Log_ValueFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Abort.
        /// </summary>
        internal static string ReadXmlNodeText_MultiNodeBehavior_Abort {
            get {
                return ResourceManager.GetString("ReadXmlNodeText_MultiNodeBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Act on first.
        /// </summary>
        internal static string ReadXmlNodeText_MultiNodeBehavior_ActOnFirst {
            get {
                return ResourceManager.GetString("ReadXmlNodeText_MultiNodeBehavior_ActOnFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Act on last.
        /// </summary>
        internal static string ReadXmlNodeText_MultiNodeBehavior_ActOnLast {
            get {
                return ResourceManager.GetString("ReadXmlNodeText_MultiNodeBehavior_ActOnLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip all.
        /// </summary>
        internal static string ReadXmlNodeText_MultiNodeBehavior_SkipAll {
            get {
                return ResourceManager.GetString("ReadXmlNodeText_MultiNodeBehavior_SkipAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read XML node text: {0}, {1}.
        /// </summary>
        internal static string ReadXmlNodeTextActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ReadXmlNodeTextActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default value: {0}.
        /// </summary>
        internal static string ReadXmlNodeTextActionBuilder_Log_DefaultValueFormat {
            get {
                return ResourceManager.GetString("ReadXmlNodeTextActionBuilder_Log_DefaultValueFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read failure: {0}.
        /// </summary>
        internal static string ReadXmlNodeTextActionBuilder_Log_ReadFailureFormat {
            get {
                return ResourceManager.GetString("ReadXmlNodeTextActionBuilder_Log_ReadFailureFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Recurse {
            get {
                object obj = ResourceManager.GetObject("Recurse", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Refresh2 {
            get {
                object obj = ResourceManager.GetObject("Refresh2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Register assembly.
        /// </summary>
        internal static string RegisterAssemblyActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("RegisterAssemblyActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force 32 bit.
        /// </summary>
        internal static string RegisterAssemblyActionBuilder_Log_Force32Bit {
            get {
                return ResourceManager.GetString("RegisterAssemblyActionBuilder_Log_Force32Bit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No command line..
        /// </summary>
        internal static string RegisterAssemblyActionBuilder_NoCommandLine {
            get {
                return ResourceManager.GetString("RegisterAssemblyActionBuilder_NoCommandLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty key path prompt.
        /// </summary>
        internal static string RegistryKeyEditor_EmptyKeyPathPrompt {
            get {
                return ResourceManager.GetString("RegistryKeyEditor_EmptyKeyPathPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key contains blank key..
        /// </summary>
        internal static string RegistryKeyValidation_KeyContainsBlankKey {
            get {
                return ResourceManager.GetString("RegistryKeyValidation_KeyContainsBlankKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key too long: {0}.
        /// </summary>
        internal static string RegistryKeyValidation_KeyTooLong {
            get {
                return ResourceManager.GetString("RegistryKeyValidation_KeyTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing required root: {0}.
        /// </summary>
        internal static string RegistryKeyValidation_MissingRequiredRoot {
            get {
                return ResourceManager.GetString("RegistryKeyValidation_MissingRequiredRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        internal static string RegistryValue_Default {
            get {
                return ResourceManager.GetString("RegistryValue_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Binary.
        /// </summary>
        internal static string RegistryValueKind_Binary {
            get {
                return ResourceManager.GetString("RegistryValueKind_Binary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to D word.
        /// </summary>
        internal static string RegistryValueKind_DWord {
            get {
                return ResourceManager.GetString("RegistryValueKind_DWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand string.
        /// </summary>
        internal static string RegistryValueKind_ExpandString {
            get {
                return ResourceManager.GetString("RegistryValueKind_ExpandString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi string.
        /// </summary>
        internal static string RegistryValueKind_MultiString {
            get {
                return ResourceManager.GetString("RegistryValueKind_MultiString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Q word.
        /// </summary>
        internal static string RegistryValueKind_QWord {
            get {
                return ResourceManager.GetString("RegistryValueKind_QWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String.
        /// </summary>
        internal static string RegistryValueKind_String {
            get {
                return ResourceManager.GetString("RegistryValueKind_String", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate values: {0}.
        /// </summary>
        internal static string RegistryValues_DuplicateValues {
            get {
                return ResourceManager.GetString("RegistryValues_DuplicateValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate values separator..
        /// </summary>
        internal static string RegistryValues_DuplicateValuesSeparator {
            get {
                return ResourceManager.GetString("RegistryValues_DuplicateValuesSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RemoveService {
            get {
                object obj = ResourceManager.GetObject("RemoveService", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a "Patch file" step to the update: a file is updated from a binary patch..
        /// </summary>
        internal static string PatchFileAction_UIDescription {
            get {
                return ResourceManager.GetString("PatchFileAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch file.
        /// </summary>
        internal static string PatchFileAction_UIDisplayText {
            get {
                return ResourceManager.GetString("PatchFileAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a "Patch folder" step to the update: the changed files of a folder are updated from binary patches..
        /// </summary>
        internal static string PatchFolderAction_UIDescription {
            get {
                return ResourceManager.GetString("PatchFolderAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch folder.
        /// </summary>
        internal static string PatchFolderAction_UIDisplayText {
            get {
                return ResourceManager.GetString("PatchFolderAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a step that keeps the application from being restarted after the update..
        /// </summary>
        internal static string PreventApplicationRestartAction_UIDescription {
            get {
                return ResourceManager.GetString("PreventApplicationRestartAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevent application restart.
        /// </summary>
        internal static string PreventApplicationRestartAction_UIDisplayText {
            get {
                return ResourceManager.GetString("PreventApplicationRestartAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a step that reads a registry value into a shared property..
        /// </summary>
        internal static string ReadRegistryValueAction_UIDescription {
            get {
                return ResourceManager.GetString("ReadRegistryValueAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read registry value.
        /// </summary>
        internal static string ReadRegistryValueAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ReadRegistryValueAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a step that reads the text of an XML node into a shared property..
        /// </summary>
        internal static string ReadXmlNodeTextAction_UIDescription {
            get {
                return ResourceManager.GetString("ReadXmlNodeTextAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read XML node text.
        /// </summary>
        internal static string ReadXmlNodeTextAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ReadXmlNodeTextAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds a step that registers an assembly for COM..
        /// </summary>
        internal static string RegisterAssemblyAction_UIDescription {
            get {
                return ResourceManager.GetString("RegisterAssemblyAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Register assembly.
        /// </summary>
        internal static string RegisterAssemblyAction_UIDisplayText {
            get {
                return ResourceManager.GetString("RegisterAssemblyAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MassFileActionIcon {
            get {
                object obj = ResourceManager.GetObject("MassFileActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PatchFileActionIcon {
            get {
                object obj = ResourceManager.GetObject("PatchFileActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PatchFolderActionIcon {
            get {
                object obj = ResourceManager.GetObject("PatchFolderActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PreventApplicationRestartActionIcon {
            get {
                object obj = ResourceManager.GetObject("PreventApplicationRestartActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReadRegistryValueActionIcon {
            get {
                object obj = ResourceManager.GetObject("ReadRegistryValueActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReadXmlNodeTextActionIcon {
            get {
                object obj = ResourceManager.GetObject("ReadXmlNodeTextActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RegisterAssemblyActionIcon {
            get {
                object obj = ResourceManager.GetObject("RegisterAssemblyActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log In to Publish Location.
        /// </summary>
        internal static string PublishErrorCredentialsForm_Title {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The publish location {0} did not accept the user name and password. Enter them again..
        /// </summary>
        internal static string PublishErrorCredentialsForm_MessageFormat {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_MessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name:.
        /// </summary>
        internal static string PublishErrorCredentialsForm_UserName {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password:.
        /// </summary>
        internal static string PublishErrorCredentialsForm_Password {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember the user name and password.
        /// </summary>
        internal static string PublishErrorCredentialsForm_StoreCredentials {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_StoreCredentials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string PublishErrorCredentialsForm_OK {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string PublishErrorCredentialsForm_Cancel {
            get {
                return ResourceManager.GetString("PublishErrorCredentialsForm_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the project.
        /// </summary>
        internal static string PublishAupTask_Name {
            get {
                return ResourceManager.GetString("PublishAupTask_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving the project to the LannoRex server....
        /// </summary>
        internal static string PublishAupTask_Log_Pushing {
            get {
                return ResourceManager.GetString("PublishAupTask_Log_Pushing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving the project....
        /// </summary>
        internal static string PublishAupTask_Log_Saving {
            get {
                return ResourceManager.GetString("PublishAupTask_Log_Saving", resourceCulture);
            }
        }
        
    }
}
