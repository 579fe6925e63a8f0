<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration" %>
<script runat="server">
    // The host's part: SharePoint runs the feature's receiver when the feature is activated on, or
    // deactivated from, a web application (here the web application of this page's site).
    SPWebApplication WebApplication
    {
        get { return SPContext.Current.Site.WebApplication; }
    }

    SPFeatureReceiverProperties Properties
    {
        get { return new SPFeatureReceiverProperties(new SPFeature(WebApplication)); }
    }

    protected void bttnActivate_Click(object sender, EventArgs e)
    {
        new ObviRo.WebParts.Features.EventReceivers.EventReceiversEventReceiver().FeatureActivated(Properties);
    }

    protected void bttnDeactivate_Click(object sender, EventArgs e)
    {
        new ObviRo.WebParts.Features.EventReceivers.EventReceiversEventReceiver().FeatureDeactivating(Properties);
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        gvModifications.DataSource = WebApplication.WebConfigModifications;
        gvModifications.DataBind();
        if (WebApplication.WebConfig != null)
        {
            var text = new System.IO.StringWriter();
            using (var writer = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                WebApplication.WebConfig.Save(writer);
            lblWebConfig.Text = HttpUtility.HtmlEncode(text.ToString());
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Web parts feature</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="bttnActivate" runat="server" Text="Activate" OnClick="bttnActivate_Click" />
        <asp:Button ID="bttnDeactivate" runat="server" Text="Deactivate" OnClick="bttnDeactivate_Click" />
        <h2>Web config modifications</h2>
        <asp:GridView ID="gvModifications" runat="server" EmptyDataText="No modifications" />
        <h2>web.config</h2>
        <pre><asp:Label ID="lblWebConfig" runat="server" /></pre>
    </form>
</body>
</html>
