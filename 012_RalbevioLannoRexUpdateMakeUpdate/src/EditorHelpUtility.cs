using System;
using System.IO;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Opens the editor's help file (LannoRex.Update.chm beside the program) at an action editor's topic.
	/// </summary>
	internal static class EditorHelpUtility
	{
		private const string HelpFileName = "LannoRex.Update.chm";

		public static void ShowHelpTopic(EditorHelpTopic topic)
		{
			string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
			if (Enum.IsDefined(typeof(EditorHelpTopic), topic))
				Help.ShowHelp(null, helpFile, HelpNavigator.Topic, topic.ToString() + ".htm");
			else
				Help.ShowHelp(null, helpFile, HelpNavigator.TableOfContents);
		}
	}
}
