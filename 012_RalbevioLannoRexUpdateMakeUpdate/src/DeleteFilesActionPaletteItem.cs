using System.Drawing;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// ActionPaletteItem for DeleteFilesAction.
	/// </summary>
	[PreserveVisibleNames]
	internal class DeleteFilesActionPaletteItem : ActionPaletteItem
	{
		/// <summary>
		/// Initializes a new instance of DeleteFilesActionPaletteItem.
		/// </summary>
		public DeleteFilesActionPaletteItem() : base()
		{
		}

		/// <summary>
		/// Places the entry under the files-and-folders category. The other three properties
		/// likewise read straight from resources.
		/// </summary>
		public override string Category
		{
			get { return Properties.Resources.ActionCategory_FilesAndFolders; }
		}

		public override string DisplayName
		{
			get { return Properties.Resources.DeleteFilesAction_UIDisplayText; }
		}

		public override string Description
		{
			get { return Properties.Resources.DeleteFilesAction_UIDescription; }
		}

		public override Image Image
		{
			get { return Properties.Resources.DeleteFilesActionIcon; }
		}
	}
}
