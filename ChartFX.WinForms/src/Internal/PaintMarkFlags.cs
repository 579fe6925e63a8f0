/*
 * Flags for painting marks: one bit opts out of highlight attributes, three mark series, point and
 * marker highlighting.
 */
namespace ChartFX.WinForms.Internal
{
    [
    System.Flags
    ]
    public enum PaintMarkFlags
    {
        NoHighlightAttr = 0x04,
        HighlightSeries = 0x20,
        HighlightPoint = 0x40,
        HighlightMarker = 0x80,
    }
}
