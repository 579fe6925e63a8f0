/*
 * TimeSpan condition editor that produces less-than conditions through its generic base and shows
 * the localized less-than caption.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System;
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class TimeSpanLessThanEditor : TimeSpanConditionEditor<ConditionEditorBase.LessThanFilteringCondition<TimeSpan>>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionLessThan;}
    }
  }
}
