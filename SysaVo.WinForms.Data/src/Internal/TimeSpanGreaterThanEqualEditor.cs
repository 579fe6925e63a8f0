/*
 * Binds the TimeSpan editor to the generic greater-or-equal condition on TimeSpan values, adding
 * only a label.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  [EditorBrowsable (EditorBrowsableState.Never)]
  internal class TimeSpanGreaterThanEqualEditor : TimeSpanConditionEditor<ConditionEditorBase.GreaterThanEqualFilteringCondition<TimeSpan>>
  {
    /// <summary>
    /// Everything but this label comes from the base class and its condition type argument.
    /// </summary>
    public override string DisplayString
    {
      get {return Resources.FilterConditionGreaterThanEqual;}
    }
  }
}
