/*
 * Design-time builder for CheckFolderExistsAction. It formats the display text from the action's
 * folder string and property name, validates the folder and property, and opens
 * CheckFolderExistsActionBuilderEditor through the editor service when one is available.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [global::Ralbevio.LannoRex.Update.Engine.PreserveVisibleNamesAttribute]
    internal class CheckFolderExistsActionBuilder : global::Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder
    {
        public CheckFolderExistsActionBuilder() : base()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base action is of another type.
        /// </summary>
        public CheckFolderExistsAction Action
        {
            get { return (CheckFolderExistsAction)base.Action; }
        }

        protected override void InitializeNewAction()
        {
            initialize();
        }

        void initialize()
        {
            resetDisplayText();
        }

        /// <summary>
        /// The order is: rebuild the display text, then validate, then notify, so listeners see
        /// both the new text and the current errors.
        /// </summary>
        internal void Invalidate()
        {
            resetDisplayText();
            ValidateAction();
            OnActionChanged(EventArgs.Empty); // Wouldn't normally be necessary, but I need the new error icon.
        }

        void resetDisplayText()
        {
            // GetFolderString supplies the folder part of the text, formatted with the current
            // culture.
            DisplayText = string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.CheckFolderExistsActionBuilder_DefaultDisplayText,
                Action.GetFolderString(), Action.PropertyName);
        }

        /// <summary>
        /// A folder error is raised only for an ApplicationFolder base with an empty sub-path;
        /// other bases pass even when the sub-path is empty.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            if (Action.TargetFolder.Base == TargetFolderBase.ApplicationFolder
                && string.IsNullOrEmpty(Action.TargetFolder.SubPath))
            {
                errors.AddError(Properties.Resources.CheckFolderExists_NoDirectory);
            }

            if (string.IsNullOrEmpty(Action.PropertyName))
                errors.AddError(Properties.Resources.ReadFileVersionActionBuilder_NoPropertyName);
        }

        /// <summary>
        /// Returns without effect when there is no provider or editor service; otherwise it passes
        /// this builder to a new editor and shows it.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) return;

            IWindowsFormsActionEditorService editorService =
                provider.GetService(typeof(IWindowsFormsActionEditorService))
                    as IWindowsFormsActionEditorService;

            if (editorService != null)
            {
                CheckFolderExistsActionBuilderEditor windowsInstallerFileEditor =
                    new CheckFolderExistsActionBuilderEditor();

                windowsInstallerFileEditor.Builder = this;

                editorService.ShowControl(windowsInstallerFileEditor);
            }
        }
    }
}
