/*
 * Border adornment that fills the area outside its margin and builds a clipping path for an item;
 * it takes PaintInfo by ref so it can update it.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System.Drawing;
    using SysaVo.WinForms.Internal;

    public interface IBorderAdornmentPainter : IBorderAdornment
    {
        void FillOutsideMargin(IGraphicsEx gx, PaintInfo paintInfo, Rectangle r);
        void GetClippingPath(IGraphicsEx gx, AdornmentItem adornment, ref PaintInfo paintInfo, Rectangle r);
    }
}
