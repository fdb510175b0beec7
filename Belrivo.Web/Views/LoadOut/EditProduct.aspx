<%@ Page Title="Load-out line" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LoadOutProduct>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-out line</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-out line</h1>
    <% ViewData["plain"] = true; Html.RenderPartial("AjaxEditProduct", Model); %>
</asp:Content>
