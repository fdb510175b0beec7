<%@ Page Title="Home" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Home</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Belrivo</h1>
    <div id="shortcuts"></div>
    <script>$(function () { $('#shortcuts').load('<%= Url.Action("GetBlock", new { path = "Blocks/Shortcuts" }) %>'); });</script>
</asp:Content>
