/*
 * Finds which chart element lies under a screen point by repainting into a one-pixel white bitmap
 * moved so that the point lands on its only pixel, then treating any non-white pixel as a hit.
 * HitTest sets up that bitmap and the paint range, sends the query to a gallery path or a series
 * path, and then releases both. During painting, callbacks such as HitTestPoint,
 * HitTestPointSegment and HitTestMarker read the pixel and store the found element in the shared
 * hitElement field. Galleries that implement IGalleryTypeHitTest are asked directly instead of
 * being painted. The file also draws the real-time loop marker and works out border colors and
 * pens.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


using SysaVo.WinForms.Internal;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;

namespace ChartFX.WinForms {
	internal sealed partial class SeriesPainter : ChartFX.WinForms.Internal.PaintMarkBase {


		/// <summary>
		/// Draws the loop marker at the head position when the control shows real-time data in a loop.
		/// </summary>
		private void PaintMarkers() {
			// The marker is skipped when printing. In loop mode it marks the point just before the
			// head, and a head of 0 wraps to the last point.
			if (!m_scaleInfo.IsPrinting) {
				if ((chartModel.RealTime.Mode == RealTimeMode.Loop)) {
					int pointIndex;
					double xValue;
					int screenValue;
					Pen penLoop;
					if (m_scaleInfo.m_data.RealTimeHeadPosition == 0) {
						pointIndex = m_scaleInfo.m_pointCount - 1;
					} else {
						pointIndex = m_scaleInfo.m_data.RealTimeHeadPosition - 1;
					}
					// Draws only when the point is on the current page; with scroll 10 and 20
					// points per page, indexes 10 through 29 qualify.
					if ((pointIndex >= m_scaleInfo.m_scrollPosition) && (pointIndex - m_scaleInfo.m_scrollPosition < m_scaleInfo.m_pointsPerPage)) {
						xValue = GetXValue(0, pointIndex, m_attributesGlobal.axisX, m_attributesGlobal.typeProp);
						// Unless the gallery is centered, the x value moves half a point before it
						// is turned into a screen coordinate.
						if ((m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0) {
							xValue = xValue + 0.5;
						}
						screenValue = m_attributesGlobal.axisX.ValueToAbsolute(m_scaleInfo, m_attributesGlobal.axisX.Scale, xValue);
						penLoop = chartModel.RealTime.LoopMarker.CreatePen(chartModel.RealTime.LoopMarker.Color);
						// Horizontal charts swap axes, so the marker line is drawn with the depth
						// grid-line routine there and with the width routine otherwise.
						if (m_scaleInfo.m_horizontalChart) {
							DrawDepthGridLines(penLoop, screenValue, false);
						} else {
							DrawWidthGridLines(penLoop, screenValue, false);
						}
						penLoop.Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Raised and Dark both give the dark variation. Opposite gives the dark one for a key with
		/// brightness 0.5 or more and the highlight otherwise. Any other effect gives Transparent.
		/// </summary>
		internal static Color GetBorderColor(BorderEffect borderFx, Color key) {
			Color backColor, colorDark, colorLight, colorHighlight;
			BorderColors.GetColorVariations(key, out backColor, out colorDark, out colorLight, out colorHighlight);
			switch (borderFx) {
				case BorderEffect.Raised: return colorDark;
				case BorderEffect.Light: return colorLight;
				case BorderEffect.Dark: return colorDark;
				case BorderEffect.Opposite: return (key.GetBrightness() >= 0.5) ? colorDark : colorHighlight;
				default: return Color.Transparent;
			}
		}
		/// <summary>
		/// The new pen takes the border color, the key pen's width and, when it is not solid, the
		/// key pen's dash style. The caller owns the returned pen and must dispose it.
		/// </summary>
		internal static Pen CreateBorderPen(Pen key, Color borderColorKey, BorderEffect borderFx) {
			borderColorKey = GetBorderColor(borderFx, borderColorKey);
			Pen penNoDiff = new Pen(borderColorKey, key.Width);
			if (key.DashStyle != DashStyle.Solid) {
				penNoDiff.DashStyle = key.DashStyle;
			}
			return penNoDiff;
		}


		/// <summary>
		/// Runs PaintSeries with a null argument.
		/// </summary>
		private void ClearGraphics() {
			PaintSeries(null);
		}

		
		

		#region Hit testing

		/// <summary> Returns the element under the given point and the type of area that was hit.</summary>
		public IHitTestElement HitTest(int x, int y, out HitType hitType) {
			// hitType stays Background unless the point falls in the plot of a gallery with axes.
			hitType = HitType.Background;
			if (!HasValidationError()) {
				return null;
			}
			bool inPlot;
			System.Drawing.Rectangle plotAreaBounds;
			plotAreaBounds = m_scaleInfo.m_plotAreaBounds;
			// The bounds grow by the 3D projection size to the right and upward, and the bottom
			// stays fixed. With bounds (10,20,100,80) and a size of 5 they become (10,15,105,85).
			plotAreaBounds.Width += m_scaleInfo.m_3DProyectionWaste;
			plotAreaBounds.Height += m_scaleInfo.m_3DProyectionWaste;
			plotAreaBounds.Y -= m_scaleInfo.m_3DProyectionWaste;
			inPlot = plotAreaBounds.Contains(x, y);
			// The hit bitmap must exist before any painting, because every callback reads its
			// pixel. It is released only after the test ends.
			CreateHitTestGraphics(x, y);
			if (inPlot && ((m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0)) {
				hitType = HitType.InsideArea;
			}
			IHitTestElement htElem;
			// If SetupPaintRange fails, the result is null, but paint resources and the hit bitmap
			// are still released.
			if (SetupPaintRange(true)) {
				if ((m_attributesGlobal.typeProp & GalleryProp.Axis) != 0) {
					htElem = HitTestGallery(inPlot, x, y);
				} else {
					htElem = HitTestSeries(inPlot, x, y);
				}
			} else {
				htElem = null;
			}
			ReleasePaintResources();
			DisposeHitTestGraphics();
			return htElem;
		}
		#region HitTestSeries
		private IHitTestElement HitTestSeries(bool inPlot, int x, int y) {
			IHitTestElement htElem = HitTestElements(inPlot, x, y, false);
			if (htElem != null) {
				return htElem;
			}
			if (!inPlot) {
				return null;
			}
			int seriesCount = m_scaleInfo.m_seriesCount;
			int pointWidth, hitPoint;
			// A grid layout is used when more than one series is visible and the gallery is
			// one-series-per-item or multi-gallery. Each cell then holds its own series.
			if ((m_scaleInfo.m_visibleSeriesCount > 1) && (((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0) || IsMulti(MultiFlag.Gallery))) {
				int seriesPerItem = (m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_clusterCount + 1);
				pointWidth = ComputeGridColumns();
				// Rows round up. With 4 series per item and 2 columns there are 2 rows, so in a
				// 200x100 plot each cell is 100x50. A point at offset (150,60) gives cell (1,1)
				// and hitPoint 3.
				int itemRow = (seriesPerItem + pointWidth - 1) / pointWidth;
				int hitWidth = m_scaleInfo.m_plotAreaBounds.Width / pointWidth;
				int hitHeight = m_scaleInfo.m_plotAreaBounds.Height / itemRow;
				int hitX = (x - m_scaleInfo.m_plotAreaBounds.Left) / hitWidth;
				int hitY = (y - m_scaleInfo.m_plotAreaBounds.Top) / hitHeight;
				hitPoint = hitY * pointWidth + hitX;

				int hitSeries = 0;
				// When every series is visible and there is no multi-gallery, the cell maps
				// straight to a series by multiplying by the series each item needs; otherwise
				// visible series are counted one by one, each step skipping RequiredSeries slots.
				if (!IsMulti(MultiFlag.Gallery) && (m_scaleInfo.m_visibleSeriesCount == seriesCount)) {
					hitSeries = hitPoint * m_attributesGlobal.GetReqSeries();
				} else {
					int visibleIndex = 0;
					while (hitSeries < seriesCount) {
						SeriesAttributes seriesAttributes = chartModel.GetSeries(hitSeries);
						if (seriesAttributes.Visible) {
							if (visibleIndex >= hitPoint) {
								break;
							}
							visibleIndex++;
						}
						hitSeries += seriesAttributes.RequiredSeries;
					}
				}

				// If each item holds one series, the range runs from the hit series to the last
				// series. Otherwise only the hit series is tested.
				if (seriesPerItem == 1) {
					m_firstSeries = hitSeries;
					m_lastSeries = seriesCount - 1;
				} else {
					m_lastSeries = m_firstSeries = hitSeries;
				}
				// A cell past the last series, such as an empty cell in the final row, hits
				// nothing.
				if (hitSeries >= seriesCount) {
					return null;
				}
			} else {
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				pointWidth = 1;
				hitPoint = -1;
			}

			AttributesBase[] attrBases = new AttributesBase[Math.Abs(m_lastSeries - m_firstSeries) + 1];
			for (int seriesIndex = m_firstSeries; seriesIndex <= m_lastSeries; seriesIndex++) {
				attrBases[seriesIndex - m_firstSeries] = GetSeriesAttributes(seriesIndex);
			}

			// All series in the range are tested with the gallery type of the first one.
			IGalleryType galType = attrBases[0].galleryType;
			IGalleryTypeHitTest galleryTypeHit = galType as IGalleryTypeHitTest;
			if (galleryTypeHit != null) {
				for (int attrIndex = 0; attrIndex < attrBases.Length; attrIndex++) {
					AttributesBase attrBase = attrBases[attrIndex];
					ComputeSeriesRect(pointWidth, hitPoint, (int)attrBase.volume);
					// Each series gets its own rectangle first and is then tested alone. The first
					// element found is returned.
					htElem = galleryTypeHit.HitTest(this, new AttributesBase[] { attrBase }, x, y);
					if (htElem != null) {
						return htElem;
					}
				}
			} else {
				// Without a hit-test gallery, the series are painted into the hit bitmap with axes
				// off and the 3D engine reset. Any hit comes back through hitElement, which the
				// paint callbacks set.
				m_hasAxes = false;
				Reset3DEngine();
				galType.Paint(this, attrBases, null);
				RestoreEngine3D();
			}
			return hitElement;
		}
		#endregion HitTestSeries
		#region Hit test functions
		/// <summary>
		/// The order sets priority: X axes, then panes (only when checkAxes is set and the style is
		/// not OnlyChart), then titles (only for points outside the plot).
		/// </summary>
		private IHitTestElement HitTestElements(bool inPlot, int x, int y, bool checkAxes) {
			IHitTestElement htElem;
			System.Drawing.Rectangle[] recArray;
			recArray = m_scaleInfo.GetMarginsArray();
			if (checkAxes && !IsStyle(ChartStyles.OnlyChart)) {
				htElem = chartModel.AxisXCollection.HitTest(this, recArray, x, y, false);
				if (htElem != null) {
					return htElem;
				}

				htElem = chartModel.PaneCollection.HitTest(this, recArray, x, y, false);
				if (htElem != null) {
					return htElem;
				}
			}
			if (!inPlot && chartModel.TitleCollection != null) {
				htElem = chartModel.TitleCollection.HitTest(this, recArray);
				if (htElem != null) {
					return htElem;
				}
			}
			return null;
		}
		/// <summary>
		/// Same axis-then-pane order as HitTestElements, but it passes true to the collections and
		/// never checks titles.
		/// </summary>
		private IHitTestElement HitTestPaneAxes(int x, int y, bool checkAxes) {
			IHitTestElement htElem;
			System.Drawing.Rectangle[] recArray;
			recArray = m_scaleInfo.GetMarginsArray();
			if (!checkAxes || IsStyle(ChartStyles.OnlyChart)) {
				return null;
			}
			htElem = chartModel.AxisXCollection.HitTest(this, recArray, x, y, true);
			if (htElem != null) {
				return htElem;
			}
			htElem = chartModel.PaneCollection.HitTest(this, recArray, x, y, true);
			if (htElem != null) {
				return htElem;
			}
			return null;
		}
		/// <summary>
		/// Hit test when the gallery draws its own axes.
		/// </summary>
		private IHitTestElement HitTestGallery(bool inPlot, int x, int y) {
			IHitTestElement htElem = null;
			htElem = HitTestPaneAxes(x, y, true);
			if (htElem != null) {
				return htElem;
			}

			// The stacked state is kept in hasStackedLayout so that PrepareHitTest can tell later
			// whether an earlier hit may be replaced.
			bool stacked = m_attributesGlobal.stacked != Stacked.No ? true : m_scaleInfo.m_multiStacked;
			hasStackedLayout = stacked;
			GlobalAttributes attrGlobal;
			attrGlobal = chartModel.AllSeries;
			IGalleryTypeHitTest galType = attrGlobal.GalleryType as IGalleryTypeHitTest;
			if (galType != null) {
				int seriesIndex, pointIndex;
				int seriesCount = m_scaleInfo.m_seriesCount;
				AttributesBase[] attrBases = new AttributesBase[seriesCount];
				seriesIndex = m_firstSeries;
				// Gathers one entry for each series, starting at m_firstSeries and stepping by
				// m_seriesSign, so the order can run backward.
				for (pointIndex = 0; pointIndex < seriesCount; seriesIndex += m_seriesSign, pointIndex++) {
					attrBases[pointIndex] = GetSeriesAttributes(seriesIndex);
				}
				htElem = galType.HitTest(this, attrBases, x, y);
				if (htElem != null) {
					return htElem;
				}
			} else if (inPlot && ((m_attributesGlobal.typeProp & GalleryProp.NoDetect) == 0)) {
				PaintSeries(null);
			}
			// A hit set during painting comes before axes, panes and titles.
			if (hitElement != null) {
				return hitElement;
			}
			htElem = HitTestElements(inPlot, x, y, true);
			return htElem;
		}
		/// <summary>
		/// Returns true only when a hit is already stored and the layout is not stacked. In a
		/// stacked layout the pixel goes back to white, so the next HitTestCheck reports only
		/// drawing made after this call.
		/// </summary>
		private bool PrepareHitTest() {
			if (m_hitTesting && hitElement != null) {
				if (!hasStackedLayout) {
					return true;
				}
				ResetHitTest();
			}
			return false;
		}
		#endregion HitTestFunctions

		#region HitTestPoint
		public override bool HitTestPoint(int pointX, int pointY) {
			// Every paint callback does nothing outside hit testing and records a hit only when
			// the pixel has changed.
			if (!m_hitTesting) {
				return false;
			}
			if (!HitTestCheck()) {
				return false;
			}
			hitElement = new PointHitElement(chartModel, pointX, pointY, true, false);
			return true;
		}
		public override bool HitTestPointSegment(int pointX, int pointIndex, bool lineMarker) {
			if (!m_hitTesting) {
				return false;
			}
			if (!HitTestCheck()) {
				return false;
			}
			// When moving forward and the segment starts at the first painted point, the index
			// moves back one; with m_firstPoint 5 it becomes 4.
			if (pointIndex == m_firstPoint && m_pointSign > 0) {
				pointIndex--;
			}
			hitElement = new PointHitElement(chartModel, pointX, pointIndex, false, lineMarker);
			return true;
		}
		public override ChartFX.WinForms.Internal.IHitTestElement SetHitPoint(int seriesIndex, int pointIndex, bool isVertical, ChartFX.WinForms.Internal.GalleryProp typeProp) {
			// The last flag is true only when typeProp has both Connected and Marker.
			hitElement = new PointHitElement(chartModel, seriesIndex, pointIndex, isVertical, (typeProp & (GalleryProp.Connected|GalleryProp.Marker))==(GalleryProp.Connected|GalleryProp.Marker));
			return hitElement;
		}
		private bool HitTestMarker(AttributesBase attrBase, int pointIndex, Point point, bool force) {
			if (!m_hitTesting) {
				return false;
			}
			// force records the marker even if the pixel is still white. Here the last flag is the
			// reverse of the one in SetHitPoint.
			if (!force && !HitTestCheck()) {
				return false;
			}
			PointHitElement pointElement = new PointHitElement(chartModel, attrBase.seriesIndex, pointIndex, true, !((attrBase.typeProp & (GalleryProp.Connected | GalleryProp.Marker)) == (GalleryProp.Connected | GalleryProp.Marker)));
			hitElement = pointElement;
			Rectangle rc;
			int radiusX, radiusY;
			short sMarkSize = attrBase.markerSize;
			radiusY = sMarkSize;
			radiusX = sMarkSize;
			// The track area is a square of side twice the marker size around the point; size 4 at
			// (50,30) gives (46,26,8,8).
			rc = new Rectangle(point.X - radiusX, point.Y - radiusY, radiusX * 2, radiusY * 2);
			pointElement.SetTrackArea(rc, attrBase.typeProp, (int)attrBase.markerSize);
			return true;
		}
		/// <summary>
		/// The selection callbacks are empty overrides, so they have no effect during hit testing.
		/// </summary>
		public override void SelectSeriesPointUIObject(int series, int Row, bool isVertical) {
			return;
		}
		public override void SelectSeriesUIObject(int series) {
			return;
		}
		public override void SelectPointUIObject(int Row) {
			return;
		}
		private IGraphicsEx CreateHitTestGraphics(int x, int y) {
			hitBitmap = new Bitmap(1, 1);
			hitBitmap.SetPixel(0, 0, Color.White);
			m_gx = GraphicsEx.FromImage(hitBitmap, false);
			// Shifting by (-x,-y) makes whatever is drawn at the tested point land on pixel (0,0).
			m_gx.TranslateTransform(-x, -y, MatrixOrder.Prepend);
			// With smoothing off, edges are not blended, so the pixel changes only where a shape
			// covers the point.
			m_gx.Smooth = SmoothFlags.None;
			m_hitTestPoint = new Point(x, y);

			return m_gx;
		}
		private void DisposeHitTestGraphics() {
			hitBitmap.Dispose();
			((IDisposable)m_gx).Dispose();
		}
		public override bool HitTestCheck() {
			Color c = hitBitmap.GetPixel(0, 0);
			// Alpha is ignored. Any color other than pure white counts as a hit, so drawing in
			// pure white reads as no hit.
			return !(c.R == 255 && c.G == 255 && c.B == 255);
		}
		public override void ResetHitTest() {
			hitBitmap.SetPixel(0, 0, Color.White);
		}
		#endregion HitTestPoint
		#endregion HitTesting

		private sealed partial class ElementDisposer : IDisposable {
			/// <summary>
			/// Starts with room for two series slots.
			/// </summary>
			public ElementDisposer() {
				slots = new SeriesSlot[2];
			}
		}
	}
}
