/*
 * Describes the scatter gallery type to the chart: one series, XY marker plotting on axes with
 * horizontal and centered properties, a fixed display name, and one answered attribute. Paint has
 * an empty body.
 */
namespace ChartFX.WinForms.Galleries
{
	public sealed class Scatter : ChartFX.WinForms.Internal.IGalleryType
	{
		int ChartFX.WinForms.Internal.IGalleryType.GetNumSeries(int dummy)
		{
			return 1;
		}

		ChartFX.WinForms.Internal.GalleryProp ChartFX.WinForms.Internal.IGalleryType.GetProperties(int dummy)
		{
			return (ChartFX.WinForms.Internal.GalleryProp.Horz | ChartFX.WinForms.Internal.GalleryProp.Marker | ChartFX.WinForms.Internal.GalleryProp.XY | ChartFX.WinForms.Internal.GalleryProp.Centered | ChartFX.WinForms.Internal.GalleryProp.Axis);
		}

		object ChartFX.WinForms.Internal.IGalleryType.GetAttr(int dummy, ChartFX.WinForms.Internal.GalleryAttribute a, object attr, ChartFX.WinForms.Internal.PaintMarkBase dummy3)
		{
			// Only the Highlight attribute gets an answer, the Lines gallery; every other
			// attribute, whatever attr holds, yields null.
			switch (a)
			{
				case ChartFX.WinForms.Internal.GalleryAttribute.Highlight:
					return Gallery.Lines;
			}
			return null;
		}

		public override string ToString()
		{
			return "Scatter";
		}

		void ChartFX.WinForms.Internal.IGalleryType.Paint(ChartFX.WinForms.Internal.PaintMarkBase paintInfo, ChartFX.WinForms.Internal.AttributesBase[] attributes, ChartFX.WinForms.Internal.LogicalItem[][] arrLogicalItem)
		{
		}
	}
}
