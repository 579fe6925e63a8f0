/*
 * Lets a host such as DataGrid receive an EmbeddedScrollBar through UpdateScrollPosition.
 */
namespace ChartFX.WinForms.Internal
{
    public interface IScrollBarContainer
    {
        void UpdateScrollPosition(EmbeddedScrollBar scrollBar);
    }
}
