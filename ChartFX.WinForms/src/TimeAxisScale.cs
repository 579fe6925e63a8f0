/*
 * Builds time-of-day axis ticks that step by a fixed span. ExpandRange picks the span from the
 * divisions table. NormalizeValue rounds the first position up to a multiple of BaseOffset, and
 * ConvertValue adds BaseOffset for each later tick. Labels are formatted as plain numbers.
 */
using ChartFX.WinForms.Internal;
using System;

namespace ChartFX.WinForms
{
	internal sealed class TimeAxisScale : TimeAxisRangeBase, IScaleCalculator
	{
		/// <summary>
		/// Candidate steps ordered from largest to smallest, capped at 86400000, the upper limit
		/// passed in ExpandRange.
		/// </summary>
		private static readonly TimeStep[] s_defaultDivisions = new TimeStep[]
		{
			new TimeStep(43200000.0, 86400000.0, 86400000.0),
			new TimeStep(21600000.0, 43200000.0, 3600000.0),
			new TimeStep(10800000.0, 21600000.0, 3600000.0),
			new TimeStep(7200000.0, 10800000.0, 3600000.0),
			new TimeStep(3600000.0, 7200000.0, 3600000.0),
			new TimeStep(1800000.0, 3600000.0, 900000.0),
			new TimeStep(900000.0, 1800000.0, 300000.0),
			new TimeStep(600000.0, 900000.0, 300000.0),
			new TimeStep(300000.0, 600000.0, 300000.0),
			new TimeStep(60000.0, 300000.0, 60000.0),
			new TimeStep(30000.0, 60000.0, 15000.0),
			new TimeStep(15000.0, 30000.0, 5000.0),
			new TimeStep(10000.0, 15000.0, 5000.0),
			new TimeStep(5000.0, 10000.0, 5000.0),
			new TimeStep(1000.0, 5000.0, 1000.0),
			new TimeStep(500.0, 1000.0, 1000.0)
		};
		public TimeAxisScale(Axis axis, Internal.IDataElement range, int cycle) : base(axis, range, cycle)
		{
		}
		protected override TimeStep[] GetTimeSteps()
		{
			return TimeAxisScale.s_defaultDivisions;
		}
		public void NormalizeRange(ref double valueMinimum, ref double valueMaximum)
		{
		}
		public void ExpandRange(double lowerBound, ref double minDivision, ref double maxDivision)
		{
			this.ComputeTimeRange(ref minDivision, ref maxDivision, 86400000.0, 10.0);
		}
		protected override double NormalizeValue(double position, AxisScale scale, ref bool isSpecialMinimum, ref double labelValue)
		{
			// Rounds up to the next multiple of the step, then passes it through TimeSpan and
			// back; for example, 90000 with step 60000 gives 120000.
			TimeSpan span = DataUnit.DoubleToTimeSpan(Math.Ceiling(position / this.BaseOffset) * this.BaseOffset);
			return DataUnit.TimeSpanToDouble(span);
		}
		public double ComputeTicks(double position, double direction, out bool isDone, out bool applyFilter, ref double labelValue)
		{
			applyFilter = true;
			isDone = this.IsDataAvailable;
			// Unlike the date scale, this has no early return when position reaches direction;
			// every call advances one step.
			position = this.ResolveOffset(position);
			double num = this.ConvertValue(position);
			double limit = -1.0;
			return this.LayoutStackedValue(false, num - position, ref labelValue, ref limit);
		}
		protected override double ConvertValue(double position)
		{
			return position + this.BaseOffset;
		}
		public string FormatValue(double value, ValueFormat format)
		{
			return format.FormatNumber(value);
		}
	}
}
