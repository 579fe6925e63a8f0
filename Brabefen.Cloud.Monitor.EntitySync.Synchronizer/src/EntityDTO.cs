/*
 * Carries an entity's Guid identifier together with a checksum string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    public class EntityDTO
    {
        /// <summary>
        /// Key marks EntityId as this record's primary key.
        /// </summary>
        [Key]
        public Guid EntityId { get; set; }
        public string Checksum { get; set; }
    }
}
