using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    /// <summary>
    /// A heading label on a band that fades from <see cref="HighlightColor"/> at the left to the
    /// background, as <see cref="GradientBox"/> draws its bar.
    /// </summary>
    internal class GradientBoxLabel : Label
    {
        public GradientBoxLabel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            HighlightColor = SystemColors.Highlight;
        }

        public Color HighlightColor { get; set; }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            Rectangle clientBounds = ClientRectangle;
            if (clientBounds.Width == 0 || clientBounds.Height == 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(clientBounds,
                Color.FromArgb(64, HighlightColor), Color.Transparent, LinearGradientMode.Horizontal))
            {
                pevent.Graphics.FillRectangle(brush, clientBounds);
            }
        }
    }
}
