/*
 * Models named report parameters as XML-serializable values that can each turn themselves into a
 * Telerik ReportParameter. The abstract base holds the shared Name and declares the conversion.
 * Each subclass adds one typed value (text, flag, date, integer list or string list) and sets the
 * matching ReportParameterType. A caller fills the properties, for example by XML deserialization,
 * then calls BuildTelerikReportParameter to get a Telerik object with the same name and value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Telerik.Reporting;

namespace Brabefen.DiagnosticManager.Reporting.Interfaces
{
    [Serializable]
    public abstract class DmReportParameter
    {
        /// <summary>
        /// Copied unchanged into the Telerik parameter's Name; DmReportParameterList.GetParameter
        /// matches against it with exact, case-sensitive equality.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Every override builds a new ReportParameter on each call and caches nothing, so property
        /// changes show up in the next result.
        /// </summary>
        public abstract ReportParameter BuildTelerikReportParameter();
    }

    [Serializable]
    public class TextParameter : DmReportParameter
    {
        public string Text { get; set; }

        public override ReportParameter BuildTelerikReportParameter()
        {
            return new ReportParameter
                       {
                           Name = Name,
                           Type = ReportParameterType.String,
                           Value = Text
                       };
        }
    }

    [Serializable]
    public class BooleanParameter : DmReportParameter
    {
        /// <summary>
        /// Stored as a bool and passed to Value as a bool, paired with ReportParameterType.Boolean.
        /// </summary>
        public bool State { get; set; }

        public override ReportParameter BuildTelerikReportParameter()
        {
            return new ReportParameter
                       {
                           Name = Name,
                           Type = ReportParameterType.Boolean,
                           Value = State
                       };
        }
    }

    [Serializable]
    public class DateTimeParameter : DmReportParameter
    {
        public DateTime Date { get; set; }

        public override ReportParameter BuildTelerikReportParameter()
        {
            return new ReportParameter
                       {
                           Name = Name,
                           Type = ReportParameterType.DateTime,
                           MultiValue = true,
                           Value = Date
                       };
        }
    }

    [Serializable]
    public class IntegerListParameter : DmReportParameter
    {       
        /// <summary>
        /// Serialized as an Items element holding one Item child per integer.
        /// </summary>
        [XmlArray()]
        [XmlArrayItem("Item")]
        public List<int> Items { get; set; }

        public override ReportParameter BuildTelerikReportParameter()
        {
            // MultiValue is set because Value receives the whole Items list rather than a single
            // integer.
            return new ReportParameter
                       {
                           Name = Name,
                           Type = ReportParameterType.Integer,
                           MultiValue = true,
                           Value = Items
                       };
        }
    }

    [Serializable]
    public class StringListParameter : DmReportParameter
    {
        /// <summary>
        /// Same XML layout as IntegerListParameter, with one Item child per string.
        /// </summary>
        [XmlArray()]
        [XmlArrayItem("Item")]
        public List<string> Items { get; set; }

        public override ReportParameter BuildTelerikReportParameter()
        {
            return new ReportParameter
            {
                Name = Name,
                Type = ReportParameterType.String,
                MultiValue = true,
                Value = Items
            };
        }
    }
}
