using System;

using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    /// <summary>
    /// Delegate to paint individual chart item (bar, point, etc).
    /// </summary>
    public delegate void LogicalItemPainterDelegate(PaintMarkBase pms, AttributesBase attributes, ref LogicalItem logicalItem);
}
