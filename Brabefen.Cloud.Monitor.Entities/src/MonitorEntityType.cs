/*
 * Integer codes that mark each MonitorEntity kind in its EntityType field. A subclass constructor
 * assigns its code, as WebApplication sets 6. The codes run from 1 to 14 without gaps.
 */
namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// The EntityType codes of the MonitorEntity kinds.
    /// </summary>
    public static class MonitorEntityType
    {
        public const int Group = 1;
        public const int Farm = 2;
        public const int Server = 3;
        public const int Service = 4;
        public const int Feature = 5;
        public const int WebApplication = 6;
        public const int SiteCollection = 7;
        public const int Site = 8;
        public const int Page = 9;
        public const int SQL = 10;
        public const int Database = 11;
        public const int SQLDBFile = 12;
        public const int SharepointList = 13;
        public const int O365Tenant = 14;
    }
}
