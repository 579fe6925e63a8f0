/*
 * Paints series markers and point labels and hit-tests them, covering both 2D and projected 3D
 * positions. PaintHitTestedMarkers walks each series' end-marker-terminated item array, resolves
 * per-point attributes, and decides whether to draw a marker or only hit-test its location, then
 * places the label. Label placement combines GetLabelOffset and GetLabelAlignments. Text comes
 * from GetPointLabelText, which can be overridden through the point-label event. The label is then
 * either handed to the label organizer or drawn directly. EnumerateLogicalItems feeds a painter
 * delegate, optionally merging items that share an x pixel into one vertical span.
 */
using ChartFX.WinForms.Internal;
using System;
using System.Drawing;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		private void PaintHitTestedMarkers(AttributesBase[] seriesAttributesList, LogicalItem[][] itemsList)
		{
			int firstSeries = seriesAttributesList[0].seriesIndex;
			SeriesAttributes seriesAttributes = chartModel.GetSeries(firstSeries);
			int seriesCount = seriesAttributes.ResolveSeriesCount();
			for (int series = 0; series < itemsList.Length; series++)
			{
				// Only series whose absolute index is a multiple of the resolved series count are
				// processed. For example, with firstSeries 2 and seriesCount 2, list entry 0
				// (series 2) runs and entry 1 (series 3) is skipped.
				if ((firstSeries + series) % seriesCount != 0)
				{
					continue;
				}
				LogicalItem[] items = itemsList[series];
				if (items == null)
				{
					continue;
				}
				// Item arrays are terminated by an end-marker entry rather than by their length.
				for (int i = 0; !items[i].IsEndMarker; i++)
				{
					// Items with either bit of mask 5 set in their flags are skipped entirely, so
					// they get no marker and no label.
					if (((ushort)items[i].flags & 5) != 0)
					{
						continue;
					}
					int pointIndex = items[i].pointIndex;
					AttributesBase attributesBase = ResolvePointAttributes(seriesAttributesList[series], pointIndex, false);
					// The resolved attributes object may carry another point's index, so it is
					// re-stamped before being used for painting and hit-testing.
					if (attributesBase.pointIndex != pointIndex)
					{
						attributesBase.pointIndex = pointIndex;
					}
					bool showMarker;
					// The marker is hidden in three cases: 3D galleries that need a pen, galleries
					// without marker support or with shape None, and galleries flagged to hide
					// markers.
					if (IsFlag(AttributesFlags.Show3D) && (attributesBase.typeProp & GalleryProp.NeedPen) != 0)
					{
						showMarker = false;
					}
					else if ((attributesBase.typeProp & GalleryProp.Marker) == 0 || attributesBase.markerShape == MarkerShape.None)
					{
						showMarker = false;
					}
					else
					{
						showMarker = (attributesBase.typeProp & GalleryProp.HideMarkersOnChart) == 0;
					}
					if (showMarker)
					{
						Point markerPoint = PaintMarkerForItem(ref items[i], attributesBase);
						// A hit ends the scan of this series only, and the hit item's label is not
						// painted. The outer loop moves on to the next series.
						if (HitTestMarker(seriesAttributesList[series], pointIndex, markerPoint, false))
						{
							break;
						}
					}
					else if (m_hitTesting)
					{
						Point markerPoint = GetMarkerScreenPoint(ref items[i], attributesBase);
						// When no marker is drawn, a point counts as near only if it lies strictly
						// within 5 pixels of the hit-test point.
						bool isNear = GeometryHelper.GetDistance(m_hitTestPoint, markerPoint) < 5.0;
						if (HitTestMarker(seriesAttributesList[series], pointIndex, markerPoint, isNear))
						{
							break;
						}
					}
					PaintPointLabelForItem(ref items[i], attributesBase);
				}
			}
		}

		private Point GetMarkerScreenPoint(ref LogicalItem item, AttributesBase attributes)
		{
			Point result = item.GetMarkerLocation(attributes.IsFlag(AttributesFlags.Horizontal));
			if (attributes.IsFlag(AttributesFlags.Show3D))
			{
				int z = item.zPixel;
				Point3D visiblePoint;
				// When the 3D engine reports this test point as visible, the slot depth is added
				// to the item's z before projection.
				if (m_engine3D.IsVisible(0, 0, 100, out visiblePoint))
				{
					z += item.slotDepth;
				}
				Point3D point3D = default(Point3D);
				point3D.x = result.X;
				point3D.y = result.Y;
				point3D.z = z;
				result = m_engine3D.Project(ref point3D);
			}
			return result;
		}

		private Point PaintMarkerForItem(ref LogicalItem item, AttributesBase attributes)
		{
			// Returns Point.Empty without painting when the marker shape is None.
			if (attributes.markerShape == MarkerShape.None)
			{
				return Point.Empty;
			}
			Point point = GetMarkerScreenPoint(ref item, attributes);
			PaintPointMarkerAtLocation(attributes, point);
			return point;
		}

		public override void PaintPointMarkerAtLocation(AttributesBase attributes, Point location)
		{
			// In measure-only mode the shape stays Rect instead of being resolved from the series
			// and fill mode.
			MarkerShape markerShape = MarkerShape.Rect;
			if (!m_measureOnly)
			{
				markerShape = ResolveMarkerShape(attributes.seriesIndex, attributes.markerShape, attributes.fillMode);
			}
			// A Raised border effect passes a white pen as the second pen and otherwise reuses the
			// marker pen.
			DrawMarker(m_gx, location.X, location.Y, (int)attributes.markerSize, markerShape, GetMarkerBrush(attributes), GetMarkerPen(attributes), attributes.borderEffect == BorderEffect.Raised ? Pens.White : GetMarkerPen(attributes), IsStyle(ChartStyles.Monochrome), attributes.markerFont, attributes.image, attributes.color);
		}

		private void PaintPointLabelForItem(ref LogicalItem item, AttributesBase attributes)
		{
			if (m_hitTesting)
			{
				return;
			}
			if (!attributes.pointLabels.visible)
			{
				return;
			}
			// A point counts as negative when its value lies below its from-value. This flips the
			// label offset and alignment.
			bool negative = item.yValue < item.yFromValue;
			bool autoArrange = false;
			if (m_labelOrganizer != null)
			{
				autoArrange = m_labelOrganizer.AutoArrange;
			}
			Point offset = GetLabelOffset(attributes, negative, m_scaleInfo.m_ySign, autoArrange);
			StringAlignment alignment;
			StringAlignment lineAlignment;
			GetLabelAlignments(attributes, negative, out alignment, out lineAlignment);
			Point location = item.GetMarkerLocation(attributes.IsFlag(AttributesFlags.Horizontal));
			// For non-connected galleries that use initial values, a fully centered label sits
			// midway between the value pixel and the projected from-value pixel. For example, a
			// value at y 40 and a projected from-value at y 100 put the label at y 70.
			if ((attributes.typeProp & GalleryProp.Connected) == 0 && (attributes.typeProp & GalleryProp.UseIniValues) != 0 && attributes.pointLabels.alignment == StringAlignment.Center && attributes.pointLabels.lineAlignment == StringAlignment.Center)
			{
				Point3D fromPoint = default(Point3D);
				if (m_scaleInfo.m_horizontalChart)
				{
					fromPoint.x = item.yFromValuePixel;
					fromPoint.y = location.Y;
				}
				else
				{
					fromPoint.x = location.X;
					fromPoint.y = item.yFromValuePixel;
				}
				fromPoint.z = item.zPixel;
				Point projected = m_engine3D.Project(ref fromPoint);
				if (m_scaleInfo.m_horizontalChart)
				{
					location.X = (location.X + projected.X) / 2;
				}
				else
				{
					location.Y = (location.Y + projected.Y) / 2;
				}
			}
			else if (IsFlag(AttributesFlags.Show3D))
			{
				Point3D point3D = new Point3D(location.X, location.Y, item.zPixel);
				location = m_engine3D.Project(ref point3D);
			}
			// The offset is added after projection, so it is always in screen pixels.
			location.Y += offset.Y;
			location.X += offset.X;
			string text = GetPointLabelText(attributes, item.pointIndex);
			if (text != null)
			{
				PaintPointLabelAtLocation(attributes, alignment, lineAlignment, text, location);
			}
		}

		public override void PaintPointLabelAtLocation(AttributesBase attributes, StringAlignment alignment, StringAlignment lineAlignment, string text, Point location)
		{
			// With an organizer present, the label is queued for later arrangement and nothing is
			// drawn here.
			if (m_labelOrganizer != null)
			{
				m_labelOrganizer.AddLabel(text, location, attributes, alignment, lineAlignment);
				return;
			}
			// The graphics object's CurrentObject is cleared while the label draws and restored
			// afterwards.
			object currentObject = m_gx.CurrentObject;
			m_gx.CurrentObject = null;
			Color textColor = IsStyle(ChartStyles.Monochrome) ? Color.Black : attributes.pointLabels.textColor;
			DrawText drawText = new DrawText(textColor, alignment, lineAlignment, DrawTextStyles.None, attributes.pointLabels.angle);
			if (!attributes.pointLabels.backColor.IsEmpty || !attributes.pointLabels.borderColor.IsEmpty)
			{
				Rectangle bounds;
				Point[] polygon = drawText.GetTextBounds(m_gx, attributes.pointLabels.font, text, location, out bounds);
				Brush back = attributes.pointLabels.backColor.IsEmpty ? null : new SolidBrush(attributes.pointLabels.backColor);
				// The border width is clamped to at least 1.
				Pen border = attributes.pointLabels.borderColor.IsEmpty ? null : new Pen(attributes.pointLabels.borderColor, Math.Max((short)1, attributes.pointLabels.borderWidth));
				// When GetTextBounds returns no polygon, the bounding rectangle is filled instead.
				if (polygon == null)
				{
					m_gx.PaintRectangle(back, border, bounds);
				}
				else
				{
					m_gx.PaintPolygon(back, border, polygon);
				}
				if (back != null)
					back.Dispose();
				if (border != null)
					border.Dispose();
			}
			drawText.DrawString(m_gx, attributes.pointLabels.font, text, location);
			drawText.Dispose();
			m_gx.CurrentObject = currentObject;
		}

		private string GetPointLabelText(AttributesBase attributes, int pointIndex)
		{
			string str;
			if (attributes.pointLabels.format != null)
			{
				str = chartModel.ExpandTooltip(attributes.pointLabels.format, HitType.Point, attributes.seriesIndex, pointIndex, ExpandMacroStyles.None);
			}
			else
			{
				// Without a format string, the raw value is divided by the ScaleUnit of the scale
				// containing it. For example, 2500 with a unit of 1000 formats as 2.5.
				double value = m_scaleInfo.m_data.Y[attributes.seriesIndex, pointIndex];
				value /= attributes.axisY.FindScaleByValue(value).ScaleUnit;
				str = attributes.axisY.GetEffectiveFormat().FormatNumber(value);
			}
			// The event may replace the text or return null. A null result makes the caller skip
			// the label.
			return GetPointLabelFromEvent(attributes.axisY, str, attributes.seriesIndex, pointIndex);
		}

		/// <summary>
		/// Each rule flips Near and Far in turn: an inverted axis flips both alignments, and
		/// stacking flips the line alignment again. For negative points, a vertical chart with
		/// angle 0 flips the line alignment, while a horizontal chart with angle 0 flips the
		/// alignment.
		/// </summary>
		internal static void GetLabelAlignments(AttributesBase attributes, bool negative, out StringAlignment alignment, out StringAlignment lineAlignment)
		{
			alignment = attributes.pointLabels.alignment;
			lineAlignment = attributes.pointLabels.lineAlignment;
			if (attributes.axisY.Inverted)
			{
				alignment = FlipAlignment(alignment);
				lineAlignment = FlipAlignment(lineAlignment);
			}
			if (attributes.stacked != 0)
			{
				lineAlignment = FlipAlignment(lineAlignment);
			}
			if (!negative)
			{
				return;
			}
			if (attributes.IsFlag(AttributesFlags.Horizontal) != (attributes.pointLabels.angle == 0))
			{
				lineAlignment = FlipAlignment(lineAlignment);
			}
			else
			{
				alignment = FlipAlignment(alignment);
			}
		}

		/// <summary>
		/// Center is returned unchanged.
		/// </summary>
		private static StringAlignment FlipAlignment(StringAlignment alignment)
		{
			if (alignment == StringAlignment.Near)
			{
				return StringAlignment.Far;
			}
			if (alignment == StringAlignment.Far)
			{
				return StringAlignment.Near;
			}
			return alignment;
		}

		/// <summary>
		/// Pushes the label clear of a visible marker unless labels are auto-arranged or vertically
		/// centered. For example, with markerSize 4, ySign -1 and angle 0, y is -5. It becomes 5
		/// when the line alignment is Near for a positive point or Far for a negative one. With
		/// angle 90, x is -(size+1) and y truncates to 0.
		/// </summary>
		internal static Point GetLabelOffset(AttributesBase attributes, bool negative, int ySign, bool autoArrange)
		{
			if (attributes.axisY.Inverted)
			{
				ySign = -ySign;
			}
			int x = 0;
			int y = 0;
			if (!autoArrange && (attributes.typeProp & GalleryProp.Marker) != 0 && attributes.markerShape != MarkerShape.None && attributes.pointLabels.lineAlignment != StringAlignment.Center)
			{
				if (attributes.pointLabels.angle != 0)
				{
					double radians = GeometryHelper.ToRadians(attributes.pointLabels.angle);
					y = (int)(0.0 - Math.Cos(radians) * (double)(attributes.markerSize + 1));
					x = (int)(0.0 - Math.Sin(radians) * (double)(attributes.markerSize + 1));
				}
				else
				{
					x = 0;
					y = ySign * (attributes.markerSize + 1);
				}
				if (attributes.pointLabels.lineAlignment == (negative ? StringAlignment.Far : StringAlignment.Near))
				{
					x = -x;
					y = -y;
				}
			}
			x += attributes.pointLabels.offset.X;
			// The user's Y offset is subtracted, so a positive value moves the label up on screen.
			y -= attributes.pointLabels.offset.Y;
			if (attributes.IsFlag(AttributesFlags.Horizontal))
			{
				// For horizontal series both components are passed by reference to
				// BorderColors.Swap.
				BorderColors.Swap(ref x, ref y);
			}
			return new Point(x, y);
		}

		public override string GetPointLabelFromEvent(Axis axis, string text, int seriesIndex, int pointIndex)
		{
			// Without the Notify style, no event is raised and the text passes through unchanged.
			if ((axis.Style & AxisStyles.Notify) == 0)
			{
				return text;
			}
			PointLabelEventArgs pointLabelEventArgs = new PointLabelEventArgs(text, seriesIndex, pointIndex, axis);
			chartModel.OnGetPointLabel(pointLabelEventArgs);
			if (pointLabelEventArgs.TextChanged)
			{
				text = pointLabelEventArgs.Text;
			}
			// A handled event suppresses the label by returning null, even if the text was
			// changed.
			if (pointLabelEventArgs.Handled)
			{
				return null;
			}
			return text;
		}

		public override void EnumerateLogicalItems(LogicalItem[] items, AttributesBase attributes, LogicalItemPainterDelegate painter)
		{
			if (ShouldCompressEqualXPixels())
			{
				EnumerateCompressedItems(items, attributes, painter);
			}
			else
			{
				EnumerateItemsPlain(items, attributes, painter);
			}
		}

		private void EnumerateItemsPlain(LogicalItem[] items, AttributesBase attributes, LogicalItemPainterDelegate painter)
		{
			for (int i = 0; !items[i].IsEndMarker; i++)
			{
				int pointIndex = items[i].pointIndex;
				AttributesBase attributesBase = GetPointAttributes(attributes, pointIndex);
				painter(this, attributesBase, ref items[i]);
				// Enumeration stops at the first point that HitTestPoint reports as hit.
				if (HitTestPoint(attributes.seriesIndex, pointIndex))
				{
					return;
				}
			}
		}

		/// <summary>
		/// Consecutive items that are not visually distinct are merged into one item. Its
		/// yValuePixel becomes the minimum and its yFromValuePixel the maximum of all their pixels.
		/// For example, (30,80) and (10,50) merge to (10,80). Each group is painted with the
		/// attributes of its last item.
		/// </summary>
		private void EnumerateCompressedItems(LogicalItem[] items, AttributesBase attributes, LogicalItemPainterDelegate painter)
		{
			if (items[0].IsEndMarker)
			{
				return;
			}
			LogicalItem unionLo = items[0];
			AttributesBase attr = GetPointAttributes(attributes, items[0].pointIndex);
			for (int i = 1; !items[i].IsEndMarker; i++)
			{
				AttributesBase previousAttr = attr;
				attr = GetPointAttributes(attributes, items[i].pointIndex);
				if (ArePointsVisuallyDistinct(previousAttr, attr, items, i - 1, i))
				{
					painter(this, previousAttr, ref unionLo);
					unionLo = items[i];
				}
				else
				{
					unionLo.yValuePixel = Math.Min(unionLo.yValuePixel, items[i].yValuePixel);
					unionLo.yValuePixel = Math.Min(unionLo.yValuePixel, items[i].yFromValuePixel);
					unionLo.yFromValuePixel = Math.Max(unionLo.yFromValuePixel, items[i].yFromValuePixel);
					unionLo.yFromValuePixel = Math.Max(unionLo.yFromValuePixel, items[i].yValuePixel);
				}
			}
			// The final group is flushed after the loop, since no later distinct item triggers it.
			painter(this, attr, ref unionLo);
		}

		public bool ArePointsVisuallyDistinct(AttributesBase previousAttributes, AttributesBase attributes, LogicalItem[] items, int previousIndex, int index)
		{
			// Items at different x pixels are always distinct. Items at the same x pixel are
			// distinct only when ShouldBreakSegment says so.
			if (items[previousIndex].xValuePixel != items[index].xValuePixel)
			{
				return true;
			}
			return ShouldBreakSegment(this, previousAttributes, attributes, items, previousIndex, index);
		}
	}
}
