/*
 * Moves a job's run-on-demand flag and timeout between a JobSettings object and JobSettingsDTO
 * rows in an IRepository. Load queries rows by job ID and copies the first one; when there is none
 * it returns the defaults (not on demand, Timeout int.MaxValue). Save fetches the row by the key
 * kept from Load or an earlier Save. It updates that row when the returned DTO's key is positive,
 * and otherwise inserts a new row for the job and keeps the inserted DTO's key for later saves.
 * Save takes an IJobSettings but reads through this class's private field, so it expects
 * JobSettings instances.
 */
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Brabefen.Cloud.Monitor.Job.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Brabefen.Cloud.Monitor.Job.Scheduler
{
    public class JobSettings : IJobSettings
    {
        /// <summary>
        /// Key of the backing row; 0 until Load finds one or Save inserts one, and Save uses it to
        /// choose between update and insert.
        /// </summary>
        private int jobSettingsID;

        public JobSettings()
        {
            RunOnDemand = false;
            Timeout = int.MaxValue;
        }

        public bool RunOnDemand { get; set; }

        public int Timeout { get; set; }

        private static ICollection<JobSettingsDTO> GetJobSettingsDTOsByJobDTOID(IRepository repository, int jobDTOID)
        {
            // The Where over an empty queryable only builds an expression tree; the repository
            // gets the Expression as its filter.
            return repository.Select<JobSettingsDTO>(Enumerable.Empty<JobSettingsDTO>().AsQueryable().Where(jobSettingsDTO => jobSettingsDTO.JobDTOID == jobDTOID).Expression);
        }

        private static ICollection<JobSettingsDTO> GetJobSettingsDTOByJobSettingsDTOID(IRepository repository, int jobSettingsDTOID)
        {
            return repository.Select<JobSettingsDTO>(Enumerable.Empty<JobSettingsDTO>().AsQueryable().Where(jobSettingsDTO => jobSettingsDTO.JobSettingsDTOID == jobSettingsDTOID).Expression);
        }

        public static IJobSettings Load(IRepository repository, int jobDTOID)
        {
            ICollection<JobSettingsDTO> jobSettingsDTOs = GetJobSettingsDTOsByJobDTOID(repository, jobDTOID);
            JobSettings jobSettings = new JobSettings();

            if (jobSettingsDTOs.Count > 0)
            {
                jobSettings.jobSettingsID = jobSettingsDTOs.First().JobSettingsDTOID;
                jobSettings.RunOnDemand = jobSettingsDTOs.First().RunOnDemand;
                jobSettings.Timeout = jobSettingsDTOs.First().Timeout;
            }

            return jobSettings;
        }

        public static void Save(IRepository repository, IJobSettings jobSettings, int jobDTOID)
        {
            JobSettingsDTO jobSettingsDTO = repository.Select<JobSettingsDTO>((jobSettings as JobSettings).jobSettingsID);

            if (jobSettingsDTO.JobSettingsDTOID > 0)
            {
                jobSettingsDTO.RunOnDemand = (jobSettings as JobSettings).RunOnDemand;
                jobSettingsDTO.Timeout = (jobSettings as JobSettings).Timeout;

                repository.Update<JobSettingsDTO>(jobSettingsDTO);
            }
            else
            {
                jobSettingsDTO = new JobSettingsDTO();
                jobSettingsDTO.JobDTOID = jobDTOID;
                jobSettingsDTO.RunOnDemand = (jobSettings as JobSettings).RunOnDemand;
                jobSettingsDTO.Timeout = (jobSettings as JobSettings).Timeout;

                repository.Insert<JobSettingsDTO>(jobSettingsDTO);
                (jobSettings as JobSettings).jobSettingsID = jobSettingsDTO.JobSettingsDTOID;
            }
        }
    }
}
