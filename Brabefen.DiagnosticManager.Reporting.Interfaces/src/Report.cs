/*
 * Defines the serializable base for reports and the reporting periods a user can pick. Subclasses
 * supply names, paths and the data source name through abstract properties. The base keeps the
 * sort settings and the reporting window. Its data tables and its Telerik and RDL parameter lists
 * exist only at runtime, because both serializers skip them. GetEnumFromDescription maps display
 * text back to an enum value, such as a ReportingPeriod chosen by its Description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Telerik.Reporting;

namespace Brabefen.DiagnosticManager.Reporting.Interfaces
{
    /// <summary>
    /// Each Description is the display text; GetEnumFromDescription maps it, or the member name,
    /// back to the value, so "Today" gives LastDay.
    /// </summary>
    public enum ReportingPeriod
    {
        [Description("None")]
        None,
        [Description("Last 4 hours")]
        Last4Hrs,
        [Description("Last 8 hours")]
        Last8Hrs,
        [Description("Last 12 hours")]
        Last12Hrs,
        [Description("Last 24 hours")]
        Last24Hrs,
        [Description("Last 48 hours")]
        Last48Hrs,
        [Description("Today")]
        LastDay,
        [Description("Last 7 Days")]
        Last7Days,
        [Description("Last 30 Days")]
        Last30Days,
        [Description("Last 60 Days")]
        Last60Days,
        [Description("Last 180 Days")]
        Last180Days,
        [Description("Custom Range")]
        Custom,
        [Description("Last Collected")]
        LastCollected
    }

    [Serializable]
    public abstract class Report
    {
        #region Instance Properties
        /// <summary>
        /// Maps a string key to a DataTable; it is not serialized, so it must be filled again after
        /// deserialization.
        /// </summary>
        [IgnoreDataMember()]
        [XmlIgnore()]
        public Dictionary<string, DataTable> ReportDataSources { get; set; }

        public abstract string ReportFriendlyName { get; }
        public abstract string ReportTitle { get; }
        public abstract string ReportPathTelerik { get; }
        public abstract string ReportPathRDL { get; }
        public abstract string ReportDataSourceName { get; }

        [DataMember()]
        public int ColumnSort { get; set; }
        [DataMember()]
        public bool Asc { get; set; }

        [IgnoreDataMember()]
        [XmlIgnore()]
        public List<ReportParameter> ReportParameters { get; set; }

        [IgnoreDataMember()]
        [XmlIgnore()]
        public List<Microsoft.Reporting.WinForms.ReportParameter> ReportParametersRDL { get; set; }

        /// <summary>
        /// Together with Start and End this sets the time window; Custom is the member named for an
        /// explicit range.
        /// </summary>
        [Category("Report Parameters")]
        public ReportingPeriod ReportingPeriod { get; set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        #endregion 

        #region Instance Methods
        /// <summary>
        /// Scans the fields of enum T and returns the first one whose Description or name equals
        /// the text exactly; "Last 7 Days" and "Last7Days" both give Last7Days.
        /// </summary>
        public static T GetEnumFromDescription<T>(string description)
        {
            Type type = typeof (T);
            // Any non-enum type is rejected before reflection starts.
            if (!type.IsEnum)
                throw new InvalidOperationException();

            foreach (FieldInfo field in type.GetFields())
            {
                DescriptionAttribute attribute = Attribute.GetCustomAttribute(field, typeof (DescriptionAttribute)) as DescriptionAttribute;
                // Description is checked before the field name, and both comparisons are
                // case-sensitive.
                if (attribute != null && attribute.Description == description)
                    return (T)field.GetValue(null);

                if (field.Name == description)
                    return (T)field.GetValue(null);
            }

            // Text that matches nothing gives default(T), the zero value, which for
            // ReportingPeriod is None, so unknown text looks the same as picking None.
            return default(T);
        }
        #endregion
    }
}
