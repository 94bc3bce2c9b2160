/*
 * Supplies the palette's InstallFramework5 entry in the .NET category. Category, display text,
 * description and icon are all Resources lookups; it follows the same four-override layout as the
 * other InstallFramework items, changing only the InstallFramework5Action resource members it
 * reads.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class InstallFramework5ActionPaletteItem : ActionPaletteItem
	{
		#region Methods

		public override string Category
		{
			get
			{
				return Resources.ActionCategory_DotNet;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.InstallFramework5Action_UIDisplayText;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.InstallFramework5Action_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.InstallFramework5Action;
			}
		}

		#endregion Methods
	} //end of class
} //end of namespace
