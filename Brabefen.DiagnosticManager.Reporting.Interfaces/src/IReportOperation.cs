/*
 * Declares what a report implementation offers: fetching its data, building Telerik and RDL
 * parameter lists, turning a Report into an XML string and back, creating a Telerik instance
 * report source and exporting it.
 */
using System;
using System.Collections.Generic;
using Telerik.Reporting;


namespace Brabefen.DiagnosticManager.Reporting.Interfaces
{
    public interface IReportOperation
    {
        /// <summary>
        /// Maps int keys to double values, and is settable so a caller can replace the whole map.
        /// </summary>
        Dictionary<int, double> FocedMaxValues { get; set; }

        void getReportDataRemote();
        void buildReportParameterList();
        string SerializeReport(Report report);
        Report DeSerializeReport(string XmlString, Type ReportType);
        InstanceReportSource GetTelerikReportInstance();
        void BuildReportParameterRDL();
        string ExportReport(InstanceReportSource reportSource, string fileName, string format, bool includeTimeStampInName);
        /// <summary>
        /// Unlike ExportReport, takes the Report too and returns a list of strings.
        /// </summary>
        List<string> ExportReportToCsvFormat(InstanceReportSource reportSource, Telerik.Reporting.Report report, string fileName, string format, bool includeTimeStampInName);
    }
}
