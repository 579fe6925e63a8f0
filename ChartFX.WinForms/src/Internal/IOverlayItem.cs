/*
 * An item that paints onto an IGraphicsEx and carries a settable flag for drawing as an overlay.
 */
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    public interface IOverlayItem
    {
        void Paint(IGraphicsEx graphics);

        bool DrawingAsOverlay { get; set; }
    }
}
