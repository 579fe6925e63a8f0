/*
 * Builds a condition editor for one data field.
 */
namespace SysaVo.WinForms.Data
{
    using SysaVo.WinForms.Data.Internal;

    public interface IFilteringConditionEditorFactory
    {
        ConditionEditorBase CreateEditor (DataField dataField);
    }
}
