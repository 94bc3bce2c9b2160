/*
 * Design-time base for SQL Server steps that work on a connection or transaction opened by an
 * earlier step, together with the close-connection and commit-transaction builders. The project
 * arrives through IProjectReferenceActionBuilder. It is scanned so that new open-connection and
 * begin-transaction steps get a name no other such step uses. Subclasses supply only the display
 * text. Initializing, Invalidate, validation and build logging all refresh or read the shared
 * property name held by the action.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Base builder of the SQL Server steps that work on the connection or transaction an earlier
	/// step keeps in a shared property; the step's editor offers the project's connections and
	/// transactions.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal abstract class SqlDbActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
	{
		/// <summary>
		/// Null until the project is assigned through the interface. While it is null no name
		/// counts as used, so GetUniqueSharedPropertyName returns its argument unchanged.
		/// </summary>
		private IActionProject mProject;

		public new SqlDbAction Action
		{
			get { return (SqlDbAction)base.Action; }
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

		protected override void InitializeNewAction()
		{
			ResetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			ResetDisplayText();
		}

		/// <summary>
		/// Refreshes the text first and then the validation, and raises ActionChanged last, so
		/// listeners read the new text and errors.
		/// </summary>
		internal void Invalidate()
		{
			ResetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		protected abstract void ResetDisplayText();

		/// <summary>
		/// A unique name for the shared property a new step opens, numbered when the project
		/// already uses it.
		/// </summary>
		protected string GetUniqueSharedPropertyName(string name)
		{
			string result = name;
			// Suffixes start at 2 and are always appended to the original name, not to the last
			// try. If "Conn" and "Conn2" are taken, the checks run Conn, Conn2 and Conn3, and the
			// method returns "Conn3".
			for (int i = 2; isSharedPropertyNameUsed(result); i++)
				result = name + i.ToString(CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// Checks the connection names of open-connection steps and the transaction names of
		/// begin-transaction steps together, in every action list. Both kinds therefore draw from
		/// one pool of names.
		/// </summary>
		private bool isSharedPropertyNameUsed(string name)
		{
			if (mProject != null)
			{
				foreach (ProjectActionList actionList in mProject.ActionLists)
				{
					foreach (ActionBuilder builder in actionList.ActionBuilders)
					{
						if (((builder is SqlDbOpenConnectionActionBuilder) && (((SqlDbOpenConnectionActionBuilder)builder).Action.SharedPropertyName == name)) ||
							((builder is SqlDbBeginTransactionActionBuilder) && (((SqlDbBeginTransactionActionBuilder)builder).Action.TransactionPropertyName == name)))
							return true;
					}
				}
			}
			return false;
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// An empty name is an error only in a step that may use a connection or a transaction;
			// a step that allows neither passes. The message names what the step accepts:
			// connection only, transaction only, or either.
			if (string.IsNullOrEmpty(Action.SharedPropertyName) && (Action.AllowConnection || Action.AllowTransaction))
			{
				if (!Action.AllowTransaction)
					errors.AddError(Resources.SqlDbActionBuilder_Error_ConnectionRequired);
				else if (!Action.AllowConnection)
					errors.AddError(Resources.SqlDbActionBuilder_Error_TransactionRequired);
				else
					errors.AddError(Resources.SqlDbActionBuilder_Error_TransactionOrConnectionRequired);
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			string format;
			// Makes the same three-way choice as validation. When neither is allowed, the first
			// branch picks the connection text.
			if (!Action.AllowTransaction)
				format = Resources.SqlDbActionBuilder_Log_SharedPropertyName_Connection;
			else if (!Action.AllowConnection)
				format = Resources.SqlDbActionBuilder_Log_SharedPropertyName_Transaction;
			else
				format = Resources.SqlDbActionBuilder_Log_SharedPropertyName_TransactionOrConnection;
			LogHelper.WriteLine(context, format, Action.SharedPropertyName);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			// Without a provider, or with one that has no Windows Forms editor service, nothing is
			// shown.
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				ActionBuilderEditor editor = CreateEditor();
				// The builder is handed to the editor before it is shown, so the control opens on
				// this step.
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}

		/// <summary>
		/// Overridden by builders whose steps have extra settings to edit.
		/// </summary>
		protected virtual ActionBuilderEditor CreateEditor()
		{
			return new SqlDbActionBuilderEditor();
		}
	}

	/// <summary>
	/// Design-time builder for the step that closes a connection.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class SqlDbCloseConnectionActionBuilder : SqlDbActionBuilder
	{
		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.SqlDbCloseConnectionActionBuilder_DisplayText, Action.SharedPropertyName);
		}
	}

	/// <summary>
	/// Design-time builder for the step that commits a transaction.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class SqlDbCommitTransactionActionBuilder : SqlDbActionBuilder
	{
		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.SqlDbCommitTransactionActionBuilder_DisplayText, Action.SharedPropertyName);
		}
	}
}
