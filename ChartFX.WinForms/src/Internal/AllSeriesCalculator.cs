/*
 * Combines the statistics of every series of a chart into one set of results. Update loads each
 * series' SeriesStatistics from the data, marks the results stale and raises the change event.
 * GetResult then recomputes on the first read after that. The recompute joins each series' Y and X
 * values with a two-way merge and takes the median, quartiles and population standard deviation of
 * the joined values. The averages it stores are means of the per-series averages.
 */
using System;

namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// Internal.
	/// </summary>
	public class AllSeriesCalculator : IValueProvider {
		#region Private fields
		Chart chart;
		/// <summary>
		/// Series count from the last Update; it bounds the loops in Update and calcStats, and
		/// Calculators compares it with chart.Series.Count.
		/// </summary>
		int lastSeries;
		bool calculationRequired;
		event EventHandler ValuesChanged;
		double[] results;
		#endregion

		#region Public/internal methods
		/// <summary>
		/// Explicit interface event that forwards to the private ValuesChanged handler list, which
		/// Update raises.
		/// </summary>
		event EventHandler IValueProvider.ValueChanged {
			add {
				ValuesChanged += value;
			}
			remove {
				ValuesChanged -= value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the AllSeriesCalculator class
		/// </summary>
		public AllSeriesCalculator () : this (null) {
		}

		/// <summary>
		/// Initializes a new instance of the AllSeriesCalculator class
		/// </summary>
		/// <param name="chart">Chart that contains the series</param>
		internal AllSeriesCalculator ( Chart chart ) {
			this.chart = chart;
			this.lastSeries = 0;
			// One slot per AxisKind member; calcStats and count write indices 0 through 9.
			this.results = new double[Enum.GetValues (typeof (AxisKind)).Length];
		}

		internal void SetChart (Chart chart) {
			this.chart = chart;
		}

		internal double[] Results {
			get {
				return results;
			}
			private set {
				results = value;
			}
		}

		internal SeriesStatistics[] Calculators {
			get {
				if (chart == null)
					return null;

				if (chart.RawSeriesAttributes == null || chart.RawSeriesAttributes.Count == 0)
					return null;

				SeriesStatistics[] result;
				SeriesAttributesCollection series;
				// While the chart has at least lastSeries series, SeriesAttributes is read;
				// otherwise it falls back to RawSeriesAttributes.
				if (chart.Series.Count >= lastSeries)
					series = chart.SeriesAttributes;
				else
					series = chart.RawSeriesAttributes;

				result = new SeriesStatistics[series.Count];
				int index = 0;
				foreach (SeriesAttributes ser in series)
					result[index++] = ser.Calculator;

				return result;
			}
		}

		internal IValueProvider GetCalculator (SeriesReference series) {
			// A reference with no data field and a negative index means all series, so this
			// instance answers; an unresolved reference yields null.
			if (chart.RawSeriesAttributes == null || (series.DataField == null && series.SeriesIndex < 0))
				return this;

			SeriesAttributes retVal = series.GetSeriesAttributes (chart.RawSeriesAttributes);

			if (retVal == null)
				return null;

			return retVal.Calculator;
		}

		/// <summary>
		/// Used internally by Chart
		/// </summary>
		internal void Update (IData data) {

			if (data == null)
				return;

			lastSeries = data.Series;

			if (Calculators != null) {
				for (int i = 0; i < lastSeries; i++)
					Calculators[i].LoadData (data);
			}

			// Results are only marked stale here, so listeners that read them get a fresh
			// calculation through GetResult.
			calculationRequired = true;
			
			// Raising the ValuesChanged event
			if (ValuesChanged != null)
				ValuesChanged (this, EventArgs.Empty);
		}

		private void calcStats () {
			// The flag is cleared first, so with no series the old results stay until the next
			// Update.
			calculationRequired = false;

			if (lastSeries < 1)
				return;

			SeriesStatistics[] calcs = Calculators;

			// Calculates the total average for all series
			double averageY = 0;
			double averageX = 0;
			double[] yTempValues = null;
			double[] xTempValues = null; 
			for (int i = 0; i < lastSeries; i++) {
				if (!calcs[i].GetHasValues ())
					continue;

				// Each series array is sorted in place by its own calcStats, which GetStatistic
				// triggers, so it is called before the arrays are merged.
				averageY += calcs[i].GetStatistic (StepKind.One);
				averageX += calcs[i].GetStatistic (StepKind.Six);

				if (yTempValues == null)
					yTempValues = calcs[i].GetYValues ();
				else
					yTempValues = MergeSortedArrays (yTempValues, calcs[i].GetYValues ());

				if (xTempValues == null)
					xTempValues = calcs[i].GetXValues ();
				else
					xTempValues = MergeSortedArrays (xTempValues, calcs[i].GetXValues ());
			}

			// If no series has values, there is nothing to merge and the results stay as they are.
			if (yTempValues == null)
				return;
			int total = yTempValues.Length;
			// For a total of 4 this averages elements 2 and 1; for 5 it takes element 2.
			results[3] = (total % 2 == 0) ? (yTempValues[total / 2 ] + yTempValues[total / 2 - 1  ]) / 2 : yTempValues[total / 2 ];
			results[8] = (total % 2 == 0) ? (xTempValues[total / 2 ] + xTempValues[total / 2 - 1  ]) / 2 : xTempValues[total / 2 ];

			// Calculates several statistics
			count (yTempValues, false);
			// The flag picks the slots: false writes the Y statistics to 0 to 2, true writes the X
			// statistics to 5 to 7.
			count (xTempValues, true);

			// Series skipped for having no values still count in the divisor: means 2 and 4 plus
			// one empty series give 6 / 3 = 2.
			averageY /= lastSeries;
			averageX /= lastSeries;
			results[4] = averageY;
			results[9] = averageX;
		}

		/// <summary>
		/// Divides by n, so this is the population deviation; quartiles index values at n / 4 and
		/// 3n / 4, e.g. n = 8 averages elements 2 and 1, then elements 6 and 5.
		/// </summary>
		private void count ( double[] values, bool flag ) {
			int n = values.Length;

			double sum = 0;
			for (int i = 0; i < n; i++)
				sum += values[i];

			double avg = sum / n;

			double sumOfSquaredDiffs = 0;
			double value, diff;
			for (int i = 0; i < n; i++) {
				value = values[i];
				diff = value - avg;

				sumOfSquaredDiffs += diff * diff;
			}

			double variance = sumOfSquaredDiffs / n;

			double stdDev = Math.Sqrt (variance);

			results[flag ? 5 : 0] = stdDev;

			results[flag ? 6 : 1] = n % 4 == 0 ? (values[n / 4 ] + values[n / 4  - 1]) / 2 : values[n / 4 ];
			results[flag ? 7 : 2] = ((n * 3) % 4 == 0) ? (values[(n * 3) / 4 ] + values[((n * 3) / 4) - 1]) / 2 : values[(n * 3) / 4 ];
		}


		private double[] MergeSortedArrays(double[] a, double[] b) {
			double[] result;
			int index, index1, index2;
			
			index = 0;
			index1 = 0;
			index2 = 0;

			result = new double[a.Length + b.Length];

			// Ties take from a first; once either array runs out, the other's remaining tail is
			// copied unchanged.
			while (index1 != a.Length && index2 != b.Length) {
				if (a[index1] <= b[index2])
					result[index++] = a[index1++];
				else
					result[index++] = b[index2++];
			}

			while (index1 != a.Length)
				result[index++] = a[index1++];

			while (index2 != b.Length)
				result[index++] = b[index2++];

			return result;
		}

		/// <summary> 
		/// Returns the selected statistic, calculating it first when needed
		/// </summary>
		internal double GetResult ( AxisKind type ) {
			if (calculationRequired)
				calcStats ();
			return Results[(int)type];
		}
		
		double IValueProvider.GetStatisticByIndex ( int type ) {
			// The integer index is cast to AxisKind, so interface index i reads results[i].
			return GetResult ((AxisKind)type);
		}

		#endregion
	}
}
