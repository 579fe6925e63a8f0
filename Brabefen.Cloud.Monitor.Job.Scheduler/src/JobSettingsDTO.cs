/*
 * Persisted settings row, with a database-generated key, tied to a job by JobDTOID; JobSettings
 * copies RunOnDemand and Timeout to and from it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabefen.Cloud.Monitor.Job.Scheduler
{
    public class JobSettingsDTO
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int JobSettingsDTOID { get; set; }
        public int JobDTOID { get; set; }
        public bool RunOnDemand { get; set; }
        public int Timeout { get; set; }
    }
}
