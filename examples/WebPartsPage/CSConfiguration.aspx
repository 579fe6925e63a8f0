<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register TagPrefix="obv" TagName="CSConfiguration" Src="~/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/CSConfiguration/CSConfiguration.ascx" %>
<%-- The dashboard's configuration page (the web parts' "Configure dashboard settings" leads here): hosts the real CSConfiguration control. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Dashboard settings</title></head>
<body>
    <form id="form1" runat="server">
        <obv:CSConfiguration ID="CSConfiguration1" runat="server" />
    </form>
</body>
</html>
