using System.Drawing;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// The area gallery: each series is drawn as the region between its values and its base
	/// (the axis origin, or the series below when stacked), outlined along the values.
	/// </summary>
	public sealed class Area : IGalleryType
	{
		public Area()
		{
		}

		int IGalleryType.GetNumSeries(int gallery)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallery)
		{
			return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Stacked | GalleryProp.Horz |
				GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.ClipStraight;
		}

		object IGalleryType.GetAttr(int gallery, GalleryAttribute attribute, object value, PaintMarkBase painter)
		{
			return null;
		}

		void IGalleryType.Paint(PaintMarkBase painter, AttributesBase[] attributes, LogicalItem[][] items)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
				painter.EnumerateSegments(items[0], attributes[0], Line.PaintYValueSegments, SeriesPainter.BreakOnForce);
			else
				painter.EnumerateSegments(items[0], attributes[0], PaintAreaSegment, SeriesPainter.BreakOnForce);
		}

		/// <summary>
		/// Fills the polygon that runs along the values from start to end and back along the base.
		/// </summary>
		private static void PaintAreaSegment(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] items, int start, int end)
		{
			int count = end - start + 1;
			if (count < 1)
				return;
			Point[] points = new Point[count * 2];
			for (int i = start, k = 0; i <= end; i++, k++)
			{
				points[k] = new Point(items[i].xValuePixel, items[i].yValuePixel);
				points[count * 2 - 1 - k] = new Point(items[i].xValuePixel, items[i].yFromValuePixel);
			}
			painter.m_gx.PaintPolygon(painter.GetFillBrush(attributes), null, points);
			PaintBorder(painter, attributes, items, start, end, painter.GetBorderPen(attributes));
		}

		/// <summary>
		/// Draws the outline of an area along its values (the top edge).
		/// </summary>
		internal static void PaintBorder(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] items, int start, int end, Pen pen)
		{
			if (pen == null || end <= start)
				return;
			Point[] points = new Point[end - start + 1];
			for (int i = start, k = 0; i <= end; i++, k++)
				points[k] = new Point(items[i].xValuePixel, items[i].yValuePixel);
			painter.m_gx.DrawPolyLine(pen, points);
		}

		/// <summary>
		/// The front and back depth of an area's ribbon, the front first as the view shows it.
		/// </summary>
		internal static void GetDepthRange(IEngine3D engine, ref LogicalItem item, out int zFrom, out int zTo)
		{
			zFrom = item.zPixel;
			zTo = zFrom + item.slotDepth;
			Point3D normal;
			if (!engine.IsVisible(0, 0, -100, out normal))
			{
				int t = zFrom;
				zFrom = zTo;
				zTo = t;
			}
		}

		/// <summary>
		/// Paints the two end faces of a 3D area segment: at x0 from y0 down to yFrom0 and at x1
		/// from y1 down to yFrom1, through the depth of the segment.
		/// </summary>
		internal static void PaintSides(PaintMarkBase painter, LogicalItem[] items, int start, int end, int x0, int y0, int yFrom0, int x1, int y1, int yFrom1)
		{
			int zFrom, zTo;
			GetDepthRange(painter.m_engine3D, ref items[start], out zFrom, out zTo);
			Brush top, lateral;
			Pen topPen, lateralPen;
			painter.m_engine3D.GetShadowGDIObjects(out top, out lateral, out topPen, out lateralPen);
			Point3D[] face = new Point3D[4];
			face[0] = new Point3D(x0, y0, zFrom);
			face[1] = new Point3D(x0, y0, zTo);
			face[2] = new Point3D(x0, yFrom0, zTo);
			face[3] = new Point3D(x0, yFrom0, zFrom);
			painter.m_engine3D.Plane(painter.m_gx, face, 4, false, lateral, lateralPen);
			face[0] = new Point3D(x1, y1, zFrom);
			face[1] = new Point3D(x1, y1, zTo);
			face[2] = new Point3D(x1, yFrom1, zTo);
			face[3] = new Point3D(x1, yFrom1, zFrom);
			painter.m_engine3D.Plane(painter.m_gx, face, 4, false, lateral, lateralPen);
		}

		/// <summary>
		/// Draws the top edge of a 3D area segment along its values at depth z.
		/// </summary>
		internal static void PaintBorder(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] items, int start, int end, Pen pen, int z)
		{
			if (pen == null || end <= start)
				return;
			Point[] points = new Point[end - start + 1];
			for (int i = start, k = 0; i <= end; i++, k++)
			{
				Point3D p = new Point3D(items[i].xValuePixel, items[i].yValuePixel, z);
				points[k] = painter.m_engine3D.Project(ref p);
			}
			painter.m_gx.DrawPolyLine(pen, points);
		}

		/// <summary>
		/// Paints the bottom face of a 3D area segment, from x0 to x1 along its base.
		/// </summary>
		internal static void PaintBottom(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] items, int start, int end, int x0, int x1)
		{
			int zFrom, zTo;
			GetDepthRange(painter.m_engine3D, ref items[start], out zFrom, out zTo);
			Brush top, lateral;
			Pen topPen, lateralPen;
			painter.m_engine3D.GetShadowGDIObjects(out top, out lateral, out topPen, out lateralPen);
			int y0 = items[start].yFromValuePixel;
			int y1 = items[end].yFromValuePixel;
			Point3D[] face = new Point3D[4];
			face[0] = new Point3D(x0, y0, zFrom);
			face[1] = new Point3D(x1, y1, zFrom);
			face[2] = new Point3D(x1, y1, zTo);
			face[3] = new Point3D(x0, y0, zTo);
			painter.m_engine3D.Plane(painter.m_gx, face, 4, false, top, topPen);
		}

		public override string ToString()
		{
			return "Area";
		}
	}
}
