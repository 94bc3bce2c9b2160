/*
 * Sets the display text, validation, build log and editor for a step that inserts an element, with
 * optional attributes, under the XML nodes a query selects. Validation adds the base class's
 * errors, then one error for a missing element name and one for each attribute without a name.
 * PrepareForBuild follows the base class's log with the element's settings and a nested section
 * for each attribute.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for a step that adds an element, with its attributes, under the selected
	/// XML nodes.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class InsertXmlElementActionBuilder : XmlActionBuilder
	{
		public new InsertXmlElementAction Action
		{
			get { return (InsertXmlElementAction)base.Action; }
		}

		protected override void ResetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.InsertXmlElementActionBuilder_DefaultDisplayText, Action.NewElementName, Action.FileName);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			base.ValidateActionCore(errors);

			// The message quotes the XPath, naming the query whose new element has no name.
			if (string.IsNullOrEmpty(Action.NewElementName))
				errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.InsertXmlElementActionBuilder_NoNewName, Action.XPath));
			foreach (XmlAttributeInfo attribute in Action.NewAttributes)
			{
				// Each nameless attribute adds its own error, identified by its value since it has
				// no name; two nameless attributes give two errors.
				if (string.IsNullOrEmpty(attribute.Name))
					errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.InsertXmlElementActionBuilder_NoAttributeNameFormat, attribute.Value));
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			base.PrepareForBuild(context);

			// Both behavior labels come from resource keys built from a fixed prefix and the enum
			// member's name, so renaming a member needs a matching resource string.
			LogHelper.WriteLine(context, Resources.XmlNodeActionBuilder_Log_MultiNodeBehaviorFormat,
				Resources.ResourceManager.GetString("InsertXmlElement_MultiNodeBehavior_" + Action.MultipleNodeBehavior.ToString()));
			LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNameFormat, Action.NewElementName);
			LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemValueFormat, Action.NewElementValue);
			LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNamespaceUriFormat, Action.NamespaceUri);
			// Placement is written as the enum's own name, not as a resource string.
			LogHelper.WriteLine(context, Resources.InsertXmlActionBuilder_Log_PlacementFormat, Action.Placement);
			LogHelper.WriteLine(context, Resources.InsertXmlActionBuilder_Log_ElementExistsBehaviorFormat,
				Resources.ResourceManager.GetString("InsertXmlElement_ElementExistsBehavior_" + Action.ElementExistsBehavior.ToString()));
			// With no attributes a single line says so, instead of an empty section.
			if (Action.NewAttributes.Count == 0)
				LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NoAttributes);
			else
			{
				using (LogHelper.CreateLogSection(context, Resources.XmlActionBuilder_Log_AttributeListHeaderFormat))
				{
					foreach (XmlAttributeInfo attribute in Action.NewAttributes)
					{
						// Each attribute gets its own section inside the list section, so the log
						// nests two levels deep.
						using (LogHelper.CreateLogSection(context, Resources.XmlActionBuilder_Log_AttributeHeaderFormat))
						{
							LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNameFormat, attribute.Name);
							LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemValueFormat, attribute.Value);
							LogHelper.WriteLine(context, Resources.XmlActionBuilder_Log_NewItemNamespaceUriFormat, attribute.NamespaceUri);
						}
					}
				}
			}
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			// Nothing is shown without a Windows Forms editor service; the editor is bound to this
			// builder before it is displayed.
			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
			{
				InsertXmlElementActionBuilderEditor editor = new InsertXmlElementActionBuilderEditor();
				editor.Builder = this;
				editorService.ShowControl(editor);
			}
		}
	}
}
