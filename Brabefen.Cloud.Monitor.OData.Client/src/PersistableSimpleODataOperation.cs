using Brabefen.Cloud.Monitor.OData.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.OData.Client
{
    /// <summary>
    /// 	Persistable branch of SimpleODataOperation class.
    /// </summary>
    /// <typeparam name="T">Type of entity handled by this operation.</typeparam>
    public class PersistableSimpleODataOperation<T> : SimpleODataOperation<T>, IPersistable where T : class
    {
        public long ID { get; set; }

        //// Constructors

        /// <summary>
        /// 	Creates an OData operation with a serializable feature implementation.
        /// </summary>
        /// <param name="simpleODataClient">Simple OData client to execute the operation.</param>
        public PersistableSimpleODataOperation(SimpleODataClient simpleODataClient) : base(simpleODataClient) { }


        //// Methods

        /// <summary>
        /// 	Takes a serializable operation as a single string.
        /// </summary>
        /// <returns>Operation as a <see cref="string"/>.</returns>
        public string Serialize()
        {
            // Only POST, PUT and DELETE operations can be stored.
            if (this.OperationType == OperationType.GET)
            {
                // Will never should be serialized.
                throw new NotSupportedException("Get operation cannot be serialized.");
            }

            var serializableIODataOperation = new PersistedODataOperation
            {
                serializedCollectionName = this.collectionName,
                serializedKey = this.key,
                serializedEntry = this.entry,
                serializedResultRequired = this.resultRequired,
                serializedOperationType = this.OperationType
            };

            // Serialize operation in a string using the DataContractSerializer.
            string serialized = null;
            using (var stream = new MemoryStream())
            {
                // The entry dictionary is stored as object values, so it serializes only when its
                // value types are known to DataContractSerializer.
                var serializer = new DataContractSerializer(typeof(PersistedODataOperation));

                try
                {
                    serializer.WriteObject(stream, serializableIODataOperation);
                }
                catch (Exception e)
                {
                    throw e;
                }

                // The stream is rewound so the reader sees the whole XML output.
                stream.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(stream))
                {
                    serialized = sr.ReadToEnd();
                }
            }

            return serialized;
        }

        /// <summary>
        /// 	Rebuilds an OData operation based on the passed single string representation.
        /// </summary>
        /// <param name="serializedIODataOperation">A serializable operation as a single string representation.</param>
        public void Deserialize(string serializedIODataOperation)
        {
            PersistedODataOperation persistable = null;

            // Deserialize operation from a string using the DataContractSerializer.
            using (var stream = new MemoryStream())
            {
                using (var sw = new StreamWriter(stream))
                {
                    sw.Write(serializedIODataOperation);
                    sw.Flush();
                    // The writer is flushed and the stream rewound before reading, or the
                    // serializer sees no data.
                    stream.Seek(0, SeekOrigin.Begin);

                    var serializer = new DataContractSerializer(typeof(PersistedODataOperation));
                    try
                    {
                        // The as cast yields null for a different root type, and the field copies
                        // below then throw NullReferenceException.
                        persistable = serializer.ReadObject(stream) as PersistedODataOperation;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }

            // What should have gone inside constructor.
            this.collectionName = persistable.serializedCollectionName;
            // The filter is not stored, so a restored operation always has an empty filter.
            this.key = persistable.serializedKey;
            this.entry = persistable.serializedEntry;
            this.resultRequired = persistable.serializedResultRequired;
            this.operationType = persistable.serializedOperationType;
        }
    }

    /// <summary>
    /// 	Persistable object to be serialized.
    /// </summary>
    [DataContract]
    class PersistedODataOperation
    {
        [DataMember]
        public string serializedCollectionName;
        [DataMember]
        public object serializedKey;
        [DataMember]
        public Dictionary<string, object> serializedEntry;
        [DataMember]
        public bool serializedResultRequired;
        [DataMember]
        public OperationType serializedOperationType;
    }
}
