/*
 * Describes one named, typed attribute with a value and a comparability flag. The full constructor
 * copies each argument as given. The parameterless one starts Name and Type as empty strings and
 * Value as a new AttributeValue, so reading them does not hit null; IsComparable stays false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Attribute
    {
        [Key, DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public AttributeValue Value { get; set; }
        [DataMember]
        public bool IsComparable { get; set; }

        public Attribute(string name, string type, AttributeValue value, bool isComparable)
        {
            Name = name;
            Type = type;
            Value = value;
            IsComparable = isComparable;
        }

        public Attribute()
        {
            Name = "";
            Type = "";
            Value = new AttributeValue();
        }
    }
}
