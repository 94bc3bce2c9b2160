/*
 * Edits a stop-service action. The description is bound to the builder, and the service name and
 * timeout seconds are bound to the builder's action, each pushing edits back as the text changes.
 * Every data-source update through a binding, and every change of the timeout combo, calls
 * Invalidate on the builder. BindAction attaches the bindings and the combo handler, and
 * UnbindAction detaches the three text bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames()]
	internal partial class StopServiceActionBuilderEditor : ActionBuilderEditor
	{
		#region Constructors
		public StopServiceActionBuilderEditor() : 
			this(null)
		{
		}

		/// <summary>
		/// The parameterless constructor passes null, so the editor has no builder until one is
		/// assigned.
		/// </summary>
		public StopServiceActionBuilderEditor(StopServiceActionBuilder builder)
		{
			InitializeComponent();

			// The combo holds two items carrying a bool: true is shown with the abort text and
			// false with the continue text, and the selected item's value becomes
			// RollbackOnTimeout.
			this.cboTimeoutAction.Items.Add(new SimpleValueTypeListItem<bool>(true, Resources.ServiceTimeout_Abort));
			this.cboTimeoutAction.Items.Add(new SimpleValueTypeListItem<bool>(false, Resources.ServiceTimeout_Continue));

			base.Builder = builder;
		}
		#endregion

		#region IDispose Implementation
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		protected override EditorHelpTopic HelpTopic
		{
			get
			{
				return EditorHelpTopic.StopServiceActionEditor;
			}
		}

		/// <summary>
		/// Narrows the base builder to the stop-service type; the cast throws if a builder of
		/// another type was assigned.
		/// </summary>
		private new StopServiceActionBuilder Builder
		{
			get { return (StopServiceActionBuilder)base.Builder; }
		}
		#endregion

		#region Methods
		protected override void BindAction()
		{
			base.BindAction();

			Binding binding = new Binding("Text", this.Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtDescription.DataBindings.Add(binding);

			binding = new Binding("Text", this.Builder.Action, "ServiceName", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtServiceName.DataBindings.Add(binding);

			binding = new Binding("Text", this.Builder.Action, "TimeoutSeconds", true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += this.binding_BindingComplete;
			this.txtTimeout.DataBindings.Add(binding);

			// The handler is attached only after the initial selection is set, so showing the
			// stored value does not write it back or invalidate the builder.
			this.cboTimeoutAction.SelectedItem = this.Builder.Action.RollbackOnTimeout;
			this.cboTimeoutAction.SelectedIndexChanged += this.cboTimeoutAction_SelectedIndexChanged;
		}

		private void cboTimeoutAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.Builder.Action.RollbackOnTimeout = ((SimpleValueTypeListItem<bool>)this.cboTimeoutAction.SelectedItem).Value;
			this.Builder.Invalidate();
		}

		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Only DataSourceUpdate completions count as user edits; completions that push data
			// into the control are ignored.
			if (this.Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
			{
				this.Builder.Invalidate();
			}
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();

			// Each control is checked for a binding first, so unbinding does nothing for controls
			// that were never bound; the handler is removed before the binding so no callback
			// stays attached.
			if (this.txtDescription.DataBindings.Count > 0)
			{
				Binding binding = this.txtDescription.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtDescription.DataBindings.Remove(binding);
			}
			if (this.txtServiceName.DataBindings.Count > 0)
			{
				Binding binding = this.txtServiceName.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtServiceName.DataBindings.Remove(binding);
			}
			if (this.txtTimeout.DataBindings.Count > 0)
			{
				Binding binding = this.txtTimeout.DataBindings["Text"];
				binding.BindingComplete -= this.binding_BindingComplete;
				this.txtTimeout.DataBindings.Remove(binding);
			}
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			this.ShowHelp();
		}
		#endregion
	}
}
