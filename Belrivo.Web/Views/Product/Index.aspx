<%@ Page Title="Products" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ProductDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Products</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Products</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="submit" value="Search" />
    </form>
    <p><%= Html.ActionLink("Add product", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button></p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
