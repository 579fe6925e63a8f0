/*
 * Holds one trigger's schedule settings as a plain entity with no logic, mapped to storage through
 * data annotations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabefen.Cloud.Monitor.Job.Scheduler
{
	public class JobTriggerDTO
	{
		/// <summary>
		/// Key with Identity makes this the primary key, and the database assigns its value on
		/// insert.
		/// </summary>
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int JobTriggerDTOID { get; set; }
		public int JobDTOID { get; set; }
		public DateTime LastTimeTriggered { get; set; }
		public int Type { get; set; }
		public DateTime Start { get; set; }
		public DateTime Expiration { get; set; }
		public bool Enabled { get; set; }
		public int RepeatTaskEvery { get; set; }
		public int RepeatForADurationOf { get; set; }
		public int RecurEveryDays { get; set; }
		public int FirstDayOfWeek { get; set; }
		public int RecurEveryWeeks { get; set; }
		public int RecurEveryWeekDays { get; set; }
		public int RecurEveryMonths { get; set; }
		/// <summary>
		/// This is a 64-bit long, unlike the int recurrence fields around it.
		/// </summary>
		public long RecurEveryMonthDays { get; set; }
		public int RecurEveryMonthWeekDays { get; set; }
	}
}
