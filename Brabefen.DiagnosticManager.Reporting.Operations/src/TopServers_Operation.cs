/*
 * Builds the top servers report for a farm. One remote call fills five datasets, and private
 * helpers reshape the alert, CPU, memory and disk data into tables tagged by ListID. Data sources
 * are added in two stages. getReportDataRemote only fetches the data and creates an empty
 * ReportDataSources dictionary. The tables are registered later, by buildReportParameterList for
 * Telerik and by BuildReportParameterRDL for the RDL path, so either must run after
 * getReportDataRemote. Both add under ReportDataSourceName, so running both against the same
 * dictionary makes Dictionary.Add throw.
 */
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using System;
using System.Data;
using System.Collections.Generic;
using Telerik.Reporting;
using Brabefen.DiagnosticManager.ServerAPI;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class TopServers_Operation : ReportOperation
    {
        #region Class variables
        private DataSet _alertsDataSet;
        private DataSet _cpuDataSet;
        private DataSet _diskDataSet;
        private DataSet _memoryDataSet;
        private DataSet _iisDataSet;
        #endregion Class variables

        #region Constructure(s)

        public TopServers_Operation(Interfaces.Report report)
            : base(report)
        {
        }

        #endregion Constructure(s)

        #region Abstract Report.IReportOperation implementations

        public override void getReportDataRemote()
        {
            var report = Report as Entities.TopServers_Report;

            // All five datasets come back through ref parameters, and report.NumServers is passed
            // through unchanged.
            API.RemoteControl.Report_TopServers(report.FarmID, Report.Start, Report.End, report.NumServers, ref _alertsDataSet, ref _cpuDataSet, ref _diskDataSet, ref _memoryDataSet, ref _iisDataSet);

            // The dictionary is left empty here; the parameter-building methods fill it and depend
            // on this call having created it.
            Report.ReportDataSources = new Dictionary<string, DataTable>();
        }

        /// <summary>
        /// Defines the shared column layout for every table in this class: server identity, a
        /// ListID tag, five performance metrics and three alert counters. The Rows.Add calls rely
        /// on this positional order.
        /// </summary>
        private DataTable createDataTable()
        {
            DataTable d = new DataTable();
            d.Columns.Add("SPServerID", typeof(int));
            d.Columns.Add("ServerName", typeof(string));
            d.Columns.Add("FarmNameFriendly", typeof(string));
            d.Columns.Add("ListID", typeof(int));
            d.Columns.Add("ProcessorTimePercent", typeof(float));
            d.Columns.Add("DiskTimePercent", typeof(float));
            d.Columns.Add("OSMemoryUsagePercent", typeof(float));
            d.Columns.Add("OSAvailableMemoryInKilobytes", typeof(float));
            d.Columns.Add("OSTotalPhysicalMemoryInKilobytes", typeof(float));
            d.Columns.Add("AlertCount", typeof(int));
            d.Columns.Add("WarningCount", typeof(int));
            d.Columns.Add("CriticalCount", typeof(int));
            return d;
        }

        /// <summary>
        /// Copies only the alert ranking, tagged ListID 1, with zeros in all five metric columns.
        /// The source table must contain SPServerID, ServerName, FarmNameFriendly and the three
        /// count columns.
        /// </summary>
        private DataTable createDataSourceForTelerikAlerts()
        {


            DataTable d = createDataTable();

            int listid = 1;
            foreach (DataRow row in _alertsDataSet.Tables[0].Rows)
            {
                d.Rows.Add(
                    row["SPServerID"],
                    row["ServerName"],
                    row["FarmNameFriendly"],
                    listid,
                    0,0,0,0,0,
                    row["AlertCount"],
                    row["WarningCount"],
                    row["CriticalCount"]);

            }

            return d;
        }

        /// <summary>
        /// Walks ListID 2, 3 and 4, taking the CPU, memory and disk tables in that order, and
        /// copies all five metric columns from every row. FarmNameFriendly is left empty and the
        /// alert counts are zero. Each of the three source tables must carry all five metric
        /// columns, or the DataRow indexer throws ArgumentException. For example, a CPU table with
        /// 2 rows and memory and disk tables with 1 row each yield four rows tagged 2, 2, 3, 4.
        /// </summary>
        private DataTable createDataSourceForTelerik()
        {
            DataTable d = createDataTable();
            DataTable f;

            int listid = 2;
            // The loop stops after ListID 4, so any value reaching the final else is 4 and selects
            // the disk table.
            while(listid < 5)
            {
                if(listid == 2)
                    f = _cpuDataSet.Tables[0];
                else if(listid == 3)
                    f = _memoryDataSet.Tables[0];
                else
                    f = _diskDataSet.Tables[0];

                foreach (DataRow row in f.Rows)
                {
                    d.Rows.Add(
                        row["SPServerID"],
                        row["ServerName"],
                        "",
                        listid,
                        row["ProcessorTimePercent"],
                        row["DiskTimePercent"],
                        row["OSMemoryUsagePercent"],
                        row["OSAvailableMemoryInKilobytes"],
                        row["OSTotalPhysicalMemoryInKilobytes"],
                        0,
                        0,
                        0
                        );
                }
                listid++;
            }

            return d;
        }

        /// <summary>
        /// Produces the alert rows tagged ListID 1 first, then the CPU, memory and disk blocks
        /// tagged 2 to 4, in one table. This is the single source the RDL path binds to.
        /// </summary>
        private DataTable createDataSource()
        {
            DataTable d = createDataTable();

            int listid = 1;
            foreach (DataRow row in _alertsDataSet.Tables[0].Rows)
            {
                d.Rows.Add(
                    row["SPServerID"],
                    row["ServerName"],
                    row["FarmNameFriendly"],
                    listid,
                    0,0,0,0,0,
                    row["AlertCount"],
                    row["WarningCount"],
                    row["CriticalCount"]);

            }
            listid = 2;
            DataTable f;

            while (listid < 5)
            {
                if (listid == 2)
                    f = _cpuDataSet.Tables[0];
                else if (listid == 3)
                    f = _memoryDataSet.Tables[0];
                else
                    f = _diskDataSet.Tables[0];

                foreach (DataRow row in f.Rows)
                {
                    d.Rows.Add(
                        row["SPServerID"],
                        row["ServerName"],
                        "",
                        listid,
                        row["ProcessorTimePercent"],
                        row["DiskTimePercent"],
                        row["OSMemoryUsagePercent"],
                        row["OSAvailableMemoryInKilobytes"],
                        row["OSTotalPhysicalMemoryInKilobytes"],
                        0,
                        0,
                        0
                        );
                }
                listid++;
            }

            return d;
        }

        public override void buildReportParameterList()
        {
            var report = Report as Entities.TopServers_Report;
            // DateRange uses local-converted short dates in the current culture. UTCStart and
            // UTCEnd below format the unconverted Report.Start and Report.End as yyyy/MM/dd
            // HH:mm:ss with the invariant culture, so their text does not vary with machine
            // culture.
            DateTime localStart = Report.Start.ToLocalTime();
            DateTime localEnd = Report.End.ToLocalTime();

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report.FarmName));
            Report.ReportParameters.Add(new ReportParameter("NumServers", ReportParameterType.String, report.NumServers.ToString()));
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            // The start and end are taken from Report.Start and Report.End.
            Report.ReportParameters.Add(new ReportParameter("UTCStart", ReportParameterType.String, Report.Start.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParameters.Add(new ReportParameter("UTCEnd", ReportParameterType.String, Report.End.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParameters.Add(new ReportParameter("Period", ReportParameterType.String, "1"));

            // Registers the metric table under the report's data source name and the alert table
            // under its own key. ReportDataSources must already exist from getReportDataRemote,
            // and each key can be added only once per dictionary.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, createDataSourceForTelerik());
            Report.ReportDataSources.Add("spGetTopServersAlerts", createDataSourceForTelerikAlerts());
        }
        
        #endregion Abstract Report.IReportOperation implementations

        /// <summary>
        /// Fills the RDL parameter list with the same values as buildReportParameterList. It
        /// registers the combined table from createDataSource, so the RDL layout receives alerts
        /// and metrics in one source rather than two.
        /// </summary>
        public override void BuildReportParameterRDL()
        {     
            var report = Report as Entities.TopServers_Report;
            DateTime localStart = Report.Start.ToLocalTime();
            DateTime localEnd = Report.End.ToLocalTime();

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            // executionStart is read from the clock again here, so it can differ from the value in
            // the Telerik list.
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("NumServers", report.NumServers.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStart", Report.Start.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEnd", Report.End.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Period", "1"));

            Report.ReportDataSources.Add(Report.ReportDataSourceName, createDataSource());
        }
    }
}
