<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.CSConfiguration.CSConfigurationUserControl" %>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
</asp:Panel>
<table>
    <tr>
        <td>Collection Service server:</td>
        <td><asp:TextBox ID="tbCollectionServicesServer" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbCollectionServicesServer" ErrorMessage="Enter the server that hosts the Collection Service." ForeColor="Red" Display="Dynamic" /></td>
    </tr>
    <tr>
        <td>Collection Service port:</td>
        <td><asp:TextBox ID="tbCollectionServicesPort" runat="server" Text="5292" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbCollectionServicesPort" ErrorMessage="Enter the Collection Service's port." ForeColor="Red" Display="Dynamic" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="tbCollectionServicesPort" ValidationExpression="\d+" ErrorMessage="The port must be a number." ForeColor="Red" Display="Dynamic" /></td>
    </tr>
    <tr>
        <td>Connected to the Collection Service:</td>
        <td><asp:Label ID="lblConnectToCollectionService" runat="server" /></td>
    </tr>
</table>
<asp:Button ID="bttnUpdateCS" runat="server" Text="Save" OnClick="bttnUpdateCS_Click" />
