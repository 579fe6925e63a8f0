namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Options used to expand related records.
    /// </summary>
    public interface IExpandQueryOptions : IQueryOptions
    {
        /// <summary>
        /// The navigation property that points to the related records to expand.
        /// </summary>
        IFilterExpression NavigationProperty { get; set; }
    }
}
