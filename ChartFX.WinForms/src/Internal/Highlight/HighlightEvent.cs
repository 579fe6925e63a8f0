/*
 * Names the two event kinds that IHighlightManager.GenerateEvent takes.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    public enum HighlightEvent
    {
        Url,
        UrlStatus
    }
}
