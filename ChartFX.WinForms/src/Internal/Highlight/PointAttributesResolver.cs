/*
 * Highlights every chart point whose PointAttributes object is the same reference as the wrapped
 * one, and dims the rest. Attribute items are compared directly. Series-point items are first
 * turned into attributes by asking chart.Points for the attributes at that series and point.
 * Series-wide queries answer Never, and CanHighlight reports support for attribute and
 * series-point queries without changing the item.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    /// <summary>
    /// Implementation of <see cref="IHighlightResolver"/> for point attributes.
    /// </summary>
    public sealed class PointAttributesResolver : IHighlightResolver
    {
        PointAttributes attributes;
        Chart chart;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointAttributesResolver"/> class.
        /// </summary>
        /// <param name="chart">Parent chart.</param>
        /// <param name="attributes"><see cref="PointAttributes"/> instance to use for testing.</param>
        public PointAttributesResolver(Chart chart, PointAttributes attributes)
        {
            this.chart = chart;
            this.attributes = attributes;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            obj is PointAttributesResolver r && attributes == r.attributes;

        /// <inheritdoc/>
        public override int GetHashCode() => base.GetHashCode();
        
        HighlightState IHighlightResolver.GetState(HighlightType type, object item)
        {
            PointAttributes pa = null;
            SeriesPointInfo spInfo = null;

            switch (type)
            {
                // A whole-series query gets Never rather than Normal.
                case HighlightType.Series:
                    return HighlightState.Never;

                case HighlightType.Attributes: {
                    pa = (PointAttributes)item;
                    if (pa == attributes)
                        return HighlightState.Highlighted;
                    return HighlightState.Dimmed;
                }

                case HighlightType.SeriesPoint: {
                    spInfo = (SeriesPointInfo)item;
                    // Items with a negative series or point index are left Normal before any
                    // attributes lookup is made.
                    if (spInfo.Series < 0)
                        return HighlightState.Normal;
                    if (spInfo.Point < 0)
                        return HighlightState.Normal;
                    // If the wrapped attributes carry a series index, the lookup uses the item's
                    // series; otherwise it passes -1 with the item's point. Example: item (series
                    // 2, point 7) with wrapped attributes whose Series is -1 looks up (-1, 7).
                    if (attributes.Series != -1)
                        pa = chart.Points.GetAttributes(spInfo.Series, spInfo.Point);
                    else
                        pa = chart.Points.GetAttributes(-1, spInfo.Point);
                    // This is a reference comparison, so a separate attributes object with equal
                    // settings still gives Dimmed.
                    return pa == attributes ? HighlightState.Highlighted : HighlightState.Dimmed;
                }
            }
            return HighlightState.Normal;
        }

        Highlightable IHighlightResolver.CanHighlight(HighlightType type, object item)
        {
            switch (type)
            {
                case HighlightType.SeriesPoint:
                    // Series-point queries return the Yes and Unknown flags combined, while
                    // attribute queries return Yes alone.
                    return Highlightable.Yes | Highlightable.Unknown;

                case HighlightType.Attributes:
                    return Highlightable.Yes;
            }
            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey() =>  false;

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() => new HighlightingEventArgs(attributes);
    }
}
