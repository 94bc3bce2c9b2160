using System.IO;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Helpers of the builder editors.
	/// </summary>
	internal static class Utilities
	{
		/// <summary>
		/// Starts a folder browser at the folder typed in an editor (relative to the project), or at
		/// the project's folder when nothing usable is typed.
		/// </summary>
		internal static void SetFolderBrowserStartFolder(FolderBrowserDialog dialog, IActionProject project, string path)
		{
			if (project == null)
				return;
			string folder = project.ReconstructPath(path ?? string.Empty);
			if (Directory.Exists(folder))
				dialog.SelectedPath = Path.GetFullPath(folder);
		}
	}
}
