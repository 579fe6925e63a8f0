/*
 * Holds a mixed, XML-serializable list of report parameters and converts or searches it. The
 * XmlArrayItem attributes let XmlSerializer write and read each concrete subclass under its own
 * element name inside the one Parameters array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Telerik.Reporting;


namespace Brabefen.DiagnosticManager.Reporting.Interfaces
{
    [Serializable]
    public class DmReportParameterList
    {
        [XmlArray()]
        [XmlArrayItem(typeof(TextParameter))]
        [XmlArrayItem(typeof(BooleanParameter))]
        [XmlArrayItem(typeof(DateTimeParameter))]
        [XmlArrayItem(typeof(IntegerListParameter))]
        [XmlArrayItem(typeof(StringListParameter))]
        public List<DmReportParameter> Parameters { get; set; }

        public List<ReportParameter> BuildTelerikReportParameters()
        {
            // Keeps the order of Parameters, and throws if Parameters is null.
            return Parameters.Select(p => p.BuildTelerikReportParameter()).ToList();
        }

        public E GetParameter<E>(string name)  where E : DmReportParameter
        {
            // Returns the first parameter of type E with exactly this name, or null if there is
            // none.
            return Parameters.OfType<E>().Where(x => x.Name == name).FirstOrDefault();
        }
        
    }
}
