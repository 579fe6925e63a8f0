/*
 * Describes a query's shape for repositories and storage providers: where filter, selection,
 * ordering, paging through Skip and Top, and an Expand list. Expand is get-only and changes
 * through the add and remove methods.
 */
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IQueryOptions
    {
        IFilterExpression OrderBy { get; set; }
        int Skip { get; set; }
        int Top { get; set; }
        IFilterExpression Where { get; set; }
        IFilterExpression Select { get; set; }
        IEnumerable<IExpandQueryOptions> Expand { get; }
        void AddExpandQueryOptions(IExpandQueryOptions expandQueryOptions);
        void RemoveExpandQueryOptions(IExpandQueryOptions expandQueryOptions);
    }
}
