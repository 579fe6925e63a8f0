namespace ObviRo.WebParts.FarmCurrentAlerts
{
    public partial class FarmCurrentAlertsUserControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlCanConnect;
        protected global::System.Web.UI.WebControls.GridView gvActiveAlerts;
        protected global::System.Web.UI.WebControls.Panel pnlError;
        protected global::System.Web.UI.WebControls.Label lblErrorHeading;
        protected global::System.Web.UI.WebControls.Label lblErrorDescription;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
        protected global::System.Web.UI.WebControls.Button bttnRetry;
    }
}
