using System;

namespace Brabefen.Cloud.Core.Server.Interfaces.Compute
{
    /// <summary>
    /// In order to reduce collisions from multiple services using the same name for similar parameters, this should 
    /// be used any time a lookup key is required for storing supplemental information to the JobDefinition.
    /// </summary>
    public sealed class SupplementalKey
    {
        public string Key;

        /// <summary>
        /// When set, values stored under this key are meant to accumulate rather than replace each
        /// other.
        /// </summary>
        public bool Cumulative;

        /// <summary>
        /// If not null, the serializer will use this Type to strongly type the output
        /// </summary>
        public Type SupplementalType;

        /// <summary>
        /// Intended for compiler enforced readonly keys. Don't waste effort serializing a variable marked readonly
        /// </summary>
        public bool ReadOnly;

        /// <summary>
        /// Passing a null SupplementalKey where a string is expected throws, because the conversion
        /// reads k.Key without a null check.
        /// </summary>
        public static implicit operator string(SupplementalKey k)
        {
            return k.Key;
        }
    }
}
