/*
 * Shows the farm's servers as status items spread across three repeaters. Page_Load first asks
 * Helper.ConnectToCollectionService whether the collection service can be reached. On success,
 * BindData fetches the farm server overview and deals its rows round-robin into three tables, one
 * per repeater, and Repeater1_ItemDataBound fills each item's labels, link, colour and image from
 * its row. On failure, the data panel is hidden and an error panel with a button is shown once per
 * request. The button's text, set here, later tells bttnRetry_Click whether to reload the page or
 * open the configuration page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.Data.SqlTypes;
using TelleRix.Utility;
using TelleRix.Utility.BaseClasses;

namespace TelleRix.WebParts.ServerList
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
                string strError = string.Empty;
                string strMessage = string.Empty;

                // The helper fills both out strings; strError is checked below to pick the welcome
                // wording.
                if (Helper.ConnectToCollectionService(out strError, out strMessage))
                {
                    BindData();
                }
                else
                {
                    // Context.Items lasts only for the current request and is shared by every
                    // control in it, so the first failing control shows its panel and sets the
                    // flag, while later ones hide theirs.
                    pnlCanConnect.Visible = false;
                    //Prevent displaying error messages that might be duplicates.
                    if (Context.Items["ErrorDiv"] != null)
                        pnlError.Visible = false;
                    else
                    {
                        pnlError.Visible = true;
                        Context.Items["ErrorDiv"] = "true";
                        lblErrorHeading.Text = strError;
                        lblErrorHeading.Text = strMessage;
                        // The match is case-sensitive: an error containing Welcome means the
                        // dashboard has not been configured yet, so the button leads to
                        // configuration instead of offering a reload.
                        if (strError.Contains("Welcome"))
                        {
                            lblErrorDescription.Text = "To get started, you must configure the dashboard to connect to an existing installation of the product. Click below to go to the configuration page to specify the location of your DM Collection Service.";
                            bttnRetry.Visible = true;
                            // bttnRetry_Click reads this text back to choose its target, so it
                            // must not contain Retry.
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
            catch (Exception ex)
            {
                // Exceptions from the connection check or from BindData end up here, for example
                // an empty result table, and the message goes into lblErrorDescription.
                pnlCanConnect.Visible = true;
                lblErrorDescription.Text = ex.Message;
            }
        }

        private void BindData()
        {
            // Page_Load calls this only after ConnectToCollectionService has succeeded; only the
            // first table of the returned DataSet is read.
            CollectionServiceProxy CollectionServiceClient = Helper.GetCollectionServiceProxy();
            string Account = Helper.GetUserAccountEncrypted();
            DataSet ds = CollectionServiceClient.CSWeb.GetFarmServersOverview(Helper.GetSPFarmID(), Account);
            // Rows[0] throws when the table is empty, and Page_Load's catch turns that into an
            // error message.
            DataRow dtRow = ds.Tables[0].Rows[0];//Farm
            // counter cycles 0, 1, 2 to choose which of the three tables gets the next row.
            int counter = 0;

            // All three tables get the same columns, so each imported row has matching fields for
            // the item handler to read.
            DataTable dt1 = new DataTable("TblServerOverview");
            CreateTableColumns(dt1);
            DataTable dt2 = new DataTable();
            CreateTableColumns(dt2);
            DataTable dt3 = new DataTable();
            CreateTableColumns(dt3);
            DataSet ds1 = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet ds3 = new DataSet();

            foreach (DataRow rows in ds.Tables[0].Rows)
            {
                // Round-robin split: with seven rows, dt1 gets rows 0, 3 and 6, dt2 gets rows 1
                // and 4, and dt3 gets rows 2 and 5.
                if (counter == 0)
                {
                    dt1.ImportRow(rows);
                    counter++;
                }
                else if (counter == 1)
                {
                    dt2.ImportRow(rows);
                    counter++;
                }
                else if (counter == 2)
                {
                    dt3.ImportRow(rows);
                    counter = 0;
                }
            }
            // A table with no rows is never bound, so with one or two rows the remaining repeaters
            // stay empty. Each table gets its own DataSet because a DataTable can belong to only
            // one DataSet.
            if (dt1.Rows.Count > 0)
            {
                ds1.Tables.Add(dt1);
                Repeater1.DataSource = ds1;
                Repeater1.DataBind();
            }
            if (dt2.Rows.Count > 0)
            {
                ds2.Tables.Add(dt2);
                Repeater2.DataSource = ds2;
                Repeater2.DataBind();
            }
            if (dt3.Rows.Count > 0)
            {
                ds3.Tables.Add(dt3);
                Repeater3.DataSource = ds3;
                Repeater3.DataBind();
            }
        }
        //Created data table according to the proxy
        private void CreateTableColumns(DataTable dt)
        {
            dt.Columns.Add("ServerName", typeof(String));
            dt.Columns.Add("ServerID", typeof(Int32));
            dt.Columns.Add("Active", typeof(Boolean));
            dt.Columns.Add("UsedAsSPServer", typeof(Boolean));
            dt.Columns.Add("UsedAsSQLHost", typeof(Boolean));
            dt.Columns.Add("UsedAsWFEHost", typeof(Boolean));
            dt.Columns.Add("OverallStatus", typeof(String));
            dt.Columns.Add("NumCriticalAlerts", typeof(Int32));
            dt.Columns.Add("NumWarningAlerts", typeof(Int32));
            dt.Columns.Add("ResourceRollupStatus", typeof(String));
            dt.Columns.Add("WebRollupStatus", typeof(string));
            dt.Columns.Add("SQLRollupStatus", typeof(string));
            dt.Columns.Add("SharePointRollupStatus", typeof(string));
            dt.Columns.Add("PageRollupStatus", typeof(string));
        }

        /// <summary>
        /// Runs for each repeater item. Every control is found by ID and skipped when absent, so an
        /// item whose template lacks a control is simply left without that value.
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
                HyperLink hyp = (HyperLink)e.Item.FindControl("hlnkServer");
                if (hyp != null)
                {
                    // The server's ID goes into the alert list page's query string, and
                    // Helper.getRelativePath then combines that path with the current site's
                    // server-relative URL.
                    string url = "/_Layouts/BrabefenSPDM_Dashboard/AlertList.aspx?ServerId=" + DataBinder.Eval(e.Item.DataItem, "ServerID").ToString();
                    hyp.NavigateUrl = Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, url);
                    hyp.Style.Add("Text-Decoration", "none");
                    hyp.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0072bc"); ;
                }
                HtmlGenericControl HeaderTD = (HtmlGenericControl)e.Item.FindControl("tdServerStatus");
                if (HeaderTD != null)
                {
                    System.Web.UI.WebControls.Image HeaderImg = (System.Web.UI.WebControls.Image)e.Item.FindControl("imgServerStatus");
                    if (HeaderImg != null)
                    {
                        // These are exact, case-sensitive matches. Critical gives red with the
                        // error image, Warning gives yellow with the warning image, and OK gives
                        // green with the OK image. Any other value, including an empty one, gives
                        // gray with the warning image.
                        if (DataBinder.Eval(e.Item.DataItem, "OverallStatus").ToString() == "Critical")
                        {
                            HeaderTD.Style.Add("Background-Color", "Red");
                            HeaderImg.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_Error_48x48.Png";
                        }
                        else if (DataBinder.Eval(e.Item.DataItem, "OverallStatus").ToString() == "Warning")
                        {
                            HeaderTD.Style.Add("Background-Color", "#FFFB00");
                            HeaderImg.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_Warning_48x48.Png";
                        }
                        else if (DataBinder.Eval(e.Item.DataItem, "OverallStatus").ToString() == "OK")
                        {
                            HeaderTD.Style.Add("Background-Color", "#008200");
                            HeaderImg.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_OK_48x48.Png";
                        }
                        else
                        {
                            HeaderTD.Style.Add("Background-Color", "Gray");
                            HeaderImg.ImageUrl = "/_Layouts/Images/BrabefenWeb/Server_Warning_48x48.Png";
                        }
                    }
                }
                Label lblWFE = (Label)e.Item.FindControl("lblWFE");
                if (lblWFE != null)
                {
                    // Convert.ToBoolean turns the column value into Yes or No; a value that cannot
                    // be converted throws and is caught below.
                    if ((Convert.ToBoolean(DataBinder.Eval(e.Item.DataItem, "UsedAsWFEHost"))) == true)
                        lblWFE.Text = "Yes";
                    else
                        lblWFE.Text = "No";
                }
                Label lblSQL = (Label)e.Item.FindControl("lblSQL");
                if (lblSQL != null)
                {
                    if ((Convert.ToBoolean(DataBinder.Eval(e.Item.DataItem, "UsedAsSQLHost"))) == true)
                        lblSQL.Text = "Yes";
                    else
                        lblSQL.Text = "No";
                }
            }
            catch (Exception ex)
            {
                // A failure while binding one item shows its message but does not stop the other
                // items from binding.
                pnlCanConnect.Visible = true;
                lblErrorDescription.Text = ex.Message;
            }
        }

        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            // The default target is the configuration page, used when Page_Load chose the welcome
            // wording.
            string strUrl = "/_layouts/BrabefenSPDM_Dashboard/CSConfiguration.aspx";
            // Retry reloads the current page. AbsolutePath drops any query string, so the reload
            // starts without parameters.
            if (bttnRetry.Text.Contains("Retry"))
                strUrl = HttpContext.Current.Request.Url.AbsolutePath;
            // Either target is made relative to the current site, and Response.Redirect ends the
            // response here.
            Response.Redirect(Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, strUrl));
        }

    }
}
