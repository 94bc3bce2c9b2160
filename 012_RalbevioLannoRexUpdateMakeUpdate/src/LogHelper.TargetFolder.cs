using System.Globalization;
using System.IO;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// How builders name an action's target folder and files in the build log.
	/// </summary>
	internal static partial class LogHelper
	{
		public static string GetFileDisplayName(TargetFolderInfo folder)
		{
			if (string.IsNullOrEmpty(folder.SubPath))
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.LoggedPath_NoSubPathFormat, folder.Base);
			return string.Format(CultureInfo.CurrentCulture, Properties.Resources.LoggedPath_WithSubPathFormat, folder.Base, folder.SubPath);
		}

		public static string GetFileDisplayName(TargetFolderInfo folder, string fileName)
		{
			return Path.Combine(GetFileDisplayName(folder), fileName ?? string.Empty);
		}
	}
}
