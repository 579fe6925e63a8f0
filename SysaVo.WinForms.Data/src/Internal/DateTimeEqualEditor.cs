/*
 * Edits an equality filter on a date-time field: the nested condition turns a stored value and a
 * comparison level into an expression tree. The level picks how much of the date-time is compared:
 * the time of day, the exact instant, the calendar day, or the day, month or year parts as
 * numbers. The level is kept in its own property manager next to the base condition's state. Save,
 * restore, dirty tracking and persistence each handle that manager and also call the base.
 * SetConditionProtected copies the level and value out of an existing condition, and the not-equal
 * condition builds its tree by negating this one.
 */
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    internal class DateTimeEqualEditor : DateTimeConditionEditor<DateTimeEqualEditor.EqualDateTimeCondition>
    {
        /// <summary>
        /// Adds a Level to the generic equality condition, and TreeProtected branches on it. Level
        /// can also change as a side effect of assigning DataField.
        /// </summary>
        internal class EqualDateTimeCondition : ConditionEditorBase.EqualFilteringCondition<VariableDateTime>, IDateTimeFilteringCondition
        {
            /// <summary>
            /// Each name here needs a matching constant in PropertyIndex and a slot in the array
            /// passed to the PropertyManager constructor below, so the three must change together.
            /// </summary>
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
                    IOperand<bool> tree = null;
                    // Levels not listed in this switch leave tree null, and null is what the
                    // getter returns.
                    switch (Level)
                    {
                        case DateTimeLevel.Time:
                            // Wraps both sides in TimeOfDate, so only the time part is compared
                            // and the dates may differ.
                            tree = new DateTimeEqual(new TimeOfDate((DateTimeDataField)DataField), 
                                new TimeOfDate(Value.GetLeaf()));
                            break;
                        // ExactTime compares the field leaf and the value leaf as whole date-times
                        // with no truncation.
                        case DateTimeLevel.ExactTime:
                            tree = new DateTimeEqual()
                            {
                                LeftHandOperand = (DateTimeLeaf)FieldLeaf,
                                RightHandOperand = Value.GetLeaf()
                            };
                            break;
                        // DateTimeSameDay compares whole calendar days, so two values on the same
                        // day at different hours match.
                        case DateTimeLevel.Day:
                            tree = new DateTimeSameDay()
                            {
                                LeftHandOperand = (DateTimeLeaf)FieldLeaf,
                                RightHandOperand = Value.GetLeaf()
                            };
                            break;
                        case DateTimeLevel.DayOfMonth:
                            // Compares only the day number as a double: a value whose Day is 15
                            // matches any field value on the 15th of any month and year.
                            tree = new NumericEqual()
                            {
                                LeftHandOperand = new DateTimeDayOfMonth()
                                {
                                    Operand = (DateTimeLeaf)FieldLeaf
                                },
                                RightHandOperand = new NumericLeaf()
                                {
                                    Value = (double)Value.Day
                                }
                            };
                            break;
                        case DateTimeLevel.MonthOfYear:
                            // Matches the month number in any year, for example every row in month
                            // 3 across all years.
                            tree = new NumericEqual()
                            {
                                LeftHandOperand = new DateTimeMonthOfYear()
                                {
                                    Operand = (DateTimeLeaf)FieldLeaf
                                },
                                RightHandOperand = new NumericLeaf()
                                {
                                    Value = (double)Value.Month
                                }
                            };
                            break;
                        case DateTimeLevel.MonthAndYear:
                            // Needs both the month and the year to match, so month 3 of one year
                            // does not match month 3 of the next year.
                            tree = new And()
                            {
                                LeftHandOperand = new NumericEqual()
                                {
                                    LeftHandOperand = new DateTimeMonthOfYear()
                                    {
                                        Operand = (DateTimeLeaf)FieldLeaf
                                    },
                                    RightHandOperand = new NumericLeaf()
                                    {
                                        Value = (double)Value.Month
                                    }
                                },
                                RightHandOperand = new NumericEqual()
                                {
                                    LeftHandOperand = new DateTimeYear()
                                    {
                                        Operand = (DateTimeLeaf)FieldLeaf
                                    },
                                    RightHandOperand = new NumericLeaf()
                                    {
                                        Value = (double)Value.Year
                                    }
                                }
                            };
                            break;
                        case DateTimeLevel.Year:
                            // Matches on the year number alone, ignoring month, day and time.
                            tree = new NumericEqual()
                            {
                                LeftHandOperand = new DateTimeYear()
                                {
                                    Operand = (DateTimeLeaf)FieldLeaf
                                },
                                RightHandOperand = new NumericLeaf()
                                {
                                    Value = (double)Value.Year
                                }
                            };
                            break;
                    }

                    return tree;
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
                    // The cast throws InvalidCastException unless the field is a
                    // DateTimeDataField, so this condition accepts only date-time fields.
                    DateTimeDataField dataField = (DateTimeDataField)value;
                    // A date-only field holds no time part, so Level is forced to Day; other
                    // content types leave Level unchanged.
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

            /// <summary>
            /// Writes this condition's own manager at the given level and index, then lets the base
            /// write its state one level deeper at index 0. Both set and dirty flags are ORed, so
            /// either side being set or dirty is reported.
            /// </summary>
            protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, 
                int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
                isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
            }

            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, 
                bool reverseOperations)
            {
                // Reads in the same order that ResolveNestedProperties wrote: this manager at
                // level, then the base at level + 1. Changing the order on one side alone would
                // misalign the stream.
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
                // Level is written after the manager's data; Load reads it back in the same
                // sequence.
                writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
            }

            protected override void Load(WinForms.Internal.IPersistReader reader)
            {
                base.Load(reader);

                Properties.Load(reader);
                // Bit 0 of the reader's Style is clear in the default style, and only then does a
                // missing Level fall back to ExactTime.
                bool isDefaultStyle = ((int)((WinForms.Internal.IPersistBase)reader).Style & 1) == 0;
                bool isLevelSet = false;
                // Level is read only when the manager reports it as serialized, and it is assigned
                // only when ReadEnum reports a value through isLevelSet.
                if (Properties.ShouldSerialize(reader, PropertyIndex.Level))
                {
                    DateTimeLevel newLevel = (DateTimeLevel)reader.ReadEnum("Level",
                        typeof(DateTimeLevel), out isLevelSet);
                    if (isLevelSet)
                        Level = newLevel;
                }

                // With default style and no stored Level, the level becomes ExactTime. With any
                // other style, Level keeps the value it had before Load, which may be Day if
                // DataField was already assigned to a date-only field.
                if (isDefaultStyle && !isLevelSet)
                    Level = DateTimeLevel.ExactTime;
            }

            /// <summary>
            /// Holds the set and dirty state for the names in PropertyNames. The one-element array
            /// matches the single Level entry.
            /// </summary>
            private WinForms.Internal.PropertyManager Properties = new WinForms.Internal.PropertyManager(
                PropertyNames, new int[1]);
        }

        public override string DisplayString
        {
            get
            {
                return Resources.FilterConditionEqual;
            }
        }

        /// <summary>
        /// Returns false only when the condition is not an equality condition over
        /// VariableDateTime; both handled branches return true.
        /// </summary>
        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            EqualDateTimeCondition equalCondition = condition
                as EqualDateTimeCondition;
            if (equalCondition != null)
            {
                Level = equalCondition.Level;
                VariableDateTime dateTime = equalCondition.Value;
                // A value that is not Fixed is rewritten to Today when the level is Day and to Now
                // otherwise, so a relative date matches the chosen level.
                if (dateTime.DateType != VariableDateTimeLeaf.VariableDateType.Fixed)
                {
                    dateTime.DateType = Level == DateTimeLevel.Day ? 
                        VariableDateTimeLeaf.VariableDateType.Today :
                        VariableDateTimeLeaf.VariableDateType.Now;
                }
                Value = dateTime;
            }
            else
            {
                // Any other equality condition over VariableDateTime supplies only its value.
                // Level keeps its current setting in this case.
                ConditionEditorBase.EqualFilteringCondition<VariableDateTime> contentCondition = condition
                    as ConditionEditorBase.EqualFilteringCondition<VariableDateTime>;
                if (contentCondition == null)
                    return false;

                Value = contentCondition.Value;
            }
            return true;
        }
    }
}
