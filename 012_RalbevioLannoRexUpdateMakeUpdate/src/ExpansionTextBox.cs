using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A text box for action text that may hold shared-property expansions, written $(Name): its
	/// tooltip names the expansions the text uses.
	/// </summary>
	internal class ExpansionTextBox : TextBox
	{
		private ToolTip mToolTip = new ToolTip();

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			mToolTip.SetToolTip(this, ExpansionText.GetToolTip(Text));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mToolTip.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A combo box whose text may hold shared-property expansions; its tooltip names them.
	/// </summary>
	internal class ExpansionComboBox : ComboBox
	{
		private ToolTip mToolTip = new ToolTip();

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			mToolTip.SetToolTip(this, ExpansionText.GetToolTip(Text));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mToolTip.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A ghost-value text box whose text may hold shared-property expansions; its tooltip names them.
	/// </summary>
	internal class ExpansionGhostValueTextBox : GhostValueTextBox
	{
		private ToolTip mToolTip = new ToolTip();

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			mToolTip.SetToolTip(this, ExpansionText.GetToolTip(Text));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mToolTip.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A small image beside a text box that shows whether the box's text uses expansions, and names
	/// them in its tooltip.
	/// </summary>
	internal class ExpansionIndicator : PictureBox
	{
		private TextBox mTextBox;
		private ToolTip mToolTip = new ToolTip();

		public ExpansionIndicator()
		{
			SizeMode = PictureBoxSizeMode.AutoSize;
			Image = Properties.Resources.ExpansionsPossible;
		}

		public TextBox TextBox
		{
			get { return mTextBox; }
			set
			{
				if (mTextBox != null)
					mTextBox.TextChanged -= textBox_TextChanged;
				mTextBox = value;
				if (mTextBox != null)
					mTextBox.TextChanged += textBox_TextChanged;
				update();
			}
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			update();
		}

		private void update()
		{
			string toolTip = mTextBox == null ? null : ExpansionText.GetToolTip(mTextBox.Text);
			Image = (toolTip != null) ? Properties.Resources.ExpansionsUsed : Properties.Resources.ExpansionsPossible;
			mToolTip.SetToolTip(this, toolTip);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				TextBox = null;
				mToolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Finds the $(Name) expansions in a text.
	/// </summary>
	internal static class ExpansionText
	{
		private static readonly Regex mExpansion = new Regex(@"\$\(([^()]+)\)", RegexOptions.CultureInvariant);

		/// <summary>
		/// "Expansions used: A, B" for a text that uses expansions, else null.
		/// </summary>
		public static string GetToolTip(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			List<string> names = new List<string>();
			foreach (Match match in mExpansion.Matches(text))
			{
				if (!names.Contains(match.Groups[1].Value))
					names.Add(match.Groups[1].Value);
			}
			if (names.Count == 0)
				return null;
			return string.Format(CultureInfo.CurrentCulture, Properties.Resources.ExpansionControl_ExpansionsUsed, string.Join(", ", names.ToArray()));
		}
	}

	/// <summary>
	/// A grid column whose cells are edited in an <see cref="ExpansionTextBoxEditingControl"/>;
	/// ShowImage tells whether the editing box names the expansions.
	/// </summary>
	internal class ExpansionTextBoxColumn : DataGridViewTextBoxColumn
	{
		public ExpansionTextBoxColumn()
			: this(new ExpansionTextBoxCell())
		{
		}

		public ExpansionTextBoxColumn(ExpansionTextBoxCell cellTemplate)
		{
			CellTemplate = cellTemplate;
			ShowImage = true;
		}

		public bool ShowImage { get; set; }

		public override object Clone()
		{
			ExpansionTextBoxColumn column = (ExpansionTextBoxColumn)base.Clone();
			column.ShowImage = ShowImage;
			return column;
		}
	}

	internal class ExpansionTextBoxCell : DataGridViewTextBoxCell
	{
		public override Type EditType
		{
			get { return typeof(ExpansionTextBoxEditingControl); }
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			ExpansionTextBoxEditingControl control = DataGridView.EditingControl as ExpansionTextBoxEditingControl;
			ExpansionTextBoxColumn column = OwningColumn as ExpansionTextBoxColumn;
			if (control != null && column != null)
				control.ShowImage = column.ShowImage;
		}
	}

	/// <summary>
	/// The grid's editing text box for text that may hold expansions; its tooltip names them.
	/// </summary>
	internal class ExpansionTextBoxEditingControl : DataGridViewTextBoxEditingControl
	{
		private ToolTip mToolTip = new ToolTip();
		private bool mShowImage = true;

		/// <summary>
		/// Whether the box names the expansions its text uses.
		/// </summary>
		public bool ShowImage
		{
			get { return mShowImage; }
			set
			{
				mShowImage = value;
				OnTextChanged(EventArgs.Empty);
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			mToolTip.SetToolTip(this, mShowImage ? ExpansionText.GetToolTip(Text) : null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mToolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
