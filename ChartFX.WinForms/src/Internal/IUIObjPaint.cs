/*
 * Exposes, through Bounds, the rectangle an object paints in.
 */
using System.Drawing;

namespace ChartFX.WinForms.Internal
{
    public interface IUIObjPaint
    {
        Rectangle Bounds { get; }
    }
}
