/*
 * Supplies the palette's get-directory-from-path entry under files and folders. Category and icon
 * are Resources lookups, while name and description are fixed literals; the description states the
 * action reads one shared property and writes another.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class GetDirectoryFromPathActionPaletteItem : ActionPaletteItem
	{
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
				return "Get Directory From Path";
			}
		}

		public override string Description
		{
			get
			{
				return "Reads a path from a designated Shared Property and writes the directory name into a designated shared property.";
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.GetDirectoryName;
			}
		}
	}
}
