/*
 * Renders a dashboard of active alerts for a SharePoint farm or for one server in it, using data
 * from a collection web service. On the first request, Page_Load checks the service connection and
 * then fills the server drop-down. After that it shows the selected server's summary and binds the
 * alert grid; the last two both read the drop-down's selected value, so the drop-down must be
 * filled first. If the connection fails, an error panel with a retry or configure button is shown
 * instead. Later postbacks go through the event handlers, which rebind from the current selection.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.Security;
using TelleRix.Utility;
using System.Security.Principal;


namespace TelleRix.WebParts.AlertList
{
    public class AlertListUserControl : UserControl
    {
        /// <summary>
        /// pnlCanConnect and pnlError are shown in turn: Page_Load makes one visible and hides the
        /// other.
        /// </summary>
        protected Panel pnlCanConnect;
        protected DropDownList ddlServer;
        protected UpdatePanel UpdatePanel2;
        protected Panel pnlServer;
        protected Label lblServerName;
        protected HtmlGenericControl tdServerStatus;
        protected Image imgServerStatus;
        protected Label lblStatus;
        protected Label lblWFE;
        protected Label lblNumCriticalAlerts;
        protected Label lblSQL;
        protected Label lblNumWarningAlerts;
        protected UpdatePanel UpdatePanel1;
        protected GridView gvActiveAlerts;
        protected Panel pnlError;
        protected Label lblErrorHeading;
        protected Label lblErrorDescription;
        protected PlaceHolder PlaceHolder1;
        protected Button bttnRetry;

        /// <summary>
        /// This event is used to load values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            
            // Loading runs only on the first request. On postbacks, the selection-change and
            // button handlers below refresh what changes.
            if (!Page.IsPostBack)
            {
               
                
                string sErrorHeading = string.Empty;
                string sMessageText = String.Empty; 


                // The helper returns false on a failed connection and fills the heading and
                // message shown in the error panel.
                if (Helper.ConnectToCollectionService(out sErrorHeading, out sMessageText))
                {

                    
                    // The drop-down is filled and its selection set first, because
                    // LoadServerDetails and BindGrid both key off ddlServer.SelectedValue.
                    LoadDropDownLists();
                    LoadServerDetails();
                    this.BindGrid();
                    int serverid = Convert.ToInt32(ddlServer.SelectedValue);

                    // Index 0 is the "Entire Farm" entry, which has no single-server summary to
                    // show.
                    if (ddlServer.SelectedIndex == 0)
                    {
                        pnlServer.Visible = false;
                    }
                    else
                    {
                        pnlServer.Visible = true;
                    }


                    pnlCanConnect.Visible = true;
                    pnlError.Visible = false;

                }
                else
                {

                     pnlCanConnect.Visible = false;
                    // Context.Items lasts for one request, so only the first instance that fails
                    // in a request shows the error panel. Any later instance that finds the key
                    // already set hides its own panel and returns.
                    if (Context.Items["ErrorDiv"] != null)
                    {
                         pnlError.Visible = false;
                         return;
                    }
                    else
                    {
                        pnlError.Visible = true;
                        Context.Items["ErrorDiv"] = "true";
                    }

                    lblErrorHeading.Text = sErrorHeading;
                    lblErrorDescription.Text = sMessageText;

                    // A heading containing "Welcome" means no service is set up yet, so the button
                    // becomes the configuration link. Its text later decides where bttnRetry_Click
                    // redirects.
                    if (sErrorHeading.Contains("Welcome"))
                    {
                        lblErrorDescription.Text = "To get started, you must configure the " +
                            "dashboard to connect to " +
                            "an existing installation of the product. Click below to go to the configuration page to " +
                            "specify the location of your DM Collection Service.";
                        bttnRetry.Visible = true;
                        bttnRetry.Text = "Configure dashboard settings";

                    }
                    else
                    {
                        bttnRetry.Visible = true;
                        bttnRetry.Text = "Retry";
                    }

                }
            }
        }
        /// <summary>
        /// This method will load server details from the database and will display in the textboxes on alertlist page
        /// </summary>
        private void LoadServerDetails()
        {
            // Each loader builds its own proxy and fetches its own data. The farm overview is
            // therefore requested twice on first load, once here and once in LoadDropDownLists.
            CollectionServiceProxy wsMCS; // webservice object
            

           

            // Proxy definition for web service
            wsMCS = Helper.GetCollectionServiceProxy();

            //load server details on frontpage privately
            int iSPFarmId = Helper.GetSPFarmID();
            string sUserAccountEncrypted = Helper.GetUserAccountEncrypted();

            DataSet ds = wsMCS.CSWeb.GetFarmServersOverview(iSPFarmId, sUserAccountEncrypted);
            

            // Only rows whose ServerID text equals the selected value update the labels. For
            // "Entire Farm" ("0"), the labels change only if a row carries that ID, and pnlServer
            // is hidden in that case anyway.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (ddlServer.SelectedValue == dr["ServerID"].ToString())
                {
                    lblNumCriticalAlerts.Text = dr["NumCriticalAlerts"].ToString();
                    lblNumWarningAlerts.Text = dr["NumWarningAlerts"].ToString();
                    lblServerName.Text = dr["ServerName"].ToString();

                    lblStatus.Text = dr["OverallStatus"].ToString();

                    // The status string picks the cell colour and icon. Any value other than
                    // Critical, Warning or OK gets gray with the OK icon.
                    if (dr["OverallStatus"].ToString() == "Critical")
                    {
                        tdServerStatus.Style.Add("Background-Color", "Red");
                        imgServerStatus.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_Error_48x48.Png";
                    }
                    else if (dr["OverallStatus"].ToString() == "Warning")
                    {
                        tdServerStatus.Style.Add("Background-Color", "#FFFB00");
                        imgServerStatus.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_Warning_48x48.Png";
                    }
                    else if (dr["OverallStatus"].ToString() == "OK")
                    {
                        tdServerStatus.Style.Add("Background-Color", "#008200");
                        imgServerStatus.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_OK_48x48.Png";
                    }
                    else
                    {
                        tdServerStatus.Style.Add("Background-Color", "Gray");
                        imgServerStatus.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_OK_48x48.Png";
                    }
                    // Convert.ToBoolean reads the host-role flags from the row. Each flag is shown
                    // as "Yes" or "No".
                    if (Convert.ToBoolean(dr["UsedAsWFEHost"]) == true)
                    {
                        lblWFE.Text = "Yes";
                    }
                    else
                    {
                        lblWFE.Text = "No";
                    }

                    if (Convert.ToBoolean(dr["UsedAsSQLHost"]) == true)
                    {
                        lblSQL.Text = "Yes";
                    }
                    else
                    {
                        lblSQL.Text = "No";
                    }
                }
            }


        }



        /// <summary>
        /// This method will load drop down lists on alertlist page
        /// </summary>
        private void LoadDropDownLists()
        {

            CollectionServiceProxy wsMCS; // webservice object

            // Proxy definition for web service
            wsMCS = Helper.GetCollectionServiceProxy();
            

            //load server details on frontpage privately
            int iSPFarmId = Helper.GetSPFarmID();
            string sUserAccountEncrypted = Helper.GetUserAccountEncrypted();
            // This uses the same farm overview as LoadServerDetails. Each row becomes one list
            // item, with ServerName as text and ServerID as value.
            DataSet ds = wsMCS.CSWeb.GetFarmServersOverview(iSPFarmId, sUserAccountEncrypted);
            ddlServer.DataTextField = "ServerName";
            ddlServer.DataValueField = "ServerID";

            ddlServer.DataSource = ds;
            ddlServer.DataBind();

            // The farm-wide entry is inserted after DataBind, since binding rebuilds the item
            // list. Its value "0" is passed as the server ID by BindGrid to request alerts for the
            // whole farm.
            ddlServer.Items.Insert(0, new ListItem("Entire Farm", "0"));

            if (Request.QueryString["ServerID"] != null && ddlServer.Items.FindByValue(Request.QueryString["ServerID"]) != null)
            {
                // Only a ServerID present in the list is selected; any other value falls back to
                // the farm-wide entry.
                ddlServer.SelectedValue = Request.QueryString["ServerID"];
            }
            else
            {


                // The first-load path in Page_Load sets pnlServer visibility again after this
                // method returns, based on the same index.
                ddlServer.SelectedIndex = 0;
                pnlServer.Visible = false;
             }


        }

        /// <summary>
        /// This method will load grid 
        /// </summary>
        private void BindGrid()
        {

            CollectionServiceProxy wsMCS; // webservice object
            // Proxy definition for web service
            wsMCS = Helper.GetCollectionServiceProxy();
            string sUserAccountEncrypted = Helper.GetUserAccountEncrypted();

            // The drop-down value becomes the server filter. For example, "Entire Farm" passes 0,
            // and a server item with value "12" passes 12.
            DataSet ds = wsMCS.CSWeb.GetAlerts(Helper.GetSPFarmID(), Convert.ToInt32(ddlServer.SelectedValue), 0, sUserAccountEncrypted);


            gvActiveAlerts.DataSource = ds;
            gvActiveAlerts.DataBind();

        }
  

        /// <summary>
        /// This runs once per grid row, header included. It turns each data row's raw fields into a
        /// link, a local time and a severity icon.
        /// </summary>
        protected void gvActiveAlerts_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                HyperLink hlnkSummary = (HyperLink)e.Row.FindControl("hlnkSummary");
                if (hlnkSummary != null)
                {

                    // The link target carries the row's AlertId and ServerQueryID as query values.
                    // It is opened in a new window through an onclick script, not through
                    // NavigateUrl.
                    string sAlertPAgeURL = "/_layouts/BrabefenSPDM_Dashboard/AlertDetails.aspx?AlertID='" + DataBinder.Eval(e.Row.DataItem, "AlertId").ToString() +
                                                                                    "'&ServerQueryID='" + DataBinder.Eval(e.Row.DataItem, "ServerQueryID").ToString();
                    hlnkSummary.Text = DataBinder.Eval(e.Row.DataItem, "AlertSummary").ToString();

                    hlnkSummary.Attributes.Add("onclick", "javascript:window.open('" + Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, sAlertPAgeURL) + "')");

                }

                Label lblUTCOccurrenceDateTime = (Label)e.Row.FindControl("lblUTCOccurrenceDateTime");
                if (lblUTCOccurrenceDateTime != null)
                {
                    // The UTC occurrence time is converted to the web server's local time zone,
                    // not the viewer's.
                    lblUTCOccurrenceDateTime.Text = TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(DataBinder.Eval(e.Row.DataItem, "UTCOccurrenceDateTime")), TimeZoneInfo.Local).ToString();
                }
                Image imageSeverity = (Image)e.Row.FindControl("imageSeverity");
                if (imageSeverity != null)
                {
                    // A severity other than the three listed leaves the image's URL unset.
                    if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Critical")
                    {
                        imageSeverity.ImageUrl = "/_Layouts/Images/BrabefenWeb/ErrorStop.Png";
                    }
                    else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Warning")
                    {
                        imageSeverity.ImageUrl = "/_Layouts/Images/BrabefenWeb/Warning.Png";
                    }
                    else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "OK")
                    {
                        imageSeverity.ImageUrl = "/_Layouts/Images/BrabefenWeb/OK.Png";
                    }
                }
                // With a single server selected, the fourth column (index 3) is hidden. The same
                // column is hidden in the header below so headings stay aligned with data cells.
                if (ddlServer.SelectedIndex > 0)
                {
                    e.Row.Cells[3].Visible = false;
                }
            }

            if (e.Row.RowType == DataControlRowType.Header && ddlServer.SelectedIndex > 0)
            {
                e.Row.Cells[3].Visible = false;
            }
        }



        /// <summary>
        /// This rebinds the grid and refreshes the summary for the newly picked server. It then
        /// shows the summary panel only when a real server, not the farm entry, is selected.
        /// </summary>
        protected void ddlServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.BindGrid();
            LoadServerDetails();

            if (ddlServer.SelectedIndex == 0)
            {
                pnlServer.Visible = false;
            }
            else
            {
                pnlServer.Visible = true;
            }

        }

        /// <summary>
        /// This rebinds the grid with the current server selection; the drop-down and summary are
        /// left as they are.
        /// </summary>
        protected void ddlPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.BindGrid();
        }

        /// <summary>
        /// The button's text, set in Page_Load, picks the target. The default is the configuration
        /// page; "Retry" instead reloads the current page path, which drops any query string such
        /// as ServerID.
        /// </summary>
        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            string sRedirectURL = "/_layouts/BrabefenSPDM_Dashboard/CSConfiguration.aspx";

            if (bttnRetry.Text.Contains("Retry"))
            {
                sRedirectURL = HttpContext.Current.Request.Url.AbsolutePath;
            }


            // The chosen path is combined with the current site's server-relative URL by
            // Helper.getRelativePath before the redirect.
            Response.Redirect(Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, sRedirectURL));
        }


    }
}
