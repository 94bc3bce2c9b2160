/*
 * A focusable toggle control that draws a round more/less button image followed by a one-line
 * caption, and flips its Expanded state on a click, Space or Return. The nested ImageUtility
 * builds six bitmaps (normal, hover and pressed for each direction) at the current scale factor.
 * updateImage picks one of them from the Expanded, Reverse, mouse-over and pressed-button or
 * pressed-key state, and OnPaint draws it beside the caption. Setting Expanded swaps the caption
 * between ExpandedText and CollapsedText, picks a new image and raises ExpandedChanged.
 * ScaleControl compounds the scale factor and rebuilds the bitmaps, and a system color change
 * rebuilds them as well.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    /// <summary>
    /// Makes ExpandedChanged the event that the Windows Forms designer wires up when the control is
    /// double-clicked at design time.
    /// </summary>
    [DefaultEvent("ExpandedChanged")]
    internal class ExpanderControl : Control
    {
        #region Instance Fields

        /// <summary>
        /// The logical state that drives the caption. mReverse only inverts which arrow image is
        /// shown; it never changes the text.
        /// </summary>
        private bool mExpanded;
        private bool mReverse;

        /// <summary>
        /// Kept current by OnMouseEnter, OnMouseLeave and OnMouseMove; it decides between the hover
        /// or pressed image and the normal one.
        /// </summary>
        private bool mIsMouseOver;

        /// <summary>
        /// Bit flags for whichever of the left and right buttons are held: set in OnMouseDown and
        /// cleared in OnMouseUp. They only give the pressed image while the mouse is over the
        /// control.
        /// </summary>
        private MouseButtons mMouseButtonsDown;
        /// <summary>
        /// Key flags show the pressed image whether or not the mouse is over the control.
        /// </summary>
        private bool mSpaceKeyDown;
        private bool mReturnKeyDown;

        /// <summary>
        /// Bitmaps carrying a down arrow, shown while collapsed (or while expanded when Reverse is
        /// set). In high contrast mode all three refer to one shared bitmap.
        /// </summary>
        private Bitmap mMoreNormal;
        private Bitmap mMoreHover;
        private Bitmap mMorePressed;

        /// <summary>
        /// Bitmaps carrying an up arrow. They are copies of the matching circle taken before any
        /// arrow is drawn.
        /// </summary>
        private Bitmap mLessNormal;
        private Bitmap mLessHover;
        private Bitmap mLessPressed;

        /// <summary>
        /// An alias of one of the six bitmaps above, never a separate image, so Dispose does not
        /// release it.
        /// </summary>
        private Bitmap mCurrentImage;

        /// <summary>
        /// The cumulative scale factor, starting at 1,1 and multiplied on every ScaleControl call.
        /// For example, two scalings by 1.5 give 2.25, so the circle becomes Round(19 * 2.25) = 43
        /// pixels wide.
        /// </summary>
        private SizeF mScaledBounds;

        private string mExpandedText;
        private string mCollapsedText;

        #endregion

        public ExpanderControl()
        {
            // Selectable lets the control take focus, which the keyboard handlers and the focus
            // rectangle depend on.
            SetStyle(
                ControlStyles.Selectable |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            // With the standard double-click off, the second click of a quick pair is raised as
            // another Click, so every click toggles Expanded.
            SetStyle(ControlStyles.StandardDoubleClick, false);

            mScaledBounds = new SizeF(1, 1);
            mCollapsedText = Resources.ExpanderControl_ShowDetails;
            mExpandedText = Resources.ExpanderControl_HideDetails;
            // base.Text is written directly because the overridden Text setter discards its value.
            base.Text = CollapsedText;
            // mCurrentImage is not chosen here; it stays null, and OnPaint draws nothing, until
            // updateImage first runs.
            recreateImages();
        }

        #region Instance Method Overrides

        /// <summary>
        /// Releases the six bitmaps; mCurrentImage is only an alias of one of them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mMoreNormal != null)
                    mMoreNormal.Dispose();
                if (mMoreHover != null)
                    mMoreHover.Dispose();
                if (mMorePressed != null)
                    mMorePressed.Dispose();
                if (mLessNormal != null)
                    mLessNormal.Dispose();
                if (mLessHover != null)
                    mLessHover.Dispose();
                if (mLessPressed != null)
                    mLessPressed.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Factors multiply into the running scale, so repeated scaling compounds instead of
            // replacing the earlier value.
            mScaledBounds.Width *= factor.Width;
            mScaledBounds.Height *= factor.Height;
            // The old mCurrentImage refers to the previous set, so updateImage must follow the
            // rebuild to select one of the new bitmaps.
            recreateImages();
            updateImage();
        }

        /// <summary>
        /// Overwrites all six bitmap fields with a fresh set drawn at mScaledBounds using the
        /// current system colors.
        /// </summary>
        private void recreateImages()
        {
            ImageUtility.CreateMoreLessBitmaps(
                out mMoreNormal, out mLessNormal,
                out mMoreHover, out mLessHover,
                out mMorePressed, out mLessPressed, mScaledBounds);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden from the designer with an ignoring setter: the caption can only change through
        /// Expanded, ExpandedText and CollapsedText, which write base.Text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string Text
        {
            get { return base.Text; }
            set { }
        }

        public string ExpandedText
        {
            get { return mExpandedText; }
            set
            {
                mExpandedText = value;
                // While collapsed, the new text is only stored and is shown the next time Expanded
                // becomes true.
                if (mExpanded)
                {
                    base.Text = mExpandedText;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Follows the designer's ShouldSerialize convention: the value is written to designer code
        /// only when it differs from the resource default.
        /// </summary>
        private bool ShouldSerializeExpandedText()
        {
            return mExpandedText != Resources.ExpanderControl_HideDetails;
        }

        /// <summary>
        /// Restores the resource default but does not refresh base.Text, even when the control is
        /// expanded.
        /// </summary>
        private void ResetExpandedText()
        {
            mExpandedText = Resources.ExpanderControl_HideDetails;
        }

        public string CollapsedText
        {
            get { return mCollapsedText; }
            set
            {
                mCollapsedText = value;
                // Mirrors ExpandedText: while expanded, the value is only stored until the control
                // collapses.
                if (!mExpanded)
                {
                    base.Text = mCollapsedText;
                    Invalidate();
                }
            }
        }

        private bool ShouldSerializeCollapsedText()
        {
            return mCollapsedText != Resources.ExpanderControl_ShowDetails;
        }

        private void ResetCollapsedText()
        {
            mCollapsedText = Resources.ExpanderControl_ShowDetails;
        }

        [DefaultValue(false)]
        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                // Returning early on an unchanged value means ExpandedChanged fires only on a real
                // change.
                if (value == mExpanded)
                    return;
                mExpanded = value;
                if (mExpanded)
                    base.Text = ExpandedText;
                else
                    base.Text = CollapsedText;
                // The caption and image are updated before the event, so handlers already see the
                // new appearance.
                updateImage();
                OnExpandedChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(false)]
        public bool Reverse
        {
            get { return mReverse; }
            set
            {
                if (value == mReverse)
                    return;
                mReverse = value;
                // Only the arrow image follows Reverse; the caption still tracks mExpanded alone.
                updateImage();
            }
        }

        #endregion

        #region Instance Method Overrides

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints so OnPaint can add the focus rectangle, or remove it in OnLostFocus.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            // The bitmaps bake in SystemColors and the high contrast choice, so they are rebuilt
            // whenever those might have changed.
            recreateImages();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The keyboard handlers call OnClick too, so a Space or Return release also raises
            // Click before the toggle.
            Expanded = !Expanded;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mCurrentImage != null)
            {
                e.Graphics.DrawImageUnscaled(mCurrentImage, Point.Empty);

                // The caption's top offset scales with height: at a scale of 1.5 it is Round(6) =
                // 6 pixels, and at 1 it is 4.
                int mTop = (int)Math.Round(4 * mScaledBounds.Height);
                int mLeftMargin = 2;
                Rectangle textBounds = 
                    new Rectangle(
                    mCurrentImage.Width + mLeftMargin , mTop ,
                    ClientSize.Width - mCurrentImage.Width - mLeftMargin , ClientSize.Height - mTop);
                
                TextRenderer.DrawText(e.Graphics, Text, Font, textBounds , ForeColor, BackColor, TextFormatFlags.SingleLine);
                if (Focused)
                {
                    // The focus rectangle uses the measured text size, limited to textBounds, so
                    // it hugs the caption rather than filling the row.
                    Size focusSize = TextRenderer.MeasureText(e.Graphics , Text, Font, textBounds.Size, TextFormatFlags.SingleLine);
                    ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(textBounds.Location, focusSize));
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mIsMouseOver = true;
            updateImage();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mIsMouseOver = false;
            updateImage();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A move can report a point outside the client area, for example while a button is
            // held. Recomputing hover here lets the pressed image drop back as soon as the pointer
            // leaves.
            bool isOver = new Rectangle(Point.Empty, ClientSize).Contains(new Point(e.X, e.Y));
            if (isOver != mIsMouseOver)
            {
                mIsMouseOver = isOver;
                updateImage();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left and right buttons are tracked and take focus; other buttons still
            // refresh the image but set no flag.
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
            {
                Focus();
                mMouseButtonsDown |= e.Button;
            }
            updateImage();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Clearing only the released button's bit keeps the pressed look while the other
            // tracked button is still held.
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                mMouseButtonsDown &= ~e.Button;
            updateImage();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // A key press only shows the pressed image; the toggle waits for the key release in
            // OnKeyUp.
            if (e.KeyCode == Keys.Space)
            {
                mSpaceKeyDown = true;
                updateImage();
            }
            else if (e.KeyCode == Keys.Return)
            {
                mReturnKeyDown = true;
                updateImage();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Space)
            {
                mSpaceKeyDown = false;
                // Each handled key release toggles through OnClick, so holding and releasing Space
                // flips Expanded exactly once.
                OnClick(EventArgs.Empty);
            }
            else if (e.KeyCode == Keys.Return)
            {
                mReturnKeyDown = false;
                OnClick(EventArgs.Empty);
            }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Chooses the bitmap for the current state and repaints only when the choice actually
        /// changes.
        /// </summary>
        private void updateImage()
        {
            bool expanded = mExpanded;
            
            // Reverse swaps which arrow set is used. For example, collapsed with Reverse set, the
            // mouse over and the left button held gives mLessPressed.
            if (mReverse)
                expanded = !expanded;

            Bitmap newImage;
            if (expanded)
            {
                if (mIsMouseOver)
                {
                    // Over the control, any tracked button or key gives the pressed image;
                    // otherwise the hover image is used.
                    if (mMouseButtonsDown != MouseButtons.None || mSpaceKeyDown || mReturnKeyDown)
                        newImage = mLessPressed;
                    else
                        newImage = mLessHover;
                }
                else
                {
                    // Away from the control, held mouse buttons are ignored and only the keys give
                    // the pressed image.
                    if (mSpaceKeyDown || mReturnKeyDown)
                        newImage = mLessPressed;
                    else
                        newImage = mLessNormal;
                }
            }
            else
            {
                if (mIsMouseOver)
                {
                    if (mMouseButtonsDown != MouseButtons.None || mSpaceKeyDown || mReturnKeyDown)
                        newImage = mMorePressed;
                    else
                        newImage = mMoreHover;
                }
                else
                {
                    if (mSpaceKeyDown || mReturnKeyDown)
                        newImage = mMorePressed;
                    else
                        newImage = mMoreNormal;
                }
            }
            // The reference comparison avoids invalidating when repeated events leave the chosen
            // bitmap the same.
            if (!ReferenceEquals(mCurrentImage, newImage))
            {
                mCurrentImage = newImage;
                Invalidate();
            }
        }

        #endregion


        #region ImageUtility Class

        /// <summary>
        /// Builds the button bitmaps on a 19-by-19 base grid whose coordinates are multiplied by
        /// the scale factor.
        /// </summary>
        private static class ImageUtility
        {
            internal static void CreateMoreLessBitmaps(
                out Bitmap moreNormal, out Bitmap lessNormal,
                out Bitmap moreHover, out Bitmap lessHover,
                out Bitmap morePressed, out Bitmap lessPressed, SizeF scaleFactor)
            {
                // High contrast mode uses an outlined circle with a solid triangle, and one bitmap
                // for all three states, so hover and press show no change.
                if (SystemInformation.HighContrast)
                {
                    Bitmap circleBitmap = createHighContrastCircleBitmap(SystemColors.ControlText , scaleFactor);
                    // The copy is taken before any arrow is drawn, so the circle can carry the
                    // down arrow while the copy gets the up arrow.
                    Bitmap upArrowBitmap = new Bitmap(circleBitmap);
                    drawHighContrastUpArrow(upArrowBitmap, SystemColors.ControlText, scaleFactor);
                    drawHighContrastDownArrow(circleBitmap, SystemColors.ControlText, scaleFactor);
                    moreNormal = moreHover = morePressed = circleBitmap;
                    lessNormal = lessHover = lessPressed = upArrowBitmap;
                }
                else
                {
                    // A weight of 128 mixes the two colors about halfway, giving the lower end of
                    // the normal gradient.
                    Color normalBottom = combineColors(SystemColors.Control, SystemColors.ControlDarkDark, 128);
                    moreNormal = createCircleBitmap(
                        SystemColors.Control, normalBottom,
                        SystemColors.ControlLightLight, SystemColors.ControlText, Color.Empty, scaleFactor);
                    Color hoverTop = combineColors(SystemColors.Control, SystemColors.Highlight, 160);
                    Color hoverBottom = combineColors(normalBottom, SystemColors.Highlight, 160);
                    moreHover = createCircleBitmap(
                        combineColors(hoverTop, Color.White, 180), combineColors(hoverBottom, Color.White, 160),
                        SystemColors.ControlLightLight, SystemColors.Highlight, Color.Empty, scaleFactor);
                    // Only the pressed image passes a non-empty shadow color, so it alone gets the
                    // inner shadow instead of the inner ring.
                    morePressed = createCircleBitmap(
                        combineColors(hoverTop, Color.White, 120), combineColors(hoverBottom, Color.White, 20),
                        SystemColors.ControlLightLight, 
                            combineColors(SystemColors.Highlight, Color.Black, 60),
                        SystemColors.ControlDarkDark, scaleFactor);

                    // The less bitmaps are copied before the down arrows are drawn, so they start
                    // from clean circles.
                    lessNormal = new Bitmap(moreNormal);
                    lessHover = new Bitmap(moreHover);
                    lessPressed = new Bitmap(morePressed);

                    drawDownArrow(moreNormal, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);
                    drawDownArrow(moreHover, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);
                    drawDownArrow(morePressed, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);

                    drawUpArrow(lessNormal, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);
                    drawUpArrow(lessHover, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);
                    drawUpArrow(lessPressed, SystemColors.ControlLightLight, SystemColors.ControlText, scaleFactor);
                }
            }

            private static void drawHighContrastUpArrow(Bitmap bitmap, Color borderColor, SizeF scaleFactor)
            {
                // Fills a triangle row by row from the base upward, narrowing it by one pixel on
                // each side per row. At scale 1, row 11 spans x 5 to 13, row 7 is the single pixel
                // at x 9, and rows 6 and 5 are empty.
                int top = (int)Math.Floor(5 * scaleFactor.Height);
                int bottom = (int)Math.Ceiling(11 * scaleFactor.Height);
                int left = (int)Math.Floor(5 * scaleFactor.Width);
                int right = (int)Math.Ceiling(13 * scaleFactor.Width);
                for (int y = bottom; y >= top; y--)
                {
                    int leftX = left + (bottom - y);
                    int rightX = (right - (bottom - y));
                    for (int x = leftX; x <= rightX; x++)
                        bitmap.SetPixel(x, y, borderColor);
                }
            }

            private static void drawHighContrastDownArrow(Bitmap bitmap, Color borderColor, SizeF scaleFactor)
            {
                // Mirror of the up arrow, widening from the top down. At scale 1, row 7 spans x 5
                // to 13, row 11 is the single pixel at x 9, and rows 12 and 13 draw nothing.
                int top = (int)Math.Floor(7 * scaleFactor.Height);
                int bottom = (int)Math.Ceiling(13 * scaleFactor.Height);
                int left = (int)Math.Floor(5 * scaleFactor.Width);
                int right = (int)Math.Ceiling(13 * scaleFactor.Width);
                for (int y = top; y <= bottom; y++)
                {
                    int leftX = left + (y - top);
                    int rightX = (right - (y - top));
                    for (int x = leftX; x <= rightX; x++)
                        bitmap.SetPixel(x, y, borderColor);
                }
            }

            private static void drawDownArrow(Bitmap bitmap, Color highlightColor, Color arrowColor, SizeF scaleFactor)
            {
                // The wide halo legs meet at x 9 and x 10, while the thin arrow legs meet at the
                // single point 9.5, so the halo shows around the tip. This arrow points down to y
                // 11.5 from y 7.
                PointF start = new PointF(5.5f * scaleFactor.Width, 7 * scaleFactor.Height);
                PointF mid1 = new PointF(9 * scaleFactor.Width, 11.5f * scaleFactor.Height);
                PointF mid2 = new PointF(10 * scaleFactor.Width, 11.5f * scaleFactor.Height);
                PointF end = new PointF(13.5f * scaleFactor.Width, 7 * scaleFactor.Height);
                PointF startB = start;
                PointF midB1 = new PointF(9.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);
                PointF midB2 = midB1;
                PointF endB = end;
                drawArrow(bitmap, highlightColor, arrowColor, start, mid1, mid2, end, startB, midB1, midB2, endB,
                    scaleFactor);
            }

            private static void drawUpArrow(Bitmap bitmap, Color highlightColor, Color arrowColor, SizeF scaleFactor)
            {
                // Same layout as drawDownArrow, flipped vertically so the legs rise from y 11.5 to
                // a tip at y 7.
                PointF start = new PointF(5.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);
                PointF mid1 = new PointF(9 * scaleFactor.Width, 7 * scaleFactor.Height);
                PointF mid2 = new PointF(10 * scaleFactor.Width, 7 * scaleFactor.Height);
                PointF end = new PointF(13.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);
                PointF startB = start;
                PointF midB1 = new PointF(9.5f * scaleFactor.Width, 7 * scaleFactor.Height);
                PointF midB2 = midB1;
                PointF endB = end;
                drawArrow(bitmap, highlightColor, arrowColor, start, mid1, mid2, end, startB, midB1, midB2, endB,
                    scaleFactor);
            }

            private static void drawArrow(Bitmap bitmap, Color highlightColor, Color arrowColor,
                PointF start, PointF mid1, PointF mid2, PointF end,
                PointF startB, PointF midB1, PointF midB2, PointF endB, SizeF scaleFactor)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    // Pen widths use the mean of both scale axes. For example, a scale of 1.25 by
                    // 1.5 gives 1.375, a 5.16-pixel halo and a 2.75-pixel arrow.
                    float averageScale = (scaleFactor.Width + scaleFactor.Height) / 2;

                    using (Pen pen = new Pen(highlightColor, 3.75f * averageScale))
                    {
                        pen.StartCap = pen.EndCap = LineCap.Round;
                        // The wider highlight strokes go first so the narrower arrow strokes sit
                        // on top of them.
                        g.DrawLine(pen, start, mid1);
                        g.DrawLine(pen, end, mid2);
                    }

                    using (Pen pen = new Pen(arrowColor, 2 * averageScale))
                    {
                        pen.StartCap = pen.EndCap = LineCap.Round;
                        g.DrawLine(pen, startB, midB1);
                        g.DrawLine(pen, midB2, endB);
                    }
                }
            }

            private static Bitmap createHighContrastCircleBitmap(Color borderColor, SizeF scaleFactor)
            {
                // The size rounds from the scaled grid, for example Round(19 * 1.25) = 24 pixels.
                int width = (int)Math.Round(19 * scaleFactor.Width);
                int height = (int)Math.Round(19 * scaleFactor.Height);
                Bitmap bitmap = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    // Insetting by half a pixel and shrinking by one keeps the one-pixel outline
                    // inside the bitmap.
                    RectangleF borderBounds = new RectangleF(0.5f, 0.5f, width - 1, height - 1);
                    using (Pen pen = new Pen(borderColor))
                    {
                        g.DrawEllipse(pen, borderBounds);
                    }
                }
                return bitmap;
            }

            private static Bitmap createCircleBitmap 
                (Color topColor, Color bottomColor, 
                Color innerBorderColor, Color outerBorderColor, 
                Color shadowColor, SizeF scaleFactor)
            {
                int width = (int)Math.Round(19 * scaleFactor.Width);
                int height = (int)Math.Round(19 * scaleFactor.Height);
                Bitmap bitmap = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    Rectangle bounds = new Rectangle(0, 0, width, height);

                    RectangleF borderBounds = new RectangleF(0.5f, 0.5f, width - 1, height - 1);
                    RectangleF innerBorderBounds = new RectangleF(1, 1, width - 2, height - 2);
                    using (GraphicsPath circlePath = new GraphicsPath())
                    {
                        circlePath.AddEllipse(bounds);
                        // Clipping to the circle keeps the gradient, gloss and shadow from
                        // spilling into the transparent corners.
                        g.SetClip(circlePath);

                        using (LinearGradientBrush brush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical))
                        {
                            g.FillEllipse(brush, bounds);
                        }

                        // Integer division gives the gloss band the upper half, rounded down for
                        // odd heights.
                        Rectangle upperBounds = new Rectangle(0, 0, bounds.Width, bounds.Height / 2);
                        // Intersecting with the circle clip keeps the translucent gloss inside the
                        // circle.
                        g.SetClip(upperBounds, CombineMode.Intersect);
                        using (Brush brush = new SolidBrush(Color.FromArgb(120, innerBorderColor)))
                        {
                            g.FillRectangle(brush, upperBounds);
                        }

                        // Color.Empty marks the absence of a shadow; those bitmaps get a 2-pixel
                        // inner ring instead.
                        if (shadowColor == Color.Empty)
                        {
                            // Widening the clip to the full rectangle lets the ring draw without
                            // the circle clip cutting it.
                            g.SetClip(bounds);
                            using (Pen pen = new Pen(Color.FromArgb(220, innerBorderColor), 2))
                            {
                                g.DrawEllipse(pen, innerBorderBounds);
                            }
                        }
                        else
                        {
                            g.SetClip(circlePath);

                            using (GraphicsPath ellipsePath = new GraphicsPath())
                            {
                                RectangleF shadowBounds = bounds;
                                // Excluding an ellipse shifted down and right by 1.5 scaled pixels
                                // leaves a crescent along the upper-left rim, and the diagonal
                                // gradient fades the shadow out across it.
                                shadowBounds.Offset(1.5f * scaleFactor.Width , 1.5f * scaleFactor.Height);
                                ellipsePath.AddEllipse(shadowBounds);
                                g.SetClip(ellipsePath, CombineMode.Exclude);

                                using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(160, shadowColor), Color.Transparent, LinearGradientMode.ForwardDiagonal))
                                {
                                    g.FillEllipse(brush, bounds);
                                }
                            }

                            // The clip is reset so the outer border that follows is drawn in full.
                            g.SetClip(bounds);

                        }
                        using (Pen pen = new Pen(Color.FromArgb(180, outerBorderColor)))
                        {
                            g.DrawEllipse(pen, borderBounds);
                        }
                    }
                }
                return bitmap;
            }

            /// <summary>
            /// Blends every channel, alpha included, with amount (0 to 255) as the weight of
            /// addedColor; values outside that range can push channels out of range. For example, a
            /// base red of 240 with an added red of 0 at 128 gives 240 * 127 / 255 = 119.
            /// </summary>
            private static Color combineColors(Color baseColor, Color addedColor, int amount)
            {
                int remaining = 255 - amount;
                return Color.FromArgb(
                    (baseColor.A * remaining + addedColor.A * amount) / 255,
                    (baseColor.R * remaining + addedColor.R * amount) / 255,
                    (baseColor.G * remaining + addedColor.G * amount) / 255,
                    (baseColor.B * remaining + addedColor.B * amount) / 255);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The key under which the handler is stored in the component's shared Events list.
        /// </summary>
        private static readonly object ExpandedChangedEvent = new object();

        protected virtual void OnExpandedChanged(EventArgs e)
        {
            // The handler is read from Events, so it holds every subscriber added through the
            // ExpandedChanged accessor.
            EventHandler handler = (EventHandler)Events[ExpandedChangedEvent];
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler ExpandedChanged
        {
            add { Events.AddHandler(ExpandedChangedEvent, value); }
            remove { Events.RemoveHandler(ExpandedChangedEvent, value); }
        }

        #endregion
    }
}
