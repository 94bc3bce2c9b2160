/*
 * Paints its whole client area with a horizontal gradient from a fixed RGB color to transparent,
 * and redraws it on every resize.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    internal class GradientBox : Control
    {
        public GradientBox()
        {
            // ResizeRedraw makes the gradient stretch again whenever the width changes.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle clientBounds = ClientRectangle;
            // A gradient brush cannot be built on an empty rectangle, so a zero-sized control
            // paints nothing.
            if (clientBounds.Width == 0 || clientBounds.Height == 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(clientBounds,
                Color.FromArgb(12, 109, 144), Color.Transparent, LinearGradientMode.Horizontal))
            {
                // The start color stays mostly solid across the first 60% of the width, reaching a
                // 0.2 blend there, then fades quickly to transparent at the right edge.
                Blend blend = new Blend(3);
                blend.Factors[0] = 0.0f;
                blend.Factors[1] = 0.2f;
                blend.Factors[2] = 1.0f;
                blend.Positions[0] = 0;
                blend.Positions[1] = 0.6f;
                blend.Positions[2] = 1.0f;
                brush.Blend = blend;
                e.Graphics.FillRectangle(brush, clientBounds);
            }
        }
    }
}
