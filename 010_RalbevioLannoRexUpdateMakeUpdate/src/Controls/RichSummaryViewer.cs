using System.Windows.Forms;
using MSDN.Html.Editor;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// Shows a summary read-only; rich (HTML) summaries are shown as their text.
	/// </summary>
	internal class RichSummaryViewer : RichTextBox
	{
		public RichSummaryViewer()
		{
			ReadOnly = true;
			BackColor = System.Drawing.SystemColors.Window;
		}

		public void ShowRichContent(string html)
		{
			Text = HtmlEditorControl.HtmlToText(html);
		}

		public void ShowPlainContent(string text)
		{
			Text = text ?? string.Empty;
		}
	}
}
