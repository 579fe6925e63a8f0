/*
 * Web part that only hosts a user control: CreateChildControls loads the .ascx at _ascxPath and
 * adds it as its single child.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace TelleRix.WebParts.ServerList
{
    /// <summary>
    /// Keeps the part out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    public class ServerList : WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/BrabefenWeb2010.WebParts/ServerList/ServerListUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
