/*
 * [Flags] side and mode bits for SimpleBorderCore; Rect is all four side bits, 1|2|4|8 = 15.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;

    [Flags]
    public enum BorderCoreFlag
    {
        Top = 1,
        Left = 2,
        Right = 4,
        Bottom = 8,
        Rect = 15,
        Mono = 0x10,
        Middle = 0x20,
        Adjust = 0x80,
        Swap = 0x100
    }
}
