/*
 * Sets the display text, validation, build log and editor for a step that adds or sets an
 * attribute on the XML nodes a query selects. Validation adds the base class's errors first, then
 * requires a new attribute name. PrepareForBuild follows the base class's log with the multi-node
 * behavior and a section holding the attribute's name, value and namespace.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for a step that adds (or sets) an attribute on the selected XML nodes.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class InsertXmlAttributeActionBuilder : XmlActionBuilder
	{
		public new InsertXmlAttributeAction Action
		{
			get { return (InsertXmlAttributeAction)base.Action; }
		}

		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.InsertXmlAttributeActionBuilder_DefaultDisplayText, Action.NewAttributeName, Action.FileName);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			base.ValidateActionCore(errors);

			// An empty or null name is an error; the message quotes the XPath so the user can tell
			// which query it belongs to.
			if (string.IsNullOrEmpty(Action.NewAttributeName))
				errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.InsertXmlAttributeActionBuilder_NoNewName, Action.XPath));
		}

		public override void PrepareForBuild(BuildContext context)
		{
			base.PrepareForBuild(context);

			// The resource key is a fixed prefix plus the enum member's name, so each
			// MultipleNodeBehavior member needs a matching string; ResourceManager.GetString
			// returns null for a missing key.
			LogHelper.WriteLine(context, Resources.XmlNodeActionBuilder_Log_MultiNodeBehaviorFormat,
				Resources.ResourceManager.GetString("InsertXmlAttribute_MultiNodeBehavior_" + Action.MultipleNodeBehavior.ToString()));
			using (LogHelper.CreateLogSection(context, Resources.XmlActionBuilder_Log_AttributeHeaderFormat))
			{
				LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNameFormat, Action.NewAttributeName);
				LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemValueFormat, Action.NewAttributeValue);
				LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNamespaceUriFormat, Action.NamespaceUri);
			}
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			// Without a provider or a Windows Forms editor service nothing is shown; otherwise a
			// new editor is bound to this builder before it is displayed.
			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				InsertXmlAttributeActionBuilderEditor editor = new InsertXmlAttributeActionBuilderEditor();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
