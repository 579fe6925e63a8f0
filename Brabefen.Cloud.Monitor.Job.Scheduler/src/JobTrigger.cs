/*
 * Decides whether a job trigger fires at a given moment and stores triggers as JobTriggerDTO rows.
 * IsTimeToTrigger checks Enabled and the Start to Expiration window, then dispatches on Type to
 * one rule method. A rule that fires records the firing, in lastTimeTriggered or, for a
 * non-repeating OneTime trigger, by moving Expiration. Each call can therefore change state, and a
 * later call in the same day or interval returns false. Load rebuilds one job's triggers from
 * rows, and Save writes every field back, including that firing state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Brabefen.Cloud.Monitor.Job.Interfaces;


namespace Brabefen.Cloud.Monitor.Job.Scheduler
{
    public class JobTrigger : IJobTrigger
    {
        /// <summary>
        /// Key of the backing row; 0 until Load reads one or Save inserts one, and Save uses it to
        /// choose between update and insert.
        /// </summary>
        private int jobTriggerID;
        /// <summary>
        /// SqlDateTime.MinValue here means never fired, and each rule checks for it before applying
        /// its interval. Daily, Weekly, Monthly and MonthlyDOW store the firing date at Start's
        /// time of day; repeating OneTime stores the exact moment passed in.
        /// </summary>
        private DateTime lastTimeTriggered;

        public JobTrigger(JobTriggerType jobTriggerType = JobTriggerType.OneTime)
        {
            lastTimeTriggered = SqlDateTime.MinValue.Value;

            Type = jobTriggerType;
            Start = SqlDateTime.MinValue.Value;
            Expiration = SqlDateTime.MaxValue.Value;
            Enabled = true;
            RepeatTaskEvery = 0; // 0 is do not repeat
            RepeatForADurationOf = 0; // 0 is for an indefinite duration
            RecurEveryDays = 1;
            FirstDayOfWeek = DayOfWeek.Monday;
            RecurEveryWeeks = 1;
            // All mask defaults are zero, so a new Weekly, Monthly or MonthlyDOW trigger matches
            // no day until its masks are set.
            RecurEveryWeekDays = default(JobTriggerWeekDay);
            RecurEveryMonths = default(JobTriggerMonth);
            RecurEveryMonthDays = 0;
            RecurEveryMonthWeekDays = default(JobTriggerMonthWeekDays);
        }

        public JobTriggerType Type { get; private set; }

        public DateTime Start { get; set; }

        public DateTime Expiration { get; set; }

        public bool Enabled { get; set; }

        public int RepeatTaskEvery { get; set; }

        public int RepeatForADurationOf { get; set; }

        public int RecurEveryDays { get; set; }

        public DayOfWeek FirstDayOfWeek { get; set; }

        public int RecurEveryWeeks { get; set; }

        public JobTriggerWeekDay RecurEveryWeekDays { get; set; }

        public JobTriggerMonth RecurEveryMonths { get; set; }

        public long RecurEveryMonthDays { get; set; }

        public JobTriggerMonthWeekDays RecurEveryMonthWeekDays { get; set; }

        /// <summary>
        /// Start is inclusive and Expiration exclusive. A Type outside the five handled ones never
        /// fires.
        /// </summary>
        public bool IsTimeToTrigger(DateTime dateTime)
        {
            if (!Enabled || dateTime < Start || dateTime >= Expiration)
            {
                return false;
            }
            switch (Type)
            {
                case JobTriggerType.OneTime:
                    return OneTime(dateTime);
                case JobTriggerType.Daily:
                    return Daily(dateTime);
                case JobTriggerType.Weekly:
                    return Weekly(dateTime);
                case JobTriggerType.Monthly:
                    return Monthly(dateTime);
                case JobTriggerType.MonthlyDOW:
                    return MonthlyDOW(dateTime);
                default:
                    return false;
            }
        }

        private bool OneTime(DateTime dateTime)
        {
            //Schedule this Job to be executed once at <startDateTime>, and possibly repeat every <repeatTaskEvery> minute(s) for a
            //duration of <repeatForADurationOf> minute(s).
            //
            //If repeatTaskEvery = 0, then this Job is not repeated, but executed once at <startDateTime>.
            //If repeatForADurationOf = 0, then this Job repeats indefinitely every <repeatTaskEvery> minutes.
            //Otherwise, the repetition finishes after <repeatForADurationOf> minute(s).
            //
            //OneTime Job Pattern: start=2/23/2012 2:00 AM
            //                   : repeatTaskEvery=0
            //                   : repeatForADurationOf=0

            if (RepeatTaskEvery == 0)
            {
                // Firing moves Expiration to this moment, so every later call fails the window
                // check: a first check at 2:03 fires, and one at 2:04 returns false.
                Expiration = dateTime;
                return true;
            }
            // Strict comparison: with Start 2:00 and a duration of 30, a check at 2:30 can still
            // fire, while one at 2:31 sets Expiration and ends the trigger.
            if (RepeatForADurationOf > 0 && Start.AddMinutes(RepeatForADurationOf) < dateTime)
            {
                Expiration = dateTime;
                return false;
            }
            // The interval runs from the last firing, not from Start: with RepeatTaskEvery 15 and
            // a firing at 2:07, a check at 2:21 returns false and one at 2:22 fires.
            if (lastTimeTriggered > SqlDateTime.MinValue.Value && dateTime < lastTimeTriggered.AddMinutes(RepeatTaskEvery))
            {
                return false;
            }
            lastTimeTriggered = dateTime;
            return true;
        }

        private bool Daily(DateTime dateTime)
        {
            //Schedule this Job to be executed every 'recurEveryDays' starting on 'start' at the time specified on 'start'.
            //
            //Daily Job Pattern: start=2/23/ 2012 2:00:00 AM
            //                 : recurEveryDays=1

            if (lastTimeTriggered > SqlDateTime.MinValue.Value && dateTime < lastTimeTriggered.AddDays(RecurEveryDays))
            {
                return false;
            }
            // Storing Start's time of day anchors later firings to it. With Start at 2:00 and
            // RecurEveryDays 1, a check at 5:40 fires and records 2:00, so the next day fires from
            // 2:00 on. Before the first firing, any check at or after Start fires.
            lastTimeTriggered = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, Start.Hour, Start.Minute, Start.Second);
            return true;
        }

        private bool Weekly(DateTime dateTime)
        {
            //Schedule this Job to be executed:
            //  every 'recurEveryWeeks' starting at 'start'
            //  on the days of the week specified by 'recurEveryWeekDays'
            //  as 2 ^ DayOfWeek
            //  at the time specified by 'start'.

            if (!RecurEveryWeekDays.HasFlag((JobTriggerWeekDay)Math.Pow(2, (int)dateTime.DayOfWeek)) || (dateTime.Year == lastTimeTriggered.Year && dateTime.Month == lastTimeTriggered.Month && dateTime.Day == lastTimeTriggered.Day))
            {
                return false;
            }
            // The weekday test above maps DayOfWeek to bit 2 to its value, Sunday 1 through
            // Saturday 64, and the date test allows one firing per calendar day. Week numbers come
            // from the invariant calendar with FirstDayOfWeek as week start.
            int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CultureInfo.InvariantCulture.DateTimeFormat.CalendarWeekRule, FirstDayOfWeek);
            // After a firing, the earliest allowed week is the last firing's week, so the other
            // selected weekdays of that week still fire; before any firing, it is Start's week.
            int lastTimeWeek = lastTimeTriggered > SqlDateTime.MinValue.Value ? CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(lastTimeTriggered, CultureInfo.InvariantCulture.DateTimeFormat.CalendarWeekRule, FirstDayOfWeek) :
                                               CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(Start, CultureInfo.InvariantCulture.DateTimeFormat.CalendarWeekRule, FirstDayOfWeek);
            // Start's date with this check's time of day, so tempDateTime >= Start holds only at
            // or after Start's time of day; with Start at 2:00, a check at 1:59 is refused.
            DateTime tempDateTime = new DateTime(Start.Year, Start.Month, Start.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

            // The modulo uses the week number within the year, not weeks since Start: with
            // RecurEveryWeeks 2 only even-numbered weeks fire, and 0 throws DivideByZeroException.
            // A later year than the last firing skips the week ordering.
            if (((dateTime.Year > lastTimeTriggered.Year) || (dateTime.Year == lastTimeTriggered.Year && week >= lastTimeWeek)) &&
                week % RecurEveryWeeks == 0 && tempDateTime >= Start)
            {
                // Same recording as Daily, so the date test above blocks further firings today.
                lastTimeTriggered = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, Start.Hour, Start.Minute, Start.Second);
                return true;
            }
            return false;
        }

        private bool Monthly(DateTime dateTime)
        {
            //Schedule this Job to be executed:
            //  in the months specified by 'recurEveryMonths'
            //  and days specified by 'recurEveryMonthDays'
            //  at the time specified by 'start'.
            //
            //Monthly Job Pattern: start=2/23/2012 2:00:00 AM
            //                   : recurEveryMonthDays=2147483648

            if (!(RecurEveryMonths.HasFlag((JobTriggerMonth)Math.Pow(2, dateTime.Month)) && ((RecurEveryMonthDays & (long)Math.Pow(2, dateTime.Day)) != 0))
                  || (dateTime.Year == lastTimeTriggered.Year && dateTime.Month == lastTimeTriggered.Month && dateTime.Day == lastTimeTriggered.Day))
            {
                return false;
            }
            // The masks above use bit 2 to the power of the month (January 2, December 4096) and
            // of the day (day 15 is 32768). Day 31 needs 2 to the 31, beyond int, hence a long for
            // RecurEveryMonthDays. Bit 0 is never tested. As in Weekly, the check must be at or
            // after Start's time of day.
            DateTime tempDateTime = new DateTime(Start.Year, Start.Month, Start.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

            if (tempDateTime >= Start)
            {
                lastTimeTriggered = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, Start.Hour, Start.Minute, Start.Second);
                return true;
            }
            return false;
        }

        private bool MonthlyDOW(DateTime dateTime)
        {
            //Schedule this Job to be executed:
            //  on the weeks of the month (first, second, third, fourth, last) specified by 'recurEveryMonthWeekDays'
            //  on the days of the week specified by 'recurEveryWeekDays'
            //  present in those weeks
            //  at the time specified by 'start'.

            JobTriggerMonthWeekDays currentWeekOfMonth = GetJobTriggerMonthWeekDays(dateTime);

            // Needs the date's week-of-month flags to overlap RecurEveryMonthWeekDays and its
            // weekday bit to be in RecurEveryWeekDays; overlap suffices, so a day flagged Fourth
            // and Last matches a mask with either.
            if (!((RecurEveryMonthWeekDays & currentWeekOfMonth) != default(JobTriggerMonthWeekDays) && RecurEveryWeekDays.HasFlag((JobTriggerWeekDay)Math.Pow(2, (int)dateTime.DayOfWeek))) || (dateTime.Year == lastTimeTriggered.Year && dateTime.Month == lastTimeTriggered.Month && dateTime.Day == lastTimeTriggered.Day))
            {
                return false;
            }
            DateTime tempDateTime = new DateTime(Start.Year, Start.Month, Start.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

            if (tempDateTime >= Start)
            {
                lastTimeTriggered = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, Start.Hour, Start.Minute, Start.Second);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counting weeks with FirstDay and the 1st's weekday as week start splits the month into
        /// seven-day blocks from the 1st: days 1-7 First, 8-14 Second, 15-21 Third, 22-28 Fourth,
        /// 29-31 Last. The calendar is CurrentCulture's, unlike the invariant one in Weekly.
        /// </summary>
        private JobTriggerMonthWeekDays GetJobTriggerMonthWeekDays(DateTime dateTime)
        {
            DateTime firstDayOfMonth = new DateTime(dateTime.Year, dateTime.Month, 1);

            int relativeWeek = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstDay, firstDayOfMonth.DayOfWeek);
            int firstWeekOfMonth = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(firstDayOfMonth, CalendarWeekRule.FirstDay, firstDayOfMonth.DayOfWeek);

            switch (relativeWeek - firstWeekOfMonth + 1)
            {
                case 1:
                    return JobTriggerMonthWeekDays.First;
                case 2:
                    return JobTriggerMonthWeekDays.Second;
                case 3:
                    return JobTriggerMonthWeekDays.Third;
                case 4:
                    // Also Last when no same weekday follows in the month: in a 31-day month day
                    // 25 gives 32 > 31 and returns Fourth and Last, while day 24 stays Fourth; in
                    // a 28-day month days 22-28 are all Last.
                    if (dateTime.Day + 7 > DateTime.DaysInMonth(dateTime.Year, dateTime.Month))
                    {
                        return JobTriggerMonthWeekDays.Fourth | JobTriggerMonthWeekDays.Last;
                    }
                    return JobTriggerMonthWeekDays.Fourth;
                default:
                    return JobTriggerMonthWeekDays.Last;
            }
        }

        /// <summary>
        /// The Where over an empty queryable only builds an expression tree, passed to the
        /// repository as the job ID filter.
        /// </summary>
        private static ICollection<JobTriggerDTO> GetJobTriggerDTOs(IRepository repository, int jobDTOID)
        {
            return repository.Select<JobTriggerDTO>(Enumerable.Empty<JobTriggerDTO>().AsQueryable().Where(jobTriggerDTO => jobTriggerDTO.JobDTOID == jobDTOID).Expression);
        }

        /// <summary>
        /// Restores each trigger's key and lastTimeTriggered so interval and same-day checks
        /// continue from the stored firing; stored ints are cast back to the enums without range
        /// checks. The list is never empty.
        /// </summary>
        public static IList<IJobTrigger> Load(IRepository repository, int jobDTOID)
        {
            ICollection<JobTriggerDTO> jobTriggerDTOs = GetJobTriggerDTOs(repository, jobDTOID);
            IList<IJobTrigger> jobTriggers = new List<IJobTrigger>();

            if (jobTriggerDTOs.Count > 0)
            {
                foreach (JobTriggerDTO jobTriggerDTO in jobTriggerDTOs)
                {
                    JobTrigger jobTrigger = new JobTrigger((JobTriggerType)jobTriggerDTO.Type);
                    jobTrigger.jobTriggerID = jobTriggerDTO.JobTriggerDTOID;
                    jobTrigger.lastTimeTriggered = jobTriggerDTO.LastTimeTriggered;
                    jobTrigger.Start = jobTriggerDTO.Start;
                    jobTrigger.Expiration = jobTriggerDTO.Expiration;
                    jobTrigger.Enabled = jobTriggerDTO.Enabled;
                    jobTrigger.RepeatTaskEvery = jobTriggerDTO.RepeatTaskEvery;
                    jobTrigger.RepeatForADurationOf = jobTriggerDTO.RepeatForADurationOf;
                    jobTrigger.RecurEveryDays = jobTriggerDTO.RecurEveryDays;
                    jobTrigger.FirstDayOfWeek = (DayOfWeek)jobTriggerDTO.FirstDayOfWeek;
                    jobTrigger.RecurEveryWeeks = jobTriggerDTO.RecurEveryWeeks;
                    jobTrigger.RecurEveryWeekDays = (JobTriggerWeekDay)jobTriggerDTO.RecurEveryWeekDays;
                    jobTrigger.RecurEveryMonths = (JobTriggerMonth)jobTriggerDTO.RecurEveryMonths;
                    jobTrigger.RecurEveryMonthDays = jobTriggerDTO.RecurEveryMonthDays;
                    jobTrigger.RecurEveryMonthWeekDays = (JobTriggerMonthWeekDays)jobTriggerDTO.RecurEveryMonthWeekDays;

                    jobTriggers.Add(jobTrigger);
                }
            }
            else
            {
                //Load default job trigger, one-time trigger.
                JobTrigger jobTrigger = new JobTrigger(JobTriggerType.OneTime);
                // Constructor defaults give an open window and no repetition, so this trigger
                // fires on its first check and then expires; its key is 0, so Save inserts it.
                jobTriggers.Add(jobTrigger);
            }
            return jobTriggers;
        }

        /// <summary>
        /// For each trigger, a looked-up DTO with a positive key is overwritten and updated;
        /// otherwise a new row for jobDTOID is inserted and its DTO's key kept for later saves.
        /// </summary>
        public static void Save(IRepository repository, IList<IJobTrigger> jobTriggers, int jobDTOID)
        {
            foreach (IJobTrigger jobTrigger in jobTriggers)
            {
                JobTriggerDTO jobTriggerDTO = repository.Select<JobTriggerDTO>((jobTrigger as JobTrigger).jobTriggerID);

                if (jobTriggerDTO.JobTriggerDTOID > 0)
                {
                    jobTriggerDTO.Type = (int)(jobTrigger as JobTrigger).Type;
                    jobTriggerDTO.LastTimeTriggered = (jobTrigger as JobTrigger).lastTimeTriggered;
                    jobTriggerDTO.Start = (jobTrigger as JobTrigger).Start;
                    jobTriggerDTO.Expiration = (jobTrigger as JobTrigger).Expiration;
                    jobTriggerDTO.Enabled = (jobTrigger as JobTrigger).Enabled;
                    jobTriggerDTO.RepeatTaskEvery = (jobTrigger as JobTrigger).RepeatTaskEvery;
                    jobTriggerDTO.RepeatForADurationOf = (jobTrigger as JobTrigger).RepeatForADurationOf;
                    jobTriggerDTO.RecurEveryDays = (jobTrigger as JobTrigger).RecurEveryDays;
                    jobTriggerDTO.FirstDayOfWeek = (int)(jobTrigger as JobTrigger).FirstDayOfWeek;
                    jobTriggerDTO.RecurEveryWeeks = (jobTrigger as JobTrigger).RecurEveryWeeks;
                    jobTriggerDTO.RecurEveryWeekDays = (int)(jobTrigger as JobTrigger).RecurEveryWeekDays;
                    jobTriggerDTO.RecurEveryMonths = (int)(jobTrigger as JobTrigger).RecurEveryMonths;
                    jobTriggerDTO.RecurEveryMonthDays = (jobTrigger as JobTrigger).RecurEveryMonthDays;
                    jobTriggerDTO.RecurEveryMonthWeekDays = (int)(jobTrigger as JobTrigger).RecurEveryMonthWeekDays;

                    repository.Update<JobTriggerDTO>(jobTriggerDTO);
                }
                else
                {
                    jobTriggerDTO = new JobTriggerDTO();
                    jobTriggerDTO.JobDTOID = jobDTOID;
                    jobTriggerDTO.Type = (int)(jobTrigger as JobTrigger).Type;
                    jobTriggerDTO.LastTimeTriggered = (jobTrigger as JobTrigger).lastTimeTriggered;
                    jobTriggerDTO.Start = (jobTrigger as JobTrigger).Start;
                    jobTriggerDTO.Expiration = (jobTrigger as JobTrigger).Expiration;
                    jobTriggerDTO.Enabled = (jobTrigger as JobTrigger).Enabled;
                    jobTriggerDTO.RepeatTaskEvery = (jobTrigger as JobTrigger).RepeatTaskEvery;
                    jobTriggerDTO.RepeatForADurationOf = (jobTrigger as JobTrigger).RepeatForADurationOf;
                    jobTriggerDTO.RecurEveryDays = (jobTrigger as JobTrigger).RecurEveryDays;
                    jobTriggerDTO.FirstDayOfWeek = (int)(jobTrigger as JobTrigger).FirstDayOfWeek;
                    jobTriggerDTO.RecurEveryWeeks = (jobTrigger as JobTrigger).RecurEveryWeeks;
                    jobTriggerDTO.RecurEveryWeekDays = (int)(jobTrigger as JobTrigger).RecurEveryWeekDays;
                    jobTriggerDTO.RecurEveryMonths = (int)(jobTrigger as JobTrigger).RecurEveryMonths;
                    jobTriggerDTO.RecurEveryMonthDays = (jobTrigger as JobTrigger).RecurEveryMonthDays;
                    jobTriggerDTO.RecurEveryMonthWeekDays = (int)(jobTrigger as JobTrigger).RecurEveryMonthWeekDays;

                    repository.Insert<JobTriggerDTO>(jobTriggerDTO);
                    (jobTrigger as JobTrigger).jobTriggerID = jobTriggerDTO.JobTriggerDTOID;
                }
            }
        }
    }
}
