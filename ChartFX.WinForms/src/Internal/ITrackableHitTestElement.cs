/*
 * Extends IHitTestElement with a begin, track and end cycle for mouse drags at x and y; the begin
 * call returns a UITrackDirection naming how the drag moves.
 */
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal
{
    public interface ITrackableHitTestElement : IHitTestElement
    {
        bool MouseTrack(int x, int y);

        UITrackDirection BeginMouseTrack(int x, int y);

        void MouseTracking(int x, int y);

        void EndMouseTrack(int x, int y);
    }

    public enum UITrackDirection
    {
        None,
        Horizontal,
        Vertical,
        Both,
        Splitter
    }
}
