/*
 * Links the double-valued condition editor to one condition type T. CreateCondition builds a new T
 * from the editor's DataField and Value. SetConditionProtected copies Value back only when it is
 * given a T, and returns whether it was.
 */
namespace SysaVo.WinForms.Data.Internal
{
  using SysaVo.WinForms.Data;
  
  internal abstract class NumericConditionEditor<T> : NumericConditionEditor
    where T : TypedTreeFieldFilteringCondition<double>, new()
  {
    protected sealed override ITreeFieldFilteringCondition CreateCondition()
    {
      T condition = new T ();
      condition.DataField = DataField;
      condition.Value = Value;
      return condition;
    }
    protected sealed override bool SetConditionProtected (ITreeFieldFilteringCondition condition)
    {
      T typedCondition = condition as T;
      if (typedCondition != null)
        Value = typedCondition.Value;
      return typedCondition != null;
    }
  }
}
