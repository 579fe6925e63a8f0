namespace ChartFX.WinForms
{
	/// <summary>
	/// CompactFormulas class providing stock compact formulas for data reduction
	/// </summary>
	public sealed class CompactFormulas
	{
		CompactFormulas()
		{
		}

		/// <summary>
		/// Scans offset through end, both inclusive. If end &lt; offset the loop never runs and the
		/// result is +Infinity. NaN entries never win the comparison.
		/// </summary>
		static double MinFormula(IDataArray array, int series, int offset, int end)
		{
			double min = double.PositiveInfinity;
			for (int n = offset; n <= end; ++n)
			{
				double d = (double)(array[series, n]);
				if (d < min)
				{
					min = d;
				}
			}
			return min;
		}

		/// <summary>
		/// Same inclusive range. An empty range gives -Infinity, and NaN entries are skipped
		/// because the comparison is false.
		/// </summary>
		static double MaxFormula(IDataArray array, int series, int offset, int end)
		{
			double max = double.NegativeInfinity;
			for (int n = offset; n <= end; ++n)
			{
				double d = (double)(array[series, n]);
				if (d > max)
				{
					max = d;
				}
			}
			return max;
		}

		/// <summary>
		/// The divisor is the inclusive count: offset 2, end 5 averages 4 points. Any NaN entry
		/// makes the result NaN.
		/// </summary>
		static double AverageFormula(IDataArray array, int series, int offset, int end)
		{
			double avg = 0;
			for (int n = offset; n <= end; ++n)
			{
				avg += (double)(array[series, n]);
			}
			return avg / (end - offset + 1);
		}

		static double FirstFormula(IDataArray array, int series, int offset, int end)
		{
			return (double)(array[series, offset]);
		}

		static double LastFormula(IDataArray array, int series, int offset, int end)
		{
			return (double)(array[series, end]);
		}

		/// <summary>
		/// The series index picks the role: series 0 takes the minimum, series 2 the maximum, and
		/// every other series the last value.
		/// </summary>
		static double HiLowCloseFormula(IDataArray array, int series, int offset, int end)
		{
			switch (series)
			{
				case 0:
					return MinFormula(array, series, offset, end);
				case 2:
					return MaxFormula(array, series, offset, end);
				default:
					return LastFormula(array, series, offset, end);
			}
		}

		/// <summary>
		/// Series 0 takes the minimum, 1 the first (open) value and 3 the maximum. Series 2 and any
		/// other index take the last value.
		/// </summary>
		static double OpenHiLowCloseFormula(IDataArray array, int series, int offset, int end)
		{
			switch (series)
			{
				case 0:
					return MinFormula(array, series, offset, end);
				case 1:
					return FirstFormula(array, series, offset, end);
				case 3:
					return MaxFormula(array, series, offset, end);
				default:
					return LastFormula(array, series, offset, end);
			}
		}

		/// <summary>
		/// Returns a handler for the Min formula
		/// </summary>
		public static CompactFormulaHandler Min
		{
			get
			{
				// Each get returns a new delegate instance.
				return new CompactFormulaHandler(MinFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the Max formula
		/// </summary>
		public static CompactFormulaHandler Max
		{
			get
			{
				return new CompactFormulaHandler(MaxFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the Average formula
		/// </summary>
		public static CompactFormulaHandler Average
		{
			get
			{
				return new CompactFormulaHandler(AverageFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the First formula
		/// </summary>
		public static CompactFormulaHandler First
		{
			get
			{
				return new CompactFormulaHandler(FirstFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the Last formula
		/// </summary>
		public static CompactFormulaHandler Last
		{
			get
			{
				return new CompactFormulaHandler(LastFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the HiLowClose formula
		/// </summary>
		public static CompactFormulaHandler HiLowClose
		{
			get
			{
				return new CompactFormulaHandler(HiLowCloseFormula);
			}
		}

		/// <summary>
		/// Returns a handler for the OpenHiLowClose formula
		/// </summary>
		public static CompactFormulaHandler OpenHiLowClose
		{
			get
			{
				return new CompactFormulaHandler(OpenHiLowCloseFormula);
			}
		}
	}
}
