/*
 * Maps TInput to TOutput, and one overload takes a factory for the output.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IMapper<TInput, TOutput>
    {
        TOutput MapFrom(TInput input);

        TOutput MapFrom(TInput input, Func<TOutput> creator);
    }
}
