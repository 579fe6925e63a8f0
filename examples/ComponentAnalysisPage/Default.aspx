<%@ Page Language="C#" %>
<%@ Register Assembly="ComponentAnalysis" Namespace="Melretro.SharePoint.DiagnosticManager.ComponentAnalysis" TagPrefix="dm" %>
<%-- The host's part only: a page of the stand-in farm's web (see farm.xml) with a few controls and
     the real PerformanceAnalyzer. Loaded with ?ideraspdmact=true it answers with its analysis XML. --%>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Component Analysis Example</title>
    <script type="text/javascript" src="/site.js"></script>
</head>
<body>
    <form id="mainForm" runat="server">
        <img src="/logo.gif" alt="logo" />
        <asp:Label ID="welcomeLabel" runat="server" Text="Welcome to the component analysis example page." />
        <asp:Panel ID="searchPanel" runat="server">
            <asp:TextBox ID="searchBox" runat="server" />
            <asp:Button ID="searchButton" runat="server" Text="Search" />
        </asp:Panel>
        <asp:BulletedList ID="linkList" runat="server">
            <asp:ListItem Text="Documents" Value="1" />
            <asp:ListItem Text="Announcements" Value="2" />
        </asp:BulletedList>
        <dm:PerformanceAnalyzer ID="performanceAnalyzer" runat="server" />
    </form>
</body>
</html>
