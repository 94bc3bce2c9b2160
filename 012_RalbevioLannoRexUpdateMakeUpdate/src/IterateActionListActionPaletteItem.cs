/*
 * Supplies the palette's iterate-list entry in the update category with the Recurse icon from
 * Resources. Name and description are literals; the description says a designated action list runs
 * once for each item of a shared property list.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Drawing;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class IterateActionListActionPaletteItem : ActionPaletteItem
	{
		public override string Category
		{
			get { return Resources.ActionCategory_Update; }
		}
		public override string DisplayName
		{
			get { return "Iterate List"; }
		}
		public override string Description
		{
			get { return "Iterates a Shared Property List, calling a designated Action List once for each item in the iterated list."; }
		}
		public override Image Image
		{
			get { return Resources.Recurse; }
		}
	}
}
