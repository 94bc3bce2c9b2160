/*
 * Builds a comment step at design time: the step keeps a fixed default display text, is
 * revalidated on request and is edited in a CommentActionBuilderEditor shown through the host's
 * editor service.
 */
using System;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for a comment: a step that only carries its description.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class CommentActionBuilder : ActionBuilder
	{
		protected override void InitializeNewAction()
		{
			DisplayText = Resources.CommentActionBuilder_DefaultDisplayText;
		}

		/// <summary>
		/// A loaded comment gets the same default display text as a new one, and nothing in the
		/// action changes it here.
		/// </summary>
		protected override void InitializeExistingAction()
		{
			DisplayText = Resources.CommentActionBuilder_DefaultDisplayText;
		}

		/// <summary>
		/// Validation runs before ActionChanged is raised, so listeners see the current errors.
		/// </summary>
		internal void Invalidate()
		{
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				CommentActionBuilderEditor editor = new CommentActionBuilderEditor();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
