<%@ Page Title="Local transfer line" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LocalTransferProduct>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Local transfer line</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Local transfer line</h1>
    <% ViewData["plain"] = true; Html.RenderPartial("AjaxEditProduct", Model); %>
</asp:Content>
