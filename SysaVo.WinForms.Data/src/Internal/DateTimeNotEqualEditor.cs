/*
 * Edits a not-equal filter on a date-time field. The nested condition builds its tree by creating
 * an equality condition with the same value, field, level and Mandatory flag and wrapping that
 * condition's tree in Not. Each level therefore excludes exactly what the equality condition would
 * match, for example every value on the same calendar day when the level is Day. A Level property
 * manager is saved, restored, dirty-tracked and persisted next to the base state, in the same
 * order and with the same ExactTime default as the sibling conditions. SetConditionProtected takes
 * the level only from a condition of this exact type.
 */
using System;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    internal class DateTimeNotEqualEditor : DateTimeConditionEditor<DateTimeNotEqualEditor.NotEqualDateTimeCondition>
    {
        internal sealed class NotEqualDateTimeCondition : ConditionEditorBase.NotEqualFilteringCondition<VariableDateTime>, IDateTimeFilteringCondition
        {
            private static readonly string[] PropertyNames = 
            {
                "Level"
            };

            private static class PropertyIndex
            {
                public const int Level = 0;
            }

            protected override IOperand<bool> TreeProtected
            {
                get
                {
                    // DataField is assigned before Level, so the copied Level replaces any Day
                    // forced by the setter for a date-only field.
                    DateTimeEqualEditor.EqualDateTimeCondition equalCondition = new DateTimeEqualEditor.EqualDateTimeCondition()
                    {
                        Value = Value,
                        DataField = DataField,
                        Level = Level,
                        Mandatory = Mandatory
                    };
                    // If the equality tree is null for an unhandled level, that null is what gets
                    // passed into Not.
                    return new Not(equalCondition.Tree);
                }
            }

            protected override bool ShowAddChildLeaves
            {
                get
                {
                    return false;
                }
            }

            public override DataField DataField
            {
                get
                {
                    return base.DataField;
                }
                set
                {
                    base.DataField = value;
                    // Throws InvalidCastException for a non-date-time field; date-only content
                    // forces Level to Day.
                    DateTimeDataField dataField = (DateTimeDataField)value;
                    if (dataField.ContentType == DateTimeDataField.DateTimeContent.Date)
                    {
                        Level = DateTimeLevel.Day;
                    }
                }
            }

            public DateTimeLevel Level
            {
                get;
                set;
            }

            WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }

            protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Own manager at level and index first, then the base one level deeper at index 0;
                // the set and dirty results combine both with OR.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
                isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
            }

            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                // Reads in the order ResolveNestedProperties wrote: own state first, then the base
                // state.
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

            protected override void Save(WinForms.Internal.IPersistWriter writer)
            {
                base.Save(writer);

                Properties.Save(writer);
                // Written after the manager's data, matching the read order in Load.
                writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
            }

            protected override void Load(WinForms.Internal.IPersistReader reader)
            {
                base.Load(reader);

                Properties.Load(reader);
                // Bit 0 of the reader's Style decides whether a missing Level falls back to
                // ExactTime.
                bool isDefaultStyle = ((int)((WinForms.Internal.IPersistBase)reader).Style & 1) == 0;
                bool isLevelSet = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.Level))
                {
                    DateTimeLevel newLevel = (DateTimeLevel)reader.ReadEnum("Level",
                        typeof(DateTimeLevel), out isLevelSet);
                    if (isLevelSet)
                        Level = newLevel;
                }

                // Only the default style with no stored Level resets the level to ExactTime.
                if (isDefaultStyle && !isLevelSet)
                    Level = DateTimeLevel.ExactTime;
            }

            private WinForms.Internal.PropertyManager Properties = new WinForms.Internal.PropertyManager(
                PropertyNames, new int[1]);
        }

        public override string DisplayString
        {
            get
            {
                return Resources.FilterConditionNotEqual;
            }
        }

        /// <summary>
        /// Returns true for a condition of this type, or for a not-equal condition over DateTime,
        /// and false for anything else.
        /// </summary>
        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            NotEqualDateTimeCondition notEqualCondition = condition
                as NotEqualDateTimeCondition;

            if (notEqualCondition != null)
            {
                Level = notEqualCondition.Level;
                Value = notEqualCondition.Value;
                return true;
            }

            // A not-equal condition over DateTime supplies only its value; Level keeps its current
            // setting.
            ConditionEditorBase.NotEqualFilteringCondition<DateTime> dateTimeCondition = condition
                as ConditionEditorBase.NotEqualFilteringCondition<DateTime>;

            if (dateTimeCondition == null)
                return false;

            Value = dateTimeCondition.Value;
            return true;
        }
    }
}
