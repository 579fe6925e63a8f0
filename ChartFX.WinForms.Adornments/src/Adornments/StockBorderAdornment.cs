/*
 * Builds an image-based border. The base loader runs first, and its ReadExtras hook loads the
 * border and mask strips. Depending on the flags, the constructor then adds round or square stock
 * pieces from embedded resources, or pre-renders slots into separate bitmaps. Otherwise it builds
 * tiled edges for each padding side that is not zero. The stock sets are static fields shared by
 * all instances and are reloaded on each stock load. CreateSnapshot wraps the result in an
 * ImagePainter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartFX.WinForms.Adornments
{
    internal sealed class StockBorderAdornment : Adornment, IDisposable
    {
        internal ImageStrip BorderImages;
        internal ImageStrip MaskImages;
        private static BorderImageSet roundStock;
        private static BorderImageSet squareStock;

        public StockBorderAdornment(IBorderStyleSource baseSource, IBorderStyleSource defaultSource, IBorderStyleSource source, string name, string section, Bitmap image)
        {
            LoadAdornment(source, name, section);
            // InternalRectObj turns on every painter flag and skips the stock pieces.
            if ((this.Flags & PainterFlags.InternalRectObj) != 0)
            {
                this.Flags |= PainterFlags.All;
            }
            else if ((this.Flags & (
            PainterFlags.UseRtMargins |
            PainterFlags.UseBotMargins |
            PainterFlags.UseLtMargins |
            PainterFlags.UseTopMargins)) != 0)
            {
                LoadStock();
                this.Flags |= PainterFlags.All;
                BorderImageSet stock;
                if ((this.Flags & PainterFlags.RoundedRectStock) != 0)
                {
                    stock = roundStock;
                }
                else
                {
                    stock = squareStock;
                }
                // Both strips get the same stock regions; the border strip draws them from the
                // stock border bitmap and the mask strip from the stock mask bitmap.
                BorderImages.ApplyImageSet(stock, false);
                MaskImages.ApplyImageSet(stock, true);
            }
            if ((this.Flags & PainterFlags.ExtractBitmaps) != 0)
            {
                // Renders each code from Variant11 up to value 25 unstretched, then returns, so
                // padding edges are not built in this mode.
                for (StyleCode code = StyleCode.Variant11; (int)code < 26; code++)
                {
                    BorderImages.RenderElement(code, false);
                    MaskImages.RenderElement(code, false);
                }
                return;
            }
            // Each padding side that is not zero gets a stretched, tiled edge.
            if (Padding.Left != 0)
            {
                RenderEdge(StyleCode.Variant41);
            }
            if (Padding.Right != 0)
            {
                RenderEdge(StyleCode.Variant42);
            }
            if (Padding.Top != 0)
            {
                RenderEdge(StyleCode.Variant39);
            }
            if (Padding.Bottom != 0)
            {
                RenderEdge(StyleCode.Variant44);
            }
        }

        /// <summary>
        /// The mask is tiled only with MaskScale; otherwise it keeps its original region.
        /// </summary>
        private void RenderEdge(StyleCode code)
        {
            BorderImages.RenderElement(code, true);
            if ((this.Flags & PainterFlags.MaskScale) != 0)
            {
                MaskImages.RenderElement(code, true);
            }
        }

        /// <summary>
        /// Runs inside LoadAdornment before Reset, so the border region table is read first,
        /// followed by the mask table. When the mask table is absent, the mask strip reuses the
        /// border regions with the mask bitmap.
        /// </summary>
        protected override void ReadExtras(IBorderStyleSource source)
        {
            Bitmap border = (Bitmap) source.GetImage("ImgBorder.bmp");
            Bitmap bitmap = (Bitmap) source.GetImage("ImgMask.bmp");
            bitmap.MakeTransparent(Color.Black);
            BorderImages = ImageStrip.Load(source, border);
            if (BorderImages == null)
            {
                BorderImages = new ImageStrip();
            }
            MaskImages = ImageStrip.Load(source, bitmap);
            if (MaskImages == null)
            {
                MaskImages = new ImageStrip(BorderImages, bitmap);
            }
        }

        private static void LoadStock()
        {
            // The source is disposed whether or not the stock section is found.
            IBorderStyleSource source = new ResourceStore("Res.", "Stock");
            if (source.Contains("Stock.txt"))
            {
                roundStock = new BorderImageSet(source, "Round");
                squareStock = new BorderImageSet(source, "Square");
                source.Reset();
            }
            source.Dispose();
        }

        /// <summary>
        /// No cleanup is done, and the explicit IDisposable implementation forwards here.
        /// </summary>
        public override void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }

        public override AdornmentPainter CreateSnapshot()
        {
            AdornmentPainter painter = new ImagePainter(this);
            // FillColor is set only by a comma-separated color, so only then does the painter get
            // a background brush.
            if (!this.FillColor.IsEmpty)
            {
                painter.SetBackgroundBrush = this.FillColor;
            }
            return painter;
        }
    }
}
