/*
 * Mutable holder pairing an axis with a numeric value. The axis is settable because
 * AxisResolver.CanHighlight overwrites it, and the one-argument constructor leaves Value at 0.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    /// <exclude/>
    public sealed class AxisValue
    {
        Axis axis;
        double value;

        /// <exclude/>
        public AxisValue(Axis axis, double value)
        {
            Axis = axis;
            Value = value;
        }

        /// <exclude/>
        public AxisValue(Axis axis)
        {
            Axis = axis;
        }

        /// <exclude/>
        public Axis Axis { get => axis; set => axis = value; }
        /// <exclude/>
        public double Value { get => this.value; set => this.value = value; }
    }
}
