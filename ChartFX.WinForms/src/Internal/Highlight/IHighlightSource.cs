/*
 * Implemented by areas that test a mouse point against a chart for highlighting, DataGrid among
 * them.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    using Drawing2=System.Drawing;

    public interface IHighlightSource
    {
        bool IsHighlight(Chart chart, Drawing2.Point ptMouse, HighlightEventArgs args);
    }
}
