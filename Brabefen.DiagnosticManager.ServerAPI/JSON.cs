namespace Brabefen.DiagnosticManager.ServerAPI
{
    /// <summary>Values the console and the collection service exchange.</summary>
    public static class JSON
    {
        public static class Report
        {
            /// <summary>
            /// The scope Report_ActiveAlerts reads its second argument in: the base tier is the whole
            /// farm, the others one kind of alert (for one server or page when the id is above 0).
            /// </summary>
            public enum ActiveAlertsTiers
            {
                ActiveAlertsTier = 0,
                ActiveAlertsServersTier = 1,
                ActiveAlertsPagesTier = 2,
                ActiveAlertsContentSummaryTier = 3
            }
        }
    }
}
