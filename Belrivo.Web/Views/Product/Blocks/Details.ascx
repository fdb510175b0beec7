<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ProductBlockArgs>" %>
<% if (Model.Product != null) { %>
<dl class="product">
    <dt>Title</dt><dd><%: Model.Product.Title %></dd>
    <dt>Default unit</dt><dd><%= Model.Product.DefaultUnit %></dd>
    <dt>Available units</dt><dd><%: Model.Product.AvailableUnit %></dd>
    <dt>Stock</dt><dd><%= Model.Product.Stock %></dd>
</dl>
<% } %>
