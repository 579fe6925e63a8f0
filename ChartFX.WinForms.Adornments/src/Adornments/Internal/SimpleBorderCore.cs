/*
 * Draws classic one- and two-pixel 3-D borders from a single base color and computes how much each
 * border takes off a rectangle. DrawEdge is the entry point: it derives shadow, dark shadow,
 * highlight and light shades from the color, then runs DrawOuterEdge and DrawInnerEdge in that
 * order, or inner first when Swap is set. Each of those picks a top-left and a bottom-right color
 * from the BorderCoreType bits and paints through DrawFrame when a graphics object is given. It
 * then shrinks the working rectangle through CalcEdge, so the next layer lands one pixel further
 * in. All members are static and share no state.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using SysaVo.WinForms.Internal;

    public struct SimpleBorderCore
    {
        /// <summary>
        /// Shrinks r by the edge thickness without drawing: one pixel for each of the Inner and
        /// Outer bits in wEdge, taken from each side named in wFlags. Example: r (0,0,100,50) with
        /// both bits and all four sides gives num 2 and (2,2,96,46).
        /// </summary>
        public static void CalcEdge(ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, bool bFlat)
        {
            int num = 0;
            if ((wEdge & BorderCoreType.Outer) != 0)
            {
                num++;
            }
            if ((wEdge & BorderCoreType.Inner) != 0)
            {
                num++;
            }
            // The shortcut needs all four side bits; any partial set such as Left|Top goes through
            // the per-side steps below.
            if ((wFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
            {
                r.Inflate(-num, -num);
                return;
            }
            if ((wFlags & BorderCoreFlag.Left) != 0)
            {
                r.X += num;
                r.Width -= num;
            }
            if ((wFlags & BorderCoreFlag.Top) != 0)
            {
                r.Y += num;
                r.Height -= num;
            }
            // Flat edges take nothing off the right and bottom, matching DrawFrame, which skips
            // those lines for Flat. DarkOuter and LightOuter contain the Flat bit, so they stop
            // here when passed in directly.
            if ((wEdge & BorderCoreType.Flat) != 0)
            {
                return;
            }
            if ((wFlags & BorderCoreFlag.Right) != 0)
            {
                // With bFlat the rectangle also moves by num, right here or down for Bottom,
                // besides losing num of size. Example: (0,0,100,50), num 1, Right gives
                // (1,0,99,50).
                if (bFlat)
                {
                    r.X += num;
                }
                r.Width -= num;
            }
            if ((wFlags & BorderCoreFlag.Bottom) != 0)
            {
                if (bFlat)
                {
                    r.Y += num;
                }
                r.Height -= num;
            }
        }

        /// <summary>
        /// Paints the outer one-pixel ring and then takes that pixel off the flagged sides of r.
        /// Raised is tested before Sunken, so a value holding both draws raised. DarkOuter and
        /// LightOuter color both halves alike, and any other value uses clr itself.
        /// </summary>
        internal static void DrawOuterEdge(IGraphicsEx gx, ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, Color clr, Color clrShadow, Color clrDarkShadow, Color clrHighlight, Color clrLight)
        {
            Color clrTopLeft;
            Color clrBottomRight;
            if ((wEdge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
            {
                clrTopLeft = clrHighlight;
                clrBottomRight = clrDarkShadow;
            }
            else if ((wEdge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
            {
                clrTopLeft = clrShadow;
                clrBottomRight = clrHighlight;
            }
            else
            {
                if ((wEdge & BorderCoreType.DarkOuter) == BorderCoreType.DarkOuter)
                {
                    clrTopLeft = clrShadow;
                }
                else if ((wEdge & BorderCoreType.LightOuter) == BorderCoreType.LightOuter)
                {
                    clrTopLeft = clrHighlight;
                }
                else
                {
                    clrTopLeft = clr;
                }
                clrBottomRight = clrTopLeft;
            }
            // With a null gx nothing is painted, but r is still shrunk below.
            if (gx != null)
            {
                DrawFrame(gx, r, clrTopLeft, clrBottomRight, wFlags, wEdge);
            }
            // Passing plain Outer removes exactly one pixel per flagged side, whatever other bits
            // wEdge carries.
            CalcEdge(ref r, BorderCoreType.Outer, wFlags, false);
        }

        /// <summary>
        /// Paints the inner ring. Only RaisedInner draws light over shadow; every other value,
        /// including SunkenInner or a bare Inner bit, puts dark shadow at the top-left. The softer
        /// clrLight replaces clrHighlight when the outer edge has the matching raised or sunken
        /// style, so the two rings differ.
        /// </summary>
        internal static void DrawInnerEdge(IGraphicsEx gx, ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, Color clr, Color clrShadow, Color clrDarkShadow, Color clrHighlight, Color clrLight)
        {
            Color clrTopLeft;
            Color clrBottomRight;
            if ((wEdge & BorderCoreType.RaisedInner) == BorderCoreType.RaisedInner)
            {
                if ((wEdge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
                {
                    clrTopLeft = clrLight;
                }
                else
                {
                    clrTopLeft = clrHighlight;
                }
                clrBottomRight = clrShadow;
            }
            else
            {
                clrTopLeft = clrDarkShadow;
                if ((wEdge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
                {
                    clrBottomRight = clrLight;
                }
                else
                {
                    clrBottomRight = clrHighlight;
                }
            }
            if (gx != null)
            {
                DrawFrame(gx, r, clrTopLeft, clrBottomRight, wFlags, wEdge);
            }
            CalcEdge(ref r, BorderCoreType.Inner, wFlags, false);
        }

        /// <summary>
        /// Entry point. It works on a copy of rSrc, and the caller's rectangle changes only when
        /// Adjust is set; it then holds the area inside the border. Example: rSrc (0,0,10,10) with
        /// both edge bits and Rect|Adjust draws the outer frame at the edge and the inner one a
        /// pixel in, and rSrc becomes (2,2,6,6).
        /// </summary>
        public static void DrawEdge(IGraphicsEx gx, ref Rectangle rSrc, BorderCoreType wEdge, BorderCoreFlag wFlags, Color clr, bool bForceSystem)
        {
            Color clrShadow;
            Color clrDarkShadow;
            Color clrHighlight;
            Color clrLight;
            GetEdgeColors(clr, out clrShadow, out clrDarkShadow, out clrHighlight, out clrLight);
            Rectangle rectangle = rSrc;
            // Swap draws the inner colors first, on the outermost ring. With both layers present,
            // the rectangle first loses a pixel at each end across the drawn side: top and bottom
            // when Left is set, otherwise left and right. That pixel is restored after the inner
            // pass. Example: (0,0,10,10) with Swap|Left becomes (0,1,10,8), the inner pass leaves
            // (1,1,9,8), the restore gives (1,0,9,10), and the outer pass leaves (2,0,8,10).
            if ((wFlags & BorderCoreFlag.Swap) != 0)
            {
                if ((wEdge & BorderCoreType.Inner) != 0)
                {
                    if ((wEdge & BorderCoreType.Outer) != 0)
                    {
                        if ((wFlags & BorderCoreFlag.Left) != 0)
                        {
                            rectangle.Inflate(0, -1);
                        }
                        else
                        {
                            rectangle.Inflate(-1, 0);
                        }
                    }
                    DrawInnerEdge(gx, ref rectangle, wEdge, wFlags, clr, clrShadow, clrDarkShadow, clrHighlight, clrLight);
                    if ((wEdge & BorderCoreType.Outer) != 0)
                    {
                        if ((wFlags & BorderCoreFlag.Left) != 0)
                        {
                            rectangle.Inflate(0, 1);
                        }
                        else
                        {
                            rectangle.Inflate(1, 0);
                        }
                    }
                }
                if ((wEdge & BorderCoreType.Outer) != 0)
                {
                    DrawOuterEdge(gx, ref rectangle, wEdge, wFlags, clr, clrShadow, clrDarkShadow, clrHighlight, clrLight);
                }
            }
            else
            {
                if ((wEdge & BorderCoreType.Outer) != 0)
                {
                    DrawOuterEdge(gx, ref rectangle, wEdge, wFlags, clr, clrShadow, clrDarkShadow, clrHighlight, clrLight);
                }
                if ((wEdge & BorderCoreType.Inner) != 0)
                {
                    DrawInnerEdge(gx, ref rectangle, wEdge, wFlags, clr, clrShadow, clrDarkShadow, clrHighlight, clrLight);
                }
            }
            // Fills what is left inside the edges with clr. gx is called here without a null
            // check, so Middle needs a graphics object.
            if ((wFlags & BorderCoreFlag.Middle) != 0)
            {
                Brush brush = new SolidBrush(clr);
                gx.PaintRectangle(brush, null, rectangle);
                brush.Dispose();
            }
            if ((wFlags & BorderCoreFlag.Adjust) != 0)
            {
                rSrc = rectangle;
            }
        }

        /// <summary>
        /// Paints one-pixel lines on the sides named in wFlags: top and left in clrTopLeft, right
        /// and bottom in clrBottomRight. In the Rect case the lengths make each border pixel
        /// painted once, with the top-right and bottom-left corners in the bottom-right color.
        /// Example: r (0,0,4,3) paints left at x0 y0–1, top at x0–2 y0, right at x3 y0–1 and bottom
        /// at x0–3 y2.
        /// </summary>
        internal static void DrawFrame(IGraphicsEx gx, Rectangle r, Color clrTopLeft, Color clrBottomRight, BorderCoreFlag wFlags, BorderCoreType wEdge)
        {
            Brush brush = new SolidBrush(clrTopLeft);
            Brush brush2 = new SolidBrush(clrBottomRight);
            int x = r.X;
            int y = r.Y;
            // These are the last pixel column and row inside r, one less than r.Right and
            // r.Bottom.
            int right = r.Right - 1;
            int bottom = r.Bottom - 1;
            int width = r.Width - 1;
            int height = r.Height - 1;
            if ((wFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
            {
                gx.PaintRectangle(brush, null, x, y, 1, height);
                gx.PaintRectangle(brush, null, x, y, width, 1);
                gx.PaintRectangle(brush2, null, right, y, 1, height);
                gx.PaintRectangle(brush2, null, x, bottom, width + 1, 1);
            }
            else
            {
                if ((wFlags & BorderCoreFlag.Left) != 0)
                {
                    // Swap exchanges x and right, so the top-left colored line lands on the right
                    // column; later steps in this call see the exchanged values.
                    if ((wFlags & BorderCoreFlag.Swap) != 0)
                    {
                        int temp = x;
                        x = right;
                        right = temp;
                    }
                    gx.PaintRectangle(brush, null, x, y, 1, height);
                }
                if ((wFlags & BorderCoreFlag.Top) != 0)
                {
                    if ((wFlags & BorderCoreFlag.Swap) != 0)
                    {
                        int temp = y;
                        y = bottom;
                        bottom = temp;
                    }
                    gx.PaintRectangle(brush, null, x, y, width, 1);
                }
                // Flat styles, including DarkOuter and LightOuter, draw only the left and top
                // lines.
                if ((wEdge & BorderCoreType.Flat) == 0)
                {
                    if ((wFlags & BorderCoreFlag.Right) != 0)
                    {
                        gx.PaintRectangle(brush2, null, right, y, 1, height);
                    }
                    if ((wFlags & BorderCoreFlag.Bottom) != 0)
                    {
                        gx.PaintRectangle(brush2, null, x, bottom, width + 1, 1);
                    }
                }
            }
            brush.Dispose();
            brush2.Dispose();
        }

        /// <summary>
        /// Shadow is about three quarters and dark shadow about half of each channel, after adding
        /// 1 so that 255 maps to exactly 192 and 128. Example: R 100 gives 101*3/4 = 75 and 101/2 =
        /// 50. The results are opaque, and clr's alpha is not carried over.
        /// </summary>
        private static void GetDarkColors(Color clr, out Color clrShadow, out Color clrDarkShadow)
        {
            int red = clr.R + 1;
            int green = clr.G + 1;
            int blue = clr.B + 1;
            clrShadow = Color.FromArgb(red * 3 / 4, green * 3 / 4, blue * 3 / 4);
            clrDarkShadow = Color.FromArgb(red / 2, green / 2, blue / 2);
        }

        /// <summary>
        /// Highlight adds a third and light a seventh of each channel, clamped at 255. Example: R
        /// 90 gives 120 and 102, and R 200 gives 255 and 228. A zero channel stays zero, so a black
        /// clr yields black highlights.
        /// </summary>
        private static void GetLightColors(Color clr, out Color clrHighlight, out Color clrLight)
        {
            int red = clr.R;
            int green = clr.G;
            int blue = clr.B;
            clrHighlight = Color.FromArgb(Math.Min(0xff, red + red / 3), Math.Min(0xff, green + green / 3), Math.Min(0xff, blue + blue / 3));
            clrLight = Color.FromArgb(Math.Min(0xff, red + red / 7), Math.Min(0xff, green + green / 7), Math.Min(0xff, blue + blue / 7));
        }

        private static void GetEdgeColors(Color clr, out Color clrShadow, out Color clrDarkShadow, out Color clrHighlight, out Color clrLight)
        {
            GetDarkColors(clr, out clrShadow, out clrDarkShadow);
            GetLightColors(clr, out clrHighlight, out clrLight);
        }
    }
}
