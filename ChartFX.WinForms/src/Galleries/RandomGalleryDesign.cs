/*
 * Fills every data slot with a random value, alternating between two bands derived from the range
 * last given to SetRange.
 */
namespace ChartFX.WinForms.Galleries
{
	internal sealed class RandomGalleryDesign : ChartFX.WinForms.Internal.IGalleryDesign
	{
		private double m_range;
		private double m_middle;

		public RandomGalleryDesign()
		{
		}

		void ChartFX.WinForms.Internal.IGalleryDesign.GetRandomData(double[] data, System.Random random, int series, int point, int count)
		{
			// Odd indices fall in [middle, range) and even ones in [range/3, range/3 + middle).
			// With min 0 and max 90, middle is 45 and range is 90, giving [45, 90) and [30, 75).
			for (int i = 0; i < data.Length; i++)
			{
				if (i % 2 != 0)
					data[i] = m_middle + random.NextDouble() * (m_range - m_middle);
				else
					data[i] = m_range / 3 + random.NextDouble() * m_middle;
			}
		}

		void ChartFX.WinForms.Internal.IGalleryDesign.SetRange(double min, double max)
		{
			m_middle = min + (max - min) / 2;
			m_range = max - min;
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
