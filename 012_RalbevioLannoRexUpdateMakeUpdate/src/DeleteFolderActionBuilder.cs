/*
 * Builds a delete-folder action in the same way as the create-folder builder. The display text
 * names the target folder's base, plus the sub path when one is set. Validation adds one error
 * when the sub path contains characters that PathHelper marks invalid for expansion paths. Editing
 * shows a DeleteFolderActionBuilderEditor when the service provider offers the Windows Forms
 * editor service. Invalidate must be called after the target folder changes, because nothing else
 * here refreshes the text or the errors.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    [Serializable]
    [PreserveVisibleNames()]
    class DeleteFolderActionBuilder : ActionBuilder, IProjectReferenceActionBuilder {

        #region Constructors (1)

        public DeleteFolderActionBuilder() {
        }

        #endregion


        #region Properties (2) 
        public DeleteFolderAction Action {
            // A cast of base.Action. It throws InvalidCastException if the stored action is not a
            // DeleteFolderAction.
            get { return (DeleteFolderAction) base.Action; }
        }

        internal IActionProject Project {
            get { return ((IProjectReferenceActionBuilder) this).Project; }
        }

        /// <summary>
        /// Backing store for the project, written through the interface and read through the
        /// internal Project property.
        /// </summary>
        IActionProject IProjectReferenceActionBuilder.Project { get; set; }
        #endregion Properties 

        #region Methods (3) 

        // Protected Methods (2) 

        protected override void InitializeNewAction() {
            initialize();
        }

        protected override void InitializeExistingAction() {
            initialize();
        }

        private void initialize() {
            ResetDisplayText();
        }

        internal void Invalidate() {
            // The order matters. The new text exists before validation runs, and OnActionChanged
            // is raised last, once both text and errors reflect the change.
            ResetDisplayText();
            this.ValidateAction();
            this.OnActionChanged(EventArgs.Empty);
        }

        protected virtual void ResetDisplayText() {
            // A null or empty sub path uses the shorter resource format with one argument.
            // Otherwise the format gets the base name and the trimmed sub path.
            if (string.IsNullOrEmpty(Action.TargetFolder.SubPath)) {
                base.DisplayText = string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.DeleteFolderActionBuilder_DefaultDisplayTextNoSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
            } else {
                base.DisplayText = string.Format(CultureInfo.CurrentCulture, Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.DeleteFolderActionBuilder_DefaultDisplayTextWithSubPath, UIUtility.GetEnumDisplayName(Action.TargetFolder.Base), UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
            }
        }

        protected override void ValidateActionCore(ValidationErrorCollection errors) {
            bool subPathHasInvalidChars = false;
            char[] badChars = PathHelper.GetInvalidExpansionPathChars();
            // The null guard keeps IndexOfAny from being called on a missing sub path.
            if (Action.TargetFolder.SubPath != null && Action.TargetFolder.SubPath.IndexOfAny(badChars) != -1) {
                subPathHasInvalidChars = true;
            }
            if (subPathHasInvalidChars) {
                // Only one error is added, however many bad characters appear.
                errors.AddError(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.FolderActionBuilder_InvalidTargetPathCharacters);
            }
        }

        #endregion Methods 

        /// <summary>
        /// Tells the ActionBuilder to start the process of editing the action that it encapsulates.  
        /// </summary>
        /// <param name="provider">The provider object that provides service objects that the ActionBuilder can use to configure its edit environment.</param>
        public override void StartEditingAction(IServiceProvider provider) {
            if (provider == null) return;

            // The `as` cast yields null for a missing or mismatched service, and in that case the
            // method shows nothing.
            IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (editorService != null) {
                DeleteFolderActionBuilderEditor control = new DeleteFolderActionBuilderEditor();
                control.Builder = this;
                editorService.ShowControl(control);
            }
        }
    }
}
