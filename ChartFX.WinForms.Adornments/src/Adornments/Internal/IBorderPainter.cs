/*
 * Painter that draws border corners and middle stretches chosen by ContentAlignment and reports
 * the size of each piece.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System.Drawing;

    public interface IBorderPainter
    {
        void DrawCorner(Graphics g, Point location, ContentAlignment alignment);
        void DrawMiddle(Graphics g, Rectangle target, ContentAlignment alignment);
        Size GetSize(ContentAlignment alignment);
    }
}
