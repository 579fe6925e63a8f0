/*
 * Splits the band between an outer and an inner rectangle into four side strips and stores them
 * with the two rectangles in a six-slot array indexed by the side constants. The file also merges
 * two such arrays by keeping the smaller rectangle in each slot, and moves or grows a rectangle
 * for a single margin flag.
 */
using System.Drawing;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
  internal static class ChartRectangles
  {
    internal const short LeftSide = 0;
    internal const short TopSide = 1;
    internal const short RightSide = 2;
    internal const short BottomSide = 3;
    internal const short InnerArea = 4;
    internal const short OuterArea = 5;
    private const short RectangleCount = 6;

    public static Rectangle[] BuildFrameRegions(ref Rectangle outer, ref Rectangle inner, int bottomGap)
    {
      Rectangle[] rectangles = new Rectangle[RectangleCount];
      rectangles[OuterArea] = outer;
      rectangles[InnerArea] = inner;
      // The -1 and -2 leave a one-pixel gap beside the inner rectangle, since Right and Bottom lie
      // one past the last pixel. For example, with outer.Left 0 and inner.Left 10 the left strip
      // is 9 wide; with inner.Right 90 and outer.Right 100 the right strip starts at 91 and is 8
      // wide.
      rectangles[LeftSide] = new Rectangle(outer.Left, inner.Top, inner.Left - outer.Left - 1, inner.Height);
      rectangles[TopSide] = new Rectangle(inner.Left, outer.Top, inner.Width, inner.Top - outer.Top - 1);
      rectangles[RightSide] = new Rectangle(inner.Right + 1, inner.Top, outer.Right - inner.Right - 2, inner.Height);
      // The bottom strip is also shortened by bottomGap.
      rectangles[BottomSide] = new Rectangle(inner.Left, inner.Bottom + 1, inner.Width, outer.Bottom - inner.Bottom - 2 - bottomGap);
      return rectangles;
    }

    public static void KeepSmallerRectangles(Rectangle[] source, Rectangle[] target)
    {
      for (int i = 0; i < RectangleCount; i++)
      {
        // A slot is replaced if it is narrower or shorter, even when its other dimension is
        // larger. Both arrays need at least six entries.
        if (source[i].Width < target[i].Width || source[i].Height < target[i].Height)
          target[i] = source[i];
      }
    }

    public static void AdjustForMargin(ref Rectangle bounds, RepaintFlags margin, int amount)
    {
      // Left and top shift the position, right and bottom change the size, and any other flag
      // leaves bounds unchanged.
      switch (margin)
      {
        case RepaintFlags.LeftMargin:
          bounds.X += amount;
          break;
        case RepaintFlags.TopMargin:
          bounds.Y += amount;
          break;
        case RepaintFlags.RightMargin:
          bounds.Width += amount;
          break;
        case RepaintFlags.BottomMargin:
          bounds.Height += amount;
          break;
      }
    }
  }
}
