using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// Shows the updates an application at a listed update's version runs through, one a line,
	/// newest last; skipped updates are greyed unless hidden.
	/// </summary>
	internal class UpdatePathDisplay : Control
	{
		private readonly List<KeyValuePair<UpdateDirectoryUpdate, bool>> mRows = new List<KeyValuePair<UpdateDirectoryUpdate, bool>>();

		public UpdatePathDisplay()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		public bool HideSkippedUpdates { get; set; }

		/// <summary>Shows the path from the update at <paramref name="index"/> (the list is newest first).</summary>
		public void ShowUpdates(UpdateDirectoryList list, int index)
		{
			mRows.Clear();
			UpdateDirectoryUpdate current = list.GetUpdateAt(index);
			mRows.Add(new KeyValuePair<UpdateDirectoryUpdate, bool>(current, true));
			for (int i = index - 1; i >= 0; i--)
			{
				if (list.GetIsUpdateRemovedAt(i))
					continue;
				UpdateDirectoryUpdate update = list.GetUpdateAt(i);
				// the client takes the newest update that applies to its version
				int newest = -1;
				for (int j = 0; j <= i && newest < 0; j++)
				{
					if (!list.GetIsUpdateRemovedAt(j) && VersionUtility.UpdateAppliesToVersion(list.GetUpdateAt(j), current.Version))
						newest = j;
				}
				bool taken = newest == i;
				if (taken)
					current = update;
				if (taken || !HideSkippedUpdates)
					mRows.Add(new KeyValuePair<UpdateDirectoryUpdate, bool>(update, taken));
			}
			Height = Math.Max(MinimumSize.Height, mRows.Count * (Font.Height + 4) + 4);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int y = 2;
			foreach (KeyValuePair<UpdateDirectoryUpdate, bool> row in mRows)
			{
				string text = (row.Value ? "\u2192 " : "   ") + row.Key.Version;
				TextRenderer.DrawText(e.Graphics, text, Font, new Point(4, y), row.Value ? ForeColor : SystemColors.GrayText);
				y += Font.Height + 4;
			}
		}
	}
}
