/*
 * Draws the background parts of a chart's plot area: grid lines in the depth and width directions,
 * axis bands filled as walls and floors, centered text, and one z-axis label per visible series.
 * Each drawing loop walks the rectangles from EnumeratePaneRectangles. That method receives the
 * chart's panes only when the chart's horizontal setting matches the direction being drawn, and
 * null otherwise. Without Show3D, lines and walls go straight to m_gx. With Show3D, the engine
 * draws at a chosen z depth and adds a line or plane that runs back from z 0 to m_zMax. Colors
 * come from the chart model unless the monochrome style forces white.
 */
using ChartFX.WinForms.Internal;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter: PaintMarkBase
	{
		#region Helper methods

		public void DrawDepthGridLines(Pen pen, int coord, bool flag)
		{
			bool drawOnRight;

			// A negative m_x3DSig inverts flag. For example, flag true with m_x3DSig -1 puts the
			// depth line on the left edge.
			if (m_scaleInfo.m_x3DSig < 0)
				drawOnRight = !flag;
			else
				drawOnRight = flag;

			Collection<Pane> panes = m_scaleInfo.m_horizontalChart ? chartModel.Panes : null;

			foreach (Rectangle bounds in EnumeratePaneRectangles(panes, m_scaleInfo))
			{
				if (!IsFlag(AttributesFlags.Show3D))
				{
					m_gx.DrawLine(pen, bounds.Left, coord, bounds.Right, coord);
					continue;
				}

				int z;
				// With flag set, the line lies on the wall plane. Otherwise it takes the opposite
				// face: z 0, or m_zMax when the wall itself sits at 0.
				if (flag)
					z = m_scaleInfo.m_zWall;
				else if (m_scaleInfo.m_zWall != 0)
					z = 0;
				else
					z = m_scaleInfo.m_zMax;

				// The 3D line ends at Right - 1, while the 2D line above runs to Right.
				m_engine3D.DrawLine(m_gx, pen, bounds.Left, coord, z, bounds.Right - 1, coord, z);

				int x = drawOnRight ? bounds.Right - 1 : bounds.Left;
				// This connects z 0 to m_zMax at the chosen side edge of each pane.
				m_engine3D.DrawLine(m_gx, pen, x, coord, 0, x, coord, m_scaleInfo.m_zMax);
			}
		}

		public void DrawWidthGridLines(Pen pen, int coord, bool flag)
		{
			Collection<Pane> panes = m_scaleInfo.m_horizontalChart ? null : chartModel.Panes;

			foreach (Rectangle bounds in EnumeratePaneRectangles(panes, m_scaleInfo))
			{
				if (!IsFlag(AttributesFlags.Show3D))
				{
					m_gx.DrawLine(pen, coord, bounds.Top, coord, bounds.Bottom);
					continue;
				}

				int z;
				if (flag)
					z = m_scaleInfo.m_zWall;
				else if (m_scaleInfo.m_zWall != 0)
					z = 0;
				else
					z = m_scaleInfo.m_zMax;

				m_engine3D.DrawLine(m_gx, pen, coord, bounds.Bottom, z, coord, bounds.Top, z);

				bool drawOnBottom = flag;
				// Without a floor, the back line moves to the opposite edge, so flag true lands on
				// Top instead of Bottom.
				if (!m_scaleInfo.HasFloor)
					drawOnBottom = !flag;

				int y = drawOnBottom ? bounds.Bottom : bounds.Top;
				m_engine3D.DrawLine(m_gx, pen, coord, y, 0, coord, y, m_scaleInfo.m_zMax);
			}
		}

		public void DrawAxisBand(Brush brush, Color fillColor, double bandedMin, double bandedMax, Axis axis)
		{
			int plotAreaMin, plotAreaMax;
			double axisMin, axisMax;

			axis.GetRange(out axisMin, out axisMax);
			// Both ends are clamped into the axis range. For example, on a 0..100 axis a 120..150
			// band clamps to 100..100, and the equality test skips it.
			bandedMin = BorderColors.Clamp(bandedMin, axisMin, axisMax);
			bandedMax = BorderColors.Clamp(bandedMax, axisMin, axisMax);

			if (bandedMin == bandedMax)
				return;

			m_engine3D.SelectColor(m_gx, brush, fillColor, BorderEffect.None);
			// bandedMax is converted first, so plotAreaMin holds its pixel and plotAreaMax holds
			// bandedMin's pixel minus one.
			plotAreaMin = axis.ValueToPixel2(m_scaleInfo, bandedMax);
			plotAreaMax = axis.ValueToPixel2(m_scaleInfo, bandedMin) - 1;

			// On a matching orientation the pixels are x bounds for DrawFloorWalls; otherwise they
			// are y bounds for DrawDepthWalls.
			if (axis.IsOrientationMatch(m_scaleInfo))
				DrawFloorWalls(brush, plotAreaMin, plotAreaMax);
			else
				DrawDepthWalls(brush, plotAreaMin, plotAreaMax);
		}

		private void DrawDepthWalls(Brush brush, int y1, int y2)
		{
			Point3D[] wall = new Point3D[4];
			Point3D[] sideWall = new Point3D[4];

			// The wall is a flat quad at depth m_zWall. The side wall stands at m_xWall and spans
			// z 0 to m_zMax over the same y band.
			wall[0].z = wall[1].z = wall[2].z = wall[3].z = m_scaleInfo.m_zWall;
			sideWall[0].x = sideWall[1].x = sideWall[2].x = sideWall[3].x = m_scaleInfo.m_xWall;
			sideWall[1].z = sideWall[2].z = 0;
			sideWall[0].z = sideWall[3].z = m_scaleInfo.m_zMax;
			sideWall[0].y = sideWall[1].y = wall[0].y = wall[1].y = y1;
			sideWall[2].y = sideWall[3].y = wall[2].y = wall[3].y = y2;

			using (Pen pen = new Pen(brush))
			{
				Collection<Pane> panes = m_scaleInfo.m_horizontalChart ? chartModel.Panes : null;

				foreach (Rectangle bounds in EnumeratePaneRectangles(panes, m_scaleInfo))
				{
					// The wall is inset one pixel from each pane's left edge and one from its
					// right.
					wall[0].x = wall[3].x = bounds.Left + 1;
					wall[1].x = wall[2].x = bounds.Right - 1;
					m_engine3D.Polygon3D(m_gx, wall, 4, brush, pen);
				}
			}

			// The side plane is drawn only in 3D, and only once, not per pane.
			if (!IsFlag(AttributesFlags.Show3D))
				return;

			m_engine3D.Plane(m_gx, sideWall, 4, true, brush, null);
		}

		private void DrawFloorWalls(Brush brush, int x1, int x2)
		{
			Point3D[] wall = new Point3D[4];
			Point3D[] floor = new Point3D[4];

			wall[0].z = wall[1].z = wall[2].z = wall[3].z = m_scaleInfo.m_zWall;
			// The floor lies at the plot area's bottom and reaches from z 0 back to m_zMax across
			// the band's x range.
			floor[0].y = floor[1].y = floor[2].y = floor[3].y = m_plotAreaBounds.Bottom;
			floor[0].z = floor[1].z = 0;
			floor[2].z = floor[3].z = m_scaleInfo.m_zMax;
			floor[0].x = floor[3].x = wall[0].x = wall[3].x = x1;
			floor[1].x = floor[2].x = wall[1].x = wall[2].x = x2;

			using (Pen pen = new Pen(brush))
			{
				Collection<Pane> panes = m_scaleInfo.m_horizontalChart ? null : chartModel.Panes;

				foreach (Rectangle bounds in EnumeratePaneRectangles(panes, m_scaleInfo))
				{
					wall[0].y = wall[1].y = bounds.Top + 1;
					wall[2].y = wall[3].y = bounds.Bottom - 1;
					m_engine3D.Polygon3D(m_gx, wall, 4, brush, pen);
				}
			}

			if (!IsFlag(AttributesFlags.Show3D))
				return;

			// The floor plane needs both Show3D and HasFloor.
			if (!m_scaleInfo.HasFloor)
				return;

			m_engine3D.Plane(m_gx, floor, 4, true, brush, null);
		}

		private static IEnumerable<Rectangle> EnumeratePaneRectangles(IEnumerable<Pane> panes, ScaleInfoBase scaleInfo)
		{
			// The panes and scale info are handed to the enumerator through its fields after it is
			// constructed.
			PaneRectangleEnumerator enumerator = new PaneRectangleEnumerator(-2);
			enumerator.panesArgument = panes;
			enumerator.scaleInfoArgument = scaleInfo;
			return enumerator;
		}

		public void DrawCenteredText(Font font, string text)
		{
			Rectangle bounds = m_scaleInfo.m_chartAreaBounds;
			// Negative width and positive height inflation narrow the box by 10 on each side and
			// make it 10 taller on top and bottom. For example, 400x300 becomes 380x320.
			bounds.Inflate(-10, 10);

			DrawText drawText = new DrawText(ResolveElementColor(ElementColor.PointLabels, m_attributesGlobal.pointLabels.textColor), StringAlignment.Center, StringAlignment.Center, DrawTextStyles.WordBreak);
			drawText.DrawString(m_gx, font, text, ref bounds);
			drawText.Dispose();
		}

		public override Color BackColor
		{
			get
			{
				if (IsStyle(ChartStyles.Monochrome))
					return Color.White;

				return ((IDisplayAmbient) chartModel).GetElementColor(ElementColor.Background);
			}
		}

		public override Color InsideColor
		{
			get
			{
				if (IsStyle(ChartStyles.Monochrome))
					return Color.White;

				return ((IDisplayAmbient) chartModel).GetElementColor(IsFlag(AttributesFlags.Show3D) ? ElementColor.PlotArea3D : ElementColor.PlotArea2D);
			}
		}

		private void DrawZAxisLabels()
		{
			ILabelCollection labels = m_scaleInfo.GetZAxisLabels();
			if (labels == null)
				return;

			int wallWidth = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);

			Point3D position = new Point3D();
			// Labels sit wallWidth outside the plot area: past the right edge when m_x3DSig is
			// negative, else before the left edge.
			position.x = m_scaleInfo.m_x3DSig < 0 ? m_scaleInfo.m_plotAreaBounds.Right + wallWidth : m_scaleInfo.m_plotAreaBounds.Left - wallWidth;
			position.y = m_scaleInfo.m_plotAreaBounds.Bottom;
			position.z = 0;

			bool connected = (m_attributesGlobal.typeProp & GalleryProp.ConnectedZAxis) != 0;
			// Integer division applies here. For example, m_zMax 90 with 3 clusters gives a
			// clusterDepth of 30.
			int clusterDepth = m_scaleInfo.m_zMax / m_scaleInfo.m_clusterCount;

			StringFormat format = new StringFormat();
			// Text is right-aligned only in a rotated view where the z and x signs agree.
			format.Alignment = (m_scaleInfo.m_rotatedView && (m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig)) ? StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = (connected && (m_engine3D.AngleX == 90)) ? StringAlignment.Center : StringAlignment.Near;

			Font font = m_attributesGlobal.axisX.Font;
			Brush brush = new SolidBrush(ResolveElementColor(ElementColor.AxisLabels, Color.Empty));
			int seriesCount = m_scaleInfo.m_data.Series;

			for (int i = 0; i < seriesCount; i++)
			{
				// Hidden series are skipped, but i still advances, so visible labels keep their
				// own depth slots.
				if (!chartModel.GetSeries(i).Visible)
					continue;

				string text = labels[i];

				// When unconnected, a label sits mid-slot: with clusterDepth 30, i = 1 gives z =
				// 45. When connected, the offset instead comes from MulDiv on clusterDepth, i and
				// seriesCount.
				if (connected)
					position.z = clusterDepth * i + BorderColors.MulDiv(clusterDepth, i, seriesCount);
				else
					position.z = clusterDepth * i + clusterDepth / 2;

				Point point = m_engine3D.Project(ref position);
				m_gx.DrawString(text, font, brush, point.X, point.Y, format);
			}

			// The brush and format are created in this method and disposed here; the font belongs
			// to the axis settings and is left alone.
			brush.Dispose();
			format.Dispose();
		}

		#endregion
	}
} // namespace ChartFX.WinForms
