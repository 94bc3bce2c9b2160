namespace Ralbevio.LannoRex.Update.MakeUpdate.Properties {
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Starting to build preview of {0}....
        /// </summary>
        internal static string DynamicActionBuilder_Preview_Starting {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Preview_Starting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Succeeded in building assemblies in memory..
        /// </summary>
        internal static string DynamicActionBuilder_Preview_Succeeded {
            get {
                return ResourceManager.GetString("DynamicActionBuilder_Preview_Succeeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your update requires features from the .NET Framework {0}. To use this, both the developer and the customer must have it installed..
        /// </summary>
        internal static string DynamicActionBuilderEditor_CannotSelectTargetFrameworkTooltip {
            get {
                return ResourceManager.GetString("DynamicActionBuilderEditor_CannotSelectTargetFrameworkTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing languages will destroy your existing code. Are you sure?.
        /// </summary>
        internal static string DynamicActionBuilderEditor_ChangeLanguagesWarning {
            get {
                return ResourceManager.GetString("DynamicActionBuilderEditor_ChangeLanguagesWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ({2}, line {0}) {1}.
        /// </summary>
        internal static string DynamicActionCompiler_CompilerErrorFormat {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_CompilerErrorFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line {0} of the dynamic action: {1}.
        /// </summary>
        internal static string DynamicActionCompiler_CompilerErrorFormat_NoAction {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_CompilerErrorFormat_NoAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error:  {0};  File: {1}; LineNumber: {2}; ColumnNumber: {3};  Message: {4}.
        /// </summary>
        internal static string DynamicActionCompiler_Error {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Totally unexpected: cannot find the item for the action type..
        /// </summary>
        internal static string DynamicActionCompiler_Error_CannotFindActionType {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_Error_CannotFindActionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Totally unexpected: cannot find the action type..
        /// </summary>
        internal static string DynamicActionCompiler_Error_CannotFindActionTypeName {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_Error_CannotFindActionTypeName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Totally unexpected: the count of declared action types in the code was 0 or greater than one..
        /// </summary>
        internal static string DynamicActionCompiler_Error_InvalidActionType {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_Error_InvalidActionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning: {0}; File: {1}; LineNumber: {2}; ColumnNumber: {3}; Message: {4}.
        /// </summary>
        internal static string DynamicActionCompiler_Warning {
            get {
                return ResourceManager.GetString("DynamicActionCompiler_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skipping adding {0}: {1}.
        /// </summary>
        internal static string DynamicActionReferences_AddErrorFormat {
            get {
                return ResourceManager.GetString("DynamicActionReferences_AddErrorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EditRegistry {
            get {
                object obj = ResourceManager.GetObject("EditRegistry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This project uses the version of IUpdateUI from before the PatchWithDynamicEmbeddedMstTask was introduced in MakeUpdate version 3.0. Please update to use the new features..
        /// </summary>
        internal static string Error_OldIUpdateUI {
            get {
                return ResourceManager.GetString("Error_OldIUpdateUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap error16 {
            get {
                object obj = ResourceManager.GetObject("error16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Error32 {
            get {
                object obj = ResourceManager.GetObject("Error32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute an MSI (version 2.0 or later) during the update process..
        /// </summary>
        internal static string ExecuteMsi2Action_UIDescription {
            get {
                return ResourceManager.GetString("ExecuteMsi2Action_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute MSI 2.0.
        /// </summary>
        internal static string ExecuteMsi2Action_UIDisplayText {
            get {
                return ResourceManager.GetString("ExecuteMsi2Action_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute the {1} MSI with {0} behavior&apos;.
        /// </summary>
        internal static string ExecuteMsi2ActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ExecuteMsi2ActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute the {0} MSI with {1} behavior&apos;.
        /// </summary>
        internal static string ExecuteMsi2ActionBuilder_DefaultDisplayTextWithMsiName {
            get {
                return ResourceManager.GetString("ExecuteMsi2ActionBuilder_DefaultDisplayTextWithMsiName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExecuteMsi2ActionIcon {
            get {
                object obj = ResourceManager.GetObject("ExecuteMsi2ActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute an installer (MSI 1.1 or earlier, EXE) during the update process..
        /// </summary>
        internal static string ExecuteMsiAction_UIDescription {
            get {
                return ResourceManager.GetString("ExecuteMsiAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute MSI/EXE.
        /// </summary>
        internal static string ExecuteMsiAction_UIDisplayText {
            get {
                return ResourceManager.GetString("ExecuteMsiAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Execute the &apos;{0}&apos; command with &apos;{1}&apos; behavior&apos;.
        /// </summary>
        internal static string ExecuteMsiActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("ExecuteMsiActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  (failure behavior is {0}).
        /// </summary>
        internal static string ExecuteMsiActionBuilder_Log_FailureBehaviorFormat {
            get {
                return ResourceManager.GetString("ExecuteMsiActionBuilder_Log_FailureBehaviorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no instruction on how to run the installer..
        /// </summary>
        internal static string ExecuteMsiActionBuilder_NoCommandLine {
            get {
                return ResourceManager.GetString("ExecuteMsiActionBuilder_NoCommandLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExecuteMsiActionIcon {
            get {
                object obj = ResourceManager.GetObject("ExecuteMsiActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Command &apos;{0}&apos;.
        /// </summary>
        internal static string ExecuteRollbackActionBuilder_Log_ExecuteCommandLineFormat {
            get {
                return ResourceManager.GetString("ExecuteRollbackActionBuilder_Log_ExecuteCommandLineFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Command &apos;{0}&apos;.
        /// </summary>
        internal static string ExecuteRollbackActionBuilder_Log_RollbackCommandLineFormat {
            get {
                return ResourceManager.GetString("ExecuteRollbackActionBuilder_Log_RollbackCommandLineFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target folder &quot;{0}&quot;.
        /// </summary>
        internal static string ExecuteRollbackActionBuilder_Log_TargetFolder1Format {
            get {
                return ResourceManager.GetString("ExecuteRollbackActionBuilder_Log_TargetFolder1Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Target file &quot;{0}&quot;.
        /// </summary>
        internal static string ExecuteRollbackActionBuilder_Log_TargetFolder2Format {
            get {
                return ResourceManager.GetString("ExecuteRollbackActionBuilder_Log_TargetFolder2Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Target folder: {0}.
        /// </summary>
        internal static string ExecuteRollbackActionBuilder_Log_TargetFolderFormat {
            get {
                return ResourceManager.GetString("ExecuteRollbackActionBuilder_Log_TargetFolderFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to abort.
        /// </summary>
        internal static string ExistingShortcutFoundBehavior_Abort {
            get {
                return ResourceManager.GetString("ExistingShortcutFoundBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to replace.
        /// </summary>
        internal static string ExistingShortcutFoundBehavior_Replace {
            get {
                return ResourceManager.GetString("ExistingShortcutFoundBehavior_Replace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to skip.
        /// </summary>
        internal static string ExistingShortcutFoundBehavior_Skip {
            get {
                return ResourceManager.GetString("ExistingShortcutFoundBehavior_Skip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Expansions possible: {0}.
        /// </summary>
        internal static string ExpansionControl_ExpansionsPossible {
            get {
                return ResourceManager.GetString("ExpansionControl_ExpansionsPossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expansions used: {0}.
        /// </summary>
        internal static string ExpansionControl_ExpansionsUsed {
            get {
                return ResourceManager.GetString("ExpansionControl_ExpansionsUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expansions possible: {0}.
        /// </summary>
        internal static string ExpansionMultiLineControl_Possible {
            get {
                return ResourceManager.GetString("ExpansionMultiLineControl_Possible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expansions used: {0}.
        /// </summary>
        internal static string ExpansionMultiLineControl_Used {
            get {
                return ResourceManager.GetString("ExpansionMultiLineControl_Used", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExpansionsPossible {
            get {
                object obj = ResourceManager.GetObject("ExpansionsPossible", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExpansionsUsed {
            get {
                object obj = ResourceManager.GetObject("ExpansionsUsed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup {0}.
        /// </summary>
        internal static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find last update for {0}.
        /// </summary>
        internal static string FindLastPublishedVersionForBuildTask_NameFormat {
            get {
                return ResourceManager.GetString("FindLastPublishedVersionForBuildTask_NameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FindLastPublishedVersionTask_FoundUpdateFormat {
            get {
                return ResourceManager.GetString("FindLastPublishedVersionTask_FoundUpdateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FindLastPublishedVersionTask_NoUpdateFound {
            get {
                return ResourceManager.GetString("FindLastPublishedVersionTask_NoUpdateFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FindLastPublishedVersionTask_TitleFormat {
            get {
                return ResourceManager.GetString("FindLastPublishedVersionTask_TitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FindLastPublishedVersionTask_VersionConflict {
            get {
                return ResourceManager.GetString("FindLastPublishedVersionTask_VersionConflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap folder_open_16 {
            get {
                object obj = ResourceManager.GetObject("folder_open_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FolderAction_UIDescription {
            get {
                return ResourceManager.GetString("FolderAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FolderAction_UIDisplayText {
            get {
                return ResourceManager.GetString("FolderAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copied.
        /// </summary>
        internal static string FolderActionBuilder_Copied {
            get {
                return ResourceManager.GetString("FolderActionBuilder_Copied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create folder &apos;{0}&apos;.
        /// </summary>
        internal static string FolderActionBuilder_DefaultDisplayTextNoSubPath {
            get {
                return ResourceManager.GetString("FolderActionBuilder_DefaultDisplayTextNoSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create folder &apos;{0}\{1}&apos;.
        /// </summary>
        internal static string FolderActionBuilder_DefaultDisplayTextWithSubPath {
            get {
                return ResourceManager.GetString("FolderActionBuilder_DefaultDisplayTextWithSubPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string FolderActionBuilder_DescriptionDisplayText {
            get {
                return ResourceManager.GetString("FolderActionBuilder_DescriptionDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate files: {0}.
        /// </summary>
        internal static string FolderActionBuilder_DuplicateFiles {
            get {
                return ResourceManager.GetString("FolderActionBuilder_DuplicateFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ,.
        /// </summary>
        internal static string FolderActionBuilder_FileListSeparator {
            get {
                return ResourceManager.GetString("FolderActionBuilder_FileListSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target path &apos;{0}&apos; contains one or more invalid path characters ({1}).&apos;.
        /// </summary>
        internal static string FolderActionBuilder_InvalidTargetPathCharacters {
            get {
                return ResourceManager.GetString("FolderActionBuilder_InvalidTargetPathCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excluding files/folders with:.
        /// </summary>
        internal static string FolderActionBuilder_Log_ExclusionHeader {
            get {
                return ResourceManager.GetString("FolderActionBuilder_Log_ExclusionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to filter &apos;{0}&apos;.
        /// </summary>
        internal static string FolderActionBuilder_Log_FilterFormat {
            get {
                return ResourceManager.GetString("FolderActionBuilder_Log_FilterFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Including sub directories (and their contents) to any level..
        /// </summary>
        internal static string FolderActionBuilder_Log_IncludeSubdirectories {
            get {
                return ResourceManager.GetString("FolderActionBuilder_Log_IncludeSubdirectories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing files: {0}.
        /// </summary>
        internal static string FolderActionBuilder_MissingFiles {
            get {
                return ResourceManager.GetString("FolderActionBuilder_MissingFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create the &apos;{0}&apos; folder if it does not already exist..
        /// </summary>
        internal static string FolderActionBuilder_SimpleDisplayText {
            get {
                return ResourceManager.GetString("FolderActionBuilder_SimpleDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error totalling the file sizes.
        /// </summary>
        internal static string FolderActionBuilderEditor_FileSize_Error {
            get {
                return ResourceManager.GetString("FolderActionBuilderEditor_FileSize_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  File count: {0}; Total size: {1}.
        /// </summary>
        internal static string FolderActionBuilderEditor_FileSizeFormat {
            get {
                return ResourceManager.GetString("FolderActionBuilderEditor_FileSizeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following {0} files are missing:
        ///{1}.
        /// </summary>
        internal static string FolderActionBuilderEditor_MissingFileFormat {
            get {
                return ResourceManager.GetString("FolderActionBuilderEditor_MissingFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap FolderActionIcon {
            get {
                object obj = ResourceManager.GetObject("FolderActionIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is a format problem in the hex string &apos;{0}&apos;.
        /// </summary>
        internal static string FormatException_InvalidHexString {
            get {
                return ResourceManager.GetString("FormatException_InvalidHexString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET 2.0.
        /// </summary>
        internal static string Framework20_DisplayName {
            get {
                return ResourceManager.GetString("Framework20_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET 3.0.
        /// </summary>
        internal static string Framework30_DisplayName {
            get {
                return ResourceManager.GetString("Framework30_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET 3.5.
        /// </summary>
        internal static string Framework35_DisplayName {
            get {
                return ResourceManager.GetString("Framework35_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET 4.0.
        /// </summary>
        internal static string Framework40_DisplayName {
            get {
                return ResourceManager.GetString("Framework40_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET 4.5.
        /// </summary>
        internal static string Framework45_DisplayName {
            get {
                return ResourceManager.GetString("Framework45_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic UI.
        /// </summary>
        internal static string FrameworkInstallerUIMode_AutomaticUI {
            get {
                return ResourceManager.GetString("FrameworkInstallerUIMode_AutomaticUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full UI.
        /// </summary>
        internal static string FrameworkInstallerUIMode_FullUI {
            get {
                return ResourceManager.GetString("FrameworkInstallerUIMode_FullUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrated UI.
        /// </summary>
        internal static string FrameworkInstallerUIMode_IntegratedUI {
            get {
                return ResourceManager.GetString("FrameworkInstallerUIMode_IntegratedUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Identity: &quot;{0}&quot;.
        /// </summary>
        internal static string GacActionBuilder_Log_IdentityTextFormat {
            get {
                return ResourceManager.GetString("GacActionBuilder_Log_IdentityTextFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Program file: &quot;{0}&quot;.
        /// </summary>
        internal static string GacActionBuilder_Log_ProgramFilePathFormat {
            get {
                return ResourceManager.GetString("GacActionBuilder_Log_ProgramFilePathFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Reference:&quot;{0}&quot;.
        /// </summary>
        internal static string GacActionBuilder_Log_ReferenceDescriptionFormat {
            get {
                return ResourceManager.GetString("GacActionBuilder_Log_ReferenceDescriptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Reference:&quot;{0}&quot; {1}.
        /// </summary>
        internal static string GacActionBuilder_Log_ReferenceFormat {
            get {
                return ResourceManager.GetString("GacActionBuilder_Log_ReferenceFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  RegistryKeyName:&quot;{0}&quot;.
        /// </summary>
        internal static string GacActionBuilder_Log_RegistryKeyNameFormat {
            get {
                return ResourceManager.GetString("GacActionBuilder_Log_RegistryKeyNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetDirectoryName {
            get {
                object obj = ResourceManager.GetObject("GetDirectoryName", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetFileName {
            get {
                object obj = ResourceManager.GetObject("GetFileName", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Help {
            get {
                object obj = ResourceManager.GetObject("Help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Info32 {
            get {
                object obj = ResourceManager.GetObject("Info32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Element exists behavior &apos;{0}&apos;..
        /// </summary>
        internal static string InsertXmlActionBuilder_Log_ElementExistsBehaviorFormat {
            get {
                return ResourceManager.GetString("InsertXmlActionBuilder_Log_ElementExistsBehaviorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inserting after &apos;{0}&apos; node with &apos;{1}&apos; behavior.
        /// </summary>
        internal static string InsertXmlActionBuilder_Log_PlacementAfter {
            get {
                return ResourceManager.GetString("InsertXmlActionBuilder_Log_PlacementAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inserting before &apos;{0}&apos; node with &apos;{1}&apos; behavior.
        /// </summary>
        internal static string InsertXmlActionBuilder_Log_PlacementBefore {
            get {
                return ResourceManager.GetString("InsertXmlActionBuilder_Log_PlacementBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Placement behavior &apos;{0}&apos;..
        /// </summary>
        internal static string InsertXmlActionBuilder_Log_PlacementFormat {
            get {
                return ResourceManager.GetString("InsertXmlActionBuilder_Log_PlacementFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to stop inserting this attribute and cancel the update.
        /// </summary>
        internal static string InsertXmlAttribute_MultiNodeBehavior_Abort {
            get {
                return ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to add or replace attribute on all matching nodes.
        /// </summary>
        internal static string InsertXmlAttribute_MultiNodeBehavior_ActOnAll {
            get {
                return ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_ActOnAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to add or replace attribute on the first matching node.
        /// </summary>
        internal static string InsertXmlAttribute_MultiNodeBehavior_ActOnFirst {
            get {
                return ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_ActOnFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to add or replace attribute on the last matching node.
        /// </summary>
        internal static string InsertXmlAttribute_MultiNodeBehavior_ActOnLast {
            get {
                return ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_ActOnLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to do not insert this attribute on matching nodes.
        /// </summary>
        internal static string InsertXmlAttribute_MultiNodeBehavior_SkipAll {
            get {
                return ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_SkipAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlAttributeAction_UIDescription {
            get {
                return ResourceManager.GetString("InsertXmlAttributeAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlAttributeAction_UIDisplayText {
            get {
                return ResourceManager.GetString("InsertXmlAttributeAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlAttributeActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InsertXmlAttributeActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The attribute &apos;{0}&apos; has no new name to be inserted..
        /// </summary>
        internal static string InsertXmlAttributeActionBuilder_NoNewName {
            get {
                return ResourceManager.GetString("InsertXmlAttributeActionBuilder_NoNewName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to abort and cancel update.
        /// </summary>
        internal static string InsertXmlElement_ElementExistsBehavior_Abort {
            get {
                return ResourceManager.GetString("InsertXmlElement_ElementExistsBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to continue adding elements and ignore the one found as duplicated.
        /// </summary>
        internal static string InsertXmlElement_ElementExistsBehavior_Ignore {
            get {
                return ResourceManager.GetString("InsertXmlElement_ElementExistsBehavior_Ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to remove element and add new one.
        /// </summary>
        internal static string InsertXmlElement_ElementExistsBehavior_RemoveExistingElement {
            get {
                return ResourceManager.GetString("InsertXmlElement_ElementExistsBehavior_RemoveExistingElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to skip adding new element.
        /// </summary>
        internal static string InsertXmlElement_ElementExistsBehavior_SkipAddingElement {
            get {
                return ResourceManager.GetString("InsertXmlElement_ElementExistsBehavior_SkipAddingElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to stop inserting this element and cancel the update.
        /// </summary>
        internal static string InsertXmlElement_MultiNodeBehavior_Abort {
            get {
                return ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to insert element on all matching nodes.
        /// </summary>
        internal static string InsertXmlElement_MultiNodeBehavior_ActOnAll {
            get {
                return ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_ActOnAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to insert element on the first matching node.
        /// </summary>
        internal static string InsertXmlElement_MultiNodeBehavior_ActOnFirst {
            get {
                return ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_ActOnFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to insert element on the last matching node.
        /// </summary>
        internal static string InsertXmlElement_MultiNodeBehavior_ActOnLast {
            get {
                return ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_ActOnLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to do not insert this element on matching nodes.
        /// </summary>
        internal static string InsertXmlElement_MultiNodeBehavior_SkipAll {
            get {
                return ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_SkipAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlElementAction_UIDescription {
            get {
                return ResourceManager.GetString("InsertXmlElementAction_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlElementAction_UIDisplayText {
            get {
                return ResourceManager.GetString("InsertXmlElementAction_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string InsertXmlElementActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InsertXmlElementActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  found for &apos;{0}&apos;..
        /// </summary>
        internal static string InsertXmlElementActionBuilder_NoAttributeNameFormat {
            get {
                return ResourceManager.GetString("InsertXmlElementActionBuilder_NoAttributeNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The element &apos;{0}&apos; has no new name to be inserted..
        /// </summary>
        internal static string InsertXmlElementActionBuilder_NoNewName {
            get {
                return ResourceManager.GetString("InsertXmlElementActionBuilder_NoNewName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloaded file &apos;{0}&apos;.
        /// </summary>
        internal static string InstallerSourceType_DownloadedInstaller {
            get {
                return ResourceManager.GetString("InstallerSourceType_DownloadedInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full installer from &apos;{0}&apos;.
        /// </summary>
        internal static string InstallerSourceType_FullInstaller {
            get {
                return ResourceManager.GetString("InstallerSourceType_FullInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web pointer file from &apos;{0}&apos;.
        /// </summary>
        internal static string InstallerSourceType_WebInstaller {
            get {
                return ResourceManager.GetString("InstallerSourceType_WebInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap InstallFramework45Action {
            get {
                object obj = ResourceManager.GetObject("InstallFramework45Action", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install the .NET 4.5 redistributable during the update process..
        /// </summary>
        internal static string InstallFramework45Action_UIDescription {
            get {
                return ResourceManager.GetString("InstallFramework45Action_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.5.
        /// </summary>
        internal static string InstallFramework45Action_UIDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework45Action_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.5..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}, {1} bytes; total download size {2} MB..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_DownloadInstallerFailed_Full {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_DownloadInstallerFailed_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}; {1} bytes downloaded..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_DownloadInstallerFailed_Web {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_DownloadInstallerFailed_Web", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the downloaded installer path..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Error_MissingDownloadedInstallerPath {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Error_MissingDownloadedInstallerPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the property name representing its .NET installation restart needed state..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Error_MissingRestartNeededPropertyName {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Error_MissingRestartNeededPropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the text to display to ask if the user is ready to restart..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Error_MissingRestartPrompt {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Error_MissingRestartPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Checking for existing installer at &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_CheckingForInstallerFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_CheckingForInstallerFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying installer to the update cache..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_CopyingInstaller {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_CopyingInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading .NET 4.5 installer...done..
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_DownloadComplete {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_DownloadComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recorded downloaded installer path is &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_DownloadedInstallerHeading {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_DownloadedInstallerHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading .NET 4.5 installer.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_DownloadingInstaller {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_DownloadingInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installer is a &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_InstallerTypeFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_InstallerTypeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  will prompt if restart is needed &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_PromptToRestartFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_PromptToRestartFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  will store if restart is needed as &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_StoreRestartNeededFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_StoreRestartNeededFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  UI mode: {0}.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_UIModeFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_UIModeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Ensure uninstall support {0}.
        /// </summary>
        internal static string InstallFramework45ActionBuilder_Log_UninstallEnabledFormat {
            get {
                return ResourceManager.GetString("InstallFramework45ActionBuilder_Log_UninstallEnabledFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap InstallFramework461Action {
            get {
                object obj = ResourceManager.GetObject("InstallFramework461Action", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install the .NET 4.6.1 redistributable during the update process..
        /// </summary>
        internal static string InstallFramework461Action_UIDescription {
            get {
                return ResourceManager.GetString("InstallFramework461Action_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6.1.
        /// </summary>
        internal static string InstallFramework461Action_UIDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework461Action_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6.1..
        /// </summary>
        internal static string InstallFramework461ActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework461ActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}, {1} bytes; total download size {2} MB..
        /// </summary>
        internal static string InstallFramework461ActionBuilder_DownloadInstallerFailed_Full {
            get {
                return ResourceManager.GetString("InstallFramework461ActionBuilder_DownloadInstallerFailed_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}; {1} bytes downloaded..
        /// </summary>
        internal static string InstallFramework461ActionBuilder_DownloadInstallerFailed_Web {
            get {
                return ResourceManager.GetString("InstallFramework461ActionBuilder_DownloadInstallerFailed_Web", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap InstallFramework462Action {
            get {
                object obj = ResourceManager.GetObject("InstallFramework462Action", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install the .NET 4.6.2 redistributable during the update process..
        /// </summary>
        internal static string InstallFramework462Action_UIDescription {
            get {
                return ResourceManager.GetString("InstallFramework462Action_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6.2.
        /// </summary>
        internal static string InstallFramework462Action_UIDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework462Action_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6.2..
        /// </summary>
        internal static string InstallFramework462ActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework462ActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}, {1} bytes; total download size {2} MB..
        /// </summary>
        internal static string InstallFramework462ActionBuilder_DownloadInstallerFailed_Full {
            get {
                return ResourceManager.GetString("InstallFramework462ActionBuilder_DownloadInstallerFailed_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}; {1} bytes downloaded..
        /// </summary>
        internal static string InstallFramework462ActionBuilder_DownloadInstallerFailed_Web {
            get {
                return ResourceManager.GetString("InstallFramework462ActionBuilder_DownloadInstallerFailed_Web", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap InstallFramework46Action {
            get {
                object obj = ResourceManager.GetObject("InstallFramework46Action", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install the .NET 4.6 redistributable during the update process..
        /// </summary>
        internal static string InstallFramework46Action_UIDescription {
            get {
                return ResourceManager.GetString("InstallFramework46Action_UIDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6.
        /// </summary>
        internal static string InstallFramework46Action_UIDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework46Action_UIDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install .NET 4.6..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_DefaultDisplayText {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_DefaultDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}, {1} bytes; total download size {2} MB..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_DownloadInstallerFailed_Full {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_DownloadInstallerFailed_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading {0}; {1} bytes downloaded..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_DownloadInstallerFailed_Web {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_DownloadInstallerFailed_Web", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the downloaded installer path..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the property name representing its .NET installation restart needed state..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MakeUpdate action is missing the text to display to ask if the user is ready to restart..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Error_MissingRestartPrompt {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Error_MissingRestartPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Checking for existing installer at &apos;{0}&apos;.
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying installer to the update cache..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Log_CopyingInstaller {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Log_CopyingInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading .NET 4.6 installer...done..
        /// </summary>
        internal static string InstallFramework46ActionBuilder_Log_DownloadComplete {
            get {
                return ResourceManager.GetString("InstallFramework46ActionBuilder_Log_DownloadComplete", resourceCulture);
            }
        }
    }
}
