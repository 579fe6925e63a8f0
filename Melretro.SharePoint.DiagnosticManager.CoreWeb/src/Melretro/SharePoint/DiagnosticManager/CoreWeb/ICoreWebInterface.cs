/*
 * Defines the contract the remoting proxy exposes: service and scheduler status, a user access
 * check, and farm, alert and metric lookups that return DataSets. Every member takes authToken as
 * its last parameter.
 */
using System;
using System.Data;


namespace Melretro.SharePoint.DiagnosticManager.CoreWeb
{
	public interface ICoreWebInterface
	{
		void GetManagementServiceInfo(out string serverAssemblyVersion, out string databaseVersion, string authToken);
		int GetSchedulerState(out string statusMessage, out string lastErrorMessage, string authToken);

		void CheckUserAccess(string authToken);
		DataSet GetFarmBySPID(string spid, string authToken);
		DataSet GetFarmOverview(int SPFarmID, string authToken);
		DataSet GetFarmServersOverview(int SPFarmID, string authToken);
		DataSet GetFarmPagesOverview(int SPFarmID, string authToken);

		DataSet GetCurrentAlertsForFarm(int SPFarmID, string authToken);
		DataSet GetAlerts(int SPFarmID, int SPServerID, int SPMonitoredPageID, string authToken);
		DataSet GetAlertByID(int AlertID, string authToken);

		/// <summary>
		/// The server returns data for a single server between the two dates; the service sets what
		/// UTCOffset, interval, metric and instance mean.
		/// </summary>
		DataSet GetMetricData(int serverID, System.DateTime startDate, DateTime endDate, int UTCOffset, int interval, int metric, string instance, string authToken);
	}
}
