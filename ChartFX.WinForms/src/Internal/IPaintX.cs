/*
 * Painting hook with four stages, each given a graphics target, a rectangle and a printing flag
 * and returning a bool; all but the recalc stage also get two logical values. IPaintXMethod names
 * those four methods one to one, so a caller can choose a stage by value.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing2=System.Drawing;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms.Internal
{
    public interface IPaintX
    {
        bool PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);

        bool PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);

        bool PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);

        bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing);
    }

    public enum IPaintXMethod
    {
        PaintBackground,
        PaintBefore,
        PaintAfter,
        PaintRecalc,
    };
}
