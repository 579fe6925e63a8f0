/*
 * Shows the diagnostic manager's version on a layouts page: each load, Page_Load calls GetVersion,
 * which puts the version string from the web diagnostic manager into lblVersion.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using System.Web;
using Microsoft.SharePoint;
using ObviRo.Utility;

namespace ObviRo.WebParts.Layouts
{
    public class AboutUs : LayoutsPageBase
    {
        protected UserControl LeftSideNavigation;
        protected Label lblVersion;

        protected void Page_Load(object sender, EventArgs e)
        {
            GetVersion();
        }

        private void GetVersion()
        {
            lblVersion.Text = Brabefen.DiagnosticManager.DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString();
        }
    }
}
