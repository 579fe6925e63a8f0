/*
 * Works out the layout and scale state that a chart's painters read: which series are clustered,
 * stacked or side by side, how far the 3D projection reaches, the margins and plot rectangle,
 * pixel limits and drawing directions. Pending work is kept as RepaintFlags bits in
 * m_pendingUpdates, and most steps test their bit, clear it and only then do the work, so later
 * calls redo only what was asked for. UpdateLayout drives RecalcLayout in a fixed order: commands,
 * chart-area rectangle, 3D setup, per-pane series counts and scale recalculation. A loop then
 * recomputes the plot area, 3D depth, axis and pane sizes, and label room until no step asks for
 * another pass. Reset and LoadState refresh data and series order, and the overrides answer
 * painters' queries.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;

using SeriesAttr = ChartFX.WinForms.SeriesAttributes;
using Attributes = ChartFX.WinForms.Internal.AttributesBase;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The m_ fields used here are not declared in this class, so they come from ScaleInfoBase, and
	/// painters read them after a layout pass.
	/// </summary>
	internal sealed class ChartScaleInfo : ChartFX.WinForms.Internal.ScaleInfoBase
	{
		/// <summary>
		/// The chart this scale information belongs to.
		/// </summary>
		private Chart chart;

		/// <summary>
		/// The margins of the plot area inside the chart area, in logical units.
		/// </summary>
		private AreaMargins plotMargins;

		/// <summary>
		/// Starts with every margin, size, layout and command bit pending, so the first
		/// UpdateLayout does a full layout before anything is painted.
		/// </summary>
		internal ChartScaleInfo(Chart chart)
		{
			this.chart			= chart;
			m_logicalUnitsX = m_logicalUnitsY = 	0;
			m_scrollPosition	= m_zMax = 0;
			m_pendingUpdates	=
				RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin |
				RepaintFlags.BottomMargin | RepaintFlags.SizeChanged | RepaintFlags.RecalcLayout |
				RepaintFlags.CommandsOther | RepaintFlags.CommandsGallery |
				RepaintFlags.Commands3D | RepaintFlags.CommandsAxis;
		}

		internal void UpdateLayout(IGraphicsEx graphics, bool measure, ref Rectangle bounds)
		{
			// RecalcLayout clears SizeChanged first, so the second test is true only if something
			// called during the first pass set the flag again. That allows one extra full layout
			// per call.
			if ((m_pendingUpdates & RepaintFlags.SizeChanged) != 0)
				RecalcLayout(graphics, ref bounds, measure);

			if ((m_pendingUpdates & RepaintFlags.SizeChanged) != 0)
				RecalcLayout(graphics, ref bounds, measure);
		}

		/// <summary>
		/// Snapshots the chart's global attributes into fields, then changes those copies for 3D,
		/// clustering and stacking, so the chart's own attributes are left unchanged. The order
		/// matters: pane info needs the final cluster flag, and the loop needs pane info and 3D
		/// signs.
		/// </summary>
		bool RecalcLayout(IGraphicsEx graphics, ref Rectangle bounds, bool measure)
		{
			// Cleared before the work so that a request made during this pass is still seen by the
			// caller.
			m_pendingUpdates &= ~RepaintFlags.SizeChanged;
			GlobalAttributes a = chart.AllSeries;
			m_dwTypeProp	= a.TypeProp;
			m_multiMask	= a.Attributes.multiMask;
			m_attributesFlags	= a.Attributes.flags;
			m_useXData	= UseXData;
			m_chartAllowChanges = chart.AllowChanges;
			m_wallWidth = chart.View3D.BoxThickness;
			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;
			m_stacked = a.Stacked;
			Update3DFlags();
			ProcessCommands();
			m_flags &= ~ScaleFlags.Measured;
			GetChartAreaRectangle(graphics, ref bounds, measure);

			// A gallery without the Horz property never draws horizontally, whatever the user flag
			// says.
			if ((m_dwTypeProp & GalleryProp.Horz) == 0)
				m_attributesFlags &= ~AttributesFlags.Horizontal;

			Attributes3D a3d = Setup3D();
			bool multiGallery = IsMulti(MultiFlag.Gallery);

			// The cluster flag is settled in priority order. In 2D an axis gallery never clusters.
			// A NoCluster gallery never clusters. A MustCluster gallery clusters only if nothing
			// is stacked and it is not an axis gallery mixed with others.
			if (!IsFlag(AttributesFlags.Show3D) && (m_dwTypeProp & GalleryProp.Axis) != 0)
				m_attributesFlags &= ~AttributesFlags.Cluster;
			else if ((m_dwTypeProp & GalleryProp.NoCluster) != 0)
				m_attributesFlags &= ~AttributesFlags.Cluster;
			else if ((m_dwTypeProp & GalleryProp.MustCluster) != 0) {
				if ((!multiGallery || (m_dwTypeProp & GalleryProp.Axis) == 0) && m_stacked == Stacked.No && !m_multiStacked)
					m_attributesFlags |= AttributesFlags.Cluster;
			}

			// Rules here apply only when every series shares one gallery, because then the global
			// gallery properties describe every series.
			if (!multiGallery) {
				if ((m_dwTypeProp & GalleryProp.Stacked) == 0)
					m_stacked = Stacked.No;

				if ((m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
					m_attributesFlags |= AttributesFlags.Horizontal;

				// A contour is drawn as a view from straight above: AngleX 90, no perspective and
				// a rotated engine. The depth equals the chart-area height, and the Y axes are
				// hidden because the value runs into the screen.
				if (a.Gallery == Gallery.Contour) {
					// Contour Shape
					a3d = new Attributes3D(null);
					a3d.Enabled = true;
					a3d.AngleX = 90;
					a3d.AngleY = 0;
					a3d.Perspective = 0;
					a3d.Rotated = m_rotatedView = true;
					m_engine3D = new Engine3D(a3d);
					m_attributesFlags |= AttributesFlags.Show3D|AttributesFlags.Cluster;

					// On the very first pass the chart area can still be empty, so the depth from
					// Setup3D is kept instead of becoming zero.
					if (m_chartAreaBounds.Height != 0)
						m_depth3D = m_chartAreaBounds.Height;

					m_hideYAxes = true;
				}
				else
					m_hideYAxes = false;
			}

			// Without 3D a default engine is used, so the code below can always call m_engine3D.
			if ((m_attributesFlags & AttributesFlags.Show3D) == 0) {
				m_rotatedView = false;
				m_engine3D = Engine3D.CreateDefault();
			}

			CalculateSigns3D();
			m_visibleSeriesCount = m_seriesCount;

			// With no per-series attribute collection, no pivot groups are counted.
			if (chart.SeriesAttributes != null)
				m_pivotGroupCount = chart.SeriesAttributes.CountActive();
			else
				m_pivotGroupCount = 0;

			CalculatePaneInfo();
			RecalculateScaleIfNeeded();
			bool axesAdjusted = false;
			// It starts from all points. The scroll check in the loop can only shrink it and then
			// loops again.
			m_pointsPerPage = m_pointCount;

			while (true) {
				// The Print flag tracks the measure argument on every pass, because
				// CalculatePlotArea clears and restores it.
				if (measure)
					m_flags |= ScaleFlags.Print;
				else
					m_flags &= ~ScaleFlags.Print;

				// It is reset from the caller's bounds on every pass, because Calculate3DDepth
				// shrinks the plot rectangle and a second pass must not shrink it twice.
				m_chartAreaBounds = bounds;
				CalculatePlotArea();

				// With no Y data, or with a gallery that has no axes, the axes get a zero-size
				// layout and the 3D engine is sized from the plot width and m_depth3D. Layout ends
				// there.
				if (!m_data.Y.HasData || (m_dwTypeProp & GalleryProp.Axis) == 0) {
					chart.AxisX.LayoutScales(this);
					chart.AxisX.CalculateScaleLayout(this, 0, 0);
					chart.AxisY.LayoutScales(this);
					chart.AxisY.CalculateScaleLayout(this, 0, 0);
					m_engine3D.Resize(ref m_chartAreaBounds, 0, BorderColors.MulDiv(m_plotAreaBounds.Width, m_depth3D, 100), m_clusterCount);
					return false;
				}

				// One-series galleries draw only the first series, so first and last are the same
				// index.
				if ((m_dwTypeProp & GalleryProp.OneSeries) != 0) {
					m_visibleSeriesCount = 1;
					m_lastSeries = m_firstSeries;
				}

				int width = m_plotAreaBounds.Width;
				int height = m_plotAreaBounds.Height;

				// After the swap, width always runs along the X axis and height along the Y axis,
				// also for horizontal charts.
				if (m_horizontalChart)
					BorderColors.Swap(ref width, ref height);

				Calculate3DDepth((int)a.Attributes.volume, ref width, ref height);
				chart.AxisXCollection.Resize(this, graphics, width, height - 1, 0, 0, !axesAdjusted);
				chart.PaneCollection.Resize(this, graphics, width - 1, height - 1, !axesAdjusted);
				UpdatePaneBounds();

				// With a scrolling category axis, the page holds as many points as the visible
				// range spans. For example, a range of 10.0 to 25.3 gives Ceiling(15.3) = 16. When
				// that is fewer than before, the loop runs again so that the 3D depth per point is
				// based on 16 points.
				if (!m_useXData && chart.AxisX.HasScroll) {
					double start, end;
					chart.AxisX.GetRange(out start, out end);
					int pointsPP = (int)Math.Ceiling(end - start);
					bool fewerPoints = pointsPP < m_pointsPerPage;
					m_pointsPerPage = pointsPP;

					if (fewerPoints)
						continue;
				}

				// Clamped to at least 1 and at most m_pointCount. With zero points the Min wins
				// and the result is 0.
				m_pointsPerPage = Math.Max(m_pointsPerPage, 1);
				m_pointsPerPage = Math.Min(m_pointsPerPage, m_pointCount);
				SetPixelLimits();
				CalculateDirections();

				if (height <= 0 || width <= 0)
					return false;

				// Label and marker room is added at most once per layout. The next pass resizes
				// axes and panes with the last argument false.
				if (!axesAdjusted && AdjustAxesMargins(graphics)) {
					axesAdjusted = true;
					continue;
				}

				// After margins settle, the gallery type may ask for one more pass through
				// ScaleResize. Otherwise layout is done.
				if (a.GalleryTypeEx == null || !a.GalleryTypeEx.ScaleResize(graphics, ref bounds, measure))
					return false;
			}
		}

		/// <summary>
		/// Applies the gallery's 3D limits and builds the engine from the view settings. For a
		/// No3DView gallery with a rotated view, it uses a fresh enabled Attributes3D instead.
		/// m_rotatedView ends up with the Rotated value of whichever object is used.
		/// </summary>
		Attributes3D Setup3D()
		{
			Attributes3D		a3d;
			if ((m_dwTypeProp & GalleryProp.No3D) != 0)
				m_attributesFlags &= ~AttributesFlags.Show3D;

			a3d = chart.View3D;
			m_depth3D = a3d.Depth;

			if ((m_dwTypeProp & GalleryProp.No3DView) != 0 && a3d.Rotated) {
				a3d = new Attributes3D(null);
				a3d.Enabled = true;
				m_rotatedView = false;
			}

			m_rotatedView = a3d.Rotated;
			m_engine3D = new Engine3D(a3d);
			return a3d;
		}

		/// <summary>
		/// Starts over after the chart was loaded: the data is read again and the whole layout is
		/// redone on the next paint.
		/// </summary>
		internal void Reset()
		{
			GetData();
			m_scrollPosition = 0;
			m_pendingUpdates |= RepaintFlags.Margins | RepaintFlags.SizeChanged | RepaintFlags.RecalcLayout | RepaintFlags.CommandsAll;
		}

		/// <summary>
		/// The order matters: data is committed first, then series are reordered over it, then
		/// saved personalized settings are loaded over both.
		/// </summary>
		internal void LoadState()
		{
			UpdateData();
			ReorderSeriesByOrder();
			AutoLoadPersonalize();
		}

		/// <summary>
		/// Counts, for each pane, how many series it draws and how many cluster (depth) and
		/// side-by-side slots they need. It also marks which series have a stacked series above or
		/// below. One path walks each series for mixed settings or several panes. The other derives
		/// everything from the global gallery.
		/// </summary>
		void CalculatePaneInfo()
		{
			m_visibleSeriesCount = m_seriesCount;

			int panes = 0;
			// Panes are counted only for axis galleries whose pane collection is in use. Otherwise
			// all series go into one entry.
			if ((m_dwTypeProp & GalleryProp.Axis) != 0 && chart.ShouldSerializePanes())
				panes = chart.Panes.Count;

			bool multiplePanes = panes > 0;
			m_paneInfo = new PaneScaleInfo[multiplePanes ? panes : 1];
			GlobalAttributes a = chart.AllSeries;

			m_multiStacked	= IsMulti(MultiFlag.Stacked);
			m_horizontalChart = a.IsHorizontalChart();
			bool isRegular = true;
			
			// One entry per series, and only when stacking is on. Loops that write to it run only
			// under that condition.
			m_stackedInfo = (m_stacked != Stacked.No) ? new SeriesStackedFlags[m_seriesCount] : null ;
			if (m_multiStacked || IsMulti(MultiFlag.AxisY | MultiFlag.Gallery | MultiFlag.Visible) || multiplePanes) {
				Gallery gallery = default(Gallery);
				int		depth = 0;
				int		sideBySide = 0;
				int		pane = -1;
				AxisY	pAxisY = null;
				m_multiStacked = m_multiStacked || (IsMulti(MultiFlag.Gallery) && m_stacked != Stacked.No);
				int bHelperCount = 0;

				// Steps by the gallery's RequiredSeries, so a gallery that needs several series
				// (for example 4 for a high-low-open-close style) is handled as one group.
				for (int i = 0; i < m_seriesCount; i += bHelperCount) {
					SeriesAttributes	pAttr = chart.GetSeries(i);
					Gallery g = pAttr.Gallery;
					GalleryProp dwTypeProp = pAttr.TypeProp;

					bHelperCount = pAttr.RequiredSeries;

					// While a gallery check is pending, a group that runs past the last series, or
					// whose helper series use another gallery, marks the layout as irregular.
					if ((m_pendingUpdates & RepaintFlags.GalleryCheck) != 0) {
						int end = i + bHelperCount;

						if (end > m_seriesCount) {
							isRegular = false;
							break;
						}

						for (int t = i + 1; t < end; t++) {
							SeriesAttributes	pNext = chart.GetSeries(t);

							if (pNext.Gallery != g) {	
								isRegular = false;
								break;
							}
						}
					}
					
					// A hidden group takes all of its series out of the visible count and adds
					// nothing to pane counts.
					if (!pAttr.Visible) {
						m_visibleSeriesCount -= bHelperCount;
						continue;
					}

					AxisY	pAxisYTmp = pAttr.AxisY;
					int		paneIndex = pAxisYTmp.Pane.Index;
					// A series stacks on the one before only if it is stacked, its gallery can
					// stack, and it shares gallery, pane and Y axis with the last visible series.
					bool	stackedOnPrevious = pAttr.Stacked && (dwTypeProp & GalleryProp.Stacked) != 0 && g == gallery &&
						pane == paneIndex && pAxisY == pAxisYTmp;

					// Each group that does not stack takes a new depth slot when clustered, or a
					// new side-by-side slot for galleries that draw side by side.
					if (!stackedOnPrevious) {
						if (IsFlag(AttributesFlags.Cluster))
							depth ++;
						else if ((dwTypeProp & GalleryProp.SideBySide) != 0)
							sideBySide ++;
					}
					else {
						SeriesStackedFlags below = SeriesStackedFlags.SomethingBelow;
						SeriesStackedFlags above = SeriesStackedFlags.SomethingAbove;

						// On an inverted Y axis, above and below swap, so the flags describe what
						// is on screen.
						if (pAxisYTmp.Inverted) {
							below = SeriesStackedFlags.SomethingAbove;
							above = SeriesStackedFlags.SomethingBelow;
						}

						m_stackedInfo[i] |= below | SeriesStackedFlags.UnclusteredFirst;

						if (i > 0)
							m_stackedInfo[i-1] |= above;
					}

					gallery			= g;
					pane			= paneIndex;
					pAxisY			= pAxisYTmp;

					// With one pane, every series counts toward entry 0, whatever pane its axis
					// names.
					if (!multiplePanes)
						paneIndex = 0;

					// depth and sideBySide hold at most 1 here and are reset, so each pane sums
					// one slot per group that does not stack.
					m_paneInfo[paneIndex].seriesCount ++;
					m_paneInfo[paneIndex].depth	+= depth;
					m_paneInfo[paneIndex].sideBySide	+= sideBySide;
					depth = sideBySide = 0;
				}

				// The global counts are the largest per pane, with each pane at least 1. Panes
				// with 3 and 1 cluster slots give m_clusterCount 3.
				m_clusterCount = m_sideBySideCount = 1;
			
				for (int i = 0; i < m_paneInfo.Length; i++) {
					m_paneInfo[i].depth = Math.Max(m_paneInfo[i].depth, 1);
					m_paneInfo[i].sideBySide = Math.Max(m_paneInfo[i].sideBySide, 1);
					m_clusterCount	= Math.Max(m_clusterCount, m_paneInfo[i].depth);
					m_sideBySideCount = Math.Max(m_sideBySideCount, m_paneInfo[i].sideBySide);
				}
			}
			else {
				// cycles is the number of series each gallery item needs. With 7 series and cycles
				// 2, panesCount is (7+2-1)/2 = 4 groups.
				int cycles	= a.RequiredSeries;

				if ((m_pendingUpdates & RepaintFlags.GalleryCheck) != 0) {
					// The series count must be a whole multiple of cycles for the gallery to be
					// regular.
					if (cycles > m_seriesCount || m_seriesCount % cycles != 0)
						isRegular = false;

					chart.AllSeries.ApplyGalleryDefaults();
				}

				int panesCount = (m_seriesCount + cycles - 1) / cycles;

				m_paneInfo[0].seriesCount = m_seriesCount;
				// Clustered and not stacked: each group takes its own depth row. Otherwise there
				// is one row, and only side-by-side, unstacked galleries spread the groups across.
				if (IsFlag(AttributesFlags.Cluster) && m_stacked == Stacked.No) {
					m_paneInfo[0].depth		= m_clusterCount			= panesCount;
					m_paneInfo[0].sideBySide	= m_sideBySideCount			= 1;
				}
				else {
					m_paneInfo[0].depth		= m_clusterCount			= 1;
					m_paneInfo[0].sideBySide	= m_sideBySideCount			= (m_stacked != Stacked.No || (m_dwTypeProp & GalleryProp.SideBySide) == 0) ? 1 : Math.Max(panesCount, 1);
				}

				// Every series sits on the one before it. With 3 series on a normal axis: [0] =
				// Above; [1] = Below, UnclusteredFirst and Above; [2] = Below and
				// UnclusteredFirst.
				if (m_stacked != Stacked.No) {
					if (m_seriesCount > 0) {
						AxisY	pAxisY = a.AxisY;

						SeriesStackedFlags x1stSeriesFlags = pAxisY.Inverted ? SeriesStackedFlags.SomethingAbove : SeriesStackedFlags.SomethingBelow;
						SeriesStackedFlags xOtherSeries = pAxisY.Inverted ? SeriesStackedFlags.SomethingBelow : SeriesStackedFlags.SomethingAbove;
						m_stackedInfo[0] = SeriesStackedFlags.None;

						for (int i = 1; i < m_seriesCount; i++) {
							m_stackedInfo[i] = x1stSeriesFlags | SeriesStackedFlags.UnclusteredFirst;
							m_stackedInfo[i-1] |= xOtherSeries;
						}
					}
				}
			}
			m_firstSeries = 0;
			m_lastSeries = m_seriesCount - 1;

			// With no points, neither InvalidGallery nor the pending gallery check is touched, so
			// the check runs again once data arrives.
			if (m_pointCount == 0)
				return;

			// An irregular gallery keeps GalleryCheck pending so it is checked again, and sets
			// InvalidGallery for the painters.
			if (!isRegular) {
				m_flags |= ScaleFlags.InvalidGallery;
			}
			else {
				m_pendingUpdates &= ~RepaintFlags.GalleryCheck;
			}
		}

		/// <summary>
		/// Reads each pane's plot rectangle and notes whether any of its Y axes has more than one
		/// scale. AdjustAxesMargins skips such panes.
		/// </summary>
		void UpdatePaneBounds()
		{
			for (int i = 0; i < m_paneInfo.Length; i++) {
				Pane p = chart.Panes[i];

				m_paneInfo[i].bounds = p.GetPlotRectangle(this);
				m_paneInfo[i].multipleScales = false;

				foreach (AxisY ay in p.AxisCollection) {
					if (ay.Scales.Count > 1) {
						m_paneInfo[i].multipleScales = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Picks the signs of the depth and wall directions from the view angles. For a rotated
		/// view at AngleY 200, m_zSig is -1 (between 90 and 270) and m_x3DSig is 1 (over 180). A
		/// rotated view with AngleX over 180 draws no floor.
		/// </summary>
		void CalculateSigns3D()
		{
			if (IsFlag(AttributesFlags.Show3D)) {
				int angleY = m_engine3D.AngleY;

				if (!m_rotatedView || angleY <= 90 || angleY >= 270)
					m_zSig = 1;
				else
					m_zSig = -1;

				if (m_rotatedView && angleY > 180)
					m_x3DSig = 1;
				else
					m_x3DSig = -1;
			}
			else {
				m_zSig = 1;
				m_x3DSig = -1;
			}

			int angleX = m_engine3D.AngleX;

			if (m_rotatedView && angleX > 180)
				m_flags &= ~ScaleFlags.Floor;
			else
				m_flags |= ScaleFlags.Floor;
		}

		/// <summary>
		/// Works out the per-point depth and the part of the plot area the oblique projection uses.
		/// Example: m_depth3D 50, one cluster, 2 side by side and volume 79 give dDX 0.5 / (2 ×
		/// 100/80) = 0.2. Unrotated, r = 0.2 × 0.35355 = 0.0707. Width 600 over 10 points gives
		/// depth 59 and dx 4.
		/// </summary>
		void Calculate3DDepth(int volume, ref int width, ref int height)
		{
			double r = 0, dDX = 1;
			int	depth;

			if (IsFlag(AttributesFlags.Show3D)) {
				dDX = m_depth3D / 100d;

				if (m_clusterCount == 1)
					dDX /= m_sideBySideCount * (100d / (volume + 1));

				if (!m_rotatedView)
					r = dDX * (0.35355 * m_clusterCount);
			}

			// Data-driven X has no point slots, so a fixed 40 logical units is used for depth.
			if (m_useXData)
				depth = LogicalToPhysical(40);
			else {
				depth = (int)(width / (m_pointsPerPage + r));

				// Mixed galleries with one cluster, and connected galleries, get at least that
				// same 40-unit minimum.
				if ((m_clusterCount == 1 && IsMulti(MultiFlag.Gallery)) || (chart.AllSeries.TypeProp & GalleryProp.Connected) != 0)
					depth = Math.Max(depth, LogicalToPhysical(40));
			}

			int dx = (int)(depth * r);
			int av = (9 * height) / 10;

			// When the projection would take more than 90% of the height, depth is scaled so dx
			// comes out about equal to that 90%.
			if (dx != 0 && dx > av) {
				int total = (int)(av * (m_pointsPerPage + r) / r);
				depth = (int)(total / (m_pointsPerPage + r));
				dx = (int)(depth * r);
			}

			// The plot area gives dx to the projection at top and right. The caller's width and
			// height shrink too, for later axis sizing.
			m_plotAreaBounds.Y += dx;
			m_plotAreaBounds.Height -= dx;
			m_plotAreaBounds.Width -= dx;
			m_3DProyectionWaste = dx;
			height -= dx;
			width -= dx;

			// In 2D there is no depth, the wall sits at the left edge, and the code returns before
			// the engine is touched.
			if (!IsFlag(AttributesFlags.Show3D)) {
				m_zMax = 0;
				m_xWall = m_plotAreaBounds.Left;
				m_zWall = 1;
				return;
			}

			// The total depth spans all clusters. Continuing the example: 59 × 0.2 × 1 gives
			// m_zMax 11.
			m_zMax = (int)(depth * dDX * m_clusterCount);

			// The back wall goes at far z when depth runs forward, otherwise at 0. The side wall
			// follows m_x3DSig.
			if (m_zSig >= 0)
				m_zWall = Math.Max(m_zMax, 1);
			else
				m_zWall = 0;

			if (m_x3DSig >= 0)
				m_xWall = m_plotAreaBounds.Right;
			else
				m_xWall = m_plotAreaBounds.Left;

			// The engine's z range and view box are widened by the wall thickness on the floor
			// side and on the side-wall side, so walls fit inside the projection.
			int wall = LogicalToPhysical(m_wallWidth);
			m_engine3D.Resize(ref m_chartAreaBounds, -wall, m_zMax + wall, 1);
			Rectangle cb = m_plotAreaBounds;

			if (HasFloor)
				cb.Height += wall;

			cb.Width += wall;

			if (m_x3DSig < 0)
				cb.X -= wall;

			m_engine3D.SelectView(
				ref m_chartAreaBounds,
				ref cb,
				-wall,
				m_zMax + wall);
		}

		/// <summary>
		/// Maps value and category directions to pixel edges. Vertical charts grow values upward
		/// from Bottom. Horizontal charts grow values rightward and place categories from Bottom to
		/// Top.
		/// </summary>
		void SetPixelLimits()
		{	// set ySign, minXPix, maxXPix
			if (m_horizontalChart) {
				m_ySign = 1;
				m_xSign = -1;
				m_minYPix = m_plotAreaBounds.Left;
				m_maxYPix = m_plotAreaBounds.Right;
				m_minXPix = m_plotAreaBounds.Bottom;
				m_maxXPix = m_plotAreaBounds.Top;
			}
			else {
				m_ySign = -1;
				m_xSign = 1;
				m_minYPix = m_plotAreaBounds.Bottom;
				m_maxYPix = m_plotAreaBounds.Top;
				m_minXPix = m_plotAreaBounds.Left;
				m_maxXPix = m_plotAreaBounds.Right;
			}
		}

		/// <summary>
		/// Keeps both the raw data and the processed data view. Other methods use m_data for counts
		/// and m_dataRaw for changes.
		/// </summary>
		internal IDataEx GetData()
		{
			IDualData idd = chart;
			IDataEx idx = idd.RawData;
			m_dataRaw = idx;
			m_data = idd.Data;
			return idx;
		}

		/// <summary>
		/// When margins are pending, it presets the depth and wall for the margin code and clears
		/// the Print flag around CalculateMargins, putting it back if IsPrinting was true before.
		/// </summary>
		void CalculatePlotArea()
		{	// Inner control size changed..
			int angleY = m_engine3D.AngleY;

			if ((m_pendingUpdates & RepaintFlags.Margins) != 0) {
				if (IsFlag(AttributesFlags.Show3D)) {
					m_zMax = 1;

					if (m_rotatedView && angleY > 90 && angleY < 270)
						m_zWall = 0;
					else
						m_zWall = 1;
				}
				else {
					m_zWall = 1;
					m_zMax = 0;
				}

				bool printing = IsPrinting;
				m_flags &= ~ScaleFlags.Print;
				CalculateMargins();

				if (printing)
					m_flags |= ScaleFlags.Print;
			}

			// The plot area is the chart area less the four logical margins turned into pixels.
			// Margins of 35/30/30/30 on a 400-pixel-wide area at 1:1 leave a width of 335.
			m_plotAreaBounds.X = m_chartAreaBounds.Left + LogicalToPhysical(plotMargins.Left);
			m_plotAreaBounds.Y = m_chartAreaBounds.Top + LogicalToPhysical(plotMargins.Top);
			m_plotAreaBounds.Width = m_chartAreaBounds.Width - LogicalToPhysical(plotMargins.Right + plotMargins.Left);
			m_plotAreaBounds.Height = m_chartAreaBounds.Height - LogicalToPhysical(plotMargins.Bottom + plotMargins.Top);
		}

		/// <summary>
		/// Passes every pending command bit to the chart at once, then clears them all.
		/// </summary>
		void ProcessCommands()
		{
			if ((m_pendingUpdates & RepaintFlags.CommandsAll) != 0) {
				chart.UpdateCommands(m_pendingUpdates);
				m_pendingUpdates &= ~RepaintFlags.CommandsAll;
			}
		}

		/// <summary>
		/// Tries three data sources in order and stops at the first that reports a change: bound
		/// data (not at design time), then random sample data, then committed edits. The counts are
		/// then refreshed, and a selection past the new series or point count is cleared.
		/// </summary>
		bool UpdateData()
		{
			IDataEx	dataRaw	= GetData();
			bool	dataChanged = false;

			if (!chart.IsDesignMode) {
				if ((m_pendingUpdates & RepaintFlags.DataBind) != 0) {
					m_pendingUpdates &= ~RepaintFlags.DataBind;

					if (chart.DataSourceSettings.DataProvider != null) {
						chart.DataSourceSettings.ReadData();
						dataChanged = true;
					}
				}
			}

			if (dataChanged == false) {
				// The argument is true only at design time with a bind pending, because outside
				// design mode the bit was cleared above.
				dataChanged = dataRaw.RandomIfNeeded((m_pendingUpdates & RepaintFlags.DataBind) != 0);
			}

			if (dataChanged == false) {
				dataChanged = dataRaw.CommitChanges();
			}

			if (chart.SeriesAttributes != null) {
				chart.SeriesAttributes.SyncWithData(m_data);
			}

			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;

			if (chart.Selection.SelectedPoint >= m_pointCount || chart.Selection.SelectedSeries >= m_seriesCount)
				chart.Selection.ClearSelection();

			return dataChanged;
		}

		/// <summary>
		/// Loads saved personalized settings once per lifetime of this object, with PersLoading set
		/// while Load runs. It returns true only when a load happened.
		/// </summary>
		internal bool AutoLoadPersonalize()
		{
			if (chart.Personalize.AutoLoad) {
				if ((m_flags & ScaleFlags.AutoLoaded) == 0 && !chart.IsDesignMode) {
					chart.Personalize.SetAsDefault();
					m_flags	|= ScaleFlags.AutoLoaded|ScaleFlags.PersLoading;
					chart.Personalize.Load();
					m_flags	&= ~ScaleFlags.PersLoading;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lets chart extensions take part in the layout while IgnoreInvalDraw is set. When the
		/// call returns true, the frame's inside rectangle is merged into bounds.
		/// </summary>
		bool GetChartAreaRectangle(IGraphicsEx graphics, ref Rectangle bounds, bool measure)
		{
			if (chart.ShouldSerializeExtensions()) {
				m_flags |= ScaleFlags.IgnoreInvalDraw;

				if (chart.Extensions.Invoke(LoadStage.Stage1, IPaintXMethod.PaintRecalc, new object[] { graphics, bounds, measure })) {
					Rectangle mrc = chart.Frame.InsideRectangle;
					BorderColors.MergeRectangle(out bounds, ref mrc);
				}

				m_flags &= ~ScaleFlags.IgnoreInvalDraw;
			}
			return false;
		}

		/// <summary>
		/// Recomputes the axis scales from the current data only when asked, clearing the request
		/// first.
		/// </summary>
		bool RecalculateScaleIfNeeded()
		{
			if ((m_pendingUpdates & RepaintFlags.RecalcScale) != 0) {
				m_pendingUpdates &= ~RepaintFlags.RecalcScale;
				chart.RecalculateScaleNow((IDataEx)m_data);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Copies the View3D enabled and cluster settings into the shared attributes and the local
		/// flags, once per request.
		/// </summary>
		void Update3DFlags()
		{
			if ((m_pendingUpdates & RepaintFlags.Update3D) != 0) {
				GlobalAttributes	aa	= chart.AllSeries;

				Attributes			attr = aa.Attributes;
				attr.SetFlag(AttributesFlags.Show3D, chart.View3D.Enabled);
				attr.SetFlag(AttributesFlags.Cluster, chart.View3D.Cluster);
				m_attributesFlags = attr.flags;
				m_pendingUpdates &= ~RepaintFlags.Update3D;
			}
		}

		/// <summary>
		/// Makes each series attribute's Series number equal its place in the collection and
		/// reorders the data to match. With Series values 0, 2, 1, they become 0, 1, 2, and indexes
		/// [0, 2, 1] go to ReorderSeries with the SeriesOrder mask set. The mask is cleared only
		/// when the order is unchanged and also original.
		/// </summary>
		internal void ReorderSeriesByOrder()
		{	// resort series
			if ((m_pendingUpdates & RepaintFlags.ReorderSeries) != 0 && chart.SeriesAttributes != null) {
				m_pendingUpdates	&= ~RepaintFlags.ReorderSeries;
				int[] indexes = new int[chart.SeriesAttributes.Count];
				int index = 0;
				bool isRegular = true;
				bool isOriginalOrder = true;
				foreach (SeriesAttributes	a in chart.SeriesAttributes) {
					int series = a.Series;

					if (series != index) {
						a.Series = index;
						isRegular = false;
					}

					indexes[index++] = series;

					if (series != a.OriginalPosition)
						isOriginalOrder = false;
				}
				if (!isRegular) {
					this.chart.AllSeries.Attributes.multiMask |= MultiFlag.SeriesOrder;
					((IDataEx) m_data).ReorderSeries(indexes);
				}
				else if (isOriginalOrder)
					this.chart.AllSeries.Attributes.multiMask &= ~MultiFlag.SeriesOrder;
			}
		}

		public override bool UseXData
		{
			get
			{
				// Forcing data-driven mode uses the X values whatever the gallery, when there are any.
				if ((chart.ExtraStyle & ChartStyles.ForceDataDriven) != 0)
					return m_data.X.HasData;

				// Without the forced style, X values are used only if they exist and the gallery
				// is an XY type.
				if (!m_data.X.HasData)
					return false;

				return (chart.AllSeries.TypeProp & GalleryProp.XY) != 0L;
			}
		}

		/// <summary>
		/// Builds the frame regions between the chart area and the plot area.
		/// </summary>
		public override Rectangle[] GetMarginsArray()
		{
			Rectangle	a = m_chartAreaBounds,
				b = m_plotAreaBounds;

			return ChartRectangles.BuildFrameRegions(ref a, ref b, chart.NagMessageHeight);
		}

		/// <summary>
		/// Series index mapping is left to the chart.
		/// </summary>
		public override void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount) {
			chart.MapSeriesIndex(seriesIndex, out seriesStart, out seriesCount);
		}

		/// <summary>
		/// rc collects the room axes, 3D walls, Z labels and titles need, using X, Y, Width and
		/// Height as left, top, right and bottom. For each pending side, a non-zero PlotAreaMargin
		/// wins; otherwise a frame margin plus rc is used, or else the default. The result is never
		/// less than rc: with frame Left 0, the axis default 35 and rc.X 50 give 50.
		/// </summary>
		void CalculateMargins()
		{
			int delta;
			int u;
			IGraphicsEx g	= SysaVo.WinForms.Internal.GraphicsEx.CreateMeasuringGraphics();
			// The flags are copied before clearing, so the side tests below still see which
			// margins were asked for.
			RepaintFlags f	= m_pendingUpdates;
			m_pendingUpdates	&= ~(
				RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin |
				RepaintFlags.BottomMargin);

			Rectangle rc	= new Rectangle(0, 0, 0, 0);

			bool hasAxis	= (chart.AllSeries.TypeProp & GalleryProp.Axis) != 0;

			if (hasAxis) {
				if (!m_hideYAxes)
					chart.PaneCollection.AdjustMargins(this, g, f, ref rc);

				chart.AxisXCollection.AdjustMargins(this, g, f, ref rc);

				// In 3D, the wall thickness is added on the wall side and on the floor. When the
				// axis scrolls and scroll bars are shown, at least 8 is used.
				if (IsFlag(AttributesFlags.Show3D)) {
					delta = LogicalToPhysical(m_wallWidth);
					u = delta;

					if (IsStyle(ChartStyles.ScrollBars))
						u = Math.Max(delta, 8);

					if (m_x3DSig >= 0)
						rc.Width += (chart.AxisY.AutoScroll) ? u : delta;
					else
						rc.X += (chart.AxisY.AutoScroll) ? u : delta;

					if (HasFloor)
						rc.Height += (chart.AxisX.AutoScroll) ? u : delta;

					// The oblique projection of an unrotated view moves the plot down and right by
					// 0.35355 of the wall.
					if (!m_rotatedView) {
						int shift = (int)(delta * 0.35355);
						rc.Y += shift;
						rc.Width += shift;
					}

					ILabelCollection	labels = GetZAxisLabels();

					// Cluster labels along the Z axis widen the right margin. The width is turned
					// into pixels only when the out flag is false.
					if (labels != null) {
						Size topMargin;
						bool r;
						topMargin = labels.GetTextExtent(g, chart.AxisX.Font, false, out r);

						if (!r)
							topMargin.Width = LogicalToPhysical(topMargin.Width);

						rc.Width += topMargin.Width;
					}
				}
			}

			if (chart.TitleCollection != null)
				chart.TitleCollection.Repaint4(g, f, ref rc);

			AreaMargins cmRequested = chart.Frame.Margins;
			AreaMargins cmDefault;

			if (hasAxis) {
				cmDefault = new AreaMargins(35, 30, 30, 30);
			} else {
				cmDefault = new AreaMargins(30, 30, 30, 30);
			}

			if ((f & RepaintFlags.LeftMargin) != 0) {
				int i =	chart.PlotAreaMargin.Left;

				if (i == 0) {
					i = cmRequested.Left;

					if (i == 0)
						i = cmDefault.Left;
					else
						i += rc.X;
				}
				plotMargins.Left = Math.Max(i, rc.X);
			}

			if ((f & RepaintFlags.TopMargin) != 0) {
				int i =	chart.PlotAreaMargin.Top;

				if (i == 0) {
					i =	cmRequested.Top;

					if (i == 0)
						i = cmDefault.Top;
					else
						i += rc.Y;
				}
				plotMargins.Top = Math.Max(i, rc.Y);
			}

			if ((f & RepaintFlags.RightMargin) != 0) {
				int i =	chart.PlotAreaMargin.Right;

				if (i == 0) {
					i =	cmRequested.Right;

					if (i == 0)
						i = cmDefault.Right;
					else
						i += rc.Width;
				}

				plotMargins.Right = Math.Max(i, rc.Width);
			}

			if ((f & RepaintFlags.BottomMargin) != 0) {
				// The bottom always includes NagMessageHeight, before the requested value is
				// chosen.
				rc.Height += chart.NagMessageHeight;

				int i =	chart.PlotAreaMargin.Bottom;

				if (i == 0) {
					i =	cmRequested.Bottom;

					if (i == 0)
						i =	cmDefault.Bottom;
					else
						i += rc.Height;
				}

				plotMargins.Bottom =Math.Max(i, rc.Height);
			}
			((IDisposable)g).Dispose();
		}

		/// <summary>
		/// Brings margins up to date when any are pending, then returns them in logical units.
		/// </summary>
		internal void GetAreaMargins(IGraphicsEx graphics, ref Size leftTop, ref Size rightBottom)
		{
			if ((m_pendingUpdates & RepaintFlags.Margins) != 0)
				CalculateMargins();

			leftTop.Width = plotMargins.Left;
			leftTop.Height = plotMargins.Top;
			rightBottom.Width = plotMargins.Right;
			rightBottom.Height = plotMargins.Bottom;
		}

		/// <summary>
		/// Decides whether points and series are drawn forward or backward, so nearer items paint
		/// last. In a rotated view, the engine is probed with test points to see which direction is
		/// visible.
		/// </summary>
		void CalculateDirections()
		{
			Point3D pt;
			m_pointSign = m_seriesSign = 1;

			if (m_rotatedView) {
				if (m_horizontalChart) {
					if (m_engine3D.IsVisible(0, -100, 0, out pt))
						m_pointSign = -1;
				}
				else {
					if (m_engine3D.IsVisible(-100, 0, 0, out pt))
						m_pointSign = -1;
				}

				if (m_clusterCount > 1 && !m_engine3D.IsVisible(0, 0, 100, out pt))
					m_seriesSign = -1;
				else if (m_clusterCount == 1 && m_sideBySideCount > 1)
					m_seriesSign = m_pointSign;
			}
			else if (m_clusterCount > 1 || (!IsFlag(AttributesFlags.Show3D) && m_stacked == Stacked.No && !m_multiStacked))
				m_seriesSign = -1;

			// Makes first and last follow the series sign. For example, first 0 and last 4 with
			// m_seriesSign -1 are swapped to 4 and 0.
			if ((m_firstSeries < m_lastSeries) != (m_seriesSign > 0))
				BorderColors.Swap(ref m_firstSeries, ref m_lastSeries);

			if (chart.AxisX.Inverted)
				m_pointSign = (short)-m_pointSign;
		}

		/// <summary>
		/// Gives each Y axis scale offsets so point labels and markers at the extremes fit inside
		/// the plot. It returns true if any axis changed, and the layout loop then runs again.
		/// </summary>
		bool AdjustAxesMargins(IGraphicsEx graphics)
		{
			bool controlPoints = false;
			int extremesFontHeight = LogicalToPhysical(1);
			Attributes attr = chart.AllSeries.Attributes;

			// When every series shares one label, marker and axis style, room is estimated from a
			// single sample label instead of measuring a full paint.
			bool singleLabelStyle = m_stacked == Stacked.No && !m_multiStacked &&
				(attr.multiMask & (MultiFlag.MarkerShape | MultiFlag.MarkerSize | MultiFlag.PointLabelAlignment |
					MultiFlag.PointLabelAngle | MultiFlag.AxisY | MultiFlag.Gallery | MultiFlag.PointLabels |
					MultiFlag.PointLabelBorderWidth | MultiFlag.PointLabelFont | MultiFlag.MarkerFont)) == 0 &&
				!chart.AllSeries.PointLabelOrganizer.AutoArrange &&
				attr.pointLabels.format == null &&
				attr.GetReqSeries() <= 1;

			if (singleLabelStyle) {
				Axis[] axes = chart.GetAllAxes(false);

				for (int i = 0; i < axes.Length; i++) {
					AxisY y = (AxisY)axes[i];

					if (y.HasScroll)
						continue;

					if (!y.HasData && !y.HasFixedMin && !y.HasFixedMax)
						continue;

					int left = 0;
					int right = 0;

					if (attr.pointLabels.visible) {
						Point offset = SeriesPainter.GetLabelOffset(attr, false, m_ySign, false);
						StringAlignment vertAlign, horzAlign;
						SeriesPainter.GetLabelAlignments(attr, false, out horzAlign, out vertAlign);
						// The sample label is the axis DataMax divided by the unit of its last
						// scale, in the axis's own format.
						string displayValue = attr.axisY.GetEffectiveFormat().FormatNumber(attr.axisY.DataMax / attr.axisY.Scales[attr.axisY.Scales.Count - 1].ScaleUnit);
						DrawText d = new DrawText(attr.pointLabels.textColor, horzAlign, vertAlign, DrawTextStyles.NoClipping, attr.pointLabels.angle * 10);
						Font labelFont = (attr.pointLabels.font != null) ? attr.pointLabels.font : chart.Font;
						Rectangle rc;
						d.GetTextBounds(graphics, labelFont, displayValue, Point.Empty, out rc);
						d.Dispose();
						rc.Offset(offset);

						if (m_horizontalChart) {
							int low = - rc.Left + extremesFontHeight;
							int high = rc.Right + extremesFontHeight;

							// Without a zero break, both ends need room. With one, only the end
							// the bars grow toward needs it, and inversion decides which end that
							// is.
							if (!y.UsesZeroBreak(this)) {
								right = high;
								left = low;
							}
							else if (y.Inverted)
								right = left = low;
							else
								right = left = high;
						}
						else {
							int top = - rc.Top + extremesFontHeight;
							int bottom = rc.Bottom + extremesFontHeight;

							if (!y.UsesZeroBreak(this)) {
								right = top;
								left = bottom;
							}
							else if (y.Inverted)
								right = left = bottom;
							else
								right = left = top;
						}
					}

					// Visible markers need at least their size plus two units at each end.
					if ((attr.galleryType.GetProperties((int)attr.gallery) & GalleryProp.Marker) != 0 && attr.markerShape != 0) {
						right = Math.Max(right, attr.markerSize + extremesFontHeight * 2);
						left = Math.Max(left, attr.markerSize + extremesFontHeight * 2);
					}

					controlPoints |= y.UpdateScaleOffsets(this, left, right);
				}
				return controlPoints;
			}

			// Measuring by painting is skipped in 3D and when the X axis scrolls.
			if (IsFlag(AttributesFlags.Show3D) || chart.AxisX.HasScroll)
				return false;

			// A measure-only paint records each pane's drawn extent in its own
			// MeasureBoundsGraphics.
			SeriesPainter	painter	= new SeriesPainter(chart, null, default(PaintBar));
			painter.m_measureOnly = true;

			MeasureBoundsGraphics[] measureBoundsGraphicsArray = new MeasureBoundsGraphics[m_paneInfo.Length];

			for (int i = 0; i < measureBoundsGraphicsArray.Length; i++)
				measureBoundsGraphicsArray[i] = new MeasureBoundsGraphics();

			if (painter.SetupPaintRange(true)) {
				painter.PaintSeries(measureBoundsGraphicsArray);
				painter.ReleasePaintResources();
			}

			foreach (AxisY y in chart.GetAllAxes(false)) {
				if (y.HasScroll)
					continue;

				if (!y.HasData && !y.HasFixedMin && !y.HasFixedMax)
					continue;

				int pane = y.Pane.Index;

				if (m_paneInfo[pane].multipleScales)
					continue;

				Rectangle bounds = m_paneInfo[pane].bounds;
				Rectangle measured = measureBoundsGraphicsArray[pane].Bounds;
				int left, right;

				// Overflow is how far the painted extent passes the pane bounds along the value
				// direction. Values below zero mean no overflow and are clamped to 0.
				if (m_horizontalChart) {
					left = bounds.Left - measured.Left;
					right = measured.Right - bounds.Right;
				}
				else {
					left = measured.Bottom - bounds.Bottom;
					right = bounds.Top - measured.Top;
				}

				left = Math.Max(0, left);
				right = Math.Max(0, right);
				controlPoints |= y.UpdateScaleOffsets(this, left + extremesFontHeight, right + extremesFontHeight);
			}
			return controlPoints;
		}

		public override bool LegendBoxVisible
		{
			get { return chart.ShouldSerializeLegendBox() ? chart.LegendBox.Visible : false; }
		}
		
		/// <summary>
		/// Z-axis labels are series names and are shown only for a real multi-row cluster, when not
		/// hidden by style, with no legend box and with at least one name.
		/// </summary>
		public override ILabelCollection GetZAxisLabels() {
			if (!IsFlag(AttributesFlags.Cluster))
				return null;
			if (m_clusterCount <= 1)
				return null;
			if (IsStyle(ChartStyles.HideZLabels))
				return null;
			if (LegendBoxVisible)
				return null;
			ILabelCollection r;
			if (chart.HasGallery())
				r = chart.Series as ILabelCollection;
			else
				r = null;
			if (r == null || r.Count == 0)
				return null;
			return r;
		}

		/// <summary>
		/// The stored position stays 0 for data-driven X. A negative position is made positive for
		/// the data grid, and the legend is repainted only if it shows X-axis items.
		/// </summary>
		public override void ScrollDataTo(int position)
		{
			if (position == m_scrollPosition) return;

			m_scrollPosition = m_useXData ? 0 : position;

			if (position < 0)
				position = -position;
			
			if (chart.ShouldSerializeDataGrid() && chart.DataGrid.UseChartSize) {
				chart.DataGrid.ScrollPosition = position;
			}

			if (chart.ShouldSerializeLegendBox()) {
				if (((ILegendItemCollection)chart.AxisX).ShowInLegend)
					chart.Repaint(RepaintFlags.LegendBox);
			}
		}
	}
}
