using System;

namespace ChartFX.WinForms.Internal
{
    [
    Flags
    ]
    public enum LogicalItemFlags : ushort
    {
        None = 0x0000,
        ClippedY = 0x0001,
        ClippedYFrom = 0x0002,
        ClippedX = 0x0004,
        ForceBreak = 0x0008,
        Hidden = 0x0010,
        ClippedXItemsInSegment = 0x0020,
        ClippedYItemsInSegment = 0x0040,
        ClippedYFromItemsInSegment = 0x0080,
        ItemsEndMarker = 0x0100
    }
}
