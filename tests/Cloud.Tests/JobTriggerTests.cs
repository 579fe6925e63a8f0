/*
 * Tests JobTrigger's schedule logic and the storage of triggers and settings. IsTimeToTrigger is
 * polled at chosen instants for each trigger type: one-time, repeating one-time, daily, weekly,
 * monthly by day, and monthly by weekday. JobTrigger and JobSettings are also saved and loaded
 * through a repository on the test database. Poll parses each time string and returns one bool per
 * instant, in the order given. The storage tests use a random job id so their rows do not meet
 * rows from other runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabefen.Cloud.Monitor.EntitySync.Synchronizer;
using Brabefen.Cloud.Monitor.Job.Interfaces;
using Brabefen.Cloud.Monitor.Job.Scheduler;
using Xunit;

namespace Cloud.Tests
{
    public class JobTriggerTests
    {
        private static int NewJobId()
        {
            // Seeding Random from a new Guid's hash gives a different job id on each run, at least
            // 1000000 and below int.MaxValue.
            return new Random(Guid.NewGuid().GetHashCode()).Next(1000000, int.MaxValue);
        }

        private static bool[] Poll(IJobTrigger trigger, params string[] times)
        {
            // Instants are polled in array order. A trigger keeps its last firing, as the reload
            // check in the first test shows, so an earlier poll can change the answer to a later
            // one.
            return times.Select(time => trigger.IsTimeToTrigger(DateTime.Parse(time))).ToArray();
        }

        [Fact]
        public void Triggers_AreSavedAndLoadedThroughTheRepository_WithTheirLastFiring()
        {
            var jobId = NewJobId();
            using (var repository = EntitySynchronizer.GetRepository(Cloud.ConnectionString))
            {
                var daily = new JobTrigger(JobTriggerType.Daily) { Start = DateTime.Parse("2024-03-01 02:00"), RecurEveryDays = 2 };
                JobTrigger.Save(repository, new List<IJobTrigger> { daily }, jobId);
                // Saved again, the new trigger updates its row.
                JobTrigger.Save(repository, new List<IJobTrigger> { daily }, jobId);

                var loaded = JobTrigger.Load(repository, jobId).Single();
                Assert.Equal(JobTriggerType.Daily, loaded.Type);
                Assert.Equal(2, loaded.RecurEveryDays);
                // This poll at 02:00 three days after Start fires. That firing is the state the
                // following Save stores.
                Assert.True(loaded.IsTimeToTrigger(DateTime.Parse("2024-03-04 02:00")));
                JobTrigger.Save(repository, new List<IJobTrigger> { loaded }, jobId);

                var reloaded = JobTrigger.Load(repository, jobId).Single();
                // Counted from the stored firing, one day later is too soon and two days later
                // fires. The interval therefore runs from the last firing rather than from Start.
                Assert.Equal(new[] { false, true }, Poll(reloaded, "2024-03-05 02:00", "2024-03-06 02:00"));

                var settings = JobSettings.Load(repository, jobId);
                settings.Timeout = 90;
                JobSettings.Save(repository, settings, jobId);
                JobSettings.Save(repository, settings, jobId);
                var storedSettings = JobSettings.Load(repository, jobId);
                storedSettings.RunOnDemand = true;
                JobSettings.Save(repository, storedSettings, jobId);
                // Two saves of the same settings and one save of a loaded copy still leave a
                // single settings row for the job, holding Timeout 90.
                Assert.Equal(new[] { 90 }, repository.Select<JobSettingsDTO>().Where(s => s.JobDTOID == jobId).Select(s => s.Timeout));
                Assert.True(JobSettings.Load(repository, jobId).RunOnDemand);
            }
        }

        [Fact]
        public void Load_WithoutStoredTriggers_GivesTheDefaultOneTimeTrigger()
        {
            using (var repository = EntitySynchronizer.GetRepository(Cloud.ConnectionString))
            {
                // With no stored rows, Load still returns exactly one trigger, of type OneTime.
                var trigger = JobTrigger.Load(repository, NewJobId()).Single();

                Assert.Equal(JobTriggerType.OneTime, trigger.Type);
                // With no stored settings, Timeout defaults to int.MaxValue.
                Assert.Equal(int.MaxValue, JobSettings.Load(repository, NewJobId()).Timeout);
            }
        }

        [Fact]
        public void OneTime_FiresOnceAtStart()
        {
            var trigger = new JobTrigger(JobTriggerType.OneTime) { Start = DateTime.Parse("2024-03-01 10:00") };

            // The trigger fires only at exactly Start: a minute early and five minutes late both
            // give false.
            Assert.Equal(new[] { false, true, false }, Poll(trigger, "2024-03-01 09:59", "2024-03-01 10:00", "2024-03-01 10:05"));
        }

        [Fact]
        public void OneTime_Repeating_FiresEveryIntervalWithinTheDuration()
        {
            var trigger = new JobTrigger(JobTriggerType.OneTime) { Start = DateTime.Parse("2024-03-01 10:00"), RepeatTaskEvery = 30, RepeatForADurationOf = 60 };

            // It fires every 30 minutes for 60 minutes, so at Start, +30 and +60. At +10 it is
            // between repeats, and at +91 it is past the duration.
            Assert.Equal(new[] { true, false, true, true, false },
                Poll(trigger, "2024-03-01 10:00", "2024-03-01 10:10", "2024-03-01 10:30", "2024-03-01 11:00", "2024-03-01 11:31"));
        }

        [Fact]
        public void Daily_FiresEveryNthDayAtStartTime()
        {
            // With RecurEveryDays 2 it fires at 02:00 on the start day, not on the next day, and
            // again on the day after. An hour before Start it does not fire.
            var trigger = new JobTrigger(JobTriggerType.Daily) { Start = DateTime.Parse("2024-03-01 02:00"), RecurEveryDays = 2 };

            Assert.Equal(new[] { false, true, false, true },
                Poll(trigger, "2024-03-01 01:00", "2024-03-01 02:00", "2024-03-02 02:00", "2024-03-03 02:00"));
        }

        [Fact]
        public void Weekly_FiresOnTheChosenDayOfEveryNthWeek()
        {
            var trigger = new JobTrigger(JobTriggerType.Weekly)
            {
                Start = DateTime.Parse("2024-03-04 08:00"),
                RecurEveryWeeks = 2,
                RecurEveryWeekDays = JobTriggerWeekDay.Monday | JobTriggerWeekDay.Wednesday
            };

            // Start falls on a Monday. The trigger fires on that Monday at the start time but not
            // an hour later, and not on Tuesday, which was not chosen. It fires on Wednesday. It
            // does not fire the following Monday, an off week for an every-two-weeks trigger, but
            // fires the Monday after that.
            Assert.Equal(new[] { true, false, false, true, false, true },
                Poll(trigger, "2024-03-04 08:00", "2024-03-04 09:00", "2024-03-05 08:00", "2024-03-06 08:00", "2024-03-11 08:00", "2024-03-18 08:00"));
        }

        [Fact]
        public void Monthly_FiresOnTheChosenDaysOfTheChosenMonths_NotBeforeStartTime()
        {
            var trigger = new JobTrigger(JobTriggerType.Monthly)
            {
                Start = DateTime.Parse("2024-01-01 06:00"),
                RecurEveryMonths = JobTriggerMonth.March,
                RecurEveryMonthDays = 1L << 15
            };

            // Only day 15 of the chosen month at the start time fires. An hour earlier, an hour
            // later, the next day and the same day of the following month all give false.
            Assert.Equal(new[] { false, true, false, false, false },
                Poll(trigger, "2024-03-15 05:00", "2024-03-15 06:00", "2024-03-15 07:00", "2024-03-16 06:00", "2024-04-15 06:00"));
        }

        [Fact]
        public void MonthlyDOW_FiresOnTheChosenWeekdayOfTheChosenWeeksOfTheMonth()
        {
            var trigger = new JobTrigger(JobTriggerType.MonthlyDOW)
            {
                Start = DateTime.Parse("2024-01-01 09:00"),
                RecurEveryWeekDays = JobTriggerWeekDay.Friday,
                RecurEveryMonthWeekDays = JobTriggerMonthWeekDays.Last
            };

            // Last combined with Friday fires only on the final Friday of the month. The first two
            // polls are not that day, so only the third fires.
            Assert.Equal(new[] { false, false, true },
                Poll(trigger, "2024-03-22 09:00", "2024-03-28 09:00", "2024-03-29 09:00"));
        }

        [Fact]
        public void DisabledOrExpiredTriggers_NeverFire()
        {
            var disabled = new JobTrigger(JobTriggerType.Daily) { Start = DateTime.Parse("2024-03-01 02:00"), Enabled = false };
            var expired = new JobTrigger(JobTriggerType.Daily) { Start = DateTime.Parse("2024-03-01 02:00"), Expiration = DateTime.Parse("2024-03-02 00:00") };

            // With Enabled set to false, the trigger does not fire even at exactly Start.
            Assert.False(disabled.IsTimeToTrigger(DateTime.Parse("2024-03-01 02:00")));
            // The trigger fires before Expiration but gives false at a poll after it.
            Assert.Equal(new[] { true, false }, Poll(expired, "2024-03-01 02:00", "2024-03-02 02:00"));
        }
    }
}
