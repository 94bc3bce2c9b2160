/*
 * Supplies the palette's site-online entry. Its category comes from its own SiteOnline_Category
 * resource instead of a shared ActionCategory member, and its description, display name and icon
 * are likewise read from Resources.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class SiteOnlineActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get
			{
				return Resources.SiteOnline_Category;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.SiteOnline_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.SiteOnline_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.SiteOnline;
			}
		}

	}
} //end of namespace
