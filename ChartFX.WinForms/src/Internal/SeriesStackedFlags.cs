/*
 * Byte-based stacking flags; None is 0 and each other member is one bit.
 */
namespace ChartFX.WinForms.Internal
{
    public enum SeriesStackedFlags : byte
    {
        None=0,
        Stacked=0x01,
        SomethingAbove=0x02,
        SomethingBelow=0x04,
        UnclusteredFirst=0x08
    }
}
