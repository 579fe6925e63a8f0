namespace SysaVo.WinForms.Data.Internal
{
  public delegate void ConditionChangedEventHandler( object sender, ConditionChangedEventArgs args );

  /// <summary>
  /// Editing capability of a data provider or consumer.
  /// </summary>
  public enum DataEditingCapability
  {
    /// <summary>
    /// None is zero, so the default value of this enum means no editing.
    /// </summary>
    None = 0,
    SingleRow = 1,
    MultiRow = 2
  }

  /// <summary>
  /// Level of detail used when comparing dates.
  /// </summary>
  public enum DateTimeLevel
  {
    /// <summary>
    /// ExactTime is zero, so an unset level compares exact times.
    /// </summary>
    ExactTime = 0,
    Time = 1,
    Day = 2,
    DayOfMonth = 3,
    MonthOfYear = 4,
    Year = 5,
    MonthAndYear = 6
  }

  /// <summary>
  /// Source of the items used for binding.
  /// </summary>
  public enum SourceForBinding
  {
    /// <summary>
    /// All is zero, so the default binds every item rather than only the current one.
    /// </summary>
    All = 0,
    Current = 1,
    CurrentDetail = 2,
    ToolTipCurrent = 3,
    ToolTipCurrentDetail = 4
  }
}
