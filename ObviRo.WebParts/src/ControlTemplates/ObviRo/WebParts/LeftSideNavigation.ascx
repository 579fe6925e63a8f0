<%@ Control Language="C#" AutoEventWireup="true" Inherits="ObviRo.WebParts.ControlTemplates.ObviRo.WebParts.LeftSideNavigation" %>
<ul>
    <li><a href="/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx">Configuration</a></li>
    <li><a href="/_Layouts/15/AboutUs.aspx">About</a></li>
</ul>
