/*
 * Sets up and checks an action that names an assembly file in a target folder, together with a GAC
 * reference. The display text is built from the folder base, the optional subpath and the file
 * name. Validation checks those values for characters that are invalid in paths or file names. At
 * build time the builder only logs how the reference is described. Invalidate is the call to make
 * after an edit: it refreshes the text, revalidates and raises ActionChanged.
 */
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    [PreserveVisibleNames()]
    internal class InstallGacAssemblyActionBuilder : ActionBuilder {

        public InstallGacAssemblyActionBuilder() { }

        public new InstallGacAssemblyAction Action {
            get { return (InstallGacAssemblyAction)base.Action; }
        }

        /// <summary>
        /// A new action starts with an empty file name, so it fails validation with
        /// NoAssemblySpecified until a file is chosen.
        /// </summary>
        protected override void InitializeNewAction() {
            this.Action.AssemblyFileName = String.Empty;
            this.initialize();
        }

        protected override void InitializeExistingAction() {
            this.initialize();
        }

        private void initialize() {
            this.resetDisplayText();
        }

        internal void Invalidate() {
            this.resetDisplayText();
            base.ValidateAction();
            base.OnActionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Uses one of two formats. Without a subpath, only the folder base and the file name are
        /// passed. Otherwise the subpath, with its leading slash trimmed, is passed as an extra
        /// argument.
        /// </summary>
        private void resetDisplayText() {
            if (String.IsNullOrEmpty(this.Action.TargetFolder.SubPath)) {
                base.DisplayText =
                    String.Format(CultureInfo.CurrentCulture,
                        Resources.InstallGacAssemblyActionBuilder_DefaultDisplayTextNoSubPath,
                        UIUtility.GetEnumDisplayName(this.Action.TargetFolder.Base),
                        this.Action.AssemblyFileName);
            } else {
                base.DisplayText =
                    String.Format(CultureInfo.CurrentCulture,
                        Resources.InstallGacAssemblyActionBuilder_DefaultDisplayTextWithSubPath,
                        UIUtility.GetEnumDisplayName(this.Action.TargetFolder.Base),
                        UIUtility.TrimLeadingSlash(this.Action.TargetFolder.SubPath),
                        this.Action.AssemblyFileName);
            }
        }

        /// <summary>
        /// Logs the reference type. For any type other than None it also logs the identifier in
        /// that type's own form: identity text, registry key name, or a file shown through its
        /// folder and name. The description is logged only when it is non-empty. Nothing in the
        /// action is changed.
        /// </summary>
        public override void PrepareForBuild(BuildContext context) {
            LogHelper.WriteLine(context, Resources.GacActionBuilder_Log_ReferenceFormat,
                UIUtility.GetEnumDisplayName(this.Action.Reference.Type));

            if (this.Action.Reference.Type != GacReferenceType.None) {
                if (this.Action.Reference.Type == GacReferenceType.AssemblyIdentity) {
                    LogHelper.WriteLine(context, Resources.GacActionBuilder_Log_IdentityTextFormat,
                        this.Action.Reference.Identifier);
                } else if (this.Action.Reference.Type == GacReferenceType.RegistryKey) {
                    LogHelper.WriteLine(context, Resources.GacActionBuilder_Log_RegistryKeyNameFormat,
                        this.Action.Reference.Identifier);
                } else if (this.Action.Reference.Type == GacReferenceType.File) {
                    LogHelper.WriteLine(context, Resources.GacActionBuilder_Log_ProgramFilePathFormat,
                        LogHelper.GetFileDisplayName(this.Action.Reference.IdentifierFolder, this.Action.Reference.Identifier));
                }

                if (!String.IsNullOrEmpty(this.Action.Reference.Description)) {
                    LogHelper.WriteLine(context, Resources.GacActionBuilder_Log_ReferenceDescriptionFormat,
                        this.Action.Reference.Description);
                }
            }
        }

        /// <summary>
        /// Errors accumulate rather than stopping at the first one, and a null subpath is accepted.
        /// The file name characters are checked only when a name is present, so an empty name
        /// yields just the missing-assembly error.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors) {
            //Validate the target directory
            char[] invalidPathChars = Path.GetInvalidPathChars();
            if ((this.Action.TargetFolder.SubPath != null) && (this.Action.TargetFolder.SubPath.IndexOfAny(invalidPathChars) != -1)) {
                errors.AddError(Resources.InstallGacAssemblyActionBuilder_InvalidTargetPathCharacters);
            }
            if (String.IsNullOrEmpty(this.Action.AssemblyFileName)) {
                errors.AddError(Resources.InstallGacAssemblyActionBuilder_NoAssemblySpecified);
            } else {
                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                if ((this.Action.AssemblyFileName != null) && (this.Action.AssemblyFileName.IndexOfAny(invalidFileNameChars) != -1)) {
                    errors.AddError(Resources.InstallGacAssemblyActionBuilder_InvalidAssemblyFileNameCharacters);
                }
            }
        }

        /// <summary>
        /// The editor is shown only when the provider offers an action editor service.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider) {
            if (provider == null) { return; }

            IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

            if (actionEditorService != null) {
                InstallGacAssemblyActionBuilderEditor editor = new InstallGacAssemblyActionBuilderEditor();
                editor.Builder = this;

                actionEditorService.ShowControl(editor);
            }
        }
    }
}
