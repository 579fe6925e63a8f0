/*
 * Turns a boolean expression tree into per-field filter conditions in a FilterConditionCollection,
 * and returns false when the tree has a shape it cannot express. Parse splits the tree into AND-ed
 * conjuncts. Each single-field conjunct becomes a mandatory condition, and at most one OR group is
 * accepted, whose branches become optional conditions. AddCondition converts each comparison
 * through GetConditionFromTree, which sends DateTime fields to date-specific builders and other
 * fields to generic comparison or string conditions. Conditions are then appended per field to the
 * result, and on DateTime fields the single-index weekday and week-of-month conditions are merged
 * into one condition per kind.
 */
using System;
using System.Collections.Generic;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Internal;
using DateTimeDataField = SysaVo.WinForms.Data.DateTimeDataField;

namespace SysaVo.WinForms.Data.Internal
{

    /// <summary>
    /// Stateless; every method works only on its arguments and the dictionaries passed between
    /// them.
    /// </summary>
    internal static class FilterTreeParser
    {
        /// <summary>
        /// Returns true with result untouched when there is nothing to parse. Every false return
        /// happens before result is written, so a failed parse leaves result unchanged. The
        /// accepted shape is (c1 AND c2 AND ... AND (o1 OR o2 ...)): each ci refers to exactly one
        /// field, and only one conjunct may be an OR group.
        /// </summary>
        public static bool Parse(IOperand<bool> tree, IIndexableEnumerable<DataField> fields, ref FilterConditionCollection result)
        {
            if ((tree == null) || (fields == null) || (fields.Count == 0)){
                return true;
            }

            // Top-level AND operands. A tree without an And yields a collection holding the tree
            // itself as its one candidate.
            BoolOperandCollection mandatoryCandidates = BoolOperandsUtils.Split<And>(tree);
            bool hadOrConditions = false;
            // Per-field lists of OR-branch conditions, which are added to the result with
            // Mandatory false.
            Dictionary<DataField, TreeFieldFilteringConditionContainerList> optionalByField = new Dictionary<DataField, TreeFieldFilteringConditionContainerList>(); 
            Dictionary<DataField, TreeFieldFilteringConditionContainerList> mandatoryByField = new Dictionary<DataField, TreeFieldFilteringConditionContainerList>();
            
            // Mandatory conjuncts are grouped by field first and converted after the loop, so an
            // unsupported OR group fails the parse before any mandatory condition is built.
            Dictionary<DataField, BoolOperandCollection> mandatoryCandidatesByDataField = new Dictionary<DataField, BoolOperandCollection>();

            for (int i = 0; i < mandatoryCandidates.Count; i++)
            {
                IOperand<bool> operand = mandatoryCandidates[i];

                // A null conjunct cannot be mapped to a field, so the whole parse fails.
                if (operand == null){
                    return false;
                }

                BoolOperandCollection ors = BoolOperandsUtils.Split<Or>(operand);

                // One element means the conjunct has no top-level Or, so it is a plain condition
                // that must name exactly one field. For example, price > 5 is accepted, while
                // price > cost names two fields and is rejected.
                if (ors.Count == 1)
                {
                    IList<DataField> fs = operand.GetDataFields();
                    if (fs.Count != 1)
                        return false;
                    AddToDictionary(mandatoryCandidatesByDataField, fs[0], operand);
                }
                else
                {
                	// A second OR group is rejected because the result can hold only one set of
                	// optional conditions. The hadOrConditions check comes first, so
                	// ProcessOrTokens is not even attempted for it.
                	if (hadOrConditions || !ProcessOrTokens(optionalByField, ors))
                        return false;

                    hadOrConditions = true;
                }
            }

            // Each mandatory conjunct is added with negative false. Any Not it carries is detected
            // later inside AddCondition.
            foreach (BoolOperandCollection mandatoryCond in mandatoryCandidatesByDataField.Values)
            {
                foreach (IOperand<bool> finalCond in mandatoryCond)
                {
                    if (!AddCondition(finalCond, mandatoryByField, true, false))
                        return false;
                }
            }
            // Optional conditions are appended before mandatory ones. Because each
            // AddConditionsToResult call merges date conditions only where Mandatory matches its
            // flag, optional and mandatory weekday sets stay separate.
            AddConditionsToResult(result, optionalByField, false);
            AddConditionsToResult(result, mandatoryByField, true);
            return true;
        }

        /// <summary>
        /// Converts each OR branch into an optional condition. Any branch that cannot be converted
        /// fails the whole group.
        /// </summary>
        private static bool ProcessOrTokens(Dictionary<DataField, TreeFieldFilteringConditionContainerList> optionalByField, BoolOperandCollection ors)
        {
            for (int i1 = 0; i1 < ors.Count; i1++)
            {
                IOperand<bool> singleOr = ors[i1];
                bool isNegative = false;

                // Peels one outer Not here and passes it as the negative flag. AddCondition then
                // XORs it with any further Not it removes, so a doubly negated branch ends up
                // positive.
                if (singleOr is Not)
                {
                    isNegative = true;
                    singleOr = ((Not)singleOr).Operand;
                }

                if (!AddCondition(singleOr, optionalByField, false, isNegative)){
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// For each field, result[field] supplies the FieldFiltering that the conditions are
        /// appended to. Filtering on that field is switched on even when its list ends up holding a
        /// single merged condition.
        /// </summary>
        private static void AddConditionsToResult(FilterConditionCollection result, Dictionary<DataField, TreeFieldFilteringConditionContainerList> conditions, bool mandatory)
        {
            foreach(KeyValuePair<DataField, TreeFieldFilteringConditionContainerList> kvp in conditions)
            {
                FieldFiltering ff = result[kvp.Key];
                ff.FilterOn = true;
                ff.Conditions.AddRange(kvp.Value);

                // Only DateTime fields can carry weekday and week-of-month conditions, so only
                // they need merging.
                if (kvp.Key is DateTimeDataField)
                    MergeMultipleValueConditions(ff, mandatory, kvp.Key);
            }
        }

        /// <summary>
        /// Collapses every weekday, week-of-month and negated variant whose Mandatory equals the
        /// flag into one condition per kind. For example, dayOfWeek = 1 OR dayOfWeek = 3 arrives as
        /// two DayOfWeekConditions and leaves as one with indexes 1 and 3 set.
        /// </summary>
        private static void MergeMultipleValueConditions(FieldFiltering filtering, bool mandatory, DataField field)
        {
            // The four accumulators get the same Mandatory flag as the conditions they replace, so
            // a later call with the other flag skips them.
            DateTimeWeekOfMonthEditor.WeekOfMonthCondition weekOfMonthCondition = new DateTimeWeekOfMonthEditor.WeekOfMonthCondition(field);
            weekOfMonthCondition.Mandatory = mandatory;
            DateTimeDayOfWeekEditor.DayOfWeekCondition dayOfWeekCondition = new DateTimeDayOfWeekEditor.DayOfWeekCondition(field);
            dayOfWeekCondition.Mandatory = mandatory;
            
            DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition notWeekOfMonthCondition = new DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition(field);
            notWeekOfMonthCondition.Mandatory = mandatory;
            DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition notDayOfWeekCondition = new DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition(field);
            notDayOfWeekCondition.Mandatory = mandatory;

            bool weekOfMonthChanged = false;
            bool dayOfWeekChanged = false;
            bool notWeekOfMonthChanged = false;
            bool notDayOfWeekChanged = false;

            // Iterates over a snapshot because matching containers are removed from
            // filtering.Conditions inside the loop.
            List<TreeFieldFilteringConditionContainer> conditions = new List<TreeFieldFilteringConditionContainer>(filtering.Conditions);
            foreach (TreeFieldFilteringConditionContainer cont in conditions)
            {
                // Conditions of the other mandatory kind are left in place for the other
                // AddConditionsToResult call.
                if (cont.Condition.Mandatory == mandatory)
                {
                    if (cont.Condition is DateTimeWeekOfMonthEditor.WeekOfMonthCondition)
                    {
                        // Each matching condition contributes Accepted[0]. The conditions built by
                        // BuildComplexDateTimeCondition set one index each.
                        int index = ((DateTimeWeekOfMonthEditor.WeekOfMonthCondition)cont.Condition).Accepted[0];
                        weekOfMonthCondition[index] = true;

                        filtering.Conditions.Remove(cont);
                        weekOfMonthChanged = true;
                    }
                    else if (cont.Condition is DateTimeDayOfWeekEditor.DayOfWeekCondition)
                    {
                        int index = ((DateTimeDayOfWeekEditor.DayOfWeekCondition)cont.Condition).Accepted[0];
                        dayOfWeekCondition[index] = true;

                        filtering.Conditions.Remove(cont);
                        dayOfWeekChanged = true;
                    }
                    else if (cont.Condition is DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition)
                    {
                        int index = ((DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition)cont.Condition).Accepted[0];
                        notWeekOfMonthCondition[index] = true;

                        filtering.Conditions.Remove(cont);
                        notWeekOfMonthChanged = true;
                    }
                    else if (cont.Condition is DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition)
                    {
                        int index = ((DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition)cont.Condition).Accepted[0];
                        notDayOfWeekCondition[index] = true;

                        filtering.Conditions.Remove(cont);
                        notDayOfWeekChanged = true;
                    }
                }
            }
            // An accumulator is appended only if at least one condition was folded into it, so
            // kinds that were never used add no empty conditions.
            if (weekOfMonthChanged)
                filtering.Conditions.Add(weekOfMonthCondition);
            if (dayOfWeekChanged)
                filtering.Conditions.Add(dayOfWeekCondition);
            if (notWeekOfMonthChanged)
                filtering.Conditions.Add(notWeekOfMonthCondition);
            if (notDayOfWeekChanged)
                filtering.Conditions.Add(notDayOfWeekCondition);
        }

        /// <summary>
        /// Converts one single-field comparison into a condition, stamps its Mandatory flag, and
        /// appends it to the field's list. It returns false for null input, for input that touches
        /// zero or several fields, and for any shape GetConditionFromTree rejects.
        /// </summary>
        private static bool AddCondition(IOperand<bool> tree, Dictionary<DataField, TreeFieldFilteringConditionContainerList> conditions, bool mandatory, bool negative)
        {
            if (tree == null) return false;
            IList<DataField> fs = tree.GetDataFields();
            if (fs.Count != 1) return false;
            DataField field = fs[0];
            
            bool not;
            // RemoveNot strips Not wrappers and reports the net negation in not. XOR combines that
            // with the caller's flag, so negative true and not true give a positive condition.
            tree = BoolOperandsUtils.RemoveNot(tree, out not);
            negative ^= not;

            // The tree as IBinaryOperation is null when what remains is not a binary operation,
            // and GetConditionFromTree then returns null.
            ITreeFieldFilteringCondition condition = GetConditionFromTree(tree as IBinaryOperation, field, negative);
            
            if (condition == null) return false;
            condition.Mandatory = mandatory;

            // Each condition gets its own container. Repeated conditions on the same field are
            // appended, not deduplicated.
            AddToDictionary(conditions, field, new TreeFieldFilteringConditionContainer { Condition = condition });
            return true;

        }

        /// <summary>
        /// Get-or-create append. The first item for a key creates a new TValue list, and later
        /// items for that key are appended in order.
        /// </summary>
        private static void AddToDictionary<TKey, TValue, TItem>(Dictionary<TKey, TValue> dictionary, TKey key, TItem value) where TValue: List<TItem>, new() 
        {
            TValue list;
            if (!dictionary.TryGetValue(key, out list))
            {
                list = new TValue();
                dictionary.Add(key, list); 
            }

            list.Add(value);
        }

        /// <summary>
        /// Chooses between the date-specific path and the generic path. On the generic path both
        /// sides must be leaves, and the constant is whichever leaf has no DataField, left side
        /// first. For example, 5 &lt; price and price &gt; 5 both yield the value 5, while price =
        /// cost has two field leaves and yields null.
        /// </summary>
        private static ITreeFieldFilteringCondition GetConditionFromTree(IBinaryOperation binaryOperation, DataField field, bool negative)
        {
            if (binaryOperation == null)
                return null;

            // DateTime fields are handed off before the leaf check because their sides may be
            // unary date-part operations rather than leaves.
            DateTimeDataField dtdf = field as DateTimeDataField;
            if (dtdf != null)
                return GetDateTimeConditionFromTree(binaryOperation, dtdf, negative);

            ILeafOperand leaf1 = binaryOperation.LeftHandOperand as ILeafOperand;
            ILeafOperand leaf2 = binaryOperation.RightHandOperand as ILeafOperand;
            if (leaf1 == null || leaf2 == null)
                return null;

            // A null constant is rejected below, so comparisons against null produce no condition.
            object value;
            if (leaf1.DataField == null) value = leaf1.Value;
            else if (leaf2.DataField == null) value = leaf2.Value;
            else return null;

            if (value == null)
                return null;

            return BuildCondition(binaryOperation, field, negative, value);
        }

        /// <summary>
        /// Maps the operation ID and the negation flag to a closed generic condition type. A
        /// negated comparison is replaced by its complement: NOT (a &lt; b) becomes a &gt;= b, and
        /// NOT (a &gt; b) becomes a &lt;= b.
        /// </summary>
        private static ITreeFieldFilteringCondition BuildCondition(IBinaryOperation binaryOperation, DataField field, bool negative, object value)
        {
            Type conditionType = null;
            string operationId = binaryOperation.ID;

            switch (operationId)
                                     {
                                         case "equal":
                                         case "notEqual":
                                             // Traces: equal with negative false gives false ==
                                             // true, which is false, so Equal. equal with negative
                                             // true gives NotEqual. notEqual with negative false
                                             // gives true, so NotEqual. notEqual with negative
                                             // true gives Equal.
                                             conditionType = (negative == (operationId == "equal")) ? typeof(ConditionEditorBase.NotEqualFilteringCondition<>) : typeof(ConditionEditorBase.EqualFilteringCondition<>);
                                             break;
                                         case "lessThan":
                                         case "greaterThanEqual":
                                             // Traces: lessThan with negative false gives false !=
                                             // false, which is false, so LessThan. lessThan with
                                             // negative true gives true != false, which is true,
                                             // so GreaterThanEqual.
                                             conditionType = (negative != (operationId == "greaterThanEqual")) ? typeof(ConditionEditorBase.GreaterThanEqualFilteringCondition<>) : typeof(ConditionEditorBase.LessThanFilteringCondition<>);
                                             break;
                                         case "greaterThan":
                                         case "lessThanEqual":
                                             // Traces: greaterThan with negative false gives
                                             // GreaterThan. greaterThan with negative true gives
                                             // LessThanEqual. lessThanEqual with negative false
                                             // gives LessThanEqual.
                                             conditionType = (negative != (operationId == "lessThanEqual")) ? typeof(ConditionEditorBase.LessThanEqualFilteringCondition<>) : typeof(ConditionEditorBase.GreaterThanFilteringCondition<>);
                                             break;
                                         // Every other ID is tried as a string operation, which
                                         // returns null for IDs it does not know.
                                         default:
                                             return GetStringCondition(operationId, field, value, negative);
                                     }

            Type outputType = binaryOperation.InputType;

            // The runtime type of the constant must match the operation's input type exactly, with
            // no widening. A boxed int 5 against a double input therefore yields null instead of a
            // condition.
            if (value.GetType() != outputType)
                return null;

            // The condition type is closed over the input type, and its constructor is called with
            // the field and the constant in that order.
            Type genericTypeDefinition = conditionType.MakeGenericType(outputType);
            TreeFieldFilteringCondition cond = (TreeFieldFilteringCondition)Activator.CreateInstance(genericTypeDefinition,
                                                            field, value);
            return cond;
        }

        /// <summary>
        /// Handles contains, startsWith and endsWith, choosing the Not variant when negative is
        /// set. The value is cast to string, so a non-string constant makes the cast throw
        /// InvalidCastException. Any other ID returns null.
        /// </summary>
        private static ITreeFieldFilteringCondition GetStringCondition(string operationID, DataField field, object value, bool negative)
        {
            switch (operationID)
            {
                case "contains":
                    return (negative) ? (ITreeFieldFilteringCondition)new StringNotContainsEditor.NotContainsCondition {DataField = field, Value = (string) value} : new StringContainsEditor.ContainsCondition {DataField = field, Value = (string) value};
                case "startsWith":
                    return (negative) ? (ITreeFieldFilteringCondition)new StringNotStartsWithEditor.NotStartsWithCondition {DataField = field, Value = (string) value} : new StringStartsWithEditor.StartsWithCondition {DataField = field, Value = (string) value};
                case "endsWith":
                    return (negative) ? (ITreeFieldFilteringCondition)new StringNotEndsWithEditor.NotEndsWithCondition {DataField = field, Value = (string) value} : new StringEndsWithEditor.EndsWithCondition {DataField = field, Value = (string) value};
            }

            return null;
        }

        /// <summary>
        /// Handles DateTime comparisons where both sides are leaves, for example field &gt;
        /// someDate or field sameDay relativeDate. The constant may be a fixed DateTime or a
        /// VariableDateTime built from a relative-date leaf.
        /// </summary>
        private static ITreeFieldFilteringCondition GetSimpleDateTimeConditionFromTree(IBinaryOperation operation, DateTimeDataField field, bool negative)
        {
            ILeafOperand leaf1 = operation.LeftHandOperand as ILeafOperand;
            ILeafOperand leaf2 = operation.RightHandOperand as ILeafOperand;

            if (leaf1 == null || leaf2 == null)
                return null;

            // Returns null when neither leaf, or both leaves, carry a data field.
            object fromValueCondition = GetValueFromComparison(operation);
            if (fromValueCondition == null)
                return null;

            VariableDateTime valueToSearch;
            // A plain DateTime is cast and then converted to VariableDateTime, so both kinds of
            // constant reach the builders as the same type. Any other boxed type makes the
            // DateTime cast throw InvalidCastException.
            if (fromValueCondition is VariableDateTime)
                valueToSearch = (VariableDateTime) fromValueCondition;
            else
                valueToSearch = (DateTime)fromValueCondition;

            // sameDay compares at day granularity. The result is a plain (not-)equal condition
            // with Level set to Day, rather than a separate condition type.
            if (operation.ID == "sameDay")
            {
                // further level is day, i.e. need similar day
                IDateTimeFilteringCondition condition = null;
                if (negative)
                    condition = new DateTimeNotEqualEditor.NotEqualDateTimeCondition { DataField = field };
                else
                    condition = new DateTimeEqualEditor.EqualDateTimeCondition { DataField = field };

                condition.Value = valueToSearch;
                condition.Level = DateTimeLevel.Day;
                return condition;
            }

            // No Level is assigned on this path, so the condition keeps whatever Level its
            // constructor sets.
            return BuildSimpleDateTimeCondition(operation, field, negative, valueToSearch);
        }

        /// <summary>
        /// Same complement mapping as BuildCondition, but with the DateTime condition classes, and
        /// any unknown ID yields null.
        /// </summary>
        private static ITreeFieldFilteringCondition BuildSimpleDateTimeCondition(IBinaryOperation operation, DateTimeDataField field, bool negative, VariableDateTime dateTimeValue)
        {
            TypedTreeFieldFilteringCondition<VariableDateTime> cond;

            switch (operation.ID)
            {
                case "equal":
                case "notEqual":
                    // equal with negative false gives false == true, which is false, so Equal.
                    // notEqual with negative true gives true == false, which is false, so Equal as
                    // well.
                    cond = negative == (operation.ID == "equal") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeNotEqualEditor.NotEqualDateTimeCondition() : new DateTimeEqualEditor.EqualDateTimeCondition();
                    break;
                case "greaterThan":
                case "lessThanEqual":
                    // greaterThan with negative false gives false != true, which is true, so
                    // GreaterThan. With negative true it gives LessThanEqual. lessThanEqual with
                    // negative false gives false != false, which is false, so LessThanEqual.
                    cond = negative != (operation.ID == "greaterThan") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeGreaterThanEditor.GreaterThanDateTimeCondition() : new DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition();
                    break;
                case "lessThan":
                case "greaterThanEqual":
                    // lessThan with negative false gives LessThan. lessThan with negative true
                    // gives GreaterThanEqual, because NOT (a < b) is a >= b.
                    cond = negative != (operation.ID == "lessThan") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeLessThanEditor.LessThanDateTimeCondition() : new DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition();
                    break;
                default:
                    return null;
            }

            // The field and value are assigned after construction because these DateTime
            // conditions are created with parameterless constructors.
            cond.DataField = field;
            cond.Value = dateTimeValue;

            return cond;
        }

        /// <summary>
        /// Works out which side holds a UnaryOperation&lt;double, DateTime&gt; and takes the
        /// operation ID from it. With no unary on either side, it falls back to the leaf-only date
        /// path.
        /// </summary>
        private static ITreeFieldFilteringCondition GetDateTimeConditionFromTree(IBinaryOperation operand, DateTimeDataField field, bool negative)
        {
            if (field == null)
                return null;

            IOperand leftOperand = operand.LeftHandOperand;
            IOperand rightOperand = operand.RightHandOperand;

            // The as casts return null for any operand of another type, so the null checks below
            // determine which of three shapes applies.
            UnaryOperation<double, DateTime> un1 = leftOperand as UnaryOperation<double, DateTime>;
            UnaryOperation<double, DateTime> un2 = rightOperand as UnaryOperation<double, DateTime>;

            string operationId = string.Empty;
            ILeafOperand leaf = null;
            // With exactly one unary side, the other side must be a leaf constant, for example
            // yearOfDate(field) = 2020.
            if (un1 == null || un2 == null)
            {
                if (un1 != null)
                {
                    leaf = rightOperand as ILeafOperand;
                    operationId = un1.ID;
                } 
                else if (un2 != null)
                {
                    leaf = leftOperand as ILeafOperand;
                    operationId = un2.ID;
                } 
                else
                {
                    return GetSimpleDateTimeConditionFromTree(operand, field, negative);
                }
            }
            else
            {
                // With unary operations on both sides, they must be the same date part, as in
                // monthOfYear(field) = monthOfYear(someDate). The constant is then the inner
                // operand of whichever side does not contain the field.
                if (un1.ID != un2.ID)
                    return null;

                operationId = un1.ID;
                // If neither side contains the field, the else branch takes the left operand as
                // the constant.
                if (un1.ContainsDataField(field))
                {
                    leaf = un2.Operand as ILeafOperand;
                } else
                {
                    leaf = un1.Operand as ILeafOperand;
                }
            }

            if (leaf == null)
                return null;

            return BuildComplexDateTimeCondition(operand, field, negative, operationId, leaf);
        }

        /// <summary>
        /// Normalises the constant to either an integer part i or a date dtVal, then switches on
        /// the date-part ID. Weekday and week-of-month parts return their own index-set conditions.
        /// Year, month and day parts become ordinary comparisons with a Level attached.
        /// </summary>
        private static ITreeFieldFilteringCondition BuildComplexDateTimeCondition(IBinaryOperation operand, DateTimeDataField field, bool negative, string operationId, ILeafOperand leaf)
        {
            DateTimeLevel level = DateTimeLevel.ExactTime;
            int i = 0;
            VariableDateTime? dtVal = null;

            // A relative-date leaf is converted to VariableDateTime directly instead of through
            // Value.
            object o = leaf is VariableDateTimeLeaf ? (VariableDateTime) ((VariableDateTimeLeaf) leaf) : leaf.Value;

            dtVal = o as VariableDateTime?;

            // A numeric constant is truncated toward zero, so 3.9 becomes 3.
            if (o is double?)
            {
                double? d = o as double?;
                if (!d.HasValue)
                    return null;
                i = (int)d.Value;
            }
            else if (o is DateTime?)
            {
                DateTime? dt = (DateTime?)o;
                dtVal = dt.Value;
            } 
            else if (!dtVal.HasValue && i == 0)
            {
                // The constant was neither a date nor a number, so no condition can be built.
                return null;
            }

            // For the year, month and day parts, a numeric i becomes a placeholder date whose
            // other components are fixed. Only the component selected by level is meant to matter.
            switch (operationId)
            {
                // Example: yearOfDate(field) >= 2020 gives dtVal 2020-01-01 at Year level, which
                // becomes a GreaterThanEqual condition. A year outside 1..9999 makes the DateTime
                // constructor throw ArgumentOutOfRangeException.
                case "yearOfDate":
                    level = DateTimeLevel.Year;
                    if (!dtVal.HasValue)
                        dtVal = new DateTime(i, 1, 1);
                    break;
                case "monthOfYear":
                    // The year 1900 is a placeholder. The month i must be 1..12, otherwise the
                    // DateTime constructor throws.
                    level = DateTimeLevel.MonthOfYear;
                    if (!dtVal.HasValue)
                        dtVal = new DateTime(1900, i, 1);
                    break;
                case "dayOfMonth":
                    // The day i must be 1..31, since January of 1900 is used as the placeholder
                    // month.
                    level = DateTimeLevel.DayOfMonth;
                    if (!dtVal.HasValue)
                        dtVal = new DateTime(1900, 1, i);

                    break;
                case "dayOfWeek":
                    // Weekday index must be 0..6. A date constant gives its own weekday.
                    if (dtVal.HasValue) i = (int)((DateTime)dtVal.Value).DayOfWeek;
                    // The ID of the binary operation is not consulted for weekdays. Only the
                    // single index i is set, inverted when negative.
                    if (i < 0 || i > 6) return null;
                    if (negative)
                    {
                        DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition cond = new DateTimeNotDayOfWeekEditor.NotDayOfWeekCondition(field);
                        cond[i] = true;
                        return cond;
                    }

                    {
                        DateTimeDayOfWeekEditor.DayOfWeekCondition cond = new DateTimeDayOfWeekEditor.DayOfWeekCondition
                                                                              (field);
                        cond[i] = true;
                        return cond;
                    }
                case "weekOfMonth":
                    // Indexes 0 to 3 are accepted. The index comes only from i, since a date
                    // constant leaves i at its initial 0.
                    if (i < 0 || i > 3) return null;
                    if (negative)
                    {
                        DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition cond = new DateTimeNotWeekOfMonthEditor.NotWeekOfMonthCondition(field);
                        cond[i] = true;
                        return cond;
                    }

                    {
                        DateTimeWeekOfMonthEditor.WeekOfMonthCondition cond = new DateTimeWeekOfMonthEditor.WeekOfMonthCondition(field);
                        cond[i] = true;
                        return cond;
                    }
                default:
                    return null;
            }

            // Reached only by the year, month and day parts. Every other ID has already returned.
            return BuildComplexDateTimeComparisonCondition(operand, field, negative, level, dtVal);
        }

        /// <summary>
        /// Same complement mapping as BuildSimpleDateTimeCondition, but it also copies the
        /// date-part level onto conditions that implement IDateTimeFilteringCondition.
        /// </summary>
        private static ITreeFieldFilteringCondition BuildComplexDateTimeComparisonCondition(IBinaryOperation operand, DateTimeDataField field, bool negative, DateTimeLevel level, VariableDateTime? dateTimeValue)
        {
            TypedTreeFieldFilteringCondition<VariableDateTime> cond = null;
            switch (operand.ID)
            {
                case "equal":
                case "notEqual":
                    cond = negative == (operand.ID == "equal") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeNotEqualEditor.NotEqualDateTimeCondition() : new DateTimeEqualEditor.EqualDateTimeCondition();
                    break;
                case "lessThan":
                case "greaterThanEqual":
                    // lessThan with negative false gives LessThan. With negative true it gives
                    // GreaterThanEqual. greaterThanEqual with negative false gives false != false,
                    // which is false, so GreaterThanEqual.
                    cond = negative != (operand.ID == "lessThan") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeLessThanEditor.LessThanDateTimeCondition() : new DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition();
                    break;
                case "greaterThan":
                case "lessThanEqual":
                    cond = negative != (operand.ID == "greaterThan") ? (TypedTreeFieldFilteringCondition<VariableDateTime>)new DateTimeGreaterThanEditor.GreaterThanDateTimeCondition() : new DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition();
                    break;
                default:
                    return null;
            }

            cond.DataField = field;
            // dateTimeValue always has a value on this path, because the year, month and day cases
            // fill it from i when the constant was numeric.
            cond.Value = dateTimeValue.Value;

            // Without the level, a Year-level comparison would compare exact timestamps instead of
            // years.
            IDateTimeFilteringCondition dtCond = cond as IDateTimeFilteringCondition;
            if (dtCond != null) dtCond.Level = level;

            return cond;
        }

        /// <summary>
        /// extracts the parameter value of a comparison operation
        /// note: regardless of the form the condition was written initially, it
        /// should always be decoded as follows:
        ///     value comparison with DF, or
        ///     DF comparison with value
        /// </summary>
        private static object GetValueFromComparison(IBinaryOperation operand)
        {
            // Both sides must be leaves. A relative-date leaf is checked first and wins on either
            // side, before the DataField test.
            ILeafOperand leaf1 = operand.LeftHandOperand as ILeafOperand;
            ILeafOperand leaf2 = operand.RightHandOperand as ILeafOperand;
            if (leaf1 == null || leaf2 == null)
                return null;

            // The VariableDateTime is rebuilt from the leaf's DateType, Direction and Offset
            // instead of being converted from the leaf.
            if (leaf1 is VariableDateTimeLeaf)
            {
                VariableDateTimeLeaf vdtl = (VariableDateTimeLeaf)leaf1;

                VariableDateTime val = new VariableDateTime { DateType = vdtl.DateType, OffsetDirection = vdtl.Direction, Offset = vdtl.Offset };
                return val;
            }
            
            if (leaf2 is VariableDateTimeLeaf)
            {
                VariableDateTimeLeaf vdtl = (VariableDateTimeLeaf)leaf2;
                VariableDateTime val = new VariableDateTime { DateType = vdtl.DateType, OffsetDirection = vdtl.Direction, Offset = vdtl.Offset };
                return val;
            }

            // Exactly one side may carry a data field, and the other side's Value is returned.
            // When both sides or neither side carry one, there is no unambiguous constant and null
            // is returned.
            if (leaf1.DataField == null)
            {
                if (leaf2.DataField != null) return leaf1.Value;
            }
            else if (leaf2.DataField == null)
            {
                return leaf2.Value;
            }

            return null;
        }
    }

}
