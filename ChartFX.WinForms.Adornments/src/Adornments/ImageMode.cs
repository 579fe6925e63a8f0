/*
 * Public enumeration of five image placement modes, valued 0 to 4.
 */
namespace ChartFX.WinForms.Adornments
{
    public enum ImageMode
    {
        Stretch,
        Clipped,
        Tile,
        Center,
        Watermark
    }
}
