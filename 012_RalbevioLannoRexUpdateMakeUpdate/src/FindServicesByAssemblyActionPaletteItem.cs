/*
 * Supplies the palette's entry for finding services by assembly name, in the services category.
 * Only the category and image come from Resources; the display name and description are hard-coded
 * literals, so they stay English whatever the resource culture.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class FindServicesByAssemblyActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Services; }
		}

		public override string DisplayName
		{
			get { return "Find Services by Assembly Name"; }
		}

		public override string Description
		{
			get { return "Searches for Windows Service Names and Installation Directories based on the service assembly."; }
		}

		public override Image Image
		{
			get { return Resources.SearchServicesByAssemblyName; }
		}
	}
}
