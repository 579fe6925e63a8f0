/*
 * Kinds of item a highlight query concerns; DataGrid sets one per cell section and passes it to
 * GetState.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    public enum HighlightType
    {
        Series,
        Point,
        SeriesPoint,

        Axis,
        AxisValue,
        AxisSection,
        AxisSectionText,

        Attributes,
        CustomGridLine,

        Pane,

        Unknown,
        None,
        AxisLabel
    }
}
