/*
 * Bit flags OR'd together to steer a paint pass: what to draw, such as background, border or grid
 * lines, and the context, such as printing or interactive drawing.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;

    [Flags]
    public enum PaintBar
    {
        None,
        Normal,
        Background = 2,
        Dispatch = 4,
        FullBackground = 8,
        Border = 0x10,
        UseBorder = 0x20,
        NoBackground = 0x40,
        FullBorder = 0x80,
        Metafile = 0x100,
        PaintingFrame = 0x200,
        IgnoreBars = 0x400,
        RecalcLayoutMask = 0x800,
        Print = 0x1000,
        PrintLike = 0x2000,
        Interactive = 0x4000,
        Client = 0x8000,
        OnlyUserContent = 0x10000,
        HighPriority = 0x20000,
        GridLines = 0x40000
    }
}
