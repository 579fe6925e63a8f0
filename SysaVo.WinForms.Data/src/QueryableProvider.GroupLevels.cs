namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;

    using SysaVo.WinForms.Internal;
    using SysaVo.WinForms.Data.Internal;

    public partial class QueryableProvider
    {
        /// <summary>
        /// One grouping level pushed into the query: the grouped field, the key selector built for
        /// it and the name of its key member.
        /// </summary>
        private sealed class GroupLevel
        {
            public DataField Field;
            public LambdaExpression Expression;
            public string Name;
        }

        /// <summary>
        /// One ordering level: the field it sorts by (its SortDirection gives the direction) and the
        /// key selector, built from the field's data path when none was set.
        /// </summary>
        private struct CachedRow
        {
            private DataField field;
            private LambdaExpression selector;

            public DataField GetField()
            {
                return field;
            }

            public void SetField(DataField value)
            {
                field = value;
            }

            public void AddSortExpression(DataField value)
            {
                field = value;
            }

            public LambdaExpression GetSelector()
            {
                return selector;
            }

            public void SetSelector(LambdaExpression value)
            {
                selector = value;
            }

            public void SetExpression(LambdaExpression value)
            {
                selector = value;
            }
        }

        /// <summary>
        /// Edits are applied with their raw values, so there is nothing to format.
        /// </summary>
        void IUpdateableDataProvider.Format(EditingDetailsCollection details)
        {
        }

        private sealed partial class DataGroup
        {
            /// <summary>
            /// Builds the query for the source rows of one grouped result row.
            /// </summary>
            public delegate IQueryable ModifiedQueryFunction(object item, LambdaExpression filter, GroupLevel[] levels);

            /// <summary>
            /// Reads a column of a grouped result row when given a group or such a row, and the
            /// matching source property when given a source row (or its wrapper).
            /// </summary>
            public sealed class GroupPropertyDescriptor : TypedPropertyDescriptor, IGroupPropertyDescriptor
            {
                private PropertyDescriptor groupDescriptor;
                private PropertyDescriptor itemDescriptor;

                public GroupPropertyDescriptor(PropertyDescriptor groupDescriptor, PropertyDescriptor itemDescriptor)
                    : base(groupDescriptor.Name, groupDescriptor.PropertyType)
                {
                    this.groupDescriptor = groupDescriptor;
                    this.itemDescriptor = itemDescriptor;
                }

                public int ColumnIndex { get; set; }

                PropertyDescriptor IGroupPropertyDescriptor.InnerPropertyDescriptor
                {
                    get { return itemDescriptor ?? groupDescriptor; }
                }

                public override object GetValue(object component)
                {
                    DataGroup group = component as DataGroup;
                    if (group != null)
                        component = group.source;
                    GroupItemWrapper wrapper = component as GroupItemWrapper;
                    if (wrapper != null)
                        component = wrapper.GetWrappedValue();
                    if (itemDescriptor == null || groupDescriptor.ComponentType.IsInstanceOfType(component))
                        return groupDescriptor.GetValue(component);
                    return itemDescriptor.GetValue(component);
                }
            }

            /// <summary>
            /// Loads the group's source rows once, on first use.
            /// </summary>
            private void EnsureItems()
            {
                if (items != null)
                    return;
                List<IDataGroupItem> list = new List<IDataGroupItem>();
                IQueryable query = queryFunction(source, keySelector, levels);
                if (query != null)
                    foreach (object row in query)
                    {
                        IDataGroupItem item = new GroupItemWrapper(row);
                        item.Parent = this;
                        list.Add(item);
                    }
                items = list.ToArray();
            }

            /// <summary>
            /// Builds the group definition (title) from this group's value of its field.
            /// </summary>
            private void CreateDefinition()
            {
                definition = field.GroupMembership.CreateGroupFromValue(field.GetValue(this), field.SortDirection, fields);
                definition.Group = this;
            }

            /// <summary>
            /// The row count the query reported for the group, without loading the rows.
            /// </summary>
            public int Count
            {
                get
                {
                    if (groupProperty != null)
                        return Convert.ToInt32(groupProperty.GetValue(source));
                    EnsureItems();
                    return items.Length;
                }
            }

            public IDataGroupItem this[int index]
            {
                get
                {
                    EnsureItems();
                    return items[index];
                }
            }

            object IIndexableEnumerable.this[int index]
            {
                get { return this[index]; }
            }

            public string GetDisplayValue(DataField dataField)
            {
                if (dataField == null || field == null)
                    return null;
                if (dataField.ID == field.ID)
                    return ((IDataGroup)this).Title;
                if (parentGroupRef != null)
                    return parentGroupRef.GetDisplayValue(dataField);
                return null;
            }

            public override string ToString()
            {
                return ((IDataGroup)this).Title;
            }

            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return new AttributeCollection(new Attribute[0]);
            }

            string ICustomTypeDescriptor.GetClassName()
            {
                return typeof(DataGroup).Name;
            }

            string ICustomTypeDescriptor.GetComponentName()
            {
                return null;
            }

            TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return null;
            }

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return null;
            }

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return null;
            }

            object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
            {
                return null;
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
            {
                return properties;
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return properties;
            }

            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }
        }
    }
}
