/*
 * Holds fixed counts of columns by data kind (integral, non-integral numeric, string and date),
 * set once at construction.
 */
namespace ChartFX.WinForms.Internal
{
	public class ValidationColumnInfo
	{
		private int integrals;
		private int numericNonIntegrals;
		private int strings;
		private int dates;

		/// <summary>
		/// Values are stored as passed, and negative counts are not rejected.
		/// </summary>
		public ValidationColumnInfo(int integrals, int numericNonIntegrals, int strings, int dates)
		{
			this.integrals = integrals;
			this.numericNonIntegrals = numericNonIntegrals;
			this.strings = strings;
			this.dates = dates;
		}

		public int Integrals
		{
			get
			{
				return this.integrals;
			}
		}

		public int NumericNonIntegrals
		{
			get
			{
				return this.numericNonIntegrals;
			}
		}

		/// <summary>
		/// This total is computed on each read rather than stored: for example, 3 integrals and 2
		/// non-integrals give 5 numerics.
		/// </summary>
		public int Numerics
		{
			get
			{
				return (this.integrals + this.numericNonIntegrals);
			}
		}

		public int Strings
		{
			get
			{
				return this.strings;
			}
		}

		public int Dates
		{
			get
			{
				return this.dates;
			}
		}
	}
}
