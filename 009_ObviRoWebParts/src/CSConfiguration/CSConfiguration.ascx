<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.CSConfiguration.CSConfigurationUserControl" %>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
</asp:Panel>
<table>
    <tr>
        <td>Collection Service server:</td>
        <td><asp:TextBox ID="tbCollectionServicesServer" runat="server" /></td>
    </tr>
    <tr>
        <td>Collection Service port:</td>
        <td><asp:TextBox ID="tbCollectionServicesPort" runat="server" Text="5292" /></td>
    </tr>
    <tr>
        <td>Connected to the Collection Service:</td>
        <td><asp:Label ID="lblConnectToCollectionService" runat="server" /></td>
    </tr>
</table>
<asp:Button ID="bttnUpdateCS" runat="server" Text="Save" OnClick="bttnUpdateCS_Click" />
