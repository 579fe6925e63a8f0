/*
 * Shows the farm's overall state: a status image, one summary sentence each for servers, pages and
 * content summary, and per-state server and page counts. All of these come from the first row of
 * the first table that GetFarmOverview returns. Page_Load runs the Collection Service connection
 * check on every request and calls BindData on success. On failure, it shares the per-request
 * Context.Items["ErrorDiv"] flag with the alerts control, so only the first failing control shows
 * an error panel. bttnRetry_Click picks its redirect target from the button text.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.Data;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.IO.Compression;
using ObviRo.Utility;
using System.Xml.Serialization;

namespace ObviRo.WebParts.FarmOverview
{
    public partial class FarmOverviewUserControl : UserControl
    {
        /// <summary>
        /// This runs on postbacks too, so the overview is fetched again on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Get CS Server and port from property bag
            string errorHeading = string.Empty;
            string errorDescription = string.Empty;
            bool canConnect = Helper.ConnectToCollectionService(out errorHeading, out errorDescription);
            if (canConnect)
            {
                //Display the information
                BindData();
            }
            else
            {
                pnlCanConnect.Visible = false;

                // A control that ran earlier in this request already shows the connection error,
                // so this panel stays hidden to avoid a second copy.
                if (Context.Items["ErrorDiv"] != null)
                    pnlError.Visible = false;
                else
                {
                    pnlError.Visible = true;
                    Context.Items["ErrorDiv"] = "true";
                    lblErrorHeading.Text = errorHeading;
                    lblErrorDescription.Text = errorDescription;
                    // This follows the same rule as the alerts control: a "Welcome" heading gets
                    // the configuration button text, and any other heading gets "Retry".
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
        /// Reads only row 0 of table 0. With no rows, every label and the image keep their markup
        /// values.
        /// </summary>
        private void BindData()
        {

            CollectionServiceProxy webProxy = Helper.GetCollectionServiceProxy();
            string LoginName = Helper.GetUserAccountEncrypted();
            DataSet data = webProxy.CSWeb.GetFarmOverview(Helper.GetSPFarmID(), LoginName);
            int farmId = Helper.GetSPFarmID();
            if (data.Tables[0].Rows.Count > 0)
            {

                // Critical, Warning and OK choose matching farm images; any other FarmState shows
                // the neutral farm image.
                if (data.Tables[0].Rows[0]["FarmState"].ToString() == "Critical")
                    imgFarmStatus.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/farmError_48x48.Png";
                else if (data.Tables[0].Rows[0]["FarmState"].ToString() == "Warning")
                    imgFarmStatus.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/farmWarning_48x48.Png";
                else if (data.Tables[0].Rows[0]["FarmState"].ToString() == "OK")
                    imgFarmStatus.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/farmOK_48x48.Png";
                else
                    imgFarmStatus.ImageUrl = @"/_Layouts/15/Images/BrabefenWeb/farm_48x48.Png";



                // These are parsed as integers because the state sentences compare them.
                int serversInCriticalState = Convert.ToInt32(data.Tables[0].Rows[0]["Servers_Critical"]);
                int pagesInCriticalState = Convert.ToInt32(data.Tables[0].Rows[0]["Pages_Critical"]);
                int csInCriticalState = Convert.ToInt32(data.Tables[0].Rows[0]["ContentSummary_Critical"]);

                int serversInWarningState = Convert.ToInt32(data.Tables[0].Rows[0]["Servers_Warning"]);
                int pagesInWarningState = Convert.ToInt32(data.Tables[0].Rows[0]["Pages_Warning"]);
                int csInWarningState = Convert.ToInt32(data.Tables[0].Rows[0]["ContentSummary_Warning"]);

                // Critical takes precedence over warning, and singular wording is used for exactly
                // one. Example: Servers_Critical 0 with Servers_Warning 3 gives "3 servers in
                // warning state". Critical 2 with Warning 5 gives "2 servers in critical state".
                // Both 0 gives "All servers are OK".
                if (serversInCriticalState == 1)
                    lblServerCriticalState.Text = "1 server in critical state";
                else if (serversInCriticalState > 1)
                    lblServerCriticalState.Text = serversInCriticalState.ToString() + " servers in critical state";
                else if (serversInWarningState == 1)
                    lblServerCriticalState.Text = "1 server in warning state";
                else if (serversInWarningState > 1)
                    lblServerCriticalState.Text = serversInWarningState.ToString() + " servers in warning state";
                else
                    lblServerCriticalState.Text = "All servers are OK";


                // Pages follow the same precedence and the same singular rule.
                if (pagesInCriticalState == 1)
                    lblPageCriticalState.Text = "1 page in critical state";
                else if (pagesInCriticalState > 1)
                {
                    lblPageCriticalState.Text = pagesInCriticalState.ToString() + " pages in critical state";
                }
                else if (pagesInWarningState == 1)
                    lblPageCriticalState.Text = "1 page in warning state";
                else if (pagesInWarningState > 1)
                {
                    lblPageCriticalState.Text = pagesInWarningState.ToString() + " pages in warning state";
                }
                else
                    lblPageCriticalState.Text = "All pages are OK";

                // Content summary alerts follow the same precedence, and "No content summary
                // alerts" is shown when both counts are zero.
                if (csInCriticalState == 1)
                {
                    lblContentSummaryState.Text = "1 content summary critical alert";
                }
                else if (csInCriticalState > 1)
                {
                    lblContentSummaryState.Text = csInCriticalState.ToString() + " content summary critical alerts";
                }
                else if (csInWarningState == 1)
                {
                    lblContentSummaryState.Text = "1 content summary warning alert";
                }
                else if (csInWarningState > 1)
                {
                    lblContentSummaryState.Text = csInWarningState.ToString() + " content summary warning alerts";
                }
                else
                    lblContentSummaryState.Text = "No content summary alerts";


                // Counts appear for every state even when the sentence above names only one.
                // Critical counts come from the parsed integers, and the others are raw column
                // text.
                lblServerCriticalCount.Text = serversInCriticalState.ToString();
                lblServerWarningCount.Text = data.Tables[0].Rows[0]["Servers_Warning"].ToString();
                lblServerOKCount.Text = data.Tables[0].Rows[0]["Servers_OK"].ToString();
                lblServerDisabledCount.Text = data.Tables[0].Rows[0]["Servers_Disabled"].ToString();

                lblPageCriticalCount.Text = (pagesInCriticalState).ToString();
                lblPageWarningCount.Text = data.Tables[0].Rows[0]["Pages_Warning"].ToString();
                lblPageOKCount.Text = data.Tables[0].Rows[0]["Pages_OK"].ToString();
                lblPageDisabledCount.Text = data.Tables[0].Rows[0]["Pages_Disabled"].ToString();
            }
        }

        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            // Get the web and assign it 
            string sHelper = "/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx";
            // Text containing "Retry" reloads the current page; otherwise the configuration page
            // path stays.
            if (bttnRetry.Text.Contains("Retry"))
            {
                sHelper = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
               
            }
            Response.Redirect(ObviRo.Utility.Helper.getRelativePath(Microsoft.SharePoint.SPContext.Current.Site.ServerRelativeUrl, sHelper));
        }
    }
}
