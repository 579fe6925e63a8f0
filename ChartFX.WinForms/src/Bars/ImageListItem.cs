using System.Drawing;

namespace ChartFX.WinForms.Internal.UI
{
    /// <summary>
    /// One cell of an ImageStrip: an image (or an index into the strip's image) with an optional
    /// caption.
    /// </summary>
    public class ImageListItem
    {
        private readonly Image image;
        private readonly bool showText;
        private readonly int imageIndex;
        private string text;
        private string key;

        public ImageListItem(Image image, bool showText, int imageIndex)
        {
            this.image = image;
            this.showText = showText;
            this.imageIndex = imageIndex;
        }

        public Image Image
        {
            get { return image; }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
        }

        public bool ShowText
        {
            get { return showText; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>What the item stands for (for example a palette name).</summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
    }
}
