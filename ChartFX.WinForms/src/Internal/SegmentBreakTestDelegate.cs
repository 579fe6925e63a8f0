using System;

using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    /// <summary>
    /// Delegate to test for line break.
    /// Assuming series is line - a new line is made when delegate returns true.
    /// </summary>
    public delegate bool SegmentBreakTestDelegate(PaintMarkBase pms, AttributesBase previousPointAttributes, AttributesBase currentPointAttributes,
        LogicalItem[] logicalItems, int fromIndex, int toIndex);
}
