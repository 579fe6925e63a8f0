/*
 * Draws an adornment from two image strips taken from a StockBorderAdornment. The secondary strip
 * is painted first through MaskAttributes, and the primary strip is painted over it with no
 * attributes whenever its part has an image. A part is either stretched into a rectangle or tiled
 * along one axis, and the four corner parts are placed at the rectangle's corners. MeasureCell
 * reports part sizes, and ShrinkContentRect uses them to inset the content rectangle. TitlePainter
 * keeps a level and an offset rectangle read from a title source, and it hands the host a clip
 * rectangle to draw the title in.
 */
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ChartFX.WinForms.Adornments
{
    internal sealed class ImagePainter : AdornmentPainter
    {
        /// <summary>
        /// Source adornment; the constructor copies both strips, the flags and the border style
        /// from it.
        /// </summary>
        private StockBorderAdornment adornmentInfo;

        /// <summary>
        /// Parts drawn on top without image attributes; a part whose Image is null is skipped, not
        /// drawn.
        /// </summary>
        internal ImageStrip PrimaryCells;

        /// <summary>
        /// Parts drawn underneath through MaskAttributes; MeasureCell also falls back to these
        /// sizes.
        /// </summary>
        internal ImageStrip SecondaryCells;

        /// <summary>
        /// The MaskScale bit switches DrawRepeatedCell to tiling the secondary part as well as the
        /// primary one.
        /// </summary>
        internal PainterFlags Flags;

        public ImagePainter(StockBorderAdornment adornmentInfo) : base(adornmentInfo)
        {
            this.adornmentInfo = adornmentInfo;
            PrimaryCells = this.adornmentInfo.BorderImages;
            SecondaryCells = this.adornmentInfo.MaskImages;
            Flags = this.adornmentInfo.Flags;
            // The adornment's BorderStyle is applied only when the InternalRectObj bit is set.
            if ((Flags & PainterFlags.InternalRectObj) != 0)
            {
                ApplyBorderStyle(this.adornmentInfo.BorderStyle);
            }
        }

        /// <summary>
        /// Both parts stretch their whole source region into rect; the secondary part is drawn with
        /// no null check on its image.
        /// </summary>
        public override void DrawCell(IGraphicsEx g, StyleCode eElement, ref Rectangle rect)
        {
            ImagePart info = PrimaryCells.GetPart(eElement);
            ImagePart info2 = SecondaryCells.GetPart(eElement);
            g.DrawImage(info2.Image, rect, info2.Region.X, info2.Region.Y, info2.Region.Width, info2.Region.Height, GraphicsUnit.Pixel, MaskAttributes);
            if (info.Image != null)
            {
                g.DrawImage(info.Image, rect, info.Region.X, info.Region.Y, info.Region.Width, info.Region.Height, GraphicsUnit.Pixel, null);
            }
        }

        /// <summary>
        /// A dwStyle of zero stretches the parts and any other value tiles them; bPro tiles left to
        /// right and otherwise tiles top to bottom.
        /// </summary>
        public override void DrawRepeatedCell(IGraphicsEx g, StyleCode eElement, ref Rectangle rect, int dwStyle, bool bPro)
        {
            ImagePart info = PrimaryCells.GetPart(eElement);
            ImagePart info2 = SecondaryCells.GetPart(eElement);
            Rectangle rectangle = info.Region;
            Rectangle rectangle2 = info2.Region;
            int x = rectangle2.X;
            int y = rectangle2.Y;
            int width = rectangle2.Width;
            int height = rectangle2.Height;
            int x2 = rectangle.X;
            int y2 = rectangle.Y;
            int width2 = rectangle.Width;
            int height2 = rectangle.Height;
            // Example: with MaskScale set and dwStyle 1, the secondary part is tiled below instead
            // of being stretched here.
            bool tileMask = (Flags & PainterFlags.MaskScale) != 0 && dwStyle != 0;
            if (!tileMask)
            {
                // When stretched, one source pixel is trimmed from each end across the strip: a
                // 10x8 region at (0,0) becomes source (0,1,10,6) without bPro, or (1,0,8,8) with
                // it.
                if (!bPro)
                {
                    g.DrawImage(info2.Image, rect, x, y + 1, width, height - 2, GraphicsUnit.Pixel, MaskAttributes);
                }
                else
                {
                    g.DrawImage(info2.Image, rect, x + 1, y, width - 2, height, GraphicsUnit.Pixel, MaskAttributes);
                }
            }
            // The stretch case uses the same one-pixel trim for the primary part and then returns
            // without tiling.
            if (dwStyle == 0)
            {
                if (info.Image == null)
                {
                    return;
                }
                if (!bPro)
                {
                    g.DrawImage(info.Image, rect, x2, y2 + 1, width2, height2 - 2, GraphicsUnit.Pixel, null);
                }
                else
                {
                    g.DrawImage(info.Image, rect, x2 + 1, y2, width2 - 2, height2, GraphicsUnit.Pixel, null);
                }
                return;
            }
            int left = rect.Left;
            int top = rect.Top;
            // Every tile starts at the top-left of rect with the primary part's size, including
            // mask tiles, which advance by the secondary width or height.
            Rectangle cell = new Rectangle(left, top, rectangle.Width, rectangle.Height);
            int limit;
            if (bPro)
            {
                if (tileMask)
                {
                    // Whole copies are drawn while they fit, and the leftover is clipped, not
                    // scaled. Example: Left 0, Right 25, width 10 draws at 0 and 10, stops at 20,
                    // then draws a 5-pixel-wide remainder from the first 5 source columns.
                    limit = rect.Right - width;
                    while (left <= limit)
                    {
                        g.DrawImage(info2.Image, cell, x, y, width, height, GraphicsUnit.Pixel, MaskAttributes);
                        cell.X += width;
                        left += width;
                    }
                    if (left < rect.Right)
                    {
                        cell.Width = rect.Right - left;
                        g.DrawImage(info2.Image, cell, x, y, cell.Width, height, GraphicsUnit.Pixel, MaskAttributes);
                    }
                    // Tiling restarts at the left edge so the primary tiles cover the same span as
                    // the mask tiles.
                    left = rect.Left;
                    cell = new Rectangle(left, top, rectangle.Width, rectangle.Height);
                }
                if (info.Image == null)
                {
                    return;
                }
                // The same fit-then-clip loop runs with the primary part's width.
                limit = rect.Right - width2;
                while (left <= limit)
                {
                    g.DrawImage(info.Image, cell, x2, y2, width2, height2, GraphicsUnit.Pixel, null);
                    cell.X += width2;
                    left += width2;
                }
                if (left < rect.Right)
                {
                    cell.Width = rect.Right - left;
                    g.DrawImage(info.Image, cell, x2, y2, cell.Width, height2, GraphicsUnit.Pixel, null);
                }
            }
            else
            {
                if (tileMask)
                {
                    // This is the vertical counterpart. Example: Top 0, Bottom 25, height 10 draws
                    // at 0 and 10, then adds a 5-pixel-high remainder.
                    limit = rect.Bottom - height;
                    while (top <= limit)
                    {
                        g.DrawImage(info2.Image, cell, x, y, width, height, GraphicsUnit.Pixel, MaskAttributes);
                        cell.Y += height;
                        top += height;
                    }
                    if (top < rect.Bottom)
                    {
                        cell.Height = rect.Bottom - top;
                        g.DrawImage(info2.Image, cell, x, y, width, cell.Height, GraphicsUnit.Pixel, MaskAttributes);
                    }
                    // The start is reset to the top edge before the primary tiles are drawn.
                    top = rect.Top;
                    cell = new Rectangle(left, top, rectangle.Width, rectangle.Height);
                }
                if (info.Image == null)
                {
                    return;
                }
                // Primary tiles advance by the primary height; only the last tile is cut short.
                limit = rect.Bottom - height2;
                while (top <= limit)
                {
                    g.DrawImage(info.Image, cell, x2, y2, width2, height2, GraphicsUnit.Pixel, null);
                    cell.Y += height2;
                    top += height2;
                }
                if (top < rect.Bottom)
                {
                    cell.Height = rect.Bottom - top;
                    g.DrawImage(info.Image, cell, x2, y2, width2, cell.Height, GraphicsUnit.Pixel, null);
                }
            }
        }

        /// <summary>
        /// Corner parts always come from SecondaryCells. When the element shares bits with
        /// Variant7, the part's right edge sits on location; when it shares bits with Variant3, its
        /// bottom edge does.
        /// </summary>
        private void DrawCorner(IGraphicsEx g, StyleCode eElement, Point location, ImageAttributes attributes)
        {
            ImagePart info = SecondaryCells.GetPart(eElement);
            Rectangle area = info.Region;
            if ((eElement & StyleCode.Variant7) != 0)
            {
                location.X -= area.Width;
            }
            if ((eElement & StyleCode.Variant3) != 0)
            {
                location.Y -= area.Height;
            }
            Rectangle target = new Rectangle(location, area.Size);
            g.DrawImage(info.Image, target, area.X, area.Y, area.Width, area.Height, GraphicsUnit.Pixel, attributes);
        }

        public override void DrawCorners(ref PaintInfo paintInfo, ref Rectangle rect)
        {
            // A single attributes object built from clrExternal serves all four corner draws and
            // is disposed afterwards.
            ImageAttributes attributes = AdornmentPainter.CreateImageAttributes(paintInfo.adornmentInfo.clrExternal);
            IGraphicsEx g = paintInfo.gx;
            // The corner points are measured from (0,0), not from rect's Left and Top.
            DrawCorner(g, StyleCode.Variant60, new Point(0, 0), attributes);
            DrawCorner(g, StyleCode.Variant61, new Point(rect.Right, 0), attributes);
            DrawCorner(g, StyleCode.Variant62, new Point(0, rect.Bottom), attributes);
            DrawCorner(g, StyleCode.Variant63, new Point(rect.Right, rect.Bottom), attributes);
            attributes.Dispose();
        }

        /// <summary>
        /// When the base call returns false, rect is inset by the measured edge sizes. Example: top
        /// 4 and bottom 6 move Y down by 4 and reduce Height by 10. The method returns true either
        /// way.
        /// </summary>
        public override bool ShrinkContentRect(ref Rectangle rect, bool inside, Adornment adornment)
        {
            if (!base.ShrinkContentRect(ref rect, inside, adornment))
            {
                Size topSize = MeasureCell(StyleCode.Variant1);
                Size bottomSize = MeasureCell(StyleCode.Variant3);
                Size leftSize = MeasureCell(StyleCode.Variant5);
                Size rightSize = MeasureCell(StyleCode.Variant7);
                rect.Y += topSize.Height;
                rect.Height -= topSize.Height + bottomSize.Height;
                rect.X += leftSize.Width;
                rect.Width -= leftSize.Width + rightSize.Width;
            }
            return true;
        }

        /// <summary>
        /// Edge elements measured by ShrinkContentRect come from this method, either as a direct
        /// part size or as the larger dimensions of a pair of parts.
        /// </summary>
        public override Size MeasureCell(StyleCode eElement)
        {
            // The primary strip is used unless it is empty, in which case sizes come from the
            // secondary strip.
            ImageStrip cells = PrimaryCells.IsEmpty() ? SecondaryCells : PrimaryCells;
            // The low five bits select a direct part. If the chosen strip's part has no image, the
            // secondary part's size is used instead.
            if (((int)eElement & 31) != 0)
            {
                ImagePart part = cells.GetPart(eElement);
                if (part.Image == null)
                {
                    return SecondaryCells.GetPart(eElement).Region.Size;
                }
                return cells.GetPart(eElement).Region.Size;
            }
            StyleCode first;
            StyleCode second;
            // Values above 512 pick their pair from Variant3, 5 or 7, and lower values pick from
            // Variant1 or 2. Any other element measures 0x0.
            if ((int)eElement > 512)
            {
                if (eElement == StyleCode.Variant3)
                {
                    first = StyleCode.Variant43;
                    second = StyleCode.Variant45;
                }
                else if (eElement == StyleCode.Variant5)
                {
                    first = StyleCode.Variant38;
                    second = StyleCode.Variant43;
                }
                else if (eElement == StyleCode.Variant7)
                {
                    first = StyleCode.Variant40;
                    second = StyleCode.Variant45;
                }
                else
                {
                    return new Size(0, 0);
                }
            }
            else
            {
                if (eElement == StyleCode.Variant1)
                {
                    first = StyleCode.Variant38;
                    second = StyleCode.Variant40;
                }
                else if (eElement == StyleCode.Variant2)
                {
                    first = StyleCode.Variant41;
                    second = StyleCode.Variant42;
                }
                else
                {
                    return new Size(0, 0);
                }
            }
            Size size = cells.GetPart(first).Region.Size;
            Size size2 = cells.GetPart(second).Region.Size;
            // Each dimension is taken separately: parts of 3x5 and 4x2 give 4x5.
            return new Size(Math.Max(size.Width, size2.Width), Math.Max(size.Height, size2.Height));
        }
    }

    internal sealed class TitlePainter
    {
        /// <summary>
        /// Offset and size applied to the target rectangle. A negative width or height shrinks the
        /// target's size by that amount instead of replacing it.
        /// </summary>
        internal Rectangle TitleBounds;

        /// <summary>
        /// Level read from the title source and passed unchanged to the host.
        /// </summary>
        internal int TitleMode;

        public TitlePainter(IBorderStyleSource title)
        {
            TitleMode = title.GetLevel();
            TitleBounds = Adornment.ReadRectangle(title);
        }

        public void DrawEmptyTitle(IAdornmentHost host)
        {
            // The host is called with no graphics and an empty clip rectangle.
            Rectangle clipRectangle = new Rectangle(0, 0, 0, 0);
            host.DrawTitle(null, TitleMode, ref clipRectangle);
        }

        public void DrawTitleInRect(IAdornmentHost host, IGraphicsEx g, ref Rectangle rect)
        {
            // Example: rect (10,20,100,50) with TitleBounds (5,5,-20,30) gives a clip of
            // (15,25,80,30).
            Rectangle clipRectangle = rect;
            clipRectangle.X += TitleBounds.X;
            clipRectangle.Y += TitleBounds.Y;
            if (TitleBounds.Width >= 0)
            {
                clipRectangle.Width = TitleBounds.Width;
            }
            else
            {
                clipRectangle.Width += TitleBounds.Width;
            }
            if (TitleBounds.Height >= 0)
            {
                clipRectangle.Height = TitleBounds.Height;
            }
            else
            {
                clipRectangle.Height += TitleBounds.Height;
            }
            host.DrawTitle(g, TitleMode, ref clipRectangle);
        }
    }
}
