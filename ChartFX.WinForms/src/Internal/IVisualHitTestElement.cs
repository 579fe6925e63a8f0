/*
 * Hit-test element that also exposes its back colour, fore colour and font.
 */
using System.Drawing;

using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    public interface IVisualHitTestElement : IHitTestElement
    {
        Color BackColor { get; }

        Color ForeColor { get; }

        Font Font { get; }
    }
}
