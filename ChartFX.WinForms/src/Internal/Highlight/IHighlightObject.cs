/*
 * Lets an object judge whether it matches a highlight request, given the chart, context data and
 * arguments.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    public interface IHighlightObject
    {
        bool IsHighlight(Chart chart, object contextData, HighlightEventArgs args);
    }
}
