/*
 * Edits a replace-public-key action builder by binding the description box to the builder's
 * Description and the key box to its action's NewKey, each pushing to the source on every change.
 * Every successful write back to the source makes the builder invalidate itself, and UnbindAction
 * detaches both bindings.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
	internal partial class ReplacePublicKeyActionBuilderEditor : ActionBuilderEditor
	{

		public ReplacePublicKeyActionBuilderEditor()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.ReplacePublicKeyActionEditor; }
		}

		private ReplacePublicKeyActionBuilder Builder
		{
			// The cast throws if the base builder is of another type, while a null base builder
			// stays null.
			get { return (ReplacePublicKeyActionBuilder)base.Builder; }
		}
		
		protected override void BindAction()
		{
			base.BindAction();

			var d = new Binding("Text", Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
            d.BindingComplete += binding_BindingComplete;
            txtDescription.DataBindings.Add(d);
			
            d = new Binding("Text", Builder.Action, "NewKey", true, DataSourceUpdateMode.OnPropertyChanged);
            d.BindingComplete += binding_BindingComplete;
            txtNewKey.DataBindings.Add(d);
		}

		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Only pushes from the control into the data source count as edits, so formatting
			// values onto the box does not invalidate the builder.
			if (Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate) {
				Builder.Invalidate();
			}
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();

			// With no bindings this is a no-op, so unbinding a box that was never bound is
			// harmless.
			if (txtDescription.DataBindings.Count > 0) {
				var b = txtDescription.DataBindings["Text"];
				// A new delegate for the same method and instance equals the one added in
				// BindAction, so this unsubscribes it.
				b.BindingComplete -= new BindingCompleteEventHandler(binding_BindingComplete);
				txtDescription.DataBindings.Remove(b);
			}
            if (txtNewKey.DataBindings.Count > 0)
            {
                var b = txtNewKey.DataBindings["Text"];
                b.BindingComplete -= new BindingCompleteEventHandler(binding_BindingComplete);
                txtNewKey.DataBindings.Remove(b);
            }
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}

	}
}
