/*
 * String editor for rows whose field does not end with the entered text. Its nested
 * NotEndsWithCondition wraps a StringEndsWith expression in Not. The parameterless constructor
 * meets the generic base editor's new() constraint.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringNotEndsWithEditor : StringConditionEditor<StringNotEndsWithEditor.NotEndsWithCondition>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionNotEndsWith;}
    }
    
    internal sealed class NotEndsWithCondition : TypedTreeFieldFilteringCondition<string>
    {
      public NotEndsWithCondition()
      {          
      }
      public NotEndsWithCondition (DataField field, string value) : base (field, value)
      {
      }
      protected override SysaVo.WinForms.Data.Expressions.IOperand<bool> TreeProtected
      {
        // The field is cast to StringDataField, so building the tree for a field of any other type
        // throws InvalidCastException.
        get {return new SysaVo.WinForms.Data.Expressions.Not (new SysaVo.WinForms.Data.Expressions.StringEndsWith ((StringDataField)DataField, Value));}
      }
    }
  }
}
