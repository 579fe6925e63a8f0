using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ChartFX.WinForms.Adornments
{
    /// <summary>
    /// Paints one loaded border adornment: the four corners and edges cut from its strips, the
    /// shared stock outline when its strips carry one, the frame fill and the title parts.
    /// Derived painters supply the cells; this base lays them out.
    /// </summary>
    internal abstract class AdornmentPainter : IDisposable
    {
        // Cells of the own strips (slots 1-8) and of the stock outline (slots 15-22), in the order
        // top-left, top, top-right, left, right, bottom-left, bottom, bottom-right.
        private static readonly StyleCode[] ownCells = { StyleCode.Variant38, StyleCode.Variant39, StyleCode.Variant40, StyleCode.Variant41, StyleCode.Variant42, StyleCode.Variant43, StyleCode.Variant44, StyleCode.Variant45 };
        private static readonly StyleCode[] stockCells = { StyleCode.Variant52, StyleCode.Variant56, StyleCode.Variant53, StyleCode.Variant57, StyleCode.Variant58, StyleCode.Variant54, StyleCode.Variant59, StyleCode.Variant55 };

        protected Adornment adornment;

        /// <summary>
        /// Attributes the mask cells are drawn with while Paint runs: they tint the mask with the
        /// border color.
        /// </summary>
        internal ImageAttributes MaskAttributes;

        private Brush backgroundBrush;
        private BorderCoreType internalEdge;

        protected AdornmentPainter(Adornment adornment)
        {
            this.adornment = adornment;
        }

        /// <summary>
        /// The color the frame ring is filled with before the cells are drawn.
        /// </summary>
        internal Color SetBackgroundBrush
        {
            set
            {
                if (backgroundBrush != null)
                    backgroundBrush.Dispose();
                backgroundBrush = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Attributes that scale each channel of an image by the color, so a white mask comes out
        /// in that color and keeps its own alpha (times the color's alpha).
        /// </summary>
        internal static ImageAttributes CreateImageAttributes(Color color)
        {
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix00 = color.R / 255f;
            matrix.Matrix11 = color.G / 255f;
            matrix.Matrix22 = color.B / 255f;
            matrix.Matrix33 = color.A / 255f;
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }

        /// <summary>
        /// The edge the internal rectangle of an InternalRectObj style is framed with.
        /// </summary>
        protected void ApplyBorderStyle(SimpleBorderType style)
        {
            internalEdge = SimpleBorder.GetCoreType(style);
        }

        public abstract void DrawCell(IGraphicsEx g, StyleCode eElement, ref Rectangle rect);

        public abstract void DrawRepeatedCell(IGraphicsEx g, StyleCode eElement, ref Rectangle rect, int dwStyle, bool bPro);

        public abstract Size MeasureCell(StyleCode eElement);

        /// <summary>
        /// Paints the corners outside the frame in the external color (ExternalCorners styles).
        /// </summary>
        public virtual void DrawCorners(ref PaintInfo paintInfo, ref Rectangle rect)
        {
        }

        /// <summary>
        /// Applies the adornment's own inner bounds (left, top, right and bottom insets) when it
        /// has them and returns true; false leaves the measuring to the derived painter.
        /// </summary>
        public virtual bool ShrinkContentRect(ref Rectangle rect, bool inside, Adornment adornment)
        {
            Rectangle inner = adornment.InnerBounds;
            if (inner.IsEmpty)
                return false;
            int sign = inside ? 1 : -1;
            rect.X += sign * inner.X;
            rect.Y += sign * inner.Y;
            rect.Width -= sign * (inner.X + inner.Width);
            rect.Height -= sign * (inner.Y + inner.Height);
            return true;
        }

        /// <summary>
        /// Paints the frame in rect with the mask tinted in color.
        /// </summary>
        internal void Paint(ref PaintInfo paintInfo, Rectangle rect, Color color)
        {
            IGraphicsEx g = paintInfo.gx;
            Rectangle inner = rect;
            ShrinkContentRect(ref inner, true, adornment);
            if (backgroundBrush != null)
            {
                g.PaintRectangle(backgroundBrush, null, rect.X, rect.Y, rect.Width, inner.Y - rect.Y);
                g.PaintRectangle(backgroundBrush, null, rect.X, inner.Bottom, rect.Width, rect.Bottom - inner.Bottom);
                g.PaintRectangle(backgroundBrush, null, rect.X, inner.Y, inner.X - rect.X, inner.Height);
                g.PaintRectangle(backgroundBrush, null, inner.Right, inner.Y, rect.Right - inner.Right, inner.Height);
            }
            MaskAttributes = CreateImageAttributes(color);
            try
            {
                DrawFrame(g, rect, ownCells, PainterFlags.All);
                // The stock outline is there only after StockBorderAdornment applied a stock set
                // to the strips; its sides follow the margin flags.
                if (!MeasureCell(StyleCode.Variant52).IsEmpty)
                    DrawFrame(g, rect, stockCells, adornment.Flags & PainterFlags.All);
            }
            finally
            {
                MaskAttributes.Dispose();
                MaskAttributes = null;
            }
            if ((adornment.Flags & PainterFlags.ExternalCorners) != 0)
                DrawCorners(ref paintInfo, ref rect);
            if (adornment.Parts != null && paintInfo.adornmentInfo.host != null)
            {
                foreach (TitlePainter part in adornment.Parts)
                    part.DrawTitleInRect(paintInfo.adornmentInfo.host, g, ref rect);
            }
        }

        /// <summary>
        /// Frames the internal rectangle with the edge of the style's border style.
        /// </summary>
        internal bool PaintInternalRect(IGraphicsEx g, ref Rectangle rect, Color color)
        {
            if (internalEdge == 0)
                return false;
            SimpleBorderCore.DrawEdge(g, ref rect, internalEdge, BorderCoreFlag.Rect | BorderCoreFlag.Adjust, color, false);
            return true;
        }

        /// <summary>
        /// Corners at the four corners of rect, edges between them; an edge tiles (rather than
        /// stretches) when the adornment's padding on that side is nonzero.
        /// </summary>
        private void DrawFrame(IGraphicsEx g, Rectangle rect, StyleCode[] cells, PainterFlags sides)
        {
            Size topLeft = MeasureCell(cells[0]);
            Size topRight = MeasureCell(cells[2]);
            Size bottomLeft = MeasureCell(cells[5]);
            Size bottomRight = MeasureCell(cells[7]);
            Rectangle padding = adornment.Padding;
            Rectangle r;
            if ((sides & PainterFlags.UseTopMargins) != 0)
            {
                r = new Rectangle(rect.X + topLeft.Width, rect.Y, rect.Width - topLeft.Width - topRight.Width, MeasureCell(cells[1]).Height);
                DrawRepeatedCell(g, cells[1], ref r, padding.Top, true);
            }
            if ((sides & PainterFlags.UseBotMargins) != 0)
            {
                int height = MeasureCell(cells[6]).Height;
                r = new Rectangle(rect.X + bottomLeft.Width, rect.Bottom - height, rect.Width - bottomLeft.Width - bottomRight.Width, height);
                DrawRepeatedCell(g, cells[6], ref r, padding.Bottom, true);
            }
            if ((sides & PainterFlags.UseLtMargins) != 0)
            {
                r = new Rectangle(rect.X, rect.Y + topLeft.Height, MeasureCell(cells[3]).Width, rect.Height - topLeft.Height - bottomLeft.Height);
                DrawRepeatedCell(g, cells[3], ref r, padding.Left, false);
            }
            if ((sides & PainterFlags.UseRtMargins) != 0)
            {
                int width = MeasureCell(cells[4]).Width;
                r = new Rectangle(rect.Right - width, rect.Y + topRight.Height, width, rect.Height - topRight.Height - bottomRight.Height);
                DrawRepeatedCell(g, cells[4], ref r, padding.Right, false);
            }
            r = new Rectangle(rect.Location, topLeft);
            DrawCell(g, cells[0], ref r);
            r = new Rectangle(new Point(rect.Right - topRight.Width, rect.Y), topRight);
            DrawCell(g, cells[2], ref r);
            r = new Rectangle(new Point(rect.X, rect.Bottom - bottomLeft.Height), bottomLeft);
            DrawCell(g, cells[5], ref r);
            r = new Rectangle(new Point(rect.Right - bottomRight.Width, rect.Bottom - bottomRight.Height), bottomRight);
            DrawCell(g, cells[7], ref r);
        }

        public virtual void Dispose()
        {
            if (backgroundBrush != null)
            {
                backgroundBrush.Dispose();
                backgroundBrush = null;
            }
        }
    }
}
