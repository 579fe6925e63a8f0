/*
 * Defines a pivot data field for string and char values. It supplies the filter condition editors,
 * aggregation methods (first, last, min, max) and grouping strategies offered for such a field,
 * and it persists the chosen aggregation method and group membership. Record values arrive as
 * objects and are turned into strings by ConvertToString, which the active group membership
 * receives through Initialize. The list-of-values and interval groupings map a value to its group
 * in two ways: as an expression tree of nested conditions from GetGroupExpression, and as a
 * GroupDefinition built per value whose membership test goes through the grouping's own IComparer.
 * The persistable types write or read their PropertyManager before their individual properties,
 * and they save and restore nested property managers in one fixed level and index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using System.Globalization;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Represents a pivot data field with a string value.
    /// </summary>
    public sealed class StringDataField : DataField, IPropertyManagerContainer
    {
        /// <summary>
        /// Each getter returns a new condition editor instance, so callers of these getters never
        /// share editor state; GetDefaultConditionEditorList builds its array from them.
        /// </summary>
        public static class EditorFactories
        {
            public static ConditionEditorBase Equal
            {
                get { return new StringEqualEditor(); }
            }

            public static ConditionEditorBase NotEqual
            {
                get { return new StringNotEqualEditor(); }
            }

            public static ConditionEditorBase Contains
            {
                get { return new StringContainsEditor(); }
            }

            public static ConditionEditorBase NotContains
            {
                get { return new StringNotContainsEditor(); }
            }

            public static ConditionEditorBase StartsWith
            {
                get { return new StringStartsWithEditor(); }
            }

            public static ConditionEditorBase NotStartsWith
            {
                get { return new StringNotStartsWithEditor(); }
            }

            public static ConditionEditorBase EndsWith
            {
                get { return new StringEndsWithEditor(); }
            }

            public static ConditionEditorBase NotEndsWith
            {
                get { return new StringNotEndsWithEditor(); }
            }

            public static ConditionEditorBase LessThan
            {
                get { return new StringLessThanEditor(); }
            }

            public static ConditionEditorBase LessThanEqual
            {
                get { return new StringLessThanEqualEditor(); }
            }

            public static ConditionEditorBase GreaterThan
            {
                get { return new StringGreaterThanEditor(); }
            }

            public static ConditionEditorBase GreaterThanEqual
            {
                get { return new StringGreaterThanEqualEditor(); }
            }
        }

        /// <summary>
        /// Lists the filter editors offered for string fields in display order: equality and its
        /// negation, then the four ordering comparisons, then the substring tests, each followed by
        /// its negation. Every call creates a new array and new editors.
        /// </summary>
        protected override IFilteringConditionEditorFactory[] GetDefaultConditionEditorList()
        {
            return new IFilteringConditionEditorFactory[] { EditorFactories.Equal,
                                                            EditorFactories.NotEqual,
                                                            EditorFactories.GreaterThan,
                                                            EditorFactories.GreaterThanEqual,
                                                            EditorFactories.LessThan,
                                                            EditorFactories.LessThanEqual,
                                                            EditorFactories.Contains,
                                                            EditorFactories.NotContains,
                                                            EditorFactories.StartsWith,
                                                            EditorFactories.NotStartsWith,
                                                            EditorFactories.EndsWith,
                                                            EditorFactories.NotEndsWith
            };
        }

        /// <summary>
        /// Slot numbers into PropertyNames and into the PropertyManager; each constant must equal
        /// the position of its name in PropertyNames, because Save and Load look the names up by
        /// these constants.
        /// </summary>
        private static class PropertyIndex
        {
            public const int AggregationMethod = 0;
            public const int GroupMembership = 1;
        }

        private static readonly string[] PropertyNames = new string[2] { "AggregationMethod", "GroupMembership" };
        /// <summary>
        /// Tracks per named property whether it has been set or changed; Save, Load, the
        /// ShouldSerialize methods and the Reset methods all consult it, and it is passed by ref to
        /// the container collection during nested resolve and restore.
        /// </summary>
        private PropertyManager Properties = new PropertyManager(PropertyNames);
        /// <summary>
        /// Stays null until it is assigned, loaded or first read; GetAggregationMethod fills in a
        /// Min aggregation on first read.
        /// </summary>
        private IAggregationMethod<string> m_aggregationMethod;
        /// <summary>
        /// Every path that stores a non-null instance here (the GroupMembership getter, its setter,
        /// and AfterLoad after Load) calls Initialize on it with ConvertToString and this field.
        /// </summary>
        private IGroupMembership<string> m_groupMembership;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringDataField"/> class.
        /// </summary>
        public StringDataField()
            : base()
        {
            // The parameterless form fixes the type to string; the other constructor stores
            // whatever type it is given, and SupportsDataType is the method that reports whether a
            // type fits.
            Type = typeof(string);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringDataField"/> class using a specified CLR type.
        /// </summary>
        /// <param name="type">The actual CLR <see cref="System.Type"/> for this data field.</param>
        public StringDataField(Type type)
        {
            // No check is made on the type here; values still reach the aggregation and grouping
            // code through ConvertToString, so a char, for example, is handled as a one-character
            // string.
            Type = type;
        }

        /// <summary>
        /// Load assigns m_groupMembership directly instead of through the GroupMembership setter,
        /// so the loaded instance is given the string conversion and its owning field here; after a
        /// reset the field is null and nothing is done.
        /// </summary>
        private void AfterLoad(IPersistReader reader)
        {
            if (m_groupMembership != null)
            {
                m_groupMembership.Initialize(ConvertToString, this);
            }
        }

        /// <summary>
        /// Conversion shared by aggregation and grouping: null stays null, which
        /// StringGroupDefinition later renders as the null-group title, and every other value uses
        /// ToString, e.g. the char 'x' becomes "x".
        /// </summary>
        private static string ConvertToString(object value)
        {
            return (value == null) ? null : value.ToString();
        }

        /// <summary>
        /// Determines whether a given data type is supported by the String data field.
        /// </summary>
        /// <param name="type">The data type to check.</param>
        /// <returns><b>true</b> if the data type is supported; <b>false</b> otherwise.</returns>
        public static bool SupportsDataType(Type type)
        {
            // The type is first passed through DataField.GetUnderlyingType and only then mapped to
            // a TypeCode; only Char and String are accepted, so typeof(int), which yields
            // TypeCode.Int32, returns false.
            Type baseType = DataField.GetUnderlyingType(type);
            TypeCode typeCode = Type.GetTypeCode(baseType);

            switch (typeCode)
            {
                case TypeCode.Char:
                case TypeCode.String:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds a constant leaf. Null is rejected with ArgumentException before any conversion;
        /// other values go through Convert.ChangeType to string, e.g. 42 becomes "42" and 'a'
        /// becomes "a".
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand(object value)
        {
            if (value == null)
            {
                throw new ArgumentException("value cannot be null", "value");
            }

            // A field can be assigned any value convertible to String 
            return new StringLeaf()
            {
                Value = (string)Convert.ChangeType(value, typeof(string))
            };
        }

        /// <summary>
        /// Builds a leaf whose Value is this field rather than a constant, so the expression reads
        /// each record's field value; IntervalGrouping.CreateCondition starts its tree from this
        /// leaf.
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand()
        {
            return new StringLeaf()
            {
                Value = this
            };
        }

        #region IPropertyManagerContainer Members

        /// <summary>
        /// Lists the nested property-manager containers: only the group membership, at the
        /// GroupMembership slot. The as-cast gives null when no membership is stored or the stored
        /// one is not an IPropertyManagerContainer.
        /// </summary>
        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
            containers.Add(m_groupMembership as IPropertyManagerContainer, PropertyIndex.GroupMembership);
            return containers;
        }

        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
            bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // Order matters: this class's own state at the given level and index, then the base
            // class at level + 1 slot 0, then the nested containers at level + 1 from slot 1.
            // RestorePropertyManagers reads in this same order, so the two methods must change
            // together.
            Properties.SaveState(savedPropertyManagers, level, index);
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                out isAnyPropertySet, out isAnyPropertyDirty);
            GetPropertyManagerContainers().ResolveNestedProperties(ref Properties,
                savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
            bool reverseOperations)
        {
            // Mirrors ResolveNestedProperties step for step, so each saved block is read back into
            // the manager that wrote it.
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            GetPropertyManagerContainers().RestorePropertyManagers(ref Properties,
                savedPropertyManagers, level + 1, 1, reverseOperations);
        }

        protected override void ResetDirty()
        {
            // The base state is cleared first, then the nested group membership through the shared
            // Properties, the same order MakeSetDirty uses.
            base.ResetDirty();
            GetPropertyManagerContainers().ResetDirty(ref Properties);
        }

        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            GetPropertyManagerContainers().MakeSetDirty(ref Properties);
        }

        #endregion

        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            // Base fields come first, then this class's Properties, then the two objects; Load
            // reads them back in exactly this order.
            base.Save(writer);
            Properties.Save(writer);

            PersistableStyle persistStyle = writer.Style;

            // Each object is written only when Properties allows it for this writer. The lazy
            // defaults (Min and EqualValue) are stored without Properties.Set, unlike values
            // assigned through the setters.
            if (Properties.ShouldSerialize(writer, PropertyIndex.AggregationMethod))
            {
                writer.WriteObject(PropertyNames[PropertyIndex.AggregationMethod], m_aggregationMethod, null);
            }

            if (Properties.ShouldSerialize(writer, PropertyIndex.GroupMembership))
            {
                writer.WriteObject(PropertyNames[PropertyIndex.GroupMembership], m_groupMembership, null);
            }
        }

        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            // Reads in the order Save wrote: base fields, Properties, AggregationMethod,
            // GroupMembership.
            base.Load(reader);
            Properties.Load(reader);

            PersistableStyle persistStyle = reader.Style;
            // KeepOldValues means only changed properties are stored, so a value that is absent keeps
            // its current value. In a full load, a missing entry resets to the default.
            bool diffSerialization = ((persistStyle & PersistableStyle.KeepOldValues) == 0);
            // loaded stays false when ShouldSerialize skips a property, so in a load without
            // KeepOldValues the property then falls through to its Reset method.
            bool loaded = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.AggregationMethod))
            {
                // ReadObject is handed the current instance; the result is cast through object to
                // the string-typed interface and stored through Properties.Set only when the
                // reader reports that the entry was present.
                IAggregationMethod<string> value = (IAggregationMethod<string>)(object)reader.ReadObject(
                    PropertyNames[PropertyIndex.AggregationMethod], m_aggregationMethod, null,
                    out loaded);

                if (loaded)
                {
                    m_aggregationMethod = Properties.Set(value, PropertyIndex.AggregationMethod);
                }
            }

            if (diffSerialization && !loaded)
            {
                // Clears the method and its set flag; a later read of AggregationMethod creates a
                // Min aggregation again.
                ResetAggregationMethod();
            }

            // Cleared so the AggregationMethod result cannot stop GroupMembership from being reset
            // when its own entry is missing.
            loaded = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.GroupMembership))
            {
                IGroupMembership<string> value = (IGroupMembership<string>)(object)reader.ReadObject(
                    PropertyNames[PropertyIndex.GroupMembership], m_groupMembership, null,
                    out loaded);

                if (loaded)
                {
                    // Stored without calling Initialize; AfterLoad does that once both properties
                    // have their final values.
                    m_groupMembership = Properties.Set(value, PropertyIndex.GroupMembership);
                }
            }

            if (diffSerialization && !loaded)
            {
                ResetGroupMembership();
            }

            // Runs after m_groupMembership holds its final value, whether loaded, kept or reset to
            // null.
            AfterLoad(reader);
        }

        #region Implementation of IPropertyPersist

        /// <summary>
        /// Serialization predicate found by name: true only once AggregationMethod has been marked
        /// set in Properties.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)] 
        private bool ShouldSerializeAggregationMethod()
        {
            return Properties.IsSet(PropertyIndex.AggregationMethod);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI]
        public void ResetAggregationMethod()
        {
            // Properties.Reset hands back the supplied default, null, and clears the set flag; the
            // next read of AggregationMethod falls back to Min.
            m_aggregationMethod = Properties.Reset(PropertyIndex.AggregationMethod, (IAggregationMethod<string>)null);
        }

        [System.Reflection.Obfuscation(Exclude = true)] 
        private bool ShouldSerializeGroupMembership()
        {
            // Serialization predicate found by name: true only once GroupMembership has been
            // marked set in Properties.
            return Properties.IsSet(PropertyIndex.GroupMembership);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI]
        public void ResetGroupMembership()
        {
            // After this reset the next read of GroupMembership creates and initializes a new
            // EqualValue grouping.
            m_groupMembership = Properties.Reset(PropertyIndex.GroupMembership, (IGroupMembership<string>)null);
        }
        #endregion

        #region Implementation of IPivotDataField

        /// <summary>
        /// Lazy default: the first read with nothing assigned stores a new Min aggregation
        /// directly, without going through Properties.Set.
        /// </summary>
        private IAggregationMethod<string> GetAggregationMethod()
        {
            if (m_aggregationMethod == null)
            {
                m_aggregationMethod = AggregationMethods.Min;
            }

            return m_aggregationMethod;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public override IAggregationMethod AggregationMethod
        {
            get { return GetAggregationMethod(); }
            set
            {
                // The value must be an IAggregationMethod<string>, or the cast throws
                // InvalidCastException, and it must be non-null because DisplayName is read next.
                m_aggregationMethod = Properties.Set((IAggregationMethod<string>)value, PropertyIndex.AggregationMethod);

                // Entries are matched by DisplayName and replaced in place, keeping their
                // position; otherwise the method is appended. Example: assigning a new Max while
                // the list holds First, Last, Min, Max replaces index 3 and leaves the count at 4.
                // The data is invalidated in both cases.
                for (int i = 0; i < AggregationMethodList.Count; i++)
                {
                    if (m_aggregationMethod.DisplayName == AggregationMethodList[i].DisplayName)
                    {
                        AggregationMethodList.RemoveAt(i);
                        AggregationMethodList.Insert(i, m_aggregationMethod);
                        InvalidateData();
                        return;
                    }
                }

                AggregationMethodList.Add(m_aggregationMethod);
                InvalidateData();
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IGroupMembership GroupMembership
        {
            get
            {
                // The first read creates an EqualValue grouping and initializes it; unlike the
                // setter, this path neither calls Properties.Set nor touches GroupMembershipList.
                if (m_groupMembership == null)
                {
                    m_groupMembership = GroupMemberships.EqualValue;
                    m_groupMembership.Initialize(ConvertToString, this);
                }

                return m_groupMembership;
            }
            set
            {
                // The cast requires an IGroupMembership<string>; the instance is initialized with
                // ConvertToString and this field before it is placed in GroupMembershipList.
                m_groupMembership = Properties.Set((IGroupMembership<string>)value, PropertyIndex.GroupMembership);
                m_groupMembership.Initialize(ConvertToString, this);

                // Entries are matched by Name, so an instance from GroupMemberships.Interval
                // replaces the default Interval entry at its index instead of adding a second
                // entry.
                for (int i = 0; i < GroupMembershipList.Count; i++)
                {
                    if (m_groupMembership.Name == GroupMembershipList[i].Name)
                    {
                        GroupMembershipList.RemoveAt(i);
                        GroupMembershipList.Insert(i, m_groupMembership);
                        // Replacing an entry with the same name invalidates, as adding a new
                        // entry does.
                        InvalidateData();
                        return;
                    }
                }

                // No entry had the same Name, so the membership is appended as a new choice.
                GroupMembershipList.Add(m_groupMembership);
                InvalidateData();
            }
        }

        /// <summary>
        /// Every read returns a new array of four new aggregation objects; the Min among them is a
        /// different instance from the one GetAggregationMethod stores.
        /// </summary>
        protected override IAggregationMethod[] DefaultAggregationMethodList
        {
            get
            {
                return new IAggregationMethod[] { AggregationMethods.First,
                                                  AggregationMethods.Last,
                                                  AggregationMethods.Min,
                                                  AggregationMethods.Max };
            }
        }

        /// <summary>
        /// Every read returns four new groupings, each named from Resources by the GroupMemberships
        /// getters; these names are what the GroupMembership setter matches on.
        /// </summary>
        protected override IGroupMembership[] DefaultGroupMembershipList
        {
            get
            {
                return new IGroupMembership[] { GroupMemberships.Constant,
                                                GroupMemberships.EqualValue,
                                                GroupMemberships.Interval,
                                                GroupMemberships.ListOfValues };
            }
        }

        /// <summary>
        /// Aggregates with the current method, Min when none has been set, using ConvertToString to
        /// turn each value into a string.
        /// </summary>
        protected internal override object AggregateGroup(IDataGroup group)
        {
            return this.Aggregate<string>(group, GetAggregationMethod(), ConvertToString);
        }

        #endregion

        /// <summary>
        /// Each getter returns a new instance, so two fields never share an aggregation object
        /// taken from here.
        /// </summary>
        public static class AggregationMethods
        {
            /// <summary>
            /// Reports the first encountered value.
            /// </summary>
            public static IAggregationMethod<string> First
            {
                get { return new FirstAggregation<string>(); }
            }

            /// <summary>
            /// Reports the last encountered value.
            /// </summary>
            public static IAggregationMethod<string> Last
            {
                get { return new LastAggregation<string>(); }
            }

            /// <summary>
            /// Reports the smallest encountered value.
            /// </summary>
            public static IAggregationMethod<string> Min
            {
                get { return new MinAggregation(); }
            }

            /// <summary>
            /// Reports the largest encountered value.
            /// </summary>
            public static IAggregationMethod<string> Max
            {
                get { return new MaxAggregation(); }
            }
        }

        /// <summary>
        /// Keeps the smallest string by String.CompareTo, which compares by the current culture;
        /// null values are skipped rather than treated as smallest.
        /// </summary>
        private class MinAggregation : IAggregationMethod<string>
        {
            public string DisplayName
            {
                get
                {
                    return Resources.MinAggregationMethodName;
                }
            }

            public string Key
            {
                get
                {
                    return @"Min";
                }
            }

            public NumericConverter GetCustomConverter(Type type)
            {
                return null;
            }

            /// <summary>
            /// While lastResult is null the current value is taken as is. Trace for "pear", null,
            /// "apple": "pear" is taken, null keeps "pear", and "apple" compares below "pear", so
            /// the result becomes "apple".
            /// </summary>
            public string Aggregate(string current, string lastResult, int index, bool last)
            {
                if (lastResult == null)
                {
                    return current;
                }

                if (current == null)
                {
                    return lastResult;
                }

                if (current.CompareTo(lastResult) < 0)
                {
                    return current;
                }

                return lastResult; 
            }
        }

        /// <summary>
        /// Mirror of MinAggregation with the comparison reversed; nulls are skipped the same way.
        /// </summary>
        private class MaxAggregation : IAggregationMethod<string>
        {
            public string DisplayName
            {
                get
                {
                    return Resources.MaxAggregationMethodName;
                }
            }

            public string Key
            {
                get
                {
                    return @"Max";
                }
            }

            public NumericConverter GetCustomConverter(Type type)
            {
                return null;
            }

            /// <summary>
            /// Trace for "pear", null, "apple": "pear" is taken, null keeps it, and "apple" does
            /// not compare above "pear", so the result stays "pear".
            /// </summary>
            public string Aggregate(string current, string lastResult, int index, bool last)
            {
                if (lastResult == null)
                {
                    return current;
                }

                if (current == null)
                {
                    return lastResult;
                }

                if (current.CompareTo(lastResult) > 0)
                {
                    return current;
                }

                return lastResult;
            }
        }

        /// <summary>
        /// Group produced by the list-of-values and interval groupings: it holds a key string and
        /// leaves the membership test to the owning grouping's comparer.
        /// </summary>
        private class StringGroupDefinition : GroupDefinition
        {
            protected IComparer Comparer { get; set; }

            public string Key { get; private set; }

            public StringGroupDefinition(
                string key,
                IComparer comparer,
                FormatStringExpander formatStringExpander,
                DataFieldCollection dataFields,
                GroupMembershipBase groupMembership)
                : base(formatStringExpander, dataFields, groupMembership)
            {
                Comparer = comparer;
                Key = key;
            }

            /// <summary>
            /// Membership is comparer equality, so the comparer decides what the key means. With
            /// ListOfValuesGrouping, key "Fruit" and value "apple" compare equal when "apple" is
            /// one of Fruit's values, because both sides map to that title.
            /// </summary>
            public override bool Belongs(object value)
            {
                return Comparer.Compare(Key, value) == 0;
            }

            protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem,
                FormatStringExpander.Token token, CultureInfo culture)
            {
                // Only the Key token is handled here; other tokens leave renderableItem as it was.
                // An existing item is reused, or else a text item is created; a null key renders
                // as Resources.NullGroupTitle and any other key passes through ExpandFormat.
                if (token.Value == "Key")
                {
                    if (renderableItem == null)
                    {
                        renderableItem = new FormatStringExpander.TextItem();
                    }

                    renderableItem.Value = (Key == null) ? Resources.NullGroupTitle : ExpandFormat(Key);
                }
            }
        }

        /// <summary>
        /// Each getter creates a new grouping named from Resources; the GroupMembership setter
        /// matches on these names to replace a list entry instead of appending one.
        /// </summary>
        public static class GroupMemberships
        {
            public static EqualValueGrouping<string> EqualValue
            {
                get { return new EqualValueGrouping<string>{ Name = Resources.StringEqualValueGrouping }; }
            }

            public static ListOfValuesGrouping ListOfValues
            {
                get { return new ListOfValuesGrouping{ Name = Resources.ListOfValuesGrouping }; }
            }

            public static IntervalGrouping Interval
            {
                get { return new IntervalGrouping{ Name = Resources.StringIntervalGrouping }; }
            }

            public static ConstantGrouping<string> Constant
            {
                get { return new ConstantGrouping<string>{ Name = Resources.ConstantIntervalGrouping }; }
            }
        }

        /// <summary>
        /// Groups records according to lists of values, each list defining one group.
        /// </summary>
        public class ListOfValuesGrouping : GroupMembershipBase<string>, IComparer, IPropertyManagerContainer
        {
            /// <summary>
            /// Slots for this grouping's own PropertyManager; the List slot also identifies the
            /// nested collection in GetPropertyManagerContainers.
            /// </summary>
            private static class PropertyIndex
            {
                public const int List = 0;
                public const int IgnoreCase = 1;
            }

            private static readonly string[] PropertyNames = new string[2] { "List", "IgnoreCase" };
            private PropertyManager Properties = new PropertyManager(PropertyNames, 1);
            /// <summary>
            /// Null until List is read or a list is loaded; both paths subscribe OnListChanged on
            /// the collection they store.
            /// </summary>
            private MonitoredCollection<ListOfValuesItem> m_list;

            #region IPropertyManagerContainer Members

            /// <summary>
            /// The only nested container is the item collection, which may be null before List is
            /// first read.
            /// </summary>
            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
                containers.Add(m_list, PropertyIndex.List);
                return containers;
            }

            [CLSCompliant(false)]
            protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Same order as the field's own resolve: own state, base at level + 1 slot 0, then
                // the list at level + 1 from slot 1; RestorePropertyManagers must keep this order.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                GetPropertyManagerContainers().ResolveNestedProperties(ref Properties,
                    savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
            }

            [CLSCompliant(false)]
            protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                // Mirrors ResolveNestedProperties step for step.
                Properties.RestoreFromState(savedPropertyManagers, level, index);
                base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
                GetPropertyManagerContainers().RestorePropertyManagers(ref Properties,
                    savedPropertyManagers, level + 1, 1, reverseOperations);
            }

            protected override void ResetDirty()
            {
                base.ResetDirty();
                GetPropertyManagerContainers().ResetDirty(ref Properties);
            }

            protected override void MakeSetDirty()
            {
                base.MakeSetDirty();
                GetPropertyManagerContainers().MakeSetDirty(ref Properties);
            }

            #endregion

            [CLSCompliant(false)]
            protected override void Save(IPersistWriter writer)
            {
                // Base fields, then Properties, then the list when ShouldSerialize allows;
                // IgnoreCase is written on every save.
                base.Save(writer);
                Properties.Save(writer);

                PersistableStyle persistStyle = writer.Style;

                if (Properties.ShouldSerialize(writer, PropertyIndex.List))
                {
                    writer.WriteCollection(PropertyNames[PropertyIndex.List], m_list, typeof(MonitoredCollection<ListOfValuesItem>), typeof(ListOfValuesItem));
                }

                writer.Write(PropertyNames[PropertyIndex.IgnoreCase], IgnoreCase);
            }

            [CLSCompliant(false)]
            protected override void Load(IPersistReader reader)
            {
                base.Load(reader);
                Properties.Load(reader);

                PersistableStyle persistStyle = reader.Style;
                bool diffSerialization = ((persistStyle & PersistableStyle.KeepOldValues) == 0);
                bool loaded = false;

                if (Properties.ShouldSerialize(reader, PropertyIndex.List))
                {
                    // The current collection is passed in, and the result is stored through
                    // Properties.Set only when the reader found the entry.
                    MonitoredCollection<ListOfValuesItem> value = (MonitoredCollection<ListOfValuesItem>)reader.ReadCollection(
                        PropertyNames[PropertyIndex.List], m_list, typeof(MonitoredCollection<ListOfValuesItem>), typeof(ListOfValuesItem),
                        out loaded);

                    if (loaded)
                    {
                        m_list = Properties.Set(value, PropertyIndex.List);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // In a full load a missing list becomes null; the next read of List then
                    // creates a new, empty, subscribed collection.
                    m_list = Properties.Reset<MonitoredCollection<ListOfValuesItem>>(PropertyIndex.List, null);
                }

                loaded = false;
                
                // IgnoreCase is read only when Properties allows it for this reader and is
                // assigned directly, without Properties.
                if (Properties.ShouldSerialize(reader, PropertyIndex.IgnoreCase))
                {
                    bool readValue = false;
                    loaded = reader.Read(PropertyNames[PropertyIndex.IgnoreCase], ref readValue);

                    if (loaded)
                    {
                        IgnoreCase = readValue;
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // A full load without an IgnoreCase entry brings back case-sensitive matching.
                    IgnoreCase = false;
                }

                // Subscribes change notification on the collection Load assigned, which did not go
                // through the List getter.
                AfterLoad(reader);
            }

            /// <summary>
            /// Operand for the field's value inside condition trees. With the default NullUsage it
            /// is the field itself; otherwise it is IsNull(field) ? NullValue converted by
            /// ConversionFunction : field, so null records are matched as that substitute string. A
            /// new tree is built on every read.
            /// </summary>
            private IOperand<string> FieldLeaf
            {
                get
                {
                    if (DataField.NullUsage == default(NullUsage))
                    {
                        return (StringLeaf)(StringDataField)DataField;
                    }
                    else
                    {
                        StringCondition conditionOperand = new StringCondition();
                        conditionOperand.TestCondition = new StringIsNull((StringDataField)DataField);
                        conditionOperand.TrueExpression = new StringLeaf()
                        {
                            Value = ConversionFunction(DataField.NullValue)
                        };
                        conditionOperand.FalseExpression = new StringLeaf()
                        {
                            Value = (StringDataField)DataField
                        };
                        return conditionOperand;
                    }
                }
            }

            private void AfterLoad(IPersistReader reader)
            {
                if (m_list != null)
                {
                    m_list.CollectionChanged += OnListChanged;
                }
            }

            private void OnListChanged(object sender, ListChangedEventArgs e)
            {
                // Any change to the collection marks List as set in Properties, so it is saved,
                // and invalidates the grouped data.
                Properties.Set(PropertyIndex.List);
                InvalidateData();
            }

            /// <summary>
            /// Gets the collection of <see cref="ListOfValuesItem"/> objects that helps determine the group 
            /// the input <see cref="DataCollection"/> record gets placed into.
            /// </summary>
            /// <remarks>
            /// If a record does not belong to any list, it is placed in a group keyed by its own value. 
            /// </remarks>
            public Collection<ListOfValuesItem> List
            {
                get
                {
                    // Lazy creation subscribes OnListChanged, so edits made through the returned
                    // collection keep Properties and the data in step.
                    if (m_list == null)
                    {
                        m_list = new MonitoredCollection<ListOfValuesItem>();
                        m_list.CollectionChanged += OnListChanged;
                    }

                    return m_list;
                }
            }

            /// <summary>
            /// Gets or sets whether to ignore case when grouping the records based on the list of values.
            /// </summary>
            public bool IgnoreCase { get; set; }

            /// <summary>
            /// Builds the grouping tree from the first list item onward; supported is reported true
            /// on every call.
            /// </summary>
            protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, 
                SortDirection sortDirection, out bool supported)
            {
                TreeGroupingExpression group = new TreeGroupingExpression();
                group.Tree = CreateCondition(0);
                supported = true;
                return group;
            }

            /// <summary>
            /// right.Value is cast to string. If an item's Values contain it, the filter accepts
            /// every value of that item, e.g. filtering on "pear" with Fruit = {apple, pear} gives
            /// field == "apple" || field == "pear". The first such item wins, and List.Contains is
            /// an exact, case-sensitive match; with no match a plain equality on the value is
            /// built.
            /// </summary>
            protected override IOperand<bool> CreateFilterConditionInternal(
                ILeafOperand left, 
                ILeafOperand right)
            {
                string value = (string)right.Value;
                List<string> values = null;

                foreach (ListOfValuesItem item in List)
                {
                    if (item.Values.Contains(value))
                    {
                        values = item.Values;
                        break;
                    }
                }

                if (values != null)
                {
                    return CreateInnerCondition(values, 0);
                }

                return CreateConditionOperand("equal", left, DataField.CreateLeafOperand(value));
            }

            /// <summary>
            /// Recursive chain over List from index: each non-empty item yields (any of its values
            /// matches) ? Title : next level, and past the end the field value itself is returned.
            /// With Fruit = {apple, pear}, Empty = {}, Veg = {leek}, a record "leek" yields "Veg"
            /// and "plum" yields "plum".
            /// </summary>
            private IOperand<string> CreateCondition(int index)
            {
                if (index >= List.Count)
                {
                    return FieldLeaf;
                }

                //    cond1 ? (cond2 ? "Title1" : "Title2") : ...
                //     |
                //   "cond1"
                string title = List[index].Title;
                List<string> values = List[index].Values;

                if (values.Count == 0) // Empty list of values is skipped
                {
                    return CreateCondition(index + 1);
                }

                //       cond2 ? "Title1" : "Title2"
                //        |
                //      "cond2"
                IOperand<bool> condition = CreateInnerCondition(values, 0);

                return new StringCondition()
                {
                    TestCondition = condition,
                    TrueExpression = new StringLeaf()
                    {
                        Value = title
                    },
                    FalseExpression = CreateCondition(index + 1)
                };
            }

            /// <summary>
            /// Builds a right-nested Or of equality tests from index to the end, e.g. {a, b, c}
            /// gives f == a || (f == b || f == c). values must be non-empty, which both callers
            /// ensure: CreateCondition skips empty items and CreateFilterConditionInternal only
            /// passes a list that contains the value.
            /// </summary>
            private IOperand<bool> CreateInnerCondition(List<string> values, int index)
            {
                //           value == "1"
                IOperand<bool> condition = new StringEqual(
                    FieldLeaf, 
                    new StringLeaf()
                        {
                            Value = values[index]
                        });

                if (index == values.Count - 1) // Last value?
                {
                    return condition;
                }

                //                        value == "1"
                //                              |
                //                          value == "2"
                return new Or(condition, CreateInnerCondition(values, index + 1));
            }

            protected override GroupDefinition CreateGroupFromValue(
                object value,
                SortDirection sortDirection,
                FormatStringExpander formatStringExpander,
                DataFieldCollection dataFields)
            {
                // Both the record value and each list value are trimmed, and IgnoreCase selects
                // case-insensitive comparison, so " Apple " matches "apple" when IgnoreCase is
                // true. The first matching item names the group; an unmatched value keys its own
                // group with its untrimmed text.
                string stringValue = ConversionFunction(value);
                string key = string.IsNullOrEmpty(stringValue) ? stringValue : stringValue.Trim();
                // The shared expander is parsed once and then cloned, so each group definition
                // gets its own copy.
                formatStringExpander.ParseXmlIfNeeded();
                formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();

                foreach (ListOfValuesItem item in List)
                {
                    foreach (string listValue in item.Values)
                    {
                        string compareValue = string.IsNullOrEmpty(listValue) ? listValue : listValue.Trim();

                        if (string.Compare(key, compareValue, IgnoreCase) == 0)
                        {
                            return new StringGroupDefinition(
                                item.Title, 
                                this, 
                                formatStringExpander,
                                dataFields,
                                this);
                        }
                    }
                }

                return new StringGroupDefinition(
                    stringValue,
                    this,
                    formatStringExpander,
                    dataFields,
                    this);
            }

            /// <summary>
            /// The grouping is its own comparer, the same one its StringGroupDefinitions use in
            /// Belongs.
            /// </summary>
            protected override IComparer GetComparer()
            {
                return this;
            }

            /// <summary>
            /// Both sides are converted and trimmed, then replaced by the title of an item whose
            /// Values contain them; the loop does not stop, so when several items contain a value
            /// the last one's title wins. Titles or raw values are compared with IgnoreCase.
            /// Example: with Fruit = {apple}, x = "Fruit" and y = " apple " both become "Fruit" and
            /// compare equal.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                string s1 = ConversionFunction(x);
                string s2 = ConversionFunction(y);
                s1 = string.IsNullOrEmpty(s1) ? s1 : s1.Trim();
                s2 = string.IsNullOrEmpty(s2) ? s2 : s2.Trim();
                string t1 = s1;
                string t2 = s2;

                foreach (ListOfValuesItem item in List)
                {
                    if (item.Values.Contains(s1))
                    {
                        t1 = item.Title;
                    }

                    if (item.Values.Contains(s2))
                    {
                        t2 = item.Title;
                    }
                }

                return string.Compare(t1, t2, IgnoreCase);
            }

            /// <summary>
            /// Group titles default to the {Key} macro, which StringGroupDefinition.ExpandMacro
            /// fills with the key or the null-group title.
            /// </summary>
            protected override string DefaultTitle
            {
                get { return @"{Key}"; }
            }

            /// <summary>
            /// Editor control for this grouping, bound to this instance.
            /// </summary>
            protected override Control GetInputControlsInternal()
            {
                return new StringListOfValuesGroupMembershipUserControl { GroupMembership = this };
            }
        }

        /// <summary>
        /// One named group of ListOfValuesGrouping: a title and the values mapped to it.
        /// </summary>
        public class ListOfValuesItem : IPropertyManagerContainer, IPersistable
        {
            private static class PropertyIndex
            {
                public const int Title = 0;
                public const int Values = 1;
            }

            private static readonly string[] PropertyNames = new string[2] { "Title", "Values" };
            private PropertyManager Properties = new PropertyManager(PropertyNames, 1);
            private string m_title;

            public ListOfValuesItem()
            {
            }

            /// <summary>
            /// The params array is copied into a new List, so later changes to the array do not
            /// reach Values; Title goes through its setter and so through Properties.Set.
            /// </summary>
            public ListOfValuesItem(string title, params string[] values)
            {
                Title = title;
                Values = new List<string>(values);
            }

            #region IPropertyManagerContainer Members

            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }

            /// <summary>
            /// Saves this item's own manager state at the given slot and reports its set and dirty
            /// flags; the item has no nested containers to visit.
            /// </summary>
            [CLSCompliant(false)]
            protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                Properties.SaveState(savedPropertyManagers, level, index);
                isAnyPropertySet = Properties.IsAnySet;
                isAnyPropertyDirty = Properties.IsAnyDirty;
            }

            /// <summary>
            /// The explicit interface members forward to the protected virtual methods, which
            /// derived classes can override.
            /// </summary>
            void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                this.ResolveNestedProperties(savedPropertyManagers, level, index,
                    reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            }

            [CLSCompliant(false)]
            protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                Properties.RestoreFromState(savedPropertyManagers, level, index);
            }

            void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                this.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
            }

            protected virtual void ResetDirty()
            {
                Properties.ResetDirty();
            }

            void IPropertyManagerContainer.ResetDirty()
            {
                this.ResetDirty();
            }

            protected virtual void MakeSetDirty()
            {
                Properties.MakeSetDirty();
            }

            void IPropertyManagerContainer.MakeSetDirty()
            {
                this.MakeSetDirty();
            }

            #endregion

            #region IPersistable Members

            void IPersistable.Save(IPersistWriter writer)
            {
                this.Save(writer);
            }

            [CLSCompliant(false)]
            protected virtual void Save(IPersistWriter writer)
            {
                // Properties come first; Title depends on ShouldSerialize, while Values is written
                // on every save regardless of Properties.
                Properties.Save(writer);

                PersistableStyle persistStyle = writer.Style;

                if (Properties.ShouldSerialize(writer, PropertyIndex.Title))
                {
                    writer.Write(PropertyNames[PropertyIndex.Title], m_title);
                }

                writer.WriteCollection(PropertyNames[PropertyIndex.Values], Values, typeof(List<string>), typeof(string));
            }

            void IPersistable.Load(IPersistReader reader)
            {
                this.Load(reader);
            }

            [CLSCompliant(false)]
            protected virtual void Load(IPersistReader reader)
            {
                // Reads in the order Save wrote: Properties, Title, Values.
                Properties.Load(reader);

                PersistableStyle persistStyle = reader.Style;
                bool diffSerialization = ((persistStyle & PersistableStyle.KeepOldValues) == 0);
                bool loaded = false;

                if (Properties.ShouldSerialize(reader, PropertyIndex.Title))
                {
                    string value = null;
                    loaded = reader.Read(
                        PropertyNames[PropertyIndex.Title], ref value);

                    if (loaded)
                    {
                        m_title = Properties.Set(value, PropertyIndex.Title);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // A full load without a Title entry clears the title and its set flag.
                    ResetTitle();
                }

                loaded = false;
                
                if (Properties.ShouldSerialize(reader, PropertyIndex.Values))
                {
                    List<string> value = (List<string>)reader.ReadCollection(
                        PropertyNames[PropertyIndex.Values], Values, typeof(List<string>), typeof(string),
                        out loaded);

                    if (loaded)
                    {
                        // Values is assigned directly; it has no slot tracking in Properties.
                        Values = value;
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // A full load without a Values entry leaves Values null rather than empty.
                    Values = null;
                }
            }

            #endregion

            #region Implementation of IPropertyPersist

            [System.Reflection.Obfuscation(Exclude = true)] 
            private bool ShouldSerializeTitle()
            {
                return Properties.IsSet(PropertyIndex.Title);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [HiddenAPI]
            public void ResetTitle()
            {
                // Properties.Reset returns the supplied default, null, and clears the set flag.
                m_title = Properties.Reset<string>(PropertyIndex.Title, null);
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets the title of the group defined by this <see cref="ListOfValuesItem"/> object.
            /// </summary>
            public string Title
            {
                get
                {
                    return m_title;
                }
                set
                {
                    // Stored through Properties.Set, so an assigned title passes
                    // ShouldSerializeTitle.
                    m_title = Properties.Set(value, PropertyIndex.Title);
                }
            }

            /// <summary>
            /// Gets the list of values we check against for defining the group.
            /// </summary>
            public List<string> Values { get; set; }

            /// <summary>
            /// Shows the title, so a null Title gives a null string.
            /// </summary>
            public override string ToString()
            {
                return Title;
            }

            #endregion
        }

        /// <summary>
        /// Interval group: adds From and To to the key so titles such as "{From} - {To}" can be
        /// rendered, and tests membership against the interval.
        /// </summary>
        private sealed class StringIntervalGroupDefinition : StringGroupDefinition
        {
            public string From { get; private set; }

            public string To { get; private set; }

            public StringIntervalGroupDefinition(
                string key,
                string from,
                string to,
                IComparer comparer,
                FormatStringExpander formatStringExpander,
                DataFieldCollection dataFields,
                GroupMembershipBase groupMembership)
                : base(key, comparer, formatStringExpander, dataFields, groupMembership)
            {
                From = from;
                To = to;
            }

            protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem,
                FormatStringExpander.Token token, CultureInfo culture)
            {
                // Only From and To are expanded; this override does not call the base version, so
                // a {Key} macro is not filled in here. The item is reused or created only when one
                // of the two tokens matched.
                string replacement = null;

                if (token.Value == "From")
                {
                    replacement = ExpandFormat(From);
                }
                else if (token.Value == "To")
                {
                    replacement = ExpandFormat(To);
                }

                if (replacement != null)
                {
                    if (renderableItem == null)
                    {
                        renderableItem = new FormatStringExpander.TextItem();
                    }

                    renderableItem.Value = replacement;
                }
            }

            public override bool Belongs(object value)
            {
                // Builds the "From - To" key that IntervalGrouping.Compare recognizes: with From
                // "A" and To "M", Compare("A - M", "Cat") returns 0 because "Cat" is at or after
                // "A" and before "M", so the record belongs.
                return Comparer.Compare(string.Format("{0} - {1}", From, To), value) == 0;
            }
        }

        /// <summary>
        /// Groups string values by ranges given by IntervalDefinition objects, falling back to the
        /// value itself when no range holds it.
        /// </summary>
        public class IntervalGrouping : GroupMembershipBase<string>, IComparer, IPropertyManagerContainer
        {
            private static class PropertyIndex
            {
                public const int IgnoreCase = 0;
                public const int Intervals = 1;
            }

            private static readonly string[] PropertyNames = new string[2] { "IgnoreCase", "Intervals" };
            private PropertyManager Properties = new PropertyManager(PropertyNames, 0);
            /// <summary>
            /// Null until Intervals is read or loaded; both paths subscribe OnIntervalsChanged on
            /// the collection they store.
            /// </summary>
            private MonitoredCollection<IntervalDefinition> m_intervals;

            #region IPropertyManagerContainer Members

            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
                containers.Add(m_intervals, PropertyIndex.Intervals);
                return containers;
            }

            [CLSCompliant(false)]
            protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Own state, base at level + 1 slot 0, then the intervals at level + 1 from slot
                // 1; RestorePropertyManagers reads in the same order.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
                    out isAnyPropertySet, out isAnyPropertyDirty);
                GetPropertyManagerContainers().ResolveNestedProperties(ref Properties,
                    savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
            }

            [CLSCompliant(false)]
            protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                Properties.RestoreFromState(savedPropertyManagers, level, index);
                base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
                GetPropertyManagerContainers().RestorePropertyManagers(ref Properties,
                    savedPropertyManagers, level + 1, 1, reverseOperations);
            }

            protected override void ResetDirty()
            {
                base.ResetDirty();
                GetPropertyManagerContainers().ResetDirty(ref Properties);
            }

            protected override void MakeSetDirty()
            {
                base.MakeSetDirty();
                GetPropertyManagerContainers().MakeSetDirty(ref Properties);
            }

            #endregion

            [CLSCompliant(false)]
            protected override void Save(IPersistWriter writer)
            {
                base.Save(writer);
                // Base fields, Properties, then IgnoreCase on every save, then the intervals when
                // ShouldSerialize allows; Load reads them in that order.
                Properties.Save(writer);

                PersistableStyle persistStyle = writer.Style;
                writer.Write(PropertyNames[PropertyIndex.IgnoreCase], IgnoreCase);

                if (Properties.ShouldSerialize(writer, PropertyIndex.Intervals))
                {
                    writer.WriteCollection(PropertyNames[PropertyIndex.Intervals], m_intervals, typeof(MonitoredCollection<IntervalDefinition>), typeof(IntervalDefinition));
                }
            }

            [CLSCompliant(false)]
            protected override void Load(IPersistReader reader)
            {
                base.Load(reader);
                Properties.Load(reader);

                PersistableStyle persistStyle = reader.Style;
                bool diffSerialization = ((persistStyle & PersistableStyle.KeepOldValues) == 0);
                bool loaded = false;
                
                if (Properties.ShouldSerialize(reader, PropertyIndex.IgnoreCase))
                {
                    bool readValue = false;
                    loaded = reader.Read(PropertyNames[PropertyIndex.IgnoreCase], ref readValue);

                    if (loaded)
                    {
                        IgnoreCase = readValue;
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // A full load without an IgnoreCase entry brings back case-sensitive matching.
                    IgnoreCase = false;
                }

                loaded = false;

                if (Properties.ShouldSerialize(reader, PropertyIndex.Intervals))
                {
                    MonitoredCollection<IntervalDefinition> value = (MonitoredCollection<IntervalDefinition>)reader.ReadCollection(
                        PropertyNames[PropertyIndex.Intervals], m_intervals, typeof(MonitoredCollection<IntervalDefinition>), typeof(IntervalDefinition),
                        out loaded);

                    if (loaded)
                    {
                        m_intervals = Properties.Set(value, PropertyIndex.Intervals);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    // A missing collection becomes null in a full load; the next read of Intervals
                    // creates a new, empty, subscribed one.
                    m_intervals = Properties.Reset<MonitoredCollection<IntervalDefinition>>(PropertyIndex.Intervals, null);
                }

                // Subscribes change notification on the loaded collection, which did not go
                // through the Intervals getter.
                AfterLoad(reader);
            }

            /// <summary>
            /// Gets or sets whether to ignore case when grouping the records based on the interval values.
            /// </summary>
            public bool IgnoreCase { get; set; }

            /// <summary>
            /// Gets the collection of <see cref="IntervalDefinition"/> objects that helps determine
            /// the group the input <see cref="DataCollection"/> record gets placed into. 
            /// </summary>
            /// <remarks>
            /// If a record does not belong to any of the groups defined by <b>Intervals</b>, it is placed
            /// in a group keyed by its own value.
            /// </remarks>
            public Collection<IntervalDefinition> Intervals
            {
                get
                {
                    // Lazy creation subscribes OnIntervalsChanged, so definitions added later get
                    // their back-reference.
                    if (m_intervals == null)
                    {
                        m_intervals = new MonitoredCollection<IntervalDefinition>();
                        m_intervals.CollectionChanged += OnIntervalsChanged;
                    }

                    return m_intervals;
                }
            }

            private void OnIntervalsChanged(object sender, ListChangedEventArgs e)
            {
                // Gives each newly added definition a back-reference to this grouping, so its
                // From, To and Title setters can invalidate the data. Only ItemAdded events set
                // it, but every change invalidates.
                if (e.ListChangedType == ListChangedType.ItemAdded)
                {
                    m_intervals[e.NewIndex].GroupMembership = this;
                }

                InvalidateData();
            }

            private void AfterLoad(IPersistReader reader)
            {
                if (m_intervals != null)
                {
                    m_intervals.CollectionChanged += OnIntervalsChanged;
                }
            }

            protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, 
                SortDirection sortDirection, out bool supported)
            {
                // Builds the grouping tree from the first interval onward; supported is reported
                // true on every call.
                TreeGroupingExpression group = new TreeGroupingExpression();
                group.Tree = CreateCondition(0);
                supported = true;
                return group;
            }

            protected override IOperand<bool> CreateFilterConditionInternal(
                ILeafOperand left,
                ILeafOperand right)
            {
                // right.Value is cast to string and must be non-null, since CompareTo is called on
                // it. The first interval with From <= value <= To by String.CompareTo supplies the
                // bounds; with A..M, "Cat" yields field >= "A" && field <= "M".
                string value = (string)right.Value;
                ILeafOperand fromOperand = null;
                ILeafOperand toOperand = null;

                foreach (IntervalDefinition definition in Intervals)
                {
                    if (value.CompareTo(definition.From) >= 0 && value.CompareTo(definition.To) <= 0)
                    {
                        fromOperand = DataField.CreateLeafOperand(definition.From);
                        toOperand = DataField.CreateLeafOperand(definition.To);
                        break;
                    }
                }

                // No interval holds the value, so both bounds are the value itself, giving field
                // >= v && field <= v, an exact match.
                if (fromOperand == null)
                {
                    fromOperand = DataField.CreateLeafOperand(value);
                    toOperand = DataField.CreateLeafOperand(value);
                }

                return new And(CreateConditionOperand(
                    "greaterThanEqual",
                    left,
                    fromOperand),
                    CreateConditionOperand(
                    "lessThanEqual",
                    left,
                    toOperand));
            }

            /// <summary>
            /// Recursive chain over Intervals: each level tests from &lt;= field &lt; to and yields
            /// that interval's From, not its title, or else the next level; past the end it yields
            /// the field value itself. With A..M and M..T, "Kiwi" gives "A", "Rose" gives "M" and
            /// "Zed" gives "Zed".
            /// </summary>
            private IOperand<string> CreateCondition(int index)
            {
                IOperand<string> result = (IOperand<string>)DataField.CreateLeafOperand();

                // With NullUsage.AssumeValue the field operand is wrapped as IsNull(field) ?
                // NullValue as string : field, so null records fall into whichever interval holds
                // the substitute; both comparisons of this level share the wrapped operand, and it
                // is rebuilt at every level.
                if (DataField.NullUsage == NullUsage.AssumeValue)
                {
                    result = new StringCondition()
                    {
                        TestCondition = new StringIsNull()
                        {
                            Operand = result
                        },
                        TrueExpression = new StringLeaf()
                        {
                            Value = ConversionFunction(DataField.NullValue)
                        },
                        FalseExpression = result
                    };
                }

                if (index >= Intervals.Count)
                {
                    return result;
                }

                //    cond1 ? (cond2 ? "From1" : "From2") : ...
                //     |
                //   cond1 = "From1" <= val && val < "To1"
                string title = Intervals[index].Title;
                string from = Intervals[index].From;
                string to = Intervals[index].To;

                //    cond2 ? "From1" : "From2"
                //     |
                //   cond2 = "From2" <= val && val < "To2"
                IOperand<bool> condition = new And()
                {
                    RightHandOperand = new StringLessThan()
                    {
                        LeftHandOperand = result,
                        RightHandOperand = new StringLeaf()
                        {
                            Value = to
                        },
                        IgnoreCase = IgnoreCase
                    },
                    LeftHandOperand = new StringGreaterThanEqual()
                    {
                        LeftHandOperand = result,
                        RightHandOperand = new StringLeaf()
                        {
                            Value = from
                        },
                        IgnoreCase = IgnoreCase
                    }
                };

                // Both comparisons carry IgnoreCase, so the tree and CreateGroupFromValue use the
                // same case rule.
                return new StringCondition()
                {
                    TestCondition = condition,
                    TrueExpression = new StringLeaf() { Value = from },
                    FalseExpression = CreateCondition(index + 1)
                };
            }

            protected override GroupDefinition CreateGroupFromValue(
                object value,
                SortDirection sortDirection,
                FormatStringExpander formatStringExpander,
                DataFieldCollection dataFields)
            {
                // Membership here is From <= value < To, compared with IgnoreCase, so A..M holds
                // "Cat" but not "M". The first matching interval wins and gets a new expander
                // built from its Title; an unmatched value is keyed by its own string and gets a
                // clone of the shared, parsed expander.
                string stringValue = ConversionFunction(value);

                foreach (IntervalDefinition definition in Intervals)
                {
                    if (string.Compare(stringValue, definition.From, IgnoreCase) >= 0 &&
                        string.Compare(stringValue, definition.To, IgnoreCase) < 0)
                    {
                        return new StringIntervalGroupDefinition(
                            definition.Title,
                            definition.From,
                            definition.To,
                            this,
                            new FormatStringExpander(definition.Title),
                            dataFields,
                            this);
                    }
                }

                formatStringExpander.ParseXmlIfNeeded();
                formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();

                return new StringGroupDefinition(
                    stringValue,
                    this,
                    formatStringExpander,
                    dataFields,
                    this);
            }

            protected override IComparer GetComparer()
            {
                return this;
            }

            /// <summary>
            /// Asymmetric: when x is the "From - To" key of an interval and y lies in [From, To),
            /// the result is 0, which is how StringIntervalGroupDefinition.Belongs accepts a
            /// record. Other pairs fall back to string.Compare with IgnoreCase, and y is never
            /// checked for being a key.
            /// </summary>
            public int Compare(object x, object y)
            {
                string value1 = ConversionFunction(x);
                string value2 = ConversionFunction(y);

                foreach (IntervalDefinition definition in Intervals)
                {
                    // Key text is built the same way as in StringIntervalGroupDefinition.Belongs,
                    // e.g. "A - M"; key.Equals is an exact, case-sensitive match against x.
                    string key = string.Format("{0} - {1}", definition.From, definition.To);

                    if (key.Equals(value1) &&
                        string.Compare(value2, definition.From, IgnoreCase) >= 0 &&
                        string.Compare(value2, definition.To, IgnoreCase) < 0)
                    {
                        return 0;
                    }
                }

                return string.Compare(value1, value2, IgnoreCase);
            }

            /// <summary>
            /// Fallback groups use the {Key} macro; interval groups carry their own Title as their
            /// format instead.
            /// </summary>
            protected override string DefaultTitle
            {
                get { return @"{Key}"; }
            }

            /// <summary>
            /// Returns 0 whenever To is null or empty. When only From is empty, the result is To's
            /// first character measured from the space character, with a floor of 0, e.g. To = "C"
            /// gives 67 - 32 = 35.
            /// </summary>
            internal int ToNumericSize(string from, string to)
            {
                if ( (string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to)) || string.IsNullOrEmpty(to) )
                {
                    return 0;
                }

                if ( string.IsNullOrEmpty(from) )
                {
                    return Math.Max(0, to[0] - ' ');
                }

                int len = Math.Min(from.Length, to.Length);
                int result = 0;
                int factor = 1;

                for (int i = 0; i < len; i++)
                {
                    int digit = to[i] - from[i];

                    if (digit > 0)
                    {
                        digit = digit * factor;
                        result = result + digit;
                    }
                    else if (digit < 0)
                    {
                        break;
                    }

                    factor = factor / 10;
                }

                return result;
            }

            /// <summary>
            /// Editor control for this grouping, bound to this instance.
            /// </summary>
            protected override Control GetInputControlsInternal()
            {
                return new StringIntervalGroupMembershipUserControl { GroupMembership = this };
            }
        }

        /// <summary>
        /// One range with a title; after it is added to IntervalGrouping.Intervals it holds a
        /// back-reference to that grouping.
        /// </summary>
        public sealed class IntervalDefinition : IPropertyManagerContainer, IPersistable
        {
            private static class PropertyIndex
            {
                public const int From = 0;
                public const int To = 1;
                public const int Title = 2;
            }

            private static readonly string[] PropertyNames = new string[3] { "From", "To", "Title" };
            private PropertyManager Properties = new PropertyManager(PropertyNames);
            private string m_from;
            private string m_to;
            private string m_title;
            /// <summary>
            /// Set by IntervalGrouping when this definition is added to its collection; while it is
            /// null, property changes invalidate nothing.
            /// </summary>
            private GroupMembershipBase m_groupMembership;

            public IntervalDefinition()
            {
                // The default title uses the From and To macros that StringIntervalGroupDefinition
                // expands; it goes through the Title setter and so through Properties.Set.
                Title = @"{From} - {To}";
            }

            public IntervalDefinition(string from, string to)
                : this()
            {
                // The chained parameterless constructor has already set the default title before
                // the bounds are assigned.
                From = from;
                To = to;
            }

            public IntervalDefinition(string from, string to, string title)
                : this(from, to)
            {
                // Replaces the default title after the chained constructors have run.
                Title = title;
            }

            internal GroupMembershipBase GroupMembership
            {
                get
                {
                    return m_groupMembership;
                }
                set
                {
                    m_groupMembership = value;
                }
            }

            #region IPropertyManagerContainer Members

            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }

            private void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Saves this definition's own manager state at the given slot and reports its set
                // and dirty flags; there are no nested containers.
                Properties.SaveState(savedPropertyManagers, level, index);
                isAnyPropertySet = Properties.IsAnySet;
                isAnyPropertyDirty = Properties.IsAnyDirty;
            }

            void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index,
                bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                this.ResolveNestedProperties(savedPropertyManagers, level, index,
                    reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            }

            private void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                Properties.RestoreFromState(savedPropertyManagers, level, index);
            }

            void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index,
                bool reverseOperations)
            {
                this.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
            }

            private void ResetDirty()
            {
                Properties.ResetDirty();
            }

            void IPropertyManagerContainer.ResetDirty()
            {
                this.ResetDirty();
            }

            private void MakeSetDirty()
            {
                Properties.MakeSetDirty();
            }

            void IPropertyManagerContainer.MakeSetDirty()
            {
                this.MakeSetDirty();
            }

            #endregion

            #region IPersistable Members

            void IPersistable.Save(IPersistWriter writer)
            {
                this.Save(writer);
            }

            private void Save(IPersistWriter writer)
            {
                // Properties come first, then From, To and Title, each only when ShouldSerialize
                // allows; Load reads them back in the same order.
                Properties.Save(writer);

                PersistableStyle persistStyle = writer.Style;

                if (Properties.ShouldSerialize(writer, PropertyIndex.From))
                {
                    writer.Write(PropertyNames[PropertyIndex.From], m_from);
                }

                if (Properties.ShouldSerialize(writer, PropertyIndex.To))
                {
                    writer.Write(PropertyNames[PropertyIndex.To], m_to);
                }

                if (Properties.ShouldSerialize(writer, PropertyIndex.Title))
                {
                    writer.Write(PropertyNames[PropertyIndex.Title], m_title);
                }
            }

            void IPersistable.Load(IPersistReader reader)
            {
                this.Load(reader);
            }

            private void Load(IPersistReader reader)
            {
                // A load without KeepOldValues resets any of From, To or Title that the stream
                // lacks.
                Properties.Load(reader);

                PersistableStyle persistStyle = reader.Style;
                bool diffSerialization = ((persistStyle & PersistableStyle.KeepOldValues) == 0);
                bool loaded = false;
                
                if (Properties.ShouldSerialize(reader, PropertyIndex.From))
                {
                    string value = null;
                    loaded = reader.Read(
                        PropertyNames[PropertyIndex.From], ref value);

                    if (loaded)
                    {
                        m_from = Properties.Set(value, PropertyIndex.From);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    ResetFrom();
                }

                loaded = false;
                
                if (Properties.ShouldSerialize(reader, PropertyIndex.To))
                {
                    string value = null;
                    loaded = reader.Read(
                        PropertyNames[PropertyIndex.To], ref value);

                    if (loaded)
                    {
                        m_to = Properties.Set(value, PropertyIndex.To);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    ResetTo();
                }

                loaded = false;
                
                if (Properties.ShouldSerialize(reader, PropertyIndex.Title))
                {
                    string value = null;
                    loaded = reader.Read(
                        PropertyNames[PropertyIndex.Title], ref value);

                    if (loaded)
                    {
                        m_title = Properties.Set(value, PropertyIndex.Title);
                    }
                }

                if (diffSerialization && !loaded)
                {
                    ResetTitle();
                }
            }

            #endregion

            #region Implementation of IPropertyPersist

            [System.Reflection.Obfuscation(Exclude = true)] 
            private bool ShouldSerializeFrom()
            {
                return Properties.IsSet(PropertyIndex.From);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [HiddenAPI]
            public void ResetFrom()
            {
                // Properties.Reset returns the supplied default, null, and clears the set flag
                // without invalidating the owning grouping.
                m_from = Properties.Reset<string>(PropertyIndex.From, null);
            }

            [System.Reflection.Obfuscation(Exclude = true)] 
            private bool ShouldSerializeTo()
            {
                return Properties.IsSet(PropertyIndex.To);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [HiddenAPI]
            public void ResetTo()
            {
                m_to = Properties.Reset<string>(PropertyIndex.To, null);
            }

            [System.Reflection.Obfuscation(Exclude = true)] 
            private bool ShouldSerializeTitle()
            {
                return Properties.IsSet(PropertyIndex.Title);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [HiddenAPI]
            public void ResetTitle()
            {
                m_title = Properties.Reset<string>(PropertyIndex.Title, null);
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets the lower boundary of the interval.
            /// </summary>
            public string From
            {
                get
                {
                    return m_from;
                }
                set
                {
                    // Stored through Properties.Set, after which the owning grouping, if there is
                    // one, invalidates its data.
                    m_from = Properties.Set(value, PropertyIndex.From);

                    if ( m_groupMembership != null )
                    {
                        m_groupMembership.InvalidateData();
                    }
                }
            }

            /// <summary>
            /// Gets or sets the upper boundary of the interval.
            /// </summary>
            public string To
            {
                get
                {
                    return m_to;
                }
                set
                {
                    // Same pattern as From: stored through Properties.Set, then the owner, if any,
                    // is invalidated.
                    m_to = Properties.Set(value, PropertyIndex.To);

                    if ( m_groupMembership != null )
                    {
                        m_groupMembership.InvalidateData();
                    }
                }
            }

            /// <summary>
            /// Gets or sets the title of the group for which this interval is defined.
            /// </summary>
            public string Title
            {
                get
                {
                    return m_title;
                }
                set
                {
                    // A title change also invalidates, since the title is the format used to
                    // render the group's name.
                    m_title = Properties.Set(value, PropertyIndex.Title);

                    if ( m_groupMembership != null )
                    {
                        m_groupMembership.InvalidateData();
                    }
                }
            }

            #endregion

            /// <summary>
            /// Shows the title, which by default is the unexpanded "{From} - {To}" text.
            /// </summary>
            public override string ToString()
            {
                return Title;
            }
        }
    }
}
