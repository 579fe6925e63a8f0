/*
 * Holds one image and how it is laid out in the annotation's rectangle. Setting the image or the
 * layout through the properties repaints the chart. Painting fits the image into the resolved
 * bounds and then draws the border over it. Saving writes the image and the layout after the base
 * data, and loading reads them back in the same order.
 */
using System;
using System.IO;
using System.Drawing;

using ChartFX.WinForms.Adornments;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// A picture placed in the rectangle as its Mode says (ImageMode, as a background image).
	/// </summary>
	public sealed class AnnotationPicture : AnnotationObject {
		private Image picture;
		private ImageMode mode;

		public Image Picture {
			get { return picture; }
			set {
				picture = value;
				RefreshAll();
			}
		}

		public ImageMode Mode {
			get { return mode; }
			set {
				mode = value;
				RefreshAll();
			}
		}

		public void LoadPicture(Stream stream) {
			// This goes through the Picture setter, so the chart repaints once the stream is
			// decoded.
			Picture = Image.FromStream(stream);
		}

		/// <summary>
		/// Gives the annotation the size of its picture, keeping its top-left corner.
		/// </summary>
		public void SizeToFit() {
			// With no picture the bounds are left as they are.
			if (picture != null)
				Bounds = new Rectangle(Bounds.Location, picture.Size);
		}

		public void Refresh() {
			RefreshAll();
		}

		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			r = ResolveBounds(r);
			if (picture != null)
				ImageBackground.DrawImage(gx, picture, r, mode);
			// The border is painted with a null brush so that it does not cover the image, and it
			// is drawn even when there is no picture.
			gx.PaintRectangle(null, pen, r.X, r.Y, r.Width, r.Height);
		}

		public override void Dispose() {
			if (picture != null) {
				picture.Dispose();
				// The field is cleared, so a second Dispose does nothing and later paints skip the
				// image.
				picture = null;
			}
		}

		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer) {
			base.Save(writer);
			writer.Write("Picture", picture);
			writer.WriteEnum("Mode", (ulong)mode, typeof(ImageMode));
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader) {
			base.Load(reader);
			bool read;
			// This reads straight into the field, bypassing the setter, so no repaint is requested
			// here.
			reader.Read("Picture", ref picture);
			mode = (ImageMode)reader.ReadEnum("Mode", typeof(ImageMode), out read);
		}
	}
}
