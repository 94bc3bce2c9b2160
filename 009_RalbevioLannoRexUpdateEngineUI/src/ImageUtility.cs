/*
 * Draws the small round expand and collapse button images at a given display scale.
 * CreateMoreLessBitmaps builds a 19-by-19 circle scaled by scaleFactor, copies it, then draws a
 * down arrow on the "more" images and an up arrow on the "less" ones. In High Contrast mode the
 * circle is a plain outline and the arrows are filled pixel by pixel. Otherwise the circles get
 * gradients, a gloss band and borders tinted from blended system colors, and the arrows are
 * anti-aliased strokes.
 */
namespace Ralbevio.LannoRex.Update.Engine.UI
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Provides utility methods for creating images for Ralbevio.LannoRex Update.
    /// </summary>
    internal static class ImageUtility
    {
        #region Static Methods

        /// <summary>
        /// Fills all six out parameters, one image per button state. In High Contrast the three
        /// "more" outputs are the same Bitmap object, as are the three "less" outputs, so disposing
        /// one state's image disposes the others. In the normal branch every output is a separate
        /// bitmap.
        /// </summary>
        internal static void CreateMoreLessBitmaps(
            out Bitmap moreNormal, out Bitmap lessNormal,
            out Bitmap moreHover, out Bitmap lessHover,
            out Bitmap morePressed, out Bitmap lessPressed,
            SizeF scaleFactor)
        {
            if (SystemInformation.HighContrast)
            {
                // High Contrast
                var moreElement = createHighContrastCircleBitmap(SystemColors.ControlText, scaleFactor);
                // Copied before any arrow is drawn, so the "less" image gets only the up arrow and
                // the "more" image only the down arrow.
                var lessElement = new Bitmap(moreElement);

                drawHighContrastUpArrow(lessElement, SystemColors.ControlText, scaleFactor);
                drawHighContrastDownArrow(moreElement, SystemColors.ControlText, scaleFactor);

                moreNormal = moreHover = morePressed = moreElement;
                lessNormal = lessHover = lessPressed = lessElement;
            }
            else
            {
                // Normal
                var moreControlDark = combineColors(SystemColors.Control, SystemColors.ControlDarkDark, 128);

                var moreGrad1 = SystemColors.Control;
                var moreGrad2 = moreControlDark;

                // Hover and pressed colors are pulled toward Highlight (160 of 255), then toward
                // white; pressed uses less white (120 and 20 instead of 180 and 160), so it comes
                // out darker than hover.
                var moreHoverGrad1 = combineColors(SystemColors.Control, SystemColors.Highlight, 160);
                var moreHoverGrad2 = combineColors(moreGrad2, SystemColors.Highlight, 160);
                var moreHoverGrad1Tint = combineColors(moreHoverGrad1, Color.White, 180);
                var moreHoverGrad2Tint = combineColors(moreHoverGrad2, Color.White, 160);
                var moreHoverBorder = SystemColors.ControlLightLight;
                var moreHoverHighContrast = SystemColors.Highlight;

                var morePressedGrad1Tint = combineColors(moreHoverGrad1, Color.White, 120);
                var morePressedGrad2Tint = combineColors(moreHoverGrad2, Color.White, 20);
                var morePressedBorderDark = combineColors(SystemColors.Highlight, Color.Black, 60);

                var lessMoreFocusColor = SystemColors.ControlDarkDark;

                // Only the pressed image gets a shadow color; Color.Empty makes createCircleBitmap
                // draw the inner ring instead of the inset shadow.
                moreNormal = createCircleBitmap(moreGrad1, moreGrad2, SystemColors.ControlLightLight, SystemColors.ControlText, Color.Empty, scaleFactor);

                morePressed = createCircleBitmap(morePressedGrad1Tint, morePressedGrad2Tint,
                        SystemColors.ControlLightLight, morePressedBorderDark, lessMoreFocusColor, scaleFactor);

                moreHover = createCircleBitmap(moreHoverGrad1Tint, moreHoverGrad2Tint, moreHoverBorder, moreHoverHighContrast, Color.Empty, scaleFactor);

                // As in the High Contrast branch, the less images copy the plain circles before
                // the down arrows are painted below.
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

        /// <summary>
        /// Fills an upward triangle row by row with SetPixel, each row one pixel narrower on both
        /// sides than the row below. At scale 1 the bounds are y 5..11 and x 5..13. Row 11 covers x
        /// 5..13, row 10 covers 6..12, and row 7 covers only x 9. Rows 6 and 5 get an empty range
        /// and draw nothing.
        /// </summary>
        private static void drawHighContrastUpArrow(Bitmap bitmap, Color borderColor, SizeF scaleFactor)
        {
            var arrowStartY = (int)Math.Floor(5f * scaleFactor.Height); // Inclusive
            var arrowEndY = (int)Math.Ceiling(11f * scaleFactor.Height); // Inclusive

            var arrowStartX = (int)Math.Floor(5f * scaleFactor.Width); // Inclusive
            var arrowEndX = (int)Math.Ceiling(13f * scaleFactor.Width); // Inclusive

            for (var y = arrowEndY; y >= arrowStartY; y--)
            {
                int mirrorX = (arrowEndX - arrowEndY) + y;
                int rangeD2 = arrowEndY - y;

                for (var x = arrowStartX + rangeD2; x <= mirrorX; x++)
                    bitmap.SetPixel(x, y, borderColor);
            }
        }

        /// <summary>
        /// Mirror of the up arrow: the widest row is arrowStartY and rows shrink going down. At
        /// scale 1, row 7 covers x 5..13 and row 11 only x 9, so rows 12 and 13 stay empty.
        /// </summary>
        private static void drawHighContrastDownArrow(Bitmap bitmap, Color borderColor, SizeF scaleFactor)
        {
            var arrowStartY = (int)Math.Floor(7f * scaleFactor.Height); // Inclusive
            var arrowEndY = (int)Math.Ceiling(13f * scaleFactor.Height); // Inclusive

            var arrowStartX = (int)Math.Floor(5f * scaleFactor.Width); // Inclusive
            var arrowEndX = (int)Math.Ceiling(13f * scaleFactor.Width); // Inclusive

            for (var y = arrowStartY; y <= arrowEndY; y++)
            {
                int mirrorX = (arrowEndX - y) + arrowStartY;
                int rangeD2 = y - arrowStartY;

                for (var x = arrowStartX + rangeD2; x <= mirrorX; x++)
                    bitmap.SetPixel(x, y, borderColor);
            }
        }

        /// <summary>
        /// Draws a chevron from the top corners (5.5, 7) and (13.5, 7) to a tip at y 11.5, in
        /// 19-unit coordinates scaled per axis. The highlight strokes stop one unit apart at x 9
        /// and 10, while the arrow strokes both meet at x 9.5.
        /// </summary>
        private static void drawDownArrow(Bitmap bitmap, Color highlightColor, Color arrowColor, SizeF scaleFactor)
        {
            var point1 = new PointF(5.5f * scaleFactor.Width, 7f * scaleFactor.Height);
            var point2 = new PointF(9f * scaleFactor.Width, 11.5f * scaleFactor.Height);
            var point3 = new PointF(10f * scaleFactor.Width, 11.5f * scaleFactor.Height);
            var point4 = new PointF(13.5f * scaleFactor.Width, 7f * scaleFactor.Height);

            var point1b = point1;
            var point2b = new PointF(9.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);
            var point3b = point2b;
            var point4b = point4;

            drawArrow(bitmap, highlightColor, arrowColor, point1, point2, point3, point4, point1b, point2b, point3b, point4b, scaleFactor);
        }

        /// <summary>
        /// Same geometry as drawDownArrow flipped vertically: the ends sit at y 11.5 and the tip at
        /// y 7.
        /// </summary>
        private static void drawUpArrow(Bitmap bitmap, Color highlightColor, Color arrowColor, SizeF scaleFactor)
        {
            var point1 = new PointF(5.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);
            var point2 = new PointF(9f * scaleFactor.Width, 7f * scaleFactor.Height);
            var point3 = new PointF(10f * scaleFactor.Width, 7f * scaleFactor.Height);
            var point4 = new PointF(13.5f * scaleFactor.Width, 11.5f * scaleFactor.Height);

            var point1b = point1;
            var point2b = new PointF(9.5f * scaleFactor.Width, 7f * scaleFactor.Height);
            var point3b = point2b;
            var point4b = point4;

            drawArrow(bitmap, highlightColor, arrowColor, point1, point2, point3, point4, point1b, point2b, point3b, point4b, scaleFactor);
        }

        /// <summary>
        /// The wide highlight pair is drawn before the narrow arrow pair, so the arrow color lies
        /// on top with a highlight halo around it. The plain points feed only the highlight pen and
        /// the B points only the arrow pen.
        /// </summary>
        private static void drawArrow(Bitmap bitmap, Color highlightColor, Color arrowColor,
            PointF start, PointF mid1, PointF mid2, PointF end,
            PointF startB, PointF midB1, PointF midB2, PointF endB,
            SizeF scaleFactor)
        {
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                // A Pen has one width, so the axis scales are averaged; at scale (1.5, 1.5) the
                // pens are 5.625 and 3 pixels wide.
                var averageScale = (scaleFactor.Width + scaleFactor.Height) / 2;

                using (Pen pnHighlightColor = new Pen(highlightColor, 3.75f * averageScale))
                {
                    pnHighlightColor.StartCap = LineCap.Round;
                    pnHighlightColor.EndCap = LineCap.Round;

                    g.DrawLine(pnHighlightColor, start, mid1);
                    g.DrawLine(pnHighlightColor, end, mid2);
                }

                using (Pen pnArrowColor = new Pen(arrowColor, 2f * averageScale))
                {
                    pnArrowColor.StartCap = LineCap.Round;
                    pnArrowColor.EndCap = LineCap.Round;

                    g.DrawLine(pnArrowColor, startB, midB1);
                    g.DrawLine(pnArrowColor, midB2, endB);
                }
            }
        }

        /// <summary>
        /// No SmoothingMode is set here, so the one-pixel outline uses the Graphics default instead
        /// of the anti-aliasing used for the normal circles.
        /// </summary>
        private static Bitmap createHighContrastCircleBitmap(Color borderColor, SizeF scaleFactor)
        {
            // Customized for high resolution scaling
            var width = (int)Math.Round(19f * scaleFactor.Width);
            // Rounded to whole pixels: at scale 1.25 the side is 23.75, which becomes 24.
            var height = (int)Math.Round(19f * scaleFactor.Height);

            Bitmap result = new Bitmap(width, height);

            using (var g = Graphics.FromImage(result))
            {
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                // The half-pixel inset and one-pixel shrink keep the centered one-pixel stroke
                // inside the bitmap.
                var outerRectF = new RectangleF(0.5f, 0.5f, width - 1f, height - 1f);

                using (Pen pnBorder = new Pen(borderColor))
                {
                    g.DrawEllipse(pnBorder, outerRectF);
                }
            }

            return result;
        }

        /// <summary>
        /// Layers the face inside an ellipse clip: a vertical gradient, then an alpha 120 wash of
        /// innerBorderColor over the top half. Next comes either a 2-pixel inner ring (shadowColor
        /// is Color.Empty) or an inset shadow, and last a translucent outer border.
        /// </summary>
        private static Bitmap createCircleBitmap(Color topColor, Color bottomColor, Color innerBorderColor,
            Color outerBorderColor, Color shadowColor, SizeF scaleFactor)
        {
            // Customized for high resolution scaling
            var width = (int)Math.Round(19f * scaleFactor.Width);
            var height = (int)Math.Round(19f * scaleFactor.Height);

            Bitmap result = new Bitmap(width, height);

            using (var g = Graphics.FromImage(result))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                var rect = new Rectangle(0, 0, width, height);
                var outerRectF = new RectangleF(0.5f, 0.5f, width - 1f, height - 1f);
                var innerRectF = new RectangleF(1, 1, width - 2f, height - 2f);

                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddEllipse(rect);

                    g.SetClip(path);

                    using (LinearGradientBrush backgroundBrush = new LinearGradientBrush(rect,
                        topColor,
                        bottomColor,
                        LinearGradientMode.Vertical))
                    {
                        g.FillEllipse(backgroundBrush, rect);
                    }

                    // Integer halving: a 19-pixel-high bitmap gives a 9-pixel band.
                    var topHalfRect = new Rectangle(0, 0, rect.Width, rect.Height / 2);

                    // Intersecting with the ellipse clip keeps the gloss inside the upper half of
                    // the circle.
                    g.SetClip(topHalfRect, CombineMode.Intersect);

                    using (Brush innerBorderBrush = new SolidBrush(Color.FromArgb(120, innerBorderColor)))
                    {
                        g.FillRectangle(innerBorderBrush, topHalfRect);
                    }

                    if (shadowColor == Color.Empty)
                    {
                        // The clip is widened back to the whole bitmap so the ring is not confined
                        // to the top half.
                        g.SetClip(rect);
                        using (Pen innerBorderPen = new Pen(Color.FromArgb(220, innerBorderColor), 2f))
                        {
                            g.DrawEllipse(innerBorderPen, innerRectF);
                        }
                    }
                    else
                    {
                        g.SetClip(path);

                        using (GraphicsPath shadowPath = new GraphicsPath())
                        {
                            var shadowRect = (RectangleF)rect;
                            // Moving the ellipse down and right by 1.5 scaled pixels and excluding
                            // it leaves a thin crescent along the upper-left edge for the diagonal
                            // gradient.
                            shadowRect.Offset(1.5f * scaleFactor.Width, 1.5f * scaleFactor.Height);
                            shadowPath.AddEllipse(shadowRect);
                            g.SetClip(shadowPath, CombineMode.Exclude);

                            using (LinearGradientBrush shadowBrush = new LinearGradientBrush(rect,
                                Color.FromArgb(160, shadowColor),
                                Color.Transparent,
                                LinearGradientMode.ForwardDiagonal))
                            {
                                g.FillEllipse(shadowBrush, rect);
                            }
                        }

                        g.SetClip(rect);
                    }


                    using (Pen outerBorderPen = new Pen(Color.FromArgb(180, outerBorderColor)))
                    {
                        g.DrawEllipse(outerBorderPen, outerRectF);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Per-channel weighted mix where amount is the weight of addedColor out of 255: 0 returns
        /// baseColor and 255 returns addedColor. Outside 0..255 a channel can leave 0..255, and
        /// Color.FromArgb throws ArgumentException for such a value. Integer division truncates the
        /// result.
        /// </summary>
        private static Color combineColors(Color baseColor, Color addedColor, int amount)
        {
            var remaining = 255 - amount;

            return Color.FromArgb((baseColor.A * remaining + addedColor.A * amount) / 255,
                (baseColor.R * remaining + addedColor.R * amount) / 255,
                (baseColor.G * remaining + addedColor.G * amount) / 255,
                (baseColor.B * remaining + addedColor.B * amount) / 255);
        }

        #endregion
    }
}
