/*
 * Edits one InstallFramework472ActionBuilder's action in a panel. BindAction sets the radio
 * buttons from the action's installer source type and UI mode, and binds the text boxes and check
 * boxes to action properties. The two CheckedChanged handlers turn the current radio selection
 * back into an enum value, write it to the action and invalidate the builder. UnbindAction removes
 * the same bindings BindAction adds, so the two lists must be kept in step. Whether the location
 * box, message panel and shared-property box are enabled follows a radio button or check box
 * through control-only bindings.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal partial class InstallFramework472ActionBuilderEditor : ActionBuilderEditor
    {
        public InstallFramework472ActionBuilderEditor()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override EditorHelpTopic HelpTopic
        {
            get
            {
                return EditorHelpTopic.InstallFramework4ActionEditor;
            }
        }

        /// <summary>
        /// Hides the base Builder with a typed view. The explicit cast throws InvalidCastException
        /// if the base builder is of another type.
        /// </summary>
        private new InstallFramework472ActionBuilder Builder
        {
            get
            {
                return (InstallFramework472ActionBuilder)base.Builder;
            }
        }

        protected override void BindAction()
        {
            base.BindAction();
            // With no builder or action there is nothing to show, so the controls stay unbound.
            // The handlers below make the same check.
            if (Builder == null || Builder.Action == null)
                return;

            AddDescriptionBinding(this.txtDescription);

            // The location box is enabled only while the download radio is checked. This binding
            // links two controls and touches no action property.
            AddControlOnlyBinding(txtInstallerLocation, nameof(Enabled), rdoDownloadInstaller, nameof(rdoDownloadInstaller.Checked));
            // Setting Checked here raises CheckedChanged. If the selection the handler computes
            // equals the stored value, it does not call Invalidate.
            if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
            {
                rdoFullInstaller.Checked = true;
            }
            else if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
            {
                rdoDownloadInstaller.Checked = true;
            }
            else
            {
                rdoWebInstaller.Checked = true;
            }
            // The file name is bound whatever the source type is, so a typed path is kept even
            // while the box is disabled.
            AddActionBinding(txtInstallerLocation, nameof(txtInstallerLocation.Text), nameof(Builder.Action.InstallerFileName));

            // Any UIMode other than FullUI or AutomaticUI, including IntegratedUI, shows as the
            // integrated option.
            if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
            {
                rdoFullUI.Checked = true;
            }
            else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
            {
                rdoAutomaticUI.Checked = true;
            }
            else
            {
                rdoIntegratedUI.Checked = true;
            }

            // Restart options
            AddControlOnlyBinding(pnlMessage, nameof(Enabled), chkPromptToRestart, nameof(chkPromptToRestart.Checked));
            AddActionBinding(chkPromptToRestart, nameof(chkPromptToRestart.Checked), nameof(Builder.Action.PromptToRestart));
            AddActionBinding(txtRestartPrompt, nameof(txtRestartPrompt.Text), nameof(Builder.Action.RestartPrompt));

            AddControlOnlyBinding(txtRestartNeededSharedProperty, nameof(Enabled), chkStoreRestartNeeded, nameof(chkStoreRestartNeeded.Checked));
            AddActionBinding(chkStoreRestartNeeded, nameof(chkStoreRestartNeeded.Checked), nameof(Builder.Action.StoreRestartNeededInSharedProperty));
            AddActionBinding(txtRestartNeededSharedProperty, nameof(txtRestartNeededSharedProperty.Text), nameof(Builder.Action.RestartNeededSharedPropertyName));
        }

        private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                InstallerSourceType sourceType;
                // Full is tested first, then download. With neither checked, the result is
                // WebInstaller.
                if (rdoFullInstaller.Checked)
                    sourceType = InstallerSourceType.FullInstaller;
                else if (rdoDownloadInstaller.Checked)
                    sourceType = InstallerSourceType.DownloadedInstaller;
                else
                    sourceType = InstallerSourceType.WebInstaller;

                // Invalidate runs only on a real change, so a handler firing for the radio that
                // was just unchecked does no extra work.
                if (sourceType != Builder.Action.InstallerSourceType)
                {
                    Builder.Action.InstallerSourceType = sourceType;
                    Builder.Invalidate();
                }
            }
        }

        private void rdoUI_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkInstallerUIMode uiMode;
                if (rdoFullUI.Checked)
                    uiMode = FrameworkInstallerUIMode.FullUI;
                else if (rdoAutomaticUI.Checked)
                    uiMode = FrameworkInstallerUIMode.AutomaticUI;
                else
                    uiMode = FrameworkInstallerUIMode.IntegratedUI;

                // Same guard as for the source type: an unchanged mode leaves the builder
                // untouched.
                if (uiMode != Builder.Action.UIMode)
                {
                    Builder.Action.UIMode = uiMode;
                    Builder.Invalidate();
                }
            }
        }

        protected override void UnbindAction()
        {
            // Each RemoveBinding is keyed by control and property name.
            // txtRestartNeededSharedProperty has two bindings, Enabled and Text, and both must be
            // removed.
            base.UnbindAction();
            RemoveDescriptionBinding(this.txtDescription);

            RemoveBinding(txtInstallerLocation, nameof(Enabled));
            RemoveBinding(txtInstallerLocation, nameof(txtInstallerLocation.Text));
            RemoveBinding(pnlMessage, nameof(Enabled));
            RemoveBinding(chkPromptToRestart, nameof(chkPromptToRestart.Checked));
            RemoveBinding(txtRestartPrompt, nameof(txtRestartPrompt.Text));
            RemoveBinding(txtRestartNeededSharedProperty, nameof(Enabled));
            RemoveBinding(chkStoreRestartNeeded, nameof(chkStoreRestartNeeded.Checked));
            RemoveBinding(txtRestartNeededSharedProperty, nameof(txtRestartNeededSharedProperty.Text));
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }
    }
}
