/*
 * Unary operations that read a DateTime or TimeSpan from their operand for one data row and return
 * a single derived part of it: day of month, day of week, week of month, month, year, tick count
 * or the time of day. Each class only supplies an ID string and a GetTypedValue that calls
 * Operand.GetTypedValue(dataRow) once and projects the result, so how the operand is found and how
 * a missing value is handled is left to the operand. Numeric parts are returned as double. Every
 * class can be built empty, from a data field, or from any operand of the matching type.
 */
using System;
using System.Globalization;

namespace SysaVo.WinForms.Data.Expressions
{
    public sealed class DateTimeDayOfMonth : UnaryOperation<double, DateTime>
    {
        public DateTimeDayOfMonth() { }
        public DateTimeDayOfMonth(DateTimeDataField field) : base(field) { }
        public DateTimeDayOfMonth(IOperand<DateTime> operand)
            : base(operand)
        {
        }

        public override string ID
        {
            get
            {
                return DayOfMonth;
            }
        }
        public override double GetTypedValue(object dataRow)
        {
            DateTime now = Operand.GetTypedValue(dataRow);
            // Day runs from 1 to 31, so the 15th of any month yields 15.
            return now.Day;
        }
    }

    public sealed class DateTimeDayOfWeek : UnaryOperation<double, DateTime>
    {
        public DateTimeDayOfWeek() { }
        public DateTimeDayOfWeek(DateTimeDataField field) : base(field) { }
        public DateTimeDayOfWeek(IOperand<DateTime> operand)
            : base(operand)
        {
        }

        public override string ID
        {
            get
            {
                return DayOfWeek;
            }
        }
        public override double GetTypedValue(object dataRow)
        {
            DateTime now = Operand.GetTypedValue(dataRow);
            // The enum cast numbers Sunday as 0 through Saturday as 6, whatever the current
            // culture's first day of the week is.
            return (int)now.DayOfWeek;
        }
    }

    public sealed class DateTimeWeekOfMonth : UnaryOperation<double, DateTime>
    {
        public DateTimeWeekOfMonth() { }
        public DateTimeWeekOfMonth(DateTimeDataField field) : base(field) { }
        public DateTimeWeekOfMonth(IOperand<DateTime> operand) : base(operand) { }

        public override string ID
        {
            get 
            {
                return WeekOfMonth;
            }
        }
        public override double GetTypedValue(object dataRow)
        {
            // A new GregorianCalendar is made on every call, so each row evaluation allocates one.
            Calendar c = new GregorianCalendar();
            DateTime now = Operand.GetTypedValue(dataRow);
            // Steps back to day 1 of the same month and keeps the time of day: for the 15th this
            // is AddDays(-14).
            DateTime firstOfMonth = now.AddDays(1 - now.Day);
            // Both week numbers use the current culture's week rule and first day of week, so the
            // same date can give different results under different cultures.
            int nowWeek = c.GetWeekOfYear(now, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            int firstWeek = c.GetWeekOfYear(firstOfMonth, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // In January the 1st can belong to the last week of the previous year; that week
            // then counts as the week before week 1.
            if (firstWeek > nowWeek)
                firstWeek = 0;
            // Example: the 1st falls in week 9 and the date in week 11, giving 11 - 9 + 1 = 3; in
            // January with the 1st in week 52 and the date in week 1, firstWeek becomes 0 and the
            // result is 1 - 0 + 1 = 2.
            return (nowWeek - firstWeek + 1);
        }
    }

    public sealed class DateTimeMonthOfYear : UnaryOperation<double, DateTime>
    {
        public DateTimeMonthOfYear() { }
        public DateTimeMonthOfYear(DateTimeDataField field) : base(field) { }
        public DateTimeMonthOfYear(IOperand<DateTime> operand)
            : base(operand) { }

        public override string ID
        {
            get
            {
                return MonthOfYear;
            }
        }
        public override double GetTypedValue(object dataRow)
        {
            DateTime now = Operand.GetTypedValue(dataRow);
            // Month runs from 1 to 12.
            return now.Month;
        }
    }

    public sealed class DateTimeYear : UnaryOperation<double, DateTime>
    {
        public DateTimeYear() { }
        public DateTimeYear(DateTimeDataField field) : base(field) { }
        public DateTimeYear(IOperand<DateTime> operand)
            : base(operand)
        {
        }

        public override string ID
        {
            get
            {
                return YearOfDate;
            }
        }
        public override double GetTypedValue(object dataRow)
        {
            DateTime now = this.Operand.GetTypedValue(dataRow);
            // The calendar year of the operand's value.
            return now.Year;
        }
    }
    public sealed class DateTimeTicks : UnaryOperation<double, DateTime>
    {
        public DateTimeTicks() { }
        public DateTimeTicks(DateTimeDataField field) : base(field) { }
        public DateTimeTicks(IOperand<DateTime> operand) : base(operand) { }

        public override double GetTypedValue(object dataRow)
        {
            // Ticks are 100-nanosecond units counted from DateTime.MinValue; the long is widened
            // to double here.
            return Operand.GetTypedValue(dataRow).Ticks;
        }

        public override string ID
        {
            get
            {
                return Ticks;
            }
        }
    }
    public sealed class TimeOfDate : UnaryOperation<DateTime, DateTime>
    {
        public TimeOfDate() { }
        public TimeOfDate(DateTimeDataField field) : base(field) { }
        public TimeOfDate(IOperand<DateTime> operand) : base(operand) { }

        public override DateTime GetTypedValue(object dataRow)
        {
            var ticks = this.Operand.GetTypedValue(dataRow);
            // Subtracting the ticks of the date's midnight leaves only the time since midnight,
            // kept as a DateTime on the day of DateTime.MinValue: 14:30 on any day becomes
            // MinValue plus 14 hours 30 minutes.
            return ticks.AddTicks(-ticks.Date.Ticks);
        }

        public override string ID
        {
            get
            {
                // Qualified because inside this class the simple name TimeOfDate binds to the
                // class itself, not to the ID string.
                return OperationBase.TimeOfDate;
            }
        }


    }

    /// <summary>
    /// Reports the same Ticks ID as DateTimeTicks, so the ID alone does not tell the two apart;
    /// only the operand type does.
    /// </summary>
    public sealed class TimeSpanTicks : UnaryOperation<double, TimeSpan>
    {
        public TimeSpanTicks() { }
        public TimeSpanTicks(TimeSpanDataField field) : base(field) { }
        public TimeSpanTicks(IOperand<TimeSpan> operand) : base(operand) { }

        public override double GetTypedValue(object dataRow)
        {
            // A TimeSpan's ticks can be negative, so the result can be below zero.
            return Operand.GetTypedValue(dataRow).Ticks;
        }

        public override string ID
        {
            get
            {
                return Ticks;
            }
        }
    }
}
