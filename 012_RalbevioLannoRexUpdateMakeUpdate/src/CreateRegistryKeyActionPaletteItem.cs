/*
 * Supplies the palette entry for the action that creates a registry key. The category, display
 * name, description and icon all come from the project's resources, so changing what the palette
 * shows means editing those resources and not this class.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// ActionPaletteItem for CreateRegistryKeyAction.
	/// </summary>
	[PreserveVisibleNames]
	internal class CreateRegistryKeyActionPaletteItem : ActionPaletteItem
	{
		/// <summary>
		/// Initializes a new instance of CreateRegistryKeyActionPaletteItem.
		/// </summary>
		public CreateRegistryKeyActionPaletteItem() : base()
		{
		}

		/// <summary>
		/// Groups this entry with the other registry actions in the palette.
		/// </summary>
		public override string Category
		{
			get { return Properties.Resources.ActionCategory_Registry; }
		}

		public override string DisplayName
		{
			get { return Properties.Resources.CreateRegistryKeyAction_UIDisplayText; }
		}

		public override string Description
		{
			get { return Properties.Resources.CreateRegistryKeyAction_UIDescription; }
		}

		public override Image Image
		{
			get { return Properties.Resources.NewRegistryKey; }
		}
	}
}
