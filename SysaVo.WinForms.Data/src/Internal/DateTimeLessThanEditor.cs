/*
 * Edits a less-than filter on a date-time field. The nested condition builds its expression by
 * creating a temporary greater-than-or-equal condition with the same field, value, level and
 * Mandatory flag and negating its tree, because x < v is the same as not (x >= v). The level and
 * its property manager work as in the equality condition: a date-only field forces Day, and Level
 * is saved, restored and dirty-tracked next to the base state. SetConditionProtected takes the
 * level only from a condition of this exact type.
 */
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    internal class DateTimeLessThanEditor : DateTimeConditionEditor<DateTimeLessThanEditor.LessThanDateTimeCondition>
    {
        internal sealed class LessThanDateTimeCondition : ConditionEditorBase.LessThanFilteringCondition<VariableDateTime>, IDateTimeFilteringCondition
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
                    // The initializer assigns DataField before Level. A date-only field forcing
                    // Day in the setter is therefore overwritten by the copied Level, so the
                    // temporary condition ends up with this condition's level.
                    DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition condition = 
                        new DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition()
                    {
                        DataField = DataField,
                        Value = Value,
                        Level = Level,
                        Mandatory = Mandatory
                    };

                    // The whole comparison, level handling included, comes from the
                    // greater-than-or-equal condition. Changes to its levels change this filter
                    // too.
                    return new Not(condition.Tree);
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
                    // The cast throws InvalidCastException for any field that is not a
                    // DateTimeDataField. Date-only content sets Level to Day.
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
                // This condition's manager is saved at level and index, and the base is saved at
                // level + 1, index 0. The returned flags are the OR of both sides.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
                isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
            }

            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                // Must read in the same order as ResolveNestedProperties wrote, or the base would
                // read this manager's bytes.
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
                writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
            }

            protected override void Load(WinForms.Internal.IPersistReader reader)
            {
                base.Load(reader);

                Properties.Load(reader);
                // Bit 0 of Style clear means default style; only then does a missing Level default
                // to ExactTime.
                bool isDefaultStyle = ((int)((WinForms.Internal.IPersistBase)reader).Style & 1) == 0;
                bool isLevelSet = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.Level))
                {
                    DateTimeLevel newLevel = (DateTimeLevel)reader.ReadEnum("Level",
                        typeof(DateTimeLevel), out isLevelSet);
                    if (isLevelSet)
                        Level = newLevel;
                }

                // Under a non-default style with no stored Level, the level set before Load
                // remains.
                if (isDefaultStyle && !isLevelSet)
                    Level = DateTimeLevel.ExactTime;
            }

            /// <summary>
            /// One slot per entry in PropertyNames, addressed through PropertyIndex.Level.
            /// </summary>
            private WinForms.Internal.PropertyManager Properties = new WinForms.Internal.PropertyManager(
                PropertyNames, new int[1]);
        }

        public override string DisplayString
        {
            get
            {
                return Resources.FilterConditionLessThan;
            }
        }

        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            LessThanDateTimeCondition lessThanCondition = condition
                as LessThanDateTimeCondition;
            if (lessThanCondition != null)
            {
                // Unlike the equality editor, a relative value is copied as is, with no rewrite to
                // Today or Now.
                Value = lessThanCondition.Value;
                Level = lessThanCondition.Level;
                return true;
            }
            // A plain less-than condition over VariableDateTime supplies only its value, and Level
            // stays unchanged.
            ConditionEditorBase.LessThanFilteringCondition<VariableDateTime> dateTimeCondition = condition
                as ConditionEditorBase.LessThanFilteringCondition<VariableDateTime>;
            if (dateTimeCondition == null)
                return false;

            Value = dateTimeCondition.Value;
            return true;
        }
    }
}
