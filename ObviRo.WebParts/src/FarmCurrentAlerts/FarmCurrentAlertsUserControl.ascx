<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.FarmCurrentAlerts.FarmCurrentAlertsUserControl" %>
<asp:Panel ID="pnlCanConnect" runat="server">
    <asp:GridView ID="gvActiveAlerts" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvActiveAlerts_RowDataBound" EmptyDataText="No active alerts">
        <Columns>
            <asp:TemplateField HeaderText="Severity">
                <ItemTemplate><asp:Image ID="imageSeverity" runat="server" AlternateText='<%# Eval("Severity") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="AlertSummary" HeaderText="Summary" />
            <asp:BoundField DataField="ServerName" HeaderText="Server" />
            <asp:TemplateField HeaderText="Occurred">
                <ItemTemplate><asp:Label ID="lblUTCOccurrenceDateTime" runat="server" /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Panel>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
    <asp:Button ID="bttnRetry" runat="server" Visible="false" OnClick="bttnRetry_Click" />
</asp:Panel>
