/*
 * Shared default host and port for the collection service.
 */
namespace ObviRo.Utility
{
    class Globals
    {

        public static int collectionServicePort = 5292;
        public static string collectionServiceHost = "localhost";
    }
}
