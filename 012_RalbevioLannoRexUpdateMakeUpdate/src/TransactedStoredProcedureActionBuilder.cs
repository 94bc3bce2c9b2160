/*
 * Design-time builder for a transacted stored-procedure action. It shows the procedure name and
 * transaction key, and at build time it logs each parameter's name, type and value plus its
 * optional size, direction and output property. It validates the procedure name, the output
 * property name and the parameter list. Parameter validation is a single pass that fills several
 * name sets, some case-sensitive and some not, and then adds at most one error per rule. Each
 * error lists the offending names, which createList joins with a resource separator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Windows.Forms;
using System.Data;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[Serializable]
	[PreserveVisibleNames]
	internal sealed class TransactedStoredProcedureActionBuilder : TransactedDataActionBuilder
	{
		#region Constructors

		public TransactedStoredProcedureActionBuilder()
		{}

		#endregion

		#region Properties
		
		public TransactedStoredProcedureAction Action
		{
			get { return base.Action as TransactedStoredProcedureAction;}
		}
		
		#endregion

		#region Methods
		
		protected override void InitializeNewActionCore()
		{}

		protected override void ResetDisplayText()
		{
			DisplayText = String.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				Properties.Resources.TransactedStoredProcedureActionBuilder_DisplayText, 
				Action.StoredProcedureName, Action.TransactionKey);
		}
		
		/// <summary>
		/// Base processing runs first so its log lines come before the procedure details. The
		/// parameters section header carries the count, and each parameter gets a nested section
		/// headed by its zero-based index.
		/// </summary>
		public override void PrepareForBuild(BuildContext context)
		{
			// Do base processing first
			base.PrepareForBuild(context);

			// Log type properties
			LogHelper.WriteLine(context, 
				Properties.Resources.TransactedStoredProcedureActionBuilder_Log_NameFormat,
				Action.StoredProcedureName);

			// Log common properties
			LogHelper.WriteLine(context, 
				Properties.Resources.DataActionBuilder_Log_TimeoutFormat,
				Action.Timeout);

			// Log output
			if (Action.UseOutputPropertyName)
				LogHelper.WriteLine(context, 
					Properties.Resources.TransactedDataActionBuilder_Log_OutputPropertyFormat,
					Action.OutputPropertyName);

			// Log parameters
			using (LogHelper.CreateLogSection(context, 
				Properties.Resources.TransactedStoredProcedureActionBuilder_Log_ParametersFormat,
				Action.Parameters.Count))
			{
				for (int i = 0; i < Action.Parameters.Count; i ++)
				{
					using (LogHelper.CreateLogSection(context,
						Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_HeaderFormat,
						i))
					{
						DbParameterInfo param = Action.Parameters[i];

						LogHelper.WriteLine(context, 
							Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_NameFormat,
							param.Name);

						// The type name is looked up as a resource keyed "DbType_" plus the DbType
						// member name; for example, DbType.Int32 gives DbType_Int32.
						LogHelper.WriteLine(context, 
							Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_TypeFormat,
							Properties.Resources.ResourceManager.GetString("DbType_" + param.Type.ToString()));
						
						// A null parameter logs a fixed null line instead of its ValueText.
						if (param.IsNull)
							LogHelper.WriteLine(context, 
								Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_NullValue);
						else
							LogHelper.WriteLine(context, 
								Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_ValueFormat, 
								param.ValueText);

						// Size and direction are logged only when they differ from the plain case
						// of zero size and Input direction.
						if (param.Size != 0)
							LogHelper.WriteLine(context, 
								Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_SizeFormat,
								param.Size);

						if (param.Direction != ParameterDirection.Input)
							LogHelper.WriteLine(context,
								Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_DirectionFormat,
								Properties.Resources.ResourceManager.GetString("ParameterDirection_" + param.Direction.ToString()));
						if (!String.IsNullOrEmpty(param.OutputPropertyName))
							LogHelper.WriteLine(context, 
								Properties.Resources.TransactedStoredProcedureActionBuilder_Log_Parameter_OutputPropertyNameFormat,
								param.OutputPropertyName);
					}
				}
			}

		}
		
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// Do base validation first
			base.ValidateActionCore(errors);

			// Validate01 : Procedure name must be specified
			if (    Action.StoredProcedureName == null
				||	Action.StoredProcedureName.Trim().Length == 0)
			{
				errors.AddError(Properties.Resources.TransactedStoredProcedureActionBuilder_Error_NoProcedureName);
			}
			
			// Validate02 : Must specify output property name if setting output
			if (Action.UseOutputPropertyName && String.IsNullOrEmpty(Action.OutputPropertyName))
			{
				errors.AddError(Properties.Resources.TransactedDataActionBuilder_Error_OutputPropertyNameRequired);
			}
			
			// Validate03 : Blank parameter names
			// Validate04 : Duplicate parameter names
			// Validate05 : Output to non-output parameter names
			// Validate06 : Duplicate output property names
			// Validate07 : Negative sizes

			// Set up tracking
			bool blankParameters = false;
			bool duplicateParameters = false;

			// These dictionaries serve as sets: only the keys matter, every value is null, and
			// ContainsKey checks keep each name in a set only once.
			Dictionary<string, object> duplicateParameterNames = null;

			// Seeded with the action-level output property name, with room for one more entry than
			// there are parameters, so a parameter writing to that same property counts as a
			// duplicate output.
			Dictionary<string, object> outputPropertyNames = 
				new Dictionary<string, object>(1 + Action.Parameters.Count, StringComparer.Ordinal);
			// When UseOutputPropertyName is set but the name is null, nothing is added here;
			// Validate02 has already added its error by this point.
			if (Action.UseOutputPropertyName && Action.OutputPropertyName != null)
				outputPropertyNames.Add(Action.OutputPropertyName, null);

			// Parameter names are compared ignoring case, while output property names are compared
			// exactly. So @Id and @ID clash as parameters, but Total and total are distinct output
			// properties.
			Dictionary<string, object> invalidOutputParameterNames = 
				new Dictionary<string, object>(Action.Parameters.Count, StringComparer.OrdinalIgnoreCase);
			
			Dictionary<string, object> duplicateOutputPropertyNames = 
				new Dictionary<string, object>(Action.Parameters.Count,  StringComparer.Ordinal);
			Dictionary<string, object> allParameterNames = 
				new Dictionary<string, object>(Action.Parameters.Count,  StringComparer.OrdinalIgnoreCase);
			
			Dictionary<string, object> negativeSizeParameters =
				new Dictionary<string, object>(Action.Parameters.Count, StringComparer.OrdinalIgnoreCase); 
			
			duplicateParameterNames = 
				new Dictionary<string, object>(Action.Parameters.Count, StringComparer.OrdinalIgnoreCase);
			
			// Example: parameters @a, @A and a blank name set blankParameters and
			// duplicateParameters to true, list @A as the duplicate, and leave only @a in
			// allParameterNames.
			foreach (DbParameterInfo param in Action.Parameters)
			{					
				// Validate03
				if (
					String.IsNullOrEmpty(param.Name)
					|| param.Name.Trim().Length == 0
					)
				{
					// Blank names are kept out of every name set, so several blank parameters
					// raise one BlankParameters error and are never reported as duplicates of each
					// other.
					blankParameters = true;
				}
				else if (allParameterNames.ContainsKey(param.Name))
				{
					// Validate04
					duplicateParameters = true;

					// A name repeated three times is listed once, because the duplicate set is
					// checked before each add.
					if (! duplicateParameterNames.ContainsKey(param.Name))
						duplicateParameterNames.Add(param.Name, null);
				}
				else
				{
					allParameterNames.Add(param.Name, null);
				}
				
				// Validate07
				if (param.Size < 0)
				{
					// A null name is stored as an empty key here; empty names are
					// swapped for a placeholder when the error is built.
					if (! negativeSizeParameters.ContainsKey(param.Name ?? String.Empty))
						negativeSizeParameters.Add(param.Name ?? String.Empty, null);						
				}
				
				// Validate05 | Validate06 : Output parameter names
				if (!String.IsNullOrEmpty(param.OutputPropertyName))
				{
					// An output property on an Input parameter is reported under the parameter
					// name, with null mapped to an empty key. It is not entered in the output
					// property sets.
					if(param.Direction == ParameterDirection.Input)
					{
						// Note: The output param cannot exist at this point
						if (! invalidOutputParameterNames.ContainsKey(param.Name ?? String.Empty))
							invalidOutputParameterNames.Add(param.Name ?? String.Empty, null);
					}
					else
					{
						// Only non-input parameters reach this point, so duplicate detection
						// covers the action-level name plus the output properties of Output,
						// InputOutput or ReturnValue parameters.
						if (outputPropertyNames.ContainsKey(param.OutputPropertyName))
						{
							// Validate06
							if (! duplicateOutputPropertyNames.ContainsKey(param.OutputPropertyName))
								duplicateOutputPropertyNames.Add(param.OutputPropertyName, null);
						}
						else
						{
							outputPropertyNames.Add(param.OutputPropertyName, null);
						}
					}
				}
			}
			
			// Errors are added only after the loop, so each rule contributes at most one message
			// however many parameters break it.
			if (blankParameters)
				errors.AddError(Properties.Resources.TransactedStoredProcedureActionBuilder_Error_BlankParameters);

			if (duplicateParameters)
				errors.AddError(
					String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						Properties.Resources.TransactedStoredProcedureActionBuilder_Error_DuplicateParameters,
						createList(duplicateParameterNames)));

			if (invalidOutputParameterNames.Count > 0)
				errors.AddError(
					String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						Properties.Resources.TransactedStoredProcedureActionBuilder_Error_InvalidOutputParameters,
						createList(invalidOutputParameterNames)));
			
			if (duplicateOutputPropertyNames.Count > 0)
				errors.AddError(
					String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						Properties.Resources.TransactedStoredProcedureActionBuilder_Error_DuplicateOutputParameters,
						createList(duplicateOutputPropertyNames)));

			if (negativeSizeParameters.Count > 0)
			{
				string[] parameterNames = new string[negativeSizeParameters.Count];
				
				int i = 0;
				// Null or empty names, stored as the empty key, are shown as the blank-name
				// substitute resource; other names appear as given.
				foreach (string parameterName in negativeSizeParameters.Keys)
				{
					if (String.IsNullOrEmpty(parameterName))
						parameterNames[i++] = Properties.Resources.TransactedStoredProcedureAction_BlankParameterNameSubstitute;
					else
						parameterNames[i++] = parameterName;
				}

				errors.AddError(
					String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						Properties.Resources.TransactedStoredProcedureActionBuilder_Error_NegativeSizeParameters, 
						String.Join(Properties.Resources.TransactedStoredProcedureActionBuilder_ListSeparator, parameterNames)));
			}			
		}

		/// <summary>
		/// Copies the keys into an array and joins them with the list separator resource; an empty
		/// table gives an empty string.
		/// </summary>
		private static string createList(Dictionary<string, object> table)
		{
			string[] strings = new string[table.Count];
			int stringIndex = 0;
			foreach(string str in table.Keys)
			{
				strings[stringIndex++] = str;
			}

			return string.Join(
				Properties.Resources.TransactedStoredProcedureActionBuilder_ListSeparator,
				strings);
		}
		
		/// <summary>
		/// With no provider, or no Windows Forms editor service, nothing is shown; the editor is
		/// given this builder before it is displayed.
		/// </summary>
		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;
			
			IWindowsFormsActionEditorService winEditor = 
				provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

			if (winEditor != null)
			{
				TransactedStoredProcedureActionBuilderEditor editor = new TransactedStoredProcedureActionBuilderEditor();
				editor.Builder = this;
				winEditor.ShowControl(editor);
			}
		}

		#endregion
	}
}
