/*
 * Converts values of a generic type to and from JSON strings.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IJsonSerializer
    {
        T FromJson<T>(string json);

        string ToJson<T>(T o);
    }
}
