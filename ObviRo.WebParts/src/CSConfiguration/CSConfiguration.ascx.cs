/*
 * Edits the Collection Service server and port kept in the site collection root web's property
 * bag. On a first, non-postback load, LoadCS fills the boxes from the property bag and shows the
 * result of Helper.ConnectToCollectionService. The update button writes changed values under
 * elevated privileges. When anything changed, it redirects to the same page, so the new GET runs
 * LoadCS again. The web field gives LoadCS the root web and gives the update handler its ID.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using ObviRo.Utility;

namespace ObviRo.WebParts.CSConfiguration
{
    public partial class CSConfigurationUserControl : UserControl
    {
        #region Declaration
        /// <summary>
        /// Root web of the current site collection, taken from the user's context when the control
        /// is built.
        /// </summary>
        SPWeb web = SPContext.Current.Site.RootWeb;

        #endregion

        #region Event Handler
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs only on the first GET. On postback the boxes keep the typed values through
            // view state, and reloading them here would overwrite the input before the click
            // handler reads it.
            if (!Page.IsPostBack)
            {
                this.LoadCS();
            }

        }

        protected void bttnUpdateCS_Click(object sender, EventArgs e)
        {
            // Returns when any validator on the page fails, so nothing is written.
            if (!Page.IsValid)
                return;
            // The IDs are read from the user's context first. The delegate reopens the site and
            // web by ID, so the writes run under the elevated identity instead of through the
            // user's objects.
            Guid siteId = SPContext.Current.Site.ID;
            Guid webId = web.ID;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite elevatedSite = new SPSite(siteId))
                using (SPWeb web = elevatedSite.OpenWeb(webId))
                {
                bool isPropertyUpdated = false;
                // Allows Update on this web without request security validation; it is set back to
                // false once the writes finish.
                web.AllowUnsafeUpdates = true;

                // Each key is written only when it is missing or differs from the trimmed box
                // text. Example: if the port is the same and the server is new, only the server
                // branch sets isPropertyUpdated. If both are unchanged, it stays false and no
                // redirect happens.
                if (!web.AllProperties.ContainsKey("ideraspdm_cs_port"))
                {
                    isPropertyUpdated = true;
                    web.AddProperty("ideraspdm_cs_port", tbCollectionServicesPort.Text.Trim());
                    web.Update();
                    web.Properties.Update();
                }
                else if (web.AllProperties["ideraspdm_cs_port"].ToString() != tbCollectionServicesPort.Text.Trim())
                {
                    isPropertyUpdated = true;
                    web.AllProperties["ideraspdm_cs_port"] = tbCollectionServicesPort.Text.Trim();
                    web.Update();
                    web.Properties.Update();
                }

                if (!web.AllProperties.ContainsKey("ideraspdm_cs_server"))
                {
                    isPropertyUpdated = true;
                    web.AddProperty("ideraspdm_cs_server", tbCollectionServicesServer.Text.Trim());
                    web.Update();
                    web.Properties.Update();

                }
                else if (web.AllProperties["ideraspdm_cs_server"].ToString() != tbCollectionServicesServer.Text.Trim())
                {
                    isPropertyUpdated = true;
                    web.Properties["ideraspdm_cs_server"] = tbCollectionServicesServer.Text.Trim();
                    web.Update();
                    web.Properties.Update();
                }


                web.AllowUnsafeUpdates = false;

                // Redirecting to the current page path starts a new GET, so Page_Load runs LoadCS
                // again with the stored values.
                if (isPropertyUpdated)
                {
                    string sHelper = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Response.Redirect(ObviRo.Utility.Helper.getRelativePath(Microsoft.SharePoint.SPContext.Current.Site.ServerRelativeUrl, sHelper));
                }
                }
            });

        }

        /// <summary>
        /// Reloads the page as a new GET so that LoadCS runs again.
        /// </summary>
        protected void bttnRetry_Click(object sender, EventArgs e)
        {
            Response.Redirect(ObviRo.Utility.Helper.getRelativePath(Microsoft.SharePoint.SPContext.Current.Site.ServerRelativeUrl, System.Web.HttpContext.Current.Request.Url.AbsolutePath));
        }
        #endregion


        #region Methods
        /*
         Get the Collection Services details from the property bag and check the connection
         */
        private void LoadCS()
        {
            // A missing key leaves its value empty. An empty server clears the server box, while
            // an empty port leaves the port box's markup value in place.
            string sHelperServer = string.Empty;
            string sHelperPort = string.Empty;
            //Get if property bag exists
            if (web.AllProperties.ContainsKey("ideraspdm_cs_server"))
            {
                sHelperServer = web.AllProperties["ideraspdm_cs_server"].ToString();
            }

            if (web.AllProperties.ContainsKey("ideraspdm_cs_port"))
            {
                sHelperPort = web.AllProperties["ideraspdm_cs_port"].ToString();
            }
            tbCollectionServicesServer.Text = sHelperServer;
            if (!string.IsNullOrEmpty(sHelperPort))
            {
                tbCollectionServicesPort.Text = sHelperPort;
            }

            //Check if can connect to CS
            string errorHeading = string.Empty;
            string errorDescription = string.Empty;
            bool canConnect = Helper.ConnectToCollectionService(out errorHeading, out errorDescription);
            if (canConnect)
            {
                lblConnectToCollectionService.Text = "Yes";
                pnlError.Visible = false;
            }
            else
            {
                lblConnectToCollectionService.Text = "No";
                pnlError.Visible = true;
                lblErrorDescription.Text = errorDescription;
                lblErrorHeading.Text = errorHeading;
                // When the heading contains "Welcome", the helper's description is replaced with
                // getting-started text that asks for the server.
                if (errorHeading.Contains("Welcome"))
                {
                    lblErrorDescription.Text = "To get started, specify the server that hosts the Diagnostic Manager Collection Service responsible for monitoring this farm. The Brabefen DM Dashboard requires an existing installation of Diagnostic Manager.";
                }
            }
        }
        #endregion


    }
}
