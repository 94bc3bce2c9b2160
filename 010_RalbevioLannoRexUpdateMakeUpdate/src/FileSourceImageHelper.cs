using System;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Picks the picture of a publish location by the kind of its address.
	/// </summary>
	internal static class FileSourceImageHelper
	{
		public static Image GetFileSourceImage(string path)
		{
			Uri uri;
			if (path != null && Uri.TryCreate(path, UriKind.Absolute, out uri) && !uri.IsFile)
				return Properties.Resources.WebServer32;
			return Properties.Resources.ClosedPackage_32;
		}
	}
}
