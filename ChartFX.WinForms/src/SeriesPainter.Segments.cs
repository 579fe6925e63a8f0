using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Data;

namespace ChartFX.WinForms {
  internal sealed partial class SeriesPainter : PaintMarkBase {
    /// <summary>
    /// Splits the items before the end marker into runs and hands each run to segmentPainter
    /// through HitTestSegment, stopping early once a hit test succeeds. A run ends where an item
    /// has ForceBreak or where segmentBreakTest returns true for the attributes of two neighbouring
    /// items. The Default* flags build up across a run, so a run is flagged if any of its items is.
    /// </summary>
    public override void EnumerateSegments(LogicalItem[] li, AttributesBase a, SegmentPainterDelegate segmentPainter, SegmentBreakTestDelegate segmentBreakTest) {
      // When only measuring, the caller's break test is replaced: hit testing gets one segment per
      // item pair, while plain measuring gets one segment for the whole series.
      if (m_measureOnly) {
        if (m_hitTesting) {
          segmentBreakTest = AlwaysBreak;
        } else {
          segmentBreakTest = NeverBreak;
        }
      }

      // Attributes are fetched for the first item before the end-marker check, so li[0] must exist
      // even for an empty series.
      AttributesBase aPrevPoint = GetPointAttributes(a, li[0].pointIndex);
      int iSegmentStart = 0;
      bool bDefaultWidth = (li[0].flags & LogicalItemFlags.DefaultWidth) != 0;
      bool bDefaultLine = (li[0].flags & LogicalItemFlags.DefaultLine) != 0;
      bool bDefaultColor = (li[0].flags & LogicalItemFlags.DefaultColor) != 0;

      if (li[0].IsEndMarker) {
        return;
      }

      int index = 1;
      while (!li[index].IsEndMarker) {
        if ((li[index].flags & LogicalItemFlags.DefaultWidth) != 0) {
          bDefaultWidth = true;
        }
        if ((li[index].flags & LogicalItemFlags.DefaultLine) != 0) {
          bDefaultLine = true;
        }
        if ((li[index].flags & LogicalItemFlags.DefaultColor) != 0) {
          bDefaultColor = true;
        }
        AttributesBase aCurrPoint = GetPointAttributes(a, li[index].pointIndex);
        // The segment passed on runs from iSegmentStart to index. HitTestSegment drops index
        // itself again when it carries ForceBreak.
        if (li[index].ForceBreak || segmentBreakTest(this, aPrevPoint, aCurrPoint, li, iSegmentStart, index)) {
          if (HitTestSegment(a, li, aPrevPoint, segmentPainter, iSegmentStart, index, bDefaultWidth, bDefaultLine, bDefaultColor)) {
            return;
          }
          // The breaking item opens the next segment, so two neighbouring segments share that
          // boundary item and their lines join. The flags restart from that item alone.
          iSegmentStart = index;
          bDefaultWidth = (li[index].flags & LogicalItemFlags.DefaultWidth) != 0;
          bDefaultLine = (li[index].flags & LogicalItemFlags.DefaultLine) != 0;
          bDefaultColor = (li[index].flags & LogicalItemFlags.DefaultColor) != 0;
        }
        // aPrevPoint ends up as the attributes of the last item in a closed segment, and these are
        // what the painter receives.
        aPrevPoint = aCurrPoint;
        ++index;
      }
      // The last segment closes on the last item before the end marker, and its hit-test result is
      // ignored.
      HitTestSegment(a, li, aPrevPoint, segmentPainter, iSegmentStart, index - 1, bDefaultWidth, bDefaultLine, bDefaultColor);
    }

    bool HitTestSegment(AttributesBase a, LogicalItem[] li, AttributesBase aPrevPoint, SegmentPainterDelegate segmentPainter, int iSegmentStart, int index, bool bDefaultWidth, bool bDefaultLine, bool bDefaultColor) {
      // A ForceBreak item is left out of the segment it closes. For example, start 2 and index 5
      // with ForceBreak give the segment 2..4. A segment with fewer than two items paints nothing
      // and returns false, so enumeration goes on.
      int iSegmentEnd = li[index].ForceBreak ? index - 1 : index;
      if (iSegmentStart >= iSegmentEnd) {
        return false;
      }
      // The Segment* flags are set only on the segment's first item, and only while the painter
      // runs.
      if (bDefaultWidth) {
        li[iSegmentStart].flags |= LogicalItemFlags.SegmentDefaultWidth;
      }
      if (bDefaultLine) {
        li[iSegmentStart].flags |= LogicalItemFlags.SegmentDefaultLine;
      }
      if (bDefaultColor) {
        li[iSegmentStart].flags |= LogicalItemFlags.SegmentDefaultColor;
      }
      segmentPainter(this, aPrevPoint, li, iSegmentStart, iSegmentEnd);
      // The segment flags are cleared after painting.
      li[iSegmentStart].flags &= ~(LogicalItemFlags.SegmentDefaultWidth | LogicalItemFlags.SegmentDefaultLine | LogicalItemFlags.SegmentDefaultColor);
      // The segment's last point and the gallery's marker property decide whether enumeration
      // stops.
      return HitTestPointSegment(a.seriesIndex, li[iSegmentEnd].pointIndex, (a.typeProp & GalleryProp.Marker) != 0);
    }

    /// <summary>
    /// Builds the polyline for items iFirst..iLast and folds each run of items that share an x
    /// pixel into at most four points. Trace with items 0..3 at x=10 and y 5,9,2,7, then item 4 at
    /// x=11: the run count reaches 4, yMin=2 and yMax=9, and the points added are
    /// (10,5),(10,2),(10,9),(10,7). The capacity of four points per item is an upper bound, because
    /// each run adds at most four.
    /// </summary>
    public static List<Point> CreateSegmentPoints(LogicalItem[] li, int iFirst, int iLast, GetYPixelDelegate getY) {
      int iFirstLine = 1;
      int yMax = getY(ref li[iFirst]);
      int yMin = yMax;
      List<Point> points = new List<Point>((iLast - iFirst + 1) * 4);
      for (int j = iFirst + 1; j <= iLast; ++j) {
        // Within a run, min and max are taken from li[j-1], so the y of the run's last item is
        // added only by AddSegmentPoints as its own point.
        if (li[j].xValuePixel == li[j - 1].xValuePixel) {
          int yValue = getY(ref li[j - 1]);
          ++iFirstLine;
          if (yValue < yMin) {
            yMin = yValue;
          }
          if (yValue > yMax) {
            yMax = yValue;
          }
          continue;
        }
        AddSegmentPoints(li, j - 1, iFirstLine, yMin, yMax, points, getY);
        iFirstLine = 1;
        // A new run starts at item j, with its y as both min and max.
        yMin = yMax = getY(ref li[j]);
      }
      AddSegmentPoints(li, iLast, iFirstLine, yMin, yMax, points, getY);
      return points;
    }

    /// <summary> Reduce a line for faster drawing when many points share the same x coordinates </summary>
    /// <param name="li"> Array of logical values </param>
    /// <param name="iLast"> Index of last point </param>
    /// <param name="iFirstLine"> Number of points with same x value</param>
    /// <param name="yMin"> Lowest y pixel among the points with same x value </param>
    /// <param name="yMax"> Highest y pixel among the points with same x value </param>
    /// <param name="points"> Points to add to </param>
    /// <param name="getY"> Delegate used to obtain Y coordinate for a logical value </param>
    static void AddSegmentPoints(LogicalItem[] li, int iLast, int iFirstLine, int yMin, int yMax, List<Point> points, GetYPixelDelegate getY) {
      // A run of one item adds one point, two items add the first and last, three add first, yMax
      // and last, and four or more also add yMin before yMax.
      int x = li[iLast].xValuePixel;
      points.Add(new Point(x, getY(ref li[iLast - iFirstLine + 1])));
      if (iFirstLine > 3) {
        points.Add(new Point(x, yMin));
      }
      if (iFirstLine > 2) {
        points.Add(new Point(x, yMax));
      }
      if (iFirstLine > 1) {
        points.Add(new Point(x, getY(ref li[iLast])));
      }
    }

    /// <summary>
    /// Break test that keeps every item in one segment.
    /// </summary>
    public static bool NeverBreak(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex) {
      return false;
    }

    /// <summary>
    /// Break test that makes every item pair its own segment.
    /// </summary>
    public static bool AlwaysBreak(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex) {
      return true;
    }

    /// <summary>
    /// Breaks only when the two points have different attribute objects whose styles differ.
    /// </summary>
    public static bool BreakOnSeriesChange(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex) {
      if ((object) aSecond == (object) aFirst) {
        return false;
      }
      return !AreStylesEqual(aFirst, aSecond);
    }

    /// <summary>
    /// Breaks only when the two points have different attribute objects whose fills differ.
    /// </summary>
    public static bool BreakOnAttributeChange(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex) {
      if ((object) aSecond != (object) aFirst) {
        return !AreFillsEqual(aFirst, aSecond);
      }
      return false;
    }

    /// <summary>
    /// Breaks only when the attribute objects differ and both their styles and their fills differ.
    /// </summary>
    public static bool ShouldBreakSegment(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex) {
      if ((object) aSecond == (object) aFirst) {
        return false;
      }
      if (AreStylesEqual(aFirst, aSecond)) {
        return false;
      }
      return !AreFillsEqual(aFirst, aSecond);
    }

    /// <summary>
    /// Builds series-level attributes from a clone of the global attributes, with pointIndex -1.
    /// Default series colors go first, unless EachBar is set. Next come the collection's settings
    /// for that series, which can override them, and last comes resolution to pixels and display
    /// effects.
    /// </summary>
    public override AttributesBase GetSeriesAttributes(int seriesIndex) {
      AttributesBase a = m_attributesGlobal.Clone();
      a.seriesIndex = seriesIndex;
      a.pointIndex = -1;
      if (!a.IsFlag(AttributesFlags.EachBar)) {
        ApplySeriesStyle(a, a.seriesIndex);
      }
      if (chartModel.SeriesAttributes != null) {
        chartModel.SeriesAttributes.ApplyToItem(seriesIndex, a);
      }
      ResolveAttributes(a);
      return a;
    }

    /// <summary>
    /// Monochrome comes last, so it acts on the colors after opacity and highlighting.
    /// </summary>
    void ResolveAttributes(AttributesBase a) {
      a.markerSize = (short) m_scaleInfo.LogicalToPhysical(a.markerSize);
      if ((a.typeProp & GalleryProp.Stacked) == 0) {
        // A gallery without the stacked property never keeps a stacked setting.
        a.stacked = Stacked.No;
      }
      a.color = ApplyOpacity(a.color);
      a.alternateColor = ApplyOpacity(a.alternateColor);
      if (a.pointLabels.font == null) {
        a.pointLabels.font = ((IDisplayAmbient) m_lo).AmbientFont;
      }
      if ((m_flags & PaintMarkFlags.HighlightSeries) != 0) {
        // Point index -2 is negative, so GetHighlightState asks for the whole series' state.
        DimOrHighlight(a, a.seriesIndex, -2, false);
      }
      ApplyMonochromeStyle(a);
    }

    /// <summary>
    /// defIndex0 picks the hatch pattern and defIndex1 the color. With pivot groups, the series
    /// index splits into a group type and a position. For example, a group count of 3 and series 7
    /// give type 2 and position 1. With a field count of 4, alpha is 255-2*128/4=191.
    /// </summary>
    void ApplySeriesStyle(AttributesBase a, int iSeries) {
      int defIndex0 = iSeries;
      int defIndex1 = iSeries;
      int alpha = 255;
      int type = 0;
      SeriesAttributesCollection sa = chartModel.SeriesAttributes;
      if (iSeries >= 0 && sa != null) {
        if (m_scaleInfo.m_pivotGroupCount > 1) {
          type = iSeries / m_scaleInfo.m_pivotGroupCount;
          iSeries %= m_scaleInfo.m_pivotGroupCount;
          defIndex1 = iSeries;
          defIndex0 = type;
          int count;
          sa[iSeries].TryGetDataFieldCount(out count);
          alpha = System.Math.Max(0, 255 - type * 128 / count);
          // Later pivot types are told apart by marker shape in marker galleries, and otherwise by
          // dash style in pen galleries, cycling through five styles.
          if ((a.typeProp & GalleryProp.Marker) != 0 && (int) a.markerShape != 0) {
            a.markerShape = ResolveMarkerShape(type, MarkerShape.Many, a.fillMode);
          } else if ((a.typeProp & GalleryProp.NeedPen) != 0) {
            // type -> pen (dash style)
            a.line.dashStyle = (DashStyle) (type % 5);
          }
        }
        if (sa[iSeries].HasBindings) {
          DataField field = sa[iSeries].Bindings.Y;
          if (field != null) {
            // For a bound series, the Y field's settings may change the color index, which then
            // drives both the pattern and the color.
            DataFieldChartExtensions.GetChartExtendedSettings(field).GetNextColorIndex(ref iSeries);
            defIndex1 = (defIndex0 = iSeries);
          }
        } else if (sa.Count > 0) {
          // An unbound series takes both indices from its series' original position, looked up by
          // a.seriesIndex rather than the reduced index.
          defIndex0 = (defIndex1 = chartModel.GetSeries(a.seriesIndex).OriginalPosition);
        }
      }
      ApplySeriesColors(a, defIndex0, defIndex1, alpha);
    }

    void ApplySeriesColor(AttributesBase a, int index) {
      ApplySeriesColors(a, index, index, 255);
    }

    void ApplySeriesColors(AttributesBase a, int defIndex0, int defIndex1, int alpha) {
      a.multiMask |= (MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern);
      // Only a negative pattern is replaced, so an explicit pattern survives. defIndex0 2 gives
      // the hatch value 8.
      if ((int) a.pattern < 0) {
        a.pattern = (HatchStyle) (defIndex0 + 6);
      }
      a.color = m_lo.GetDefaultSeriesColor(defIndex1);
      if (alpha != 255) {
        a.color = BorderColors.WithAlpha(a.color, alpha);
      }
      // A global alternate color overrides the alternate color derived from the series color.
      if (!m_attributesGlobal.alternateColor.IsEmpty) {
        a.alternateColor = m_attributesGlobal.alternateColor;
      } else {
        a.alternateColor = GetBorderColor(BorderEffect.Opposite, a.color);
      }
    }

    public override bool DimOrHighlight(AttributesBase a, int seriesIndex, int pointIndex, bool inBetween) {
      // Connected markers count only when the gallery is both connected and marker-based. The
      // result is true for any state other than Normal.
      HighlightState state = GetHighlightState(seriesIndex, pointIndex, inBetween, (a.typeProp & GalleryProp.Connected) != 0 && (a.typeProp & GalleryProp.Marker) != 0);
      ApplyHighlight(state, a);
      return state != HighlightState.Normal;
    }

    public override Pen CreatePenWithDimming(Line line, HighlightState state) {
      // Measuring returns a clone of the dummy pen, so each call still yields its own Pen.
      if (m_measureOnly) {
        return (Pen) dummyPen.Clone();
      }
      Color lineColor = line.Color;
      // Monochrome forces black before the highlight adjustment is applied to the color.
      if (IsStyle(ChartStyles.Monochrome)) {
        lineColor = Color.Black;
      }
      lineColor = ApplyHighlight2(lineColor, state);
      Pen pen = line.CreatePen(lineColor);
      if (state == HighlightState.Highlighted) {
        pen.Width += 1;
      }
      return pen;
    }

    HighlightState GetHighlightState(int seriesIndex, int pointIndex, bool inBetween, bool connectedMarkers) {
      // The sentinels -3 and -2 force Normal and Highlighted. -1 asks about a point without a
      // series, and a negative point index asks about a whole series.
      if (seriesIndex == -3) {
        return HighlightState.Normal;
      }
      if (seriesIndex == -2) {
        return HighlightState.Highlighted;
      }
      HighlightType type;
      SeriesPointInfo info = new SeriesPointInfo();
      info.ConnectedMarkers = connectedMarkers;
      if (seriesIndex == -1) {
        type = HighlightType.Point;
        info.Point = pointIndex;
      } else if (pointIndex >= 0) {
        type = HighlightType.SeriesPoint;
        info.Series = seriesIndex;
        info.Point = pointIndex;
        info.InBetween = inBetween;
      } else {
        type = HighlightType.Series;
        info.Series = seriesIndex;
      }
      return m_highlightManager.GetState(type, info);
    }

    public override void ApplyHighlight(HighlightState state, AttributesBase a) {
      if (state == HighlightState.Highlighted) {
        // Highlighted attributes come from the highlight manager unless NoHighlightAttr is set.
        // Dimming applies only when the dimmed mode is on.
        if ((m_flags & PaintMarkFlags.NoHighlightAttr) == 0) {
          m_highlightManager.ApplyHighlight(a);
        }
        return;
      }
      if ((m_modeHighlight & HighlightModes.Dimmed) != 0 && state == HighlightState.Dimmed) {
        // One-series galleries dim less, with alpha 96 instead of 32. NoTransparency galleries dim
        // without alpha.
        int alpha = (m_attributesGlobal.typeProp & GalleryProp.OneSeries) != 0 ? 96 : 32;
        bool hasAlpha = (m_attributesGlobal.typeProp & GalleryProp.NoTransparency) == 0;
        DimColorEffect.DimAttributes(a, alpha, hasAlpha);
      }
    }

    public override AttributesBase GetPointAttributes(AttributesBase a, int pointIndex) {
      // Passes true to ResolvePointAttributes for the given point of the series attributes.
      return ResolvePointAttributes(a, pointIndex, true);
    }
  }
}
