namespace ObviRo.WebParts.CSConfiguration
{
    public partial class CSConfigurationUserControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlError;
        protected global::System.Web.UI.WebControls.Label lblErrorHeading;
        protected global::System.Web.UI.WebControls.Label lblErrorDescription;
        protected global::System.Web.UI.WebControls.TextBox tbCollectionServicesServer;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label lblConnectToCollectionService;
        protected global::System.Web.UI.WebControls.TextBox tbCollectionServicesPort;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::System.Web.UI.WebControls.Button bttnUpdateCS;
    }
}
