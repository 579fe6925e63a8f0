/*
 * Decides how axes are drawn while one axis is highlighted. Each query arrives as a HighlightType
 * plus an item, and for axis queries that item is an AxisValue whose axis is compared with the
 * wrapped axis. The highlighted axis is Highlighted, other axes of the same orientation are
 * Dimmed, and axes of the other orientation stay Normal. CanHighlight also writes the wrapped axis
 * into the item it is handed.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    /// <summary>
    /// Represents a <see cref="Axis"/> <see cref="IHighlightResolver"/> implementation for axis highlighting.
    /// </summary>
    public class AxisResolver : IHighlightResolver
    {
        Axis axis;

        /// <summary>
        /// Constructs a new AxisResolver instance.
        /// </summary>
        /// <param name="axis"><see cref="Axis"/> to wrap.</param>
        public AxisResolver(Axis axis) => this.axis = axis;

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            obj is AxisResolver r && axis == r.axis;

        /// <inheritdoc/>
        public override int GetHashCode() => base.GetHashCode();
        
        HighlightState IHighlightResolver.GetState(HighlightType type, object item)
        {
            if (type != HighlightType.Axis)
                return HighlightState.Normal;

            var av = (AxisValue)item;
            if (av.Axis == axis)
                return HighlightState.Highlighted;
            // Example: with a Y axis wrapped, an X axis item differs in IsY and stays Normal,
            // while a second Y axis reaches the Dimmed return.
            if (av.Axis.IsY != axis.IsY)
                return HighlightState.Normal;
            return HighlightState.Dimmed;
        }

        Highlightable IHighlightResolver.CanHighlight(HighlightType type, object item)
        {
            if (type == HighlightType.Axis)
            {
                var av = (AxisValue)item;
                // The item is changed in place, so the caller's AxisValue afterwards names the
                // wrapped axis.
                av.Axis = axis;
                return Highlightable.Yes;
            }
            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey() => false;

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() => new HighlightingEventArgs(axis);
    }
}
