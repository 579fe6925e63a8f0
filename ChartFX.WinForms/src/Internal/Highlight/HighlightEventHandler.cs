/*
 * Delegate type of IHighlightManager.Highlighted, receiving a sender and HighlightEventArgs.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    using ChartFX.WinForms;
    using ChartFX.WinForms.Adornments;
    public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);
}
