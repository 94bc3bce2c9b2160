/*
 * Editor control for an insert-XML-attribute action. It extends the shared XML action editor with
 * three text boxes, bound to the builder's new name, new value and namespace URI. It also supplies
 * attribute-specific wording for each multiple-node behavior choice. BindAction and UnbindAction
 * must handle the same controls.
 */
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal partial class InsertXmlAttributeActionBuilderEditor : XmlActionBuilderEditor
	{
		public InsertXmlAttributeActionBuilderEditor()
		{
			InitializeComponent();
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.InsertXmlAttributeActionEditor; }
		}

		private InsertXmlAttributeActionBuilder Builder
		{
			// A direct cast, so a base builder of another type throws InvalidCastException, while
			// a null builder stays null.
			get { return (InsertXmlAttributeActionBuilder)base.Builder; }
		}

		protected override string GetMultipleNodeBehaviorText(XmlMultipleNodeBehavior behavior)
		{
			switch (behavior)
			{
				case XmlMultipleNodeBehavior.ActOnAll:
					return Properties.Resources.InsertXmlAttribute_MultiNodeBehavior_ActOnAll;
				case XmlMultipleNodeBehavior.ActOnFirst:
					return Properties.Resources.InsertXmlAttribute_MultiNodeBehavior_ActOnFirst;
				case XmlMultipleNodeBehavior.ActOnLast:
					return Properties.Resources.InsertXmlAttribute_MultiNodeBehavior_ActOnLast;
				case XmlMultipleNodeBehavior.SkipAll:
					return Properties.Resources.InsertXmlAttribute_MultiNodeBehavior_SkipAll;
				case XmlMultipleNodeBehavior.Abort:
					return Properties.Resources.InsertXmlAttribute_MultiNodeBehavior_Abort;
				default:
					// Behaviors without an attribute-specific resource string keep the base
					// editor's wording.
					return base.GetMultipleNodeBehaviorText(behavior);
			}
		}

		protected override void BindAction()
		{
			base.BindAction();

			// UnbindAction removes these same three Text bindings, so keep both lists in step.
			AddActionBinding(this.txtNewName, "Text", "NewAttributeName");
			AddActionBinding(this.txtNewValue, "Text", "NewAttributeValue");
			AddActionBinding(this.txtNamespaceUri, "Text", "NamespaceUri");
		}

		protected override void OnActionUpdated()
		{
			// A null builder is skipped.
			if (this.Builder != null)
				this.Builder.Invalidate();
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();

			RemoveBinding(this.txtNewName, "Text");
			RemoveBinding(this.txtNewValue, "Text");
			RemoveBinding(this.txtNamespaceUri, "Text");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();

			base.Dispose(disposing);
		}

	}
}
