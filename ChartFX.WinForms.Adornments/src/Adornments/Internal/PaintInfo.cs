/*
 * Mutable struct passed through painting, holding the graphics wrapper, four rectangles, border
 * and back adornments, an AdornmentInfo, a paint bar and a clipping path. The AdornmentInfo is a
 * struct field, so assigning it copies the value.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using SysaVo.WinForms.Internal;

    public struct PaintInfo
    {
        public IGraphicsEx gx;
        public Rectangle r;
        public Rectangle rClient;
        public Rectangle rAll;
        public Rectangle rMain;
        public IAdornment adornment;
        public IAdornment adornmentBack;
        public AdornmentInfo adornmentInfo;
        public PaintBar paintBar;
        public GraphicsPath clippingPath;
    }
}
