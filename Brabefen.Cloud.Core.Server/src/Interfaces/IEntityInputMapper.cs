/*
 * Maps a tenant data entity of type TInput to an output of type TOutput.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IEntityInputMapper<TInput, TOutput> where TInput : ITenantDataEntity
    {
        TOutput MapFrom(TInput input);
    }
}
