using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Starts and closes the update log viewer, a program installed beside the editor (not part of
	/// these sources).
	/// </summary>
	internal static class LogViewerCommunicator
	{
		private const string ViewerName = "LannoRexUpdateLogViewer";
		private static Process mOwnedViewer;

		private static string ViewerPath
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(LogViewerCommunicator).Assembly.Location), ViewerName + ".exe"); }
		}

		/// <summary>Starts the viewer, filtered to the application when one is given; says so when it is not installed.</summary>
		public static void ShowViewer(Guid? applicationId)
		{
			if (!File.Exists(ViewerPath))
			{
				MessageBox.Show(Form.ActiveForm, string.Format(CultureInfo.CurrentCulture, "The log viewer is not installed ({0}).", ViewerPath),
					Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			CloseOwnedViewer();
			mOwnedViewer = Process.Start(ViewerPath, applicationId.HasValue ? applicationId.Value.ToString("B") : string.Empty);
		}

		public static void CloseOwnedViewer()
		{
			if (mOwnedViewer != null)
			{
				if (!mOwnedViewer.HasExited)
					mOwnedViewer.CloseMainWindow();
				mOwnedViewer.Dispose();
				mOwnedViewer = null;
			}
		}

		public static void CloseAllViewers()
		{
			CloseOwnedViewer();
			foreach (Process viewer in Process.GetProcessesByName(ViewerName))
			{
				viewer.CloseMainWindow();
				viewer.Dispose();
			}
		}
	}
}
