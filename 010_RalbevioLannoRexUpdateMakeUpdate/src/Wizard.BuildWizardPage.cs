using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Provides a base for build wizard pages.
    /// </summary>
    class BuildWizardPage : WizardPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuildWizardPage"/> class.
        /// </summary>
        public BuildWizardPage()
        {
            
        }

        /// <summary>
        /// Does nothing here; derived pages may override it to respond when the accept button
        /// changes.
        /// </summary>
        internal virtual void HandleAcceptButtonChanged()
        {
        }
    }
}
