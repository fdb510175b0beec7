<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<TransferItemBlockArgs>" %>
<% var item = Model.Element; %>
<% if (item == null) { %><p>Not found this line.</p><% } else { var t = item.ClientTransfer; %>
<table class="stock-line">
    <tr><th>Transfer</th><td><%: t.Code %> (<%= t.IsLoadOut ? "load-out" : "load-in" %><%= t.IsDraft ? ", draft" : "" %>)</td></tr>
    <tr><th>Date</th><td><%= t.Date.ToString("dd/MM/yyyy HH:mm") %></td></tr>
    <tr><th>Client</th><td><%: t.Client.Name %></td></tr>
    <tr><th>Product</th><td><%: item.ProductBatch.Product.Title %></td></tr>
    <tr><th>Batch</th><td><%: item.ProductBatch.Number %><%= item.ProductBatch.UsedByDate.HasValue ? ", used by " + item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td></tr>
    <tr><th>Quantity</th><td><%= item.Quantity %> x <%= item.Unit %></td></tr>
    <tr><th>Reference</th><td><%: item.Reference %></td></tr>
    <% if (item.MainTransferItem != null) { %><tr><th>Taken from</th><td><%: item.MainTransferItem.ClientTransfer.Code %></td></tr><% } %>
    <% if (!t.IsLoadOut) { %><tr><th>Loaded in</th><td><%= item.TotalLoadInQuantity %></td></tr><tr><th>Loaded out</th><td><%= item.TotalLoadOutQuantity %></td></tr><tr><th>Remaining</th><td><%= item.RemainingStock %></td></tr><% } %>
    <% if (!t.IsDraft) { %><tr><th>Balance</th><td><%= item.Balance %></td></tr><tr><th>Global balance</th><td><%= item.GlobalBalance %></td></tr><% } %>
</table>
<% } %>
