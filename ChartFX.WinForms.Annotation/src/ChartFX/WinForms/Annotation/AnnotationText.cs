using System;
using System.Drawing;
using System.Windows.Forms;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// A text in a box: the box is filled and framed like a rectangle, the text is written in the
	/// border colour, centred and wrapped in it.
	/// </summary>
	public class AnnotationText : AnnotationObject {
		private string text = String.Empty;
		private Font font;

		public string Text {
			get { return text; }
			set {
				text = value == null ? String.Empty : value;
				RefreshAll();
			}
		}

		/// <summary>
		/// The font of the text; until set the chart's default font.
		/// </summary>
		public Font Font {
			get {
				if (font != null)
					return font;
				return (Annotations != null && Annotations.Container != null) ? Annotations.Container.DefaultFont() : Control.DefaultFont;
			}
			set {
				font = value;
				RefreshAll();
			}
		}

		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			r = ResolveBounds(r);
			PaintFrame(gx, brush, pen, r);
			if (text.Length == 0)
				return;
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			SolidBrush textBrush = new SolidBrush(pen.Color);
			gx.DrawString(text, Font, textBrush, (RectangleF)r, format);
			textBrush.Dispose();
			format.Dispose();
		}

		/// <summary>
		/// The box behind the text.
		/// </summary>
		internal virtual void PaintFrame(IGraphicsEx gx, Brush brush, Pen pen, Rectangle r) {
			gx.PaintRectangle(brush, pen, r.X, r.Y, r.Width, r.Height);
		}

		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer) {
			base.Save(writer);
			writer.Write("Text", text);
			writer.Write("Font", font);
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader) {
			base.Load(reader);
			reader.Read("Text", ref text);
			reader.Read("Font", ref font);
		}
	}
}
