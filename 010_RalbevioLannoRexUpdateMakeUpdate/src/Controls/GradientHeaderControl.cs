/*
 * A gradient box that writes white text over its own gradient. With a positive LeftMargin,
 * LeftText is right-aligned inside the margin column and Text follows in bold 8 pixels past it.
 * Otherwise only LeftText is drawn across the full width and Text is not shown. A bold copy of
 * Font is kept and rebuilt on every font change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    internal class GradientHeaderControl : GradientBox
    {
        private string mLeftText;
        private string mText;
        private Font mBoldFont;

        private int mLeftMargin;

        public GradientHeaderControl()
        {
            // The bold font is derived from the current Font, and OnFontChanged replaces it when
            // Font changes.
            mBoldFont = new Font(Font, FontStyle.Bold);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mBoldFont != null)
                {
                    mBoldFont.Dispose();
                    mBoldFont = null;
                }
            }
            base.Dispose(disposing);
        }

        [Category("Appearance")]
        [Browsable(true)]
        public int LeftMargin
        {
            get { return mLeftMargin; }
            set
            {
                mLeftMargin = value;
                Invalidate();
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public string LeftText
        {
            get { return mLeftText; }
            set
            {
                mLeftText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Text is kept in its own field rather than in the base control, and setting it only
        /// repaints.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public override string Text
        {
            get { return mText; }
            set
            {
                mText = value;
                Invalidate();
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (mBoldFont != null)
            {
                // The previous bold font is disposed before being replaced, so only one copy is
                // held.
                mBoldFont.Dispose();
            }
            mBoldFont = new Font(Font, FontStyle.Bold);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle clientBounds = ClientRectangle;

            e.Graphics.SetClip(clientBounds);
            // Text is drawn only in margin mode; a LeftMargin of zero or less shows LeftText
            // alone.
            if (LeftMargin > 0)
            {
                TextRenderer.DrawText(e.Graphics, mLeftText, Font, 
                    new Rectangle(clientBounds.X, clientBounds.Y, mLeftMargin, clientBounds.Height), 
                    Color.White, Color.Transparent, 
                    TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                // For example, a LeftMargin of 100 on a 400-pixel-wide control puts the bold Text
                // at x 108 with a width of 292. NoPrefix shows an ampersand literally instead of
                // as an accelerator.
                TextRenderer.DrawText(e.Graphics, Text, mBoldFont, 
                    new Rectangle(clientBounds.X + mLeftMargin + 8, clientBounds.Y, 
                                  clientBounds.Width - mLeftMargin - 8, clientBounds.Height), 
                    Color.White, Color.Transparent, 
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
            else
            {
                TextRenderer.DrawText(e.Graphics, mLeftText, Font, 
                    new Rectangle(clientBounds.X, clientBounds.Y, clientBounds.Width, clientBounds.Height), 
                    Color.White, Color.Transparent, 
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
