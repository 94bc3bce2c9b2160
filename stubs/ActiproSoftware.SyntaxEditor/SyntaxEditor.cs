// Stands in for Actipro SyntaxEditor's editor control and document, as 012's
// DynamicActionBuilderEditor uses them: a multi-line text box showing the document's text; the
// margins and highlighting are settings only.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
	public delegate void DocumentModificationEventHandler(object sender, DocumentModificationEventArgs e);

	public class DocumentModificationEventArgs : EventArgs
	{
	}

	/// <summary>The code editor: edits its <see cref="Document"/> in a text box.</summary>
	public class SyntaxEditor : UserControl
	{
		private TextBox mTextBox = new TextBox();
		private Document mDocument;
		private bool mUpdating;

		public event DocumentModificationEventHandler DocumentTextChanged;

		public SyntaxEditor()
		{
			mTextBox.Multiline = true;
			mTextBox.AcceptsReturn = true;
			mTextBox.AcceptsTab = true;
			mTextBox.ScrollBars = ScrollBars.Both;
			mTextBox.WordWrap = false;
			mTextBox.Font = new Font(FontFamily.GenericMonospace, 9f);
			mTextBox.Dock = DockStyle.Fill;
			mTextBox.TextChanged += textBox_TextChanged;
			Controls.Add(mTextBox);
			Document = new Document();
		}

		public bool BracketHighlightingVisible { get; set; }

		public bool IndicatorMarginVisible { get; set; }

		public bool LineNumberMarginVisible { get; set; }

		public Document Document
		{
			get { return mDocument; }
			set
			{
				if (mDocument != null)
					mDocument.TextChanged -= document_TextChanged;
				mDocument = value ?? new Document();
				mDocument.TextChanged += document_TextChanged;
				document_TextChanged(mDocument, EventArgs.Empty);
			}
		}

		private void document_TextChanged(object sender, EventArgs e)
		{
			if (mUpdating)
				return;
			mUpdating = true;
			mTextBox.Text = mDocument.Text;
			mUpdating = false;
			onDocumentTextChanged();
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			if (mUpdating)
				return;
			mUpdating = true;
			mDocument.Text = mTextBox.Text;
			mUpdating = false;
			onDocumentTextChanged();
		}

		private void onDocumentTextChanged()
		{
			DocumentModificationEventHandler handler = DocumentTextChanged;
			if (handler != null)
				handler(this, new DocumentModificationEventArgs());
		}
	}

	/// <summary>The text being edited, its language, and the result of its last semantic parse.</summary>
	public class Document : IDisposable
	{
		private string mText = string.Empty;

		internal event EventHandler TextChanged;

		public string Text
		{
			get { return mText; }
			set
			{
				mText = value ?? string.Empty;
				EventHandler handler = TextChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		public SyntaxLanguage Language { get; set; }

		/// <summary>Data the language uses while parsing (the project's reference resolver).</summary>
		public object LanguageData { get; set; }

		public string Filename { get; set; }

		/// <summary>Set by <see cref="SyntaxLanguage.PerformSemanticParse"/>.</summary>
		public object SemanticParseData { get; set; }

		public void Dispose()
		{
		}
	}

	/// <summary>A range of a document's text, by offsets.</summary>
	public struct TextRange
	{
		public TextRange(int startOffset, int endOffset)
		{
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public int StartOffset { get; }

		public int EndOffset { get; }
	}

	public enum SemanticParseFlags
	{
		None,
	}

	/// <summary>A language that can parse a document.</summary>
	public abstract class SyntaxLanguage : IDisposable
	{
		public abstract void PerformSemanticParse(Document document, TextRange parseTextRange, SemanticParseFlags flags);

		public void Dispose()
		{
		}
	}
}
