/*
 * Turns each visible series into pixel-positioned LogicalItem arrays and hands them to the series'
 * gallery type for painting or hit testing. PaintSeries walks series in the m_seriesSign direction
 * and groups consecutive side-by-side series into one pass. For each scale of a series' Y axis, it
 * fills one item array per series. It also accumulates per-column stack tops and totals in a
 * StackValues table kept per axis. Per-pane slot offsets carry depth and side-by-side positions
 * from one series to the next, so the order of series changes the layout. Labels are painted once
 * at the end.
 */
namespace ChartFX.WinForms {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	using ChartFX.WinForms.Internal;
	using System.Drawing;

	internal sealed partial class SeriesPainter : PaintMarkBase {
		public void PaintSeries(IGraphicsEx[] gxs) {
			// Inclusive point range that works in either direction, for example first 5 and last 2
			// gives 4 columns.
			int pointCount = Math.Abs(m_lastPoint - m_firstPoint) + 1;
			// The extra element leaves room for the ItemsEndMarker written after the last kept
			// point.
			LogicalItem[] previousItems = new LogicalItem[pointCount + 1];
			LogicalItem[] recycledItems = null;
			SlotOffsets[] slotOffsets = new SlotOffsets[chartModel.Panes.Count];
			for (int pane = 0; pane < slotOffsets.Length; pane++) {
				// Reverse traversal starts at the last depth and side slot and counts down, for
				// example depth 3 starts at 2; forward traversal starts at 0.
				slotOffsets[pane].depth = (m_seriesSign > 0) ? 0 : m_scaleInfo.m_paneInfo[pane].depth - 1;
				slotOffsets[pane].sideBySide = (m_seriesSign > 0) ? 0 : m_scaleInfo.m_paneInfo[pane].sideBySide - 1;
				// With a single depth row the side slot is pre-shifted one step against the
				// direction, because the first side-by-side series advances it before use, so
				// forward traversal goes from -1 to 0.
				if (m_scaleInfo.m_paneInfo[pane].depth <= 1)
					slotOffsets[pane].sideBySide -= m_seriesSign;
			}
			IData data = m_scaleInfo.m_data;
			Dictionary<AxisY, StackValues[]> reals = null;
			// Stack tables exist only for stacked or multi-stacked charts; otherwise reals stays
			// null and no tops are tracked.
			if ((m_attributesGlobal.stacked != Stacked.No) || m_scaleInfo.m_multiStacked) {
				reals = new Dictionary<AxisY, StackValues[]>();
				Axis[] axes = chartModel.GetAllAxes(false);
				for (int axisIndex = 0; (axisIndex < axes.Length); axisIndex++) {
					AxisY axisY = ((AxisY)(axes[axisIndex]));
					StackValues[] reals_axis = new StackValues[pointCount];
					// Totals are summed only for 100% stacking or cone, pyramid or multiple bar
					// shapes; otherwise they stay zero while tops still accumulate.
					if ((m_attributesGlobal.stacked == Stacked.Stacked100) || (m_attributesGlobal.barShape == BarShape.Cone) || (m_attributesGlobal.barShape == BarShape.Pyramid) || IsMulti(MultiFlag.BarShape)) {
						// Dividing totals by 100 makes the later value/total come out in 0–100.
						// For example, totals 150 and -50 become 1.5 and -0.5, the total is 2, and
						// a value of 50 becomes 25. This is skipped when labels are already
						// formatted as percentages.
						bool percent = (m_attributesGlobal.stacked == Stacked.Stacked100) && !m_attributesGlobal.axisY.LabelsFormat.IsPercentage;
						for (int pointColumn = 0, point = m_firstPoint; point * m_pointSign <= m_lastPoint * m_pointSign; pointColumn++, point += m_pointSign) {
							this.SumAxisValues(point, axisY, data, out reals_axis[pointColumn].positiveTotal, out reals_axis[pointColumn].negativeTotal);
							if (percent) {
								reals_axis[pointColumn].positiveTotal /= 100;
								reals_axis[pointColumn].negativeTotal /= 100;
							}
						}
					}
					reals.Add(axisY, reals_axis);
				}
			}
			// The same two ClippingInfo objects are referenced by every item, so clipping state is
			// shared across all series.
			ClippingInfo[] clippings = new ClippingInfo[2]{new ClippingInfo(), new ClippingInfo()};
			Point3D viewPoint = new Point3D();
			if (m_scaleInfo.IsFlag(AttributesFlags.Show3D))
				m_scaleInfo.m_engine3D.IsVisible(m_scaleInfo.m_horizontalChart ? 100 : 0, m_scaleInfo.m_horizontalChart ? 0 : 100, 0, out viewPoint);
			bool finished = false;
			int series = m_firstSeries;
			// finished is set once a hit test resolves and stops every remaining series and scale.
			while (!finished && (series * m_seriesSign <= m_lastSeries * m_seriesSign)) {
				SeriesAttributes serAttrs = chartModel.GetSeries(series);
				int groupCount = serAttrs.ResolveSeriesCount();
				// In reverse order, a group's attributes come from its first series, which lies
				// groupCount-1 behind.
				if ((m_seriesSign < 0) && (groupCount > 1))
					serAttrs = chartModel.GetSeries(series - (groupCount - 1));
				int serCount = 0;
				AxisY mainAxisY_current = serAttrs.AxisY;
				// A series whose axis pane is not in the chart is skipped on its own.
				if (!chartModel.Panes.Contains(mainAxisY_current.Pane)) {
					series += m_seriesSign;
					continue;
				}
				int layoutColumn = mainAxisY_current.Pane.Index;
				int localDepth = Math.Max(m_scaleInfo.m_paneInfo[layoutColumn].depth, 1);
				// In 3D with one depth row, consecutive side-by-side series that share pane and Y
				// axis are painted as one pass. Counting starts with the current series, so
				// serCount is at least 1.
				if (((serAttrs.TypeProp & GalleryProp.SideBySide) != 0) && chartModel.View3D.Enabled && (localDepth == 1)) {
					for (int seriesTemp = series; seriesTemp * m_seriesSign <= m_lastSeries * m_seriesSign; seriesTemp += m_seriesSign) {
						SeriesAttributes nextAttrs = chartModel.GetSeries(seriesTemp);
						if (((nextAttrs.TypeProp & GalleryProp.SideBySide) == 0) || !ReferenceEquals(nextAttrs.Pane, serAttrs.Pane) || !ReferenceEquals(nextAttrs.AxisY, serAttrs.AxisY))
							break;
						serCount++;
					}
				}
				else
					serCount = serAttrs.ResolveSeriesCount();
				AxisX axisX = serAttrs.AxisX;
				GalleryProp serColTypeProp = serAttrs.TypeProp;
				bool useMarkerClip = !IsFlag(AttributesFlags.Show3D) || ((serColTypeProp & GalleryProp.NoValueClipping) != 0);
				bool forceClippingRegion = ((serColTypeProp & GalleryProp.ForceClippingRegion) != 0);
				double volume = serAttrs.Volume / 100d;
				bool oneSeries = (serCount == 1);
				int sideBySide = m_scaleInfo.m_paneInfo[layoutColumn].sideBySide;
				bool centered = ((serColTypeProp & GalleryProp.Centered) != 0);
				bool stacked = m_scaleInfo.IsSeriesStacked(series);
				int depthSlot = slotOffsets[layoutColumn].depth;
				// Depth is split evenly per row and shrunk by volume only when there are several
				// rows; zPixel centres the slot. For example, zMax 90, depth 3, volume 0.8 and
				// depth slot 1 give 30, 24 and 30+3=33.
				double depthWithScroller = (double)m_scaleInfo.m_zMax / (double)localDepth;
				double slotDepth = (localDepth > 1) ? depthWithScroller * volume : depthWithScroller;
				int slotDepthPixels = (int)slotDepth;
				int zPixel = (int)(depthSlot * depthWithScroller + (depthWithScroller - slotDepth) / 2d);
				bool usePieClip = ((serColTypeProp & GalleryProp.Connected) != 0) && ((serColTypeProp & GalleryProp.ClipStraight) == 0);
				bool useARC = data.YFrom.HasData && ((serColTypeProp & GalleryProp.UseIniValues) != 0);
				// move is true when items have their own start values, either from YFrom or from a
				// stacked series below.
				bool move = useARC || (stacked && m_scaleInfo.HasSeriesBelow(series));
				int series_save = series;
				Collection<AxisScale> axes = mainAxisY_current.Scales;
				if (gxs != null)
					m_gx = gxs[layoutColumn];
				bool hasMultipleAxes = axes.Count > 1;
				StackValues[] reals_current = null;
				StackValues[] reals_saved = null;
				if (reals != null) {
					reals_saved = reals_current = reals[mainAxisY_current];
					if (hasMultipleAxes) {
						reals_saved = new StackValues[pointCount];
						Array.Copy(reals_current, reals_saved, reals_saved.Length);
					}
				}
				int axesLeft = axes.Count;
				int sideSlot = slotOffsets[layoutColumn].sideBySide;
				for (int axisIndex = 0; !finished && (axisIndex < axes.Count); axisIndex++) {
					// In 3D, scales are visited back to front when the viewer has z ≥ 0 or the
					// axis is inverted.
					bool reverse = m_scaleInfo.IsFlag(AttributesFlags.Show3D) && ((viewPoint.z >= 0) || mainAxisY_current.Inverted);
					AxisScale scaleY = axes[reverse ? (axes.Count - 1 - axisIndex) : axisIndex];
					axesLeft--;
					if (reals_current != reals_saved)
						Array.Copy(reals_saved, reals_current, reals_saved.Length);
					Rectangle visMarkerBounds, seriesBoundingRect;
					this.ComputeScaleBounds(layoutColumn, mainAxisY_current, scaleY, axisX, out visMarkerBounds, out seriesBoundingRect);
					// A scale with empty bounds or extreme From/To is skipped; the series advances
					// only when this was its last scale.
					if (seriesBoundingRect.IsEmpty || (scaleY.From == (DataUnit)double.MaxValue) || (scaleY.To == (DataUnit)(-1.79769313486231e+308))) {
						if (axesLeft == 0)
							series += m_seriesSign;
						continue;
					}
					double yOrigin = mainAxisY_current.GetBaseValue(m_scaleInfo);
					LogicalItem[][] axisPointsDes = new LogicalItem[serCount][];
					AttributesBase[] localSeriesAttrs = new AttributesBase[serCount];
					bool useClip = hasMultipleAxes || forceClippingRegion;
					// Each scale pass rewinds series and side slot so the same group is laid out
					// again on the new scale.
					series = series_save;
					slotOffsets[layoutColumn].sideBySide = sideSlot;
					for (int localSeries = 0; (localSeries < serCount); localSeries++) {
						localSeriesAttrs[localSeries] = GetSeriesAttributes(series);
						if (!localSeriesAttrs[localSeries].IsFlag(AttributesFlags.HideSeries)) {
							localSeriesAttrs[localSeries].bounds = visMarkerBounds;
							stacked = m_scaleInfo.IsSeriesStacked(series);
							bool sideBySideSlot = !stacked && (localDepth == 1) && ((serColTypeProp & GalleryProp.SideBySide) != 0);
							// The side slot advances once per groupCount series, so series inside
							// a group share a slot.
							if (sideBySideSlot && (localSeries % groupCount == 0))
								slotOffsets[layoutColumn].sideBySide += m_seriesSign;
							int slot = slotOffsets[layoutColumn].sideBySide;
							// A lone unclustered bar or Gantt series outside side-by-side slots,
							// with no stacked neighbours, is shifted one slot in the series
							// direction.
							if (((serAttrs.Gallery == Gallery.Bar) || (serAttrs.Gallery == Gallery.Gantt)) && !IsFlag(AttributesFlags.Cluster) && !sideBySideSlot && (sideBySide == 1) && !m_scaleInfo.HasSeriesAbove(series) && !m_scaleInfo.HasSeriesBelow(series))
								slot += m_seriesSign;
							localSeriesAttrs[localSeries].scaleY = scaleY;
							if (recycledItems != null) {
								axisPointsDes[localSeries] = recycledItems;
								recycledItems = null;
							}
							else
								axisPointsDes[localSeries] = new LogicalItem[pointCount + 1];
							LogicalItem[] items = axisPointsDes[localSeries];
							int localIndex = 0;
							bool discontinued = false;
							for (int point = m_firstPoint, position = 0; point * m_pointSign <= m_lastPoint * m_pointSign; point += m_pointSign, position++) {
								// Without interpolation, the next visible point gets ForceBreak.
								// Multi-series passes keep a Hidden placeholder so indexes line up
								// across series; single series drop the point.
								if (data.IsHidden(series, point)) {
									if (!data.InterpolateHidden)
										discontinued = true;
									if (!oneSeries) {
										items[localIndex].flags = LogicalItemFlags.Hidden;
										localIndex++;
									}
									continue;
								}
								AttributesBase attributes = GetPointAttributes(localSeriesAttrs[localSeries], point);
								volume = attributes.volume / 100d;
								items[localIndex].pointIndex = point;
								items[localIndex].clippingInfo = clippings;
								items[localIndex].flags = discontinued ? LogicalItemFlags.ForceBreak : LogicalItemFlags.None;
								double value = data.Y[series, point];
								double value_from = 0;
								// Values stack on the running top of the same sign, so a top of 10
								// and a value of 5 give from 10 and value 15.
								if (stacked) {
									if (value < 0)
										value_from = reals_current[position].negativeTop;
									else
										value_from = reals_current[position].positiveTop;
									value += value_from;
								}
								else if (useARC && !DataUnit.IsValueHidden(data.YFrom[series, point]))
									value_from = data.YFrom[series, point];
								else
									value_from = yOrigin;
								// Storing the cumulative value as the new top lets the next
								// stacked series build on it.
								if (reals_current != null) {
									if (value < 0) {
										reals_current[position].negativeTop = value;
										items[localIndex].pointTotal = reals_current[position].negativeTotal;
									}
									else {
										reals_current[position].positiveTop = value;
										items[localIndex].pointTotal = reals_current[position].positiveTotal;
									}
									if (m_attributesGlobal.stacked == Stacked.Stacked100) {
										double total = reals_current[position].positiveTotal - reals_current[position].negativeTotal;
										value /= total;
										value_from /= total;
									}
								}
								items[localIndex].yValue = value;
								items[localIndex].yValuePixel = mainAxisY_current.ValueToAbsolute(m_scaleInfo, scaleY, value);
								items[localIndex].yFromValue = value_from;
								items[localIndex].yFromValuePixel = mainAxisY_current.ValueToAbsolute(m_scaleInfo, scaleY, value_from);
								double xValue = GetXValue(series, point, axisX, serColTypeProp);
								items[localIndex].xValue = xValue;
								if (centered) {
									items[localIndex].xValuePixel = axisX.ValueToAbsolute(m_scaleInfo, axisX.Scale, xValue);
									items[localIndex].slotWidth = 0;
								}
								else {
									// Slot width in axis units is volume/sideBySide, and
									// move_correct centres the occupied part. For example, x 3,
									// volume 0.8, sideBySide 2 and slot 1 give a span of 3.5 to
									// 3.9.
									double slotWidthValue = volume / sideBySide;
									double move_correct = (1d - volume) / 2d;
									int xValuePixel = axisX.ValueToAbsolute(m_scaleInfo, axisX.Scale, xValue + move_correct + slot * slotWidthValue);
									int slotWidth = axisX.ValueToAbsolute(m_scaleInfo, axisX.Scale, xValue + move_correct + (slot + 1) * slotWidthValue);
									// Swapping handles inverted axes so xValuePixel is the left
									// edge and the width stays positive.
									if ((xValuePixel > slotWidth))
										BorderColors.Swap(ref xValuePixel, ref slotWidth);
									items[localIndex].xValuePixel = xValuePixel;
									items[localIndex].slotWidth = Math.Abs(slotWidth - xValuePixel);
								}
								items[localIndex].zPixel = zPixel;
								items[localIndex].slotDepth = slotDepthPixels;
								bool skip;
								// A skipped item keeps localIndex, so the next point overwrites
								// it; useClip stays set once any item needs clipping.
								useClip |= this.ClipLogicalItem(usePieClip, ref seriesBoundingRect, localIndex, items, useMarkerClip, move, out skip);
								if (!skip) {
									localIndex++;
									discontinued = false;
								}
							}
							// There is always room here because the array has pointCount+1
							// elements.
							items[localIndex].flags = LogicalItemFlags.ItemsEndMarker;
						}
						// The group loop stops after m_lastSeries even if serCount would go
						// further.
						bool lastSeries = (series == m_lastSeries);
						series += m_seriesSign;
						if (lastSeries)
							break;
					}
					// A single hidden series paints nothing and leaves item recycling untouched.
					if ((serCount == 1) && localSeriesAttrs[0].IsFlag(AttributesFlags.HideSeries))
						continue;
					if (IsFlag(AttributesFlags.Show3D) && m_scaleInfo.m_rotatedView && !forceClippingRegion)
						useClip = false;
					// When measuring, markers and then the gallery are each probed, and a resolved
					// hit test ends all painting.
					if (m_measureOnly) {
						this.PaintHitTestedMarkers(localSeriesAttrs, axisPointsDes);
						if (this.PrepareHitTest()) {
							finished = true;
							break;
						}
						localSeriesAttrs[0].galleryType.Paint(this, localSeriesAttrs, axisPointsDes);
						if (this.PrepareHitTest()) {
							finished = true;
							break;
						}
					}
					else {
						// The clip region exists only around the gallery Paint call; markers are
						// drawn after it is removed.
						if (useClip)
							m_gx.Clip = m_gx.CreateRegion((RectangleF)visMarkerBounds);
						localSeriesAttrs[0].galleryType.Paint(this, localSeriesAttrs, axisPointsDes);
						if (useClip) {
							m_gx.Clip.Dispose();
							m_gx.Clip = null;
						}
						this.PaintHitTestedMarkers(localSeriesAttrs, axisPointsDes);
					}
					// The first series' items of this pass become previousItems, and the older
					// array is handed to the next allocation.
					recycledItems = previousItems;
					previousItems = axisPointsDes[0];
				}
				// In cluster mode, each series group moves to the next depth row.
				if (!finished && IsFlag(AttributesFlags.Cluster))
					slotOffsets[layoutColumn].depth += m_seriesSign;
			}
			// Labels are painted once after all series, and never while hit testing.
			if (!m_hitTesting && (m_labelOrganizer != null))
				m_labelOrganizer.PaintLabels(this, (m_attributesGlobal.typeProp & GalleryProp.Connected) != 0);
		}
	}
}
