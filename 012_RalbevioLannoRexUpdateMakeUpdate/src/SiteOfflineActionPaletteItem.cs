/*
 * Supplies the palette's site-offline entry. Unlike most items it takes its category from its own
 * SiteOfflineAction_Category resource rather than a shared ActionCategory member; description,
 * display name and icon are also Resources lookups.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class SiteOfflineActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get
			{
				return Resources.SiteOfflineAction_Category;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.SiteOffline_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.SiteOfflineAction_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.SiteOffline;
			}
		}
	}
} //end of namespace
