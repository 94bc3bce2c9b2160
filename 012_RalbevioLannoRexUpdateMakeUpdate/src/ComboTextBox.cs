using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A combo box (a base: folder, registry hive) beside a text box (the path under it). The
	/// control's Text is the text box's text.
	/// </summary>
	internal class ComboTextBox : UserControl
	{
		private ComboBox mComboBox = new ComboBox();
		private GhostValueTextBox mTextBox = new GhostValueTextBox();

		public ComboTextBox()
		{
			mComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			mComboBox.Dock = DockStyle.Left;
			mTextBox.Dock = DockStyle.Fill;
			mTextBox.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
			Controls.Add(mTextBox);
			Controls.Add(mComboBox);
			Height = mComboBox.Height;
		}

		[Browsable(false)]
		public ComboBox ComboBox
		{
			get { return mComboBox; }
		}

		[Browsable(false)]
		public GhostValueTextBox TextBox
		{
			get { return mTextBox; }
		}

		[Browsable(true)]
		public override string Text
		{
			get { return mTextBox.Text; }
			set { mTextBox.Text = value; }
		}
	}
}
