/*
 * Fetches the document composition data for one farm and exposes its first table as the report's
 * default data source. It then builds the farm identity parameters for both the Telerik report and
 * the Report Viewer control. Both overrides cast Report to FarmDocumentComposition_Report, so that
 * is the report type the constructor must receive. No start or end date is read here.
 */
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;
using System;
using System.Collections.Generic;
using System.Data;
using ReportParameter = Telerik.Reporting.ReportParameter;
using ReportParameterType = Telerik.Reporting.ReportParameterType;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    #region Document Composition
    /// <summary>
    /// Document Composition
    /// </summary>
    public class FarmDocumentComposition_Operation : ReportOperation
    {
        /// <summary>
        /// Document Composition
        /// </summary>
        /// <param name="report"></param>
        public FarmDocumentComposition_Operation(Report report)
            : base(report)
        { }

        /// <summary>
        /// Document Composition
        /// </summary>
        public override void getReportDataRemote()
        {
            // With as, a report of another type gives null, and r.FarmID then throws.
            FarmDocumentComposition_Report r = Report as FarmDocumentComposition_Report;

            // A single call per fetch, keyed only by the farm ID.
            DataSet dataSet = API.RemoteControl.Report_GetDocumentCompositionFarm(r.FarmID);

            Report.ReportDataSources = new Dictionary<string, DataTable>();
            // Only the first table is registered, under the report's default source name. A
            // DataSet with no tables makes Tables[0] throw before the dictionary is filled.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, dataSet.Tables[0]);
        }

        /// <summary>
        /// Document Composition
        /// </summary>
        public override void buildReportParameterList()
        {
            FarmDocumentComposition_Report r = Report as FarmDocumentComposition_Report;

            #region Telerik Report Parameters

            // Each call replaces the list, so repeated builds never duplicate a parameter. The
            // initial capacity of 1 only sizes the first allocation.
            Report.ReportParameters = new List<ReportParameter>(1);

            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, r.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, r.FarmName));

            #endregion

            #region RDLC Report Parameters (Report Viewer Control)

            // These three names and values must stay the same as the Telerik list above, since
            // each renderer reads its own list. executionStart is read from the clock a second
            // time here.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);

            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", r.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", r.FarmName));

            #endregion
        }
    }
    #endregion
}
