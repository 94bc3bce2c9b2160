using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    /// <summary>
    /// Represents the editor for the FindServiceByName action builder.
    /// </summary>
    partial class FindServiceByNameActionBuilderEditor : ActionBuilderEditor {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindServiceByNameActionBuilderEditor"/> class.
        /// </summary>
        public FindServiceByNameActionBuilderEditor() {
            InitializeComponent();

            // Only these two values are offered, so the cast in the selection handler always finds
            // this item type.
            cboFailureAction.Items.Add( new SimpleValueTypeListItem<DataReadFailureAction>( DataReadFailureAction.UseDefaultValue, Resources.DataReadFailureAction_UseDefaultValue ) );
            cboFailureAction.Items.Add( new SimpleValueTypeListItem<DataReadFailureAction>( DataReadFailureAction.AbortUpdate, Resources.DataReadFailureAction_AbortUpdate ) );
        }

        private new FindServiceByNameActionBuilder Builder {
            get { return (FindServiceByNameActionBuilder)base.Builder; }
        }

        /// <summary>
        /// Gets the help topic associated with the editor.
        /// </summary>
        /// <value>The help topic associated with the editor.</value>
        protected override EditorHelpTopic HelpTopic {
            get { return EditorHelpTopic.FindServiceByNameActionEditor; }
        }

        /// <summary>
        /// Binds the editor to the action.
        /// </summary>
        protected override void BindAction() {
            // Call the base
            base.BindAction();

            // Initialize data binding
            AddDescriptionBinding( this.txtDescription );
            AddActionBinding( this.txtServiceName, "Text", "ServiceNameToSearchFor" );
            AddActionBinding( this.txtSPDirectoryResults, "Text", "SPToReadResultTo" );
            AddActionBinding( this.txtDefaultValue, "Text", "DefaultValue" );

            cboFailureAction.SelectedItem = Builder.Action.FailureAction;
            // The handler is attached after the initial selection is set, so loading the editor
            // does not write the failure action back or invalidate the builder.
            cboFailureAction.SelectedIndexChanged += cboFailureAction_SelectedIndexChanged;
            // The default value only applies when the step falls back instead of aborting, so its
            // panel is shown just for that choice.
            pnlDefaultValue.Visible = Builder.Action.FailureAction == DataReadFailureAction.UseDefaultValue;
        }

        void cboFailureAction_SelectedIndexChanged( object sender, System.EventArgs e ) {
            Builder.Action.FailureAction = ( (SimpleValueTypeListItem<DataReadFailureAction>)cboFailureAction.SelectedItem ).Value;
            // The combo box is not data-bound, so the builder is invalidated here explicitly
            // rather than through OnActionUpdated.
            Builder.Invalidate();
            pnlDefaultValue.Visible = Builder.Action.FailureAction == DataReadFailureAction.UseDefaultValue;
        }

        /// <summary>
        /// Unbinds the editor from the action.
        /// </summary>
        protected override void UnbindAction() {
            // Call the base
            base.UnbindAction();

            // Reset data binding
            RemoveBinding( this.txtDescription, "Text" );
            RemoveBinding( this.txtSPDirectoryResults, "Text" );
            RemoveBinding( this.txtServiceName, "Text" );
            RemoveBinding( this.txtDefaultValue, "Text" );
            // Detaching keeps a later BindAction from adding a second handler that would write to
            // a builder no longer shown.
            cboFailureAction.SelectedIndexChanged -= cboFailureAction_SelectedIndexChanged;
        }

        /// <summary>
        /// Called after the action has been updated via data binding.
        /// </summary>
        protected override void OnActionUpdated() {
            // Builder is null whenever no builder is bound, since the cast of a null base value
            // yields null.
            if( Builder != null ) Builder.Invalidate();
        }

        private void picHelp_Click( object sender, System.EventArgs e ) {
            ShowHelp();
        }
    }
}
