<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.FarmOverview.FarmOverviewUserControl" %>
<asp:Panel ID="pnlCanConnect" runat="server">
    <table>
        <tr>
            <td rowspan="3"><asp:Image ID="imgFarmStatus" runat="server" AlternateText="Farm status" /></td>
            <td><asp:Label ID="lblServerCriticalState" runat="server" /></td>
        </tr>
        <tr><td><asp:Label ID="lblPageCriticalState" runat="server" /></td></tr>
        <tr><td><asp:Label ID="lblContentSummaryState" runat="server" /></td></tr>
    </table>
    <table>
        <tr><th></th><th>Critical</th><th>Warning</th><th>OK</th><th>Disabled</th></tr>
        <tr>
            <th>Servers</th>
            <td><asp:Label ID="lblServerCriticalCount" runat="server" /></td>
            <td><asp:Label ID="lblServerWarningCount" runat="server" /></td>
            <td><asp:Label ID="lblServerOKCount" runat="server" /></td>
            <td><asp:Label ID="lblServerDisabledCount" runat="server" /></td>
        </tr>
        <tr>
            <th>Pages</th>
            <td><asp:Label ID="lblPageCriticalCount" runat="server" /></td>
            <td><asp:Label ID="lblPageWarningCount" runat="server" /></td>
            <td><asp:Label ID="lblPageOKCount" runat="server" /></td>
            <td><asp:Label ID="lblPageDisabledCount" runat="server" /></td>
        </tr>
    </table>
</asp:Panel>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
    <asp:Button ID="bttnRetry" runat="server" Visible="false" OnClick="bttnRetry_Click" />
</asp:Panel>
