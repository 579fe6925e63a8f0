using System;

namespace SysaVo.WinForms.Data.Expressions
{
  /// <summary>
  /// Condition used to filter data rows.
  /// </summary>
  public interface IFilteringCondition
  {
    /// <summary>
    /// The field collection is passed with each call, so the condition does not hold its own field
    /// set.
    /// </summary>
    bool Evaluate( object dataRow, DataFieldCollection dataFields );
  }

  /// <summary>
  /// Filtering condition based on a tree of operands.
  /// </summary>
  public interface ITreeFilteringCondition : IFilteringCondition
  {
    /// <summary>
    /// The root is typed as boolean so the whole tree yields a pass or fail result for a row.
    /// </summary>
    IOperand<bool> Tree { get; }
  }

  /// <summary>
  /// Expression used to sort data rows.
  /// </summary>
  public interface ISortingExpression
  {
    /// <summary>
    /// Returns a sort key, not a comparison result; rows are ordered by comparing these keys.
    /// </summary>
    IComparable Evaluate( object dataRow, DataFieldCollection dataFields );
  }

  /// <summary>
  /// Expression used to sort the values of a data field.
  /// </summary>
  public interface IDataFieldSortingExpression
  {
    /// <summary>
    /// Works on one field's value rather than a whole row, unlike ISortingExpression.
    /// </summary>
    IComparable Evaluate( object value, DataField dataField );
  }

  /// <summary>
  /// Preset relative dates for date filtering.
  /// </summary>
  public enum PresetVariableDateTimes
  {
    /// <summary>
    /// Zero is the fixed, non-relative date. Members named with X take a count from elsewhere.
    /// Explicit values keep each member's number stable if members are reordered.
    /// </summary>
    VariableDateFixed = 0,
    VariableDateLastMinute = 1,
    VariableDateNextMinute = 2,
    VariableDateLastHour = 3,
    VariableDateNextHour = 4,
    VariableDateToday = 5,
    VariableDateYesterday = 6,
    VariableDateTomorrow = 7,
    VariableDateLastMonth = 8,
    VariableDateNextMonth = 9,
    VariableDateLastWeek = 10,
    VariableDateNextWeek = 11,
    VariableDateLastQuarter = 12,
    VariableDateNextQuarter = 13,
    VariableDateLastYear = 14,
    VariableDateNextYear = 15,
    VariableDateXMinutesAgo = 16,
    VariableDateXMinutesFromNow = 17,
    VariableDateXHoursAgo = 18,
    VariableDateXHoursFromNow = 19,
    VariableDateXDaysAgo = 20,
    VariableDateXDaysFromNow = 21,
    VariableDateXMonthsAgo = 22,
    VariableDateXMonthsFromNow = 23,
    VariableDateXYearsAgo = 24,
    VariableDateXYearsFromNow = 25
  }
}
