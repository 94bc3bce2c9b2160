/*
 * Edits the settings of an InstallFramework7ActionBuilder's action. BindAction loads the runtime
 * mode, installer source and UI mode into radio buttons and a checkbox by hand, and links the
 * description and restart options through bindings. The three CheckedChanged handlers write the
 * control state back to the action and call Invalidate only when a value really changes.
 * UnbindAction removes the same bindings BindAction adds, so both lists must be changed together.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal partial class InstallFramework7ActionBuilderEditor : ActionBuilderEditor
    {
        public InstallFramework7ActionBuilderEditor()
        {
            InitializeComponent();
        }

        protected override EditorHelpTopic HelpTopic
        {
            get
            {
                return EditorHelpTopic.InstallFramework7ActionEditor;
            }
        }

        /// <summary>
        /// The cast throws if the base holds a builder of another type; a null builder stays null,
        /// which the null checks in the other methods rely on.
        /// </summary>
        private InstallFramework7ActionBuilder Builder
        {
            get
            {
                return (InstallFramework7ActionBuilder)base.Builder;
            }
        }

        protected override void BindAction()
        {
            base.BindAction();

            // With no builder or action, nothing is bound and the controls keep whatever state
            // they already had.
            if (Builder == null || Builder.Action == null) return;

            AddDescriptionBinding(txtDescription);

            // Any runtime mode other than AspNetCore selects the Desktop button.
            if (Builder.Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
            {
                // Setting Checked raises rdoInstaller_CheckedChanged during loading; that handler
                // writes only when the mode differs, so loading a matching value leaves the action
                // untouched.
                rdoRuntimeAspNet.Checked = true;
            }
            else
            {
                rdoRuntimeDesktop.Checked = true;
            }

            // Any source type other than DownloadedInstaller shows as checked. Unchecking and checking
            // again stores FullInstaller, not the value that was loaded.
            if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
            {
                chkIncludeInstallers.Checked = false;
            }
            else
            {
                chkIncludeInstallers.Checked = true;
            }
           
            // Any UI mode other than FullUI and AutomaticUI selects the integrated button.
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

            // This links two controls and never touches the action, so the prompt text can be
            // edited only while the prompt checkbox is checked.
            AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");
            AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
            AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");
            // Likewise, the property name box is enabled only while the store checkbox is checked.
            AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
            AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
            AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
        }

        /// <summary>
        /// Both runtime buttons share this handler; if the ASP.NET button is not checked, including
        /// a moment when neither is, the mode becomes Desktop.
        /// </summary>
        private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkRuntimeMode mode;

                if (rdoRuntimeAspNet.Checked)
                {
                    mode = FrameworkRuntimeMode.AspNetCore;
                }
                else
                {
                    mode = FrameworkRuntimeMode.Desktop;
                }

                // Comparing first means the paired events from a radio switch invalidate the
                // builder at most once per real change.
                if (mode != Builder.Action.RuntimeMode)
                {
                    Builder.Action.RuntimeMode = mode;
                    Builder.Invalidate();
                }
            }
        }

        /// <summary>
        /// Checked maps to FullInstaller and unchecked to DownloadedInstaller.
        /// </summary>
        private void chkIncludeInstallers_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                InstallerSourceType sourceType;

                if (chkIncludeInstallers.Checked)
                {
                    sourceType = InstallerSourceType.FullInstaller;
                }
                else
                {
                    sourceType = InstallerSourceType.DownloadedInstaller;
                }

                if (sourceType != Builder.Action.InstallerSourceType)
                {
                    Builder.Action.InstallerSourceType = sourceType;
                    Builder.Invalidate();
                }
            }
        }

        /// <summary>
        /// The three UI buttons share this handler; it tests FullUI, then AutomaticUI, and
        /// otherwise uses IntegratedUI.
        /// </summary>
        private void rdoUI_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null)
            {
                FrameworkInstallerUIMode mode;

                if (rdoFullUI.Checked)
                {
                    mode = FrameworkInstallerUIMode.FullUI;
                }
                else if (rdoAutomaticUI.Checked)
                {
                    mode = FrameworkInstallerUIMode.AutomaticUI;
                }
                else
                {
                    mode = FrameworkInstallerUIMode.IntegratedUI;
                }

                if (mode != Builder.Action.UIMode)
                {
                    Builder.Action.UIMode = mode;
                    Builder.Invalidate();
                }
            }
        }

        /// <summary>
        /// Each binding added in BindAction has a matching removal here, keyed by control and
        /// property name.
        /// </summary>
        protected override void UnbindAction()
        {
            base.UnbindAction();

            RemoveDescriptionBinding(txtDescription);
            RemoveBinding(pnlMessage, "Enabled");
            RemoveBinding(chkPromptToRestart, "Checked");
            RemoveBinding(txtRestartPrompt, "Text");
            RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
            RemoveBinding(chkStoreRestartNeeded, "Checked");
            RemoveBinding(txtRestartNeededSharedProperty, "Text");
        }


        private void picHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }
    }
}
