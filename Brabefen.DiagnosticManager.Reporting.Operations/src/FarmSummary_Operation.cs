/*
 * Collects a summary for one farm. A single remote call fills both a farm overview object and a
 * server DataSet through ref arguments, and a second call returns the farm's instances. The server
 * table becomes the default data source, and the instances table is registered as FarmInstances.
 * The parameter builder reads the overview kept from that fetch, so getReportDataRemote must run
 * first for real values. Without an overview, the builder falls back to fixed defaults for status,
 * version, build and server counts. The Telerik and Report Viewer lists are filled by duplicated
 * logic that must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;
using ReportParameter = Telerik.Reporting.ReportParameter;
using ReportParameterType = Telerik.Reporting.ReportParameterType;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
	/// <summary>
	/// FarmSummary_Operation.cs :  Communication to the Console API to get information and prepare it for a modal
	///                                     using datatables and such
	/// </summary>
	public class FarmSummary_Operation : ReportOperation
	{
		/// <summary>
		/// This field is filled only through the ref argument in getReportDataRemote and is read
		/// later by buildReportParameterList. While it is null, the parameters use the default
		/// values.
		/// </summary>
		private SPFarmOverview _farmOverview;
		private DataSet _serversdataSet;
		private DataSet _farmInstances;

		/// <summary>
		/// Constructor used to call the base constructor with the report being the custom E
		/// </summary>
		/// <param name="report"></param>
		public FarmSummary_Operation(Report report)
			: base(report)
		{ }

		public override void getReportDataRemote()
		{
			// With as, a report that is not a FarmSummary_Report gives null, and r.FarmID then
			// throws.
			FarmSummary_Report r = Report as FarmSummary_Report;

			// The call takes the date range and r.OffSet and writes straight into the two fields
			// through ref. Whatever it leaves there, including null, is what the later steps see.
			API.RemoteControl.Report_FarmSummary(r.FarmID, r.Start, r.End, r.OffSet, ref _farmOverview, ref _serversdataSet);

			this._farmInstances = API.RemoteControl.Report_GetFarmInstances(r.FarmID);

			Report.ReportDataSources = new Dictionary<string, DataTable>();
			// The first server table is the default source. A null or table-less DataSet makes
			// this line throw before FarmInstances is added.
			Report.ReportDataSources.Add(Report.ReportDataSourceName, _serversdataSet.Tables[0]);
			Report.ReportDataSources.Add("FarmInstances", _farmInstances.Tables[0]);
        }

		public override void buildReportParameterList()
		{
			FarmSummary_Report r = Report as FarmSummary_Report;

		    #region Telerik Report Parameters

            Report.ReportParameters = new List<ReportParameter>(1);

			Report.ReportParameters.Clear();
			Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
			Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, r.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, r.FarmName));

            // With no overview, Status is 0, product and build are N/A, and both server counts are
            // 0.
            if (_farmOverview == null)
			{
				Report.ReportParameters.Add(new ReportParameter("Status", ReportParameterType.String, "0"));
				Report.ReportParameters.Add(new ReportParameter("SharePointVersion", ReportParameterType.String, "N/A"));
				Report.ReportParameters.Add(new ReportParameter("SharePointBuild", ReportParameterType.String, "N/A"));
                Report.ReportParameters.Add(new ReportParameter("TotalServers", ReportParameterType.String, "0"));
                Report.ReportParameters.Add(new ReportParameter("TotalWfes", ReportParameterType.String, "0"));
			}
			else
			{
				// Status is the numeric value of the farm state enum, not its name.
				Report.ReportParameters.Add(new ReportParameter("Status", ReportParameterType.String, ((int)_farmOverview.farmState).ToString()));

				string productname = "";
				string version = "";
				string build = "";

				// Version and build are read only when a product name exists. A missing product
				// gives N/A and an empty build, even if a version or build is present.
				if (string.IsNullOrEmpty(_farmOverview.sharePointProduct))
				{
					productname = "N/A";
				}
				else
				{
					productname = _farmOverview.sharePointProduct;
					if (!string.IsNullOrEmpty(_farmOverview.sharePointVersion))
					{
						version = _farmOverview.sharePointVersion;
					}
					if (!string.IsNullOrEmpty(_farmOverview.sharePointBuild))
					{
						build = _farmOverview.sharePointBuild;
					}
				}

				// Product and version are joined by one space. Product P with version V gives "P
				// V", and product P with no version gives "P " with a trailing space.
				Report.ReportParameters.Add(new ReportParameter("SharePointVersion", ReportParameterType.String, productname + " " + version));
				Report.ReportParameters.Add(new ReportParameter("SharePointBuild", ReportParameterType.String, build));
				Report.ReportParameters.Add(new ReportParameter("TotalServers", ReportParameterType.String, _farmOverview.servers_Total.ToString()));
				Report.ReportParameters.Add(new ReportParameter("TotalWfes", ReportParameterType.String, _farmOverview.servers_WFE.ToString()));
				
			}

			#endregion

            #region RDL Report Parameters (Report Viewer Control)

            // The values match the Telerik list, but the first three are added in a different
            // order: FarmName, FarmID, then executionStart.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);

			Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", r.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", r.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
			// This branch repeats the Telerik logic above, so a change to either must be made in
			// both.
			if (_farmOverview == null)
			{
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Status", "0"));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SharePointVersion", "N/A"));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SharePointBuild", "N/A"));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TotalServers", "0"));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TotalWfes", "0"));
			}
			else
			{
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Status", ((int)_farmOverview.farmState).ToString()));
				string productname = "";
				string version = "";
				string build = "";

				if (string.IsNullOrEmpty(_farmOverview.sharePointProduct))
				{
					productname = "N/A";
				}
				else
				{
					productname = _farmOverview.sharePointProduct;
					if (!string.IsNullOrEmpty(_farmOverview.sharePointVersion))
					{
						version = _farmOverview.sharePointVersion;
					}
					if (!string.IsNullOrEmpty(_farmOverview.sharePointBuild))
					{
						build = _farmOverview.sharePointBuild;
					}
				}

				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SharePointVersion", productname + " " + version));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SharePointBuild", build));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TotalServers", _farmOverview.servers_Total.ToString()));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TotalWfes", _farmOverview.servers_WFE.ToString()));

			}

		    #endregion
        }
	}

	/// <summary>
	/// A plain data holder with no behavior. Every member except FarmID is a string, so values such
	/// as Value, Date, Change and Severity are carried as text.
	/// </summary>
	public class MetricStatus_DTO
	{
        public int FarmID { get; set; }

        public string FarmName { get; set; }
        
        public string ServerName { get; set; }
        
        public string PageTitle { get; set; }
        
        public string PageURL { get; set; }
        
        public string Summary { get; set; }
        
        public string Value { get; set; }
        
        public string Date { get; set; }
        
        public string Change { get; set; }
        
        public string Severity { get; set; }
    }

}
