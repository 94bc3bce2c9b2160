/*
 * Editor panel that lets a user view and change an installer action's settings: its description,
 * installer source and file location, installer UI mode, and restart prompt and shared-property
 * options. BindAction reads the action into the radios and registers the bindings. The two
 * CheckedChanged handlers write radio choices back and invalidate the builder. UnbindAction
 * removes the same bindings again. The handlers check for a null builder and action, so events
 * raised before binding change nothing.
 */
using Ralbevio.LannoRex.Update.Engine;
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    partial class InstallFramework48ActionBuilderEditor : ActionBuilderEditor
    {
        public InstallFramework48ActionBuilderEditor()
        {
            // Only builds the controls; nothing is tied to an action until BindAction runs.
            InitializeComponent();
        }

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.InstallFramework4ActionEditor; }
        }

        private InstallFramework48ActionBuilder Builder
        {
            // Casts the base builder; null passes through as null, while a builder of another type
            // throws InvalidCastException.
            get { return (InstallFramework48ActionBuilder) base.Builder; }
        }

        protected override void BindAction()
        {
            base.BindAction();

            // Without a builder or action, no bindings are added and the controls keep their
            // designer defaults.
            if (Builder == null || Builder.Action == null)
                return;

            AddDescriptionBinding(txtDescription);

            // Ties the location box's Enabled property to the download radio's Checked property
            // without involving the action, so the box follows the radio.
            AddControlOnlyBinding(txtInstallerLocation, "Enabled", rdoDownloadInstaller, "Checked");

            // Any source type other than FullInstaller or DownloadedInstaller is shown as the Web
            // installer. If the user then picks the Web radio, the action is written as
            // WebInstaller.
            if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
            {
                // Setting Checked raises rdoInstaller_CheckedChanged, but the value it derives
                // matches the action's, so nothing is written or invalidated.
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
            // Added after the radios are set, so the file name binding starts from the
            // already-chosen source type.
            AddActionBinding(txtInstallerLocation, "Text", "InstallerFileName");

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
                // If UIMode holds any value other than FullUI or AutomaticUI, checking this radio
                // raises rdoUI_CheckedChanged, which writes IntegratedUI back and invalidates the
                // builder.
                rdoIntegratedUI.Checked = true;
            }

            // The restart-message panel is enabled together with the prompt checkbox; the
            // shared-property box is handled the same way below.
            AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");
            AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
            AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");
            AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
            AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
            AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
        }

        private void rdoInstaller_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                // The value is derived from whichever radio is checked, not from the sender,
                // because the event also fires on the radio that loses its check.
                InstallerSourceType newType;
                if (rdoFullInstaller.Checked)
                {
                    newType = InstallerSourceType.FullInstaller;
                }
                else if (rdoDownloadInstaller.Checked)
                {
                    newType = InstallerSourceType.DownloadedInstaller;
                }
                else
                {
                    newType = InstallerSourceType.WebInstaller;
                }

                // Writing and invalidating only on a real change keeps repeated events for one
                // selection from marking the builder changed.
                if (newType != Builder.Action.InstallerSourceType)
                {
                    Builder.Action.InstallerSourceType = newType;
                    Builder.Invalidate();
                }
            }
        }

        private void rdoUI_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkInstallerUIMode newMode;
                if (rdoFullUI.Checked)
                {
                    newMode = FrameworkInstallerUIMode.FullUI;
                }
                else
                {
                    // When neither the full nor the automatic radio is checked, the mode falls
                    // through to IntegratedUI.
                    if (rdoAutomaticUI.Checked)
                    {
                        newMode = FrameworkInstallerUIMode.AutomaticUI;
                    }
                    else
                    {
                        newMode = FrameworkInstallerUIMode.IntegratedUI;
                    }
                }

                if (newMode != Builder.Action.UIMode)
                {
                    Builder.Action.UIMode = newMode;
                    Builder.Invalidate();
                }
            }
        }

        protected override void UnbindAction()
        {
            // Removes each property pair that BindAction added, including the control-only Enabled
            // links, so rebinding to another action does not stack bindings.
            base.UnbindAction();

            RemoveDescriptionBinding(txtDescription);
            RemoveBinding(txtInstallerLocation, "Enabled");
            RemoveBinding(txtInstallerLocation, "Text");
            RemoveBinding(pnlMessage, "Enabled");
            RemoveBinding(chkPromptToRestart, "Checked");
            RemoveBinding(txtRestartPrompt, "Text");
            RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
            RemoveBinding(chkStoreRestartNeeded, "Checked");
            RemoveBinding(txtRestartNeededSharedProperty, "Text");
        }

        private void picHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }
    }
}
