/*
 * Shows the farm's current alerts in a grid, or an error panel when the Collection Service
 * connection check fails. Page_Load runs the check on every request. On success, BindGrid fetches
 * a DataSet through the service proxy, and the RowDataBound handler sets each row's severity icon
 * and local time. On failure, the per-request Context.Items["ErrorDiv"] flag, also used by the
 * farm overview control, lets only the first failing control on a page show its error.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.Data;
using System.Security.Principal;
using System.Web;
using System.IO.Compression;
using ObviRo.Utility;

namespace ObviRo.WebParts.FarmCurrentAlerts
{
    public partial class FarmCurrentAlertsUserControl : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //Get CS Server and port from property bag
            string errorHeading = string.Empty;
            string errorDescription = string.Empty;
            bool canConnect = Helper.ConnectToCollectionService(out errorHeading, out errorDescription);
            if (canConnect)
            {
                //Display the information
                BindGrid();
                pnlCanConnect.Visible = true;
                pnlError.Visible = false;
            }
            else
            {
                pnlCanConnect.Visible = false;

                // Another control already showed the error during this request, so this one hides
                // its panel. Example: with this control and the farm overview on one page, only
                // the one whose Page_Load runs first shows the error.
                if (Context.Items["ErrorDiv"] != null)
                    pnlError.Visible = false;
                else
                {
                    pnlError.Visible = true;
                    Context.Items["ErrorDiv"] = "true";
                    lblErrorHeading.Text = errorHeading;
                    lblErrorDescription.Text = errorDescription;
                    // For a "Welcome" heading the button text has no "Retry", so bttnRetry_Click
                    // sends the user to the configuration page.
                    if (errorHeading.Contains("Welcome"))
                    {
                        lblErrorDescription.Text = "To get started, you must configure the dashboard to connect to an existing installation of the product. Click below to go to the configuration page to specify the location of your DM Collection Service.";
                        bttnRetry.Visible = true;
                        bttnRetry.Text = "Configure dashboard settings";
                    } //Change text
                    else
                    {
                        bttnRetry.Visible = true;
                        bttnRetry.Text = "Retry";

                    } //change text
                }
            }
        }

        /// <summary>
        /// Fetches alerts for this farm ID and the encrypted login name. The DataSet is bound
        /// directly, so the grid shows its first table.
        /// </summary>
        private void BindGrid()
        {
            CollectionServiceProxy webProxy = Helper.GetCollectionServiceProxy();
            string LoginName = Helper.GetUserAccountEncrypted();
            DataSet data = webProxy.CSWeb.GetCurrentAlertsForFarm(Helper.GetSPFarmID(), LoginName);
            gvActiveAlerts.DataSource = data;
            gvActiveAlerts.DataBind();
        }
        protected void gvActiveAlerts_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Image imageSeverity = (Image)e.Row.FindControl("imageSeverity");
                if (imageSeverity != null)
                {
                    // Critical, Warning and OK each pick an icon; any other severity leaves the
                    // image as set in the markup.
                    if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Critical")
                        imageSeverity.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/ErrorStop.Png";
                    else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Warning")
                        imageSeverity.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/Warning.Png";
                    else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "OK")
                        imageSeverity.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/OK.Png";
                }

                Label lblUTCOccurrenceDateTime = (Label)e.Row.FindControl("lblUTCOccurrenceDateTime");
                if (lblUTCOccurrenceDateTime != null)
                {
                    // Converts the UTC occurrence time to the web server's local time zone, not
                    // the viewer's, and formats it with the current culture's default pattern.
                    lblUTCOccurrenceDateTime.Text = (TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(DataBinder.Eval(e.Row.DataItem, "UTCOccurrenceDateTime")), TimeZoneInfo.Local)).ToString();
                }


            }

        }

        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            // Get the web and assign it 
            string sHelper = "/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx";
            // The button text chooses the target. "Retry" reloads the current page, while
            // "Configure dashboard settings" contains no "Retry" and keeps the configuration page
            // path.
            if (bttnRetry.Text.Contains("Retry"))
            {
                sHelper = System.Web.HttpContext.Current.Request.Url.AbsolutePath;

            }
            Response.Redirect(ObviRo.Utility.Helper.getRelativePath(Microsoft.SharePoint.SPContext.Current.Site.ServerRelativeUrl, sHelper));
        }
    }
}
