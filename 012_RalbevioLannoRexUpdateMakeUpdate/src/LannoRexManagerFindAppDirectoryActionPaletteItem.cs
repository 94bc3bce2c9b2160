using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Palette entry under the LannoRex Manager category that finds the application directory. All
	/// of its texts and the icon come from resources.
	/// </summary>
	[PreserveVisibleNames]
	class LannoRexManagerFindAppDirectoryActionPaletteItem : ActionPaletteItem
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
				return Resources.LannoRexManagerFindAppDirectory_Description;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.LannoRexManagerFindAppDirectory_DisplayName;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.LannoRexManagerFindAppDirectory;
			}
		}
	}
}
