/*
 * Supplies the palette's ExecuteMsi2 entry in the operating-system category. The category, display
 * text, description and icon are all Resources lookups, so this class holds no text of its own;
 * the Methods region wraps these four property overrides only.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class ExecuteMsi2ActionPaletteItem : ActionPaletteItem
	{
		#region Methods

		public override string Category
		{
			get
			{
				return Resources.ActionCategory_OperatingSystem;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.ExecuteMsi2Action_UIDisplayText;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.ExecuteMsi2Action_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.ExecuteMsi2ActionIcon;
			}
		}

		#endregion Methods
	} //end of class
} //end of namespace
