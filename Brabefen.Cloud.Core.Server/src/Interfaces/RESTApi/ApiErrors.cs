/*
 * Numeric API error codes for a general failure, a missing entity and an invalid model state.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces.RESTApi

{
    public class ApiErrors
    {
        public const int GENERAL_EXCEPTION = 1;
        public const int ENTITY_NOT_FOUND = 2;
        public const int MODEL_STATE_INVALID = 20000;
    }
}
