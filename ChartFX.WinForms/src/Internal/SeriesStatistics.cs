using System;

namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// Used internally by Chart
	/// </summary>
	internal class SeriesStatistics : IValueProvider {
		#region Private fields
		private double[] values;
		private double[] yTempValues;
		private double[] xTempValues;
		private double[] results;
		private int valuesCount;
		private SeriesAttributes series;
		private IData data;
		private bool hasValues;
		private bool calculationRequired;
		#endregion Private fields

		/// <summary>
		/// Raised when the data is loaded.
		/// </summary>
		public event EventHandler ValueChanged;

		#region Constructors
		/// <summary>
		/// Used internally by Chart
		/// </summary>
		public SeriesStatistics () {
		}
		internal SeriesStatistics (SeriesAttributes series) {
			this.series = series;
		}
		#endregion Constructors

		#region Internal accessors

		/// <summary>
		/// True if the series holds at least one value, false otherwise. 
		/// </summary>
		internal bool GetHasValues () {
			return hasValues;
		}

		/// <summary> 
		///  Contains the data object from which results are calculated. 
		/// </summary>
		internal IData GetData () {
			return data;
		}

		/// <summary> 
		///  Contains the series from which results are calculated.
		/// </summary>
		internal SeriesAttributes GetAttributes () {
			return series;
		}

		internal void SetAttributes (SeriesAttributes series) {
			this.series = series;
		}

		/// <summary> 
		///  Index of the series whose values are used.
		/// </summary>
		internal int GetSeriesIndex () {
			if (series.IsCalculated)
				return series.Study.TargetSeries.SeriesIndex;
			return series.Series;
		}

		internal double[] GetYValues () {
			return values;
		}

		internal double[] GetXValues () {
			return xTempValues;
		}
		#endregion Internal accessors

		#region Private methods
		/// <summary> 
		///  Triggered when the data is set or a value in that data is changed.
		///  Collects the values of the series and raises ValueChanged.
		/// </summary>
		internal void LoadData ( IData data ) {
			hasValues = false;
			// One slot per StepKind value; indices used below must stay within that count.
			results = new double[Enum.GetValues (typeof (StepKind)).Length];

			if (data == null)
				return;

			// Save the data for later
			this.data = data;

			// Local reference to Y (or values) series
			IDataElement rawValues = data.Y;
			// When Y has no data the arrays from an earlier load are kept, while hasValues stays
			// false.
			if (!rawValues.HasData)
				return;

			// Checks if X data is also available
			IDataElement Xs = data.X;

			// Gets the number of points in the series
			int points = data.Points;

			bool hasXData = Xs.HasData;

			// Initializes the values array
			values = new double[points];
			yTempValues = new double[points];
			xTempValues = new double[points];
			valuesCount = 0;

			// Points whose value is NaN are skipped, so the arrays are packed: only the first
			// valuesCount entries are real and the rest stay zero.
			for (int i = 0; i < points; i++) {
				double value = rawValues [GetSeriesIndex (), i];

				if (value.Equals (double.NaN))
					continue;

				hasValues = true;
				values [valuesCount] = value;
				yTempValues [valuesCount] = value;
				// Without X data the point index stands in as X, so a series 5, 7, 9 gets X values
				// 0, 1, 2.
				xTempValues [valuesCount] = hasXData? Xs [GetSeriesIndex (), i] : i;
				valuesCount++;
			}

			// Statistics are computed lazily on the next GetStatistic call rather than here.
			calculationRequired = true;

			// Raising the ValueChanged event
			if (ValueChanged != null)
				ValueChanged (this, EventArgs.Empty);
		}

		private void calcStats () {
			calculationRequired = false;

			if (values == null)
				return;

			int n = valuesCount; // Number of values

			// Slot 0 is not reset here; with values present it is always written below, and when n
			// is zero it keeps its previous value.
			for (int i = 1; i < results.Length; i++)
				results[i] = double.NaN;

			if (n < 1)
				return;

			// Calculating the averages
			double sum = 0;
			double sumX = 0;
			for (int i = 0; i < n; i++) {
				sum += values[i];
				sumX += xTempValues[i];
			}
			double avg = sum / n;
			double avgX = sumX / n;

			// Calculating the variances
			double sumOfSquaredDiffsX = 0;
			double sumOfSquaredDiffs = 0;
			double sumOfProduct = 0d;
			double value, diff, valueX, diffX;
			for (int i = 0; i < n; i++) {
				value = values [i];
				diff = value - avg;
				valueX = xTempValues[i];
				diffX = valueX - avgX;

				sumOfSquaredDiffs += diff * diff;
				sumOfSquaredDiffsX += diffX * diffX;
				sumOfProduct += diff * diffX;
			}
			results[1] = avg;
			results[6] = avgX;

			// Population variance (divides by n, not n - 1).
			double variance = sumOfSquaredDiffs / n;
			double varianceX = sumOfSquaredDiffsX / n;
			sumOfProduct /= n;

			// Standard deviations
			double standardDeviation = Math.Sqrt (variance);
			double standardDeviationX = Math.Sqrt (varianceX);
			results[2] = standardDeviation;
			results[7] = standardDeviationX;

			// Calculate linear regression coefficients
			double slope = sumOfProduct / varianceX;
			results[10] = slope;
			results[11] = avg - slope * avgX;

			// Calculating median and quartiles
			double[] sortedY = new double[n];
			double[] sortedX = new double[n];
			Array.Copy (values, sortedY, n);
			Array.Copy (xTempValues, sortedX, n);
			Array.Sort (sortedY);
			Array.Sort (sortedX);

			// Median: for n = 4 it averages sortedY[2] and sortedY[1]; for n = 5 it takes sortedY[2].
			results[0] = n % 2 == 0 ? (sortedY[n / 2] + sortedY[n / 2 - 1]) / 2 : sortedY[n / 2];
			// Lower quartile uses the same rule at n / 4: n = 8 averages sortedY[2] and sortedY[1];
			// n = 5 takes sortedY[1].
			results[3] = n % 4 == 0 ? (sortedY[n / 4] + sortedY[n / 4 - 1]) / 2 : sortedY[n / 4];
			// Upper quartile at 3n / 4: n = 4 averages sortedY[3] and sortedY[2]; n = 5 takes
			// sortedY[3].
			results[4] = (n * 3) % 4 == 0 ? (sortedY[(n * 3) / 4] + sortedY[((n * 3) / 4) - 1]) / 2 : sortedY[(n * 3) / 4];

			results[5] = n % 2 == 0 ? (sortedX[n / 2] + sortedX[n / 2 - 1]) / 2 : sortedX[n / 2];
			results[8] = n % 4 == 0 ? (sortedX[n / 4] + sortedX[n / 4 - 1]) / 2 : sortedX[n / 4];
			results[9] = (n * 3) % 4 == 0 ? (sortedX[(n * 3) / 4] + sortedX[((n * 3) / 4) - 1]) / 2 : sortedX[(n * 3) / 4];
		}

		/// <summary> 
		/// Releases the values held by this instance
		/// </summary>
		internal void ClearValues () {
			// Only the Y array is released; calcStats returns early while it is null.
			values = null;
		}
		/// <summary>
		/// Calculates the relative change between the values of the selected points.
		/// </summary>
		/// <param name="p1">Index of the first point to use in the calculation</param>
		/// <param name="p2">Index of the second point to use in the calculation</param>
		/// <returns></returns>
		internal double GetRelativeChange ( int p1, int p2 ) {
			// Reads the raw data, so NaN points are not skipped here; a NaN at either index yields
			// NaN.
			double val1 = data.Y[GetSeriesIndex (), p1];
			double val2 = data.Y[GetSeriesIndex (), p2];
			if (val1 == 0)
				return double.NaN;
			return (val2 - val1) / val1;
		}

		/// <summary> 
		/// Calculates a moving average of the source series into the target series.
		/// </summary>
		internal static void ComputeRunningAverage ( IDataElement els, int source, int target, int points, bool extrapolateFirst, int length, double power) {
			int counter = 0;
			double sum = 0;

			// Calculates factor/divisor
			double facp = Math.Pow (10, power);

			int i;
			if (length <= 0) {
				for (i = 0; i < points; i++)
					els[target, i] = double.NaN;
				return;
			}

			// Calculates the first points
			i = 0;
			// counter counts NaN points seen so far; each one extends the warm-up window so that
			// length - 1 real values are gathered before the full window starts.
			while (i < length - 1 + counter && i < points) {
				if (!double.IsNaN (els[source, i])) {
					sum += els[source, i];

					if (extrapolateFirst)
						els[target, i] = sum / (i + 1 - counter) * facp;
					else
						// Sets the empty point (NaN) when not extrapolating initial points
						els[target, i] = double.NaN;
				}
				else {
					counter++;
					els[target, i] = double.NaN;
				}
				i++;
			}

			// Changes the starting point
			counter = 0;

			while (i < points) {
				// Skips NaN sources so the value removed from the sum is always a real one.
				while (counter < points && double.IsNaN (els[source, counter]))
					counter++;

				if (!double.IsNaN (els[source, i])) {
					// Adds the current point to the sum
					sum += els[source, i];

					// Sets the value at the current point
					els[target, i] = sum / length * facp;

					// Takes away from the sum the oldest point in the range
					sum -= els[source, counter];
					counter++;
				}
				else
					els[target, i] = double.NaN;

				i++;
			}
		}

		#endregion Private methods

		#region Internal methods
		/// <summary> 
		/// Calculates the selected statistic type.
		/// </summary>
		internal double GetStatistic ( StepKind type ) {
			// If the series is not already calculated, first calculates it
			if (calculationRequired)
				calcStats ();

			if (results == null)
				return 0;

			// type must be a valid StepKind index, or the array access throws.
			return results[(int)type];
		}

		/// <summary> 
		/// Calculates the selected statistic type for the given series.
		/// </summary>
		public double GetStatisticByIndex ( int type ) {
			return GetStatistic ((StepKind)type);
		}

		/// <summary> 
		/// Evaluates the regression line at the given x.
		/// </summary>
		public double EvaluateLinear ( double x ) {
			// Slot 11 holds the intercept and slot 10 the slope, so this returns intercept + slope
			// * x.
			return GetStatistic (StepKind.Eleven) + GetStatistic (StepKind.Ten) * x;
		}

		#endregion Internal methods
	}
}
