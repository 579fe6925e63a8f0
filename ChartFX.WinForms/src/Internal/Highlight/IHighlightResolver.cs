/*
 * Answers state and highlightability queries by item type and item; IHighlightManager exposes one
 * through Resolver.
 */
using ChartFX.WinForms.Adornments;

namespace ChartFX.WinForms.Internal.Highlight
{
    public interface IHighlightResolver
    {
        HighlightState GetState(HighlightType itemType, object item);

        Highlightable CanHighlight(HighlightType itemType, object item);

        HighlightingEventArgs GetHighlightingEventArgs();

        bool OnKey();
    }
}
