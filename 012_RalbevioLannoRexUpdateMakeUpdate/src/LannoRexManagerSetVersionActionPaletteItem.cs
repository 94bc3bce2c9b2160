using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Palette entry under the LannoRex Manager category that sets version data. Its name,
	/// description and icon are read from resources.
	/// </summary>
	[PreserveVisibleNames]
	class LannoRexManagerSetVersionActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get
			{
				return Resources.ActionCategory_LannoRexManager;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.LannoRexManagerSetVersion_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.LannoRexManagerSetVersion_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.LannoRexManagerSetVersion;
			}
		}
	}
}
