/*
 * Fills one point's data slots with random low, high, close and optional open values for
 * financial-style galleries. The values are scaled into the range given to SetRange, so that call
 * must come first: until then both bounds are zero and every value is zero. The gallery id and the
 * open flag are fixed at construction.
 */
namespace ChartFX.WinForms.Galleries
{
	internal sealed class OhlcGalleryDesign : ChartFX.WinForms.Internal.IGalleryDesign
	{
		private Gallery m_gallery;
		private double m_max;
		private double m_min;
		private bool m_withOpen;

		public OhlcGalleryDesign(int gallery, bool withOpen)
		{
			m_gallery = (Gallery) gallery;
			m_withOpen = withOpen;
		}

		void ChartFX.WinForms.Internal.IGalleryDesign.GetRandomData(double[] data, System.Random random, int series, int point, int count)
		{
			bool withOpen;
			// Only HighLowClose (open written per the constructor flag), OpenHighLowClose and
			// Candlestick write anything; any other gallery leaves data unchanged.
			if (m_gallery == Gallery.HighLowClose)
				withOpen = m_withOpen;
			else if (m_gallery == Gallery.OpenHighLowClose || m_gallery == Gallery.Candlestick)
				withOpen = true;
			else
				return;

			int lowIndex = 0;
			int highIndex, closeIndex, openIndex;
			// Slot layout with open is low 0, open 1, close 2, high 3; without open it is low 0,
			// close 1, high 2, so data needs at least four or three entries.
			if (withOpen)
			{
				highIndex = 3;
				closeIndex = 2;
				openIndex = 1;
			}
			else
			{
				highIndex = 2;
				closeIndex = 1;
				openIndex = -1;
			}

			// With min 0 and max 100, low falls in [0, 25) and high in [75, 100). Open then sits
			// in the lower half of low..high and close in the upper half, before the coin flip may
			// pass both to Swap.
			double low = m_min + (m_max - m_min) * random.NextDouble() / 4;
			double high = m_min + (m_max - m_min) * (0.75 + random.NextDouble() / 4);
			double open = low + random.NextDouble() * (high - low) / 2;
			double close = high - random.NextDouble() * (high - low) / 2;

			if (random.NextDouble() < 0.5)
				BorderColors.Swap(ref open, ref close);

			data[lowIndex] = low;
			data[highIndex] = high;
			data[closeIndex] = close;
			if (openIndex != -1)
				data[openIndex] = open;
		}

		void ChartFX.WinForms.Internal.IGalleryDesign.SetRange(double min, double max)
		{
			m_max = max;
			m_min = min;
		}

		int ChartFX.WinForms.Internal.IGalleryDesign.DesiredSeries
		{
			get
			{
				return -1;
			}
		}

		int ChartFX.WinForms.Internal.IGalleryDesign.DesiredPoints
		{
			get
			{
				return -1;
			}
		}

		string ChartFX.WinForms.Internal.IGalleryDesign.GetLabel(int index)
		{
			return null;
		}
	}
}
