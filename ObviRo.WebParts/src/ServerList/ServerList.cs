using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace ObviRo.WebParts.ServerList
{
    /// <summary>
    /// Web part shell that hosts the server list user control; all markup and logic live in the
    /// control loaded below.
    /// </summary>
    [ToolboxItem(false)]
    public class ServerList : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/ServerList/ServerListUserControl.ascx";

        protected override void CreateChildControls()
        {
            // The path must match where the .ascx is deployed under CONTROLTEMPLATES, or
            // LoadControl throws at render time.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
