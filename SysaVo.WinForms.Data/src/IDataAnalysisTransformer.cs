/*
 * Extends the transformer contract with field collections for sorting, grouping and pivoting,
 * along with a sorting expression and filter conditions for items, groups and a threshold group.
 * It also carries a threshold group title, a top count, a UI switch and a step that resolves
 * references against a field collection.
 */
namespace SysaVo.WinForms.Data
{
    using SysaVo.WinForms.Data.Expressions;

    public interface IDataAnalysisTransformer : IDataTransformer
    {
        DataFieldCollection Sorting { get; }

        DataFieldCollection Grouping { get; }

        DataFieldCollection Pivoting { get; }

        ISortingExpression SortingExpression { get; set; }

        IFilteringCondition ItemsFilter { get; set; }

        IFilteringCondition GroupsFilter { get; set; }

        IFilteringCondition ThresholdGroupFilter { get; set; }

        void ResolveReferences (DataFieldCollection fields);

        string ThresholdGroupTitle { get; set; }

        int Top { get; set; }

        bool EnableUI { get; set; }
    }
}
