<%@ Page Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.Layouts.AboutUs" %>
<%@ Register TagPrefix="obv" TagName="LeftSideNavigation" Src="~/_CONTROLTEMPLATES/15/ObviRo/WebParts/LeftSideNavigation.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>About Diagnostic Manager</title></head>
<body>
    <form id="form1" runat="server">
        <obv:LeftSideNavigation ID="LeftSideNavigation" runat="server" />
        <h2>Brabefen Diagnostic Manager</h2>
        <p>Version <asp:Label ID="lblVersion" runat="server" /></p>
    </form>
</body>
</html>
