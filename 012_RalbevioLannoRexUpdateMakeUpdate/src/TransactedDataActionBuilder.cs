using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Base builder of the steps that run inside a transaction a BeginTransaction step opens: checks
	/// that the transaction key names such a step, that this step follows it and precedes its
	/// CommitTransaction step in the same action list.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal abstract class TransactedDataActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
	{
		private IActionProject mProject;

		public new TransactedDataAction Action
		{
			get { return (TransactedDataAction)base.Action; }
		}

		internal IActionProject Project
		{
			get { return mProject; }
		}

		IActionProject IProjectReferenceActionBuilder.Project
		{
			get { return mProject; }
			set { mProject = value; }
		}

		/// <summary>
		/// A new step takes the key of the project's last BeginTransaction step (none: empty).
		/// </summary>
		protected override void InitializeNewAction()
		{
			Action.TransactionKey = string.Empty;
			if (mProject != null)
			{
				foreach (ProjectActionList actionList in mProject.ActionLists)
				{
					foreach (ActionBuilder builder in actionList.ActionBuilders)
					{
						if (builder is BeginTransactionActionBuilder)
							Action.TransactionKey = ((BeginTransactionActionBuilder)builder).Action.TransactionKey;
					}
				}
			}
			InitializeNewActionCore();
			ResetDisplayText();
		}

		protected virtual void InitializeNewActionCore()
		{
		}

		protected override void InitializeExistingAction()
		{
			ResetDisplayText();
		}

		protected abstract void ResetDisplayText();

		/// <summary>
		/// Revalidates the step; with <paramref name="transactionChanged"/> the project's other
		/// transaction steps are revalidated too, since their errors depend on this step's key.
		/// </summary>
		internal void Invalidate(bool transactionChanged)
		{
			ResetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
			if (transactionChanged)
				TransactedDataActionBuilder.ValidateTransactionSteps(mProject, this);
		}

		/// <summary>
		/// Revalidates every transaction step of the project except <paramref name="except"/>.
		/// </summary>
		internal static void ValidateTransactionSteps(IActionProject project, ActionBuilder except)
		{
			if (project == null)
				return;
			foreach (ProjectActionList actionList in project.ActionLists)
			{
				foreach (ActionBuilder builder in actionList.ActionBuilders)
				{
					if ((builder != except) && ((builder is TransactedDataActionBuilder) || (builder is BeginTransactionActionBuilder)))
						builder.ValidateAction();
				}
			}
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(Action.TransactionKey))
			{
				errors.AddError(Resources.TransactedDataActionBuilder_Error_TransactionRequired);
				return;
			}
			if (mProject == null)
				return;

			bool keyFound = false;
			foreach (ProjectActionList actionList in mProject.ActionLists)
			{
				int index = actionList.ActionBuilders.IndexOf(this);
				bool beginBefore = false, commitAfter = false;
				for (int i = 0; i < actionList.ActionBuilders.Count; i++)
				{
					ActionBuilder builder = actionList.ActionBuilders[i];
					if ((builder is BeginTransactionActionBuilder) && (((BeginTransactionActionBuilder)builder).Action.TransactionKey == Action.TransactionKey))
					{
						keyFound = true;
						beginBefore |= (i < index);
					}
					else if ((builder is CommitTransactionActionBuilder) && (builder != this) && (((CommitTransactionActionBuilder)builder).Action.TransactionKey == Action.TransactionKey))
					{
						keyFound = true;
						commitAfter |= (i > index);
					}
				}
				if (index != -1)
				{
					if (!beginBefore)
						errors.AddError(Resources.TransactedDataActionBuilder_Error_NotAfterBegin);
					if (!commitAfter && !(this is CommitTransactionActionBuilder))
						errors.AddError(Resources.TransactedDataActionBuilder_Error_NotBeforeCommit);
				}
			}
			if (!keyFound)
				errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.TransactedDataActionBuilder_Error_InvalidKey, Action.TransactionKey));
		}

		public override void PrepareForBuild(BuildContext context)
		{
			LogHelper.WriteLine(context, Resources.TransactedDataActionBuilder_Log_TransactionKeyFormat, Action.TransactionKey);
		}
	}
}
