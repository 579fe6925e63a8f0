/*
 * Stands in for a series as the header entry of a pivot group. It shows the given name, carries no
 * parent or key text, and passes marker and line questions to the wrapped series.
 */
using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	partial class SeriesAttributesCollection
	{
		private sealed class SeriesLegendItem : ILegendItem
		{
			private ILegendItem m_source;
			private string m_name;

			public SeriesLegendItem(ILegendItem src, string name)
			{
				this.m_source = src;
				this.m_name = name;
			}

			LegendItemReference ILegendItem.Parent
			{
				get { return null; }
			}

			bool ILegendItem.ContinousMarker
			{
				get { return this.m_source.ContinousMarker; }
			}

			string ILegendItem.KeyText
			{
				get { return null; }
			}

			string ILegendItem.LegendText
			{
				get { return this.m_name; }
			}

			int ILegendItem.Index
			{
				// A negative index keeps headers apart from series entries: source 0 gives -1,
				// source 2 gives -3.
				get { return -(this.m_source.Index + 1); }
			}

			ILegendItemCollection ILegendItem.Collection
			{
				get { return this.m_source.Collection; }
			}

			AttributesBase ILegendItem.GetAttributes(PaintMarkBase mark)
			{
				AttributesBase attr = this.m_source.GetAttributes(mark);
				// The header key is drawn with a solid fill and no gallery properties, and hit
				// testing records it under its negative index.
				attr.typeProp = 0;
				attr.fillMode = FillMode.Solid;
				mark.m_gx.CurrentObject = new LegendBoxHitElement(null, ((ILegendItem) this).Index);
				return attr;
			}

			bool ILegendItem.ShouldDrawLine(AttributesBase attr)
			{
				return this.m_source.ShouldDrawLine(attr);
			}
		}
	}
}
