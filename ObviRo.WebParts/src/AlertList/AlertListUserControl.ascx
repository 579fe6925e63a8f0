<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.AlertList.AlertListUserControl" %>
<asp:Panel ID="pnlCanConnect" runat="server">
    Server: <asp:DropDownList ID="ddlServer" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlServer_SelectedIndexChanged" />
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <asp:Panel ID="pnlServer" runat="server">
                <div id="tdServerStatus" runat="server">
                    <asp:Image ID="imgServerStatus" runat="server" AlternateText="Server status" />
                    <asp:Label ID="lblServerName" runat="server" />: <asp:Label ID="lblStatus" runat="server" />
                </div>
                Web front end: <asp:Label ID="lblWFE" runat="server" />,
                SQL Server host: <asp:Label ID="lblSQL" runat="server" />,
                critical alerts: <asp:Label ID="lblNumCriticalAlerts" runat="server" />,
                warning alerts: <asp:Label ID="lblNumWarningAlerts" runat="server" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:GridView ID="gvActiveAlerts" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvActiveAlerts_RowDataBound" EmptyDataText="No active alerts">
                <Columns>
                    <asp:TemplateField HeaderText="Severity">
                        <ItemTemplate><asp:Image ID="imageSeverity" runat="server" AlternateText='<%# Eval("Severity") %>' /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Summary">
                        <ItemTemplate><asp:HyperLink ID="hlnkSummary" runat="server" NavigateUrl="#" /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Occurred">
                        <ItemTemplate><asp:Label ID="lblUTCOccurrenceDateTime" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="ServerName" HeaderText="Server" />
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
    <asp:Button ID="bttnRetry" runat="server" Visible="false" OnClick="bttnRetry_Click" />
</asp:Panel>
