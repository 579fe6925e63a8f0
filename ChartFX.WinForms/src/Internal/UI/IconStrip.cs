/*
 * Loads a strip of 16x16, 32-bit icons from an embedded PNG resource into one shared ImageList,
 * then returns either the whole list or one icon at a fixed position. Every accessor calls
 * EnsureImageList first, so whichever accessor is called first does the load.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    internal static class IconStrip
    {
        /// <summary>
        /// Null until the first accessor call. It is never reset after that, so the resource is
        /// read only once.
        /// </summary>
        private static ImageList _m_imageList;

        private static void EnsureImageList()
        {
            if (_m_imageList == null)
            {
                _m_imageList = new ImageList();
                _m_imageList.ColorDepth = ColorDepth.Depth32Bit;
                _m_imageList.ImageSize = new Size(16, 16);
                var resourceInfo = typeof(IconStrip).Assembly.GetManifestResourceStream("ChartFX.WinForms.Res.iconstrip.png");
                Bitmap bitmap = new Bitmap(resourceInfo);
                // AddStrip cuts the bitmap into 16-pixel-wide images from left to right. For
                // example, a 96-pixel-wide strip gives images 0 to 5.
                _m_imageList.Images.AddStrip(bitmap);
            }
        }

        public static ImageList GetImageList()
        {
            EnsureImageList();
            return _m_imageList;
        }

        public static Image GetIcon0()
        {
            EnsureImageList();
            return _m_imageList.Images[0];
        }

        public static Image GetIcon1()
        {
            EnsureImageList();
            return _m_imageList.Images[1];
        }

        public static Image GetIcon2()
        {
            EnsureImageList();
            return _m_imageList.Images[2];
        }

        public static Image GetIcon3()
        {
            EnsureImageList();
            return _m_imageList.Images[3];
        }

        public static Image GetIcon4()
        {
            EnsureImageList();
            return _m_imageList.Images[4];
        }

        public static Image GetIcon5()
        {
            EnsureImageList();
            return _m_imageList.Images[5];
        }
    }
}
