/*
 * String condition editor that produces greater-than conditions through its generic base and shows
 * the localized greater-than caption.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringGreaterThanEditor : StringConditionEditor<ConditionEditorBase.GreaterThanFilteringCondition<string>>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionGreaterThan;}
    }
  }
}
