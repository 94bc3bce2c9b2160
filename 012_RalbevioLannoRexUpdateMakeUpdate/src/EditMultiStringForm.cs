/*
 * A resizable dialog whose multi-line text box holds the value. OK and Cancel close it through
 * their DialogResult, and the caller reads ValueText afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Dialog that edits a multi-line text value, one string a line.
	/// </summary>
	internal class EditMultiStringForm : Form
	{
		private TextBox mTextBox = new TextBox();

		public EditMultiStringForm()
		{
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(220, 230) };
			Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(300, 230) };
			mTextBox.Multiline = true;
			mTextBox.AcceptsReturn = true;
			mTextBox.ScrollBars = ScrollBars.Both;
			// Without wrapping, each string stays on one visible line however long it is.
			mTextBox.WordWrap = false;
			mTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mTextBox.Bounds = new Rectangle(8, 8, 367, 212);

			ClientSize = new Size(384, 262);
			Controls.Add(mTextBox);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			// With no accept button, Enter inserts a new line in the text box instead of closing
			// the dialog; Escape still cancels.
			AcceptButton = null;
			CancelButton = cancelButton;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}

		public string ValueText
		{
			get { return mTextBox.Text; }
			set { mTextBox.Text = value; }
		}
	}
}
