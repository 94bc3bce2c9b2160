/*
 * Supports owner-drawn font lists. It caches the installed font family names. For each item height
 * it keeps a measurer that records, per family, the first available style, whether the family is
 * pictorial by its PANOSE family type, and a point size that fits the item height.
 * HandleMeasureItem and HandleDrawItem both run through drawOrMeasureFontItem, which only measures
 * when no bounds are given and paints when they are. Symbol families show their name in the
 * control's own font plus a sample in the symbol font.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal static class RichEditHelper
  {
    internal static readonly int[] DefaultFontSizes =
      new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };

    internal const string DefaultFontName = "Georgia";
    internal const float DefaultFontSize = 8;
    internal const int DefaultFontItemHeight = 20;
    private const int FirstSystemFontSeparatorMargin = 2;


    #region Font Family Name Handling

    /// <summary>
    /// Filled by ensureFonts on first use and then reused; null means the installed families have
    /// not been read yet.
    /// </summary>
    private static string[] mSystemFontFamilyNames;

    /// <summary>
    /// Reads the installed families once and stores their names in enumeration order. Later calls
    /// return the same array, so families installed afterwards are not picked up.
    /// </summary>
    static void ensureFonts()
    {
      if (mSystemFontFamilyNames == null)
      {
        IEnumerable<FontFamily> fontFamilyEnumeration;
        using (var fontCollection = new System.Drawing.Text.InstalledFontCollection())
          fontFamilyEnumeration = fontCollection.Families;
        mSystemFontFamilyNames = new string[fontFamilyEnumeration.Count()];
        for (int i = 0; i < mSystemFontFamilyNames.Length; i++)
          mSystemFontFamilyNames[i] = fontFamilyEnumeration.ElementAt(i).Name;
      }
    }

    internal static string[] SystemFontFamilyNames
    {
      get
      {
        ensureFonts();
        return mSystemFontFamilyNames;
      }
    }

    #endregion      

    #region Font Item Drawing Handling
    /// <summary>
    /// Per family: the first style the family reports as available, or null when none in the probed
    /// range was found, and whether its PANOSE family type is pictorial.
    /// </summary>
    private struct FontFamilyInfo
    {
      public FontStyle? KnownAvailableStyle;
      public bool IsSymbol;
    }

    /// <summary>
    /// Measures fonts for one item height. The draw size table belongs to this instance, while the
    /// font info table is static.
    /// </summary>
    private class RichEditFontMeasurer
    {
      #region Private Declarations

      private enum PanoseFontFamilyType : int
      {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_FAMILY_TEXT_DISPLAY = 2,
        PAN_FAMILY_SCRIPT = 3,
        PAN_FAMILY_DECORATIVE = 4,
        PAN_FAMILY_PICTORIAL = 5
      }

      /// <summary>
      /// Looked up by family name before a family is probed.
      /// </summary>
      private static Dictionary<string, FontFamilyInfo> mMeasuredFontTable =
        new Dictionary<string, FontFamilyInfo>();

      #endregion

      private int mItemHeight;
      /// <summary>
      /// Family name mapped to the point size at which a capital A measures as tall as mItemHeight.
      /// </summary>
      private Dictionary<string, float> mDrawSizeTable;

      public RichEditFontMeasurer(int itemHeight)
      {
        mItemHeight = itemHeight;
        mDrawSizeTable = new Dictionary<string, float>();
      }

      /// <summary>
      /// Probes styles in numeric order from Regular upward and keeps the first one the family
      /// accepts. With a style found, it opens the family at 10 points to fill the draw size cache
      /// and read the PANOSE family type. Without one, the result has a null style and IsSymbol
      /// false.
      /// </summary>
      public FontFamilyInfo GetFontInfo(Graphics g, string fontName)
      {
        FontFamilyInfo fontInfo;
        if (!mMeasuredFontTable.TryGetValue(fontName, out fontInfo))
        {
          fontInfo = new FontFamilyInfo();


          FontStyle? knownAvailableStyle = null;
          using (FontFamily family = new FontFamily(fontName))
          {
            // Regular is 0 and the four flags OR to 15, so the loop tries values 0 through 14,
            // every combination except all four together.
            for (int i = (int)FontStyle.Regular; i < (int)(FontStyle.Italic |
              FontStyle.Bold | FontStyle.Strikeout |
              FontStyle.Underline); i++)
            {
              if (family.IsStyleAvailable((FontStyle)i))
              {
                knownAvailableStyle = (FontStyle)i;
                break;
              }
            }

          }
          fontInfo.KnownAvailableStyle = knownAvailableStyle;
          if (knownAvailableStyle != null)
          {
            using (var font = new Font(fontName, 10, knownAvailableStyle.Value))
            {
              if (!mDrawSizeTable.ContainsKey(fontName))
              {
                float height = TextRenderer.MeasureText("A", font).Height;
                // Scales linearly from the 10 point sample: with item height 20 and a measured
                // height of 16 pixels, the size is 10 * (20 / 16) = 12.5 points.
                mDrawSizeTable[fontName] = 10 * (mItemHeight / height);
              }

              var fontFamilyType = GetPanoseFontFamilyType(g, font);
              // Only the pictorial type counts as symbol; a failed metrics read leaves 0
              // (PAN_ANY), which counts as not symbol.
              fontInfo.IsSymbol = fontFamilyType == PanoseFontFamilyType.PAN_FAMILY_PICTORIAL;
            }
          }
        }
        return fontInfo;
      }

      /// <summary>
      /// Returns the cached size or calls GetFontInfo, which usually fills the cache itself; the
      /// second lookup avoids measuring again. The result stays 0 when the family has no known
      /// style.
      /// </summary>
      public float GetDrawSize(Graphics g, string fontName)
      {
        float result;
        if (!mDrawSizeTable.TryGetValue(fontName, out result))
        {
          FontFamilyInfo fontInfo = GetFontInfo(g, fontName);
          if (fontInfo.KnownAvailableStyle != null)
          {
            if (!mDrawSizeTable.TryGetValue(fontName, out result))
              using (var font = new Font(fontName, 10, fontInfo.KnownAvailableStyle.Value))
            {
              float height = TextRenderer.MeasureText("A", font).Height;
              result = 10 * (mItemHeight / height);

              mDrawSizeTable[fontName] = result;
            }
          }
        }
        return result;
      }


      /// <summary>
      /// Selects the font into the graphics' device context and calls GetOutlineTextMetrics once
      /// for the buffer size, then again for the data. It then reads the first PANOSE byte, the
      /// family type. Nested finally blocks release each handle in reverse order, reselecting the
      /// previous font before the HDC goes back.
      /// </summary>
      private static PanoseFontFamilyType GetPanoseFontFamilyType(
        Graphics graphics, Font font)
      {
        byte result = 0;

        IntPtr hdc = IntPtr.Zero;
        try
        {
          hdc = graphics.GetHdc();
          IntPtr fontHandle = IntPtr.Zero;
          try
          {
            fontHandle = font.ToHfont();
            IntPtr oldfont = IntPtr.Zero;
            try
            {
              oldfont = NativeMethods.SelectObject(hdc, fontHandle);
              int size = NativeMethods.GetOutlineTextMetrics(
                hdc, 0, IntPtr.Zero);
              IntPtr outlineTextMetrics = IntPtr.Zero;
              try
              {
                outlineTextMetrics = Marshal.AllocCoTaskMem(size);
                // The structure's first field carries its own size, so it is written before the
                // filling call.
                Marshal.WriteInt32(outlineTextMetrics, size);
                if (NativeMethods.GetOutlineTextMetrics(
                  hdc, size, outlineTextMetrics) != 0)
                {
                  int offset = 61; // otmPanoseNumber
                  result = Marshal.ReadByte(outlineTextMetrics, offset);
                }
              }
              finally
              {
                if (outlineTextMetrics != IntPtr.Zero)
                  Marshal.FreeCoTaskMem(outlineTextMetrics);
              }
            }
            finally
            {
              if (oldfont != IntPtr.Zero)
                NativeMethods.SelectObject(hdc, oldfont);
            }
          }
          finally
          {
            if (fontHandle != IntPtr.Zero)
              NativeMethods.DeleteObject(fontHandle);
          }
        }
        finally
        {
          if (hdc != IntPtr.Zero)
            graphics.ReleaseHdc(hdc);
        }

        return (PanoseFontFamilyType)result;
      }


    }

    /// <summary>
    /// One measurer per item height, created on demand, so sizes computed for one height never
    /// serve another.
    /// </summary>
    private static Dictionary<int, RichEditFontMeasurer> mMeasurerTable;
    private static RichEditFontMeasurer ensureMeasurer(int itemHeight)
    {
      if (mMeasurerTable == null)
        mMeasurerTable = new Dictionary<int, RichEditFontMeasurer>();

      RichEditFontMeasurer measurer;
      if (!mMeasurerTable.TryGetValue(itemHeight, out measurer))
      {
        measurer = new RichEditFontMeasurer(itemHeight);
        mMeasurerTable[itemHeight] = measurer;
      }
      return measurer;
    }

    public static void HandleMeasureItem(Control target, IList items,
      int itemHeight, MeasureItemEventArgs e)
    {
      Size itemSize = MeasureFontItem(e.Graphics, target, items,
        itemHeight, e.Index);
      e.ItemWidth = itemSize.Width;
      e.ItemHeight = itemSize.Height;
    }

    public static void HandleDrawItem(Control target, IList items,
      int itemHeight, DrawItemEventArgs e)
    {
      drawOrMeasureFontItem(e.Graphics, target,
        items, itemHeight, e.Index, e.ForeColor, e.BackColor, e.Bounds);
    }


    /// <summary>
    /// Runs the drawing path with no bounds and empty colors, so the size comes from the same
    /// layout used when painting.
    /// </summary>
    public static Size MeasureFontItem(Graphics g, Control target,
      IList items, int itemHeight, int itemIndex)
    {
      return drawOrMeasureFontItem(g, target,
        items, itemHeight, itemIndex, Color.Empty, Color.Empty, null);
    }

    /// <summary>
    /// Returns Size.Empty for an index outside the list or a family with no known style; nothing is
    /// drawn in those cases. Every item must be a FontListItem, or the cast throws.
    /// </summary>
    private static Size drawOrMeasureFontItem(Graphics g, Control target,
      IList items, int itemHeight, int itemIndex,
      Color foreColor, Color backColor, Rectangle? drawBounds)
    {
      if (itemIndex < 0 || itemIndex >= items.Count)
        return Size.Empty;

      var currentItem = (FontListItem)items[itemIndex];
      var measurer = ensureMeasurer(itemHeight);
      var fontInfo = measurer.GetFontInfo(g, currentItem.Name);
      float drawSize = measurer.GetDrawSize(g, currentItem.Name);
      int separatorHeight;
      if (fontInfo.KnownAvailableStyle != null)
      {
        if (currentItem.IsSystemFont &&
            itemIndex > 0 &&
            !((FontListItem)items[itemIndex - 1]).IsSystemFont)
        {
          separatorHeight = itemHeight / 4;
          if (drawBounds != null)
          {
            using (var drawBrush = new SolidBrush(target.BackColor))
              g.FillRectangle(drawBrush, drawBounds.Value.X, drawBounds.Value.Y,
                drawBounds.Value.Width, separatorHeight);
            using (var drawPen = new Pen(target.ForeColor))
              g.DrawLine(drawPen, drawBounds.Value.X,
                drawBounds.Value.Y + FirstSystemFontSeparatorMargin,
                drawBounds.Value.Right, drawBounds.Value.Y + FirstSystemFontSeparatorMargin);
            drawBounds = new Rectangle(drawBounds.Value.X, drawBounds.Value.Y + separatorHeight,
              drawBounds.Value.Width, drawBounds.Value.Height - separatorHeight);
          }
        }
        else
          separatorHeight = 0;

        if (drawBounds != null)
        {
          using (var drawBrush = new SolidBrush(backColor))
          {
            g.FillRectangle(drawBrush, drawBounds.Value.X, drawBounds.Value.Y,
              drawBounds.Value.Width, drawBounds.Value.Height);
          }
        }

        var drawBoundsSize = drawBounds == null ? Size.Empty : drawBounds.Value.Size;
        // Created for symbol families too, because their sample glyphs are drawn with it.
        using (var font = new Font(currentItem.Name, drawSize, fontInfo.KnownAvailableStyle.Value))
        {
          Font usedFont = null;
          Size fontItemNameSize = Size.Empty;
          TextFormatFlags textFormatFlags = TextFormatFlags.SingleLine |
            TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
          // Only symbol items measure their name here. Other names are drawn in their own font,
          // leaving the reported width at 0.
          if (fontInfo.IsSymbol)
          {
            usedFont = target.Font;
            fontItemNameSize = TextRenderer.MeasureText(g, currentItem.Name, usedFont,
              drawBoundsSize, textFormatFlags);
          }
          else
            usedFont = font;
          if (drawBounds != null)
            TextRenderer.DrawText(g, currentItem.Name, usedFont,
              drawBounds.Value, foreColor, backColor, textFormatFlags);
          if (fontInfo.IsSymbol)
          {
            Point drawBoundsLocation = drawBounds == null ? Point.Empty : drawBounds.Value.Location;

            // The sample sits right-aligned in the space to the right of the name, with its width
            // clamped at 0 when the name fills the bounds. When measuring, the bounds are empty,
            // so this rectangle has zero size.
            var symbolRect = new Rectangle(fontItemNameSize.Width + drawBoundsLocation.X,
              drawBoundsLocation.Y, Math.Max(drawBoundsSize.Width - fontItemNameSize.Width, 0), drawBoundsSize.Height);
            textFormatFlags = TextFormatFlags.SingleLine |
              TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter |
              TextFormatFlags.Right;
            int symbolSampleWidth = TextRenderer.MeasureText(g,
              Properties.Resources.RichTextEditor_SymbolSample,
              font, symbolRect.Size, textFormatFlags).Width;
            if (drawBounds != null)
              TextRenderer.DrawText(g, Properties.Resources.RichTextEditor_SymbolSample, font, symbolRect,
                foreColor, backColor, textFormatFlags);
            // Width is the name plus the sample; height adds any separator strip to the item
            // height.
            return new Size(fontItemNameSize.Width + symbolSampleWidth, itemHeight + separatorHeight);
          }
          else
            return new Size(fontItemNameSize.Width, itemHeight + separatorHeight);
        }
      }

      return Size.Empty;
    }

    #endregion

  }
}
