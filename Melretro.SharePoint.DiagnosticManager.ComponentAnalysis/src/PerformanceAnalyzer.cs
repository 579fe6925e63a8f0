/*
 * Times and sizes the parts of a SharePoint page when it is requested with ideraspdmact=true, then
 * replaces the response with a report. In PreLoad it hooks PreRender and Unload on every control
 * below the page's top level, and those handlers record start rows in dtControls and finished rows
 * with elapsed seconds and rendered KB in dtComplete. When the page unloads, SaveData fetches the
 * page URL again without its query string, sizes the page and each resource it references, and
 * adds those rows. The result is written as PerformanceData XML or, when table=true, as an HTML
 * table.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.IO;
using System.Net;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using HtmlAgilityPack;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Melretro.SharePoint.DiagnosticManager.ComponentAnalysis
{
    /// <summary>
    /// Web control that does all its work through page and child-control event handlers; every
    /// field below belongs to a single request's instance.
    /// </summary>
    [DefaultProperty("Text"), ToolboxData("<{0}:PerformanceAnalyzer runat=server></{0}:PerformanceAnalyzer>")]
    public class PerformanceAnalyzer : WebControl
    {
        private const int DoingNothing = 0;
        private const int DoingPageLoad = 1;
        private const int DoingGatherTopology = 2;
        private const int DoingGatherAppsSites = 3;
        private const int DoingAlternateAccessMapping = 4;
        private const int DoingGatherHomePages = 5;

        /// <summary>
        /// Start rows written when a hooked control raises PreRender, one per event, holding the
        /// ClientID and the start time as Int64 ticks; c_Unload finds them again by ClientID.
        /// Columns exist only after CreateControlTable runs.
        /// </summary>
        private DataTable dtControls = new DataTable();
        /// <summary>
        /// Finished rows for every group (WebControl, WebPart, HtmlControl, plus exception rows
        /// with an empty group); every column is a string. Both output formats are built from this
        /// table.
        /// </summary>
        private DataTable dtComplete = new DataTable();
        /// <summary>
        /// Log document whose ISPdmLogging root is created in OnInit; AddLogMessage and
        /// AddLogException append to it and copyLogs copies it into the report.
        /// </summary>
        private XmlDocument _logDoc = new XmlDocument();
        /// <summary>
        /// Page-level values keyed _pageUrl, _startTime, _pageSize, _endTime and _execTime, filled
        /// by GetCurrentPage; ParseLink then keeps raising _pageSize as it sizes each linked
        /// resource.
        /// </summary>
        private Hashtable htPageData = new Hashtable();
        /// <summary>
        /// Full request URL, query included, captured in ProcessPage and trimmed of its query by
        /// GetCurrentPage before the re-fetch.
        /// </summary>
        private String pgUrl;
        private String dmOutput;
        /// <summary>
        /// Every resource URL already sized by ParseLink, so a file referenced several times yields
        /// one HtmlControl row and one request; matching is exact and case-sensitive.
        /// </summary>
        private List<string> externalLinks = new List<string>();

        /// <summary>
        /// Set by ProcessPage when analysis is requested; Page_Unload does nothing while it is
        /// false.
        /// </summary>
        private bool exec = false;

        /// <summary>
        /// Chooses HTML-table output over XML in Page_Unload; it only matters when exec is also
        /// true.
        /// </summary>
        private bool renderTable = false;


        /// <summary>
        /// Hooks Page_Load to PreLoad, which the page raises before its Load phase, so child
        /// controls can still be hooked before their PreRender. The log root must exist before any
        /// AddLog call, or DocumentElement would be null. The certificate callback is assigned on
        /// ServicePointManager, which is process-wide, so it governs every HttpWebRequest in the
        /// application domain, not just this control's.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Page.PreLoad += new EventHandler(Page_Load);
            // Create Log Entries tag
            XmlElement parentElement = _logDoc.CreateElement("ISPdmLogging");
            _logDoc.AppendChild(parentElement);
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateRemoteCertificate);
        }

        /// <summary>
        /// Wired to PreLoad rather than Load despite its name; it runs on every request and leaves
        /// the page untouched unless ProcessPage finds the analysis switch.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // if there is no query string then normal page load
            ProcessPage();
        }


        /// <summary>
        /// Handler added to Page.Unload only when analysis is on. The page unloads after its child
        /// controls, so their c_Unload rows are already in dtComplete. The buffered response is
        /// cleared so the report replaces the page's own markup.
        /// </summary>
        private void Page_Unload(object sender, EventArgs e)
        {
            if (exec)
            {
                // SaveData runs even for table output, because it is what adds the HtmlControl
                // rows to dtComplete through GetCurrentPage.
                dmOutput = SaveData();
                if (renderTable)
                {
                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "text/html";
                    HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
                    // Table output ignores the XML, so summary values and log entries are not
                    // shown; only the rows of dtComplete are.
                    HttpContext.Current.Response.Write(GetDataTableAsHTML(dtComplete));
                    return;
                }
                else
                {
                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "text/xml";
                    HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
                    HttpContext.Current.Response.Write(dmOutput);
                }

            }

        }

        /// <summary>
        /// PreRender handler despite its name: it stamps a start row for the control that raised
        /// the event. StartTime and EndTime both take the current ticks, and only StartTime is read
        /// later; the remaining columns stay empty because finished values go to dtComplete. Any
        /// exception is swallowed, so an error here does not interrupt the page's PreRender.
        /// </summary>
        private void c_Load(object sender, EventArgs e)
        {
            try
            {
                Control control = (Control)sender;
                DataRow dr = dtControls.NewRow();
                dr["ControlId"] = control.ClientID;
                dr["ControlType"] = control.GetType().ToString();
                dr["ControlName"] = string.Empty;
                dr["ControlGroup"] = string.Empty;
                dr["StartTime"] = DateTime.Now.Ticks;
                dr["EndTime"] = DateTime.Now.Ticks;
                dr["ExecutionTime"] = string.Empty;
                dr["ExecutionWeight"] = string.Empty;
                dr["ObjectSize"] = string.Empty;
                dr["ObjectWeight"] = string.Empty;
                dtControls.Rows.Add(dr);
                base.OnInit(e);
                base.OnLoad(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unload handler for each hooked control. It looks up the start row by ClientID, skips
        /// controls IsControlValid rejects, and writes one finished row with elapsed seconds and
        /// rendered size in KB. The span runs from the control's PreRender to its Unload, so it
        /// includes rendering and anything else the page does between those two events.
        /// </summary>
        private void c_Unload(object sender, EventArgs e)
        {
            try
            {
                Control control = (Control)sender;
                EnsureChildControls();
                string clientID = control.ClientID;
                // DataTable filter expression; when a ClientID occurs in several start rows, only
                // the first match's start time is used below.
                string selectCond = "ControlId = '" + clientID + "'";
                DataRow[] drs = dtControls.Select(selectCond);
                if ((drs.Length > 0) && IsControlValid(control))
                {
                    if (IsWebPart(control) == false)
                    {
                        // GetControlSize renders the control a second time into a buffer; it runs
                        // before endTime is read, so that extra render is counted in
                        // ExecutionTime.
                        string controlSize = GetControlSize(control);
                        long endTime = DateTime.Now.Ticks;
                        long startTime = Convert.ToInt64(drs[0]["StartTime"]);
                        long ticks = endTime - startTime;
                        // Ticks are 100-nanosecond units: a difference of 2,500,000 ticks gives
                        // TotalSeconds 0.25, which RoundValue stores as "0.25".
                        TimeSpan ts = new TimeSpan(ticks);
                        DataRow drComplete = dtComplete.NewRow();
                        drComplete["ControlId"] = drs[0]["ControlId"];
                        drComplete["ControlType"] = drs[0]["ControlType"];
                        drComplete["ControlName"] = control.UniqueID;
                        drComplete["ControlGroup"] = "WebControl";
                        drComplete["StartTime"] = startTime.ToString(CultureInfo.InvariantCulture);
                        drComplete["EndTime"] = endTime.ToString(CultureInfo.InvariantCulture);
                        drComplete["ExecutionTime"] = RoundValue(ts.TotalSeconds.ToString());
                        // Plain web controls get zeroed weights here while web parts get empty
                        // strings; SaveData computes the written weights from ExecutionTime and
                        // ObjectSize either way.
                        drComplete["ExecutionWeight"] = "0.00000";
                        drComplete["ObjectSize"] = RoundValue(controlSize);
                        drComplete["ObjectWeight"] = "0.00000";
                        dtComplete.Rows.Add(drComplete);
                    }
                    else
                    {
                        // The title comes from the ASP.NET WebPart cast when it succeeds;
                        // otherwise the SharePoint WebPartPages.WebPart cast is tried, and if that
                        // also fails the outer catch writes an error row.
                        string title = string.Empty;
                        try
                        {
                            title = ((System.Web.UI.WebControls.WebParts.WebPart)control).Title;
                        }
                        catch
                        {
                            title = ((Microsoft.SharePoint.WebPartPages.WebPart)control).Title;
                        }
                        string controlSize = GetControlSize(control);
                        long endTime = DateTime.Now.Ticks;
                        long startTime = Convert.ToInt64(drs[0]["StartTime"]);
                        long ticks = endTime - startTime;
                        TimeSpan ts = new TimeSpan(ticks);
                        DataRow drComplete = dtComplete.NewRow();
                        drComplete["ControlId"] = drs[0]["ControlId"];
                        drComplete["ControlType"] = drs[0]["ControlType"];
                        // A web part is named by its title; SaveData falls back to the ClientID
                        // when the title is empty.
                        drComplete["ControlName"] = title;
                        drComplete["ControlGroup"] = "WebPart";
                        drComplete["StartTime"] = startTime.ToString(CultureInfo.InvariantCulture);
                        drComplete["EndTime"] = endTime.ToString(CultureInfo.InvariantCulture);
                        drComplete["ExecutionTime"] = RoundValue(ts.TotalSeconds.ToString());
                        drComplete["ExecutionWeight"] = string.Empty;
                        drComplete["ObjectSize"] = RoundValue(controlSize);
                        drComplete["ObjectWeight"] = string.Empty;
                        dtComplete.Rows.Add(drComplete);

                    }
                }
            }
            catch (Exception exc)
            {
                // Error rows carry only the message in ControlId; with an empty ControlGroup they
                // sort first in the HTML table and land in the HTMLControls section of the XML.
                DataRow drComplete = dtComplete.NewRow();
                drComplete["ControlId"] = exc.Message;
                dtComplete.Rows.Add(drComplete);
            }
        }

        /// <summary>
        /// Turns analysis on for this request. Page.Request[key] searches the query string and also
        /// form, cookie and server variables; a missing key gives null, whose ToString throws, and
        /// the empty catch leaves the local null. Both values must be exactly "true" in lower case.
        /// A request with an empty query string skips all of this, even if a form value is present.
        /// </summary>
        protected void ProcessPage()
        {
            try
            {
                if (Page.Request.QueryString.Count > 0)
                {
                    string execCode = null;
                    string qRenderTable = null;
                    try
                    {
                        execCode = Page.Request["ideraspdmact"].ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        qRenderTable = Page.Request["table"].ToString();
                    }
                    catch
                    {
                    }
                    if (qRenderTable != null && qRenderTable == "true")
                    {
                        renderTable = true;
                    }
                    if (execCode != null && execCode == "true")
                    {
                        exec = true;
                        // Columns must exist before c_Load writes rows during PreRender, and this
                        // can run only once per instance, since adding a column name twice throws.
                        CreateControlTable();
                        Page.Unload += new EventHandler(Page_Unload);
                        Page page = Page;
                        // The URL keeps its query string here; GetCurrentPage strips it so the
                        // re-fetched page does not start another analysis.
                        pgUrl = Page.Request.Url.ToString();

                        FindAllControls(page);
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// Appends a Message element under the ISPdmLogging root; requires OnInit to have created
        /// that root.
        /// </summary>
        protected void AddLogMessage(string message)
        {
            // create an element with our message
            XmlElement root = _logDoc.DocumentElement;
            XmlElement tempElement = _logDoc.CreateElement("Message");
            tempElement.InnerText = message;
            root.AppendChild(tempElement);
        }

        /// <summary>
        /// Stores the exception message and source as attributes and the stack trace as element
        /// text. An exception logged and rethrown, as in GetCurrentPage, gets one element at each
        /// level that logs it.
        /// </summary>
        protected void AddLogException(Exception ex)
        {
            // create an element with our message
            XmlElement root = _logDoc.DocumentElement;
            XmlElement tempElement = _logDoc.CreateElement("Exception");
            tempElement.SetAttribute("message", ex.Message);
            tempElement.SetAttribute("source", ex.Source);
            tempElement.AppendChild(_logDoc.CreateTextNode(ex.StackTrace));
            root.AppendChild(tempElement);
        }

        /// <summary>
        /// Deep-imports the whole ISPdmLogging element into targetDoc and appends it under
        /// targetDoc's root element, so targetDoc must already have a root; entries logged after
        /// this call are not in the copy.
        /// </summary>
        protected void copyLogs(XmlDocument targetDoc)
        {
            XmlElement root = _logDoc.DocumentElement;
            XmlNode importedNode = targetDoc.ImportNode(root, true);
            targetDoc.DocumentElement.AppendChild(importedNode);
        }

        /// <summary>
        /// dtControls types its time columns as Int64 so c_Unload can convert StartTime back to
        /// ticks; dtComplete keeps every column as a string because its values are preformatted for
        /// output.
        /// </summary>
        protected void CreateControlTable()
        {
            dtControls.Columns.Add("ControlId");
            dtControls.Columns.Add("ControlType");
            dtControls.Columns.Add("ControlName");
            dtControls.Columns.Add("ControlGroup");
            dtControls.Columns.Add("StartTime", System.Type.GetType("System.Int64"));
            dtControls.Columns.Add("EndTime", System.Type.GetType("System.Int64"));
            dtControls.Columns.Add("ExecutionTime");
            dtControls.Columns.Add("ExecutionWeight");
            dtControls.Columns.Add("ObjectSize");
            dtControls.Columns.Add("ObjectWeight");


            // complete info
            dtComplete.Columns.Add("ControlId");
            dtComplete.Columns.Add("ControlType");
            dtComplete.Columns.Add("ControlName");
            dtComplete.Columns.Add("ControlGroup");
            dtComplete.Columns.Add("StartTime");
            dtComplete.Columns.Add("EndTime");
            dtComplete.Columns.Add("ExecutionTime");
            dtComplete.Columns.Add("ExecutionWeight");
            dtComplete.Columns.Add("ObjectSize");
            dtComplete.Columns.Add("ObjectWeight");
        }

        /// <summary>
        /// Callback applied to each control visited by RecurseControls.
        /// </summary>
        protected delegate void FindControlDelegate(Control control);

        /// <summary>
        /// Hooks PreRender to c_Load and Unload to c_Unload on every descendant of the page's
        /// top-level controls; the top-level controls only supply the starting collections and get
        /// no handlers. An exception within one top-level subtree is swallowed so the other
        /// subtrees are still hooked.
        /// </summary>
        protected void FindAllControls(System.Web.UI.Page page)
        {
            try
            {
                foreach (Control c in page.Controls)
                {
                    try
                    {

                        RecurseControls(c.Controls, control =>
                        {
#pragma warning disable 612
                            control.PreRender += new EventHandler(c_Load);
                            control.Unload += new EventHandler(c_Unload);
#pragma warning restore 612
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// True when the control casts to either the ASP.NET WebPart or the SharePoint
        /// WebPartPages.WebPart type; a failed cast throws, which moves on to the next test, and
        /// two failures give false.
        /// </summary>
        protected bool IsWebPart(Control control)
        {
            try
            {

                System.Web.UI.WebControls.WebParts.WebPart spControl;
                try
                {
                    spControl = (System.Web.UI.WebControls.WebParts.WebPart)control;
                    return true;
                }
                catch
                {
                    Microsoft.SharePoint.WebPartPages.WebPart spControl2;
                    spControl2 = (Microsoft.SharePoint.WebPartPages.WebPart)control;
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects controls whose ClientID or ID is null, empty or contains _toolbartbl in any
        /// letter case, and those whose lower-cased full type name is on the exclusion lists. A
        /// control with no ID of its own is therefore never reported, even though it has a
        /// generated ClientID.
        /// </summary>
        protected bool IsControlValid(Control ctrl)
        {
            if (!string.IsNullOrEmpty(ctrl.ClientID))
            {
                if (ctrl.ClientID.ToLower().Contains("_toolbartbl"))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrEmpty(ctrl.ID))
            {
                if (ctrl.ID.ToLower().Contains("_toolbartbl"))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (!string.IsNullOrEmpty(ctrl.GetType().ToString()))
            {
                string ctrlType = ctrl.GetType().ToString().ToLower();
                // SharePoint types are checked by exact full name, so a type derived from a listed
                // one still passes.
                if (ctrlType.Contains("microsoft.sharepoint"))
                {
                    switch (ctrlType)
                    {
                        case "microsoft.sharepoint.webpartpages.webpartzone":
                            return false;
                        case "microsoft.sharepoint.webcontrols.menuitemtemplate":
                            return false;
                        case "microsoft.sharepoint.webcontrols.cssregistration":
                            return false;
                        case "microsoft.sharepoint.webcontrols.scriptlink":
                            return false;
                        case "microsoft.sharepoint.webcontrols.soapdiscoverylink":
                            return false;
                        case "microsoft.sharepoint.webcontrols.customjsurl":
                            return false;
                        case "microsoft.sharepoint.webcontrols.csslink":
                            return false;
                        case "microsoft.sharepoint.webcontrols.spellcheckv4action":
                            return false;
                        case "microsoft.sharepoint.webcontrols.ulsclientconfig":
                            return false;
                        case "microsoft.sharepoint.webcontrols.developerdashboardlauncher":
                            return false;
                        case "microsoft.sharepoint.webcontrols.developerdashboard":
                            return false;
                        case "microsoft.sharepoint.webcontrols.templatecontainer":
                            return false;
                        case "microsoft.sharepoint.webcontrols.spribbonperipheralcontent":
                            return false;
                        case "microsoft.sharepoint.webcontrols.menutemplate":
                            return false;
                        case "microsoft.sharepoint.webcontrols.featuremenutemplate":
                            return false;
                        case "microsoft.sharepoint.webcontrols.spnoscript":
                            return false;
                        case "microsoft.sharepoint.webcontrols.robotsmetatag":
                            return false;
                        case "microsoft.sharepoint.webcontrols.visualupgradepreviewstatus":
                            return false;
                        case "microsoft.sharepoint.webcontrols.spribbonbutton":
                            return false;
                        case "microsoft.sharepoint.webcontrols.clustereddirectionalseparatorarrow":
                            return false;
                        case "microsoft.sharepoint.webcontrols.clusteredsplinkbutton":
                            return false;
                        case "microsoft.sharepoint.webcontrols.splinkbutton":
                            return false;
                        case "microsoft.sharepoint.webpartpages.webpartadder":
                            return false;
                        case "microsoft.sharepoint.webpartpages.webpartquickadd":
                            return false;
                    }
                }
                else
                {
                    // Outside SharePoint namespaces the same exact-name test drops a few layout
                    // and container types.
                    switch (ctrlType)
                    {
                        case "system.web.ui.webcontrols.contentplaceholder":
                            return false;
                        case "system.web.ui.webcontrols.table":
                            return false;
                        case "system.web.ui.webcontrols.tablecell":
                            return false;
                        case "system.web.ui.webcontrols.tablerow":
                            return false;
                        case "system.web.ui.updatepanel":
                            return false;
                    }
                }
                // Substring tests rather than exact names: any type whose full name contains
                // literal, scriptmanager, the HtmlControls namespace or one of the analyzer's own
                // namespaces is dropped, which keeps this control out of its own results.
                if (ctrlType.Contains("literal") || ctrlType.Contains("literalcontrol") || ctrlType.Contains("encodedliteral") || ctrlType.Contains("scriptmanager") || ctrlType.Contains("system.web.ui.htmlcontrols") || ctrlType.Contains("melretro.spperfmon") || ctrlType.Contains("melretro.sharepoint.diagnosticmanager.webpart") || ctrlType.Contains("melretro.sharepoint.diagnosticmanager.componentanalysis"))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first walk that calls the callback on a control before visiting its children. An
        /// exception is logged and ends the walk of that collection only; the enclosing level,
        /// which has its own catch, continues with its next control.
        /// </summary>
        protected void RecurseControls(ControlCollection controls, FindControlDelegate callback)
        {
            try
            {
                foreach (Control c in controls)
                {
                    callback(c);
                    if ((c.Controls.Count > 0))
                    {
                        RecurseControls(c.Controls, callback);
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// Builds an HTML table of every row, sorted through DefaultView by ControlGroup as text,
        /// so rows with an empty group come first, then HtmlControl, WebControl and WebPart. Cell
        /// values are HTML-encoded; an empty or whitespace cell gets a single space so it still
        /// renders.
        /// </summary>
        private string GetDataTableAsHTML(DataTable thisTable)
        {
            StringBuilder res = new StringBuilder();
            thisTable.DefaultView.Sort = "ControlGroup ASC";

            // Start the table
            res.AppendFormat("<span> Total Rows ="); res.AppendFormat("{0}", thisTable.Rows.Count); res.AppendFormat("  </span>");

            res.Append("<TABLE BORDER='1' cellpadding='0' cellspacing='0' width='100%'>");
            // Append a title row with column names from the table
            res.Append("<TR>");
            foreach (System.Data.DataColumn column in thisTable.Columns)
            {
                res.Append("<TD align='left'>" + "<B>");
                res.Append(column.ColumnName);
                res.Append("</B></TD>");
            }

            res.Append("</TR>");
            // and append all the rows
            foreach (DataRowView view1 in thisTable.DefaultView)
            {
                res.Append("<TR>");
                DataRow row1 = view1.Row;
                foreach (System.Data.DataColumn column in thisTable.Columns)
                {
                    res.Append("<TD style='word-wrap:break-word;'>");
                    if (row1[column].ToString().Trim().Length > 0)
                    {
                        res.Append(HttpUtility.HtmlEncode(row1[column].ToString()));
                    }
                    else
                    {
                        res.Append(" ");
                    }
                    res.Append("</TD>");
                }
                res.Append("</TR>");
            }
            res.Append("</TABLE>");
            return res.ToString();
        }

        protected string GatherAAMapping()
        {
            return "<ISPdmLogging>not implemented</ISPdmLogging>";
        }

        /// <summary>
        /// Fetches the analysed page again with a plain HTTP GET inside RunWithElevatedPrivileges,
        /// records its URL, size in KB and elapsed seconds in htPageData, then passes the HTML to
        /// ProcessHtmlControls. _pageSize must be stored first, because ParseLink reads and raises
        /// it. Each key is added with Add, which throws if the key exists, so this runs once per
        /// instance. Errors are logged here and rethrown to SaveData.
        /// </summary>
        protected void GetCurrentPage()
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    if (pgUrl.Contains("?"))
                    {
                        // Cuts at the last ?, so the fetch of default.aspx?ideraspdmact=true
                        // targets plain default.aspx, which ProcessPage treats as a normal request
                        // with no analysis.
                        pgUrl = pgUrl.Substring(0, pgUrl.LastIndexOf("?"));
                    }
                    htPageData.Add("_pageUrl", pgUrl);
                    long startTime = DateTime.Now.Ticks;
                    htPageData.Add("_startTime", startTime.ToString(CultureInfo.InvariantCulture));
                    StringBuilder PageData = new StringBuilder();
                    Byte[] sHtmlFile = new Byte[8192];

                    HttpWebRequest wRequest = (HttpWebRequest)WebRequest.Create(pgUrl);
                    wRequest.CookieContainer = new CookieContainer();

                    CredentialCache rkCache = new CredentialCache();
                    rkCache.Add(wRequest.RequestUri, "NTLM", CredentialCache.DefaultNetworkCredentials);
                    rkCache.Add(wRequest.RequestUri, "Negotiate", CredentialCache.DefaultCredentials.GetCredential(wRequest.RequestUri, "Negotiate"));
                    // The NTLM and Negotiate default credentials are attached only when the page
                    // URL has the same scheme, host and port as the current web; otherwise the
                    // request goes without them.
                    if (IsSiteHost(wRequest.RequestUri, SPContext.Current.Web.Url))
                    {
                        wRequest.Credentials = rkCache;
                    }
                    wRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; zh-TW; rv:1.9.2.12) Gecko/20101026 Firefox/3.6.12 GTB7.1 ( .NET CLR 3.5.30729)";
                    wRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                    wRequest.Method = "GET";
                    HttpWebResponse wResponse = null;
                    try
                    {
                        // A failed first attempt is retried once; a second failure propagates to
                        // the catch below.
                        wResponse = (HttpWebResponse)wRequest.GetResponse();
                    }
                    catch
                    {
                        wResponse = (HttpWebResponse)wRequest.GetResponse();
                    }
                    Stream respStream = wResponse.GetResponseStream();
                    string szTempString = null;
                    int iReturnValue = 0;

                    // Reads the body in 8 KB blocks until Read returns 0, appending each decoded
                    // block to PageData.
                    do
                    {
                        // Read buffer of 8K at a time
                        iReturnValue = respStream.Read(sHtmlFile, 0, sHtmlFile.Length);
                        if (iReturnValue != 0)
                        {
                            // Put read data into a string
                            szTempString = Encoding.ASCII.GetString(sHtmlFile, 0, iReturnValue);
                            // add the string to our page data
                            PageData.Append(szTempString);
                        }

                    } while (iReturnValue > 0);
                    // Size comes from the Content-Length header, not from the bytes read: 51200
                    // bytes gives 50 KB. HttpWebResponse reports -1 when the header is absent,
                    // which yields about -0.001.
                    double iPageSize = Convert.ToDouble(wResponse.ContentLength) / 1024;
                    htPageData.Add("_pageSize", iPageSize.ToString(CultureInfo.InvariantCulture));

                    long endTime = DateTime.Now.Ticks;
                    htPageData.Add("_endTime", endTime.ToString());
                    // Elapsed time covers the request and the full body read, but not the HTML
                    // parsing that follows.
                    long ticks = endTime - startTime;
                    TimeSpan ts = new TimeSpan(ticks);
                    htPageData.Add("_execTime", ts.TotalSeconds.ToString(CultureInfo.InvariantCulture));

                    ProcessHtmlControls(PageData.ToString());
                });


            }
            catch (Exception ex)
            {
                AddLogMessage(string.Format("Error loading page: {0}", pgUrl));
                AddLogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Parses the fetched HTML with HtmlAgilityPack and hands each candidate resource reference
        /// to ParseLink, which requests each new URL and adds an HtmlControl row. Besides element
        /// attributes, it extracts script URLs from inline scripts that write script tags with
        /// document.write and from RegisterSod calls. A failure on one element is logged or ignored
        /// so the rest are still processed.
        /// </summary>
        protected void ProcessHtmlControls(string sHtmlFile)
        {
            HtmlDocument Document = new HtmlDocument();
            Document.LoadHtml(sHtmlFile);

            #region Parse out all links: href or src

            // The XPath also selects background and lowsrc attributes, but ParseLink reads only
            // src on any element and href on link elements, so anchors and other elements without
            // those produce no row.
            HtmlNodeCollection links = Document.DocumentNode.SelectNodes("//*[@background or @lowsrc or @src or @href]");
            // HtmlAgilityPack's SelectNodes returns null rather than an empty collection when
            // nothing matches.
            if (links != null && links.Count > 0)
            {
                foreach (HtmlNode Link in links)
                {
                    // record link for recording size
                    try
                    {
                        ParseLink(Link);
                    }
                    catch (Exception ex)
                    {
                        AddLogException(ex);
                    }
                }
            }
            #endregion

            #region Parse Scripts for external references

            HtmlNodeCollection scripts = Document.DocumentNode.SelectNodes("//script");
            if (scripts != null && scripts.Count > 0)
            {
                foreach (HtmlNode script in scripts)
                {
                    string scriptText = script.InnerText;
                    // The text test is exact and case-sensitive, including the single quote after
                    // the parenthesis.
                    if (scriptText.Contains("document.write('<script"))
                    {
                        // Lazily matches from <script up to the first </ after it; appending
                        // script> rebuilds the closing tag, so the match <script src="/a.js"></
                        // becomes a full element ParseLink can read.
                        Regex regex = new Regex("<script.*?</",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        MatchCollection results = regex.Matches(scriptText);
                        if (results.Count > 0)
                        {
                            foreach (System.Text.RegularExpressions.Match result in results)
                            {
                                try
                                {
                                    HtmlNode scriptNode = HtmlNode.CreateNode(result.Value + "script>");
                                    ParseLink(scriptNode);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    else if (scriptText.ToLower().Contains("registersod"))
                    {
                        Regex regex = new Regex("u002f.*?;",
                           RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        MatchCollection results = regex.Matches(scriptText);
                        if (results.Count > 0)
                        {
                            foreach (System.Text.RegularExpressions.Match result in results)
                            {
                                if (result.Value.Contains("_layouts"))
                                {
                                    try
                                    {
                                        string tempVal = result.Value.Split('?')[0];
                                        tempVal = tempVal.Replace("\\", "");
                                        tempVal = tempVal.Replace("u002f", "/");
                                        // Wrapping the path in a synthetic script element lets
                                        // ParseLink treat it like any other src reference.
                                        HtmlNode scriptNode = HtmlNode.CreateNode("<script type='text/javascript' src='" + tempVal + "'></script>");
                                        ParseLink(scriptNode);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Resolves a node's src, or href on link elements, to an absolute URL; for each URL not
        /// seen before it requests it, times the request, adds its Content-Length in KB to the
        /// running page size and writes an HtmlControl row. GetCurrentPage must have stored
        /// _pageSize first, or the read below fails. A failed request still yields a row, with size
        /// 0 and the page size unchanged.
        /// </summary>
        protected void ParseLink(HtmlNode node)
        {
            string hostUrl = SPContext.Current.Web.Url;
            string Href = string.Empty;
            bool containsLink = false;
            // If a node has several qualifying attributes, the last one wins.
            for (int j = 0; j < node.Attributes.Count; j++)
            {
                string AttrName = node.Attributes[j].Name;
                if (AttrName == "src")
                {
                    containsLink = true;
                    Href = node.Attributes[j].Value;
                }
                else if ((AttrName == "href") && (node.Name == "link"))
                {
                    containsLink = true;
                    Href = node.Attributes[j].Value;
                }
            }
            if (containsLink == true)
            {
                if (Href.Contains("?"))
                {
                    // Query strings are dropped at the first ?, so /a.js?v=1 and /a.js?v=2 count
                    // as one resource.
                    Href = Href.Substring(0, Href.IndexOf("?"));
                }
                // External link Example: http://linkedin.com
                if (!Href.Contains("http"))
                {
                    // A value with no http anywhere in it is treated as relative and appended
                    // directly to the web URL, so a path starting with / keeps the web's site path
                    // in front of it; any value containing http is used unchanged.
                    Href = hostUrl + Href;
                }
                if (!externalLinks.Contains(Href))
                {
                    externalLinks.Add(Href);
                    // ControlName is the last path segment, such as sp.js for a path ending
                    // /_layouts/sp.js; a URL ending in / gives an empty name.
                    string ControlName = Href.Substring(Href.LastIndexOf('/') + 1);

                    // Try to get size
                    long startTime = DateTime.Now.Ticks;
                    double iPageSize = 0;
                    // Running total in KB: a 50 KB page plus a 20480-byte script gives 70, written
                    // back below so later links and SaveData see the new total.
                    double pageSize = Convert.ToDouble(htPageData["_pageSize"].ToString());
                    try
                    {
                        HttpWebRequest wRequest = (HttpWebRequest)WebRequest.Create(Href);

                        // Default credentials are set only for the web's own scheme, host and
                        // port.
                        if (IsSiteHost(wRequest.RequestUri, hostUrl))
                        {
                            wRequest.Credentials = CredentialCache.DefaultCredentials;
                        }
                        wRequest.Method = "GET";
                        wRequest.PreAuthenticate = true;
                        // Only the headers are used: the body stream is closed without being read,
                        // and the size comes from Content-Length.
                        wRequest.ProtocolVersion = HttpVersion.Version10;
                        HttpWebResponse wResponse = (HttpWebResponse)wRequest.GetResponse();
                        Stream respStream = wResponse.GetResponseStream();

                        iPageSize = (Convert.ToDouble(wResponse.ContentLength.ToString()) / 1024);

                        pageSize += iPageSize;

                        respStream.Close();
                        wResponse.Close();
                    }
                    catch (Exception)
                    {
                        iPageSize = 0;
                    }

                    long endTime = DateTime.Now.Ticks;

                    long ticks = endTime - startTime;
                    TimeSpan ts = new TimeSpan(ticks);
                    htPageData["_pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture);

                    DataRow drComplete = dtComplete.NewRow();
                    drComplete["ControlId"] = Href;
                    drComplete["ControlType"] = "System.Web.UI.HtmlControls.HtmlControl";
                    drComplete["ControlName"] = ControlName;
                    drComplete["ControlGroup"] = "HtmlControl";
                    drComplete["StartTime"] = startTime.ToString(CultureInfo.InvariantCulture);
                    drComplete["EndTime"] = endTime.ToString(CultureInfo.InvariantCulture);
                    drComplete["ExecutionTime"] = RoundValue(ts.TotalSeconds.ToString());
                    drComplete["ExecutionWeight"] = string.Empty;
                    drComplete["ObjectSize"] = RoundValue(iPageSize.ToString());
                    drComplete["ObjectWeight"] = string.Empty;
                    dtComplete.Rows.Add(drComplete);
                }
            }
        }

        /// <summary>
        /// True when siteUrl parses as an absolute URI and both URIs agree on scheme, host and
        /// port, compared case-insensitively; paths are ignored. A siteUrl that does not parse
        /// gives false, so no credentials are attached.
        /// </summary>
        private static bool IsSiteHost(Uri target, string siteUrl)
        {
            Uri siteUri;
            return Uri.TryCreate(siteUrl, UriKind.Absolute, out siteUri)
                && Uri.Compare(target, siteUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Renders the control into an in-memory writer and returns its length in KB as a
        /// current-culture string; ASCII encoding gives one byte per character, so 3072 characters
        /// give "3". Any rendering failure returns "0.00000", which looks the same as an empty
        /// control.
        /// </summary>
        protected string GetControlSize(Control control)
        {
            string returnSize = "0.00000";
            try
            {
                StringBuilder returnSizeBuilder = new StringBuilder();
                using (System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(new StringWriter(returnSizeBuilder)))
                {
                    string controlType = control.GetType().ToString().ToLower();
                    control.RenderControl(htw);
                    string htmlText = returnSizeBuilder.ToString();
                    MemoryStream stream1 = new MemoryStream(Encoding.ASCII.GetBytes(htmlText));
                    returnSize = ((Convert.ToDouble(stream1.Length)) / 1024).ToString();
                    stream1.Close();
                }
            }
            catch
            {
                // something bad happened
            }
            return returnSize;
        }

        protected void GetControlSizes(HtmlDocument Document)
        {
            foreach (DataRow dr in dtComplete.Rows)
            {
                try
                {
                    string ControlId = dr["ControlId"].ToString();
                    HtmlNode Link = Document.DocumentNode.SelectSingleNode("//*[@id='" + ControlId + "']");
                    if (Link != null)
                    {
                        // get control size
                        string outerHtml = Link.InnerHtml;
                        double countLength = Convert.ToDouble(new MemoryStream(Encoding.ASCII.GetBytes(outerHtml)).Length) / 1024;
                        dr["ObjectSize"] = RoundValue(countLength.ToString());
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs GetCurrentPage, then builds the PerformanceData report: a PageSummary of page and
        /// farm facts, a PageDetails element with one Control element per dtComplete row grouped as
        /// WebControls, WebParts or HTMLControls, and a copy of the log. If the re-fetch fails, the
        /// result is an empty PerformanceData root plus the log. An exception in the later steps
        /// returns whatever XML was built so far.
        /// </summary>
        protected string SaveData()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Get Page Elements
            try
            {
                GetCurrentPage();
            }
            catch (Exception ex)
            {
                AddLogException(ex);
                // copyLogs needs the root in place first, since it appends under DocumentElement.
                XmlNode rootNode1 = xmlDoc.CreateNode(XmlNodeType.Element, "PerformanceData", "");
                xmlDoc.AppendChild(rootNode1);
                copyLogs(xmlDoc);
                xmlDoc.AppendChild(rootNode1);

                return xmlDoc.OuterXml.ToString();
            }

            try
            {
                int countOfControls = 0;
                Guid currentWebID = SPContext.Current.Web.ID;
                string currentWebIDString = currentWebID.ToString();
                string currentWebTitleString = SPContext.Current.Web.Title;
                string PageUrl = htPageData["_pageUrl"].ToString();
                string pageSize = htPageData["_pageSize"].ToString();
                string page_execTime = htPageData["_execTime"].ToString();


                //Select column values to each row
                string columns = "ControlGroup = 'WebControl'";
                string parts = "ControlGroup = 'WebPart'";
                string farmId = SPFarm.Local.Id.ToString();
                string farmName = SPFarm.Local.Farm.Name;
                string databaseServer = string.Empty;
                string webFrontEnds = string.Empty;
                // HtmlControl rows and error rows fall outside both selections, so
                // NumberOfControls counts only server controls and web parts.
                DataRow[] WebControls = dtComplete.Select(columns);
                DataRow[] WebParts = dtComplete.Select(parts);
                string totalControls = (WebControls.Length + WebParts.Length).ToString();

                try
                {
                    // The server address comes from the web service's default database instance;
                    // on any failure it is logged and the element stays empty.
                    databaseServer = SPFarm.Local.Services.GetValue<SPWebService>("")
                        .DefaultDatabaseInstance.Server.Address;
                }
                catch (Exception exc)
                {
                    AddLogException(exc);
                }

                try
                {

                    int WFECount = 0;
                    // Counts servers whose role is not Invalid and that host at least one service
                    // instance whose runtime type name is exactly SPWebServiceInstance; break
                    // stops at the first match so each server counts once.
                    foreach (SPServer server in SPFarm.Local.Servers)
                    {
                        if (server.Role != SPServerRole.Invalid)
                        {
                            foreach (SPServiceInstance service in server.ServiceInstances)
                            {
                                if (service.GetType().Name == "SPWebServiceInstance")
                                {
                                    WFECount++;
                                    break;
                                }
                            }
                        }
                    }
                    webFrontEnds = WFECount.ToString();
                }
                catch (Exception ex)
                {
                    AddLogException(ex);
                }

                XmlNode rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "PerformanceData", "");
                xmlDoc.AppendChild(rootNode);

                #region Page Summary Config

                XmlNode summaryNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageSummary", "");
                rootNode.AppendChild(summaryNode);

                XmlNode pageNameNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageName", "");
                pageNameNode.InnerText = currentWebTitleString;
                summaryNode.AppendChild(pageNameNode);

                XmlNode pageExecTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageExecutionTime", "");
                pageExecTimeNode.InnerText = page_execTime;
                summaryNode.AppendChild(pageExecTimeNode);

                XmlNode totalControlNode = xmlDoc.CreateNode(XmlNodeType.Element, "NumberOfControls", "");
                totalControlNode.InnerText = totalControls;
                summaryNode.AppendChild(totalControlNode);

                // Mean over WebControl rows only: times 0.2, 0.3 and 0.1 give 0.6 / 3, rounded to
                // 0.2. With no WebControl rows this is 0 divided by 0.
                Double RowCount = Convert.ToDouble(WebControls.Length);
                Double countOfExecTimes = 0;
                foreach (DataRow dr in WebControls)
                {
                    // ExecutionTime was written by RoundValue with the invariant culture and is
                    // parsed the same way; a value that does not parse aborts the rest of the
                    // report through the outer catch.
                    double execTime = double.Parse(dr["ExecutionTime"].ToString(), CultureInfo.InvariantCulture);
                    countOfExecTimes = countOfExecTimes + execTime;
                }

                XmlNode AvgControlExecTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "AvgControlExecTime", "");
                AvgControlExecTimeNode.InnerText = RoundValue((countOfExecTimes / RowCount).ToString());
                summaryNode.AppendChild(AvgControlExecTimeNode);

                XmlNode pageUrlNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageURL", "");
                pageUrlNode.InnerText = PageUrl;
                summaryNode.AppendChild(pageUrlNode);

                XmlNode analysisDateNode = xmlDoc.CreateNode(XmlNodeType.Element, "AnalysisDate", "");
                analysisDateNode.InnerText = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                summaryNode.AppendChild(analysisDateNode);

                XmlNode pageSizeNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageSize", "");
                pageSizeNode.InnerText = pageSize;
                summaryNode.AppendChild(pageSizeNode);

                XmlNode farmIDNode = xmlDoc.CreateNode(XmlNodeType.Element, "FarmID", "");
                farmIDNode.InnerText = farmId;
                summaryNode.AppendChild(farmIDNode);

                // The farm's Name is written under the ConfigDatabase element.
                XmlNode farmNameNode = xmlDoc.CreateNode(XmlNodeType.Element, "ConfigDatabase", "");
                farmNameNode.InnerText = farmName;
                summaryNode.AppendChild(farmNameNode);

                XmlNode DbServerNode = xmlDoc.CreateNode(XmlNodeType.Element, "ConfigDatabaseServer", "");
                DbServerNode.InnerText = databaseServer;
                summaryNode.AppendChild(DbServerNode);

                XmlNode ServerNode = xmlDoc.CreateNode(XmlNodeType.Element, "CurrentServer", "");
                ServerNode.InnerText = System.Net.Dns.GetHostName();
                summaryNode.AppendChild(ServerNode);

                XmlNode WfeNode = xmlDoc.CreateNode(XmlNodeType.Element, "WFECount", "");
                WfeNode.InnerText = webFrontEnds;
                summaryNode.AppendChild(WfeNode);

                XmlNode AssemblVersionNode = xmlDoc.CreateNode(XmlNodeType.Element, "AssemblyVersion", "");
                // File version of the assembly file that holds this code.
                AssemblVersionNode.InnerText = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
                summaryNode.AppendChild(AssemblVersionNode);

                XmlNode LicenseKeyNode = xmlDoc.CreateNode(XmlNodeType.Element, "LicenseKey", "");
                LicenseKeyNode.InnerText = string.Empty;
                summaryNode.AppendChild(LicenseKeyNode);
                #endregion

                #region Controls Config
                XmlNode detailsNode = xmlDoc.CreateNode(XmlNodeType.Element, "PageDetails", "");
                // child nodes for the control types
                XmlNode WebControlNode = xmlDoc.CreateNode(XmlNodeType.Element, "WebControls", "");
                detailsNode.AppendChild(WebControlNode);
                XmlNode WebPartNode = xmlDoc.CreateNode(XmlNodeType.Element, "WebParts", "");

                detailsNode.AppendChild(WebPartNode);

                XmlNode HTMLControlNode = xmlDoc.CreateNode(XmlNodeType.Element, "HTMLControls", "");
                detailsNode.AppendChild(HTMLControlNode);

                rootNode.AppendChild(detailsNode);


                int partCount = 0;
                double PageRenderTime = 0;
                foreach (DataRow dr in dtComplete.Rows)
                {
                    try
                    {
                        int ControlType = 0;
                        string ControlId = dr["ControlId"].ToString();
                        string strControlType = dr["ControlType"].ToString();
                        string ControlName = dr["ControlName"].ToString();
                        string ControlGroup = dr["ControlGroup"].ToString();
                        dr["StartTime"].ToString();
                        dr["EndTime"].ToString();
                        string ExecTime = dr["ExecutionTime"].ToString();
                        string ObjectSize = dr["ObjectSize"].ToString();



                        #region Control Attributes

                        XmlNode ControlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Control", "");
                        // Set Control Attributes
                        XmlAttribute ControlNameAttrib = xmlDoc.CreateAttribute("ControlName");

                        // The group picks both the section and the name: web controls by ClientID,
                        // web parts by title or ClientID, and every other row, error rows
                        // included, by ControlName in the HTMLControls section.
                        if (ControlGroup == "WebControl")
                        {
                            ControlNameAttrib.Value = ControlId;
                            ControlType = 0;
                        }
                        else if (ControlGroup == "WebPart")
                        {
                            if (!string.IsNullOrEmpty(ControlName))
                            {
                                ControlNameAttrib.Value = ControlName;
                            }
                            else
                            {
                                ControlNameAttrib.Value = ControlId;
                            }
                            ControlType = 1;
                            partCount = partCount + 1;
                        }
                        else
                        {
                            ControlNameAttrib.Value = ControlName;
                            ControlType = 2;
                        }
                        ControlNode.Attributes.Append(ControlNameAttrib);
                        string ControlIdText = ControlId;
                        if (ControlType == 1)
                        {
                            // For a web part ClientID, the text after the first g_ is kept with
                            // underscores turned to hyphens, so ..._g_1a2b_3c4d becomes 1a2b-3c4d.
                            // Without g_, IndexOf gives -1 and only the first character is
                            // dropped.
                            ControlIdText = ControlIdText.Substring(ControlIdText.IndexOf("g_") + 2);
                            ControlIdText = ControlIdText.Replace('_', '-');
                        }
                        XmlAttribute ControlIdAttrib = xmlDoc.CreateAttribute("ControlID");
                        ControlIdAttrib.Value = ControlIdText;
                        ControlNode.Attributes.Append(ControlIdAttrib);

                        #endregion



                        #region Control Elements

                        XmlNode startNode = xmlDoc.CreateNode(XmlNodeType.Element, "StartTime", "");
                        // StartTime and EndTime are written empty; the raw ticks stay only in
                        // dtComplete.
                        startNode.InnerText = "";
                        ControlNode.AppendChild(startNode);

                        XmlNode endNode = xmlDoc.CreateNode(XmlNodeType.Element, "EndTime", "");
                        endNode.InnerText = "";
                        ControlNode.AppendChild(endNode);

                        XmlNode typeNode = xmlDoc.CreateNode(XmlNodeType.Element, "ControlType", "");
                        typeNode.InnerText = strControlType;
                        ControlNode.AppendChild(typeNode);


                        XmlNode renderTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "RenderTime", "");
                        renderTimeNode.InnerText = ExecTime;
                        ControlNode.AppendChild(renderTimeNode);

                        if (ControlType == 1)
                        {
                            PageRenderTime += Convert.ToDouble(ExecTime);
                        }
                        XmlNode execWeightNode = xmlDoc.CreateNode(XmlNodeType.Element, "ExecWeight", "");
                        double execVal = 0;
                        try
                        {
                            execVal = Convert.ToDouble(renderTimeNode.InnerText);
                        }
                        catch (Exception)
                        {
                        }
                        double execWeight = 0;
                        try
                        {
                            // Percent of page execution time: a control at 0.05 s on a page
                            // fetched in 0.5 s gets 10. An unparsable render time leaves the
                            // weight at 0.
                            execWeight = ((execVal) / Convert.ToDouble(page_execTime)) * 100;
                        }
                        catch (Exception)
                        {
                        }
                        execWeightNode.InnerText = RoundValue(execWeight.ToString());
                        ControlNode.AppendChild(execWeightNode);


                        XmlNode objectSizeNode = xmlDoc.CreateNode(XmlNodeType.Element, "ObjectSize", "");
                        objectSizeNode.InnerText = ObjectSize;
                        ControlNode.AppendChild(objectSizeNode);

                        XmlNode objectWeightNode = xmlDoc.CreateNode(XmlNodeType.Element, "ObjectWeight", "");
                        double objSizeObj;
                        try
                        {
                            if (!string.IsNullOrEmpty(ObjectSize))
                            {
                                // Percent of total page size, which by now includes every linked
                                // resource added by ParseLink: 7 KB of 70 KB gives 10.
                                objSizeObj = Convert.ToDouble(ObjectSize) / Convert.ToDouble(pageSize) * 100;
                            }
                            else
                            {
                                objSizeObj = 0;
                            }
                        }
                        catch (Exception)
                        {
                            objSizeObj = 0;
                        }
                        objectWeightNode.InnerText = RoundValue(objSizeObj.ToString());
                        ControlNode.AppendChild(objectWeightNode);


                        switch (ControlType)
                        {
                            case 0:
                                WebControlNode.AppendChild(ControlNode);
                                break;
                            case 1:
                                WebPartNode.AppendChild(ControlNode);
                                break;
                            case 2:
                                HTMLControlNode.AppendChild(ControlNode);
                                break;
                        }

                        #endregion
                        countOfControls = countOfControls + 1;
                    }
                    catch (Exception ex)
                    {
                        AddLogException(ex);
                    }
                }
                XmlNode webPartCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "NumberOfWebParts", "");
                webPartCountNode.InnerText = partCount.ToString(CultureInfo.InvariantCulture);
                summaryNode.AppendChild(webPartCountNode);

                // Stays empty if any web part time fails to parse; with no web parts the division
                // is 0 by 0.
                string webPartAverage = string.Empty;
                try
                {
                    Double webPartTempAvg = Convert.ToDouble(WebParts.Length);

                    Double partTimes = 0;

                    foreach (DataRow dr in WebParts)
                    {
                        double partTime = Convert.ToDouble(dr["ExecutionTime"].ToString());
                        partTimes = partTimes + partTime;
                    }
                    webPartAverage = RoundValue((partTimes / webPartTempAvg).ToString());
                }
                catch
                { }

                XmlNode AvgWebTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "AvgWebPartExecTime", "");
                AvgWebTimeNode.InnerText = webPartAverage;
                summaryNode.AppendChild(AvgWebTimeNode);

                // The log copy is taken here, after every exception logged while building the
                // report so far.
                copyLogs(xmlDoc);
                xmlDoc.AppendChild(rootNode);

                #endregion
            }
            catch
            {
                return xmlDoc.OuterXml.ToString();
            }


            return xmlDoc.OuterXml.ToString();

        }

        /// <summary>
        /// Rounds a numeric string to five decimals, parsing with the current culture and
        /// formatting with the invariant culture. "0" and anything that fails to parse give
        /// "0.00000", while other results drop trailing zeros: 0.1234567 gives 0.12346 and 0.5
        /// gives 0.5. Very small values print in exponent form, as 0.0000123 rounds to 1E-05.
        /// </summary>
        protected string RoundValue(string OriginalValue)
        {
            string rVal = "0.00000";
            try
            {
                if (OriginalValue != "0")
                {

                    double DoubleVal = Convert.ToDouble(OriginalValue);
                    DoubleVal = Math.Round(DoubleVal, 5);
                    rVal = DoubleVal.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch
            {
            }
            return rVal;
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors reports no errors; OnInit
        /// installs it process-wide on ServicePointManager.
        /// </summary>
        public static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
