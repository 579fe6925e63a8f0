/*
 * Maps the low five bits of a StyleCode to a rectangle, which is cut from either a base bitmap or
 * an overlay bitmap. ReadRegions loads the rectangle table, and ApplyImageSet places a stock set's
 * rectangles from slot 15 onward and changes the overlay. GetPart resolves a code to its rectangle
 * and bitmap. RenderElement copies a slot's pixels into a new bitmap, optionally tiled. After the
 * first render, a per-slot bitmap array replaces the base/overlay choice. A strip made without
 * arguments has no table and reports IsEmpty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace ChartFX.WinForms.Adornments
{
    [DefaultMember("Item")]
    internal sealed class ImageStrip
    {
        private Rectangle[] regions;
        /// <summary>
        /// Stays null until the first RenderElement call. Once it is set, GetPart uses it instead
        /// of the Variant9 bit.
        /// </summary>
        private Bitmap[] images;
        private Bitmap baseBitmap;
        /// <summary>
        /// Starts out the same as the base bitmap; ApplyImageSet replaces it with the stock border
        /// or mask bitmap.
        /// </summary>
        private Bitmap overlayBitmap;

        private ImageStrip(Rectangle[] regions, Bitmap bitmap)
        {
            this.regions = regions;
            baseBitmap = overlayBitmap = bitmap;
        }

        public ImageStrip()
        {
        }

        /// <summary>
        /// The table is cloned, so rendering into this strip's slots never changes the other
        /// strip's regions.
        /// </summary>
        public ImageStrip(ImageStrip source, Bitmap bitmap) : this((Rectangle[])source.regions.Clone(), bitmap)
        {
        }

        /// <summary>
        /// Data layout: a slot count, where -1 means none and returns null, then a group count,
        /// then for each group a start slot followed by x, y, width and height. Slots skipped
        /// before a start are empty. Example: count 4, groups 2, starts 1 and 3 give slots empty,
        /// rect, empty, rect. A start below the current slot is ignored, and the rectangle goes
        /// into the next slot.
        /// </summary>
        public static Rectangle[] ReadRegions(IBorderStyleSource source)
        {
            int num = source.GetLevel();
            if (num == -1)
            {
                return null;
            }
            Rectangle[] rectangleArray = new Rectangle[num];
            int groups = source.GetLevel();
            int index = 0;
            int group = 0;
            while (group < groups)
            {
                int start = source.GetLevel();
                while (index < start)
                {
                    rectangleArray[index] = Rectangle.Empty;
                    index++;
                }
                int x = source.GetLevel();
                int y = source.GetLevel();
                int width = source.GetLevel();
                int height = source.GetLevel();
                rectangleArray[index++] = new Rectangle(x, y, width, height);
                group++;
            }
            return rectangleArray;
        }

        public static ImageStrip Load(IBorderStyleSource source, Bitmap bitmap)
        {
            Rectangle[] regions = ReadRegions(source);
            if (regions == null)
            {
                return null;
            }
            return new ImageStrip(regions, bitmap);
        }

        public bool IsEmpty()
        {
            if (this.regions != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a 23-slot table with this strip's regions from slot 0 and the stock regions from
        /// slot 15. More than 15 own regions are overwritten from slot 15. The base bitmap is kept,
        /// and only the overlay changes.
        /// </summary>
        public void ApplyImageSet(BorderImageSet imageSet, bool useMask)
        {
            Rectangle[] destinationArray = new Rectangle[23];
            Array.Copy(this.regions, 0, destinationArray, 0, this.regions.Length);
            Array.Copy(imageSet.Regions, 0, destinationArray, 15, imageSet.Regions.Length);
            this.overlayBitmap = useMask ? imageSet.MaskBitmap : imageSet.BorderBitmap;
            this.regions = destinationArray;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ImagePart GetPart(StyleCode code)
        {
            // The slot is the code's low five bits, so a code value of 37 maps to slot 5. An
            // unknown slot gives an empty part with a null image.
            int index = (int)code & 31;
            if (this.regions == null || index >= this.regions.Length)
            {
                return new ImagePart(Rectangle.Empty, null);
            }
            Bitmap bitmap;
            if (this.images != null)
            {
                bitmap = this.images[index];
            }
            else if ((code & StyleCode.Variant9) != 0)
            {
                bitmap = this.overlayBitmap;
            }
            else
            {
                bitmap = this.baseBitmap;
            }
            return new ImagePart(this.regions[index], bitmap);
        }

        /// <summary>
        /// Copies the area tile by tile along one axis until the offset reaches the target's size.
        /// RenderElement sizes the target as a whole number of tiles, so no tile crosses the edge.
        /// </summary>
        private void CopyPixels(Bitmap source, Rectangle area, Bitmap target, bool horizontal)
        {
            int width = area.Width;
            int height = area.Height;
            int x = area.X;
            int y = area.Y;
            int offsetX = 0;
            int offsetY = 0;
            while (true)
            {
                for (int column = 0; column < width; column++)
                {
                    for (int row = 0; row < height; row++)
                    {
                        Color pixel = source.GetPixel(column + x, row + y);
                        target.SetPixel(offsetX + column, offsetY + row, pixel);
                    }
                }
                if (horizontal)
                {
                    offsetX += width;
                    if (offsetX >= target.Width)
                    {
                        return;
                    }
                }
                else
                {
                    offsetY += height;
                    if (offsetY >= target.Height)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when there is nothing to render. It returns false only when stretching is
        /// asked for a code that has neither Variant8 nor Variant4.
        /// </summary>
        public bool RenderElement(StyleCode code, bool stretch)
        {
            ImagePart part = this.GetPart(code);
            if (part.Image == null)
            {
                return true;
            }
            Size size = part.Region.Size;
            Size tile = size;
            if (stretch)
            {
                int extent = 200;
                if ((code & StyleCode.Variant8) != 0)
                {
                    // Grows the length to the next whole tile past 200. A 30-pixel tile gives 200
                    // + 30 - 20 = 210, which is seven tiles; a 40-pixel tile gives 240.
                    size.Width = extent + tile.Width - extent % tile.Width;
                }
                else if ((code & StyleCode.Variant4) != 0)
                {
                    size.Height = extent + tile.Height - extent % tile.Height;
                }
                else
                {
                    return false;
                }
            }
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            this.CopyPixels(part.Image, part.Region, bitmap, (code & StyleCode.Variant8) != 0);
            // The first render fills every slot with the bitmap it used before: slots 15 to 22 get
            // the overlay and the others get the base.
            if (this.images == null)
            {
                this.images = new Bitmap[this.regions.Length];
                for (int index = 0; index < this.regions.Length; index++)
                {
                    if (index < 15 || index > 22)
                    {
                        this.images[index] = this.baseBitmap;
                    }
                    else
                    {
                        this.images[index] = this.overlayBitmap;
                    }
                }
            }
            int slot = (int)code & 31;
            // The slot now covers the whole new bitmap from its origin.
            this.regions[slot] = new Rectangle(0, 0, size.Width, size.Height);
            this.images[slot] = bitmap;
            return true;
        }
    }
}
