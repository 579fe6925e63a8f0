using System.ComponentModel;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using ObviRo.Utility;
using ObviRo.WebParts;
using ObviRo.WebParts.FarmCurrentAlerts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;


/// this web part consumes DiagnosticManagerCSWeb web service and display data of all Alerts that are currently active in SP Farm
namespace ObviRo.WebParts.FarmCurrentAlerts
{
    [ToolboxItemAttribute(false)]
    public class FarmCurrentAlerts : WebPart
    {
        const string _ascxPath = @"~/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/FarmCurrentAlerts/FarmCurrentAlertsUserControl.ascx";

        /// <summary>
        /// All markup and data come from the user control. This web part only hosts it.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The path must point at the deployed .ascx, or LoadControl throws when the page
            // builds its control tree.
            Control control = this.Page.LoadControl(_ascxPath);
            this.Controls.Add(control);
        }
    }
}
