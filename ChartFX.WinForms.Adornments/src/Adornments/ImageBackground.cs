/*
 * Fills a background area with one image placed as its Mode says, and keeps Image and Mode in a
 * property manager that tracks which of them were set or changed for saving, restoring and
 * resetting. Setting either property, once a host is attached through IAdornment.Host, tells the
 * host the adornment is dirty. The host-driven Draw first paints the host's back colour under
 * every mode except Stretch, inside the clipping path when there is one, then draws the image
 * cropped to the area. Save writes a property only when the manager says it should; Load resets a
 * property the reader lacks unless the reader keeps old values.
 */
namespace ChartFX.WinForms.Adornments
{
	using SysaVo.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using ChartFX.WinForms.Adornments.Internal;

	/// <summary>
	/// A background made of an image, placed in the area as its ImageMode says. Where the image
	/// leaves the area uncovered, the host's back colour shows.
	/// </summary>
	public class ImageBackground : IPropertyManagerContainer, IAdornment, IBackgroundAdornment, IPersistable
	{
		// Opacity of a watermark image.
		private const float WatermarkAlpha = 0.3f;

		/// <summary>
		/// Index 0 is Image and index 1 is Mode; the Set, ShouldSerialize and Reset calls below use
		/// these indexes.
		/// </summary>
		static readonly string[] propertyNames = new string[2] { "Image", "Mode" };

		IAdornmentHost host;
		Image image;
		ImageMode mode;
		PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);

		public ImageBackground()
		{
		}

		public ImageBackground(Image image)
		{
			this.image = image;
		}

		public override string ToString()
		{
			return "Image";
		}

		[NotifyParentProperty(true)]
		public Image Image
		{
			get { return image; }
			set
			{
				image = propertyManager.Set(value, 0);
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(ImageMode.Stretch)]
		public ImageMode Mode
		{
			get { return mode; }
			set
			{
				mode = propertyManager.Set(value, 1);
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		/// <summary>
		/// Draws image in r: stretched over it, at its own size from its top-left corner
		/// (Clipped), repeated (Tile), centred (Center) or centred and faded (Watermark); never
		/// outside r.
		/// </summary>
		internal static void DrawImage(IGraphicsEx gx, Image image, Rectangle r, ImageMode mode)
		{
			// Integer division centres the image. A 40x30 image in a 100x50 area at (10,20) starts
			// at (40,30). A larger image gets a start left of or above r, and DrawClipped crops
			// it.
			Point center = new Point(r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2);
			switch (mode)
			{
				case ImageMode.Stretch:
					gx.DrawImage(image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, null);
					break;
				case ImageMode.Clipped:
					DrawClipped(gx, image, r.Location, r, null);
					break;
				case ImageMode.Tile:
					// Rows and columns start at r's corner and step by the image size; the last
					// row and column stick out past r and are cut by DrawClipped.
					for (int y = r.Y; y < r.Bottom; y += image.Height)
						for (int x = r.X; x < r.Right; x += image.Width)
							DrawClipped(gx, image, new Point(x, y), r, null);
					break;
				case ImageMode.Center:
					DrawClipped(gx, image, center, r, null);
					break;
				case ImageMode.Watermark:
					// A default ColorMatrix is the identity, so only alpha changes: every pixel
					// keeps its colour at 0.3 times its own opacity.
					ColorMatrix matrix = new ColorMatrix();
					matrix.Matrix33 = WatermarkAlpha;
					ImageAttributes attributes = new ImageAttributes();
					attributes.SetColorMatrix(matrix);
					DrawClipped(gx, image, center, r, attributes);
					attributes.Dispose();
					break;
			}
		}

		private static void DrawClipped(IGraphicsEx gx, Image image, Point at, Rectangle r, ImageAttributes attributes)
		{
			// Only the part of the image that lies inside r is drawn. The source offset skips what
			// falls before r: with at.X = -10 and r.X = 0, drawing starts at image column 10.
			Rectangle target = Rectangle.Intersect(new Rectangle(at, image.Size), r);
			if (target.Width <= 0 || target.Height <= 0)
				return;
			gx.DrawImage(image, target, target.X - at.X, target.Y - at.Y, target.Width, target.Height, GraphicsUnit.Pixel, attributes);
		}

		// IAdornment
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			// With no image nothing is painted, not even the back colour.
			if (image == null)
				return AdornmentFlags.None;
			// Modes that may leave part of the area uncovered get the back colour under them.
			if (mode != ImageMode.Stretch)
			{
				Brush brush = new SolidBrush(info.clrBack);
				if (paintInfo.clippingPath != null)
					gx.PaintPath(brush, null, paintInfo.clippingPath);
				else
					gx.PaintRectangle(brush, null, r);
				brush.Dispose();
			}
			DrawImage(gx, image, r, mode);
			return AdornmentFlags.Paint;
		}

		/// <summary>
		/// This overload draws the image without the back-colour fill.
		/// </summary>
		void IAdornment.Draw(IGraphicsEx gx, Rectangle r, Color clrExternal)
		{
			if (image != null)
				DrawImage(gx, image, r, mode);
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r, ref Rectangle rBack, int nParam)
		{
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int offsetX, out int offsetY)
		{ offsetX = 0; offsetY = 0; }

		AdornmentFlags IAdornment.Flags
		{ get { return AdornmentFlags.None; } }

		Color IAdornment.Color
		{
			// The adornment's colour is the host's background colour. It reads Color.Empty and
			// ignores sets while no host is attached.
			get { return host != null ? host.GetElementColor(AdornmentElementColor.Background) : Color.Empty; }
			set
			{
				if (host != null)
					host.SetBackColor(value);
			}
		}

		IAdornmentHost IAdornment.Host
		{ get { return host; } set { host = value; } }

		public void Dispose()
		{ }

		// Property manager
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
		  bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
		  bool reverseOperations)
		{ propertyManager.RestoreFromState(savedPropertyManagers, level, index); }

		void IPropertyManagerContainer.ResetDirty()
		{ propertyManager.ResetDirty(); }

		void IPropertyManagerContainer.MakeSetDirty()
		{ propertyManager.MakeSetDirty(); }

		// Persistence
		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Image", image);
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.WriteEnum("Mode", (ulong)mode, typeof(ImageMode));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// Unless the reader keeps old values, a property missing from it goes back to its
			// default.
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 0))
			{
				// Starts from the current image because Read takes it by ref.
				Image loaded = image;
				found = reader.Read("Image", ref loaded);
				if (found)
					image = propertyManager.Set(loaded, 0);
			}
			if (resetMissing && !found)
				image = propertyManager.Reset(0, (Image)null);

			found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				ImageMode loadedMode = (ImageMode)reader.ReadEnum("Mode", typeof(ImageMode), out found);
				if (found)
					mode = propertyManager.Set(loadedMode, 1);
			}
			if (resetMissing && !found)
				mode = propertyManager.Reset(1, ImageMode.Stretch);
		}
	}
}
