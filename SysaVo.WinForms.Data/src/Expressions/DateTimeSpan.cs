/*
 * Holds a calendar offset as six separate integer fields, seconds through years, and applies it to
 * a DateTime through the + and - operators, one unit at a time from seconds up to years. A
 * PropertyManager keeps the set and dirty state for the object. Save writes every field by name,
 * and Load reads each one back or zeroes it. The IPropertyManagerContainer members let an owner
 * save, restore and reset that state, and here each of them acts only on this object's own
 * PropertyManager. Empty lets the operators return the input time untouched when every field is
 * zero.
 */
namespace SysaVo.WinForms.Data.Expressions
{
	using System;
	using SysaVo.WinForms.Internal;

	/// <summary>
	/// A special convenience date time span class that is collection of separate integer fields rather than of one datetime.
	/// </summary>
	public sealed class DateTimeSpan : IPropertyManagerContainer, IPersistable
	{
		#region Persistable properties

		/// <summary>
		/// Slot numbers of the six fields; each equals the position of the same name in
		/// PropertyNames, so the two lists must change together.
		/// </summary>
		private static class PropertyIndex 
		{
			public const int Seconds = 0;
			public const int Minutes = 1;
			public const int Hours = 2;
			public const int Days = 3;
			public const int Months = 4;
			public const int Years = 5;
		}

		/// <exclude/>
		public int Seconds { get; set; }

		/// <exclude/>
		public int Minutes  { get; set; }

		/// <exclude/>
		public int Hours  { get; set; }

		/// <exclude/>
		public int Days  { get; set; }

		/// <exclude/>
		public int Months { get; set; }

		/// <exclude/>
		public int Years { get; set; }

		#endregion

		#region Persisting Management

		private static readonly string[] PropertyNames = new string[]
			{ "Seconds", "Minutes", "Hours", "Days", "Months", "Years" };

		/// <summary>
		/// Unlike VariableDateTimeLeaf, which passes an empty array, every field index is listed
		/// here.
		/// </summary>
		private PropertyManager Properties = new PropertyManager(
			PropertyNames, new int[] { 
			PropertyIndex.Seconds,
			PropertyIndex.Minutes, 
			PropertyIndex.Hours, 
			PropertyIndex.Days,
			PropertyIndex.Months,
			PropertyIndex.Years});

		#region IPropertyManagerContainer Members

		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}
	
		private void ResolveNestedProperties(
			System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The state is written at the given level and index before the flags are read, so the
			// out values describe this object alone.
			Properties.SaveState(savedPropertyManagers, level, index); // Save self first

			isAnyPropertySet = Properties.IsAnySet;
			isAnyPropertyDirty = Properties.IsAnyDirty;
		}
		void IPropertyManagerContainer.ResolveNestedProperties(
			System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{ ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty); }

		private void RestorePropertyManagers(
			System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index); // Restore self first
		}
		void IPropertyManagerContainer.RestorePropertyManagers(
			System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{ RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations); }

		private void ResetDirty()
		{
			Properties.ResetDirty();
		}
		void IPropertyManagerContainer.ResetDirty()
		{ ResetDirty(); }

		private void MakeSetDirty()
		{
			Properties.MakeSetDirty();
		}
		void IPropertyManagerContainer.MakeSetDirty()
		{ MakeSetDirty(); }

		#endregion

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{ Save(writer); }
		private void Save(IPersistWriter writer)
		{
			// The manager's data goes out before the fields, matching Load, which calls
			// Properties.Load before reading any field.
			Properties.Save(writer);
			PersistableStyle style = writer.Style;
			// All six fields are written, zeros included, while Load reads a field only when
			// ShouldSerialize allows it.
			writer.Write("Seconds", Seconds);
			writer.Write("Minutes", Minutes);
			writer.Write("Hours", Hours);
			writer.Write("Days", Days);
			writer.Write("Months", Months);
			writer.Write("Years", Years);

		}

		void IPersistable.Load(IPersistReader reader)
		{ Load(reader); }
		private void Load(IPersistReader reader)
		{
			Properties.Load(reader);
			PersistableStyle style = reader.Style;
			// Without the KeepOldValues style, a field that is missing from the reader or not read is set
			// to 0.
			bool resetProperties = (style & PersistableStyle.KeepOldValues) == 0;
			// Starting false means a field skipped by ShouldSerialize counts as not read and falls
			// to the reset below.
			bool read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Seconds))
			{
				int v = 0;
				read = reader.Read("Seconds", ref v);
				if (read) Seconds = v;
			}
			// For example, if Seconds is 30 and the reader has no Seconds entry, it becomes 0;
			// with KeepOldValues it stays 30.
			if (resetProperties && !read)
				Seconds = 0;
			// read must be cleared before each field, or a true result from the previous field
			// would block this field's reset.
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Minutes))
			{
				int v = 0;
				read = reader.Read("Minutes", ref v);
				if (read) Minutes = v;
			}
			if (resetProperties && !read)
				Minutes = 0;
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Hours))
			{
				int v = 0;
				read = reader.Read("Hours", ref v);
				if (read) Hours = v;
			}
			if (resetProperties && !read)
				Hours = 0;
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Days))
			{
				int v = 0;
				read = reader.Read("Days", ref v);
				if (read) Days = v;
			}
			if (resetProperties && !read)
				Days = 0;
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Months))
			{
				int v = 0;
				read = reader.Read("Months", ref v);
				if (read) Months = v;
			}
			if (resetProperties && !read)
				Months = 0;
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Years))
			{
				int v = 0;
				read = reader.Read("Years", ref v);
				if (read) Years = v;
			}
			if (resetProperties && !read)
				Years = 0;

		}

		#endregion

		#endregion

		/// <exclude/>
		public bool Empty
		{
			// A span whose fields are nonzero but cancel out, such as Days 1 and Hours -24, still
			// counts as not empty.
			get { return Seconds == 0 && Minutes == 0 && Hours == 0 && Days == 0 && Months == 0 && Years == 0; }
		}

		/// <exclude/>
		public static DateTime operator +(DateTime org, DateTimeSpan span)
		{
			// A null span acts as zero, so a leaf whose offset was reset to null yields its base
			// time unchanged.
			if (span == null || span.Empty)
				return org;
			// Order matters because AddMonths clamps to the month's last day: from the 30th of a
			// 31-day month before a 28-day February, +1 day then +1 month gives February 28, while
			// months first would give March 1. Any step that leaves the DateTime range throws
			// ArgumentOutOfRangeException.
			org = org.AddSeconds(span.Seconds);
			org = org.AddMinutes(span.Minutes);
			org = org.AddHours(span.Hours);
			org = org.AddDays(span.Days);
			org = org.AddMonths(span.Months);
			org = org.AddYears(span.Years);
			return org;
		}

		/// <exclude/>
		public static DateTime operator -(DateTime org, DateTimeSpan span)
		{
			if (span == null || span.Empty)
				return org;
			// The negated units are applied in the same seconds-to-years order, so subtracting
			// does not always undo adding: March 31 plus one month is April 30, and minus one
			// month that is March 30.
			org = org.AddSeconds(-span.Seconds);
			org = org.AddMinutes(-span.Minutes);
			org = org.AddHours(-span.Hours);
			org = org.AddDays(-span.Days);
			org = org.AddMonths(-span.Months);
			org = org.AddYears(-span.Years);
			return org;
		}
	}
}
