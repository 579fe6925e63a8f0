namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// An operation that can be stored as text and rebuilt later.
    /// </summary>
    public interface IPersistable
    {
        long ID { get; set; }

        string Serialize();

        void Deserialize(string serialized);
    }
}
