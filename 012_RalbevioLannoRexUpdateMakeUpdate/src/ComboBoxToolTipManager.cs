using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Shows a tooltip beside the highlighted item of a combo box's open list; the text comes from
	/// the ToolTipTextNeeded event. The combo box is drawn by this manager while attached.
	/// </summary>
	internal class ComboBoxToolTipManager : Component
	{
		private ComboBox mComboBox;
		private ToolTip mToolTip = new ToolTip();

		public event EventHandler<ComboBoxToolTipTextNeededEventArgs> ToolTipTextNeeded;

		public ComboBox ComboBox
		{
			get { return mComboBox; }
			set
			{
				if (mComboBox != null)
				{
					mComboBox.DrawItem -= comboBox_DrawItem;
					mComboBox.DropDownClosed -= comboBox_DropDownClosed;
					mToolTip.Hide(mComboBox);
				}
				mComboBox = value;
				if (mComboBox != null)
				{
					mComboBox.DrawMode = DrawMode.OwnerDrawFixed;
					mComboBox.DrawItem += comboBox_DrawItem;
					mComboBox.DropDownClosed += comboBox_DropDownClosed;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ComboBox = null;
				mToolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;

			TextRenderer.DrawText(e.Graphics, mComboBox.GetItemText(mComboBox.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			e.DrawFocusRectangle();

			EventHandler<ComboBoxToolTipTextNeededEventArgs> handler = ToolTipTextNeeded;
			if (mComboBox.DroppedDown && (e.State & DrawItemState.Selected) != 0 && handler != null)
			{
				ComboBoxToolTipTextNeededEventArgs args = new ComboBoxToolTipTextNeededEventArgs(e.Index);
				handler(this, args);
				if (string.IsNullOrEmpty(args.Text))
					mToolTip.Hide(mComboBox);
				else
					mToolTip.Show(args.Text, mComboBox, new Point(mComboBox.Width, mComboBox.Height + e.Bounds.Bottom));
			}
		}

		private void comboBox_DropDownClosed(object sender, EventArgs e)
		{
			mToolTip.Hide(mComboBox);
		}
	}

	/// <summary>
	/// Asks for the tooltip text of the combo box item at <see cref="Index"/>.
	/// </summary>
	internal class ComboBoxToolTipTextNeededEventArgs : EventArgs
	{
		private int mIndex;

		public ComboBoxToolTipTextNeededEventArgs(int index)
		{
			mIndex = index;
		}

		public int Index
		{
			get { return mIndex; }
		}

		public string Text { get; set; }
	}
}
