/*
 * A web part with no output of its own. CreateChildControls loads the user control at the fixed
 * template path and adds it as the part's only child, so the markup and logic live in that
 * control.
 */
using System.ComponentModel;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using ObviRo.Utility;
using ObviRo.WebParts;
using ObviRo.WebParts.AlertList;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;


namespace ObviRo.WebParts.AlertList
{
    [ToolboxItemAttribute(false)]
    public class AlertList : WebPart
    {
        const string _ascxPath = @"~/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/AlertList/AlertListUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = this.Page.LoadControl(_ascxPath);
            this.Controls.Add(control);
        }

    }
}
