/*
 * Supplies the palette's start-web-site entry. The category is its own StartWebSite_Category
 * resource rather than a shared ActionCategory member; description, name and the StartIISWebSite
 * icon are Resources lookups too.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class StartWebSiteActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get
			{
				return Resources.StartWebSite_Category;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.StartWebSite_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.StartWebSite_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.StartIISWebSite;
			}
		}
	}
} //end of namespace
