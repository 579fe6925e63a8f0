/*
 * Paints the chart in stages. PaintChartLayers draws backgrounds, panes, X axes, titles and the
 * extensions run before the series. PaintLabels draws the series, either together in one plot area
 * or one gallery per grid cell with a caption. PaintPlotLayers then draws the foreground grid
 * lines, axes, markers and the extensions run after the series. SetupPaintRange must run first: it
 * fixes the point and series ranges, creates the element disposer and starts the 3D engine and
 * label-organizer pass, which ReleasePaintResources ends. ComputeSeriesRect and the
 * Reset3DEngine/RestoreEngine3D pair rewrite shared painter and scale state around each gallery
 * paint.
 */
using System;
using System.Drawing;
using System.Text;

using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		/// <summary>
		/// Color.Empty means no custom color, so the ambient element color of the layout object is
		/// used instead.
		/// </summary>
		internal Color ResolveElementColor ( ElementColor elementColor, Color customColor)
		{
			if (!customColor.IsEmpty)
				return customColor;
			else
				return ((IDisplayAmbient)m_lo).GetElementColor(elementColor);
		}

		/// <summary>
		/// Paints the backgrounds, panes, axes, titles and the extensions painted before the series.
		/// </summary>
		private LayoutFlags PaintChartLayers(bool hasAxes, bool paintBackground)
		{
			LayoutFlags result = default(LayoutFlags);
			Rectangle[] margins = m_scaleInfo.GetMarginsArray();

			// When the background is not wanted, or the style is OnlyChart, panes and axes are
			// skipped and the result is just Choice0; titles and extensions are still painted.
			if (paintBackground && !IsStyle(ChartStyles.OnlyChart))
			{
				chartModel.PaneCollection.PaintBackground(this, chartModel.PlotAreaBackground as IAdornment, !m_scaleInfo.m_hideYAxes);
				chartModel.AxisXCollection.PaintBackground(this);

				LayoutFlags paneFlags;
				if (m_scaleInfo.m_hideYAxes)
					paneFlags = LayoutFlags.Choice8;
				else
					paneFlags = LayoutFlags.Choice1 | LayoutFlags.Choice2 | LayoutFlags.Choice3 | LayoutFlags.Choice4 | LayoutFlags.Choice5 | LayoutFlags.Choice8;

				// Backgrounds go first so that panes and X axes paint over them; the flags each
				// collection returns are combined with OR and returned to the caller.
				result = chartModel.PaneCollection.Paint(this, margins, paneFlags);
				result |= chartModel.AxisXCollection.Paint(this, margins, LayoutFlags.Choice1 | LayoutFlags.Choice2 | LayoutFlags.Choice3 | LayoutFlags.Choice4 | LayoutFlags.Choice5 | LayoutFlags.Choice8);

				if (hasAxes && IsFlag(AttributesFlags.Cluster))
					DrawZAxisLabels();

				// The background pass passes true here; PaintPlotLayers makes the matching call
				// with false.
				PaintAxisGridLines(hasAxes, true);
			}
			else
				result = LayoutFlags.Choice0;

			if (chartModel.TitleCollection != null)
				chartModel.TitleCollection.PaintTitles(this, margins);

			if (chartModel.ShouldSerializeExtensions())
			{
				// Argument layout is the graphics, chart area bounds, printing flag and the X and
				// Y logical units; PaintPlotLayers builds the same array for PaintAfter.
				object[] args = new object[5];
				args[0] = m_gx;
				args[1] = m_scaleInfo.m_chartAreaBounds;
				args[2] = m_scaleInfo.IsPrinting;
				args[3] = m_scaleInfo.m_logicalUnitsX;
				args[4] = m_scaleInfo.m_logicalUnitsY;
				chartModel.Extensions.Invoke(LoadStage.Stage1, IPaintXMethod.PaintBefore, args);
			}

			return result;
		}

		/// <summary>
		/// Paints the grid lines, axes, markers and the extensions painted after the series.
		/// </summary>
		private void PaintPlotLayers(bool hasAxes, bool paintForeground, LayoutFlags flags)
		{
			if (paintForeground)
			{
				PaintAxisGridLines(hasAxes, false);

				// Axes and panes are repainted in the foreground only when the given flags include
				// Choice9; panes get empty flags when the Y axes are hidden.
				if ((flags & LayoutFlags.Choice9) != 0)
				{
					Rectangle[] margins = m_scaleInfo.GetMarginsArray();
					chartModel.AxisXCollection.Paint(this, margins, flags);

					LayoutFlags paneFlags = m_scaleInfo.m_hideYAxes ? default(LayoutFlags) : flags;
					chartModel.PaneCollection.Paint(this, margins, paneFlags);
				}

				PaintMarkers();
			}

			if (chartModel.ShouldSerializeExtensions())
			{
				object[] args = new object[5];
				args[0] = m_gx;
				args[1] = m_scaleInfo.m_chartAreaBounds;
				args[2] = m_scaleInfo.IsPrinting;
				args[3] = m_scaleInfo.m_logicalUnitsX;
				args[4] = m_scaleInfo.m_logicalUnitsY;
				chartModel.Extensions.Invoke(LoadStage.Stage1, IPaintXMethod.PaintAfter, args);
			}
		}

		/// <summary>
		/// Prepares the visible range of points and series before painting.
		/// </summary>
		/// <param name="hasAxes">True if this chart contains axes.</param>
		public bool SetupPaintRange(bool hasAxes)
		{
			// A new disposer is created on every call, and ReleasePaintResources disposes it, so
			// each setup must be paired with one release.
			m_markBarBase = new ElementDisposer();

			if (m_engine3D!=null)
				m_engine3D.BeginPaint();

			m_hasAxes = hasAxes;

			m_plotAreaBounds = m_scaleInfo.m_plotAreaBounds;

			// Without axes, every point on the page is painted in forward order, and the method
			// returns before the clipping brush and the label organizer are set up.
			if (!hasAxes)
			{
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				m_firstPoint = 0;
				m_lastPoint = m_scaleInfo.m_pointsPerPage - 1;
				m_pointSign = 1;
				m_seriesSign = 1;
				return true;
			}

			// Painting is abandoned when the page holds no points, no series are visible, or
			// HasValidationError returns false.
			if (m_scaleInfo.m_pointsPerPage == 0 || m_scaleInfo.m_visibleSeriesCount == 0 || !HasValidationError())
				return false;

			// Clamps the page to the points that are left. With 10 points per page, 25 points and
			// scroll position 20, visiblePoint is min(10, 5) = 5, so the points run from 20 to 24.
			int visiblePoint = System.Math.Min (m_scaleInfo.m_pointsPerPage,
				m_scaleInfo.m_pointCount-m_scaleInfo.m_scrollPosition);

			m_pointSign = m_scaleInfo.m_pointSign;
		
			m_seriesSign = m_scaleInfo.m_seriesSign;
			m_firstSeries = m_scaleInfo.m_firstSeries;
			m_lastSeries = m_scaleInfo.m_lastSeries;
			m_firstPoint = m_scaleInfo.m_scrollPosition;
			m_lastPoint = m_firstPoint+(visiblePoint-1);

			// Widens the range by one neighbor on each side that lies off the page. In the
			// example, scroll 20 gives a first point of 19, while 5 + 20 = 25 is not below 25, so
			// the last point stays 24.
			if (m_scaleInfo.m_scrollPosition > 0)
				m_firstPoint--;

			if (visiblePoint + m_scaleInfo.m_scrollPosition < m_scaleInfo.m_pointCount)
				m_lastPoint++;

			// With a negative sign, the ends are swapped so that stepping by m_pointSign from
			// first to last still covers the range.
			if (m_pointSign < 0)
				BorderColors.Swap(ref m_firstPoint, ref m_lastPoint);

			// Hit testing walks points in the reverse of the painting order, and walks series in
			// reverse as well unless the chart is stacked or multi-stacked.
			if (m_hitTesting)
			{
				BorderColors.Swap(ref m_firstPoint, ref m_lastPoint);
				m_pointSign = -m_pointSign;

				if (m_attributesGlobal.stacked == 0 && !m_scaleInfo.m_multiStacked)
				{
					m_seriesSign = -m_seriesSign;
					BorderColors.Swap(ref m_firstSeries, ref m_lastSeries);
				}

				m_brushClipped = Dummybrush;
			}
			else
				m_brushClipped = Brushes.Gray;

			// The organizer is kept only when it is enabled; its BeginPass here is matched by
			// EndPass in ReleasePaintResources.
			m_labelOrganizer = chartModel.AllSeries.PointLabelOrganizer;

			if (m_labelOrganizer.Enabled)
				m_labelOrganizer.BeginPass();
			else
				m_labelOrganizer = null;

			return true;
		}

		/// <summary>
		/// Releases the resources used while painting.
		/// </summary>
		public void ReleasePaintResources()
		{
			if (m_engine3D!=null)
				m_engine3D.EndPaint();

			if (m_labelOrganizer != null)
			{
				m_labelOrganizer.EndPass();
				m_labelOrganizer=null;
			}

			m_markBarBase.Dispose();
		}

		/// <summary>
		/// Informs if the highlight of some element of the chart is active.
		/// </summary>
		public bool HasHighlight
		{
			get
			{
                // True for any highlight mode other than None.
                return !(m_modeHighlight == ChartFX.WinForms.Internal.Highlight.HighlightModes.None);
			}
		}

		public Color ApplyHighlight2(Color color, HighlightState state)
		{
			// A color is dimmed only when the mode includes Dimmed and the element's state is
			// Dimmed or Never; every other combination returns it unchanged.
			if ((m_modeHighlight & ChartFX.WinForms.Internal.Highlight.HighlightModes.Dimmed) != 0)
			{
				if (state == HighlightState.Dimmed || state == HighlightState.Never)
				{
					color = DimColorEffect.DimTextColor(color);
				}
			}
			return color;
		}

		/// <summary>
		/// Applies the same dimming without looking at the highlight mode or state.
		/// </summary>
		public static Color DimColor( Color color )
		{
			return DimColorEffect.DimTextColor( color );
		}

		public override string GetAxisLabelFromEvent(Axis axis, string label)
		{
			// Only axes with the Notify style raise the event, and the handler's text replaces the
			// label only when it reports TextChanged.
			if ((axis.Style & AxisStyles.Notify) != 0)
			{
				AxisLabelEventArgs ale = new AxisLabelEventArgs(axis, label);
				chartModel.OnGetAxisLabel(ale);
				if (ale.TextChanged)
					return ale.Text; 
				else 
					return label;
			}
			return label;
		}

        private void Reset3DEngine()
        {
            // Only galleries marked No3D painted with 3D on get a temporary default engine and 3D
            // cleared; RestoreEngine3D undoes this only when an engine was saved.
            if (!IsFlag(AttributesFlags.Show3D) || (m_attributesGlobal.typeProp & GalleryProp.No3D) == 0)
            {
                m_savedEngine3D = null;
                return;
            }

            // Keeps the current engine so that RestoreEngine3D can put it back; clearing Show3D
            // makes the gallery paint flat using the default engine.
            m_savedEngine3D = m_engine3D;

            m_engine3D = Engine3D.CreateDefault();
            m_attributesGlobal.flags &= ~AttributesFlags.Show3D;
        }

        private void RestoreEngine3D()
        {
            if (m_savedEngine3D==null)
                return;

            // Sets Show3D again, which Reset3DEngine cleared only in the case where it saved an
            // engine.
            m_attributesGlobal.flags |= AttributesFlags.Show3D;
            m_engine3D = m_savedEngine3D;
        }

		/// <summary>
		/// Paints the series, either together or one chart per series with its caption.
		/// </summary>
		public void PaintLabels()
		{
			if (m_scaleInfo.m_visibleSeriesCount == 0)
				return;

			ILabelCollection labels = null;
			if (chartModel.HasGallery())
				labels = chartModel.Series as ILabelCollection;

			Color textColor;
			if (IsStyle(ChartStyles.Monochrome))
				textColor = Color.Black;
			else
				textColor = ResolveElementColor(ElementColor.TitlesFore, Color.Empty);

			DrawText drawText = new DrawText(textColor, StringAlignment.Center, StringAlignment.Center);

			// Grid mode needs more than one visible series and either a one-series gallery type or
			// the Gallery multi flag.
			if (m_scaleInfo.m_visibleSeriesCount > 1
				&& ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0
					|| IsMulti(MultiFlag.Gallery)))
			{
				int columns = ComputeGridColumns();
				int cell = 0;
				int n2 = m_scaleInfo.m_firstSeries;
				// Each pass narrows m_firstSeries and m_lastSeries to one series, then advances by
				// the number of series that gallery consumes; hidden series do not use up a grid
				// cell.
				while (n2 <= m_scaleInfo.m_lastSeries)
				{
					SeriesAttributes s = chartModel.GetSeries(n2);
					m_firstSeries = m_lastSeries = n2;

					if (!IsFlag(AttributesFlags.HideSeries))
					{
						// Series Volume is the percent of the cell kept for the plot, and the
						// returned inset height is the strip above the plot where the caption is
						// drawn.
						int offsetY = ComputeSeriesRect(columns, cell, (int)s.Volume);
						Reset3DEngine();

						AttributesBase[] seriesAttributes = new AttributesBase[ 1 ];
						seriesAttributes[0] = GetSeriesAttributes( n2 );
						s.GalleryType.Paint(this, seriesAttributes, null);
						RestoreEngine3D();

						// Captions are drawn only when labels exist and there is a single cluster.
						if (labels != null && labels.Count != 0 && m_scaleInfo.m_clusterCount == 1)
						{
							string txt = labels[n2];
							Rectangle r = new Rectangle( m_plotAreaBounds.X, m_plotAreaBounds.Y - offsetY,
								m_plotAreaBounds.Width, offsetY);
							drawText.DrawString(m_gx, s.PointLabels.Font, txt, ref r);
						}

						cell++;
					}

					n2 += s.GalleryType.GetNumSeries( s.GalleryIndex );
				}
			}
			else
			{
				int firstSeries = m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				// Cell -1 selects the whole chart area, and percent 100 leaves the plot area
				// without an inset.
				ComputeSeriesRect(1, -1, 100);
				Reset3DEngine();

				SeriesAttributes asa = chartModel.GetSeries(firstSeries);
				// The array is sized to the total series count and indexed by series number, so
				// slots outside the visible range stay null.
				AttributesBase[] seriesAttributes = new AttributesBase[ m_scaleInfo.m_seriesCount ];
				for( int n = m_firstSeries; n <= m_lastSeries; n++ )
				{
					seriesAttributes[ n ] = GetSeriesAttributes(n);
				}
				asa.GalleryType.Paint(this, seriesAttributes, null);
				RestoreEngine3D();
			}

			m_gx.CurrentObject = null;
			drawText.Dispose();
		}

		/// <summary>
		/// Decides the number of columns to paint one chart per series.
		/// </summary>
		int ComputeGridColumns()
		{
			double ratio = (double)m_scaleInfo.m_plotAreaBounds.Width / (double)m_scaleInfo.m_plotAreaBounds.Height;
			// Visible series minus clusters plus one, which equals the visible count when there is
			// one cluster.
			int count = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_clusterCount + 1;

			// Starts from a column count near the square root of count times aspect ratio. With
			// width 600, height 300 and 5 series, k = ceil(sqrt(10)) = 4 and rows = 2; since 2 × 3
			// >= 5, k drops to 3, then 2 × 2 < 5 stops the loop. Rows are not recomputed inside
			// the loop.
			int k = (int)System.Math.Ceiling(System.Math.Sqrt(count * ratio));
			int rows = (count + k - 1) / k;

			while (rows * (k - 1) >= count)
			{
				k--;
			}

			return k;
		}

		int ComputeSeriesRect (int columns, int cell, int percent)
		{
			Rectangle cBounds;
			int height;

			int count = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_clusterCount + 1;

			if (cell < 0)
			{
				cBounds = m_scaleInfo.m_chartAreaBounds;
				m_plotAreaBounds = m_scaleInfo.m_plotAreaBounds;
				height = 0;
			}
			else
			{
				int rows = (count + columns - 1) / columns;
				// Clamps an out-of-range cell to the last cell of the grid.
				if (cell >= columns * rows)
					cell = columns * rows - 1;

				int maxWidthGraph = m_scaleInfo.m_plotAreaBounds.Width;
				int maxHeightGraph = m_scaleInfo.m_plotAreaBounds.Height;

				int h = cell%columns;
				int v = cell/columns;

				// Per-side insets take half of the (100 − percent) share of the cell, so the plot
				// keeps percent of the cell's width and height.
				int width = BorderColors.MulDiv(maxWidthGraph, 100-percent, 200*columns);
				height = BorderColors.MulDiv(maxHeightGraph, 100-percent, 200*rows);

				int left = BorderColors.MulDiv(maxWidthGraph, h, columns);
				int top = BorderColors.MulDiv(maxHeightGraph, v, rows);

				// Cell edges come from the positions of column h and h + 1, and row v and v + 1,
				// so neighboring cells share edges exactly.
				cBounds = new Rectangle(m_scaleInfo.m_plotAreaBounds.Left + left, m_scaleInfo.m_plotAreaBounds.Top + top,
					BorderColors.MulDiv(maxWidthGraph, h+1, columns) - left, BorderColors.MulDiv(maxHeightGraph, v+1, rows) - top);

				m_plotAreaBounds = cBounds;
				m_plotAreaBounds.Inflate( - width , - height );
			}

			m_scaleInfo.m_3DProyectionWaste = 0;

			// In 3D, the depth is m_depth3D percent of the plot width; unrotated views shrink it
			// and record part of it as projection waste before the engine selects the view.
			if (IsFlag(AttributesFlags.Show3D))
			{
				m_scaleInfo.m_zMax = BorderColors.MulDiv(m_plotAreaBounds.Width, m_scaleInfo.m_depth3D, 100);

				if (!m_engine3D.Rotated)
				{
					m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax / 1.35355);
					m_scaleInfo.m_3DProyectionWaste = (int)(m_scaleInfo.m_zMax * 0.35355);
				}

				m_engine3D.SelectView(ref cBounds, ref m_plotAreaBounds, 0, m_scaleInfo.m_zMax);
			}
			else
				m_scaleInfo.m_zMax = 0;

			// Returns the top inset, which is 0 for the whole-chart case.
			return height;
		}

		public override void InitPercentageLabel(AttributesBase attr, out PercLabelInfo pli)
		{
			pli = new PercLabelInfo();

			pli.m_sb = new StringBuilder(128);
			// Percentages use fixed-point formatting with the Y axis format's decimal count.
			pli.m_sFormat = "f" + attr.axisY.GetEffectiveFormat().Decimals;

			pli.m_pLabel = attr.axisX.GetLabels();
			pli.m_nLabelCount = pli.m_pLabel.Count;

			if (!attr.pointLabels.visible)
				return;

			// The label text for a value of 1.0 at index -1 is measured to size the label; when
			// point labels are hidden, the size is left at its default.
			SizeF szf = m_gx.MeasureString(GetPercentageLabel(attr, pli, 1.0, -1), attr.pointLabels.font, 0, false);
			pli.m_szSizeLabel = szf.ToSize();

			// A visible legend box leaves the label size unwidened.
			if (m_scaleInfo.LegendBoxVisible)
				return;

			Size sizeLabelTickness = Size.Empty;

			// The label is widened by the X label text extent, or, when no labels exist, by the
			// measured X axis labels if X data is present and shared.
			if (pli.m_nLabelCount != 0)
			{
				bool labelsFit;
				sizeLabelTickness = pli.m_pLabel.GetTextExtent(m_gx, attr.pointLabels.font
					, false, out labelsFit);
			}
			else
			{
				if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
					sizeLabelTickness = attr.axisX.MeasureLabels(m_gx, attr.pointLabels.font, true);
			}

			pli.m_szSizeLabel.Width += sizeLabelTickness.Width;
		}
	}
}
