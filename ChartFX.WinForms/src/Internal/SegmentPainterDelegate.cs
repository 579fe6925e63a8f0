using System;

using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    /// <summary>
    /// Delegate to paint segment (= several chart items with identical attributes following each other) using
    /// given attributes.
    /// </summary>
    public delegate void SegmentPainterDelegate(PaintMarkBase pms, AttributesBase attributes, LogicalItem[] logicalItems, int fromIndex, int toIndex);
}
