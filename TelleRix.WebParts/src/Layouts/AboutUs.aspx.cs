/*
 * Code-behind for a layouts page that shows a version: Page_Load calls GetVersion, which puts the
 * version string from DiagnosticManagerWeb into the lblVersion label.
 */
using System;
using Brabefen.DiagnosticManager;
using Microsoft.SharePoint.WebControls;
using Melretro.SharePoint.DiagnosticManager.Common;
using TelleRix.Utility.BaseClasses;
using System.Web.UI.WebControls;
using System.Web.UI;


namespace TelleRix.WebParts.Layouts
{
    public class AboutUs : LayoutsPageBase
    {
        protected UserControl LeftSideNavigation;
        protected Label lblVersion;
        protected void Page_Load(object sender, EventArgs e)
        {
            // There is no IsPostBack check, so the label is refilled on postbacks too.
            GetVersion();
        }

        private void GetVersion()
        {            
            lblVersion.Text = DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString();
        }
    }
}
