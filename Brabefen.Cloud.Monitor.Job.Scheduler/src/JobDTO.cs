/*
 * Persisted job row with a database-generated identity key, name, enabled flag and two last-run
 * times; settings and trigger rows refer to its key as JobDTOID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabefen.Cloud.Monitor.Job.Scheduler
{
    public class JobDTO
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int JobDTOID { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public DateTime LastRunScheduled { get; set; }
        public DateTime LastRun { get; set; }
    }
}
