/*
 * String editor for rows whose field ends with the entered text. Its nested EndsWithCondition
 * turns the field and value into a StringEndsWith expression tree. The parameterless constructor
 * meets the new() constraint that the generic base editor needs.
 */
namespace SysaVo.WinForms.Data.Internal {
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Resources;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Internal;
  
  [EditorBrowsable (EditorBrowsableState.Never)]
  internal class StringEndsWithEditor : StringConditionEditor<StringEndsWithEditor.EndsWithCondition>
  {
    public override string DisplayString
    {
      get {return Resources.FilterConditionEndsWith;}
    }
    
    internal sealed class EndsWithCondition : TypedTreeFieldFilteringCondition<string>
    {
      public EndsWithCondition()
      {          
      }
      
      public EndsWithCondition (DataField field, string value) : base (field, value)
      {
      }
      
      protected override SysaVo.WinForms.Data.Expressions.IOperand<bool> TreeProtected
      {
        // The field is cast to StringDataField, so building the tree for a field of any other type
        // throws InvalidCastException.
        get {return new SysaVo.WinForms.Data.Expressions.StringEndsWith ((StringDataField)DataField, Value);}
      }
    }
  }
}
