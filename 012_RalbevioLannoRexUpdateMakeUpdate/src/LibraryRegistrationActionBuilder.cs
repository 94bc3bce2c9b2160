/*
 * Designer-side builder for a library registration action: it gives new actions defaults, keeps a
 * one-line display text in step with the library location, checks the settings and writes them to
 * the build log. Invalidate recomputes the display text and validation and then raises the
 * action-changed event. StartEditingAction hands an editor control bound to this builder to the
 * host's editor service. The palette display name used in the text is looked up once per builder
 * and cached.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using Ralbevio.LannoRex.Update.Engine;
    using Ralbevio.LannoRex.Update.Engine.Core.Design;
    using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

    [PreserveVisibleNames]
    internal class LibraryRegistrationActionBuilder : ActionBuilder
    {
        public LibraryRegistrationActionBuilder()
        {
        }

        /// <summary>
        /// Narrows the base action to LibraryRegistrationAction; the cast throws if the base holds
        /// another action type.
        /// </summary>
        public new LibraryRegistrationAction Action
        {
            get
            {
                return (LibraryRegistrationAction)base.Action;
            }
        }

        protected override void InitializeNewAction()
        {
            // New actions start with server registration on and 32-bit mode, which satisfies both
            // the registration and the bitness checks in ValidateActionCore.
            this.Action.UseRegisterServer = true;
            this.Action.Mode = LibraryRegistrationMode.Use32Bit;
            this.initialize();
        }

        protected override void InitializeExistingAction()
        {
            this.initialize();
        }

        private void initialize()
        {
            this.resetDisplayText();
        }

        /// <summary>
        /// Refreshes the display text before validating, and only then raises the change event, so
        /// listeners see both already updated.
        /// </summary>
        internal void Invalidate()
        {
            this.resetDisplayText();
            this.ValidateAction();
            this.OnActionChanged(EventArgs.Empty);
        }

        private void resetDisplayText()
        {
            // The palette display name depends only on the action type, so it is computed once and
            // reused.
            if (this.mActionDisplayName == null)
            {
                UpdateActionInfo actionInfo = new UpdateActionInfo(this.Action.GetType());
                this.mActionDisplayName = actionInfo.CreatePaletteItem().DisplayName;
            }

            // A null or empty sub-path selects the shorter format without a folder segment;
            // otherwise the trimmed sub-path sits between the base folder name and the file name.
            if (string.IsNullOrEmpty(this.Action.LibraryFolder.SubPath))
            {
                this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.LibraryRegistrationActionBuilder_DefaultDisplayTextNoSubPath, this.mActionDisplayName, UIUtility.GetEnumDisplayName(this.Action.LibraryFolder.Base), this.Action.LibraryFileName);
            }
            else
            {
                this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.LibraryRegistrationActionBuilder_DefaultDisplayTextWithSubPath, this.mActionDisplayName, UIUtility.GetEnumDisplayName(this.Action.LibraryFolder.Base), UIUtility.TrimLeadingSlash(this.Action.LibraryFolder.SubPath), this.Action.LibraryFileName);
            }
        }

        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            // At least one of UseRegisterServer or UseDllInstall must be set, or the action would
            // register nothing.
            if (this.Action.UseRegisterServer == false && this.Action.UseDllInstall == false)
            {
                errors.AddError(Resources.LibraryRegistrationActionBuilder_NoInstallation);
            }

            // The sub-path is checked against expansion-path characters, while the file name below
            // is checked against the file-name character set.
            char[] invalidExpansionPathChars = PathHelper.GetInvalidExpansionPathChars();
            if (this.Action.LibraryFolder.SubPath != null && this.Action.LibraryFolder.SubPath.IndexOfAny(invalidExpansionPathChars) != -1)
            {
                errors.AddError(Resources.LibraryRegistrationActionBuilder_InvalidTargetPathCharacters);
            }

            if (string.IsNullOrEmpty(this.Action.LibraryFileName))
            {
                errors.AddError(Resources.LibraryRegistrationActionBuilder_NoLibrarySpecified);
            }
            else
            {
                invalidExpansionPathChars = Path.GetInvalidFileNameChars();
                if (this.Action.LibraryFileName != null && this.Action.LibraryFileName.IndexOfAny(invalidExpansionPathChars) != -1)
                {
                    errors.AddError(Resources.LibraryRegistrationActionBuilder_InvalidLibraryFileNameCharacters);
                }
            }

            // Auto is reported as an error, so an action passes validation only with an explicit
            // bitness.
            if (this.Action.Mode == LibraryRegistrationMode.Auto)
            {
                errors.AddError(Resources.LibraryRegistrationActionBuilder_MustSpecifyBitness);
            }
        }

        public override void PrepareForBuild(BuildContext context)
        {
            // Only the two explicit modes are logged; any other mode writes no bitness line.
            if (this.Action.Mode == LibraryRegistrationMode.Use32Bit)
            {
                LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_32Bit);
            }
            else if (this.Action.Mode == LibraryRegistrationMode.Use64Bit)
            {
                LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_64Bit);
            }

            if (this.Action.UseRegisterServer)
            {
                // The same flag logs registration for install actions and unregistration for
                // uninstall actions; other action subclasses log nothing here.
                if (this.Action is InstallLibraryAction)
                {
                    LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_DllRegisterServer);
                }
                else if (this.Action is UninstallLibraryAction)
                {
                    LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_DllUnregisterServer);
                }
            }

            if (this.Action.UseDllInstall)
            {
                // DllInstall lines are grouped in their own log section, and the command line is
                // logged only when it is non-empty.
                using (LogHelper.CreateLogSection(context, Resources.LibraryRegistrationActionBuilder_Log_DllInstall))
                {
                    if (string.IsNullOrEmpty(this.Action.DllInstallCommandLine) == false)
                    {
                        LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_DllInstallCommandLineFormat, this.Action.DllInstallCommandLine);
                    }
                }
            }

            if (this.Action.Silent)
            {
                LogHelper.WriteLine(context, Resources.LibraryRegistrationActionBuilder_Log_Silent);
            }
        }

        public override void StartEditingAction(IServiceProvider provider)
        {
            // With no provider, or when the provider offers no IWindowsFormsActionEditorService,
            // editing does nothing.
            if (provider == null)
            {
                return;
            }

            IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (actionEditorService != null)
            {
                LibraryRegistrationActionBuilderEditor editor = new LibraryRegistrationActionBuilderEditor();
                editor.Builder = this;
                actionEditorService.ShowControl(editor);
            }
        }

        private string mActionDisplayName;
    }
}
