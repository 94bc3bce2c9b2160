/*
 * Supplies the palette's entry for finding a service directory by name, in the services category.
 * Category and icon are read from Resources; the name and description are English literals
 * returned directly by their getters.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class FindServiceByNameActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Services; }
		}

		public override string DisplayName
		{
			get { return "Find Service Directory by Name"; }
		}

		public override string Description
		{
			get { return "Searches for the installation directory of a Windows Service by the service name."; }
		}

		public override Image Image
		{
			get
			{
				return Resources.SearchServicesByServiceName;
			}
		}
	}
}
