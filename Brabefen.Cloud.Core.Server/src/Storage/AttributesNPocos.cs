namespace Brabefen.Cloud.Core.Server.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Maps an entity property to a storage column whose name differs from the property name.
    /// </summary>
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string columnName)
        {
            this.ColumnName = columnName;
        }

        public string ColumnName { get; set; }


        public static string GetColumnName(System.Reflection.PropertyInfo item)
        {
            // Resolves the name without renaming keys to Azure table key columns.
            return GetColumnName(item, false);
        }

        /// <summary>
        /// Resolution order: the property name, then the ColumnAttribute override, then
        /// (optionally) the key renames, which take precedence over both.
        /// </summary>
        public static string GetColumnName(System.Reflection.PropertyInfo item, bool renameKeyProperties)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }

            string columnName = item.Name;

            // Attributes are also looked up on inherited members, because the inherit flag is
            // true.
            var internalProp = item.GetCustomAttribute(typeof(InternalStorageIgnore), true) as InternalStorageIgnore;
            var ignoreProp = item.GetCustomAttribute(typeof(StorageIgnore), true) as StorageIgnore;

            // Ignored properties have no column, so any lookup for one throws instead of returning
            // a name.
            if (internalProp != null || ignoreProp != null)
            {
                throw new ArgumentNullException(nameof(item), string.Format("Property {0} does not exist in the storage layer", columnName));
            }

            var columnAttr = item.GetCustomAttribute(typeof(ColumnAttribute), true) as ColumnAttribute;
            if (columnAttr != null)
            {
                columnName = columnAttr.ColumnName;
            }

            // For Azure tables, a RowKey-marked property maps to "RowKey", and a property named
            // "Tenant" maps to "PartitionKey".
            if (renameKeyProperties)
            {
                // The row-key attribute is checked first, so a Tenant property that also carries
                // it maps to "RowKey".
                if (item.GetCustomAttributes(typeof(AzureTableRowKeyAttribute), true).Count() > 0)
                {
                    columnName = "RowKey";
                }
                else if (item.Name == "Tenant")
                {
                    columnName = "PartitionKey";
                }
            }

            return columnName;
        }
    }

    /// <summary> Allows allows for Property Alias's to be defined for Dynamic Format replacement efforts </summary>
    public class PropertyAliasAttribute : Attribute
    {
        private List<string> _propertyAliases;

        /// <summary> Constructor </summary>
        /// <param name="propertyAliases"> A CSV string of Aliases an object is known by </param>
        public PropertyAliasAttribute(string propertyAliases)
        {
            // The input is split on commas and each alias is trimmed: "Id, Key" gives "Id" and
            // "Key". A null input throws here. Empty segments are kept as empty aliases.
            string[] tokens
                = propertyAliases.Split(new[] { ',' });

            // The list is always null at this point, since this is the only constructor.
            if (_propertyAliases == null) { _propertyAliases = new List<string>(); }

            foreach (string token in tokens)
            {
                _propertyAliases.Add(token.Trim());
            }
        }

        public Boolean ContainsPropertyAlias(string propertyAlias)
        {
            // Matching ignores case, so "ID" matches the alias "id".
            return _propertyAliases.Any(p => p.Equals(propertyAlias, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    #region Ignore
    /// <summary>
    /// Used to designate a property that is in our server domain, but can not have any interactions with our storage layer. 
    /// The result of using this attribute is very similar to the convention of using the camel case property name with an internal modifier. 
    /// While not ideal, it is sometimes necessary in cases where the desired convention conflicts other existing conventions - you cannot create two properties with the same name, even if they are differentiated by case.
    /// More specifically this means that our storage layer will not try to read or write to this proeprty, or return this property as a return value from any of our methods, nor will it 
    /// break serializaton for our platform layer.
    /// </summary>
    internal class InternalStorageIgnore : Attribute
    {
        public InternalStorageIgnore()
        { }
    }

    /// <summary>
    /// Used to indicate that a prpoerty is not actually part of our storage entity and is in fact a runtime property. 
    /// Our storage layer will specifically ignore this property and not attempt to read or write to it, additionally it will not break serializtion for our platform code, however serizliatoin on the web-app may throw an exception.
    /// </summary>
    public class StorageIgnore : Attribute
    {
        public StorageIgnore()
        { }
    }
    #endregion

    #region POCO
    /// <summary>
    /// Wraps raw JSON text. ToString returns the raw text, so it is null when Value is unset.
    /// </summary>
    public class JsonString
    {
        public string Value;

        public JsonString()
        {
        }

        public JsonString(string val)
        {
            Value = val;
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class JsonKeyAttribute : Attribute
    {
        public JsonKeyAttribute()
        { }
    }

    public class JsonFileAttribute : Attribute
    {
        public JsonFileAttribute()
        { }
    }

    public class SqlKeyAttribute : Attribute
    {
        public SqlKeyAttribute()
        { }
    }

    public class SqlForeignKeyAttribute : Attribute
    {
        public SqlForeignKeyAttribute(string tableName)
        {
            this.TableName = tableName;
        }

        public string TableName { get; set; }
    }

    /// <summary> This is the name we will use when inserting records into our storage layer. </summary>
    public class SqlTableAttribute : Attribute
    {
        public SqlTableAttribute(string tableName)
        {
            this.TableName = tableName;
        }

        public string TableName { get; set; }
    }

    public class SqlReadOnlyAttribute : Attribute
    {
        public SqlReadOnlyAttribute()
        { }
    }

    public class AzureTableRowKeyAttribute : Attribute
    {
        public AzureTableRowKeyAttribute()
        { }
    }

    public class AzureTablePartitionKeyAttribute : Attribute
    {
        public AzureTablePartitionKeyAttribute()
        { }
    }
    #endregion
}
