/*
 * String editor for rows whose field does not start with the entered text. Its nested
 * NotStartsWithCondition wraps a StringStartsWith expression in Not. The parameterless constructor
 * meets the new() constraint that the generic base editor needs.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  internal class StringNotStartsWithEditor : StringConditionEditor<StringNotStartsWithEditor.NotStartsWithCondition>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionNotStartsWith;}
    }
    
    internal sealed class NotStartsWithCondition : TypedTreeFieldFilteringCondition<string>
    {
      public NotStartsWithCondition()
      {          
      }
      public NotStartsWithCondition (DataField field, string value) : base (field, value)
      {
      }
      protected override SysaVo.WinForms.Data.Expressions.IOperand<bool> TreeProtected
      {
        // The field is cast to StringDataField, so building the tree for a field of any other type
        // throws InvalidCastException.
        get {return new SysaVo.WinForms.Data.Expressions.Not (new SysaVo.WinForms.Data.Expressions.StringStartsWith ((StringDataField)DataField, Value));}
      }
    }
  }
}
