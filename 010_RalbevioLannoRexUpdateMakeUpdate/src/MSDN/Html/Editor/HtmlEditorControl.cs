// The summary editor's control. The original hosts the MSHTML editor (Windows only); this is its
// plainest working form over a RichTextBox: the text is kept as plain text and given out as HTML.
using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate;

namespace MSDN.Html.Editor
{
	/// <summary>
	/// An editor of a summary, in rich (HTML) or plain text.
	/// </summary>
	public class HtmlEditorControl : UserControl
	{
		private readonly RichTextBox mEditor = new RichTextBox();
		private Form mOwnerForm;
		private IButtonControl mAcceptButton;
		private HtmlFontProperty mBodyFont;

		public HtmlEditorControl()
		{
			mEditor.Dock = DockStyle.Fill;
			mEditor.BorderStyle = BorderStyle.None;
			mEditor.DetectUrls = false;
			mEditor.Enter += delegate { if (mOwnerForm != null) { mAcceptButton = mOwnerForm.AcceptButton ?? mAcceptButton; mOwnerForm.AcceptButton = null; } };
			mEditor.Leave += delegate { if (mOwnerForm != null && mOwnerForm.AcceptButton == null) mOwnerForm.AcceptButton = mAcceptButton; };
			Controls.Add(mEditor);
		}

		/// <summary>The text of the body.</summary>
		public string InnerText
		{
			get { return mEditor.Text; }
			set { mEditor.Text = value ?? string.Empty; }
		}

		/// <summary>Whether the formatting toolbar shows (this form has none).</summary>
		public bool ToolbarVisible { get; set; }

		/// <summary>Whether the text is edited as rich (HTML) text.</summary>
		public bool UsingRichText { get; set; }

		/// <summary>The font of the body.</summary>
		internal HtmlFontProperty BodyFont
		{
			get { return mBodyFont; }
			set
			{
				mBodyFont = value;
				if (!string.IsNullOrEmpty(value.Name))
					mEditor.Font = new Font(value.Name, mEditor.Font.Size, (value.Bold ? FontStyle.Bold : 0) | (value.Italic ? FontStyle.Italic : 0) | (value.Underline ? FontStyle.Underline : 0));
			}
		}

		public string GetPlainText()
		{
			return mEditor.Text;
		}

		public void SetPlainText(string text)
		{
			InnerText = text;
		}

		/// <summary>The body as HTML: the text encoded, lines broken with &lt;br /&gt;.</summary>
		public string GetRichText()
		{
			if (mEditor.TextLength == 0)
				return string.Empty;
			return WebUtility.HtmlEncode(mEditor.Text).Replace("\r\n", "\n").Replace("\n", "<br />");
		}

		public void SetRichText(string html)
		{
			InnerText = HtmlToText(html);
		}

		/// <summary>Keeps the Enter key for new lines while the editor has the focus.</summary>
		public void OverrideAcceptButton(Form form)
		{
			mOwnerForm = form;
			mAcceptButton = form == null ? null : form.AcceptButton;
		}

		/// <summary>Takes the form's new accept button.</summary>
		public void HandleAcceptButtonChanged()
		{
			if (mOwnerForm != null && mOwnerForm.AcceptButton != null)
				mAcceptButton = mOwnerForm.AcceptButton;
		}

		internal static string HtmlToText(string html)
		{
			if (string.IsNullOrEmpty(html))
				return string.Empty;
			string text = Regex.Replace(html, @"<\s*(br|/p|/div)\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", string.Empty);
			return WebUtility.HtmlDecode(text).TrimEnd('\n').Replace("\n", Environment.NewLine);
		}
	}

	/// <summary>
	/// A font of the HTML body.
	/// </summary>
	internal struct HtmlFontProperty
	{
		public string Name;
		public HtmlFontSize Size;
		public bool Bold;
		public bool Italic;
		public bool Underline;
	}

	/// <summary>
	/// Turns the project's rich-text settings into an HTML body font.
	/// </summary>
	internal static class HtmlFontConversion
	{
		public static HtmlFontProperty HtmlFontFromSettings(RichTextFormatSettings settings)
		{
			HtmlFontProperty font = new HtmlFontProperty();
			if (settings != null)
			{
				font.Name = settings.FontName;
				font.Size = (HtmlFontSize)settings.FontSize;
				font.Bold = settings.Bold;
				font.Italic = settings.Italic;
				font.Underline = settings.Underline;
			}
			return font;
		}
	}

	public class HtmlExceptionEventArgs : EventArgs
	{
		public HtmlExceptionEventArgs(string operation, Exception exception)
		{
			Operation = operation;
			ExceptionObject = exception;
		}

		public string Operation { get; private set; }

		public Exception ExceptionObject { get; private set; }
	}

	public class HtmlNavigationEventArgs : EventArgs
	{
		public HtmlNavigationEventArgs(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }

		public NavigateActionOption NavigateAction { get; set; }
	}
}
