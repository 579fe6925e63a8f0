/*
 * Per-item bit flags packed into a ushort; each value is a single bit, so they combine with OR and
 * are tested with AND, and None means no bit is set.
 */
using System;

namespace ChartFX.WinForms.Internal
{
    [
    Flags
    ]
    public enum LogicalItemFlags : ushort
    {
        None = 0x0000,
        YValueClipped = 0x0001,
        YFromValueClipped = 0x0002,
        XValueClipped = 0x0004,
        ForceBreak = 0x0008,
        Hidden = 0x0010,
        ClippedXItemsInSegment = 0x0020,
        ClippedYItemsInSegment = 0x0040,
        ClippedYFromItemsInSegment = 0x0080,
        ItemsEndMarker = 0x0100,
        DefaultWidth = 0x0200,
        DefaultLine = 0x0400,
        DefaultColor = 0x0800,
        SegmentDefaultWidth = 0x1000,
        SegmentDefaultLine = 0x2000,
        /// <summary>
        /// 0x8000 is the only ushort bit still free for a new flag.
        /// </summary>
        SegmentDefaultColor = 0x4000
    }
}
