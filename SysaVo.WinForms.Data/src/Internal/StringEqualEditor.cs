/*
 * String condition editor that produces equality conditions through its generic base and shows the
 * localized equal caption.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringEqualEditor : StringConditionEditor<ConditionEditorBase.EqualFilteringCondition<string>>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionEqual;}
    }
  }
}
