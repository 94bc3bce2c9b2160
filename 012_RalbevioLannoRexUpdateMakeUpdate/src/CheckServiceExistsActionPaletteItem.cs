/*
 * Supplies the palette's CheckServiceExists entry, placed in the services category. Each of the
 * four overridden properties returns a Resources member, so the entry's wording and icon live in
 * the resource file rather than in code.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class CheckServiceExistsActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Services; }
		}

		public override string DisplayName
		{
			get { return Resources.CheckServiceExistsAction_UIDisplayText; }
		}

		public override string Description
		{
			get { return Resources.CheckServiceExistsAction_UIDescription; }
		}

		public override Image Image
		{
			get { return Resources.CheckServiceExists; }
		}
	}
}
