/*
 * Draws a Pareto chart from the first series only. Each point is painted as a bar through the
 * stacked bar painter, and a cumulative line with markers is overlaid on the bars. Paint makes two
 * passes over the points up to the end marker: the first sums the values and the second draws.
 * Along the way it rewrites item pixel fields and restores them after use.
 */
namespace ChartFX.WinForms.Galleries
{
	public sealed class Pareto : ChartFX.WinForms.Internal.IGalleryType
	{
		int ChartFX.WinForms.Internal.IGalleryType.GetNumSeries(int dummy)
		{
			return 1;
		}

		ChartFX.WinForms.Internal.GalleryProp ChartFX.WinForms.Internal.IGalleryType.GetProperties(int dummy)
		{
			return (ChartFX.WinForms.Internal.GalleryProp.NeedPen |
					ChartFX.WinForms.Internal.GalleryProp.MustCluster | 
					ChartFX.WinForms.Internal.GalleryProp.Axis | 
					ChartFX.WinForms.Internal.GalleryProp.No3DView | 
					ChartFX.WinForms.Internal.GalleryProp.Percentage |
					ChartFX.WinForms.Internal.GalleryProp.AcumScale | 
					ChartFX.WinForms.Internal.GalleryProp.AcumSeries | 
					ChartFX.WinForms.Internal.GalleryProp.NoCrossTab);
		}

		object ChartFX.WinForms.Internal.IGalleryType.GetAttr(int dummy, ChartFX.WinForms.Internal.GalleryAttribute a, object attr, ChartFX.WinForms.Internal.PaintMarkBase dummy3)
		{
			return null;
		}
		public override string ToString()
		{
			return "Pareto";
		}

		void ChartFX.WinForms.Internal.IGalleryType.Paint(ChartFX.WinForms.Internal.PaintMarkBase paintInfo, ChartFX.WinForms.Internal.AttributesBase[] attributes, ChartFX.WinForms.Internal.LogicalItem[][] arrLogicalItem)
		{
			double dblFirstValue   = 0;
			double dblIy = 0;
			int i;

			// First pass: totals every value up to the end marker. In 2D it also shifts each
			// item's x pixel left by one slot width, which the second pass undoes right after
			// painting that item's bar.
			for (i = 0; i < arrLogicalItem[0].Length; i++)
			{
				if (arrLogicalItem[0][i].IsEndMarker)
					break;

				if (!paintInfo.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D))
					arrLogicalItem[0][i].xValuePixel = arrLogicalItem[0][i].xValuePixel - arrLogicalItem[0][i].slotWidth;

				dblIy += arrLogicalItem[0][i].yValue;
			}
	
			int iyMin, iyMax, j;
			int yLastMax, yLastMin;

			for (j = 0; j < arrLogicalItem[0].Length; j++)
			{
				ChartFX.WinForms.Internal.AttributesBase attrs;
				attrs = paintInfo.GetPointAttributes(attributes[0], arrLogicalItem[0][j].pointIndex);

				if (arrLogicalItem[0][j].IsEndMarker)
					return;

				ChartFX.WinForms.Internal.LogicalItemPainterDelegate painter = Bar.CreateStackedPainter(paintInfo, ChartFX.WinForms.Internal.Face.All);
				painter(paintInfo, attrs, ref arrLogicalItem[0][j]);

				if (!paintInfo.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D))
					arrLogicalItem[0][j].xValuePixel = arrLogicalItem[0][j].xValuePixel + arrLogicalItem[0][j].slotWidth;

				// The cumulative line is skipped while hit testing, and when the total is zero or
				// negative, since it is a divisor below.
				if (!paintInfo.m_hitTesting && dblIy > 0)
				{
					// The running totals before and including this point are mapped, as fractions
					// of the grand total, onto the pixel span from m_minYPix to m_maxYPix. For
					// example, with a total of 100, 30 before, a value of 20, minYPix 400 and
					// maxYPix 100, iyMin = 310 and iyMax = 250. Because dblFirstValue carries
					// over, each point's iyMin equals the previous point's iyMax.
					iyMin = paintInfo.m_scaleInfo.m_minYPix - (int) (dblFirstValue * (paintInfo.m_scaleInfo.m_minYPix - paintInfo.m_scaleInfo.m_maxYPix) / dblIy);
					iyMax = paintInfo.m_scaleInfo.m_minYPix - (int) ((dblFirstValue + arrLogicalItem[0][j].yValue) * (paintInfo.m_scaleInfo.m_minYPix - paintInfo.m_scaleInfo.m_maxYPix) / dblIy);

					if (!paintInfo.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D))
						paintInfo.PaintPointMarkerAtLocation(attrs, new System.Drawing.Point(arrLogicalItem[0][j].xValuePixel, iyMax));

					if (j > 0)
					{
						// The two items' y pixels are temporarily replaced by the cumulative
						// positions, so the line routines draw the segment from the previous total
						// to this one. They are then put back so the bar geometry stays as
						// painted.
						yLastMax = arrLogicalItem[0][j-1].yValuePixel;
						yLastMin = arrLogicalItem[0][j].yValuePixel;
						arrLogicalItem[0][j-1].yValuePixel = iyMin;
						arrLogicalItem[0][j].yValuePixel = iyMax;

						if (!paintInfo.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D))
							Line.PaintPointRange(paintInfo, attrs, arrLogicalItem[0], j - 1, j);
						else
							Line.PaintYValueSegments(paintInfo, attrs, arrLogicalItem[0], j - 1, j);

						arrLogicalItem[0][j-1].yValuePixel = yLastMax;
						arrLogicalItem[0][j].yValuePixel = yLastMin;
					}
				}

				dblFirstValue += arrLogicalItem[0][j].yValue;
			}
		}
	}
}
