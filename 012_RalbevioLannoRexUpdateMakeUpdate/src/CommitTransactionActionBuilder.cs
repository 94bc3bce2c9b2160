/*
 * Builds the commit step of a transaction: its display text names the transaction key, and
 * validation rejects a second commit step for the same key anywhere in the project.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for the step that commits the transaction a BeginTransaction step opened.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class CommitTransactionActionBuilder : TransactedDataActionBuilder
	{
		public new CommitTransactionAction Action
		{
			get { return (CommitTransactionAction)base.Action; }
		}

		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.CommitTransactionActionBuilder_DisplayText, Action.TransactionKey);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			base.ValidateActionCore(errors);

			// Without a project there are no other lists to compare against, so only the base
			// checks apply.
			if (Project == null)
				return;
			foreach (ProjectActionList actionList in Project.ActionLists)
			{
				foreach (ActionBuilder builder in actionList.ActionBuilders)
				{
					// Every other commit builder in the project is compared by key. The first
					// match adds one error and ends the scan, so two commits with key "A" each get
					// a single duplicate error when validated.
					if ((builder != this) && (builder is CommitTransactionActionBuilder) && (((CommitTransactionActionBuilder)builder).Action.TransactionKey == Action.TransactionKey))
					{
						errors.AddError(Resources.CommitTransactionActionBuilder_Error_DuplicateKey);
						return;
					}
				}
			}
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				// The editor is shared with the other transacted data steps.
				TransactedDataActionBuilderEditor editor = new TransactedDataActionBuilderEditor();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
