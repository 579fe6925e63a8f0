/*
 * Background adornment that builds a fill brush for a rectangle and hands back a second background
 * brush through out.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System.Drawing;

    public interface IBackgroundAdornmentPainter : IBackgroundAdornment
    {
        Brush BuildBrush(Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo, out Brush backgroundBrush);
    }
}
