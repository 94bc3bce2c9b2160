/*
 * Supplies the palette's remove-service entry in the services category. Category and icon are read
 * from Resources; the display name and description are English literals in the getters, so they
 * are not localized.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class RemoveServiceActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Services; }
		}

		public override string DisplayName
		{
			get { return "Remove Service"; }
		}

		public override string Description
		{
			get { return "Removes a Windows Service."; }
		}

		public override Image Image
		{
			get
			{
				return Resources.RemoveService;
			}
		}
	}
}
