namespace ObviRo.WebParts.FarmOverview
{
    public partial class FarmOverviewUserControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlCanConnect;
        protected global::System.Web.UI.WebControls.Image imgFarmStatus;
        protected global::System.Web.UI.WebControls.Label lblServerCriticalState;
        protected global::System.Web.UI.WebControls.Label lblPageCriticalState;
        protected global::System.Web.UI.WebControls.Label lblContentSummaryState;
        protected global::System.Web.UI.WebControls.Label lblServerCriticalCount;
        protected global::System.Web.UI.WebControls.Label lblServerOKCount;
        protected global::System.Web.UI.WebControls.Label lblPageCriticalCount;
        protected global::System.Web.UI.WebControls.Label lblPageOKCount;
        protected global::System.Web.UI.WebControls.Label lblServerWarningCount;
        protected global::System.Web.UI.WebControls.Label lblServerDisabledCount;
        protected global::System.Web.UI.WebControls.Label lblPageWarningCount;
        protected global::System.Web.UI.WebControls.Label lblPageDisabledCount;
        protected global::System.Web.UI.WebControls.Panel pnlError;
        protected global::System.Web.UI.WebControls.Label lblErrorHeading;
        protected global::System.Web.UI.WebControls.Label lblErrorDescription;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
        protected global::System.Web.UI.WebControls.Button bttnRetry;
    }
}
