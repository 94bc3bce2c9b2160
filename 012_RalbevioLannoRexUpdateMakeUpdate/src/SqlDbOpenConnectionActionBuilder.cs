/*
 * Design-time builders for the two SQL Server steps that create what the other SQL steps use: an
 * open connection and a begun transaction. A new step gets a unique property name from the base
 * class before the base builds the display text from it. Both builders log their own entries. The
 * begin-transaction builder keeps the base checks on the connection it runs on and adds a check
 * for its own transaction name.
 */
using System;
using System.Globalization;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for the step that opens a SQL Server connection into a shared property,
	/// its connection string given directly or as a key of a configuration file.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class SqlDbOpenConnectionActionBuilder : SqlDbActionBuilder
	{
		public new SqlDbOpenConnectionAction Action
		{
			get { return (SqlDbOpenConnectionAction)base.Action; }
		}

		/// <summary>
		/// The name must be set before the base call, because the base builds the display text from
		/// it.
		/// </summary>
		protected override void InitializeNewAction()
		{
			Action.SharedPropertyName = GetUniqueSharedPropertyName(Resources.SqlDbOpenConnectionAction_DefaultKey);
			base.InitializeNewAction();
		}

		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.SqlDbOpenConnectionActionBuilder_DisplayText, Action.SharedPropertyName);
		}

		/// <summary>
		/// The base check is not called here. For this step the shared property is the name it
		/// opens, so it is required whatever the connection and transaction flags say.
		/// </summary>
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(Action.SharedPropertyName))
				errors.AddError(Resources.SetSharedPropertyActionBuilder_Error_SharedPropertyRequired);
			// When the source is Direct, the value is the connection string itself. Otherwise it
			// is a key in a configuration file, and that file must then be named too.
			if (string.IsNullOrEmpty(Action.ConnectionStringValue))
				errors.AddError((Action.ConnectionStringSource == DataConnectionSource.Direct) ? Resources.BeginTransactionActionBuilder_Error_NoDirectConnectionString : Resources.BeginTransactionActionBuilder_Error_NoKeyForConnectionString);
			if ((Action.ConnectionStringSource != DataConnectionSource.Direct) && string.IsNullOrEmpty(Action.ConfigFileName))
				errors.AddError(Resources.BeginTransactionActionBuilder_Error_NoConfigFile_ConnectionString);
			// Timeout.Infinite (-1), zero and positive waits are accepted. Any other negative
			// wait, such as -5, is an error, but only when single-user mode is asked for.
			if (Action.EnsureSingleUser && (Action.SingleUserTimeout < 0) && (Action.SingleUserTimeout != Timeout.Infinite))
				errors.AddError(Resources.SqlDbOpenConnectionActionBuilder_Error_InvalidSingleUserWait);
		}

		public override void PrepareForBuild(BuildContext context)
		{
			if (Action.ConnectionStringSource != DataConnectionSource.Direct)
				LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_ConfigFileFormat, LogHelper.GetFileDisplayName(Action.ConfigFileFolder, Action.ConfigFileName));
			// Logs one of four cases: no single-user mode, wait without limit, give up at once, or
			// wait for the given timeout.
			if (!Action.EnsureSingleUser)
				LogHelper.WriteLine(context, Resources.SqlDbOpenConnectionActionBuilder_Log_NoEnsureSingleUser);
			else if (Action.SingleUserTimeout == Timeout.Infinite)
				LogHelper.WriteLine(context, Resources.SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_WaitIndefinite);
			else if (Action.SingleUserTimeout == 0)
				LogHelper.WriteLine(context, Resources.SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_Immediate);
			else
				LogHelper.WriteLine(context, Resources.SqlDbOpenConnectionActionBuilder_Log_EnsureSingleUser_WaitFormat, Action.SingleUserTimeout);
		}

		protected override ActionBuilderEditor CreateEditor()
		{
			return new SqlDbOpenConnectionActionBuilderEditor();
		}
	}

	/// <summary>
	/// Design-time builder for the step that begins a transaction on a connection and keeps it in
	/// a shared property.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class SqlDbBeginTransactionActionBuilder : SqlDbActionBuilder
	{
		public new SqlDbBeginTransactionAction Action
		{
			get { return (SqlDbBeginTransactionAction)base.Action; }
		}

		/// <summary>
		/// The transaction's name is drawn from the same pool as connection names.
		/// </summary>
		protected override void InitializeNewAction()
		{
			Action.TransactionPropertyName = GetUniqueSharedPropertyName(Resources.SqlDbBeginTransactionAction_DefaultKey);
			base.InitializeNewAction();
		}

		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.SqlDbBeginTransactionActionBuilder_DisplayText, Action.TransactionPropertyName);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// The base checks the inherited SharedPropertyName, which here names the connection
			// the transaction runs on. The transaction's own name is checked afterwards.
			base.ValidateActionCore(errors);
			if (string.IsNullOrEmpty(Action.TransactionPropertyName))
				errors.AddError(Resources.SetSharedPropertyActionBuilder_Error_SharedPropertyRequired);
		}

		public override void PrepareForBuild(BuildContext context)
		{
			// Logs the connection first, then the isolation level.
			base.PrepareForBuild(context);
			LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_IsolationLevelFormat, Action.IsolationLevel);
		}

		protected override ActionBuilderEditor CreateEditor()
		{
			return new SqlDbBeginTransactionActionBuilderEditor();
		}
	}
}
