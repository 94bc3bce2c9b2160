/*
 * Lets the user edit a comment action's description in a WinForms panel. BindAction binds the
 * description text box two-way to the builder's Description, pushing each keystroke to the builder
 * and marking it changed; UnbindAction removes that binding and handler. The help picture opens
 * the comment-action help topic.
 */
using System;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	// --------------------------------------------------------		
	[PreserveVisibleNames]
	internal partial class CommentActionBuilderEditor : ActionBuilderEditor
	{

		// --------------------------------------------------------		
		// Constructor
		// --------------------------------------------------------		
		#region Constructor
		public CommentActionBuilderEditor() : base()
		{

			//This call is required by the Windows Form Designer.
			InitializeComponent();		

		}
		#endregion
		
		// --------------------------------------------------------		
		// Dispose
		// --------------------------------------------------------		
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)	{
				if(components != null)	{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		// --------------------------------------------------------		
		// HelpTopic
		// --------------------------------------------------------		
		#region HelpTopic
		protected override EditorHelpTopic HelpTopic
		{
			get {	return EditorHelpTopic.CommentActionEditor;	}
		}

		#endregion
					
		// --------------------------------------------------------		
		// binding building/binding/unbinding methods
		// --------------------------------------------------------		
		#region binding building/binding/unbinding methods

		// Helper property
		private CommentActionBuilder Builder
		{
			// A null base builder passes through as null; a builder of another type throws
			// InvalidCastException.
			get {	return (CommentActionBuilder)base.Builder;	}
		}

		// set bindings
		protected override void BindAction()
		{
			base.BindAction();
			
			// OnPropertyChanged copies the text into Description on every keystroke, not only when
			// the box loses focus.
			Binding binding = new Binding("Text",this.Builder,"Description",true,DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += new BindingCompleteEventHandler(this.binding_BindingComplete);
			
			this.txtDescription.DataBindings.Add(binding);
		}

		// invalidate the builder when the user edits the description text
		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Only control-to-builder pushes count as edits, so filling the box from the builder
			// does not invalidate it.
			if(this.Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)	{
				this.Builder.Invalidate();
			}
		}

		// unset bindings
		protected override void UnbindAction()
		{
			base.UnbindAction();
			
			// The guard makes unbinding do nothing when BindAction never added a binding.
			if(this.txtDescription.DataBindings.Count > 0)
			
			{
				Binding binding = this.txtDescription.DataBindings["Text"];
				// A new delegate still detaches the handler, because delegates compare equal by
				// target and method.
				binding.BindingComplete -= new BindingCompleteEventHandler(this.binding_BindingComplete);

				this.txtDescription.DataBindings.Remove(binding);
			}
			
		}
		#endregion

		#region Event Handlers

		private void picHelp_Click(object sender, System.EventArgs e)
		{
			this.ShowHelp();
		}

		#endregion
	}
}
