<%@ Page Title="Dashboard" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Dashboard</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Dashboard</h1>
    <div id="shortcuts"></div>
    <script>$(function () { $('#shortcuts').load('<%= Url.Action("GetBlock", new { path = "Blocks/Shortcuts" }) %>'); });</script>
</asp:Content>
