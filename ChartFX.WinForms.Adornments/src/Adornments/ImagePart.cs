/*
 * Pairs a source rectangle with the bitmap it is cut from; ImageStrip.GetPart returns it for a
 * style code.
 */
using System.Drawing;

namespace ChartFX.WinForms.Adornments
{
    internal struct ImagePart
    {
        internal Rectangle Region;
        internal Bitmap Image;

        public ImagePart(Rectangle region, Bitmap image)
        {
            Region = region;
            this.Image = image;
        }
    }
}
