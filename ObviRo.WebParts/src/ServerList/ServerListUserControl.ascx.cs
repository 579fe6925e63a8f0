/*
 * Shows an overview of the farm's servers, or an error panel when the collection service can't be
 * reached. Page_Load asks Helper to connect. On success, BindData fetches one row per server for
 * this farm and user, deals the rows in turn into three tables and binds each table to its own
 * repeater; Repeater1_ItemDataBound then fills each item's labels, alert link, status colour and
 * icon. On failure, a flag in Context.Items lets only one copy of the control per request show the
 * error. The button shown with the error either reloads the page or opens the configuration page,
 * chosen by the button's text.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Data;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.ServiceModel;
using System.Security.AccessControl;
using System.Security;
using System.Security.Principal;
using ObviRo.Utility;

namespace ObviRo.WebParts.ServerList
{
    public class ServerListUserControl : UserControl
    {
        protected Panel pnlError;
        protected Label lblErrorHeading;
        protected Label lblErrorDescription;
        protected PlaceHolder PlaceHolder1;

        protected Button bttnRetry;

        protected Panel pnlCanConnect;
        protected Repeater Repeater1;
        protected Repeater Repeater2;
        protected Repeater Repeater3;
        protected GridView GridView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string errHeading = string.Empty;
                string errDescription = string.Empty;

                // When the connection fails, the two out values supply the heading and description
                // that the error panel shows below.
                if (Helper.ConnectToCollectionService(out errHeading, out errDescription))
                {
                    BindData();
                }
                else
                {
                    pnlCanConnect.Visible = false;

                    // Context.Items lasts for one request, so if another copy of this control on
                    // the same page already showed the error, this copy hides its panel and
                    // returns before setting the labels or the button.
                    if (this.Context.Items["ErrorDiv"] != null)
                    {
                        //in this case we dont need to show the ErorDiv
                        pnlError.Visible = false;
                        return;
                    }
                    else
                    {
                        //enable div which will show error message and reset the flag in context
                        pnlError.Visible = true;
                        this.Context.Items["ErrorDiv"] = "true";
                    }
                    
                    lblErrorHeading.Text = errHeading;
                    lblErrorDescription.Text = errDescription;
                    // A heading containing "Welcome" marks the not-yet-configured case; the button
                    // text set here is what bttnRetry_Click later checks, so a text without
                    // "Retry" sends the user to the configuration page.
                    if (errHeading.Contains("Welcome"))
                    {
                        lblErrorDescription.Text = "To get started, you must configure the dashboard to connect to an existing installation of the product. Click below to go to the configuration page to specify the location of your DM Collection Service.";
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
            catch (Exception ep)
            {
                // Any exception from connecting or binding ends up here: the connected panel is
                // made visible and the exception message goes into the error description label.
                pnlCanConnect.Visible = true;
                lblErrorDescription.Text = ep.Message;
                return;
            }

        }

        private void BindData()
        {
            CollectionServiceProxy cltProxyObj = Helper.GetCollectionServiceProxy();

            //get user account encrypted
            string userAccount = Helper.GetUserAccountEncrypted();

            // The service is asked for the servers of this farm's ID on behalf of the encrypted
            // user account; its first table is read as one row per server.
            DataSet dsserver = cltProxyObj.CSWeb.GetFarmServersOverview(Helper.GetSPFarmID(), userAccount);
            DataRow dr1 = dsserver.Tables[0].Rows[0];

            int count = 0;

            // The three tables get the same columns from CreateTableColumns, so a row has the same
            // shape whichever repeater shows it.
            DataTable dtc1 = new DataTable("TblServerOverview");
            CreateTableColumns(dtc1);
            DataTable dtc2 = new DataTable();
            CreateTableColumns(dtc2);
            DataTable dtc3 = new DataTable();
            CreateTableColumns(dtc3);

            DataSet ds1 = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet ds3 = new DataSet();


            // count cycles 0, 1, 2, 0 and so on, so the rows go to the tables in turn: with 7
            // servers, table 1 gets rows 1, 4 and 7, table 2 gets rows 2 and 5, and table 3 gets
            // rows 3 and 6.
            foreach (DataRow dr in dsserver.Tables[0].Rows)
            {
                if (count == 0)
                {
                    dtc1.ImportRow(dr);
                    count = count + 1;
                }
                else if (count == 1)
                {
                    dtc2.ImportRow(dr);
                    count = count + 1;
                }
                else if (count == 2)
                {
                    dtc3.ImportRow(dr);
                    count = 0;
                }
            }
            // A repeater is bound only when its table has rows, so with one or two servers the
            // remaining repeaters stay unbound.
            if (dtc1.Rows.Count > 0)
            {
                ds1.Tables.Add(dtc1);
                Repeater1.DataSource = ds1;
                Repeater1.DataBind();
            }
            if (dtc2.Rows.Count > 0)
            {
                ds2.Tables.Add(dtc2);
                Repeater2.DataSource = ds2;
                Repeater2.DataBind();
            }
            if (dtc3.Rows.Count > 0)
            {
                ds3.Tables.Add(dtc3);
                Repeater3.DataSource = ds3;
                Repeater3.DataBind();
            }

        }

        /// <summary>
        /// The item handler reads OverallStatus, NumCriticalAlerts, NumWarningAlerts, ServerID,
        /// UsedAsWFEHost and UsedAsSQLHost by name, so renaming any of these columns here breaks
        /// the handler.
        /// </summary>
        private void CreateTableColumns(DataTable dt)
        {
            dt.Columns.Add("ServerName", typeof(string));
            dt.Columns.Add("ServerID", typeof(int));

            dt.Columns.Add("Active", typeof(bool));
            dt.Columns.Add("UsedAsSPServer", typeof(bool));
            dt.Columns.Add("UsedAsSQLHost", typeof(bool));
            dt.Columns.Add("UsedAsWFEHost", typeof(bool));
            dt.Columns.Add("OverallStatus", typeof(string));
            dt.Columns.Add("NumCriticalAlerts", typeof(int));
            dt.Columns.Add("NumWarningAlerts", typeof(int));
            dt.Columns.Add("ResourceRollupStatus", typeof(string));
            dt.Columns.Add("WebRollupStatus", typeof(string));
            dt.Columns.Add("SQLRollupStatus", typeof(string));
            dt.Columns.Add("SharePointRollupStatus", typeof(string));
            dt.Columns.Add("PageRollupStatus", typeof(string));

        }

        /// <summary>
        /// Runs once per repeater item. Each control is looked up by ID and skipped when it is
        /// absent, so items whose templates lack these IDs, such as a header with no data item,
        /// pass through without touching DataItem.
        /// </summary>
        protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            try
            {
                Label lblStatus = (Label)e.Item.FindControl("lblStatus");
                if (lblStatus != null)
                {
                    lblStatus.Text = DataBinder.Eval(e.Item.DataItem, "OverallStatus").ToString();
                }

                Label lblNumCriticalAlerts = (Label)e.Item.FindControl("lblNumCriticalAlerts");
                if (lblNumCriticalAlerts != null)
                {
                    lblNumCriticalAlerts.Text = DataBinder.Eval(e.Item.DataItem, "NumCriticalAlerts").ToString();
                }

                Label lblNumWarningAlerts = (Label)e.Item.FindControl("lblNumWarningAlerts");
                if (lblNumWarningAlerts != null)
                {
                    lblNumWarningAlerts.Text = DataBinder.Eval(e.Item.DataItem, "NumWarningAlerts").ToString();
                }

                //link each server to its alert list
                HyperLink hlnkServer = (HyperLink)e.Item.FindControl("hlnkServer");
                if (hlnkServer != null)
                {
                    // The server's ID becomes the query-string value; for example, server 12 links
                    // to AlertList.aspx?ServerId=12. That path is combined with the site's
                    // server-relative URL, so the link works in sites below the root.
                    string alertListUrl = "/_Layouts/15/BrabefenSPDM_Dashboard/AlertList.aspx?ServerId=" + DataBinder.Eval(e.Item.DataItem, "ServerID").ToString();
                    hlnkServer.NavigateUrl = Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, alertListUrl);
                    hlnkServer.Style.Add("Text-Decoration", "none");
                    hlnkServer.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0072bc");
                }

                //colour and icon according to the overall status
                HtmlGenericControl tdServerStatus = (HtmlGenericControl)e.Item.FindControl("tdServerStatus");
                if (tdServerStatus != null)
                {
                    Image imgServerStatus = (Image)e.Item.FindControl("imgServerStatus");
                    if (imgServerStatus != null)
                    {
                        string overallStatus = DataBinder.Eval(e.Item.DataItem, "OverallStatus").ToString();
                        // The comparison is exact and case-sensitive; any other value, including a
                        // differently cased "ok", falls to the gray background with the warning
                        // icon.
                        if (overallStatus == "Critical")
                        {
                            tdServerStatus.Style.Add("Background-Color", "Red");
                            imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_Error_48x48.Png";
                        }
                        else if (overallStatus == "Warning")
                        {
                            tdServerStatus.Style.Add("Background-Color", "#FFFB00");
                            imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_Warning_48x48.Png";
                        }
                        else if (overallStatus == "OK")
                        {
                            tdServerStatus.Style.Add("Background-Color", "#008200");
                            imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_OK_48x48.Png";
                        }
                        else
                        {
                            tdServerStatus.Style.Add("Background-Color", "Gray");
                            imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_Warning_48x48.Png";
                        }
                    }
                }

                Label lblWFE = (Label)e.Item.FindControl("lblWFE");
                if (lblWFE != null)
                {
                    // Convert.ToBoolean throws InvalidCastException on a DBNull value, and the
                    // catch below then turns that into an error message instead of "No".
                    if (Convert.ToBoolean(DataBinder.Eval(e.Item.DataItem, "UsedAsWFEHost")))
                    {
                        lblWFE.Text = "Yes";
                    }
                    else
                    {
                        lblWFE.Text = "No";
                    }
                }

                Label lblSQL = (Label)e.Item.FindControl("lblSQL");
                if (lblSQL != null)
                {
                    if (Convert.ToBoolean(DataBinder.Eval(e.Item.DataItem, "UsedAsSQLHost")))
                    {
                        lblSQL.Text = "Yes";
                    }
                    else
                    {
                        lblSQL.Text = "No";
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in one item only sets the error text and shows the connected panel;
                // the exception is swallowed, so data binding goes on with the next item.
                pnlCanConnect.Visible = true;
                lblErrorDescription.Text = ex.Message;
            }
        }

        /// <summary>
        /// The button's text selects the target: a text containing "Retry" reloads the current
        /// page, and any other text, such as the configuration text set in Page_Load, goes to the
        /// configuration page.
        /// </summary>
        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            string targetUrl = "/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx";
            if (bttnRetry.Text.Contains("Retry"))
            {
                //reload the current page
                targetUrl = HttpContext.Current.Request.Url.AbsolutePath;
            }
            // The one-argument Response.Redirect ends the current response, so nothing runs after
            // this line.
            Response.Redirect(Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, targetUrl));
        }
    }
}
