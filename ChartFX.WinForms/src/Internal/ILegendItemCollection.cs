/*
 * Legend contracts: a collection extends ILegendBoxItemCollection with visibility, key-legend and
 * highlight-argument queries, text measuring with extra out results, and filtered enumeration of
 * its items. A second interface gives a legend item its PointAttributes.
 */
using System.Drawing;
using System.Windows.Forms;

using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    public interface ILegendItemCollection : ILegendBoxItemCollection
    {
        bool ShowInLegend { get; }

        bool HasKeyLegends { get; }

        bool GetHighlightArgs(Chart chart, int item, Highlight.HighlightEventArgs args);
        Size GetTextExtent(SysaVo.WinForms.Internal.IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey);

        System.Collections.Generic.IEnumerable<ILegendItem> GetItems(bool inverted, bool currentViewOnly, bool includeHidden);
    }

    public interface ILegendItemWithAttributes : ILegendItem
    {
        PointAttributes Attributes { get;}
    }
}
