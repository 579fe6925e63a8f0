/*
 * String condition editor that produces less-than conditions through its generic base and shows
 * the localized less-than caption.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringLessThanEditor : StringConditionEditor<ConditionEditorBase.LessThanFilteringCondition<string>>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionLessThan;}
    }
  }
}
