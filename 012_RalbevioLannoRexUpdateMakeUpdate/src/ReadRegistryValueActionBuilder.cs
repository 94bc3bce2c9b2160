/*
 * Design-time builder for an action that reads a registry value into a named property. It gives
 * the registry builder base the typed action and its key, and it checks that the key path and
 * target property are set. At build time it writes the value name, the default value and the
 * failure handling to the build log, and for editing it opens a Windows Forms editor bound to
 * itself.
 */
using System;
using System.Text;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;
using System.Windows.Forms;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class ReadRegistryValueActionBuilder : RegistryActionBuilder
	{
		#region Constructor
		public ReadRegistryValueActionBuilder()
		{}

		#endregion

		#region Properties

		public ReadRegistryValueAction Action
		{
			// Casts the base action, so this builder must only be paired with a
			// ReadRegistryValueAction; any other action type makes this getter throw an
			// InvalidCastException.
			get { return (ReadRegistryValueAction) base.Action;}
		}
		
		protected override RegistryKeyInfo Key
		{
			get { return Action.Key;}
		}

		protected override string	DisplayTextFormat
		{
			get
			{
				return String.Format(
					CultureInfo.CurrentCulture,
					Properties.Resources.ReadRegistryValueActionBuilder_DefaultDisplayText,
					Action.PropertyName);
			}
		}
		
		#endregion
		
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			ValidateKeyPath(errors);
			if (String.IsNullOrEmpty(Action.PropertyName))
				errors.AddError(Properties.Resources.SetSharedPropertyActionBuilder_Error_SharedPropertyRequired);
		}

		public override void PrepareForBuild(BuildContext context)
		{
			// Log specific properties
			LogHelper.WriteLine(context, 
				Properties.Resources.ReadRegistryValueActionBuilder_Log_ValueFormat,
				Action.ValueName);

			// The default value line is written only when one is set. The failure action text
			// comes from a resource whose key is DataReadFailureAction_ followed by the enum
			// member name.
			if (!String.IsNullOrEmpty(Action.DefaultValue))
				LogHelper.WriteLine(context, 
					Properties.Resources.ReadRegistryValueActionBuilder_Log_DefaultValueFormat,
					Action.DefaultValue);

			LogHelper.WriteLine(context, 
				Properties.Resources.ReadRegistryValueActionBuilder_Log_FailureActionFormat,
				Properties.Resources.ResourceManager.GetString("DataReadFailureAction_" + Action.FailureAction.ToString()));
		}
		
		public override void StartEditingAction(System.IServiceProvider provider)
		{
			if (provider == null)
				return;
			
			IWindowsFormsActionEditorService winEditor = 
				provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

			if (winEditor != null)
			{
				ReadRegistryValueActionBuilderEditor editor = new ReadRegistryValueActionBuilderEditor();
				editor.Builder = this;
				winEditor.ShowControl(editor);
			}
		}
		
	}
}
