/*
 * Gives the action palette its entry for the CheckFileExists action under the files-and-folders
 * category. All four overrides read the generated Resources class, so the label, description and
 * icon change in the resource file, not here.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class CheckFileExistsActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_FilesAndFolders; }
		}

		public override string DisplayName
		{
			get { return Resources.CheckFileExistsAction_UIDisplayText; }
		}

		public override string Description
		{
			get { return Resources.CheckFileExistsAction_UIDescription; }
		}

		public override Image Image
		{
			get { return Resources.CheckFileExists; }
		}
	}
}
