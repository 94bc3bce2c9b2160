/*
 * Supplies the palette's find-files entry under files and folders. Category and icon come from
 * Resources, while the display name and description are fixed English literals in code, so
 * translating this entry means changing the two getters below.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class FindFilesActionPaletteItem : ActionPaletteItem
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
				// Literal text, not a resource, so it is not localized with the rest.
				return "Find Files";
			}
		}

		public override string Description
		{
			get
			{
				return "Use a search pattern to find files in designated directory branch.";
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.doc_search_16;
			}
		}

		#endregion Methods
	} //end of class
} //end of namespace
