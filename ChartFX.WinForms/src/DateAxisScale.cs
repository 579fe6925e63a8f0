/*
 * Builds date-axis ticks and labels whose step can be a calendar unit: a year, a month, a quarter,
 * a half month or a week, and otherwise a fixed span. ExpandRange picks the step from the
 * divisions table. NormalizeValue then reads BaseOffset to set the step-kind flags and label
 * formats, and snaps the first tick. ConvertValue advances each later tick by that calendar unit,
 * and ComputeTicks drives it. FormatValue depends on the state NormalizeValue leaves, so
 * NormalizeValue must run first; months labels also need ascending order, because FormatValue
 * updates m_lastYear as it goes.
 */
using ChartFX.WinForms.Internal;
using System;
using System.Globalization;

namespace ChartFX.WinForms
{
	internal sealed class DateAxisScale : TimeAxisRangeBase, IScaleCalculator
	{
		internal const string LongMonthFormat = "MMMM";
		internal const string ShortMonthFormat = "MMM";
		internal const string QuarterFormat = "Q{q}";
		internal const string YearSuffixFormat = " `yy";
		internal const string FullYearFormat = "yyyy";
		private bool m_alignToMonthEnd;
		private bool m_months;
		private bool m_years;
		private bool m_halfMonths;
		private bool m_weeks;
		private bool m_quarters;
		private int m_lastYear;
		private string m_format;
		private string m_yearFormat;
		/// <summary>
		/// Step candidates ordered from largest to smallest; the code treats 86400000 as a day,
		/// 2592000000 as a month and 31536000000 as a year.
		/// </summary>
		private static readonly TimeStep[] s_defaultDivisions = new TimeStep[]
		{
			new TimeStep(15552000000.0, 31536000000.0, 2592000000.0),
			new TimeStep(7776000000.0, 15552000000.0, 2592000000.0),
			new TimeStep(5184000000.0, 7776000000.0, 2592000000.0),
			new TimeStep(2592000000.0, 5184000000.0, 1296000000.0),
			new TimeStep(1209600000.0, 2592000000.0, 604800000.0),
			new TimeStep(604800000.0, 1296000000.0, 604800000.0),
			new TimeStep(86400000.0, 604800000.0, 86400000.0),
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
		public DateAxisScale(Axis axis, Internal.IDataElement range, int cycle) : base(axis, range, cycle)
		{
		}
		protected override TimeStep[] GetTimeSteps()
		{
			return DateAxisScale.s_defaultDivisions;
		}
		public void NormalizeRange(ref double valueMinimum, ref double valueMaximum)
		{
		}
		public void ExpandRange(double lowerBound, ref double minDivision, ref double maxDivision)
		{
			AxisFormat format = this.OwnerAxis.LabelsFormat.Format;
			// With data present, minDivision is a count that is scaled here, to minutes for Time
			// and to days for the other formats.
			if (this.IsDataAvailable)
			{
				if (format == AxisFormat.Time)
				{
					minDivision *= 60000.0;
				}
				else
				{
					minDivision *= 86400000.0;
				}
			}
			// Formats without a time part can't show sub-day ticks, so both bounds are clamped to
			// one day and the table search is skipped; for example, a Date axis with data and
			// minDivision 0.5 gives 43200000, which becomes 86400000.
			if (format != AxisFormat.Time && format != AxisFormat.DateTime && minDivision < 86400000.0)
			{
				minDivision = 86400000.0;
				maxDivision = 86400000.0;
				return;
			}
			this.ComputeTimeRange(ref minDivision, ref maxDivision, 31536000000.0, 10.0);
		}
		protected override double NormalizeValue(double position, AxisScale scale, ref bool isSpecialMinimum, ref double labelValue)
		{
			// Every step flag is reset on each call, so the flags reflect only the current
			// BaseOffset.
			base.NormalizeValue(position, scale, ref isSpecialMinimum, ref labelValue);
			bool centered = false;
			this.m_quarters = false;
			this.m_alignToMonthEnd = false;
			this.m_weeks = false;
			this.m_halfMonths = false;
			this.m_years = false;
			this.m_months = false;
			this.m_lastYear = -1;
			if (this.BaseOffset >= 31536000000.0)
			{
				this.m_years = true;
				// Only a step of exactly one year qualifies for centering; 63072000000 is two
				// years.
				centered = this.BaseOffset < 63072000000.0;
			}
			else
			{
				// Integer division makes any BaseOffset below one month give 0, so 1296000000
				// fails the exact-multiple test and falls through to the half-month check.
				int months = (int)(this.BaseOffset / 2592000000.0);
				if (months * 2592000000.0 == this.BaseOffset)
				{
					this.m_months = true;
					if (months == 3)
					{
						this.m_quarters = true;
						centered = true;
					}
					else
					{
						// For example, 7776000000 gives 3 (quarters, centered), 2592000000 gives 1
						// (centered), and 5184000000 gives 2 (not centered).
						centered = months == 1;
					}
				}
				else
				{
					if (this.BaseOffset == 1296000000.0)
					{
						this.m_halfMonths = true;
					}
					else
					{
						if (this.BaseOffset == 604800000.0)
						{
							this.m_weeks = true;
						}
					}
				}
			}
			this.m_yearFormat = null;
			this.m_format = null;
			if ((this.OwnerAxis.Style & AxisStyles.AutoFirstLabel) == 0)
			{
				// Without AutoFirstLabel the flags stay set but both formats stay null, so
				// FormatValue formats plain numbers and ConvertValue does not push month ticks to
				// month end.
				return 0.0;
			}
			if ((this.OwnerAxis.Style & AxisStyles.AutoCenter) != 0 && centered)
			{
				isSpecialMinimum = true;
			}
			this.m_alignToMonthEnd = true;
			if (isSpecialMinimum)
			{
				this.m_format = this.OwnerAxis.LabelsFormat.CustomFormat;
				this.m_yearFormat = null;
				if (!string.IsNullOrEmpty(this.m_format))
				{
					// The custom format holds up to five ';'-separated parts: 0 for other steps, 1
					// months, 2 the year suffix, 3 quarters, 4 years. A missing part becomes null
					// and falls back to the default below.
					string[] array = this.m_format.Split(new char[] { ';' });
					if (this.m_months)
					{
						if (this.m_quarters)
						{
							this.m_format = (array.Length < 4) ? null : array[3];
						}
						else
						{
							this.m_format = (array.Length < 2) ? null : array[1];
						}
						this.m_yearFormat = (array.Length < 3) ? null : array[2];
					}
					else
					{
						if (this.m_years)
						{
							this.m_format = (array.Length < 5) ? null : array[4];
						}
						else
						{
							this.m_format = array[0];
						}
					}
				}
				if (this.m_yearFormat == null)
				{
					this.m_yearFormat = DateAxisScale.YearSuffixFormat;
				}
				if (string.IsNullOrEmpty(this.m_format))
				{
					if (this.m_months)
					{
						if (this.m_quarters)
						{
							this.m_format = DateAxisScale.QuarterFormat;
						}
						else
						{
							this.m_format = (this.OwnerAxis.LabelsFormat.Format != AxisFormat.LongDate) ? DateAxisScale.ShortMonthFormat : DateAxisScale.LongMonthFormat;
						}
					}
					else
					{
						if (this.m_years)
						{
							this.m_format = DateAxisScale.FullYearFormat;
						}
						else
						{
							this.m_format = null;
						}
					}
				}
			}
			// An index is computed only when the caller passed a label value other than -1 and the
			// axis has no data; it is counted from scale.MinValue.
			bool computeIndex = labelValue != -1.0 && !this.IsDataAvailable;
			DateTime dateTime = DataUnit.DoubleToDate(position);
			DateTime date = computeIndex ? DataUnit.DoubleToDate(scale.MinValue) : DateTime.MinValue;
			if (this.m_months)
			{
				if (this.m_quarters)
				{
					// Rounds up to the quarter's last month: May gives (5+2)/3*3 = 6, so the tick
					// lands on June 30.
					int month = (dateTime.Month + 2) / 3 * 3;
					dateTime = new DateTime(dateTime.Year, month, DateTime.DaysInMonth(dateTime.Year, month));
					if (computeIndex)
					{
						int months = (dateTime.Year - date.Year) * 12 + (dateTime.Month - date.Month);
						labelValue = months / 3;
					}
				}
				else
				{
					int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
					if (dateTime.Day != daysInMonth)
					{
						dateTime = new DateTime(dateTime.Year, dateTime.Month, daysInMonth);
					}
					if (computeIndex)
					{
						labelValue = (double)((dateTime.Year - date.Year) * 12 + (dateTime.Month - date.Month));
					}
				}
			}
			else
			{
				if (this.m_halfMonths)
				{
					if (dateTime.Day > 15)
					{
						dateTime = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));
					}
					else
					{
						dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
					}
					if (computeIndex)
					{
						labelValue = dateTime.Subtract(date).Days / 15;
					}
				}
				else
				{
					if (this.m_weeks)
					{
						// DayOfWeek runs from Sunday = 0, so this always moves forward to the next
						// Sunday: Wednesday adds 4 days and Sunday adds a full 7. The time of day
						// is kept.
						dateTime = dateTime.AddDays((double)(7 - (int)dateTime.DayOfWeek));
						if (computeIndex)
						{
							labelValue = dateTime.Subtract(date).Days / 7;
						}
					}
					else
					{
						if (this.m_years)
						{
							dateTime = new DateTime(dateTime.Year, 12, DateTime.DaysInMonth(dateTime.Year, 12));
							if (computeIndex)
							{
								labelValue = (dateTime.Year - date.Year) - ((dateTime.Month - date.Month >= 0) ? 0 : -1);
							}
						}
						else
						{
							// Rounds up to the next multiple of the step; position 5400000 with
							// step 3600000 gives ceil(1.5) * 3600000 = 7200000.
							dateTime = DataUnit.DoubleToDate(Math.Ceiling(position / this.BaseOffset) * this.BaseOffset);
							if (computeIndex)
							{
								labelValue = (DataUnit.DateToDouble(dateTime) - scale.MinValue) / this.BaseOffset;
							}
						}
					}
				}
			}
			return DataUnit.DateToDouble(dateTime);
		}
		public double ComputeTicks(double position, double direction, out bool isDone, out bool applyFilter, ref double labelValue)
		{
			applyFilter = true;
			isDone = this.IsDataAvailable;
			// Once position reaches direction, a fixed 1.0 is returned. With data present,
			// labelValue takes the resolved position.
			if (position >= direction)
			{
				if (this.IsDataAvailable)
				{
					labelValue = this.ResolveOffset(position);
				}
				return 1.0;
			}
			position = this.ResolveOffset(position);
			double num = this.ConvertValue(position);
			double limit = -1.0;
			// The distance to the next tick, not its absolute value, is handed on.
			return this.LayoutStackedValue(false, num - position, ref labelValue, ref limit);
		}
		protected override double ConvertValue(double position)
		{
			DateTime dateTime = DataUnit.DoubleToDate(position);
			if (this.m_months)
			{
				// AddMonths clamps to the target month's length, so Feb 28 plus one month gives
				// Mar 28. The block below then restores month-end alignment, here to Mar 31.
				dateTime = dateTime.AddMonths((int)(this.BaseOffset / 2592000000.0));
				if (this.m_alignToMonthEnd)
				{
					int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
					if (dateTime.Day < daysInMonth)
					{
						dateTime = dateTime.AddDays((double)(daysInMonth - dateTime.Day));
					}
				}
			}
			else
			{
				if (this.m_years)
				{
					dateTime = dateTime.AddYears((int)(this.BaseOffset / 31536000000.0));
				}
				else
				{
					// Weeks and the fixed spans just add BaseOffset; only half months need
					// calendar stepping.
					if (!this.m_halfMonths)
					{
						return position + this.BaseOffset;
					}
					int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
					// Half-month ticks alternate between the 15th and the month's last day; a tick
					// on the last day moves to the 15th of the next month. Rebuilding the date
					// drops the time of day.
					if (dateTime.Day < 15)
					{
						dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
					}
					else
					{
						if (dateTime.Day != daysInMonth)
						{
							dateTime = new DateTime(dateTime.Year, dateTime.Month, daysInMonth);
						}
						else
						{
							dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
							dateTime = dateTime.AddMonths(1);
						}
					}
				}
			}
			return DataUnit.DateToDouble(dateTime);
		}
		public string FormatValue(double value, ValueFormat format)
		{
			if (this.m_format == null)
			{
				return format.FormatNumber(value);
			}
			DateTime dateTime = DataUnit.DoubleToDate(value);
			int year = dateTime.Year;
			CultureInfo culture = format.Culture;
			string text;
			if (this.m_quarters)
			{
				// Months 1-3 give quarter 1; June gives (6-1)/3+1 = 2.
				int quarter = (dateTime.Month - 1) / 3 + 1;
				text = this.m_format.Replace("{q}", quarter.ToString(culture));
			}
			else
			{
				text = this.m_format;
			}
			// With a month step, the year suffix is added only on the first label of each year.
			// NormalizeValue resets m_lastYear to -1, so the first label always shows the year.
			if (this.m_months && this.m_lastYear != year)
			{
				this.m_lastYear = year;
				return dateTime.ToString(text + this.m_yearFormat, culture);
			}
			return dateTime.ToString(text, culture);
		}
	}
}
