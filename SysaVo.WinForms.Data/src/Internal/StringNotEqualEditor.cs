/*
 * String condition editor that produces not-equal conditions through its generic base and shows
 * the localized not-equal caption.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringNotEqualEditor : StringConditionEditor<ConditionEditorBase.NotEqualFilteringCondition<string>>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionNotEqual;}
    }
  }
}
