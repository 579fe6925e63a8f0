/*
 * Four layout states valued 0 to 3, the two paint states following the two layout states.
 */
namespace ChartFX.WinForms.Internal
{
    public enum LayoutClientState
    {
        PreLayout = 0,
        Layout = 1,
        PreLayoutPaint = 2,
        LayoutPaint = 3
    }
}
