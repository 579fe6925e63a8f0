using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brabefen.Cloud.Monitor.OData.Client
{
    /// <summary>
    ///   Contains common extended methods for environment OData implementation.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        ///   Converts a dictionary into entity.
        /// </summary>
        /// <param name="entityDictionary">Dictionary to be converted.</param>
        /// <returns>If dictionary can be converted, then a valid entity; otherwise, null.</returns>
        public static T ToEntity<T>(this IDictionary<string, object> entityDictionary)
            where T : class, new()
        {
            var entity = new T();
            var entityType = typeof(T);

            // Null values are skipped, so the matching property keeps the default set by the
            // parameterless constructor.
            foreach (var kvp in entityDictionary
                .Where(kvp => kvp.Value != null))
            {
                // Keys are matched to public property names by exact, case-sensitive lookup; keys
                // with no such property are ignored.
                var propertyInfo = entityType.GetProperty(kvp.Key);
                if (propertyInfo == null)
                    continue;

                // A DateTimeOffset is reduced to its DateTime part, dropping the offset, so it can
                // be assigned to DateTime properties. Other values are assigned as-is and must
                // already match the property type, or SetValue throws.
                propertyInfo.SetValue(entity, kvp.Value.GetType() == typeof(DateTimeOffset) ? ((DateTimeOffset)kvp.Value).DateTime : kvp.Value);
            }

            return entity;
        }

        /// <summary>
        ///   Converts collection of dictionaries to collection of entities.
        /// </summary>
        /// <param name="entityDictionaries">Collection of dictionaries to be converted.</param>
        /// <returns>If collection of dictionaries can be converted, then a valid collection of entities; otherwise, an empty collection.</returns>
        public static IEnumerable<T> ToEntities<T>(
            this IEnumerable<IDictionary<string, object>> entityDictionaries)
            where T : class, new()
        {
            // The input is enumerated once, eagerly; an empty input gives an empty list.
            var entities = new List<T>();
            foreach (var entityDictionary in entityDictionaries)
            {
                entities.Add(entityDictionary.ToEntity<T>());
            }

            return entities;
        }
    }
}
