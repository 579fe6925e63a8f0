/*
 * [Flags] edge styles for SimpleBorderCore. Each composite keeps its Inner or Outer bit, and
 * DarkOuter and LightOuter also contain Flat (0x106 & 4 = 4).
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;
    using System.Runtime.CompilerServices;

    [Flags]
    public enum BorderCoreType
    {
        Inner = 1,
        Outer = 2,
        Flat = 4,
        SunkenInner = 0x11,
        RaisedInner = 0x21,
        SunkenOuter = 0x42,
        RaisedOuter = 0x82,
        DarkOuter = 0x106,
        LightOuter = 0x206
    }
}
