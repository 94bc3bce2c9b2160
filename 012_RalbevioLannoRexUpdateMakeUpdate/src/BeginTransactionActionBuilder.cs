using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for the step that opens a named database transaction: its key must be
	/// unique in the project, and the connection string and data provider must each be given
	/// directly or as a key of a configuration file.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class BeginTransactionActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
	{
		private IActionProject mProject;

		public new BeginTransactionAction Action
		{
			get { return (BeginTransactionAction)base.Action; }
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
		/// A new step takes the default key, numbered when the project already uses it.
		/// </summary>
		protected override void InitializeNewAction()
		{
			string key = Resources.BeginTransactionAction_DefaultKey;
			for (int i = 2; isKeyUsed(key); i++)
				key = string.Format(CultureInfo.CurrentCulture, Resources.BeginTransactionAction_FallbackKeyFormat, Resources.BeginTransactionAction_DefaultKey, i);
			Action.TransactionKey = key;
			resetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			resetDisplayText();
		}

		private bool isKeyUsed(string key)
		{
			if (mProject != null)
			{
				foreach (ProjectActionList actionList in mProject.ActionLists)
				{
					foreach (ActionBuilder builder in actionList.ActionBuilders)
					{
						if ((builder != this) && (builder is BeginTransactionActionBuilder) && (((BeginTransactionActionBuilder)builder).Action.TransactionKey == key))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Changes the key; the project's transaction steps are revalidated against it.
		/// </summary>
		internal void SetTransactionKey(string key)
		{
			Action.TransactionKey = key;
			Invalidate(true);
		}

		internal void Invalidate(bool transactionChanged)
		{
			resetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
			if (transactionChanged)
				TransactedDataActionBuilder.ValidateTransactionSteps(mProject, this);
		}

		private void resetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.BeginTransactionActionBuilder_DisplayText, Action.TransactionKey);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(Action.TransactionKey))
				errors.AddError(Resources.TransactedDataActionBuilder_Error_TransactionRequired);
			else if (isKeyUsed(Action.TransactionKey))
				errors.AddError(Resources.BeginTransactionActionBuilder_Error_DuplicateKey);

			if (string.IsNullOrEmpty(Action.ConnectionStringValue))
				errors.AddError((Action.ConnectionStringSource == DataConnectionSource.Direct) ? Resources.BeginTransactionActionBuilder_Error_NoDirectConnectionString : Resources.BeginTransactionActionBuilder_Error_NoKeyForConnectionString);
			if (string.IsNullOrEmpty(Action.DataProviderValue))
				errors.AddError((Action.DataProviderSource == DataConnectionSource.Direct) ? Resources.BeginTransactionActionBuilder_Error_NoDirectDataProvider : Resources.BeginTransactionActionBuilder_Error_NoKeyForDataProvider);

			if (string.IsNullOrEmpty(Action.ConfigFileName))
			{
				bool connectionStringInConfig = (Action.ConnectionStringSource != DataConnectionSource.Direct);
				bool dataProviderInConfig = (Action.DataProviderSource != DataConnectionSource.Direct);
				if (connectionStringInConfig && dataProviderInConfig)
					errors.AddError(Resources.BeginTransactionActionBuilder_Error_NoConfigFile_Both);
				else if (connectionStringInConfig)
					errors.AddError(Resources.BeginTransactionActionBuilder_Error_NoConfigFile_ConnectionString);
				else if (dataProviderInConfig)
					errors.AddError(Resources.BeginTransactionActionBuilder_Error_NoConfigFile_DataProvider);
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			LogHelper.WriteLine(context, Resources.TransactedDataActionBuilder_Log_TransactionKeyFormat, Action.TransactionKey);
			LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_IsolationLevelFormat, Action.IsolationLevel);
			if ((Action.ConnectionStringSource != DataConnectionSource.Direct) || (Action.DataProviderSource != DataConnectionSource.Direct))
				LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_ConfigFileFormat, LogHelper.GetFileDisplayName(Action.ConfigFileFolder, Action.ConfigFileName));
			LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_ConnectionStringFormat, getSourceText(Action.ConnectionStringSource, Action.ConnectionStringValue));
			LogHelper.WriteLine(context, Resources.BeginTransactionActionBuilder_Log_DataProviderFormat, getSourceText(Action.DataProviderSource, Action.DataProviderValue));
		}

		private static string getSourceText(DataConnectionSource source, string value)
		{
			string format;
			if (source == DataConnectionSource.ConnectionStringConfigSection)
				format = Resources.BeginTransactionActionBuilder_Log_ConnectionStringsSourceFormat;
			else if (source == DataConnectionSource.AppSettingsConfigSection)
				format = Resources.BeginTransactionActionBuilder_Log_AppSettingsSourceFormat;
			else
				format = Resources.BeginTransactionActionBuilder_Log_DirectSourceFormat;
			return string.Format(CultureInfo.CurrentCulture, format, value);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				BeginTransactionActionBuilderEditor editor = new BeginTransactionActionBuilderEditor();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
