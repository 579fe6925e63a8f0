<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.ServerList.ServerListUserControl" %>
<asp:Panel ID="pnlCanConnect" runat="server">
    <table>
        <tr>
            <td valign="top"><asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="Repeater1_ItemDataBound"><ItemTemplate>
                <div id="tdServerStatus" runat="server">
                    <asp:Image ID="imgServerStatus" runat="server" AlternateText="Server status" />
                    <asp:HyperLink ID="hlnkServer" runat="server" Text='<%# Eval("ServerName") %>' />
                    <asp:Label ID="lblStatus" runat="server" />
                </div>
                Critical: <asp:Label ID="lblNumCriticalAlerts" runat="server" />, warning: <asp:Label ID="lblNumWarningAlerts" runat="server" />,
                WFE: <asp:Label ID="lblWFE" runat="server" />, SQL: <asp:Label ID="lblSQL" runat="server" />
            </ItemTemplate></asp:Repeater></td>
            <td valign="top"><asp:Repeater ID="Repeater2" runat="server" OnItemDataBound="Repeater1_ItemDataBound"><ItemTemplate>
                <div id="tdServerStatus" runat="server">
                    <asp:Image ID="imgServerStatus" runat="server" AlternateText="Server status" />
                    <asp:HyperLink ID="hlnkServer" runat="server" Text='<%# Eval("ServerName") %>' />
                    <asp:Label ID="lblStatus" runat="server" />
                </div>
                Critical: <asp:Label ID="lblNumCriticalAlerts" runat="server" />, warning: <asp:Label ID="lblNumWarningAlerts" runat="server" />,
                WFE: <asp:Label ID="lblWFE" runat="server" />, SQL: <asp:Label ID="lblSQL" runat="server" />
            </ItemTemplate></asp:Repeater></td>
            <td valign="top"><asp:Repeater ID="Repeater3" runat="server" OnItemDataBound="Repeater1_ItemDataBound"><ItemTemplate>
                <div id="tdServerStatus" runat="server">
                    <asp:Image ID="imgServerStatus" runat="server" AlternateText="Server status" />
                    <asp:HyperLink ID="hlnkServer" runat="server" Text='<%# Eval("ServerName") %>' />
                    <asp:Label ID="lblStatus" runat="server" />
                </div>
                Critical: <asp:Label ID="lblNumCriticalAlerts" runat="server" />, warning: <asp:Label ID="lblNumWarningAlerts" runat="server" />,
                WFE: <asp:Label ID="lblWFE" runat="server" />, SQL: <asp:Label ID="lblSQL" runat="server" />
            </ItemTemplate></asp:Repeater></td>
        </tr>
    </table>
</asp:Panel>
<asp:Panel ID="pnlError" runat="server" Visible="false">
    <h3><asp:Label ID="lblErrorHeading" runat="server" /></h3>
    <p><asp:Label ID="lblErrorDescription" runat="server" /></p>
    <asp:Button ID="bttnRetry" runat="server" Visible="false" OnClick="bttnRetry_Click" />
</asp:Panel>
