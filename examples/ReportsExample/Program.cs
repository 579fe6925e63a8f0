// Runs each report operation the way the management console does (the console itself is not in
// the tree): creates the report entity with its parameters and its operation, fetches the data
// from the running collection service, builds both parameter lists and prints them. Then the page
// status rows, a report's XML round trip and the CSV exports. --load FILE first loads farm data
// into the service's repository (the collection the service would do from a live farm).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Operations;
using Brabefen.DiagnosticManager.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace ReportsExample
{
    /// <summary>
    /// Reports are run in two passes, then the XML round trip and the exports, all against the
    /// server chosen by --server and --port.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Teams is the web application for most web application reports in the data pass. Portal
        /// is used by SiteCollectionSummary, WebApplicationGrowth and TopSiteCollections' sibling
        /// reports only where set.
        /// </summary>
        private const string Portal = "1b2e3c4d-0000-4000-8000-000000000001";
        private const string Teams = "1b2e3c4d-0000-4000-8000-000000000002";

        private static int Main(string[] args)
        {
            // Arguments are read in "--name value" pairs with leading dashes stripped. A trailing
            // name without a value is ignored, and a repeated name keeps its last value. For
            // example, "--port 6000 --out results" gives port=6000 and out=results.
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            string Option(string name, string fallback) => options.TryGetValue(name, out string value) ? value : fallback;

            // Only with --load is the repository touched here. Host and database are set on
            // CoreGlobals before the connection opens, and the whole file text runs as one
            // command.
            if (options.ContainsKey("load"))
            {
                CoreGlobals.RepositoryHost = Option("dbhost", "localhost");
                CoreGlobals.RepositoryDatabase = Option("db", "DiagnosticManager");
                using (var connection = Repository.OpenConnection())
                    Repository.Command(connection, File.ReadAllText(options["load"])).ExecuteNonQuery();
                Console.WriteLine("Loaded {0} into {1} on {2}", options["load"], CoreGlobals.RepositoryDatabase, CoreGlobals.RepositoryHost);
            }
            // int.Parse throws FormatException on a non-numeric --port before any report runs, and
            // nothing in Main catches it.
            API.ServerName = Option("server", "localhost");
            API.Port = int.Parse(Option("port", "5292"));
            string outDir = Option("out", Path.GetTempPath());

            // The period is the seven days up to now in UTC. The same start and end are later
            // passed to ExportCsv.
            DateTime end = DateTime.UtcNow, start = end.AddDays(-7);
            // The same reports run twice: first with ids the header line labels as loaded, then
            // with 999 and an unknown web application id. This way each operation is also
            // exercised on empty results.
            foreach (bool withData in new[] { true, false })
            {
                Console.WriteLine("==================== {0} ====================", withData ? "Farm 901 (data loaded)" : "Ids with no data (farm 999, page 999, unknown web application)");
                // Page and server share one id in each pass, 9002 with data and 999 without.
                int farm = withData ? 901 : 999, page = withData ? 9002 : 999, server = withData ? 9002 : 999;
                string webApp = withData ? Teams : "no-such-web-application";
                // Web application and site collection reports get FarmID 0 in the data pass and
                // the farm id in the empty pass. CannedCustomReport appears twice, once as a
                // builtin report and once as a custom one, with different CustomReportID values.
                var reports = new Report[]
                {
                    new ActiveAlerts_Report { FarmID = farm, FarmName = "Contoso Production", ServerID = server, ServerName = "SP-WFE2" },
                    new ActiveAlertsServers_Report { FarmID = farm, FarmName = "Contoso Production", ServerID = server, ServerName = "SP-WFE2" },
                    new ActiveAlertsPages_Report { FarmID = farm, FarmName = "Contoso Production", PageID = page, PageName = "Search Results" },
                    new ActiveAlertsContentSummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new AlertHistory_Report { FarmID = farm, FarmName = "Contoso Production", ServerID = server, ServerName = "SP-WFE2", ReportingPeriod = Brabefen.DiagnosticManager.Reporting.Interfaces.ReportingPeriod.Last7Days },
                    new AlertHistoryFarm_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new AlertHistoryPages_Report { FarmID = farm, FarmName = "Contoso Production", PageID = page, PageName = "Search Results" },
                    new AlertHistoryContentSummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new CannedCustomReport_Report { BuiltinReport = true, CustomReportID = withData ? 1 : 999, BuiltinReportName = "Processor Summary", ServerID = withData ? 9001 : 999, ServerName = "SP-WFE1", Interval = 240, SampleSize = "240", ShowTables = true },
                    new CannedCustomReport_Report { BuiltinReport = false, CustomReportID = withData ? 901 : 999, BuiltinReportName = "Front End Load", ServerID = withData ? 9001 : 999, ServerName = "SP-WFE1", Interval = 240, SampleSize = "240", ShowTables = true },
                    new ContentDatabaseSummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new FarmCapacitySummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new FarmContentSummary_Report { FarmID = farm, FarmName = "Contoso Production", ShowTables = true },
                    new FarmDocumentComposition_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new FarmGrowth_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new FarmSummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new PageStatistics_Report { FarmID = farm, FarmName = "Contoso Production", PageID = withData ? 9001 : 999, Interval = 360, ShowTablesCheckbox = true },
                    new PageStatus_Report { PageIDs = withData ? new List<int> { 9001, 9002, 9003, 9011 } : new List<int> { 999 } },
                    new PageSummary_Report { PageID = page, SampleSize = 720, ShowTables = true },
                    new PageUptimeSummary_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new SQLServerInventory_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new SiteCollectionSummary_Report { FarmID = withData ? 0 : farm, WebAppID = withData ? Portal : webApp, WebApplicationName = "Portal", SiteCollectionID = withData ? 9001 : 999, SiteCollectionName = "Contoso Portal", WebAppURL = "http://portal.contoso.com/" },
                    new TopPages_Report { FarmID = farm, FarmName = "Contoso Production", NumPages = 3 },
                    new TopServers_Report { FarmID = farm, FarmName = "Contoso Production", NumServers = 2 },
                    new TopSiteCollections_Report { FarmID = withData ? 0 : farm, WebAppID = webApp, WebApplicationName = "Teams", RecordCount = 5 },
                    new TopSites_Report { FarmID = farm, FarmName = "Contoso Production", RecordCount = 3 },
                    new TopWebApplications_Report { FarmID = farm, FarmName = "Contoso Production" },
                    new WebAppDocumentComposition_Report { FarmID = withData ? 0 : farm, WebAppID = webApp, WebApplicationName = "Teams" },
                    new WebApplicationGrowth_Report { FarmID = withData ? 0 : farm, WebAppID = withData ? Portal : webApp, WebApplicationName = "Portal" },
                    new WebApplicationSummary_Report { FarmID = farm, FarmName = "Contoso Production", WebAppID = webApp, WebApplicationName = "Teams", SiteCollectionDataChecked = true },
                };
                // Start and End are set on each report before Run, so every operation sees the
                // same period.
                foreach (Report report in reports)
                {
                    report.Start = start;
                    report.End = end;
                    Run(report);
                }
            }

            RoundTrip();
            ExportCsv(outDir, start, end);
            return 0;
        }

        /// <summary>The operation of a report, found by its name (Xxx_Report → Xxx_Operation).</summary>
        private static ReportOperation OperationFor(Report report)
        {
            // Assembly.GetType returns null when no type has the derived name.
            // Activator.CreateInstance then throws ArgumentNullException, which Run catches and
            // prints like any other failure.
            Type type = typeof(ReportOperation).Assembly.GetType(typeof(ReportOperation).Namespace + "." + report.GetType().Name.Replace("_Report", "_Operation"));
            // The report is the only constructor argument, so each operation type needs a public
            // constructor taking its report.
            return (ReportOperation)Activator.CreateInstance(type, report);
        }

        private static void Run(Report report)
        {
            Console.WriteLine();
            Console.WriteLine("--- {0} ({1}) ---", report.ReportFriendlyName, report.GetType().Name);
            // Any exception is printed as type name and message, and the loop moves on to the next
            // report, so one failing report does not stop the rest.
            try
            {
                ReportOperation operation = OperationFor(report);
                // Data is fetched before the parameter list is built. Print then reads what these
                // two calls left on the report.
                operation.getReportDataRemote();
                operation.buildReportParameterList();
                Print(report);
                if (operation is TopServers_Operation)
                {
                    // Its ReportViewer parameters (and data source) come from BuildReportParameterRDL, after a fresh fetch.
                    operation.getReportDataRemote();
                    operation.BuildReportParameterRDL();
                    Console.WriteLine("  after getReportDataRemote + BuildReportParameterRDL:");
                    Print(report);
                }
                if (operation is PageStatus_Operation pageStatus)
                {
                    // The report's data object call, with the PageIDs parameter as the report passes it (an array of long).
                    var ids = ((List<int>)report.ReportParameters.Single(p => p.Name == "PageIDs").Value).Select(id => (long)id).ToArray();
                    Console.WriteLine("  GetPageStatus rows:");
                    // Each row prints ten fields separated by " | ", with the three threshold
                    // values grouped in one part.
                    foreach (PageStatus_DTO row in pageStatus.GetPageStatus(ids))
                        Console.WriteLine("    {0} | {1} | {2} | {3} | {4} | {5} | threshold {6} (warning {7}, critical {8}) | {9}", row.FarmName, row.PageName, row.ServerName,
                            row.ServerStatus, row.LoadTime, row.LastCollected, row.ThresholdStatus, row.ThresholdWarning, row.ThresholdCritical, row.Summary);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("  {0}: {1}", e.GetType().Name, e.Message);
            }
        }

        private static void Print(Report report)
        {
            // For each data source the column names print first, then at most six rows, then a
            // count of the rest. For example, a 10-row table prints 6 rows and "... 4 more".
            foreach (KeyValuePair<string, DataTable> source in report.ReportDataSources)
            {
                DataTable table = source.Value;
                Console.WriteLine("  data source {0}: {1} rows [{2}]", source.Key, table.Rows.Count, string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                // Rows come in DefaultView order, so a Sort set on the table's view changes which
                // six are shown.
                foreach (DataRowView row in table.DefaultView.Cast<DataRowView>().Take(6))
                    Console.WriteLine("    " + string.Join(" | ", row.Row.ItemArray.Select(Format)));
                if (table.Rows.Count > 6)
                    Console.WriteLine("    ... {0} more", table.Rows.Count - 6);
            }
            // A null ReportParameters prints as an empty list. Each parameter prints as
            // Name(Type)=Value, with ",multi" after the type for multi-value parameters.
            Console.WriteLine("  Telerik parameters: " + string.Join("; ", (report.ReportParameters ?? new List<Telerik.Reporting.ReportParameter>())
                .Select(p => string.Format("{0}({1}{2})={3}", p.Name, p.Type, p.MultiValue ? ",multi" : "", Format(p.Value)))));
            // Values are cast to string, so a non-string value throws InvalidCastException. That
            // is caught in Run but not in ExportCsv.
            Console.WriteLine("  ReportViewer parameters: " + (report.ReportParametersRDL == null ? "(none)" : string.Join("; ", report.ReportParametersRDL
                .Select(p => string.Format("{0}={1}", p.Name, string.Join(",", p.Values.Cast<string>()))))));
        }

        private static string Format(object value)
        {
            // Numbers print with at most two decimals in the current culture, so 3.14159 gives
            // 3.14 and 2.0 gives 2.
            if (value is double d) return d.ToString("0.##");
            if (value is float f) return f.ToString("0.##");
            if (value is decimal m) return m.ToString("0.##");
            // String is itself enumerable, hence the exclusion; any other sequence prints as
            // [a,b]. Both null and DBNull print NULL.
            if (value is IEnumerable list && !(value is string)) return "[" + string.Join(",", list.Cast<object>()) + "]";
            return value == null || value is DBNull ? "NULL" : value.ToString();
        }

        private static void RoundTrip()
        {
            Console.WriteLine();
            Console.WriteLine("--- SerializeReport / DeSerializeReport ---");
            // Several fields are set so the restored values printed below can be compared with
            // these.
            var report = new PageStatus_Report { PageIDs = new List<int> { 9001, 9002 }, ReportingPeriod = Brabefen.DiagnosticManager.Reporting.Interfaces.ReportingPeriod.Last24Hrs, ColumnSort = 2, Asc = true };
            var operation = new PageStatus_Operation(report);
            string xml = operation.SerializeReport(report);
            Console.WriteLine(xml);
            // DeSerializeReport returns an object of the requested type, which is cast back to
            // PageStatus_Report.
            var restored = (PageStatus_Report)operation.DeSerializeReport(xml, typeof(PageStatus_Report));
            // The XML check is plain string equality, so any change in order or formatting after
            // the round trip prints False.
            Console.WriteLine("restored: PageIDs=[{0}] ReportingPeriod={1} ColumnSort={2} Asc={3}; same XML again: {4}",
                string.Join(",", restored.PageIDs), restored.ReportingPeriod, restored.ColumnSort, restored.Asc, operation.SerializeReport(restored) == xml);
        }

        private static void ExportCsv(string outDir, DateTime start, DateTime end)
        {
            Console.WriteLine();
            Console.WriteLine("--- ExportReportToCsvFormat / ExportReport (Farm Content Summary, farm 901) ---");
            var report = new FarmContentSummary_Report { FarmID = 901, FarmName = "Contoso Production", Start = start, End = end };
            var operation = new FarmContentSummary_Operation(report);
            // The order is fetch, build parameters, then GetTelerikReportInstance, the same order
            // Run uses.
            operation.getReportDataRemote();
            operation.buildReportParameterList();
            var source = operation.GetTelerikReportInstance();
            // ExportReportToCsvFormat returns file paths, and each file is read back and printed
            // whole.
            foreach (string path in operation.ExportReportToCsvFormat(source, source.ReportDocument, Path.Combine(outDir, "FarmContentSummary"), "CSV", false))
                Console.WriteLine("{0}:{1}{2}", path, Environment.NewLine, File.ReadAllText(path));
            // A fresh instance is taken for ExportReport, and that same instance also serves the
            // PDF attempt below.
            source = operation.GetTelerikReportInstance();
            Console.WriteLine("ExportReport CSV: {0}", operation.ExportReport(source, Path.Combine(outDir, "FarmContentSummary"), "CSV", true));
            // Only NotSupportedException is caught. Any other failure here, or in the CSV exports,
            // leaves Main with the exception, since ExportCsv runs outside any try.
            try
            {
                operation.ExportReport(source, Path.Combine(outDir, "FarmContentSummary"), "PDF", false);
            }
            catch (NotSupportedException e)
            {
                Console.WriteLine("ExportReport PDF: {0}", e.Message);
            }

            // Reports whose rows are not in a data source of their ReportDataSourceName.
            Console.WriteLine();
            Console.WriteLine("--- ExportReport CSV (Page Summary, SQL Server Inventory, Page Status) ---");
            // Unlike Run, no catch wraps these. Each file is named after the report type without
            // "_Report", for example PageSummary under outDir.
            foreach (Report other in new Report[] { new PageSummary_Report { PageID = 9002, SampleSize = 720 }, new SQLServerInventory_Report { FarmID = 901 }, new PageStatus_Report { PageIDs = new List<int> { 9001, 9002, 9003, 9011 } } })
            {
                // These three reports get the same period as the main passes.
                other.Start = start;
                other.End = end;
                ReportOperation otherOperation = OperationFor(other);
                otherOperation.getReportDataRemote();
                otherOperation.buildReportParameterList();
                string path = otherOperation.ExportReport(otherOperation.GetTelerikReportInstance(), Path.Combine(outDir, other.GetType().Name.Replace("_Report", "")), "CSV", false);
                // The file length in bytes prints before the contents read back from the same
                // path.
                Console.WriteLine("{0} ({1} bytes):{2}{3}", path, new FileInfo(path).Length, Environment.NewLine, File.ReadAllText(path));
            }
        }
    }
}
