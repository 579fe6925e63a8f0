/*
 * Loads a named border bitmap and mask bitmap, with the region table that follows them in the
 * source; black pixels in the mask become transparent.
 */
using System.Drawing;

namespace ChartFX.WinForms.Adornments
{
    internal sealed class BorderImageSet
    {
        internal Bitmap BorderBitmap;
        internal Bitmap MaskBitmap;
        internal Rectangle[] Regions;

        public BorderImageSet(IBorderStyleSource source, string name)
        {
            // The file name is built from the set name, so "Round" gives "ImgBorderRound.bmp".
            BorderBitmap = (Bitmap) source.GetImage(string.Format("ImgBorder{0}.bmp", name));
            MaskBitmap = (Bitmap) source.GetImage(string.Format("ImgMask{0}.bmp", name));
            MaskBitmap.MakeTransparent(Color.Black);
            Regions = ImageStrip.ReadRegions(source);
        }
    }
}
