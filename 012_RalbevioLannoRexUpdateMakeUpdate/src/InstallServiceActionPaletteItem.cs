/*
 * Supplies the palette's install-service entry in the services category. Category and icon come
 * from Resources, while the display name and description are short English literals returned
 * directly by their getters.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class InstallServiceActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Services; }
		}

		public override string DisplayName
		{
			get { return "Install Service"; }
		}

		public override string Description
		{
			get { return "Install a Windows Service."; }
		}

		public override Image Image
		{
			get
			{
				return Resources.InstallService;
			}
		}
	}
}
