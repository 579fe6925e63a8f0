/*
 * Highlights a series, a single point, or one point of a series, depending on which indexes the
 * constructor was given. A non-negative series is mapped through chart.MapSeriesIndex to the
 * half-open range from firstSeries to endSeries, and point -1 means the whole series. GetState
 * compares each item against that range and point and dims non-matching items, optionally only
 * within one pane. CanHighlight answers for the same combinations, writes the resolver's series
 * and point into the SeriesPointInfo it receives, and GetHighlightingEventArgs reports the target
 * as a PointHitElement.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    /// <summary>
    /// Implementation of <see cref="IHighlightResolver"/> for points and in-between areas.
    /// </summary>
    public sealed class SeriesPointResolver : IHighlightResolver
    {
        /// <summary>
        /// firstSeries is -1 when no series was given; endSeries is exclusive and stays 0 in that
        /// case.
        /// </summary>
        int firstSeries, point, endSeries;
        Pane pane;
        Chart chart;
        Axis axisY, axisX;
        bool inBetween, connectedMarkers;
        /// <summary>
        /// realPoint replaces point whenever the tested item has ForcePoint set.
        /// </summary>
        int realPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPointResolver"/> class.
        /// </summary>
        /// <param name="chart">Parent chart.</param>
        /// <param name="series">Series index, or a negative value for none.</param>
        /// <param name="point">Series point index. Use -1 for the whole series.</param>
        /// <param name="pane">Pane to test.</param>
        /// <param name="inBetween">Enable testing between points.</param>
        /// <param name="connectedMarkers">Enable testing for <c>ConnectedMarkers</c>.</param>
        /// <param name="realPoint">The point index used when the tested item forces a point.</param>
        public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween,
            bool connectedMarkers, int realPoint)
        {
            this.chart = chart;
            this.point = point;
            if (series >= 0)
            {
                // Example: if the mapping gives first 2 and count 3, items with Series 2, 3 or 4
                // count as matches.
                chart.MapSeriesIndex(series, out var first, out var count);
                firstSeries = first;
                endSeries = first + count;
                // The series' X and Y axes are recorded only for whole-series resolvers; the Axis
                // and AxisValue cases of GetState compare against them.
                if (chart != null && point == -1)
                {
                    var attributes = chart.Series[series];
                    axisY = attributes.AxisY;
                    axisX = attributes.AxisX;
                }
            }
            else
            {
                firstSeries = -1;
            }

            this.pane = pane;
            this.inBetween = inBetween;
            this.connectedMarkers = connectedMarkers;
            this.realPoint = realPoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPointResolver"/> class.
        /// </summary>
        /// <param name="chart">Parent chart.</param>
        /// <param name="series">Series index, or a negative value for none.</param>
        /// <param name="point">Series point index. Use -1 for the whole series.</param>
        /// <param name="pane">Pane to test.</param>
        /// <param name="inBetween">Enable testing between points.</param>
        /// <param name="connectedMarkers">Enable testing for <c>ConnectedMarkers</c>.</param>
        public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween,
            bool connectedMarkers) : this(chart, series, point, pane, inBetween, connectedMarkers, point)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPointResolver"/> class.
        /// </summary>
        /// <param name="chart">Parent chart.</param>
        /// <param name="series">Series index, or a negative value for none.</param>
        /// <param name="point">Series point index. Use -1 for the whole series.</param>
        public SeriesPointResolver(Chart chart, int series, int point) : this(chart, series, point, null, false, false)
        {
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            obj is SeriesPointResolver r && firstSeries == r.firstSeries && point == r.point &&
            inBetween == r.inBetween;

        /// <inheritdoc/>
        public override int GetHashCode() => base.GetHashCode();
        
        /// <summary>
        /// Decides whether an item's point index matches the resolver's point, taking connected
        /// markers and in-between areas into account; an item point of -2 matches unconditionally.
        /// </summary>
        bool IsPointMatch(SeriesPointInfo info)
        {
            var p = info.Point;
            if (p == -2)
                return true;

            var target = info.ForcePoint ? realPoint : point;

            // Unless both the resolver and the item use connected markers, only an exact index
            // match counts.
            if (!connectedMarkers || !info.ConnectedMarkers)
                return p == target;

            // Point resolver: with target 5, in-between items at 4 or 5 match, while a plain point
            // item must be 5.
            if (!inBetween)
                return info.InBetween ? p == target || p == target - 1 : p == target;

            // In-between resolver: an in-between item must equal the target, while a point item
            // matches at target or target + 1; with target 5, points 5 and 6 match.
            return info.InBetween ? p == target : p == target || p - 1 == target;
        }

        /// <summary>
        /// Series -2 matches any resolver; otherwise the series must lie from firstSeries up to but
        /// excluding endSeries.
        /// </summary>
        bool IsSeriesMatch(SeriesPointInfo info)
            => info.Series == -2 || info.Series >= firstSeries && info.Series < endSeries;

        HighlightState IHighlightResolver.GetState(HighlightType type, object item)
        {
            SeriesPointInfo spInfo = null;
            int checkPoint = point;

            // Types up to SeriesPoint in enum order are read as a SeriesPointInfo, which may swap
            // the compared point for realPoint.
            if (type >= 0 && type <= HighlightType.SeriesPoint)
            {
                spInfo = item as SeriesPointInfo;
                if (spInfo.ForcePoint)
                    checkPoint = realPoint;
            }

            switch (type)
            {
                case HighlightType.Series:
                    // Series items only react to whole-series resolvers; a point-specific resolver
                    // leaves them Normal.
                    if (checkPoint != -1)
                        return HighlightState.Normal;
                    if (IsSeriesMatch(spInfo))
                        return HighlightState.Highlighted;
                    // Non-matching series are dimmed when no pane filter applies or when they sit
                    // in the resolver's pane; series in other panes stay Normal.
                    if (pane == null || chart == null || pane == chart.Series[spInfo.Series].Pane)
                        return HighlightState.Dimmed;
                    return HighlightState.Normal;

                case HighlightType.Point:
                    if (firstSeries != -1)
                        return HighlightState.Normal;
                    return IsPointMatch(spInfo) ? HighlightState.Highlighted : HighlightState.Dimmed;

                case HighlightType.SeriesPoint:
                {
                    // A resolver with neither a series nor a point has nothing to match, so the
                    // item stays Normal.
                    if (firstSeries == -1 && checkPoint == -1)
                        return HighlightState.Normal;
                    var ret = true;
                    // With a series, the item's series must fall in range; without one, items
                    // outside the resolver's pane are left Normal instead of dimmed.
                    if (firstSeries != -1)
                        ret &= IsSeriesMatch(spInfo);
                    else if (pane != null && chart.Series[spInfo.Series].Pane != pane)
                        return HighlightState.Normal;
                    // A specific point must also match, so both conditions are needed for
                    // Highlighted.
                    if (checkPoint != -1)
                        ret &= IsPointMatch(spInfo);
                    return ret ? HighlightState.Highlighted : HighlightState.Dimmed;
                }

                case HighlightType.Axis:
                case HighlightType.AxisValue:
                {
                    // Axes react only to whole-series resolvers. The series' own X and Y axes stay
                    // Normal, while other axes are dimmed when no pane is set or when the axis is
                    // in the resolver's pane.
                    if (checkPoint != -1 || firstSeries == -1)
                        return HighlightState.Normal;
                    var axVal = (AxisValue)item;
                    if (axisY == axVal.Axis || axisX == axVal.Axis)
                        return HighlightState.Normal;
                    if (pane == null || pane == axVal.Axis.GetPaneIfPossible())
                        return HighlightState.Dimmed;
                    return HighlightState.Normal;
                }

                case HighlightType.AxisSection:
                {
                    var axSect = ((AxisSectionTest)item).Section;
                    // Sections with a negative series index stay Normal for -3 and are dimmed
                    // otherwise; other sections compare against firstSeries only, not the whole
                    // mapped range.
                    if (axSect.Series.SeriesIndex < 0)
                        return axSect.Series.SeriesIndex == -3 ? HighlightState.Normal : HighlightState.Dimmed;
                    return axSect.Series.SeriesIndex == firstSeries ? HighlightState.Highlighted : HighlightState.Dimmed;
                }

                case HighlightType.CustomGridLine:
                {
                    var cgl = (CustomGridLine)item;
                    // Same rule as for axis sections, applied to custom grid lines.
                    if (cgl.Series.SeriesIndex < 0)
                        return cgl.Series.SeriesIndex == -3 ? HighlightState.Normal : HighlightState.Dimmed;
                    return cgl.Series.SeriesIndex == firstSeries ? HighlightState.Highlighted : HighlightState.Dimmed;
                }

                default:
                    return HighlightState.Normal;
            }
        }

        Highlightable IHighlightResolver.CanHighlight(HighlightType type, object item)
        {
            SeriesPointInfo sp = null;
            var checkPoint = point;

            // As in GetState, a ForcePoint item makes realPoint the point that is checked and
            // written back.
            if (type >= 0 && type <= HighlightType.SeriesPoint)
            {
                sp = item as SeriesPointInfo;
                if (sp.ForcePoint)
                    checkPoint = realPoint;
            }

            switch (type)
            {
                case HighlightType.Series:
                    // Series highlighting needs a series and no specific point; the item receives
                    // firstSeries.
                    if (firstSeries == -1 || checkPoint != -1)
                        return Highlightable.No;
                    sp.Series = firstSeries;
                    return Highlightable.Yes;

                case HighlightType.Point:
                    // Point highlighting needs a point and no series; the item receives the point
                    // that was checked.
                    if (checkPoint == -1 || firstSeries != -1)
                        return Highlightable.No;
                    sp.Point = checkPoint;
                    return Highlightable.Yes;

                case HighlightType.SeriesPoint:
                    // Series-point highlighting needs both, and both are written into the item.
                    if (checkPoint == -1 || firstSeries == -1)
                        return Highlightable.No;
                    sp.Point = checkPoint;
                    sp.Series = firstSeries;
                    return Highlightable.Yes;

                case HighlightType.Axis:
                    // Axis highlighting is offered only for whole-series resolvers and returns the
                    // Yes and Unknown flags combined.
                    if (checkPoint != -1 || firstSeries == -1)
                        return Highlightable.No;
                    return Highlightable.Yes | Highlightable.Unknown;
            }
            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey() => false;

        /// <summary>
        /// The event argument carries firstSeries and point, not realPoint, and passes the negation
        /// of inBetween.
        /// </summary>
        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
            => new HighlightingEventArgs(new PointHitElement(chart, firstSeries, point, !inBetween, connectedMarkers));
    }
}
