namespace ChartFX.WinForms.Internal.Galleries
{
    using System.Drawing;

    public class GalleryCategory
    {
        private string       name;
        private GalleryItem[] gallery;
        private Bitmap       image;

        /// <summary>
        /// Leaves the name, items and image null until their setters run, so readers must allow for
        /// null.
        /// </summary>
        public GalleryCategory() { }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public GalleryItem[] GalleryItems
        {
            get { return this.gallery; }
            // Stores the caller's array reference itself, so later changes to that array show
            // through GalleryItems.
            set { this.gallery = value; }
        }

        public Bitmap Image
        {
            get { return this.image; }
            set { this.image = value; }
        }
    }
}
