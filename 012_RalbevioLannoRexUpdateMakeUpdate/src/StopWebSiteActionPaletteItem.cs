/*
 * Supplies the palette's stop-web-site entry. It reads its category from its own
 * StopWebSite_Category resource, not a shared ActionCategory member, and its description, name and
 * StopIISWebSite icon likewise come from Resources.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class StopWebSiteActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get
			{
				return Resources.StopWebSite_Category;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.StopWebSite_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.StopWebSite_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.StopIISWebSite;
			}
		}

	}
} //end of namespace
