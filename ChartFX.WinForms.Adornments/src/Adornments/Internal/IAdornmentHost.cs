/*
 * Callbacks an adornment makes on the control it decorates: setting or reading element colors,
 * drawing a title by index, painting the background, refreshing, re-laying out and reporting that
 * the adornment changed.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System.Drawing;
    using SysaVo.WinForms.Internal;

    public interface IAdornmentHost
    {
        void SetBackColor(Color color);
        void SetBackColor(AdornmentElementColor element);
        Color GetElementColor(AdornmentElementColor element);
        void DrawTitle(IGraphicsEx gx, int titleIndex, ref Rectangle rPos);
        void PaintBackground(ref PaintInfo paintInfo, ref Rectangle r, DockBorder dockBorder);
        void Refresh();
        void RecalcLayout(bool fullLayout);
        void OnAdornmentDirty(bool recalcLayout, bool fullLayout);
    }
}
