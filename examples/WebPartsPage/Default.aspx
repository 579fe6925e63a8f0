<%@ Page Language="C#" AutoEventWireup="true" %>
<script runat="server">
    // The host's part (a SharePoint web part page): places each real web part on the page;
    // ?part=FarmOverview (FarmCurrentAlerts, AlertList, ServerList) places only that one.
    protected void Page_Init(object sender, EventArgs e)
    {
        string part = Request.QueryString["part"];
        var webParts = new System.Web.UI.WebControls.WebParts.WebPart[] {
            new ObviRo.WebParts.FarmOverview.FarmOverview(),
            new ObviRo.WebParts.FarmCurrentAlerts.FarmCurrentAlerts(),
            new ObviRo.WebParts.AlertList.AlertList(),
            new ObviRo.WebParts.ServerList.ServerList() };
        foreach (var webPart in webParts)
        {
            string name = webPart.GetType().Name;
            if (part != null && part != name)
                continue;
            webPart.ID = name;
            zone.Controls.Add(webPart);
        }
        zone.SetRenderMethodDelegate(RenderZone);
    }

    // SharePoint's web part chrome: a titled frame around each web part's contents. (Mono's
    // WebPart can't render its own frame: its Panel attributes are not implemented there.)
    void RenderZone(HtmlTextWriter writer, Control container)
    {
        foreach (Control webPart in container.Controls)
        {
            writer.Write("<div class=\"webpart\" id=\"{0}\"><h2>{0}</h2>", webPart.ID);
            foreach (Control child in webPart.Controls)
                child.RenderControl(writer);
            writer.Write("</div>");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Diagnostic Manager web parts</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:PlaceHolder ID="zone" runat="server" />
    </form>
</body>
</html>
