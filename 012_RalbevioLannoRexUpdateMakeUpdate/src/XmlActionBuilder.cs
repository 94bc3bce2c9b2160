/*
 * Handles what every XML-node action builder shares. Creating a new action, opening an existing
 * one, and Invalidate all recompute the display text through the subclass's ResetDisplayText.
 * Validation gathers every problem into the error collection instead of stopping at the first one.
 * PrepareForBuild only writes the action's settings to the build log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Base builder of the actions that work on the nodes an XPath selects in an XML file: checks
	/// and logs the file, the XPath and the namespace prefixes; subclasses give the display text.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal abstract class XmlActionBuilder : ActionBuilder
	{
		/// <summary>
		/// Hides the base Action with a cast, which throws InvalidCastException if the base action
		/// is not an XmlAction.
		/// </summary>
		public new XmlAction Action
		{
			get { return (XmlAction)base.Action; }
		}

		protected override void InitializeNewAction()
		{
			ResetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			ResetDisplayText();
		}

		/// <summary>
		/// Meant to be called after the action was edited. The display text is reset and validation
		/// run before OnActionChanged, so the event handlers run only after both are done.
		/// </summary>
		internal void Invalidate()
		{
			ResetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		protected abstract void ResetDisplayText();

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(Action.FileName))
				errors.AddError(Resources.XmlActionBuilder_NoFileSpecified);
			// A null SubPath is skipped; only a non-null one is checked for the characters that
			// PathHelper reports as invalid.
			if ((Action.TargetFolder.SubPath != null) && (Action.TargetFolder.SubPath.IndexOfAny(PathHelper.GetInvalidExpansionPathChars()) != -1))
				errors.AddError(Resources.XmlActionBuilder_InvalidTargetPathCharacters);
			if (string.IsNullOrEmpty(Action.XPath))
				errors.AddError(Resources.XmlActionBuilder_NoXPathSpecified);

			// Used as a set keyed by prefix, with null mapped to the empty string, so a null
			// prefix and an empty one count as duplicates. Example: prefixes "a", "", null give
			// one error at the third mapping. The break keeps it to one error however many
			// duplicates follow.
			Dictionary<string, object> prefixes = new Dictionary<string, object>();
			foreach (NamespaceMappingInfo mapping in Action.NamespaceMappings)
			{
				if (prefixes.ContainsKey(mapping.Prefix ?? string.Empty))
				{
					errors.AddError(Resources.XmlActionBuilder_DuplicateNamespacePrefix);
					break;
				}
				prefixes.Add(mapping.Prefix ?? string.Empty, null);
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			LogHelper.WriteLine(context, Resources.XmlNodeActionBuilder_Log_TargetFolderFormat, LogHelper.GetFileDisplayName(Action.TargetFolder, Action.FileName));
			LogHelper.WriteLine(context, Resources.XmlNodeActionBuilder_Log_XPathFormat, Action.XPath);
			// The namespace section and its heading are written only when at least one mapping
			// exists.
			if (Action.NamespaceMappings.Count > 0)
			{
				using (LogHelper.CreateLogSection(context, Resources.XmlNodeActionBuilder_Log_NamespaceMappingsHeadingFormat))
				{
					foreach (NamespaceMappingInfo mapping in Action.NamespaceMappings)
						LogHelper.WriteLine(context, Resources.XmlNodeActionBuilder_Log_NamespaceMappingFormat, mapping.Prefix, mapping.NamespaceUri);
				}
			}
		}
	}
}
