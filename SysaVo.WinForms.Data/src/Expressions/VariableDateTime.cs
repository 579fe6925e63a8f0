using System;
using SysaVo.WinForms.Data.Expressions.Internal;
using SysaVo.WinForms.Internal;


namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>Defines a simple variable DateTime value that can be converted to a <see cref="VariableDateTimeLeaf" /> 
	/// constant as part of an expression definition.</summary>
	/// <remarks>Designers should begin with this structure and convert it to a leaf in their value models as they are evaluated.  This
	/// structure exposes a set of pre-defined preset variable dates that can be converted back and forth between the <see cref="PresetVariableDateTimes" /> 
	/// enumeration value.</remarks>
	/// <seealso cref="VariableDateTimeLeaf" />
	/// <seealso cref="PresetVariableDateTimes" />
	/// <preliminary>
	/// </preliminary>
	public struct VariableDateTime : IPersistable
	{
		/// <exclude />
		void IPersistable.Save(IPersistWriter writer)
		{
			// Properties are written in the same order Load reads them; enum values are stored as
			// unsigned 64-bit numbers together with their enum type.
			PersistableStyle style = writer.Style;
			writer.Write("FixedDate", this.FixedDate);
			writer.WriteObject("Offset", this.Offset, typeof(DateTimeSpan));
			writer.WriteEnum("DateType", (ulong) this.DateType, typeof(VariableDateTimeLeaf.VariableDateType));
			writer.WriteEnum("OffsetDirection", (ulong) this.OffsetDirection, typeof(VariableDateTimeLeaf.OffsetDirection));
		}


		/// <exclude />
		void IPersistable.Load(IPersistReader reader)
		{
			PersistableStyle style = reader.Style;
			// When the KeepOldValues style flag is clear, every field missing from the stream is reset to
			// its default below; when it is set, a missing field keeps whatever value the
			// structure already held.
			bool isValueStyle = (style & PersistableStyle.KeepOldValues) == 0;
			bool readValue;

			DateTime dateTime_FixedDate = new DateTime();
			readValue = reader.Read("FixedDate", ref dateTime_FixedDate);
			if(readValue)
				this.FixedDate = dateTime_FixedDate;
			else if(isValueStyle)
				this.FixedDate = new DateTime();

			DateTimeSpan dateTime_Offset;
			// The current Offset is handed to the reader alongside the name, and it is replaced
			// only when readValue reports that a value was actually present.
			dateTime_Offset = (DateTimeSpan) reader.ReadObject("Offset", this.Offset, typeof(DateTimeSpan), out readValue);
			if(readValue)
				this.Offset = dateTime_Offset;
			else if(isValueStyle)
				this.Offset = null;

			VariableDateTimeLeaf.VariableDateType variableDateType_DateType;
			variableDateType_DateType = (VariableDateTimeLeaf.VariableDateType) reader.ReadEnum("DateType", typeof(VariableDateTimeLeaf.VariableDateType), out readValue);
			if(readValue)
				this.DateType = variableDateType_DateType;
			else if(isValueStyle)
				this.DateType = VariableDateTimeLeaf.VariableDateType.Today;

			VariableDateTimeLeaf.OffsetDirection offsetDirection_OffsetDirection;
			offsetDirection_OffsetDirection = (VariableDateTimeLeaf.OffsetDirection) reader.ReadEnum("OffsetDirection", typeof(VariableDateTimeLeaf.OffsetDirection), out readValue);
			if(readValue)
				this.OffsetDirection = offsetDirection_OffsetDirection;
			else if(isValueStyle)
				this.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
		}


		/// <summary>Gets or sets the date the variable date represents when it is fixed.</summary>
		/// <value>This property simply gets or sets the fixed date value.</value>
		/// <seealso cref="DateType" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public DateTime FixedDate{ get; set; }


		/// <summary>Gets or sets the amount to offset the <see cref="OffsetDirection" /> from the <see cref="DateType" />.</summary>
		/// <value>When <see cref="DateType" /> is set to <see cref="VariableDateTimeLeaf.VariableDateType.Today" /> or 
		/// <see cref="VariableDateTimeLeaf.VariableDateType.Now" /> to create a variable date time, this member determines
		/// the amount to offset the <see cref="OffsetDirection" /> by.<blockquote class="note"><b>Note:</b>
		/// By default this member is <see langword="null" />.</blockquote></value>
		/// <seealso cref="OffsetDirection" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public DateTimeSpan Offset{ get; set; }


		/// <summary>Gets or sets the type of variable date reference to use.</summary>
		/// <value>This member, in combination with <see cref="Offset" />, <see cref="OffsetDirection" />, and <see cref="FixedDate" />,
		/// determines the variable date time value this structure acts as a placeholder for.</value>
		/// <seealso cref="FixedDate" />
		/// <seealso cref="Offset" />
		/// <seealso cref="OffsetDirection" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public VariableDateTimeLeaf.VariableDateType DateType{ get; set; }


		/// <summary>Gets or sets the direction of the <see cref="Offset" /> variable date from the <see cref="DateType" />.</summary>
		/// <value>This property, combined with <see cref="Offset" />, determines the full variable date time to act as a variable
		/// value for.</value>
		/// <seealso cref="Offset" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public VariableDateTimeLeaf.OffsetDirection OffsetDirection{ get; set; }


		/// <summary>Gets the day date portion of the represented or <see cref="FixedDate" /> fixed DateTime value.</summary>
		/// <value>If the <see cref="DateType" /> member represents a fixed date time value, this member is the day of the month
		/// of <see cref="FixedDate" />.  Otherwise it is the day of the month of the calculated variable date.</value>
		/// <seealso cref="Month" />
		/// <seealso cref="Year" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public int Day
		{
			// Each of Day, Month and Year performs its own cast, and each cast reads the clock
			// again. Reading Day and then Month just around midnight can therefore return parts of
			// two different dates.
			get{ return ((DateTime) this).Day; }
		}


		/// <summary>Gets the month date portion of the represented or <see cref="FixedDate" /> fixed DateTime value.</summary>
		/// <value>If the <see cref="DateType" /> member represents a fixed date time value, this member is the month
		/// of <see cref="FixedDate" />.  Otherwise it is the month of the calculated variable date.</value>
		/// <seealso cref="Day" />
		/// <seealso cref="Year" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public int Month
		{
			get{ return ((DateTime) this).Month; }
		}


		/// <summary>Gets the year date portion of the represented or <see cref="FixedDate" /> fixed DateTime value.</summary>
		/// <value>If the <see cref="DateType" /> member represents a fixed date time value, this member is the year
		/// of <see cref="FixedDate" />.  Otherwise it is the year of the calculated variable date.</value>
		/// <seealso cref="Day" />
		/// <seealso cref="Month" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public int Year
		{
			get{ return ((DateTime) this).Year; }
		}


		/// <summary>Gets the "X" portion of a variable date term.</summary>
		/// <value>Certain <see cref="PresetVariableDateTimes" /> values use a variable portion of the value.  This member
		/// determines the preset value using the <see cref="ToPresetValue" /> method and returns the matching part of
		/// <see cref="Offset" />, or zero when the preset has no "X" value.</value>
		/// <seealso cref="PresetVariableDateTimes" />
		/// <seealso cref="ToPresetValue" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public int XValue
		{
			get
			{
				// A null or empty Offset maps to the Today preset and falls to the default branch,
				// so no member of Offset is read in that case.
				PresetVariableDateTimes value = this.ToPresetValue();
				// The one-unit and seven-day presets are matched before the X presets. For
				// example, Offset Days = 1 maps to Yesterday and gives zero here, Days = 7 maps to
				// LastWeek and also gives zero, while Days = 5 maps to XDaysAgo and gives 5.
				switch(value)
				{
						#region " 1-2-2004 X Minutes: "
					case PresetVariableDateTimes.VariableDateXMinutesAgo:
					case PresetVariableDateTimes.VariableDateXMinutesFromNow:
						return this.Offset.Minutes;
						#endregion
						#region " 1-2-2004 X Hours: "
					case PresetVariableDateTimes.VariableDateXHoursAgo:
					case PresetVariableDateTimes.VariableDateXHoursFromNow:
						return this.Offset.Hours;
						#endregion
						#region " 1-2-2004 X Days: "
					case PresetVariableDateTimes.VariableDateXDaysAgo:
					case PresetVariableDateTimes.VariableDateXDaysFromNow:
						return this.Offset.Days;
						#endregion
						#region " 1-2-2004 X Months: "
					case PresetVariableDateTimes.VariableDateXMonthsAgo:
					case PresetVariableDateTimes.VariableDateXMonthsFromNow:
						return this.Offset.Months;
						#endregion
						#region " 1-2-2004 X Years: "
					case PresetVariableDateTimes.VariableDateXYearsAgo:
					case PresetVariableDateTimes.VariableDateXYearsFromNow:
						return this.Offset.Years;
					#endregion
					default:
						return 0;
				}
			}
		}


		/// <summary>Converts the value into a <see cref="PresetVariableDateTimes" /> value.</summary>
		/// <returns>A <see cref="PresetVariableDateTimes" /> defining the current variable time.</returns>
		/// <seealso cref="FromPresetValue" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public PresetVariableDateTimes ToPresetValue()
		{
			// Fixed is checked first, so a fixed value maps to the fixed preset even when Offset
			// and OffsetDirection hold leftover values.
			if(this.DateType == VariableDateTimeLeaf.VariableDateType.Fixed)
				return PresetVariableDateTimes.VariableDateFixed;
			// An absent offset maps to Today even when DateType is Now. DateType is not consulted
			// anywhere below, so Now with Days = 1 maps to Tomorrow, and FromPresetValue rebuilds
			// that preset with a Today base.
			if(this.Offset == null || this.Offset.Empty)
				return PresetVariableDateTimes.VariableDateToday;

			#region " 1-2-2004 Past: "
			// Only Past counts as the past here; any other direction value takes the future
			// branch.
			if(this.OffsetDirection == VariableDateTimeLeaf.OffsetDirection.Past)
			{
				// Components are tested in the order minutes, hours, days, months, years, and the
				// first match wins. An offset with Minutes = 1 and Days = 3 therefore maps to
				// LastMinute, and the days part is not represented by the preset.
				if(this.Offset.Minutes == 1)
					return PresetVariableDateTimes.VariableDateLastMinute;
				if(this.Offset.Hours == 1)
					return PresetVariableDateTimes.VariableDateLastHour;
				if(this.Offset.Days == 1)
					return PresetVariableDateTimes.VariableDateYesterday;
				if(this.Offset.Days == 7)
					return PresetVariableDateTimes.VariableDateLastWeek;
				if(this.Offset.Months == 1)
					return PresetVariableDateTimes.VariableDateLastMonth;
				// Three months is the quarter. It must be tested before the general Months != 0
				// check, or it would map to XMonthsAgo.
				if(this.Offset.Months == 3)
					return PresetVariableDateTimes.VariableDateLastQuarter;
				if(this.Offset.Years == 1)
					return PresetVariableDateTimes.VariableDateLastYear;


				// Reached only when no component holds one of the exact preset amounts, for
				// example Minutes = 15 or Days = 30.
				if(this.Offset.Minutes != 0)
					return PresetVariableDateTimes.VariableDateXMinutesAgo;
				if(this.Offset.Hours != 0)
					return PresetVariableDateTimes.VariableDateXHoursAgo;
				if(this.Offset.Days != 0)
					return PresetVariableDateTimes.VariableDateXDaysAgo;
				if(this.Offset.Months != 0)
					return PresetVariableDateTimes.VariableDateXMonthsAgo;
				if(this.Offset.Years != 0)
					return PresetVariableDateTimes.VariableDateXYearsAgo;
			}
			#endregion
			else
			{
				#region " 1-2-2004 Future: "
				if(this.Offset.Minutes == 1)
					return PresetVariableDateTimes.VariableDateNextMinute;
				if(this.Offset.Hours == 1)
					return PresetVariableDateTimes.VariableDateNextHour;
				if(this.Offset.Days == 1)
					return PresetVariableDateTimes.VariableDateTomorrow;
				if(this.Offset.Days == 7)
					return PresetVariableDateTimes.VariableDateNextWeek;
				if(this.Offset.Months == 1)
					return PresetVariableDateTimes.VariableDateNextMonth;
				if(this.Offset.Months == 3)
					return PresetVariableDateTimes.VariableDateNextQuarter;
				if(this.Offset.Years == 1)
					return PresetVariableDateTimes.VariableDateNextYear;

				if(this.Offset.Minutes != 0)
					return PresetVariableDateTimes.VariableDateXMinutesFromNow;
				if(this.Offset.Hours != 0)
					return PresetVariableDateTimes.VariableDateXHoursFromNow;
				if(this.Offset.Days != 0)
					return PresetVariableDateTimes.VariableDateXDaysFromNow;
				if(this.Offset.Months != 0)
					return PresetVariableDateTimes.VariableDateXMonthsFromNow;
				if(this.Offset.Years != 0)
					return PresetVariableDateTimes.VariableDateXYearsFromNow;
				#endregion
			}

			// Reached only when Offset is not Empty and yet its minutes, hours, days, months and
			// years are all zero.
			return PresetVariableDateTimes.VariableDateFixed;
		}

		#region " Preset Conversion "
		/// <summary>Converts a <see cref="PresetVariableDateTimes" /> value into a <see cref="VariableDateTime" /> value.</summary>
		/// <param name="value">The pre-set value enumeration value.</param>
		/// <param name="xValue">Necessary when <paramref name="value" /> is one of the variable &quot;X&quot; values.  This can
		/// be defined using the <see cref="XValue" /> value.</param>
		/// <param name="fixedDate">The desired date when <paramref name="value" /> is equal to <see cref="PresetVariableDateTimes.VariableDateFixed" />.</param>
		/// <returns>A new instance of <b>VariableDateTime</b> that represents the data in the preset <see cref="PresetVariableDateTimes" /> value.</returns>
		/// <see cref="ToPresetValue" />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public static VariableDateTime FromPresetValue(PresetVariableDateTimes value, int xValue, DateTime fixedDate)
		{
			// Presets based on minutes and hours use a Now base, so the time of day is kept. All
			// other presets use a Today base, which starts at midnight. xValue is read only by the
			// X presets, and fixedDate only by the default branch.
			switch(value)
			{
				#region " Basic "
				case PresetVariableDateTimes.VariableDateToday:
					// Offset stays null and OffsetDirection keeps its default, which ToPresetValue
					// maps back to Today.
					VariableDateTime todayDate = new VariableDateTime();
					todayDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					return todayDate;
				case PresetVariableDateTimes.VariableDateTomorrow:
					VariableDateTime nextDayDate = new VariableDateTime();
					nextDayDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					nextDayDate.Offset = new DateTimeSpan{ Days = 1 };
					nextDayDate.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nextDayDate;
				case PresetVariableDateTimes.VariableDateNextMinute:
					VariableDateTime nm = new VariableDateTime();
					nm.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					nm.Offset = new DateTimeSpan{ Minutes = 1 };
					nm.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nm;
				case PresetVariableDateTimes.VariableDateNextHour:
					VariableDateTime nh = new VariableDateTime();
					nh.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					nh.Offset = new DateTimeSpan{ Hours = 1 };
					nh.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nh;
				case PresetVariableDateTimes.VariableDateNextWeek:
					VariableDateTime nW = new VariableDateTime();
					nW.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					nW.Offset = new DateTimeSpan{ Days = 7 };
					nW.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nW;
				case PresetVariableDateTimes.VariableDateNextMonth:
					VariableDateTime nM = new VariableDateTime();
					nM.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					nM.Offset = new DateTimeSpan{ Months = 1 };
					nM.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nM;
				case PresetVariableDateTimes.VariableDateNextQuarter:
					VariableDateTime nQ = new VariableDateTime();
					nQ.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					nQ.Offset = new DateTimeSpan{ Months = 3 };
					nQ.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nQ;
				case PresetVariableDateTimes.VariableDateNextYear:
					VariableDateTime nY = new VariableDateTime();
					nY.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					nY.Offset = new DateTimeSpan{ Years = 1 };
					nY.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return nY;
				#endregion
				#region " X Future "
				// An X preset built with xValue = 1 holds the same offset as the matching one-unit
				// preset. ToPresetValue returns the one-unit preset for it, so for example
				// XDaysAgo with 1 comes back as Yesterday.
				case PresetVariableDateTimes.VariableDateXMinutesFromNow:
					VariableDateTime absoluteFromMinute = new VariableDateTime();
					absoluteFromMinute.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					absoluteFromMinute.Offset = new DateTimeSpan{ Minutes = xValue };
					absoluteFromMinute.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return absoluteFromMinute;
				case PresetVariableDateTimes.VariableDateXHoursFromNow:
					VariableDateTime absoluteFromHour = new VariableDateTime();
					absoluteFromHour.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					absoluteFromHour.Offset = new DateTimeSpan{ Hours = xValue };
					absoluteFromHour.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return absoluteFromHour;
				case PresetVariableDateTimes.VariableDateXDaysFromNow:
					VariableDateTime absoluteFromDays = new VariableDateTime();
					absoluteFromDays.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteFromDays.Offset = new DateTimeSpan{ Days = xValue };
					absoluteFromDays.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return absoluteFromDays;
				case PresetVariableDateTimes.VariableDateXMonthsFromNow:
					VariableDateTime absoluteFromMonths = new VariableDateTime();
					absoluteFromMonths.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteFromMonths.Offset = new DateTimeSpan{ Months = xValue };
					absoluteFromMonths.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return absoluteFromMonths;
				case PresetVariableDateTimes.VariableDateXYearsFromNow:
					VariableDateTime absoluteFromYears = new VariableDateTime();
					absoluteFromYears.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteFromYears.Offset = new DateTimeSpan{ Years = xValue };
					absoluteFromYears.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Future;
					return absoluteFromYears;
				#endregion
				#region " Past "
				case PresetVariableDateTimes.VariableDateYesterday:
					VariableDateTime yesterdayDate = new VariableDateTime();
					yesterdayDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					yesterdayDate.Offset = new DateTimeSpan{ Days = 1 };
					yesterdayDate.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return yesterdayDate;
				#endregion
				#region " Past "
				case PresetVariableDateTimes.VariableDateLastMinute:
					VariableDateTime lm = new VariableDateTime();
					lm.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					lm.Offset = new DateTimeSpan{ Minutes = 1 };
					lm.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lm;
				case PresetVariableDateTimes.VariableDateLastHour:
					VariableDateTime lh = new VariableDateTime();
					lh.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					lh.Offset = new DateTimeSpan{ Hours = 1 };
					lh.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lh;
				case PresetVariableDateTimes.VariableDateLastWeek:
					VariableDateTime lastWeekDate = new VariableDateTime();
					lastWeekDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					lastWeekDate.Offset = new DateTimeSpan{ Days = 7 };
					lastWeekDate.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lastWeekDate;
				case PresetVariableDateTimes.VariableDateLastMonth:
					VariableDateTime lastMonthDate = new VariableDateTime();
					lastMonthDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					lastMonthDate.Offset = new DateTimeSpan{ Months = 1 };
					lastMonthDate.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lastMonthDate;
				case PresetVariableDateTimes.VariableDateLastQuarter:
					VariableDateTime lastQQuarter = new VariableDateTime();
					lastQQuarter.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					lastQQuarter.Offset = new DateTimeSpan{ Months = 3 };
					lastQQuarter.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lastQQuarter;
				case PresetVariableDateTimes.VariableDateLastYear:
					VariableDateTime lastYearDate = new VariableDateTime();
					lastYearDate.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					lastYearDate.Offset = new DateTimeSpan{ Years = 1 };
					lastYearDate.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return lastYearDate;
				#endregion
				#region " X Past "
				case PresetVariableDateTimes.VariableDateXMinutesAgo:
					VariableDateTime absoluteXMinutesAgo = new VariableDateTime();
					absoluteXMinutesAgo.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					absoluteXMinutesAgo.Offset = new DateTimeSpan{ Minutes = xValue };
					absoluteXMinutesAgo.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return absoluteXMinutesAgo;
				case PresetVariableDateTimes.VariableDateXHoursAgo:
					VariableDateTime absoluteXHoursAgo = new VariableDateTime();
					absoluteXHoursAgo.DateType = VariableDateTimeLeaf.VariableDateType.Now;
					absoluteXHoursAgo.Offset = new DateTimeSpan{ Hours = xValue };
					absoluteXHoursAgo.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return absoluteXHoursAgo;
				case PresetVariableDateTimes.VariableDateXDaysAgo:
					VariableDateTime absoluteXDaysAgo = new VariableDateTime();
					absoluteXDaysAgo.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteXDaysAgo.Offset = new DateTimeSpan{ Days = xValue };
					absoluteXDaysAgo.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return absoluteXDaysAgo;
				case PresetVariableDateTimes.VariableDateXMonthsAgo:
					VariableDateTime absoluteXMonthsAgo = new VariableDateTime();
					absoluteXMonthsAgo.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteXMonthsAgo.Offset = new DateTimeSpan{ Months = xValue };
					absoluteXMonthsAgo.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return absoluteXMonthsAgo;
				case PresetVariableDateTimes.VariableDateXYearsAgo:
					VariableDateTime absoluteXYearsAgo = new VariableDateTime();
					absoluteXYearsAgo.DateType = VariableDateTimeLeaf.VariableDateType.Today;
					absoluteXYearsAgo.Offset = new DateTimeSpan{ Years = xValue };
					absoluteXYearsAgo.OffsetDirection = VariableDateTimeLeaf.OffsetDirection.Past;
					return absoluteXYearsAgo;
				#endregion
				// Any preset value not listed above, including the fixed preset, produces a fixed
				// date from fixedDate.
				default:
					VariableDateTime fixedDateTime = new VariableDateTime();
					fixedDateTime.DateType = VariableDateTimeLeaf.VariableDateType.Fixed;
					fixedDateTime.FixedDate = fixedDate;
					return fixedDateTime;
			}
		}
		#endregion


		/// <summary>Gets the operand for the current variable date time structure.</summary>
		/// <returns>If <see cref="DateType" /> is <see cref="VariableDateTimeLeaf.VariableDateType.Fixed" /> then this method
		/// will return an instance of <see cref="DateTimeLeaf" />.  Otherwise, it will return an instance of <see cref="VariableDateTimeLeaf" />.</returns>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public IOperand<DateTime> GetLeaf()
		{
			// A fixed date becomes a constant leaf. FixedDate is then the only field carried over;
			// Offset and OffsetDirection are dropped.
			if(this.DateType == VariableDateTimeLeaf.VariableDateType.Fixed)
				return (DateTimeLeaf) this.FixedDate;
			VariableDateTimeLeaf leaf = new VariableDateTimeLeaf();
			leaf.Offset = this.Offset;
			leaf.Direction = this.OffsetDirection;
			leaf.DateType = this.DateType;
			return leaf;
		}


		#region DateTime Casts

		/// <summary>Implicitly convert a <see cref="DateTime" /> into a new instance of this structure.</summary>
		/// <param name="date">The <see cref="DateTime" /> to use inside the structure as the value to <see cref="FixedDate" />.</param>
		/// <preliminary />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public static implicit operator VariableDateTime(DateTime date)
		{
			VariableDateTime variableDate = new VariableDateTime();
			variableDate.FixedDate = date;
			// Setting DateType to Fixed is what makes the later DateTime cast return FixedDate
			// rather than a value computed from the clock.
			variableDate.DateType = VariableDateTimeLeaf.VariableDateType.Fixed;
			return variableDate;
		}


		/// <summary>Implicitly convert a <see cref="VariableDateTimeLeaf" /> into a new instance of this structure.</summary>
		/// <param name="leaf">The <see cref="VariableDateTimeLeaf" />-typed value to copy into the structure's respective members.</param>
		/// <preliminary />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public static implicit operator VariableDateTime(VariableDateTimeLeaf leaf)
		{
			// FixedDate is not taken from the leaf and stays at its default value.
			VariableDateTime variableDate = new VariableDateTime();
			variableDate.DateType = leaf.DateType;
			variableDate.OffsetDirection = leaf.Direction;
			variableDate.Offset = leaf.Offset;
			return variableDate;
		}

		/// <summary>Implicitly convert a <see cref="VariableDateTime" /> into a new instance of <see cref="DateTime" />.</summary>
		/// <param name="variableDateTime">The <see cref="VariableDateTime" /> structure to cast to <see cref="DateTime" />.</param>
		/// <returns>If <see cref="DateType" /> is <see cref="VariableDateTimeLeaf.VariableDateType.Fixed" />, the value of <see cref="FixedDate" />.  Otherwise it will
		/// return the calculated final offset value based on <see cref="DateTime.Now" /> or <see cref="DateTime.Today" />.</returns>
		/// <preliminary />
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public static implicit operator DateTime(VariableDateTime variableDateTime)
		{
			if(variableDateTime.DateType != VariableDateTimeLeaf.VariableDateType.Fixed)
			{
				// The base is read from the clock at the moment of the cast, so the same structure
				// yields a different DateTime later on. A Today base with Offset Days = 1 and Past
				// gives midnight of the previous day.
				DateTime baseTime = variableDateTime.DateType == VariableDateTimeLeaf.VariableDateType.Today ? DateTime.Today : DateTime.Now;
				if(variableDateTime.OffsetDirection == VariableDateTimeLeaf.OffsetDirection.Future)
					return baseTime + variableDateTime.Offset;
				return baseTime - variableDateTime.Offset;
			}
			return variableDateTime.FixedDate;
		}
		#endregion

	}
}
