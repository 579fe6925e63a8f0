/*
 * Code-behind whose load handler does nothing; the control's output comes from its markup alone.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ObviRo.WebParts.ControlTemplates.ObviRo.WebParts
{
    public partial class LeftSideNavigation : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    } 
}
