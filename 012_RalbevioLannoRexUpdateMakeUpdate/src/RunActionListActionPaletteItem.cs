/*
 * Supplies the palette's RunActionList entry in the update category, alongside the iterate-list
 * item. Category, display text, description and icon all come from Resources, so editing the
 * entry's wording or image happens in the resource file.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class RunActionListActionPaletteItem : ActionPaletteItem
	{
		#region Methods

		public override string Category
		{
			get
			{
				return Resources.ActionCategory_Update;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.RunActionListAction_UIDisplayText;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.RunActionListAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.RunActionListAction;
			}
		}

		#endregion Methods
	} //end of class
} //end of namespace
