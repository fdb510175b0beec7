<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<LoadInBlockArgs>" %>
<% var loadIn = Model.LoadIn; var client = Model.Client ?? (loadIn == null ? null : loadIn.Client); %>
<% if (loadIn != null) { %>
<h2>Attachment: load-in <%: loadIn.Code %></h2>
<p>Client: <%: client == null ? "" : client.Name %><br />Date: <%= loadIn.Date.ToString("dd/MM/yyyy HH:mm") %><br />From: <%: loadIn.FromLocation %> (RMP <%: loadIn.FromRMP %>)</p>
<table border="1" cellpadding="3">
    <tr><th>Product</th><th>Batch code</th><th>Used by date</th><th>Quantity</th><th>Unit</th><th>Total</th><th>Reference</th></tr>
    <% foreach (var item in loadIn.ClientTransferItems) { %>
    <tr>
        <td><%: item.ProductBatch.Product.Title %></td>
        <td><%: item.ProductBatch.Number %></td>
        <td><%= item.ProductBatch.UsedByDate.HasValue ? item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= item.Quantity %></td>
        <td><%= item.Unit %></td>
        <td><%= item.Quantity * item.Unit %></td>
        <td><%: item.Reference %></td>
    </tr>
    <% } %>
</table>
<% } %>
