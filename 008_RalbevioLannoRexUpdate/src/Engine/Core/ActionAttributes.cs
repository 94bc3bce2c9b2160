using System;

namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// Names the design-time builder type of an action (a type name that Type.GetType resolves from
	/// the Make Update library). Actions without the attribute get the plain ActionBuilder.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionBuilderAttribute : Attribute
	{
		/// <summary>
		/// Read by AttributeCollection when a type has no attribute of its own.
		/// </summary>
		public static readonly ActionBuilderAttribute Default = new ActionBuilderAttribute(
			"Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder, Ralbevio.LannoRex.Update.Engine.Core.Design");

		private readonly string mBuilderTypeName;

		public ActionBuilderAttribute(string builderTypeName)
		{
			mBuilderTypeName = builderTypeName;
		}

		public string BuilderTypeName
		{
			get { return mBuilderTypeName; }
		}
	}

	/// <summary>
	/// Names the palette item type that shows an action in the editor's palette. An action without
	/// the attribute (the default has no name) is left out of the palette.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionPaletteItemAttribute : Attribute
	{
		public static readonly ActionPaletteItemAttribute Default = new ActionPaletteItemAttribute(null);

		private readonly string mActionPaletteItemTypeName;

		public ActionPaletteItemAttribute(string actionPaletteItemTypeName)
		{
			mActionPaletteItemTypeName = actionPaletteItemTypeName;
		}

		public string ActionPaletteItemTypeName
		{
			get { return mActionPaletteItemTypeName; }
		}
	}
}
