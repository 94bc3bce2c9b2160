/*
 * Design-time builder for an action that reads the text of an XML node from a file into a named
 * property. Validation runs the XML base checks first and then requires a property name, and the
 * display text combines the file name with the property name. At build time it logs the default
 * value, the failure action and the multi-node behavior before the base builder logs its own
 * details. Editing opens a Windows Forms editor bound to this builder.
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
	internal class ReadXmlNodeTextActionBuilder : XmlActionBuilder
	{
		#region Constructor

		public ReadXmlNodeTextActionBuilder()
		{}

		#endregion

		#region Properties

		public ReadXmlNodeTextAction Action
		{
			get { return (ReadXmlNodeTextAction) base.Action;}
		}

		#endregion

		protected override void ResetDisplayText()
		{
			DisplayText = String.Format(
				CultureInfo.CurrentCulture,
				Properties.Resources.ReadXmlNodeTextActionBuilder_DefaultDisplayText, 
				Action.FileName,
				Action.PropertyName);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			base.ValidateActionCore(errors);

			if (String.IsNullOrEmpty(Action.PropertyName))
				errors.AddError(Properties.Resources.SetSharedPropertyActionBuilder_Error_SharedPropertyRequired);
		}
		
		public override void PrepareForBuild(BuildContext context)
		{
			// Log specific properties
			if (!String.IsNullOrEmpty(Action.DefaultValue))
				LogHelper.WriteLine(context, 
					Properties.Resources.ReadXmlNodeTextActionBuilder_Log_DefaultValueFormat,
					Action.DefaultValue);

			// Both enum values become log text through a resource key built from a fixed prefix
			// plus the member name, so each member needs a matching resource string;
			// ResourceManager.GetString returns null when none exists.
			LogHelper.WriteLine(context, 
				Properties.Resources.ReadXmlNodeTextActionBuilder_Log_ReadFailureFormat,
				Properties.Resources.ResourceManager.GetString("DataReadFailureAction_" + Action.FailureAction.ToString()));

			LogHelper.WriteLine(context, 
				Properties.Resources.XmlNodeActionBuilder_Log_MultiNodeBehaviorFormat,
				Properties.Resources.ResourceManager.GetString("ReadXmlNodeText_MultiNodeBehavior_" + Action.MultipleNodeBehavior.ToString()));

			base.PrepareForBuild(context);
		}
		
		public override void StartEditingAction(System.IServiceProvider provider)
		{
			if (provider == null)
				return;
			
			IWindowsFormsActionEditorService winEditor = 
				provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

			if (winEditor != null)
			{
				ReadXmlNodeTextActionBuilderEditor editor = new ReadXmlNodeTextActionBuilderEditor();
				editor.Builder = this;
				winEditor.ShowControl(editor);
			}
		}
	}
}
