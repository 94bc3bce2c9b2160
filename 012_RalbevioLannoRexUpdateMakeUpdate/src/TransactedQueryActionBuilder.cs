/*
 * Design-time builder for a transacted query action. The query is either typed inline or, when
 * UseFile is set, stored as a file path in QueryText. Validation checks the text or the file's
 * existence and the output property name. PrepareForBuild reads the file into QueryText and clears
 * UseFile, so the base builder and the log see the actual query; CleanupAfterBuild restores the
 * flag and path, so the two must run as a pair.
 */
using System;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[Serializable]
	[PreserveVisibleNames]
	internal sealed class TransactedQueryActionBuilder : TransactedDataActionBuilder
	{
		#region Fields
		
		/// <summary>
		/// Flag and path saved by PrepareForBuild for CleanupAfterBuild to restore; the path is
		/// only assigned when the flag was true.
		/// </summary>
		private bool mSavedUseFile;
		private string mSavedFileName;
		#endregion

		#region Constructors

		public TransactedQueryActionBuilder()
		{}
		#endregion

		#region Properties
		
		public TransactedQueryAction Action
		{
			get { return base.Action as TransactedQueryAction;}
		}
		
		#endregion

		#region Methods

		protected override void InitializeNewActionCore()
		{}

		protected override void ResetDisplayText()
		{
			DisplayText = String.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				Properties.Resources.TransactedQueryActionBuilder_DisplayText, 
				Action.TransactionKey);
		}
		
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// Do base validation first
			base.ValidateActionCore(errors);

			// Validate01 : Query text must not be empty
			if (! Action.UseFile)
			{
				// Inline text made only of whitespace counts as missing: for example, "  " trims
				// to length 0 and is rejected.
				if (Action.QueryText == null || Action.QueryText.Trim().Length == 0)
				{
					errors.AddError(Properties.Resources.TransactedQueryActionBuilder_Error_NoQueryText);
				}
			}
			else
			{
				// In file mode QueryText is a path, so an empty value and a path that File.Exists
				// cannot find produce different errors.
				if (string.IsNullOrEmpty(Action.QueryText))
					errors.AddError(Properties.Resources.TransactedQueryActionBuilder_Error_NoQueryFile);
				else if (!File.Exists(Action.QueryText))
					errors.AddError(Properties.Resources.TransactedQueryActionBuilder_Error_QueryFileNotFound);
			}

			// Validate02 : Must specify output property name if setting output
			if (Action.UseOutputPropertyName && String.IsNullOrEmpty(Action.OutputPropertyName))
			{
				errors.AddError(Properties.Resources.TransactedDataActionBuilder_Error_OutputPropertyNameRequired);
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			// Load query text if necessary
			mSavedUseFile = Action.UseFile;
			// UseFile is cleared before reading so that, after a successful read, the rest of the
			// build treats QueryText as inline text.
			Action.UseFile = false;
			if (mSavedUseFile)
			{
				mSavedFileName = Action.QueryText;
				try
				{
					// If reading fails, UseFile goes back to true and the exception is rethrown.
					// QueryText still holds the path because this assignment never ran.
					Action.QueryText = File.ReadAllText(mSavedFileName);
				}
				catch (Exception)
				{
					// Restore flags
					Action.UseFile = true;

					throw;
				}
			}
			
			// Do base processing first
			base.PrepareForBuild(context);

			// Log common properties
			LogHelper.WriteLine(context, 
				Properties.Resources.DataActionBuilder_Log_TimeoutFormat, 
				Action.Timeout);
			
			// Log output
			if (Action.UseOutputPropertyName)
				LogHelper.WriteLine(context, 
					Properties.Resources.TransactedDataActionBuilder_Log_OutputPropertyFormat, 
					Action.OutputPropertyName);

			// Log query text
			using (LogHelper.CreateLogSection(
				context, 
				(mSavedUseFile) 
					? Resources.TransactedQueryActionBuilder_Log_QueryFromFileHeaderFormat
					: Resources.TransactedQueryActionBuilder_Log_QueryHeaderFormat,
				mSavedFileName))
			{
				LogHelper.WriteLine(context, Action.QueryText);
			}
		}

		public override void CleanupAfterBuild(BuildContext context)
		{
			Action.UseFile = mSavedUseFile;
			if (mSavedUseFile)
				Action.QueryText = mSavedFileName;
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;
			
			IWindowsFormsActionEditorService winEditor = 
				provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

			if (winEditor != null)
			{
				TransactedQueryActionBuilderEditor editor = new TransactedQueryActionBuilderEditor();
				editor.Builder = this;
				winEditor.ShowControl(editor);
			}
		}
		
		#endregion
	}
}
