using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Opens the editor's help file (beside the program) at a topic, its contents or its search.
	/// </summary>
	internal static class HelpUtility
	{
		private const string HelpFileName = "LannoRex.Update.chm";

		private static string getHelpPath(string fileName)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HelpUtility).Assembly.Location), fileName));
		}

		// Says so when the help file is not installed.
		private static bool show(string fileName, HelpNavigator navigator, object parameter)
		{
			string path = getHelpPath(fileName);
			if (!File.Exists(path))
			{
				MessageBox.Show(Form.ActiveForm, string.Format(CultureInfo.CurrentCulture, "The help file {0} is not installed.", path),
					Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			Help.ShowHelp(Form.ActiveForm, path, navigator, parameter);
			return true;
		}

		public static void ShowHelpTopic(HelpTopic topic)
		{
			show(HelpFileName, HelpNavigator.TopicId, ((int)topic).ToString(CultureInfo.InvariantCulture));
		}

		public static void ShowHelpTableOfContents(string fileName)
		{
			show(fileName, HelpNavigator.TableOfContents, null);
		}

		public static void ShowHelpSearch(string fileName)
		{
			show(fileName, HelpNavigator.Find, string.Empty);
		}

		/// <summary>
		/// The help button of a dialog: shows the control's description as a popup, else the help index.
		/// </summary>
		public static void HandleQuickHelp(Form form, Control control)
		{
			if (control != null && !string.IsNullOrEmpty(control.AccessibleDescription))
				Help.ShowPopup(form, control.AccessibleDescription, control.PointToScreen(new System.Drawing.Point(0, control.Height)));
			else
				show(HelpFileName, HelpNavigator.Index, null);
		}
	}
}
