using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Interfaces.Models
{
    /// <summary>
    /// One page of resources and the token that continues the listing; an empty token marks the last page.
    /// </summary>
    public interface IContinuableList<T> where T : class
    {
        IList<T> Resources { get; set; }

        string ContinuationToken { get; set; }
    }
}
