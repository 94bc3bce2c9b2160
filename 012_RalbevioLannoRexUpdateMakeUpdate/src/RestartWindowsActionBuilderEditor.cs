/*
 * This is an editor panel for a restart-Windows action. BindAction ties the description box to the
 * builder and the message box to the builder's action, pushing each keystroke back, and copies the
 * action's prompt and abort flags into the check boxes. Check-box changes are written to the
 * action only when they differ, and then Invalidate is called on the builder; completed
 * text-binding updates also call Invalidate. UnbindAction detaches the handlers and removes the
 * bindings that BindAction added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    using Properties = MakeUpdate.Properties;

    [PreserveVisibleNames]
    internal partial class RestartWindowsActionBuilderEditor : ActionBuilderEditor
    {
        public RestartWindowsActionBuilderEditor()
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
            get { return EditorHelpTopic.RestartWindowsActionEditor; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if base.Builder holds another builder type, and it
        /// yields null when base.Builder is null.
        /// </summary>
        private RestartWindowsActionBuilder Builder
        {
            get { return (RestartWindowsActionBuilder)base.Builder; }
        }

        protected override void BindAction()
        {
            base.BindAction();

            Binding binding;

            binding = new Binding("Text", Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
            binding.BindingComplete += binding_BindingComplete;
            this.txtDescription.DataBindings.Add(binding);

            binding = new Binding("Text", Builder.Action, "Message", true, DataSourceUpdateMode.OnPropertyChanged);
            binding.BindingComplete += binding_BindingComplete;
            this.txtMessage.DataBindings.Add(binding);

            // Setting Checked raises CheckedChanged only when the value actually changes; the
            // handler then finds equal values and does not call Invalidate.
            chkPrompt.Checked = Builder.Action.PromptUser;

            chkAbortIfFailed.Checked = Builder.Action.AbortIfFailed;
        }

        private void chkPrompt_CheckedChanged(object sender, EventArgs e)
        {
            pnlMessage.Enabled = chkPrompt.Checked;
            // This comparison keeps the builder from being marked changed when the check box was
            // merely loaded from the action.
            if (Builder.Action.PromptUser != chkPrompt.Checked)
            {
                Builder.Action.PromptUser = chkPrompt.Checked;
                Builder.Invalidate();
            }
        }

        private void chkAbortIfFailed_CheckedChanged(object sender, EventArgs e)
        {
            if (Builder.Action.AbortIfFailed != chkAbortIfFailed.Checked)
            {
                Builder.Action.AbortIfFailed = chkAbortIfFailed.Checked;
                Builder.Invalidate();
            }
        }

        void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // Only DataSourceUpdate counts: an edit pushed from a control into the builder or
            // action, not a value formatted into the control.
            if (Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
                Builder.Invalidate();
        }

        protected override void UnbindAction()
        {
            base.UnbindAction();

            // The count check skips the "Text" lookup and removal when nothing is bound, such as
            // when UnbindAction runs before BindAction.
            if (this.txtDescription.DataBindings.Count > 0)
            {
                Binding description
                    = this.txtDescription.DataBindings["Text"];
                description.BindingComplete -= binding_BindingComplete;
                this.txtDescription.DataBindings.Remove(description);
            }

            if (this.txtMessage.DataBindings.Count > 0)
            {
                Binding message
                    = this.txtMessage.DataBindings["Text"];
                message.BindingComplete -= binding_BindingComplete;
                this.txtMessage.DataBindings.Remove(message);
            }
        }


        #region Form controls

        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        #endregion Form controls
    }
}
