/*
 * Contract for the object that tracks highlighting. It takes mouse movement from highlight
 * sources, explicit highlight and clear requests, and a lock count. It reports the current Mode,
 * answers state and highlightability queries per item type and item, and raises Highlighted.
 * DataGrid reads Mode once per paint and asks GetState for each cell.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    using ChartFX.WinForms;
    using Drawing2=System.Drawing;

    public interface IHighlightManager
    {
        bool Enabled { get;}

        void OnMouseMove(Drawing2.Point location, IHighlightSource source);
        void OnMouseLeave(IHighlightSource source);
        void OnMouseEnter(IHighlightSource source);
        void HighlightItem(object sender, HighlightEventArgs args);
        void Ignore(IHighlightSource source);
        void ClearHighlight(object sender);
        int Lock(int increment);
        void ApplyHighlight(AttributesBase result);

        IHitTestElement GetHitTestElement(HighlightEventArgs args);

        void GenerateEvent(HighlightEvent highlightEvent, IHitTestElement uiObject);

        HighlightModes Mode { get;}

        event HighlightEventHandler Highlighted;

        /// <summary>
        /// These two take the same item type and item pair as the matching IHighlightResolver
        /// methods.
        /// </summary>
        HighlightState GetState(HighlightType itemType, object item);
        Highlightable CanHighlight(HighlightType itemType, object item);
        IHighlightResolver Resolver { get; }

        void ShowHighlightedObject(IHighlightObject highlightObject, bool locked);
    }
}
