/*
 * Provides the "greater than" date filter for a date-time field. The editor takes Value and Level
 * from an existing condition. The nested condition builds its expression by negating the matching
 * less-than-or-equal condition, so both operators compare at the same granularity. Level is kept
 * in a one-entry property manager that is saved and restored around the base condition's state,
 * and it is persisted after the base data.
 */
using System;
using System.Windows.Forms;
using System.IO;
using SysaVo.WinForms.Internal;
using Ex = SysaVo.WinForms.Data.Expressions;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
	internal class DateTimeGreaterThanEditor :
		DateTimeConditionEditor<DateTimeGreaterThanEditor.GreaterThanDateTimeCondition>
	{
		public DateTimeGreaterThanEditor()
		{
		}

		public override string DisplayString
		{
			get
			{
				return Resources.FilterConditionGreaterThan;
			}
		}

		protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
		{
			// A date-time condition supplies both Value and Level. A plain DateTime greater-than
			// condition supplies only Value, converted to a VariableDateTime, and Level keeps its
			// current setting. Any other condition type returns false.
			GreaterThanDateTimeCondition dateTimeCondition = condition as GreaterThanDateTimeCondition;
			if (dateTimeCondition != null)
			{
				Value = dateTimeCondition.Value;
				Level = dateTimeCondition.Level;
				return true;
			}

			ConditionEditorBase.GreaterThanFilteringCondition<DateTime> plainCondition =
				condition as ConditionEditorBase.GreaterThanFilteringCondition<DateTime>;
			if (plainCondition == null)
				return false;

			Value = (Ex.VariableDateTime)plainCondition.Value;
			return true;
		}

		internal sealed class GreaterThanDateTimeCondition :
			ConditionEditorBase.GreaterThanFilteringCondition<Ex.VariableDateTime>,
			IDateTimeFilteringCondition, IPropertyManagerContainer
		{
			/// <summary>
			/// Names of the properties tracked by Properties; PropertyIndex.Level is the position
			/// of "Level" in this array.
			/// </summary>
			private static readonly string[] PropertyNames = new string[]{
							"Level"
				};
			private static class PropertyIndex
			{
				public const int Level = 0;
			}

			public GreaterThanDateTimeCondition()
				: base()
			{
			}

			public DateTimeLevel Level
			{
				get;
				set;
			}

			protected override Ex.IOperand<bool> TreeProtected
			{
				get
				{
					// Greater than is built as Not(less than or equal) at the same Level. For
					// example, at Day level with 5 Mar, the inner test matches up to the last tick
					// of 5 Mar, so the negation matches from 6 Mar on. DataField is assigned after
					// Level here, and for a Date-content field that setter sets Level to Day.
					DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition condition =
						new DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition
						{
							Value = this.Value,
							Level = this.Level,
							DataField = this.DataField,
							Mandatory = Mandatory
						};

					return new Ex.Not(condition.Tree);
				}
			}

			protected override bool ShowAddChildLeaves
			{
				get
				{
					return false;
				}
			}

			private PropertyManager Properties = new PropertyManager(PropertyNames, new int[1]);
			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{ return null; }
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				// Own state is written at (level, index) before the base writes at level + 1,
				// index 0. RestorePropertyManagers reads in the same order, so the two must change
				// together.
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);
				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}
			protected override void ResetDirty()
			{
				base.ResetDirty();
				Properties.ResetDirty();
			}
			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();
				Properties.MakeSetDirty();
			}
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);
				Properties.Save(writer);
				// Level is written after the base and property-manager data, the order in which
				// Load reads it back.
				writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
			}
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);
				Properties.Load(reader);
				// A load that keeps no old values and finds no Level sets ExactTime.
				bool shouldConvert = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
				bool loaded = false;
				if (Properties.ShouldSerialize(reader, PropertyIndex.Level))
				{
					var value = reader.ReadEnum("Level", typeof(DateTimeLevel), out loaded);
					if (loaded)
					{
						Level = (DateTimeLevel)value;
					}
				}
				if (shouldConvert && !loaded)
				{
					Level = DateTimeLevel.ExactTime;
				}
			}
		}
	}
}
