<%@ Page Title="Local transfers" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransferDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Local transfers</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Local transfers</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        From client <%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %>
        To client <%= Html.EditorFor(m => m.ToClientId, "ClientSelectList") %>
        From <input type="date" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        To <input type="date" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        Batch code <input type="text" name="batchCode" value="<%: Model.BatchCode %>" />
        <% if (Model.BatchId.HasValue) { %><input type="hidden" name="batchId" value="<%= Model.BatchId %>" /><% } %>
        Page size <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="4" />
        <input type="submit" value="Search" /> <%= Html.ActionLink("Clear", "Index") %>
    </form>
    <p>
        <%= Html.ActionLink("Record a local transfer", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
