/*
 * Design-time builder for CheckFileExistsAction. It sets the display text from a culture-formatted
 * resource string using the action's file name and property name, reports a validation error for
 * each of those that is empty, and shows a CheckFileExistsActionBuilderEditor through the editor
 * service.
 */
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [global::Ralbevio.LannoRex.Update.Engine.PreserveVisibleNamesAttribute]
    internal class CheckFileExistsActionBuilder : global::Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder
    {
        public CheckFileExistsActionBuilder() : base()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base action is of another type.
        /// </summary>
        public CheckFileExistsAction Action
        {
            get { return (CheckFileExistsAction)base.Action; }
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
        /// Rebuilds the text first and validates second, so the change notification carries both
        /// the new text and the current errors.
        /// </summary>
        internal void Invalidate()
        {
            resetDisplayText();
            ValidateAction();
            OnActionChanged(EventArgs.Empty); // Wouldn't normally be necessary, but I need the new error icon.
        }

        void resetDisplayText()
        {
            DisplayText = string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.CheckFileExistsActionBuilder_DefaultDisplayText, Action.FileName, Action.PropertyName);
        }

        /// <summary>
        /// Both checks run independently, so an action missing both values gets two errors.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            if (string.IsNullOrEmpty(Action.FileName))
                errors.AddError(Properties.Resources.ReadFileVersionActionBuilder_NoFileName);

            if (string.IsNullOrEmpty(Action.PropertyName))
                errors.AddError(Properties.Resources.ReadFileVersionActionBuilder_NoPropertyName);
        }

        /// <summary>
        /// Does nothing when there is no provider or the editor service is unavailable; the editor
        /// receives this builder before it is shown.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) return;

            IWindowsFormsActionEditorService editorService =
                provider.GetService(typeof(IWindowsFormsActionEditorService))
                    as IWindowsFormsActionEditorService;

            if (editorService != null)
            {
                CheckFileExistsActionBuilderEditor windowsInstallerFileEditor =
                    new CheckFileExistsActionBuilderEditor();

                windowsInstallerFileEditor.Builder = this;

                editorService.ShowControl(windowsInstallerFileEditor);
            }
        }
    }
}
