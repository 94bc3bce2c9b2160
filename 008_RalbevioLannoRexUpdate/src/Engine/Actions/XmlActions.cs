/*
 * Edits XML files for an update. XmlAction loads the file with whitespace preserved, registers the
 * configured namespace prefixes, selects nodes with the expanded XPath, narrows them by
 * MultipleNodeBehavior and hands them to a subclass's ProcessNodes. Only when ProcessNodes reports
 * a change is the file backed up and saved, and rollback restores that backup. The subclasses read
 * a node's text into a shared property, set node text, set an attribute, or insert a child
 * element, with XmlUtility setting the attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// An action on the nodes an XPath selects in an XML file; rollback puts back the file it
	/// changed.
	/// </summary>
	public abstract class XmlAction : UpdateAction
	{
		/// <summary>
		/// Takes the file only when Execute is about to save it.
		/// </summary>
		private readonly FileBackup mBackup = new FileBackup();

		protected XmlAction()
		{
			MultipleNodeBehavior = XmlMultipleNodeBehavior.ActOnFirst;
			NamespaceMappings = new List<NamespaceMappingInfo>();
			TargetFolder = new TargetFolderInfo();
		}

		public string FileName { get; set; }

		public XmlMultipleNodeBehavior MultipleNodeBehavior { get; set; }

		public List<NamespaceMappingInfo> NamespaceMappings { get; set; }

		public TargetFolderInfo TargetFolder { get; set; }

		public string XPath { get; set; }

		public override void Execute(UpdateContext context)
		{
			string path = Path.Combine(TargetFolder.GetPath(context), context.ExpandSharedProperties(FileName));
			XmlDocument document = new XmlDocument();
			// Keeps the file's own spacing and line breaks when it is saved back.
			document.PreserveWhitespace = true;
			document.Load(path);
			XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
			foreach (NamespaceMappingInfo mapping in NamespaceMappings)
				namespaces.AddNamespace(mapping.Prefix, mapping.NamespaceUri);
			List<XmlNode> nodes = new List<XmlNode>();
			// Copied into a list so the matches can be counted, narrowed and indexed.
			foreach (XmlNode node in document.SelectNodes(context.ExpandSharedProperties(XPath), namespaces))
				nodes.Add(node);
			ActionUtility.Log(context, "{0}: {1} node(s) match {2}", path, nodes.Count, XPath);
			// Narrowing applies only to two or more matches. For example, with three matches
			// ActOnFirst removes the last two, ActOnLast removes the first two, SkipAll clears
			// them all, and any other value keeps all three.
			if (nodes.Count > 1)
			{
				if (MultipleNodeBehavior == XmlMultipleNodeBehavior.Abort)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "{0} nodes match {1} in {2}.", nodes.Count, XPath, path));
				if (MultipleNodeBehavior == XmlMultipleNodeBehavior.SkipAll)
					nodes.Clear();
				else if (MultipleNodeBehavior == XmlMultipleNodeBehavior.ActOnFirst)
					nodes.RemoveRange(1, nodes.Count - 1);
				else if (MultipleNodeBehavior == XmlMultipleNodeBehavior.ActOnLast)
					nodes.RemoveRange(0, nodes.Count - 1);
			}
			if (ProcessNodes(context, nodes))
			{
				// The backup is taken just before saving, so a read-only action, or one that
				// changed nothing, leaves the file untouched.
				mBackup.Save(path);
				document.Save(path);
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			mBackup.Restore(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			mBackup.Discard();
		}

		/// <summary>
		/// Works on the selected nodes; returns whether the document changed and must be saved.
		/// </summary>
		protected abstract bool ProcessNodes(UpdateContext context, List<XmlNode> nodes);
	}

	/// <summary>
	/// Reads the text of the selected node into a shared property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "ReadXmlNodeTextActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "ReadXmlNodeTextActionPaletteItem")]
	public class ReadXmlNodeTextAction : XmlAction
	{
		public string DefaultValue { get; set; }

		public DataReadFailureAction FailureAction { get; set; }

		public string PropertyName { get; set; }

		protected override bool ProcessNodes(UpdateContext context, List<XmlNode> nodes)
		{
			// No match throws only when FailureAction is AbortUpdate; otherwise the expanded
			// DefaultValue is stored instead.
			if ((nodes.Count == 0) && (FailureAction == DataReadFailureAction.AbortUpdate))
				throw new InvalidOperationException("No node matches " + XPath + ".");
			// Only the first node's text is read, however many matches are left.
			ActionUtility.SetProperty(context, PropertyName, (nodes.Count == 0) ? context.ExpandSharedProperties(DefaultValue) : nodes[0].InnerText);
			// Reading never changes the document, so the file is never saved.
			return false;
		}
	}

	/// <summary>
	/// Sets the text of the selected nodes.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SetXmlNodeTextActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SetXmlNodeTextActionPaletteItem")]
	public class SetXmlNodeTextAction : XmlAction
	{
		public string NewValue { get; set; }

		protected override bool ProcessNodes(UpdateContext context, List<XmlNode> nodes)
		{
			foreach (XmlNode node in nodes)
				node.InnerText = context.ExpandSharedProperties(NewValue) ?? string.Empty;
			// Returns true only when a node was changed, so no match leaves the file unsaved.
			return nodes.Count > 0;
		}
	}

	/// <summary>
	/// Adds (or sets) an attribute on the selected elements.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "InsertXmlAttributeActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InsertXmlAttributeActionPaletteItem")]
	public class InsertXmlAttributeAction : XmlAction
	{
		public string NamespaceUri { get; set; }

		public string NewAttributeName { get; set; }

		public string NewAttributeValue { get; set; }

		protected override bool ProcessNodes(UpdateContext context, List<XmlNode> nodes)
		{
			foreach (XmlNode node in nodes)
				XmlUtility.SetAttribute(node, NewAttributeName, context.ExpandSharedProperties(NewAttributeValue), NamespaceUri);
			return nodes.Count > 0;
		}
	}

	/// <summary>
	/// Adds an element as the first or last child of the selected elements.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "InsertXmlElementActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "InsertXmlElementActionPaletteItem")]
	public class InsertXmlElementAction : XmlAction
	{
		public InsertXmlElementAction()
		{
			NewAttributes = new List<XmlAttributeInfo>();
			Placement = XmlNodePlacement.Last;
		}

		public XmlElementExistsBehavior ElementExistsBehavior { get; set; }

		public string NamespaceUri { get; set; }

		public List<XmlAttributeInfo> NewAttributes { get; set; }

		public string NewElementName { get; set; }

		public string NewElementValue { get; set; }

		public XmlNodePlacement Placement { get; set; }

		protected override bool ProcessNodes(UpdateContext context, List<XmlNode> nodes)
		{
			bool changed = false;
			foreach (XmlNode parent in nodes)
			{
				// With no NamespaceUri the element takes the parent's namespace, so it does not
				// land in the empty namespace under a parent with a default namespace.
				XmlElement element = parent.OwnerDocument.CreateElement(NewElementName, string.IsNullOrEmpty(NamespaceUri) ? parent.NamespaceURI : NamespaceUri);
				// Looks for an existing child by local name and namespace URI, so prefixes in the
				// file do not matter.
				XmlNode existing = parent.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "*[local-name()='{0}' and namespace-uri()='{1}']", element.LocalName, element.NamespaceURI));
				if (existing != null)
				{
					if (ElementExistsBehavior == XmlElementExistsBehavior.Abort)
						throw new InvalidOperationException("The element " + NewElementName + " already exists.");
					if (ElementExistsBehavior == XmlElementExistsBehavior.SkipAddingElement)
						continue;
					// RemoveExistingElement removes only the first matching child. Any other
					// behavior adds the new element beside the existing one.
					if (ElementExistsBehavior == XmlElementExistsBehavior.RemoveExistingElement)
						parent.RemoveChild(existing);
				}
				// Element text is set only when NewElementValue is given.
				if (!string.IsNullOrEmpty(NewElementValue))
					element.InnerText = context.ExpandSharedProperties(NewElementValue);
				foreach (XmlAttributeInfo attribute in NewAttributes)
					XmlUtility.SetAttribute(element, attribute.Name, context.ExpandSharedProperties(attribute.Value), attribute.NamespaceUri);
				if (Placement == XmlNodePlacement.First)
					parent.PrependChild(element);
				else
					parent.AppendChild(element);
				// Set only when an element was really added, so a run where every parent was
				// skipped leaves the file unsaved.
				changed = true;
			}
			return changed;
		}
	}

	internal static class XmlUtility
	{
		internal static void SetAttribute(XmlNode element, string name, string value, string namespaceUri)
		{
			// An empty namespace URI is passed as null, giving an attribute with no namespace.
			XmlAttribute attribute = element.OwnerDocument.CreateAttribute(name, string.IsNullOrEmpty(namespaceUri) ? null : namespaceUri);
			attribute.Value = value ?? string.Empty;
			// SetNamedItem replaces an attribute with the same name and namespace, so an existing
			// value is overwritten rather than duplicated.
			element.Attributes.SetNamedItem(attribute);
		}
	}
}
