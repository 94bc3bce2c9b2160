using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>
	///			Internal component to allow pane to be themed with visual style legacy border.
	///		</para>
	///	</devdoc>
	internal class ThemeBorderPanel : Panel
	{
		public ThemeBorderPanel()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.UserPaint, true);

			// Padding is raised to at least the 3D border size so that child controls never cover
			// the painted border.
			adjustPadding();
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);

			adjustPadding();
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			// Setting Padding inside adjustPadding fires this again, but the second pass changes
			// nothing, so the recursion stops there.
			base.OnPaddingChanged(e);

			// Ensure enough client area for border painting
			adjustPadding();
		}

		private void adjustPadding()
		{
			System.Drawing.Size borderSize = SystemInformation.Border3DSize;
			Padding padding = this.Padding;

			this.Padding = new Padding(
				Math.Max(padding.Left, borderSize.Width),
				Math.Max(padding.Top, borderSize.Height),
				Math.Max(padding.Right, borderSize.Width),
				Math.Max(padding.Bottom, borderSize.Height)
				);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			System.Drawing.Rectangle rect = this.ClientRectangle;
			if (VisualStyleInformation.IsEnabledByUser)
			{
				// Draw rounded border when the theme is in use
				rect.Width--;
				rect.Height--;
				ControlPaint.DrawVisualStyleBorder(e.Graphics, rect);
			}
			else
			{
				ControlPaint.DrawBorder3D(e.Graphics, rect, Border3DStyle.Sunken);
			}
		}
	}
}
