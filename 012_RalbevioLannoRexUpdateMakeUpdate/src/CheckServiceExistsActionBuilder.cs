/*
 * Design-time builder for CheckServiceExistsAction. It builds its display text from the service
 * name and property name, reports an error for each of those that is empty, and shows
 * CheckServiceExistsActionBuilderEditor through the editor service.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [global::Ralbevio.LannoRex.Update.Engine.PreserveVisibleNamesAttribute]
    internal class CheckServiceExistsActionBuilder : global::Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder
    {
        public CheckServiceExistsActionBuilder() : base()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base action is of another type.
        /// </summary>
        public CheckServiceExistsAction Action
        {
            get { return (CheckServiceExistsAction)base.Action; }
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
        /// Rebuilds the text before validating, and notifies last, so listeners get the updated
        /// text and the current errors together.
        /// </summary>
        internal void Invalidate()
        {
            resetDisplayText();
            ValidateAction();
            OnActionChanged(EventArgs.Empty); // Wouldn't normally be necessary, but I need the new error icon.
        }

        void resetDisplayText()
        {
            // The text is formatted with the current culture from the resource template, with the
            // service name first and the property name second.
            DisplayText = string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.CheckServiceExistsActionBuilder_DefaultDisplayText, Action.ServiceName, Action.PropertyName);
        }

        /// <summary>
        /// The two checks are separate, so an action with neither value gets two errors.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            if (string.IsNullOrEmpty(Action.ServiceName))
                errors.AddError(Properties.Resources.CheckServiceExistsActionBuilder_NoServiceName);

            if (string.IsNullOrEmpty(Action.PropertyName))
                errors.AddError(Properties.Resources.CheckServiceExistsActionBuilder_NoPropertyName);
        }


        /// <summary>
        /// Returns without effect when there is no provider or editor service; otherwise the new
        /// editor gets this builder before it is shown.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) return;

            IWindowsFormsActionEditorService editorService =
                provider.GetService(typeof(IWindowsFormsActionEditorService))
                    as IWindowsFormsActionEditorService;

            if (editorService != null)
            {
                CheckServiceExistsActionBuilderEditor windowsInstallerFileEditor =
                    new CheckServiceExistsActionBuilderEditor();

                windowsInstallerFileEditor.Builder = this;

                editorService.ShowControl(windowsInstallerFileEditor);
            }
        }
    }
}
