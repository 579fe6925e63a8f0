/*
 * Exposes a label collection whose items carry point attributes through the legend interface. It
 * appears in the legend whenever it holds items and measures its text without caching by font. It
 * reports no image size and builds highlight arguments from one item's attributes. It enumerates
 * items, and can limit them to those with legend text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

#pragma warning disable 1591

namespace ChartFX.WinForms
{

	internal abstract class LegendItemCollection<T0>
        : LabelAwareCollection<T0>
		, ILegendItemCollection
		, IRequiresAmbient
		, IPropertyManagerContainer
		where T0 : ILegendItemWithAttributes
    {
		#region Constructor

		protected LegendItemCollection(IAmbient ambient, RepaintFlags repaintFlags)
			: base(ambient, true, repaintFlags)
		{ }

		#endregion Constructor

		#region IRequiresAmbient Membres

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}

		#endregion IRequiresAmbient Membres



		#region ILegendItemCollection Membres

		bool ILegendItemCollection.ShowInLegend
		{
			get { return Count != 0; }
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool fresh, out System.Drawing.Size imageSize)
		{
			imageSize = Size.Empty;
			// Passing setFont false means this path never stores the measured size in the cache.
			return ((ILabelCollection)this).GetTextExtent(gx, font, false, out fresh);
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			args.Resolver = new PointAttributesResolver(chart, this[index].Attributes);
			return true;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get 
			{ 
				return false; 
			}
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool diagonal, bool requireLegendText, bool option)
		{
			// The filter only applies when requireLegendText is true; otherwise every item passes.
			return BorderColors.EnumerateItems<ILegendItem, T0>(Items, diagonal, x => requireLegendText ? !String.IsNullOrEmpty(x.LegendText) : true);
		}
		#endregion ILegendItemCollection Membres

	}
}

#pragma warning restore 1591
