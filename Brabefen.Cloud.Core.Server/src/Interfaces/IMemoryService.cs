/*
 * Reports total memory utilization as a whole-number percentage.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IMemoryService
    {
        int ReadTotalUtilizationPercentage();
    }
}
