/*
 * Works out, for one pane and one axis scale, the pixel rectangle a series is drawn in, then tests
 * each plotted item against it and records where the item, or the line joining it to the previous
 * item, leaves that rectangle. ComputeScaleBounds yields a clamped bounds rectangle and a
 * workingBounds copy whose width and height may be negative to encode axis direction.
 * ClipLogicalItem reads those signs, flags the item, and either snaps its Y pixels to an edge or,
 * for connected series, calls ComputeBreaks to find the edge crossings between consecutive items.
 * Items must be visited in index order, because each call reads clipping info stored on the
 * previous item.
 */
using ChartFX.WinForms.Internal;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
    {
        /// <summary>
        /// Adds up the Y values at point loopIdx across every series assigned to loopAy, keeping
        /// positive and non-positive values apart. A value of zero lands in negativeSum, which
        /// leaves it unchanged.
        /// </summary>
        private void SumAxisValues(int loopIdx, AxisY loopAy, IData data, out double positiveSum, out double negativeSum)
        {
            positiveSum = 0.0;
            negativeSum = 0.0;
            for (int sIdx = 0; sIdx < data.Series; sIdx++)
            {
                if (GetSeriesAttributes(sIdx).axisY != loopAy)
                    continue;
                double w = DataUnit.ValueOrZero(data.Y[sIdx, loopIdx]);
                if (w > 0.0)
                    positiveSum += w;
                else
                    negativeSum += w;
            }
        }
        private void ComputeScaleBounds(int loopIdx, Axis loopAy, AxisScale loopStingsAxes, Axis ay, out Rectangle bounds, out Rectangle workingBounds)
        {
            // The vertical calculation below works on the transposed rectangle for horizontal
            // charts; the same Transpose call is made again before the 3D adjustment.
            bounds = m_scaleInfo.m_paneInfo[loopIdx].bounds;
            if (m_scaleInfo.m_horizontalChart)
            {
                BorderColors.Transpose(ref bounds);
            }
            // Half the separation is added only on sides that border another scale. With
            // ScaleSeparation 10, Top 100, Offset 40, Size 50 and no scroll on a middle scale: top
            // = 140, bottom = 191, then widened to 135..196.
            int separation = loopAy.ScaleSeparation / 2;
            int scaleIdx = loopAy.Scales.IndexOf(loopStingsAxes);
            bool lastScale = scaleIdx == (loopAy.Scales.Count - 1);
            int bottomOffset = lastScale ? 0 : separation;
            bool firstScale = scaleIdx == 0;
            int topOffset = firstScale ? 0 : separation;
            int top;
            // On a reversed axis the scale is measured up from the bottom edge and the two offsets
            // trade places, so the first scale still gets no padding on its outer side.
            if (loopAy.GetSign(m_scaleInfo) < 0)
            {
                BorderColors.Swap(ref bottomOffset, ref topOffset);
                top = bounds.Bottom - (loopStingsAxes.Offset + loopStingsAxes.Size - loopAy.ScrollPositionPixel);
            }
            else
            {
                top = bounds.Top + (loopStingsAxes.Offset - loopAy.ScrollPositionPixel);
            }
            // The +1 makes the scale span inclusive of its last pixel row.
            int bottom = top + loopStingsAxes.Size + 1;
            bottom += bottomOffset;
            top -= topOffset;
            // A scale scrolled fully outside the pane yields two empty rectangles, which callers
            // can use to skip the scale.
            if ((bottom < bounds.Y) || (top > bounds.Bottom))
            {
                bounds = workingBounds = Rectangle.Empty;
                return;
            }
            bottom = Math.Min(bounds.Bottom, bottom);
            bounds.Y = Math.Max(top, bounds.Y);
            bounds.Height = bottom - bounds.Y;
            workingBounds = bounds;
            // A negative width marks that the point axis runs against the expected sign; Right
            // then lies left of Left, and ClipLogicalItem derives its X direction from this sign.
            if (ay.GetSign(m_scaleInfo) != m_pointSign)
            {
                int w = workingBounds.Width;
                workingBounds.X = workingBounds.Right;
                workingBounds.Width = -w;
            }
            // Likewise a negative height records a reversed value axis, giving ClipLogicalItem a Y
            // direction of -1.
            if (loopAy.GetSign(m_scaleInfo) < 0)
            {
                int tmp = workingBounds.Height;
                workingBounds.Y = workingBounds.Bottom;
                workingBounds.Height = -tmp;
            }
            if (m_scaleInfo.m_horizontalChart)
            {
                BorderColors.Transpose(ref bounds);
            }
            // Grows the unflipped bounds by the 3D projection depth, upward and to the right;
            // workingBounds is left without this growth.
            if (IsFlag(AttributesFlags.Show3D) && !m_scaleInfo.m_rotatedView)
            {
                bounds.Width += m_scaleInfo.m_3DProyectionWaste;
                bounds.Height += m_scaleInfo.m_3DProyectionWaste;
                bounds.Y -= m_scaleInfo.m_3DProyectionWaste;
            }
        }
        /// <summary>
        /// Classifies one item against workingBounds. Comparisons multiply both sides by the
        /// direction sign, so one test serves either orientation: with xDirection -1, Left 500 and
        /// a pixel at 550, -550 &lt; -500 marks it as left of the area. Returns true only on the
        /// inverted path, when the item lies outside; pilezoneChanged reports that the item or its
        /// predecessor crossed the left or right edge.
        /// </summary>
        private bool ClipLogicalItem(bool connected, ref Rectangle workingBounds, int loopIdx, LogicalItem[] logicalItems, bool inverted, bool breakFromValues, out bool pilezoneChanged)
        {
            int xDirection = workingBounds.Width > 0 ? 1 : -1;
            int yDirection = workingBounds.Height > 0 ? 1 : -1;
            pilezoneChanged = false;
            int startWidth;
            int endWidth;
            // The item occupies xValuePixel up to xValuePixel + slotWidth; inverted swaps which
            // edge is tested against Left and which against Right.
            if (inverted)
            {
                startWidth = logicalItems[loopIdx].slotWidth;
                endWidth = 0;
            }
            else
            {
                startWidth = 0;
                endWidth = logicalItems[loopIdx].slotWidth;
            }
            if (m_scaleInfo.m_xSign != xDirection)
            {
                BorderColors.Swap(ref startWidth, ref endWidth);
            }
            ClippingZones compYBreakZones = ClippingZones.None;
            if ((xDirection * (logicalItems[loopIdx].xValuePixel + startWidth)) < (xDirection * workingBounds.Left))
            {
                // horizontal breaking
                compYBreakZones |= ClippingZones.Left;
                // Unconnected items past a horizontal edge are simply dropped, with no Y clipping
                // recorded.
                if (!connected)
                {
                    pilezoneChanged = true;
                    return false;
                }
                // The previous item also lying left of the area means the segment between them is
                // entirely outside on that side.
                if ((loopIdx > 0) && ((xDirection * logicalItems[loopIdx - 1].xValuePixel) < (xDirection * workingBounds.Left)))
                {
                    pilezoneChanged = true;
                }
            }
            if ((xDirection * (logicalItems[loopIdx].xValuePixel + endWidth)) > (xDirection * workingBounds.Right))
            {
                // horizontal breaking
                compYBreakZones |= ClippingZones.Right;
                if (!connected)
                {
                    pilezoneChanged = true;
                    return false;
                }
                if ((loopIdx > 0) && ((xDirection * logicalItems[loopIdx - 1].xValuePixel) > (xDirection * workingBounds.Right)))
                {
                    pilezoneChanged = true;
                    return false;
                }
            }
            // Both Y zone sets start from the horizontal zones, so an item clipped only in X still
            // gets a non-empty zone set.
            ClippingZones yValueClippingZones = compYBreakZones;
            ClippingZones yFromValueClippingZones = compYBreakZones;
            // Yvalue calcs
            if ((yDirection * logicalItems[loopIdx].yValuePixel) > (yDirection * workingBounds.Bottom))
            {
                yValueClippingZones |= ClippingZones.Bottom;
            }
            if ((yDirection * logicalItems[loopIdx].yValuePixel) < (yDirection * workingBounds.Top))
            {
                yValueClippingZones |= ClippingZones.Top;
            }
            if (yValueClippingZones != ClippingZones.None)
            {
                logicalItems[loopIdx].flags |= LogicalItemFlags.YValueClipped;
            }
            if (compYBreakZones != ClippingZones.None)
            {
                logicalItems[loopIdx].flags |= LogicalItemFlags.XValueClipped;
            }
            // YFromValue calcs
            if ((yDirection * logicalItems[loopIdx].yFromValuePixel) > (yDirection * workingBounds.Bottom))
            {
                // The from-value, the base of a bar or area, is tested against the same top and
                // bottom edges independently.
                yFromValueClippingZones |= ClippingZones.Bottom;
            }
            if ((yDirection * logicalItems[loopIdx].yFromValuePixel) < (yDirection * workingBounds.Top))
            {
                yFromValueClippingZones |= ClippingZones.Top;
            }
            if (yFromValueClippingZones != ClippingZones.None)
            {
                logicalItems[loopIdx].flags |= LogicalItemFlags.YFromValueClipped;
            }
            // The inverted path only reports whether the item is out of view; it stores no
            // clipping info and moves no pixels.
            if (inverted)
            {
                if ((yValueClippingZones | yFromValueClippingZones) != ClippingZones.None)
                {
                    return true;
                }
                if (connected)
                {
                    return false;
                }
                if ((xDirection * (logicalItems[loopIdx].xValuePixel + startWidth)) > (xDirection * workingBounds.Right))
                {
                    return true;
                }
                return (xDirection * logicalItems[loopIdx].xValuePixel + endWidth) < (xDirection * workingBounds.Left);
            }
            if ((yValueClippingZones | yFromValueClippingZones) != ClippingZones.None)
            {
                // Entries are stored with the Y-value zones first and the from-value zones second.
                logicalItems[loopIdx].clippingInfo = new ClippingInfo[2]
                {
                    new ClippingInfo() { zones = yValueClippingZones },
                    new ClippingInfo() { zones = yFromValueClippingZones }
                };
            }
            if (!connected)
            {
                // With nothing joining the item to its neighbours, an out-of-range Y is moved onto
                // the nearest crossed edge.
                if (yValueClippingZones != ClippingZones.None)
                {
                    logicalItems[loopIdx].yValuePixel = GetYEdgePixel(ref workingBounds, yValueClippingZones);
                }
                if (yFromValueClippingZones != ClippingZones.None)
                {
                    logicalItems[loopIdx].yFromValuePixel = GetYEdgePixel(ref workingBounds, yFromValueClippingZones);
                }
            }
            else
            {
                ClippingInfo prevClippingInfoYVALUES = null;
                ClippingInfo prevClippingInfoYFROMVALUES = null;
                ClippingZones prevClippingZonesYVALUES = ClippingZones.None;
                ClippingZones prevClippingZonesYFROMVALUES = ClippingZones.None;
                // A forced break or the first item has no predecessor, so the previous zones stay
                // None and ComputeBreaks returns at once.
                if (!logicalItems[loopIdx].ForceBreak && (loopIdx > 0))
                {
                    prevClippingInfoYVALUES = logicalItems[loopIdx - 1].GetClippingInfo(ClippingMember.YValues);
                    prevClippingInfoYFROMVALUES = logicalItems[loopIdx - 1].GetClippingInfo(ClippingMember.YFromValues);
                    prevClippingZonesYVALUES = prevClippingInfoYVALUES.zones;
                    prevClippingZonesYFROMVALUES = prevClippingInfoYFROMVALUES.zones;
                }
                // Clipping info is rebuilt if either this item or its predecessor is clipped, so a
                // segment coming back into the area also gets its crossing point.
                if (((yValueClippingZones | yFromValueClippingZones) != ClippingZones.None) || ((prevClippingZonesYVALUES | prevClippingZonesYFROMVALUES) != ClippingZones.None))
                {
                    ClippingInfo currClippingInfoYVALUES = new ClippingInfo()
                    {
                        zones = yValueClippingZones
                    };
                    ClippingInfo currClippingInfoYFROMVALUES = new ClippingInfo()
                    {
                        zones = yFromValueClippingZones
                    };
                    logicalItems[loopIdx].clippingInfo = new ClippingInfo[2] { currClippingInfoYVALUES, currClippingInfoYFROMVALUES };
                    ComputeBreaks(logicalItems, loopIdx, ref workingBounds, prevClippingInfoYVALUES, currClippingInfoYVALUES, LogicalItem.GetYValuePixelDelegate);
                    // Without break computation for the from-values, a clipped base is snapped to
                    // the edge instead of being split at a crossing.
                    if (breakFromValues)
                    {
                        ComputeBreaks(logicalItems, loopIdx, ref workingBounds, prevClippingInfoYFROMVALUES, currClippingInfoYFROMVALUES, LogicalItem.GetYFromValuePixelDelegate);
                    }
                    else if ((yFromValueClippingZones & (ClippingZones.Top | ClippingZones.Bottom)) != ClippingZones.None)
                    {
                        logicalItems[loopIdx].yFromValuePixel = GetYEdgePixel(ref workingBounds, yFromValueClippingZones);
                        logicalItems[loopIdx].GetClippingInfo(ClippingMember.YFromValues).zones = yFromValueClippingZones;
                    }
                }
            }
            // Reaching here with pilezoneChanged set implies loopIdx > 0, because both paths that
            // set it with loopIdx 0 have already returned.
            if (pilezoneChanged)
            {
                logicalItems[loopIdx - 1] = logicalItems[loopIdx];
            }
            return false;
        }
        private static void ComputeBreaks(LogicalItem[] logicalItems, int loopIdx, ref Rectangle theAreaLogicalRect, ClippingInfo prevClippingInfo, ClippingInfo clippingInfo, GetYPixelDelegate yGetter)
        {
            // Breaks are only needed where the zone sets of two consecutive items differ; equal
            // sets mean the segment stays on one side.
            if ((loopIdx == 0) || (prevClippingInfo == null) || (prevClippingInfo.zones == clippingInfo.zones))
            {
                return;
            }
            // compute the bounds as the extreme points
            System.Drawing.Point pt1, pt2;
            pt1 = new Point(logicalItems[loopIdx - 1].xValuePixel, yGetter(ref logicalItems[loopIdx - 1]));
            pt2 = new Point(logicalItems[loopIdx].xValuePixel, yGetter(ref logicalItems[loopIdx]));
            // The search box is the segment's bounding box cut down to the area, widened by one
            // pixel so crossings lying on its border are accepted.
            Rectangle bounds = new Rectangle();
            int topOrBottomY0 = Math.Min(pt1.Y, pt2.Y);
            int topOrBottomY1 = Math.Max(pt1.Y, pt2.Y);
            bounds.X = Math.Max(theAreaLogicalRect.Left, Math.Min(pt1.X, pt2.X));
            bounds.Y = Math.Max(theAreaLogicalRect.Top, topOrBottomY0);
            bounds.Width = Math.Min(theAreaLogicalRect.Right, Math.Max(pt1.X, pt2.X)) - bounds.Left + 1;
            bounds.Height = Math.Min(theAreaLogicalRect.Bottom, topOrBottomY1) - bounds.Top + 1;
            // Each edge whose clipped state differs between the two points adds at most one
            // crossing, and the list stops at two.
            var extremePoints = new List<Point>(2);
            // find the intersections with the new clippings
            if ((clippingInfo.zones & ClippingZones.Top) != (prevClippingInfo.zones & ClippingZones.Top))
            {
                AddHorizontalCrossing(ref pt1, ref pt2, bounds, extremePoints, theAreaLogicalRect.Top);
            }
            if ((clippingInfo.zones & ClippingZones.Bottom) != (prevClippingInfo.zones & ClippingZones.Bottom))
            {
                AddHorizontalCrossing(ref pt1, ref pt2, bounds, extremePoints, theAreaLogicalRect.Bottom);
            }
            if ((clippingInfo.zones & ClippingZones.Left) != (prevClippingInfo.zones & ClippingZones.Left))
            {
                AddVerticalCrossing(ref pt1, ref pt2, bounds, extremePoints, theAreaLogicalRect.Left);
            }
            if ((clippingInfo.zones & ClippingZones.Right) != (prevClippingInfo.zones & ClippingZones.Right))
            {
                AddVerticalCrossing(ref pt1, ref pt2, bounds, extremePoints, theAreaLogicalRect.Right);
            }
            // the point closest to the previous item goes first
            if ((extremePoints.Count == 2) && (Math.Abs(extremePoints[0].X - pt1.X) > Math.Abs(extremePoints[1].X - pt1.X)))
            {
                // When the first crossing is farther in X from the previous item, it is moved to
                // the end so the breaks run in segment order.
                var copy = extremePoints[0];
                extremePoints.RemoveAt(0);
                extremePoints.Add(copy);
            }
            // No crossing found inside the box leaves breaks null rather than an empty array.
            clippingInfo.breaks = extremePoints.Count == 0 ? null : extremePoints.ToArray();
        }
        /// <summary>
        /// Any zone set containing Top maps to rect.Top; every other set, including Bottom alone or
        /// only Left or Right, maps to rect.Bottom.
        /// </summary>
        static private int GetYEdgePixel(ref Rectangle rect, ClippingZones zones)
        {
            return (zones & ClippingZones.Top) == 0 ? rect.Bottom : rect.Top;
        }
        static private int GetXEdgePixel(ref Rectangle rect, ClippingZones zones)
        {
            // Any zone set containing Left maps to rect.Left; any other maps to rect.Right.
            return (zones & ClippingZones.Left) == 0 ? rect.Right : rect.Left;
        }
        /// <summary>
        /// Finds where the segment p1-p2 meets the horizontal line at y and adds that point when it
        /// lies within the box. With p1 (0,0), p2 (10,20) and y 10 the crossing is (5,10).
        /// </summary>
        static private bool AddHorizontalCrossing(ref Point p1, ref Point p2, System.Drawing.Rectangle bounds, System.Collections.Generic.ICollection<Point> points, int y)
        {
            if (points.Count >= 2)
            {
                return false;
            }
            // A horizontal segment never crosses a horizontal line at a single point, and this
            // check also keeps the divisor from being zero.
            if (p1.Y == p2.Y)
            {
                return false;
            }
            // compute new X
            int newX = p1.X + BorderColors.MulDiv(p2.X - p1.X, y - p1.Y, p2.Y - p1.Y);
            // Min and Max make the range test hold whichever way the box's width runs.
            if ((newX < Math.Min(bounds.Left, bounds.Right)) || (newX > Math.Max(bounds.Left, bounds.Right)))
            {
                return false;
            }
            points.Add(new Point(newX, y));
            return true;
        }
        /// <summary>
        /// Same interpolation with the axes swapped, adding the point where the segment meets the
        /// vertical line at x; a vertical segment is rejected.
        /// </summary>
        static private bool AddVerticalCrossing(ref Point p1, ref Point p2, System.Drawing.Rectangle bounds, System.Collections.Generic.ICollection<Point> points, int x)
        {
            if (points.Count >= 2)
            {
                return false;
            }
            if (p1.X == p2.X)
            {
                return false;
            }
            // compute new Y
            int newY = p1.Y + BorderColors.MulDiv(p2.Y - p1.Y, x - p1.X, p2.X - p1.X);
            if ((newY < Math.Min(bounds.Top, bounds.Bottom)) || (newY > Math.Max(bounds.Top, bounds.Bottom)))
            {
                return false;
            }
            points.Add(new Point(x, newY));
            return true;
        }
	}
}
