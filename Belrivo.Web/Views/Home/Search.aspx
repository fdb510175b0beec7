<%@ Page Title="Search" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Obtanix.Web.Mvc.DataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Search</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Search</h1>
    <% var keyword = Request["keyword"]; %>
    <form method="get"><input type="text" name="keyword" value="<%: keyword %>" /> <input type="submit" value="Search" /></form>
    <% if (!string.IsNullOrEmpty(keyword)) { %>
    <ul>
        <% foreach (var controller in new[] { "Client", "Product", "ProductBatch", "LoadIn", "LoadOut", "LocalTransfer", "PackingSlip", "ShippingParcels" }) { %>
        <li><%= Html.ActionLink(controller + ": " + keyword, "Index", controller, new { keyword = keyword }, null) %></li>
        <% } %>
    </ul>
    <% } %>
</asp:Content>
