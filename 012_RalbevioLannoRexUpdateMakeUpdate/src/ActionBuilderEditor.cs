/*
 * Base user control for editing an ActionBuilder. Assigning Builder first tears down the bindings
 * for the previous builder through UnbindAction, then builds them for the new one through
 * BindAction, and subclasses override both. Subclasses call the Add helpers inside BindAction to
 * wire controls to the builder's Description or to properties of its Action, and call the matching
 * Remove helpers in UnbindAction. Bindings made by AddDescriptionBinding and AddActionBinding
 * report to one shared completion handler. That handler forwards data errors to OnBindingError and
 * pushes into the data source to OnActionUpdated. F1 help shows the topic given by HelpTopic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNamesAttribute()]
    internal class ActionBuilderEditor : UserControl
    {
        private ActionBuilder mBuilder;
        private IContainer components;

        public ActionBuilderEditor() : base()
        {
            // Scaling follows the screen DPI rather than the font size.
            base.AutoScaleMode = AutoScaleMode.Dpi;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Builder runs the subclass's UnbindAction, so bindings to the builder
                // are released before the control is disposed.
                this.Builder = null;
                
                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Properties (Public/Protected)

        public ActionBuilder Builder
        {
            get { return this.mBuilder; }
            set
            {
                // Reassigning the same builder does nothing, so the bindings are not torn down and
                // rebuilt.
                if (this.mBuilder == value)
                    return;

                // UnbindAction runs while mBuilder still holds the old builder, so it can reach
                // that builder; BindAction runs only after the new value is stored.
                if (this.mBuilder != null)
                    this.UnbindAction();

                this.mBuilder = value;

                if (this.mBuilder != null)
                    this.BindAction();
            }
        }

        protected virtual EditorHelpTopic HelpTopic
        {
            // The base returns the enum value cast from -1; subclasses override this to name their
            // own topic.
            get { return (EditorHelpTopic)(-1); }
        }

        #endregion

        #region Methods (Protected)

        protected override void OnHelpRequested(HelpEventArgs e)
        {
            this.ShowHelp();

            // Marking the event handled stops it from bubbling to parent controls, so only this
            // editor's topic is shown.
            e.Handled = true;
        }

        protected void ShowHelp()
        {
            EditorHelpUtility.ShowHelpTopic(this.HelpTopic);
        }

        protected virtual void UnbindAction()
        {
        }

        protected virtual void BindAction()
        {
        }

        protected void AddDescriptionBinding(TextBox textBox)
        {
            // With OnPropertyChanged, each edit of the text box is pushed into Description at once
            // rather than on validation.
            Binding binding = new Binding("Text", this.Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
            binding.BindingComplete += this.binding_BindingComplete;

            textBox.DataBindings.Add(binding);
        }

        protected void AddActionBinding(Control control, string controlPropertyName, string actionPropertyName)
        {
            // This binds to the builder's Action object, so it can only be called while Builder is
            // non-null.
            Binding binding = new Binding(controlPropertyName, this.Builder.Action, actionPropertyName, true, DataSourceUpdateMode.OnPropertyChanged);
            binding.BindingComplete += this.binding_BindingComplete;

            control.DataBindings.Add(binding);
        }

        protected static void AddControlOnlyBinding(Control targetControl, string targetPropertyName, Control sourceControl, string sourcePropertyName)
        {
            // This links two controls directly without the completion handler, so errors and
            // updates on it never reach OnBindingError or OnActionUpdated.
            Binding binding = new Binding(targetPropertyName, sourceControl, sourcePropertyName);
            binding.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;

            targetControl.DataBindings.Add(binding);
        }

        protected void RemoveDescriptionBinding(TextBox textBox)
        {
            this.RemoveBinding(textBox, "Text");
        }

        protected void RemoveBinding(Control control, string bindingPropertyName)
        {
            if (control.DataBindings.Count > 0)
            {
                // The indexer returns null when the control has no binding for that property name,
                // and the outer guard skips the lookup when there are no bindings at all.
                Binding binding = control.DataBindings[bindingPropertyName];
                if (binding != null)
                {
                    // Unsubscribing before removal keeps the removed binding from calling back
                    // into this editor.
                    binding.BindingComplete -= this.binding_BindingComplete;
                    control.DataBindings.Remove(binding);
                }
            }
        }

        protected virtual void OnActionUpdated()
        {
        }

        protected virtual void OnBindingError(BindingCompleteEventArgs e)
        {
        }

        #endregion

        #region Event Handling (Private)

        private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // A failed push into the source still has DataSourceUpdate context, so both callbacks
            // can run for one event, with the error reported first.
            if (e.BindingCompleteState == BindingCompleteState.DataError)
                this.OnBindingError(e);

            // Once Builder has been cleared, the update callback is skipped.
            if (this.Builder != null)
            {
                if (e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
                    this.OnActionUpdated();
            }
        }

        #endregion
    }
}
