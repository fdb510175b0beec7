<%@ Page Title="Load-ins" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransferDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-ins</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-ins<%: Model.Client == null ? "" : " of " + Model.Client.Name %></h1>
    <% var clients = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ClientRepository.GetAll().OrderBy(d => d.Name).ToList(); %>
    <form method="get" action="<%= Url.Action("Index") %>">
        Client <select name="clientId"><option value="">All</option><% foreach (var c in clients) { %><option value="<%= c.ID %>"<%= c.ID == Model.ClientId ? " selected=\"selected\"" : "" %>><%: c.Name %></option><% } %></select>
        From <input type="text" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" size="10" />
        To <input type="text" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" size="10" />
        From RMP <input type="text" name="fromRmp" value="<%: Model.FromRMP %>" size="8" />
        Draft <select name="isDraft"><option value="">All</option><option value="true"<%= Model.IsDraft == true ? " selected=\"selected\"" : "" %>>Yes</option><option value="false"<%= Model.IsDraft == false ? " selected=\"selected\"" : "" %>>No</option></select>
        Batch code <input type="text" name="batchCode" value="<%: Model.BatchCode %>" size="8" />
        <input type="hidden" name="batchId" value="<%= Model.BatchId %>" />
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="3" />
        <input type="submit" value="Search" />
    </form>
    <p>
        <%= Html.ActionLink("Record a load-in", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
