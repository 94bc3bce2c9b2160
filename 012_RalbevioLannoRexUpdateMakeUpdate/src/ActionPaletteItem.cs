/*
 * Five palette entries for update actions: Set XML node text, Stop service, Start service,
 * Uninstall GAC assembly and Uninstall library. Each one overrides the ActionPaletteItem members
 * Category, DisplayName, Description and Image. Every override returns a fixed item from
 * Properties.Resources, so each entry's text and icon change only through the resource file. Each
 * class holds no state, and its constructor does nothing.
 */
using System;
using System.Drawing;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class SetXmlNodeTextActionPaletteItem : ActionPaletteItem
	{
		public SetXmlNodeTextActionPaletteItem()
		{
		}

		public override String Category
		{
			get
			{
				return Properties.Resources.ActionCategory_Xml;
			}
		}

		public override String DisplayName
		{
			get
			{
				return Properties.Resources.SetXmlNodeTextAction_UIDisplayText;
			}
		}

		public override String Description
		{
			get
			{
				return Properties.Resources.SetXmlNodeTextAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Properties.Resources.SetXmlValue;
			}
		}
	}

	/// <summary>
	/// Stop and start service share the ActionCategory_Services resource string as their Category.
	/// Only their text and image resources differ.
	/// </summary>
	[PreserveVisibleNames]
	internal class StopServiceActionPaletteItem : ActionPaletteItem
	{
		public StopServiceActionPaletteItem()
		{
		}

		public override String Category
		{
			get
			{
				return Properties.Resources.ActionCategory_Services;
			}
		}

		public override String DisplayName
		{
			get
			{
				return Properties.Resources.StopServiceAction_UIDisplayText;
			}
		}

		public override String Description
		{
			get
			{
				return Properties.Resources.StopServiceAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Properties.Resources.StopService;
			}
		}
	}

	[PreserveVisibleNames]
	internal class StartServiceActionPaletteItem : ActionPaletteItem
	{
		public StartServiceActionPaletteItem()
		{
		}

		public override String Category
		{
			get
			{
				return Properties.Resources.ActionCategory_Services;
			}
		}

		public override String DisplayName
		{
			get
			{
				return Properties.Resources.StartServiceAction_UIDisplayText;
			}
		}

		public override String Description
		{
			get
			{
				return Properties.Resources.StartServiceAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Properties.Resources.StartService;
			}
		}
	}

	/// <summary>
	/// Unlike the library uninstall entry below, this one reports ActionCategory_DotNet as its
	/// Category, not ActionCategory_LibraryRegistration.
	/// </summary>
	[PreserveVisibleNames]
	internal class UninstallGacAssemblyActionPaletteItem : ActionPaletteItem
	{
		public UninstallGacAssemblyActionPaletteItem()
		{
		}

		public override String Category
		{
			get
			{
				return Properties.Resources.ActionCategory_DotNet;
			}
		}

		public override String DisplayName
		{
			get
			{
				return Properties.Resources.UninstallGacAssemblyAction_UIDisplayText;
			}
		}

		public override String Description
		{
			get
			{
				return Properties.Resources.UninstallGacAssemblyAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Properties.Resources.UninstallGacAssembly;
			}
		}
	}

	[PreserveVisibleNames]
	internal class UninstallLibraryActionPaletteItem : ActionPaletteItem
	{
		public UninstallLibraryActionPaletteItem()
		{
		}

		public override String Category
		{
			get
			{
				return Properties.Resources.ActionCategory_LibraryRegistration;
			}
		}

		public override String DisplayName
		{
			get
			{
				return Properties.Resources.UninstallLibraryAction_UIDisplayText;
			}
		}

		public override String Description
		{
			get
			{
				return Properties.Resources.UninstallLibraryAction_UIDescription;
			}
		}

		public override Image Image
		{
			get
			{
				return Properties.Resources.UninstallLibrary;
			}
		}
	}
}
