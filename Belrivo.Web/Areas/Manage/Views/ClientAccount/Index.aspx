<%@ Page Title="Client accounts" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.ClientAccountDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Client accounts</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Client accounts</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <%= Html.LabelFor(m => m.ClientId) %> <%= Html.EditorFor(m => m.ClientId) %>
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="3" />
        <input type="submit" value="Search" />
    </form>
    <p>
        <%= Html.ActionLink("Add account", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
