<%@ Page Title="Transfers" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransferDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Transfers</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Transfers<%: Model.Client == null ? "" : " of " + Model.Client.Name %></h1>
    <% var clients = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ClientRepository.GetAll().OrderBy(d => d.Name).ToList(); %>
    <form method="get" action="<%= Url.Action("Index") %>">
        Client <select name="clientId"><option value="">All</option><% foreach (var c in clients) { %><option value="<%= c.ID %>"<%= c.ID == Model.ClientId ? " selected=\"selected\"" : "" %>><%: c.Name %></option><% } %></select>
        From <input type="date" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        To <input type="date" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        Draft <select name="isDraft"><option value="">All</option><option value="true"<%= Model.IsDraft == true ? " selected=\"selected\"" : "" %>>Yes</option><option value="false"<%= Model.IsDraft == false ? " selected=\"selected\"" : "" %>>No</option></select>
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="3" />
        <input type="submit" value="Search" />
    </form>
    <% if (Model.Client != null) { %>
    <p><%= Html.ActionLink("Inventory count", "Index", new { template = "InventoryCount", clientId = Model.ClientId, isDraft = Model.IsDraft, toDate = Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : null }, new { target = "_blank" }) %>
        | <%= Html.ActionLink("Email the inventory count", "SendEmailToClient", "Client", new { id = Model.ClientId }, null) %>
        | <%= Html.ActionLink("Stock lines", "Index", "TransferItem", new { clientId = Model.ClientId }, null) %></p>
    <% } %>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
