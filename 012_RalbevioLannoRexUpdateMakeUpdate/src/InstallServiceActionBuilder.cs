/*
 * Builds an action that installs a service: it validates the name, executable and account
 * settings, logs the name and executable at build time, and opens an editor control for changes.
 * The display text is built from the service name, so Invalidate refreshes it after edits.
 */
using System;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    class InstallServiceActionBuilder : ActionBuilder
    {
        #region Constructors

        public InstallServiceActionBuilder()
            : base()
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Throws InvalidCastException if the base action is not an InstallServiceAction.
        /// </summary>
        public new InstallServiceAction Action
        {
            get
            {
                return (InstallServiceAction)base.Action;
            }
        }

        #endregion Properties

        #region Property Initializers

        protected override void InitializeNewAction()
        {
            initialize();
        }

        protected override void InitializeExistingAction()
        {
            initialize();
        }

        private void initialize()
        {
            // Set the default display text
            resetDisplayText();
        }

        #endregion Property Initializers

        internal void Invalidate()
        {
            resetDisplayText();
            base.ValidateAction();
            OnActionChanged(EventArgs.Empty);
        }

        private void resetDisplayText()
        {
           // Example: ServiceName "Spooler" gives Install "Spooler" service.; a null name formats
           // as empty quotes.
           DisplayText = string.Format("Install \"{0}\" service.", Action.ServiceName);
        }

        /// <summary>
        /// The checks are independent, so up to three errors can be added.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            if (string.IsNullOrEmpty(Action.ServiceName))
            {
                errors.AddError("No service name specified.");
            }
            if (string.IsNullOrEmpty(Action.ExeName))
            {
                errors.AddError("No service assembly specified.");
            }

            // A password is required only when an account is given; an empty account needs none.
            if (!string.IsNullOrEmpty(Action.Account) && string.IsNullOrEmpty(Action.Password))
            {
                errors.AddError("Password must be specified if an account is provided.");
            }
            
        }

        /// <summary>
        /// Only logs; no files are copied and no action values are changed, so this builder has no
        /// cleanup.
        /// </summary>
        public override void PrepareForBuild(BuildContext context)
        {
            LogHelper.WriteLine(context, "Service Name: {0}", Action.ServiceName);
            LogHelper.WriteLine(context, "assembly: {0}", Action.ExeName);
        }

        /// <summary>
        /// Does nothing when the provider or its editor service is missing.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null)
                return;

            var editorSvc = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (editorSvc != null)
            {
                var editor = new InstallServiceActionBuilderEditor();
                editor.Builder = this;
                editorSvc.ShowControl(editor);
            }
        }
    }
}
