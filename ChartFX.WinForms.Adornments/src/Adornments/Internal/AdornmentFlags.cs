/*
 * [Flags] set of single-bit adornment options with None as zero; IAdornment.Flags and
 * IAdornment.Draw return combinations of them.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;
    using System.Runtime.CompilerServices;

    [Flags]
    public enum AdornmentFlags
    {
        None = 0,
        Paint = 1,
        AdvancedDIB = 2,
        FullBorder = 4,
        InternalLine = 8,
        DoubleBuffer = 0x10,
        Printable = 0x20,
        DrawBack = 0x40
    }
}
