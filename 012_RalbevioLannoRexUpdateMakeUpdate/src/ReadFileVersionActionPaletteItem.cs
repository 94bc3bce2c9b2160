/*
 * Supplies the palette's ReadFileVersion entry under files and folders. Category, display text,
 * description and icon are all Resources lookups, so the entry has no text in code; the image
 * member used is ReadFileVersionNumber, not a name matching the text resources.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class ReadFileVersionActionPaletteItem : ActionPaletteItem
	{
		#region Methods

		public override string Category
		{
			get
			{
				return Resources.ActionCategory_FilesAndFolders;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Resources.ReadFileVersionAction_UIDisplayText;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.ReadFileVersionAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.ReadFileVersionNumber;
			}
		}

		#endregion Methods
	} //end of class
} //end of namespace
