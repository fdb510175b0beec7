<%@ Page Title="Client" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Client>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%: Model.Name %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: Model.Name %></h1>
    <table>
        <tr><th>Email</th><td><%: Model.Email %></td></tr>
        <tr><th>Mobile phone</th><td><%: Model.MobilePhone %></td></tr>
        <tr><th>Phone</th><td><%: Model.Phone %></td></tr>
        <tr><th>Phone 1</th><td><%: Model.Phone1 %></td></tr>
    </table>
    <p><%= Html.ActionLink("Edit", "Edit", new { id = Model.ID }) %>
        | <a href="#" onclick="return obtanix.post('<%= Url.Action("SendEmailToClient", new { id = Model.ID }) %>');">Email the inventory count</a>
        | <%= Html.ActionLink("Load-ins", "Index", "LoadIn", new { clientId = Model.ID }, null) %>
        | <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <h2>Stock</h2>
    <div id="stock"></div>
    <script>$(function () { $('#stock').load('<%= Url.Action("ListBlock", "ClientProduct", new { clientId = Model.ID, template = "Stock" }) %>'); });</script>
</asp:Content>
