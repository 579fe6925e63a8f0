/*
 * Provides the "less than or equal" date filter for a date-time field; its greater-than
 * counterpart negates this expression. The editor copies Value and Level from an existing
 * condition. The nested condition turns Level into an expression tree that compares the whole
 * instant, only the time of day, or only a calendar part such as day of month, month or year.
 * Assigning a Date-content field switches Level to Day. Level is saved and restored through a
 * one-entry property manager beside the base condition's state.
 */
using System;
using System.Windows.Forms;
using System.IO;
using SysaVo.WinForms.Internal;
using Ex = SysaVo.WinForms.Data.Expressions;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
	internal class DateTimeLessThanEqualEditor :
		DateTimeConditionEditor<DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition>
	{
		public DateTimeLessThanEqualEditor()
		{
		}

		public override string DisplayString
		{
			get
			{
				return Resources.FilterConditionLessThanEqual;
			}
		}

		protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
		{
			// A date-time condition brings Level and Value. A plain DateTime condition brings only
			// Value and leaves Level as it is. Any other type returns false.
			LessThanEqualDateTimeCondition dateTimeCondition = condition as LessThanEqualDateTimeCondition;
			if (dateTimeCondition != null)
			{
				Level = dateTimeCondition.Level;
				Value = dateTimeCondition.Value;
				return true;
			}

			ConditionEditorBase.LessThanEqualFilteringCondition<DateTime> plainCondition =
				condition as ConditionEditorBase.LessThanEqualFilteringCondition<DateTime>;
			if (plainCondition == null)
				return false;

			Value = (Ex.VariableDateTime)plainCondition.Value;
			return true;
		}

		internal class LessThanEqualDateTimeCondition :
			ConditionEditorBase.LessThanEqualFilteringCondition<Ex.VariableDateTime>,
			IDateTimeFilteringCondition, IPropertyManagerContainer
		{
			private static readonly string[] PropertyNames = new string[]{
							"Level"
				};
			private static class PropertyIndex
			{
				public const int Level = 0;
			}

			public LessThanEqualDateTimeCondition()
				: base()
			{
			}

			public DateTimeLevel Level { get; set; }

			protected override Ex.IOperand<bool> TreeProtected
			{
				get
				{
					// Stays null when Level matches none of the cases below.
					Ex.IOperand<bool> tree = null;

					switch (Level)
					{
						case DateTimeLevel.Time:
							{
								// Only the time of day is compared, so with a value of 14:30 a
								// field at 09:00 on any date matches.
								tree = new Ex.DateTimeLessThanEqual(
									new Ex.TimeOfDate((DateTimeDataField)DataField),
									new Ex.TimeOfDate(Value.GetLeaf()));

								break;
							}
						case DateTimeLevel.ExactTime:
							{
								// The full instant is compared, so a value of 5 Mar 14:30 does not
								// match a field at 5 Mar 14:31.
								tree = new Ex.DateTimeLessThanEqual
								{
									LeftHandOperand = (Ex.DateTimeLeaf)FieldLeaf,
									RightHandOperand = Value.GetLeaf()
								};
								break;
							}
						// A fixed value is moved to the end of its day, e.g. 5 Mar 14:30 becomes
						// the last tick of 5 Mar; variable dates pass their leaf unchanged.
						case DateTimeLevel.Day:
							{
								tree = new Ex.DateTimeLessThanEqual
								{
									LeftHandOperand = (Ex.DateTimeLeaf)FieldLeaf,
									RightHandOperand = Value.DateType == Ex.VariableDateTimeLeaf.VariableDateType.Fixed
											? (Ex.IOperand<DateTime>)new Ex.DateTimeLeaf
											{
												Value = ((DateTime)this.Value).Date.AddDays(1).AddTicks(-1)
											}
											: Value.GetLeaf()
								};
								break;
							}
						case DateTimeLevel.DayOfMonth:
							{
								// Only the day number is compared: a value of 15 matches the 3rd
								// of any month and year, but not the 20th.
								tree = new Ex.NumericLessThanEqual
								{
									LeftHandOperand = new Ex.DateTimeDayOfMonth
									{
										Operand = (Ex.DateTimeLeaf)FieldLeaf
									},
									RightHandOperand = new Ex.NumericLeaf
									{
										Value = Value.Day
									}
								};
								break;
							}
						case DateTimeLevel.MonthOfYear:
							{
								// Only the month number is compared, so a value in March matches
								// January to March of every year.
								tree = new Ex.NumericLessThanEqual
								{
									LeftHandOperand = new Ex.DateTimeMonthOfYear
									{
										Operand = (Ex.DateTimeLeaf)FieldLeaf
									},
									RightHandOperand = new Ex.NumericLeaf
									{
										Value = Value.Month
									}
								};
								break;
							}
						// Month and year are tested separately and joined with And, or the year is
						// earlier: a value of March 2020 matches February 2019 and April 2019.
						case DateTimeLevel.MonthAndYear:
							{
								tree = new Ex.And
								{
									LeftHandOperand = new Ex.NumericLessThanEqual
										{
											LeftHandOperand = new Ex.DateTimeMonthOfYear
												{
													Operand = (Ex.DateTimeLeaf)FieldLeaf
												},
											RightHandOperand = new Ex.NumericLeaf
											{
												Value = Value.Month
											}
										},
									RightHandOperand = new Ex.NumericLessThanEqual
										{
											LeftHandOperand = new Ex.DateTimeYear
												{
													Operand = (Ex.DateTimeLeaf)FieldLeaf
												},
											RightHandOperand = new Ex.NumericLeaf
											{
												Value = Value.Year
											}
										}
								};
								tree = new Ex.Or
								{
									LeftHandOperand = tree,
									RightHandOperand = new Ex.NumericLessThan
										{
											LeftHandOperand = new Ex.DateTimeYear
												{
													Operand = (Ex.DateTimeLeaf)FieldLeaf
												},
											RightHandOperand = new Ex.NumericLeaf
											{
												Value = Value.Year
											}
										}
								};
								break;
							}
						case DateTimeLevel.Year:
							{
								// Only the year is compared; a value of 2020 matches every date in
								// 2020 and earlier.
								tree = new Ex.NumericLessThanEqual
								{
									LeftHandOperand = new Ex.DateTimeYear
									{
										Operand = (Ex.DateTimeLeaf)FieldLeaf
									},
									RightHandOperand = new Ex.NumericLeaf
									{
										Value = Value.Year
									}
								};
								break;
							}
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

			/// <summary>
			/// The setter stores the field in the base first, then casts it to DateTimeDataField,
			/// so the field must be of that type. For Date-only content, Level becomes Day,
			/// replacing any Level set before; to use another level, set Level after DataField.
			/// </summary>
			public override DataField DataField
			{
				get
				{
					return base.DataField;
				}

				set
				{
					base.DataField = value;
					DateTimeDataField dateTimeDataField = (DateTimeDataField)value;
					if (dateTimeDataField.ContentType == DateTimeDataField.DateTimeContent.Date)
					{
						Level = DateTimeLevel.Day;
					}
				}
			}

			private PropertyManager Properties = new PropertyManager(PropertyNames, new int[1]);
			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{ return null; }
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				// Own state is saved at (level, index) and the base's at level + 1, index 0.
				// RestorePropertyManagers reads in the same order and must stay matched with it.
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
				// Level follows the base and property-manager data; Load reads them back in this
				// order.
				writer.WriteEnum("Level", (ulong)Level, typeof(DateTimeLevel));
			}
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);
				// Properties must be loaded before ShouldSerialize is asked whether Level was
				// stored.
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
				// Only when old values are not kept and Level was not read; otherwise Level keeps its
				// value.
				if (shouldConvert && !loaded)
				{
					Level = DateTimeLevel.ExactTime;
				}
			}
		}
	}
}
