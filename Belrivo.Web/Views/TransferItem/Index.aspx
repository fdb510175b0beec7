<%@ Page Title="Stock lines" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransferItemDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Stock lines</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Stock lines<%: Model.Client == null ? "" : " of " + Model.Client.Name %><%: Model.Product == null ? "" : ": " + Model.Product.Title %><%: Model.ProductBatch == null ? "" : ", batch " + Model.ProductBatch.Number %></h1>
    <% var ctl = (Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller;
       var clients = ctl.ClientRepository.GetAll().OrderBy(d => d.Name).ToList();
       var products = ctl.ProductRepository.GetAll().OrderBy(d => d.Title).ToList();
       var batches = ctl.ProductBatchRepository.Find(productId: Model.ProductId).OrderBy(d => d.Number).ToList();
       Func<string, bool?, string> yesNo = (name, v) => "<select name=\"" + name + "\"><option value=\"\">All</option><option value=\"true\"" + (v == true ? " selected=\"selected\"" : "") + ">Yes</option><option value=\"false\"" + (v == false ? " selected=\"selected\"" : "") + ">No</option></select>"; %>
    <form method="get" action="<%= Url.Action("Index") %>">
        Client <select name="clientId"><option value="">All</option><% foreach (var c in clients) { %><option value="<%= c.ID %>"<%= c.ID == Model.ClientId ? " selected=\"selected\"" : "" %>><%: c.Name %></option><% } %></select>
        Product <select name="productId"><option value="">All</option><% foreach (var p in products) { %><option value="<%= p.ID %>"<%= p.ID == Model.ProductId ? " selected=\"selected\"" : "" %>><%: p.Title %></option><% } %></select>
        Batch <select name="batchId"><option value="">All</option><% foreach (var b in batches) { %><option value="<%= b.ID %>"<%= b.ID == Model.BatchId ? " selected=\"selected\"" : "" %>><%: b.Number %></option><% } %></select>
        Load-out <%= yesNo("isLoadOut", Model.IsLoadOut) %> Draft <%= yesNo("isDraft", Model.IsDraft) %>
        Main line <%= yesNo("isMainItem", Model.IsMainItem) %> Remaining stock <%= yesNo("hasRemaining", Model.HasRemaining) %>
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="3" />
        <input type="submit" value="Search" />
    </form>
    <% if (Model.Product != null) { var args = new RouteValueDictionary(Model.RouteValueData); args["template"] = "Table"; %>
    <p><%= Html.ActionLink("All lines with balances", "Index", args, new Dictionary<string, object> { { "target", "_blank" } }) %></p>
    <% } %>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
