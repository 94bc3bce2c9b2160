/*
 * Edits one InstallFramework6ActionBuilder's action. BindAction copies the runtime mode, installer
 * source and UI mode onto radio buttons and a checkbox by hand, and data-binds the description and
 * restart fields. The CheckedChanged handlers write those three choices back onto the action, and
 * call Builder.Invalidate only when the value really changed. UnbindAction removes exactly the
 * bindings BindAction added, so any binding added to one must also be handled in the other.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames()]
    internal partial class InstallFramework6ActionBuilderEditor : ActionBuilderEditor
    {
        #region Designer Variables
        private System.ComponentModel.IContainer components;
        private CheckBox chkStoreRestartNeeded;
        private ToolTip toolTip;
        private Label label2;
        private ExpansionTextBox txtRestartNeededSharedProperty;
        private Label ActionDescription;
        private Panel pnlMessage;
        private Label label1;
        private ExpansionTextBox txtRestartPrompt;
        private GroupBox groupBox1;
        private RadioButton rdoRuntimeAspNet;
        private RadioButton rdoRuntimeDesktop;
        private GroupBox groupBox2;
        private RadioButton rdoAutomaticUI;
        private RadioButton rdoIntegratedUI;
        private RadioButton rdoFullUI;
        private TextBox txtDescription;
        private CheckBox chkPromptToRestart;
        private PictureBox picHelp;
        private CheckBox chkIncludeInstallers;

        #endregion

        #region Constructors

        public InstallFramework6ActionBuilderEditor() : base() 
        {
            InitializeComponent();
        }

        #endregion

        #region Destructors

        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent, so this check only matters if disposal
            // runs before that call.
            if(disposing && components != null) 
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Properties

        protected override EditorHelpTopic HelpTopic => EditorHelpTopic.InstallFramework6ActionEditor;

        /// <summary>
        /// A null base Builder stays null through this cast; a builder of any other type throws
        /// InvalidCastException.
        /// </summary>
        private InstallFramework6ActionBuilder Builder => (InstallFramework6ActionBuilder)base.Builder;
        #endregion

        #region Protected Methods
        protected override void BindAction()
        {
            base.BindAction();

            // With no builder or action, nothing is bound and the controls keep their designer
            // defaults.
            if(Builder == null || Builder.Action == null) return;

            AddDescriptionBinding(txtDescription);

            // Setting Checked here raises rdoInstaller_CheckedChanged. The value it reads back
            // equals the action's current mode, so it neither writes nor invalidates.
            if (Builder.Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
                rdoRuntimeAspNet.Checked = true;
            else
                rdoRuntimeDesktop.Checked = true;

            // Only DownloadedInstaller leaves the box unchecked, so any other source type shows as
            // included. Toggling the box then writes FullInstaller.
            if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
                chkIncludeInstallers.Checked = false;
            else
                chkIncludeInstallers.Checked = true;

            // Any UIMode other than FullUI or AutomaticUI is shown as IntegratedUI.
            // rdoUI_CheckedChanged uses the same fallback.
            if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
                rdoFullUI.Checked = true;
            else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
                rdoAutomaticUI.Checked = true;
            else
                rdoIntegratedUI.Checked = true;

            // pnlMessage's Enabled follows the checkbox directly and is never stored on the
            // action.
            AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");
            AddActionBinding(chkPromptToRestart, "Checked", nameof(Builder.Action.PromptToRestart));
            AddActionBinding(txtRestartPrompt, "Text", nameof(Builder.Action.RestartPrompt));

            AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
            AddActionBinding(chkStoreRestartNeeded, "Checked", nameof(Builder.Action.StoreRestartNeededInSharedProperty));
            AddActionBinding(txtRestartNeededSharedProperty, "Text", nameof(Builder.Action.RestartNeededSharedPropertyName));
        }

        private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder == null || Builder.Action == null) return;

            // Both runtime radios share this handler, so one switch can call it twice. The mode is
            // read from rdoRuntimeAspNet alone, so the second call finds the value unchanged and
            // skips the write.
            var newInstallerType = rdoRuntimeAspNet.Checked ? FrameworkRuntimeMode.AspNetCore : FrameworkRuntimeMode.Desktop;

            if (newInstallerType != Builder.Action.RuntimeMode)
            {
                Builder.Action.RuntimeMode = newInstallerType;
                // Invalidate runs only after a real change, so repeated events do not mark the
                // builder dirty more than once.
                Builder.Invalidate();
            }
        }

        private void chkIncludeInstallers_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder == null || Builder.Action == null) return;

            // Checked maps to FullInstaller. Unchecking an action that held some other
            // non-downloaded source type therefore stores DownloadedInstaller.
            var newSource = chkIncludeInstallers.Checked ? InstallerSourceType.FullInstaller : InstallerSourceType.DownloadedInstaller;

            if (newSource != Builder.Action.InstallerSourceType)
            {
                Builder.Action.InstallerSourceType = newSource;
                Builder.Invalidate();
            }
        }

        private void rdoUI_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder == null || Builder.Action == null) return;

            FrameworkInstallerUIMode newMode;

            // The mode comes from the state of all three buttons, not from sender. Every call
            // during one switch therefore settles on the same mode.
            if (rdoFullUI.Checked)
                newMode = FrameworkInstallerUIMode.FullUI;
            else if (rdoAutomaticUI.Checked)
                newMode = FrameworkInstallerUIMode.AutomaticUI;
            else
                newMode = FrameworkInstallerUIMode.IntegratedUI;

            if (newMode != Builder.Action.UIMode)
            {
                Builder.Action.UIMode = newMode;
                Builder.Invalidate();
            }
        }

        protected override void UnbindAction()
        {
            // The radio and checkbox choices are set by hand in BindAction, not bound, so only the
            // data bindings are removed here.
            base.UnbindAction();

            RemoveDescriptionBinding(txtDescription);

            // Each removal matches one AddControlOnlyBinding or AddActionBinding call in
            // BindAction, keyed by control and property name.
            RemoveBinding(pnlMessage, "Enabled");
            RemoveBinding(chkPromptToRestart, "Checked");
            RemoveBinding(txtRestartPrompt, "Text");

            RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
            RemoveBinding(chkStoreRestartNeeded, "Checked");
            RemoveBinding(txtRestartNeededSharedProperty, "Text");
        }

        #endregion
        #region Event Handlers
        
        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }       
        #endregion
    }
}
