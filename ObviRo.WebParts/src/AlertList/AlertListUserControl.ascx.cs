/*
 * Shows the active alerts of a SharePoint farm, or of one of its servers, using data fetched from
 * a collection service through the proxy that Helper returns. On first load the control tests the
 * connection. If it succeeds, the control fills the server drop-down, then the selected server's
 * details, then the alert grid; if it fails, it shows an error panel with a button. The
 * drop-down's selection is shared state: LoadServerDetails, BindGrid and the row handler all read
 * it, so LoadDropDownLists must run before them. Picking another entry refreshes the grid and the
 * details together.
 */
namespace ObviRo.WebParts.AlertList {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Linq;
	using Microsoft.SharePoint;
	using Melretro.SharePoint.DiagnosticManager.CoreWeb;
	using ObviRo.Utility;

	public class AlertListUserControl: UserControl {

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
		/// Only the first request runs this; on postbacks the controls keep their view state and
		/// the handlers below refresh them.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			if (this.Page.IsPostBack == false) {

				//Test Connection
				var errorHeading = string.Empty;
				var errorDescription = string.Empty;
				// When the test fails, the out parameters carry the heading and description that
				// the error panel shows.
				if (Helper.ConnectToCollectionService(out errorHeading, out errorDescription)) {
					LoadDropDownLists();
					LoadServerDetails();
					BindGrid();
					Convert.ToInt32(ddlServer.SelectedValue);


					// Index 0 is the Entire Farm item that LoadDropDownLists inserts, and it has
					// no single server to describe.
					if (ddlServer.SelectedIndex == 0) {
						pnlServer.Visible = false;
					}
					else {
						pnlServer.Visible = true;
					}

					pnlCanConnect.Visible = true;
					pnlError.Visible = false;
				}
				else {

					pnlCanConnect.Visible = false;
					// Context.Items lasts for one request, so when several instances of this
					// control render on one page, only the first shows the error panel and the
					// others hide it.
					if (Context.Items["ErrorDiv"] != null) {

						pnlError.Visible = false;

					}
					else {
						pnlError.Visible = true;
						Context.Items["ErrorDiv"] = "true";


						lblErrorHeading.Text = errorHeading;
						lblErrorDescription.Text = errorDescription;

						// A heading containing Welcome gets the configuration text;
						// bttnRetry_Click later checks the button text set here to choose where to
						// redirect.
						if (errorHeading.Contains("Welcome")) {
							lblErrorDescription.Text = "To get started, you must configure the dashboard to connect to an existing installation of the product. Click below to go to the configuration page to specify the location of your DM Collection Service.";
							bttnRetry.Visible = true;
							bttnRetry.Text = "Configure dashboard settings";
						}
						else {
							bttnRetry.Visible = true;
							bttnRetry.Text = "Retry";
						}
					}
				}
			}
		}


		/// <summary>
		/// Fetches the farm's server overview and copies the row whose ServerID equals the selected
		/// value into the labels. With Entire Farm selected (value "0"), a row matches only if a
		/// server has ID 0; otherwise the labels keep their earlier text.
		/// </summary>
		private void LoadServerDetails() {
			var svcProxy = Helper.GetCollectionServiceProxy();

			int farmID = Helper.GetSPFarmID();
			var userName = Helper.GetUserAccountEncrypted();

			DataTable farmServers = svcProxy.CSWeb.GetFarmServersOverview(farmID, userName).Tables[0];
			foreach (DataRow row in farmServers.Rows) {
				if (ddlServer.SelectedValue == row["ServerID"].ToString()) {
					lblNumCriticalAlerts.Text = row["NumCriticalAlerts"].ToString();
					lblNumWarningAlerts.Text = row["NumWarningAlerts"].ToString();
					lblServerName.Text = row["ServerName"].ToString();
					lblStatus.Text = row["OverallStatus"].ToString();

					// Any status other than Critical, Warning or OK gets a gray background with
					// the OK image.
					if (row["OverallStatus"].ToString() == "Critical") {
						tdServerStatus.Style.Add("Background-Color", "Red");
						imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_Error_48x48.Png";
					}
					else if (row["OverallStatus"].ToString() == "Warning") {
						tdServerStatus.Style.Add("Background-Color", "#FFFB00");
						imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_Warning_48x48.Png";
					}
					else if (row["OverallStatus"].ToString() == "OK") {
						tdServerStatus.Style.Add("Background-Color", "#008200");
						imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_OK_48x48.Png";
					}
					else {
						tdServerStatus.Style.Add("Background-Color", "Gray");
						imgServerStatus.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Server_OK_48x48.Png";
					}

					// Convert.ToBoolean throws on DBNull or on text other than true or false, so
					// these columns must hold boolean values.
					if (Convert.ToBoolean(row["UsedAsWFEHost"])) {
						lblWFE.Text = "Yes";
					}
					else {
						lblWFE.Text = "No";
					}

					if (Convert.ToBoolean(row["UsedAsSQLHost"])) {
						lblSQL.Text = "Yes";
					}
					else {
						lblSQL.Text = "No";
					}

				}

			}
		}


		/// <summary>
		/// Binds to the first table of the same overview call, showing server names and using
		/// server IDs as item values. Entire Farm with value "0" is then inserted at the top.
		/// </summary>
		private void LoadDropDownLists() {
			var svcProxy = Helper.GetCollectionServiceProxy();

			int farmID = Helper.GetSPFarmID();
			var userName = Helper.GetUserAccountEncrypted();
			DataSet dsServers = svcProxy.CSWeb.GetFarmServersOverview(farmID, userName);

			ddlServer.DataTextField = "ServerName";
			ddlServer.DataValueField = "ServerID";
			ddlServer.DataSource = dsServers;
			ddlServer.DataBind();
			ddlServer.Items.Insert(0, new ListItem("Entire Farm", "0"));

			if (Request.QueryString["ServerID"] != null && ddlServer.Items.FindByValue(Request.QueryString["ServerID"]) != null) {
				// Setting SelectedValue to a value that is not in the list makes DataBind or
				// rendering throw, so only a ServerID present in the list is selected.
				ddlServer.SelectedValue = Request.QueryString["ServerID"];
			}
			else {
				// For example, with ?ServerID=7 and no server having ID 7, or with no parameter at
				// all, Entire Farm is selected and the server panel is hidden.
				ddlServer.SelectedIndex = 0;
				pnlServer.Visible = false;
			}


		}


		private void BindGrid() {
			var svcProxy = Helper.GetCollectionServiceProxy();
			var userName = Helper.GetUserAccountEncrypted();
			// With Entire Farm selected, the value "0" is passed as the server ID; the third
			// argument is the literal 0.
			DataSet dsActiveAlerts = svcProxy.CSWeb.GetAlerts(Helper.GetSPFarmID(), Convert.ToInt32(ddlServer.SelectedValue), 0, userName);

			gvActiveAlerts.DataSource = dsActiveAlerts;
			gvActiveAlerts.DataBind();


		}


		/// <summary>
		/// Runs for each row during BindGrid's DataBind and fills the template controls from the
		/// row's data item.
		/// </summary>
		protected void gvActiveAlerts_RowDataBound(object sender, GridViewRowEventArgs e) {
			if (e.Row.RowType == DataControlRowType.DataRow) {
				var hlnkSummary = (HyperLink)e.Row.FindControl("hlnkSummary");

				if (hlnkSummary != null) {
					hlnkSummary.Text = DataBinder.Eval(e.Row.DataItem, "AlertSummary").ToString();
					// The URL is made relative to the site, and its single quotes are escaped so
					// it stays inside the JavaScript string that window.open receives.
					var url = "/_Layouts/15/BrabefenSPDM_Dashboard/AlertDetails.aspx?AlertID='"+DataBinder.Eval(e.Row.DataItem, "AlertId").ToString()+"'&ServerQueryID='"+DataBinder.Eval(e.Row.DataItem, "ServerQueryID").ToString();
					hlnkSummary.Attributes.Add("onclick", "javascript:window.open('" + Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, url).Replace("'", "\\'") + "')");
				}

				var lblUTCOccurrenceDateTime = (Label)e.Row.FindControl("lblUTCOccurrenceDateTime");
				if (lblUTCOccurrenceDateTime != null) {
					// The stored value is UTC and is shown in the web server's local time zone,
					// not the viewer's.
					lblUTCOccurrenceDateTime.Text = TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(DataBinder.Eval(e.Row.DataItem, "UTCOccurrenceDateTime")),TimeZoneInfo.Local).ToString();

				}


				var imageSeverity = (Image)e.Row.FindControl("imageSeverity");
				if (imageSeverity != null) {
					// A severity other than Critical, Warning or OK leaves the image without a
					// URL.
					if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Critical") {

						imageSeverity.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/ErrorStop.Png";
					}
					else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "Warning") {
						imageSeverity.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/Warning.Png";

					}
					else if (DataBinder.Eval(e.Row.DataItem, "Severity").ToString() == "OK") {
						imageSeverity.ImageUrl = "/_Layouts/15/Images/BrabefenWeb/OK.Png";

					}



				}


				// When a single server is chosen, the fourth column is hidden in both the header
				// and the data rows so that they stay aligned.
				if (ddlServer.SelectedIndex > 0) {

					e.Row.Cells[3].Visible = false;
				}

			}

			else {
				if (e.Row.RowType == DataControlRowType.Header)

					if (ddlServer.SelectedIndex > 0) {

						e.Row.Cells[3].Visible = false;
					}
			}

		}








		protected void ddlServer_SelectedIndexChanged(object sender, EventArgs e) {


			BindGrid();
			LoadServerDetails();
			// The server panel shows only when a specific server is chosen.
			if (ddlServer.SelectedIndex == 0) {
				pnlServer.Visible = false;

			}
			else {
				pnlServer.Visible = true;

			}
		}

		protected void ddlPage_SelectedIndexChanged(object sender, EventArgs e) {

			BindGrid();
		}

		/// <summary>
		/// A button reading Retry reloads the current page; any other text leads to the
		/// configuration page. AbsolutePath drops the query string, so a ServerID parameter is not
		/// carried into the reload.
		/// </summary>
		protected void bttnRetry_Click(object sender, EventArgs e) {
			string url = "/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx";

			if (bttnRetry.Text.Contains("Retry")) {
				url = HttpContext.Current.Request.Url.AbsolutePath;
			}

			Response.Redirect(Utility.Helper.getRelativePath(SPContext.Current.Site.ServerRelativeUrl, url));
		}
	}
}
