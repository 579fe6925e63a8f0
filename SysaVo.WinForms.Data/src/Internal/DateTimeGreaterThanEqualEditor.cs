/*
 * Provides the at-or-after date filter: the nested condition turns a field, a VariableDateTime
 * value and a DateTimeLevel into an expression tree whose shape depends on the level, and the
 * editor copies state from an existing condition into itself. Level can change from three places:
 * direct assignment, the DataField setter and Load, so the level in effect depends on the order of
 * those steps. One PropertyManager is shared by two persistence paths. ResolveNestedProperties and
 * RestorePropertyManagers write and read manager state by level and index, while Save and Load
 * write base data, then manager data, then Level. Each pair must keep the same order, or the
 * reader falls out of step with the stream.
 */
using System;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    /// <summary>
    /// Editor for the "at or after" date condition.
    /// </summary>
    internal class DateTimeGreaterThanEqualEditor : DateTimeConditionEditor<DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition>
    {
        /// <summary>
        /// At-or-after condition. Level picks which part of the date TreeProtected compares.
        /// </summary>
        internal class GreaterThanEqualDateTimeCondition : ConditionEditorBase.GreaterThanEqualFilteringCondition<VariableDateTime>, IDateTimeFilteringCondition
        {
            private static readonly string[] PropertyNames = 
            {
                "Level"
            };

            private static class PropertyIndex
            {
                /// <summary>
                /// Position of "Level" in PropertyNames, passed to Properties when Load asks
                /// whether Level was serialized.
                /// </summary>
                public const int Level = 0;
            }

            /// <summary>
            /// Builds the comparison tree for the current Level. A Level with no case here returns
            /// null.
            /// </summary>
            protected override IOperand<bool> TreeProtected
            {
                get
                {
                    IOperand<bool> tree = null;
                    // The numeric cases compare one number taken from the field against the same
                    // part of Value, cast to double. The other parts of Value play no role there.
                    switch (Level)
                    {
                        // Time of day only: a value of 09:00 matches 09:00 through 23:59 on any
                        // date.
                        case DateTimeLevel.Time:
                            // Both sides are reduced to time of day, so the dates are ignored.
                            // DataField must be a DateTimeDataField for this cast.
                            tree = new DateTimeGreaterThanEqual(new TimeOfDate((DateTimeDataField)DataField),
                                new TimeOfDate(Value.GetLeaf()));
                            break;
                        case DateTimeLevel.ExactTime:
                            // Compares the full date and time. With a value of 10 May 2020 09:00,
                            // 08:59 that day fails and 09:00 that day matches.
                            tree = new DateTimeGreaterThanEqual()
                            {
                                LeftHandOperand = (DateTimeLeaf)FieldLeaf,
                                RightHandOperand = Value.GetLeaf()
                            };
                            break;
                        // Builds the same full date-and-time comparison as ExactTime.
                        case DateTimeLevel.Day:
                            tree = new DateTimeGreaterThanEqual()
                            {
                                LeftHandOperand = (DateTimeLeaf)FieldLeaf,
                                RightHandOperand = Value.GetLeaf()
                            };
                            break;
                        // Day number only: a value on the 10th matches days 10 to 31 of every
                        // month.
                        case DateTimeLevel.DayOfMonth:
                            // Value.Day becomes a double to fit NumericLeaf. A value on the 31st
                            // matches only days that are the 31st.
                            tree = new NumericGreaterThanEqual()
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
                        // Month number only: a March value matches March to December of every
                        // year.
                        case DateTimeLevel.MonthOfYear:
                            tree = new NumericGreaterThanEqual()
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
                        // Month and year are each compared on their own and both must hold, or the
                        // year is later: with a value of March 2020, February 2021 matches.
                        case DateTimeLevel.MonthAndYear:
                            tree = new And()
                            {
                                LeftHandOperand = new NumericGreaterThanEqual()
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
                                RightHandOperand = new NumericGreaterThanEqual()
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
                            // The And alone misses later years with a smaller month, so it is
                            // wrapped in an Or with Year greater than the value's year. With March
                            // 2020: April 2020 passes the And, February 2021 fails the And but
                            // passes the Or, and February 2020 fails both.
                            tree = new Or()
                            {
                                LeftHandOperand = tree,
                                RightHandOperand = new NumericGreaterThan()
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
                        // Year only: a value in 2020 matches 2020 and every later year.
                        case DateTimeLevel.Year:
                            tree = new NumericGreaterThanEqual()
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
                    // Returns false, so this condition never offers child leaves.
                    return false;
                }
            }

            /// <summary>
            /// A field holding only dates forces Level to Day. Assigning DataField after Level
            /// overwrites the chosen Level.
            /// </summary>
            public override DataField DataField
            {
                get
                {
                    return base.DataField;
                }
                set
                {
                    // The base setter runs first, so the base already holds the new field before
                    // Level is adjusted.
                    base.DataField = value;
                    // The value must be a DateTimeDataField. Any other DataField type throws
                    // InvalidCastException here.
                    DateTimeDataField dataField = (DateTimeDataField)value;
                    // Only the Date content type changes Level. For any other content, Level keeps
                    // its current value.
                    if (dataField.ContentType == DateTimeDataField.DateTimeContent.Date)
                    {
                        Level = DateTimeLevel.Day;
                    }
                }
            }

            /// <summary>
            /// Setting Level does not touch Properties, so this setter leaves its set and dirty
            /// flags unchanged.
            /// </summary>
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
            /// Own state is saved at the given level before the base saves one level deeper at
            /// index 0. RestorePropertyManagers depends on this order.
            /// </summary>
            protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Own state goes at the caller's level and index. The base is told level + 1 and
                // index 0, so its data sits one level below.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                // The non-short-circuit | evaluates both sides. The result is true when either the
                // base or this condition's own properties report set, and the same holds for
                // dirty.
                isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
                isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
            }

            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                // Reads with the same level and index as ResolveNestedProperties wrote them, own
                // state first and then the base. A change to either method must be made in both.
                Properties.RestoreFromState(savedPropertyManagers, level, index);
                base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            }

            protected override void ResetDirty()
            {
                // The base is cleared first and then this condition's own properties, so a clean
                // condition has no dirty part left in either.
                base.ResetDirty();
                Properties.ResetDirty();
            }

            protected override void MakeSetDirty()
            {
                // Marks the base and then the own properties, so both parts report as set and
                // dirty together.
                base.MakeSetDirty();
                Properties.MakeSetDirty();
            }

            /// <summary>
            /// Level is written last, matching the read order in Load.
            /// </summary>
            protected override void Save(WinForms.Internal.IPersistWriter writer)
            {
                base.Save(writer);

                Properties.Save(writer);
                // Level is stored under the name "Level" as its numeric value widened to ulong,
                // tagged with the enum type. Load reads it back with the same name and type.
                writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
            }

            protected override void Load(WinForms.Internal.IPersistReader reader)
            {
                base.Load(reader);

                // Manager data is read before Level, matching the order Save wrote it in.
                Properties.Load(reader);
                // With the default style (bit 0 clear), a stream with no Level restores ExactTime.
                bool isDefaultStyle = ((int)((WinForms.Internal.IPersistBase)reader).Style & 1) == 0;
                bool isLevelSet = false;
                // Level is read only when Properties reports it serialized for this reader.
                // Otherwise isLevelSet stays false.
                if (Properties.ShouldSerialize(reader, PropertyIndex.Level))
                {
                    DateTimeLevel newLevel = (DateTimeLevel)reader.ReadEnum("Level",
                        typeof(DateTimeLevel), out isLevelSet);
                    // A read that reports no value leaves Level as it was.
                    if (isLevelSet)
                        Level = newLevel;
                }

                // With a non-default style and no Level read, Level keeps whatever value it held
                // before this step.
                if (isDefaultStyle && !isLevelSet)
                    Level = DateTimeLevel.ExactTime;
            }

            /// <summary>
            /// The int array has one element, the same count as the names in PropertyNames.
            /// </summary>
            private WinForms.Internal.PropertyManager Properties = new WinForms.Internal.PropertyManager(
                PropertyNames, new int[1]);
        }

        public override string DisplayString
        {
            get
            {
                // Resource text that names this operator to the user.
                return Resources.FilterConditionGreaterThanEqual;
            }
        }

        /// <summary>
        /// An at-or-after date condition supplies value and level. Other at-or-after conditions
        /// over DateTime supply only the value, and Level is kept.
        /// </summary>
        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            // A matched condition replaces both Value and Level on the editor and returns true.
            if (condition is GreaterThanEqualDateTimeCondition)
            {
                GreaterThanEqualDateTimeCondition greaterThanEqual = condition as GreaterThanEqualDateTimeCondition;
                Value = greaterThanEqual.Value;
                Level = greaterThanEqual.Level;
                return true;
            }
            // Otherwise only an at-or-after condition over DateTime is accepted. Anything else
            // returns false and leaves Value and Level untouched.
            ConditionEditorBase.GreaterThanEqualFilteringCondition<DateTime> dateTimeCondition = condition
                as ConditionEditorBase.GreaterThanEqualFilteringCondition<DateTime>;
            if (dateTimeCondition == null)
                return false;

            Value = dateTimeCondition.Value;
            return true;
        }
    }
}
