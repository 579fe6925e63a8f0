/*
 * A web part that hosts the user control at _ascxPath. CreateChildControls loads that control with
 * Page.LoadControl and adds it as the part's only child.
 */
using System.ComponentModel;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using ObviRo.Utility;
using ObviRo.WebParts;
using ObviRo.WebParts.FarmOverview;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
/// this web part consumes DiagnosticManagerCSWeb web service and displays the overall state of the SP Farm
namespace ObviRo.WebParts.FarmOverview
{
    [ToolboxItemAttribute(false)]
    public class FarmOverview : WebPart
    {
        /// <summary>
        /// Virtual path under the SharePoint control templates folder. LoadControl throws if the
        /// .ascx is not deployed there.
        /// </summary>
        const string _ascxPath = @"~/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/FarmOverview/FarmOverviewUserControl.ascx";

         protected override void CreateChildControls()
        {
            Control control = this.Page.LoadControl(_ascxPath);
            this.Controls.Add(control);
        }
     
    }
}
